/*
 * Moves one enemy each frame toward the player, either re-aiming every frame or along a held
 * direction, and removes it on death. Start scales life, speed and experience reward from the
 * manager's wave counter. TakeDamage drops the enemy from its grid cell's list, pays experience
 * and destroys it.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyArcade : MonoBehaviour
{
    [System.NonSerialized] public float speed = 2;
    /// <summary>
    /// fictiveLife is life minus damage already booked by projectiles in flight; targeting reads it
    /// to skip enemies whose booked hits will already kill them.
    /// </summary>
    [System.NonSerialized] public int damage = 1, life, fictiveLife;
    private int expGiven;
    [System.NonSerialized] public bool accurateFollow;
    [System.NonSerialized] public int initialLife;
    [System.NonSerialized] public MiniQuad miniQuad;
    private Vector3 directionFixe;
    private GameObject player;

    private GameManagerArcade manager;

    void Start()
    {
        player = GameObject.Find("Player");
        manager = GameObject.Find("GameManager").GetComponent<GameManagerArcade>();

        // A preset initialLife (the boss case) is kept; otherwise integer division gives, for
        // example, wave 7 → 1 + 2 = 3 life.
        life = initialLife > 0 ? initialLife : 1 + (manager.waveSpawned / 3);
        fictiveLife = life;

        // waveSpawned / 5 is integer division before scaling, so wave 12 gives 2 * 0.2 + 1.5 =
        // 1.9.
        speed = 1.5f + (manager.waveSpawned / 5 * 0.2f);
        if (speed > 10) speed = 10;

        expGiven = manager.waveSpawned + 2;
    }
    public void SetDirection(Vector3 posTarget)
    {
        // The direction comes from the player's position at this moment and is then held until
        // accurateFollow is set again.
        directionFixe = (player.transform.position - transform.position).normalized;
        accurateFollow = false;
    }

    void Update()
    {
        if (accurateFollow)
        {
            Vector3 dir = (player.transform.position - transform.position).normalized;

            transform.Translate(dir * speed * Time.deltaTime);
        }
        else transform.Translate(directionFixe * speed * Time.deltaTime);
    }

    public void TakeDamage(int damage)
    {

        life -= damage;

        if (gameObject.GetComponent<UIBossLife>() != null)
        {
            gameObject.GetComponent<UIBossLife>().setLifeUI();
        }

        if (life <= 0)
        {
            miniQuad.listEnemy.Remove(this);
            manager.GiveExp(expGiven);
            Destroy(gameObject);
        }
    }
}
