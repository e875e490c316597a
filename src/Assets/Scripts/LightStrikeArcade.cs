/*
 * Instant hit: Initialisation books the damage against fictiveLife, applies it at once, then keeps
 * the object 0.2 seconds before destroying it.
 */
using UnityEngine;

public class LightStrikeArcade : MonoBehaviour
{
    private EnemyArcade enemy;
    private int damage;

    public void Initialisation(GameObject target, int _damage)
    {
        enemy = target.GetComponent<EnemyArcade>();

        damage = _damage;

        enemy.fictiveLife -= damage;


        if (enemy != null) // Check if enemy is not null
        {
            enemy.TakeDamage(damage);
        }
        Destroy(gameObject, 0.2f);
    }
}
