/*
 * Forwards 2D collisions and trigger entries to the Paddle singleton, passing the other object and
 * whether it arrived through a trigger.
 */
using UnityEngine;

public class PaddleCollision : MonoBehaviour
{
    void OnCollisionEnter2D(Collision2D collision)
    {
        // Collisions with no contact points are ignored.
        if (collision == null ||
            collision.contacts == null ||
            collision.contacts.Length == 0)
        {
            return;
        }

        MonoBehaviourSingleton<Paddle>.Instance.on_collision(collision.gameObject, false);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        MonoBehaviourSingleton<Paddle>.Instance.on_collision(other.gameObject, true);
    }
}
