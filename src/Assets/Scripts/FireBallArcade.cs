/*
 * Homing projectile. Initialisation books its damage against the target's fictiveLife and sets a
 * speed three units above the target's. Each frame it then turns and moves toward the target until
 * the target is within one step, where it deals damage, spawns a short-lived explosion and
 * destroys itself. If the target is destroyed first, the projectile removes itself on its next
 * Update.
 */
using UnityEngine;

public class FireBallArcade : MonoBehaviour
{
    private EnemyArcade enemy;
    private bool isReady;
    public float speedBullet;
    private Vector3 posTarget;
    private int damage;
    private GameObject enemyGo;

    public GameObject fireExplosion;

    public void Initialisation(GameObject target, int _damage)
    {
        enemy = target.GetComponent<EnemyArcade>();
        enemyGo = target;
        damage = _damage;
        // Booking the damage now lets the player's next target search pass over this enemy if the
        // hits already in flight will kill it.
        enemy.fictiveLife -= damage;
        posTarget = enemy.gameObject.transform.position;
        speedBullet = 3 + target.GetComponent<EnemyArcade>().speed;
        isReady = true;
    }

    void Update()
    {
        if (isReady && enemy != null)
        {
            RotateTowardsEnemy();
            Move();
        }

        if(enemy == null)
        {
            Destroy(gameObject);
        }
    }

    private void RotateTowardsEnemy()
    {
        if (enemy != null)
        {
            Vector3 direction = (enemyGo.transform.position - transform.position).normalized;
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.Euler(0f, 0f, angle + 180f);
        }
    }

    private void Move()
    {
        Vector3 dir = (enemyGo.transform.position - transform.position).normalized;

        float moveDistance = speedBullet * Time.deltaTime;

        // Snapping onto the target when the remaining distance fits in one step avoids
        // overshooting; for example, speed 5 over 0.02 s covers 0.1 units.
        if (Vector3.Distance(transform.position, enemyGo.transform.position) <= moveDistance)
        {
            transform.position = enemyGo.transform.position;

            if (enemy != null) // Check if enemy is not null
            {
                enemy.TakeDamage(damage);
            }

            GameObject explosion = Instantiate(fireExplosion, transform.position, Quaternion.identity);
            Destroy(explosion, 0.25f);

            Destroy(gameObject);
        }
        else transform.position += dir * moveDistance;
    }
}
