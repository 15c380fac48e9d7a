/*
 * Damages any Player-tagged collider it enters, credits the owner set through set_owner, and
 * destroys itself on its first trigger contact or after five seconds.
 */
using UnityEngine;

public class fireball : MonoBehaviour
{
    public int damage;
    public playerControler owner;

    void Start()
    {
        Destroy(gameObject, 5);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            collision.GetComponent<playerControler>().take_damage(damage,owner);
        }
        Destroy(gameObject);
    }

    public void set_owner(playerControler new_owner)
    {
        owner = new_owner;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
