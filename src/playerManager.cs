/*
 * Keeps a static reference to itself so players can report deaths, and gives each joining player a
 * color, a UI panel and a random spawn point. When a player dies, the attacker gains a point; if
 * there is no attacker, the victim loses one, but the score stays at zero or above. The death then
 * leaves a short effect and the victim respawns at a random spawn point. The round countdown
 * starts with the first join and loads the levelSelect scene once it drops below zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using TMPro;
public class playerManager : MonoBehaviour
{
    public List<playerControler> players = new List<playerControler>();
    public Color[] player_colors;
    public Transform[] spawn_points;
    public TextMeshProUGUI text_time;

    public float round_time;
    public bool start_timer;


    [Header("prefabs")]
    public  GameObject deathEffectPrefab;


    public static playerManager instance;
    

    // UI
    public GameObject player_container_prefab;
    public Transform player_container_parent;

    void Awake()
    {
        instance = this;
        start_timer = false;
        text_time.text = round_time.ToString();

    }

    public void on_player_join(PlayerInput playerinput)
    {
        // get player color
        playerinput.GetComponentInChildren<SpriteRenderer>().color = player_colors[players.Count];
        // The color was looked up before this add, so players.Count was the new player's
        // zero-based index: the first joiner gets player_colors[0], the second player_colors[1].
        players.Add(playerinput.GetComponent<playerControler>());

        playerContainerUI ui_container = Instantiate(player_container_prefab, player_container_parent).GetComponent<playerContainerUI>();

        playerinput.GetComponent<playerControler>().container = ui_container;
        ui_container.initialize(playerinput.GetComponentInChildren<SpriteRenderer>().color);

        // randomize the spawn position
        playerinput.transform.position = spawn_points[Random.Range(0, spawn_points.Length)].position;

        // Every join sets this flag, and nothing clears it, so the countdown keeps running once
        // the first player joins.
        start_timer = true;


    }


    public void on_player_die(playerControler player, playerControler attacker)
    {
        // update the score

        // increment the attacker score

        if (attacker != null)
        {
            attacker.score += 1;
         
            attacker.container.update_score_text(attacker.score);
      
        }
        else
        {
            player.score -= 1;
            if (player.score < 0)
            {
                player.score = 0;
            }

            player.container.update_score_text(player.score);
        }
 
        
        // instantiate deathEffect
        GameObject fx = Instantiate(deathEffectPrefab, player.transform.position, Quaternion.identity);
     
        Destroy(fx, 1.5f);


        // respawn the player
        player.respawn(spawn_points[Random.Range(0, spawn_points.Length)].position);
        // A small downward velocity replaces any leftover motion, so the respawned player starts
        // falling from the spawn point.
        player.rig.velocity = new Vector2(0, -5);

    }



    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
      if (start_timer)
        {
            
            round_time -= Time.deltaTime;
            // The cast truncates toward zero, so 4.9 seconds left shows as 4.
            int tampil_detik = (int) round_time;
            text_time.text = tampil_detik.ToString();
        }

        if(round_time < 0 )
        {       
             SceneManager.LoadScene("levelSelect");
           
        }
    }
}
