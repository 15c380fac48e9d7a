/*
 * Drives one player's character from input callbacks: each physics step applies horizontal speed
 * and facing, jumps count down and refill on landing, and attacks spawn fireballs owned by this
 * player. Ground contact is kept as a list of objects touched from below, and both the animator
 * flags and the grounded checks read that list. Damage records the last attacker so
 * playerManager.instance can credit them when this player dies at zero health or by falling below
 * y -10. Respawn refills health and clears the attacker.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.InputSystem;

public class playerControler : MonoBehaviour
{
    [Header("class variables")]
    public int cur_hp;
    public int max_hp;
    public int score;

    public int move_speed;
    public int jump_force;
    public int max_jumps;

    public  AudioSource taunt;

    private int jumps_avalable;
    private float cur_move_input;
    /// <summary>
    /// Objects the player currently rests on; is_grounded is true while any remain, and an object
    /// is added at most once.
    /// </summary>
    private List<GameObject> cur_standing_GameObjects = new List<GameObject>();
    [Header("combat")]
    private playerControler cur_attacker;
    public float attack_rate;
    private float last_attack_time;
    public float projectile_speed;
    public GameObject progectile_prefab;
    public playerContainerUI container;

    [Header("components")]
    public Rigidbody2D rig;
    public  Animator anim;
    public Transform muzzle;

    private void FixedUpdate()
    {
        move();


        if (cur_move_input == 0 && is_grounded())
        {
            anim.SetBool("is_moving", false);
            anim.SetBool("is_jumping", false);
        }
        else if (cur_move_input != 0 && is_grounded())
        {
            anim.SetBool("is_moving", true);
            anim.SetBool("is_jumping", false);

        }
        else if (!is_grounded())
        {
            anim.SetBool("is_moving", false);
            anim.SetBool("is_jumping", true);
        }

        //apply inputscale
        float new_scale_x = cur_move_input > 0 ? 1 : -1;
        // Facing changes only on nonzero input, so the character keeps its last direction when
        // idle; localScale.x also sets which way fireballs fly.
        if(cur_move_input != 0)
        {
             transform.localScale = new Vector3(new_scale_x, 1, 1);
        }


    }

    private void move()
    {
        rig.velocity = new Vector2(cur_move_input * move_speed, rig.velocity.y);
    }

    private void jump()
    {
        // Vertical speed is zeroed first so every jump, including a mid-air jump while falling,
        // gets the same upward impulse.
        rig.velocity = new Vector2(rig.velocity.x, 0);
        rig.AddForce(Vector2.up * jump_force, ForceMode2D.Impulse);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Only a first contact point below the player's pivot counts as landing, so touching a
        // wall or ceiling neither refills jumps nor grounds the player.
        if (collision.contacts[0].point.y < transform.position.y)
        {
            jumps_avalable = max_jumps;
            if (!cur_standing_GameObjects.Contains(collision.gameObject))
            { 
                cur_standing_GameObjects.Add(collision.gameObject);
            }
        }
        
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        if (cur_standing_GameObjects.Contains(collision.gameObject))
        { 
            cur_standing_GameObjects.Remove(collision.gameObject);
        }
    }

    private bool is_grounded()
    {
        
        return cur_standing_GameObjects.Count > 0;
    }
    void Start()
    {
        jumps_avalable = max_jumps;
    }

    // Update is called once per frame
    void Update()
    {
        
        // Checked every frame; falling out of the level counts as a death credited to the last
        // attacker.
        if(transform.position.y < -10)
        {
            playerManager.instance.on_player_die(this, cur_attacker);
        }

    }


    public void take_damage(int damage, playerControler attaker)
    {

        cur_attacker = attaker;    

        cur_hp -= damage;
        // Health is not clamped, so it may go negative until respawn resets it.
        if(cur_hp <= 0)
        {
            playerManager.instance.on_player_die(this, cur_attacker);
        }
        // update the hp bar
        container.update_fill_bar(cur_hp, max_hp);
    }

    public void respawn(Vector3 spawn_point)
    {
        cur_hp = max_hp;
        cur_attacker = null;
        container.update_fill_bar(cur_hp, max_hp);
        transform.position = spawn_point;
    }


    #region InputActions

    public void on_move_input(InputAction.CallbackContext context)
    {
        cur_move_input = context.ReadValue<float>();
    }

    public void on_jump_input(InputAction.CallbackContext context)
    {
        if (context.phase == InputActionPhase.Performed && jumps_avalable > 0)
        {
            jumps_avalable -= 1;
            jump();
        }

        
    }
    
    public void on_attack_input(InputAction.CallbackContext context)
    {
        // More than attack_rate seconds must pass between shots: with attack_rate 0.5, a press at
        // 1.2 s after a shot at 1.0 s is ignored.
        if (context.phase == InputActionPhase.Performed &&  Time.time - last_attack_time > attack_rate )
        {
            last_attack_time = Time.time;
            spawn_projectile();
           
             
        }
    }

    void spawn_projectile()
    {
       GameObject projectile = Instantiate(progectile_prefab,muzzle.position, Quaternion.identity);
        // Velocity is projectile_speed times localScale.x (1 or -1), so the fireball flies the way
        // the player faces.
        projectile.GetComponent<Rigidbody2D>().velocity = new Vector2(transform.localScale.x*projectile_speed, 0);

        projectile.GetComponent<fireball>().set_owner(this);

        

    }


    public void on_taunt_input(InputAction.CallbackContext context)
    {
        if (context.phase == InputActionPhase.Performed)
        {
            taunt.Play();
            Debug.Log("your father smells of elderberrys");
        }
    }

    #endregion

}
