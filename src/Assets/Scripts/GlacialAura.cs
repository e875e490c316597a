/*
 * Slows enemies inside the aura trigger by glacialAura tenths and divides by the same factor on
 * exit; with glacialAura 3, speed 2 becomes 1.4 inside and returns to 2 outside.
 */
using UnityEngine;

public class GlacialAura : MonoBehaviour
{
    public PlayerArcade player;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.GetComponent<EnemyArcade>() != null)
        {
            collision.GetComponent<EnemyArcade>().speed = collision.GetComponent<EnemyArcade>().speed * (10 - player.glacialAura) / 10;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.GetComponent<EnemyArcade>() != null)
        {
            collision.GetComponent<EnemyArcade>().speed = collision.GetComponent<EnemyArcade>().speed / ((10f - player.glacialAura) / 10f);
        }
    }
}
