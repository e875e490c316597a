/*
 * Controls the player: a right-click sets a destination it walks to, and on timers it fires
 * fireballs and, once enabled, light strikes at the nearest enemies not yet fully booked. Targets
 * come from the enemy list of the player's grid cell, or else from its neighbours; the grid cells
 * set x and y as the player enters them. Touching an enemy costs the shield or life and kills the
 * enemy. At zero life it shows the score and stops time, and Retry and GoToCamp reload scenes.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayerArcade : MonoBehaviour
{
    private Vector3 positionCible;
    /// <summary>
    /// True while walking to positionCible; it is cleared on arrival or on any collision.
    /// </summary>
    private bool deplacementEnCours = false;
    [System.NonSerialized] public int x, y;
    public float vitesseDeplacement = 2.5f;
    public GameManagerArcade manager;
    /// <summary>
    /// While this is set, Update does nothing, so there is no movement and no shooting.
    /// </summary>
    [System.NonSerialized] public bool inUI;
    public GameObject shieldGo, glacialAuraGo;
    [System.NonSerialized] public bool lightStrikeEnabled;

    public GameObject fireBall, lightStrikeGo;

    private float elapsedTimeFireBall, elapsedTimeLightStrike;
    [System.NonSerialized] public float shootBasicIntervalFireBall, shootBasicIntervalLightStrike;

    [System.NonSerialized] public int damage = 1;
    [System.NonSerialized] public int nbFireBall = 1;
    /// <summary>
    /// Life starts at 10, the scale SetUpLifeUI divides by; shield, glacialAura and lightStrike are
    /// upgrade levels read by ShieldArcade, GlacialAura and the strike loop.
    /// </summary>
    [System.NonSerialized] public int life = 10, shield, glacialAura, lightStrike;

    public GameObject UIClose;

    public Image imgLife;
    void Start()
    {
        manager = GameObject.Find("GameManager").GetComponent<GameManagerArcade>();
        // Starting the timers at the interval makes the first volleys fire on the first frame.
        elapsedTimeFireBall = 2;
        elapsedTimeLightStrike = 2;
        shootBasicIntervalFireBall = 2;
        shootBasicIntervalLightStrike = 2;
        imgLife.color = Color.green;
        imgLife.fillAmount = 1;
    }

    void Update()
    {
        if (!inUI)
        {
            Move();
            elapsedTimeFireBall += Time.deltaTime;

            if (elapsedTimeFireBall >= shootBasicIntervalFireBall)
            {
                elapsedTimeFireBall = 0;

                // Each shot searches again. Because Initialisation lowers the chosen enemy's
                // fictiveLife, the next search moves on once booked damage would kill an enemy,
                // and the loop stops when no target remains. For example, nbFireBall 3 against one
                // enemy with fictiveLife 2 and damage 1 fires two fireballs, then breaks.
                for (int i = 0; i <  nbFireBall; i++ )
                {
                    EnemyArcade target = SearchTarget();
                    

                    // The null check on a Unity object also treats an already destroyed enemy as
                    // absent.
                    if (target != null && target.gameObject != null && target.fictiveLife > 0)
                    {
                        GameObject fireBallGo = Instantiate(fireBall, transform.position, Quaternion.identity);
                        // The projectile starts at the player and carries the player's current
                        // damage.
                        fireBallGo.GetComponent<FireBallArcade>().Initialisation(target.gameObject, damage);
                    }
                    else break;
                }
            }

            if (lightStrikeEnabled)
            {
                elapsedTimeLightStrike += Time.deltaTime;
                if (elapsedTimeLightStrike >= shootBasicIntervalLightStrike)
                {
                    elapsedTimeLightStrike = 0;

                    // Light strikes share the fireball damage; up to lightStrike strikes fire per
                    // interval, using the same booking loop.
                    for (int i = 0; i < lightStrike; i++)
                    {
                        EnemyArcade target = SearchTarget();


                        if (target != null && target.gameObject != null && target.fictiveLife > 0)
                        {
                            // It is spawned on the target itself, and its damage lands inside
                            // Initialisation.
                            GameObject lightStrike_go = Instantiate(lightStrikeGo, target.transform.position, Quaternion.identity);
                            lightStrike_go.GetComponent<LightStrikeArcade>().Initialisation(target.gameObject, damage);
                        }
                        else break;
                    }
                }
            }
        }
    }

    private void Move()
    {
        // Mouse button 1 is the right button; only the frame of the press sets a new destination.
        if (Input.GetMouseButtonDown(1))
        {
            positionCible = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // ScreenToWorldPoint returns a point at the camera's depth, so the player's own z is
            // kept.
            positionCible.z = transform.position.z;
            deplacementEnCours = true;
        }

        if (deplacementEnCours)
        {
            Vector3 direction = (positionCible - transform.position).normalized;
            float distanceToMove = vitesseDeplacement * Time.deltaTime;

            // Snapping onto the target when it is within one step ends the walk without overshoot.
            if (Vector3.Distance(transform.position, positionCible) <= distanceToMove)
            {
                transform.position = positionCible;
                deplacementEnCours = false;
            }
            else transform.position += direction * distanceToMove;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Any collision, enemy or not, ends the current walk.
        deplacementEnCours = false;

        if (collision.gameObject.GetComponent<EnemyArcade>() != null)
        {
            //si bouclier actif on le desactive
            if (shieldGo.GetComponent<ShieldArcade>().activated)
            {
                shieldGo.GetComponent<ShieldArcade>().DesactivateShield();
            }
            else
            {
                //prendre les dégats
                life -= collision.gameObject.GetComponent<EnemyArcade>().damage;
                SetUpLifeUI();

                //game over si 0 de vie
                if (life <= 0)
                {
                    // Game over stops time; Retry and GoToCamp set it back to 1.
                    manager.textScore.text = "Score\n" + manager.score;
                    UIClose.SetActive(true);
                    Time.timeScale = 0;
                }
            }

            //le monstre meurt quoi qu'il arrive
            collision.gameObject.GetComponent<EnemyArcade>().TakeDamage(int.MaxValue);
        }
    }

    public void SetUpLifeUI()
    {
        imgLife.color = life > 3 ? Color.green : Color.red;
        // Assumes a maximum of 10: life 7 gives a 0.7 green bar, and 3 or less turns it red.
        imgLife.fillAmount = (float)life / 10;
    }

    /// <summary>
    /// Returns the nearest enemy with fictiveLife above zero, or null. Neighbour cells are read
    /// only when the player's own cell list is empty, so if that list holds only booked enemies the
    /// result is null. For indices 0 to 8 the branches below exclude each other: interior, corner
    /// or edge, each listing only the neighbours that exist there.
    /// </summary>
    private EnemyArcade SearchTarget()
    {
        List<EnemyArcade> allEnemy = new List<EnemyArcade>();
        if (manager.miniQuad[x, y].GetComponent<MiniQuad>().listEnemy.Count > 0)
        {
            EnemyArcade target = GetClosestEnemy(manager.miniQuad[x, y].GetComponent<MiniQuad>().listEnemy);
            if (target != null) return target;
        }

        else
        {
            // Interior cells read all eight neighbours.
            if (x != 0 && y != 0 && x != 8 && y != 8)
            {
                allEnemy.AddRange(manager.miniQuad[x - 1, y - 1].GetComponent<MiniQuad>().listEnemy);
                allEnemy.AddRange(manager.miniQuad[x - 1, y].GetComponent<MiniQuad>().listEnemy);
                allEnemy.AddRange(manager.miniQuad[x - 1, y + 1].GetComponent<MiniQuad>().listEnemy);

                allEnemy.AddRange(manager.miniQuad[x + 1, y - 1].GetComponent<MiniQuad>().listEnemy);
                allEnemy.AddRange(manager.miniQuad[x + 1, y].GetComponent<MiniQuad>().listEnemy);
                allEnemy.AddRange(manager.miniQuad[x + 1, y + 1].GetComponent<MiniQuad>().listEnemy);

                allEnemy.AddRange(manager.miniQuad[x, y + 1].GetComponent<MiniQuad>().listEnemy);
                allEnemy.AddRange(manager.miniQuad[x, y - 1].GetComponent<MiniQuad>().listEnemy);

                if (allEnemy.Count > 0)
                {
                    // This can still be null if every neighbouring enemy is booked, and no later
                    // branch runs.
                    return GetClosestEnemy(allEnemy);
                }
            }

            // Left corners: (0,0) reads (0,1), (1,0) and (1,1); (0,8) reads (1,8), (1,7) and
            // (0,7).
            if ((x == 0 && y == 0) || (x == 0 && y == 8))
            {
                if (y == 0)
                {
                    allEnemy.AddRange(manager.miniQuad[x, y + 1].GetComponent<MiniQuad>().listEnemy);
                    allEnemy.AddRange(manager.miniQuad[x + 1, y].GetComponent<MiniQuad>().listEnemy);
                    allEnemy.AddRange(manager.miniQuad[x + 1, y + 1].GetComponent<MiniQuad>().listEnemy);
                    if (allEnemy.Count > 0)
                    {
                        return GetClosestEnemy(allEnemy);
                    }
                }
                else if (y == 8)
                {
                    allEnemy.AddRange(manager.miniQuad[x + 1, y].GetComponent<MiniQuad>().listEnemy);
                    allEnemy.AddRange(manager.miniQuad[x + 1, y - 1].GetComponent<MiniQuad>().listEnemy);
                    allEnemy.AddRange(manager.miniQuad[x, y - 1].GetComponent<MiniQuad>().listEnemy);
                    if (allEnemy.Count > 0)
                    {
                        return GetClosestEnemy(allEnemy);
                    }
                }
            }

            // Right corners mirror those, reading column 7 and the next row inward.
            if ((x == 8 && y == 0) || (x == 8 && y == 8))
            {
                if (y == 0)
                {
                    allEnemy.AddRange(manager.miniQuad[x - 1, y].GetComponent<MiniQuad>().listEnemy);
                    allEnemy.AddRange(manager.miniQuad[x - 1, y + 1].GetComponent<MiniQuad>().listEnemy);
                    allEnemy.AddRange(manager.miniQuad[x, y + 1].GetComponent<MiniQuad>().listEnemy);
                    if (allEnemy.Count > 0)
                    {
                        return GetClosestEnemy(allEnemy);
                    }
                }
                else if (y == 8)
                {
                    allEnemy.AddRange(manager.miniQuad[x - 1, y].GetComponent<MiniQuad>().listEnemy);
                    allEnemy.AddRange(manager.miniQuad[x - 1, y - 1].GetComponent<MiniQuad>().listEnemy);
                    allEnemy.AddRange(manager.miniQuad[x, y - 1].GetComponent<MiniQuad>().listEnemy);
                    if (allEnemy.Count > 0)
                    {
                        return GetClosestEnemy(allEnemy);
                    }
                }
            }

            // Edge cells read five neighbours; for row 0 these are the three cells in row 1 and
            // the two side cells.
            if (y == 0 && x != 0 && x != 8)
            {
                allEnemy.AddRange(manager.miniQuad[x - 1, y + 1].GetComponent<MiniQuad>().listEnemy);
                allEnemy.AddRange(manager.miniQuad[x, y + 1].GetComponent<MiniQuad>().listEnemy);
                allEnemy.AddRange(manager.miniQuad[x + 1, y + 1].GetComponent<MiniQuad>().listEnemy);
                allEnemy.AddRange(manager.miniQuad[x - 1, y].GetComponent<MiniQuad>().listEnemy);
                allEnemy.AddRange(manager.miniQuad[x + 1, y].GetComponent<MiniQuad>().listEnemy);
                if (allEnemy.Count > 0)
                {
                    return GetClosestEnemy(allEnemy);
                }
            }

            if (y == 8 && x != 0 && x != 8)
            {
                allEnemy.AddRange(manager.miniQuad[x - 1, y - 1].GetComponent<MiniQuad>().listEnemy);
                allEnemy.AddRange(manager.miniQuad[x, y - 1].GetComponent<MiniQuad>().listEnemy);
                allEnemy.AddRange(manager.miniQuad[x + 1, y - 1].GetComponent<MiniQuad>().listEnemy);
                allEnemy.AddRange(manager.miniQuad[x - 1, y].GetComponent<MiniQuad>().listEnemy);
                allEnemy.AddRange(manager.miniQuad[x + 1, y].GetComponent<MiniQuad>().listEnemy);
                if (allEnemy.Count > 0)
                {
                    return GetClosestEnemy(allEnemy);
                }
            }

            // For example, x 0, y 4 reads (1,3), (1,4), (1,5), (0,5) and (0,3).
            if (x == 0 && y != 0 && y != 8)
            {
                allEnemy.AddRange(manager.miniQuad[x + 1, y - 1].GetComponent<MiniQuad>().listEnemy);
                allEnemy.AddRange(manager.miniQuad[x + 1, y].GetComponent<MiniQuad>().listEnemy);
                allEnemy.AddRange(manager.miniQuad[x + 1, y + 1].GetComponent<MiniQuad>().listEnemy);
                allEnemy.AddRange(manager.miniQuad[x, y + 1].GetComponent<MiniQuad>().listEnemy);
                allEnemy.AddRange(manager.miniQuad[x, y - 1].GetComponent<MiniQuad>().listEnemy);
                if (allEnemy.Count > 0)
                {
                    return GetClosestEnemy(allEnemy);
                }
            }

            if (x == 8 && y != 0 && y != 8)
            {
                allEnemy.AddRange(manager.miniQuad[x - 1, y - 1].GetComponent<MiniQuad>().listEnemy);
                allEnemy.AddRange(manager.miniQuad[x - 1, y].GetComponent<MiniQuad>().listEnemy);
                allEnemy.AddRange(manager.miniQuad[x - 1, y + 1].GetComponent<MiniQuad>().listEnemy);
                allEnemy.AddRange(manager.miniQuad[x, y + 1].GetComponent<MiniQuad>().listEnemy);
                allEnemy.AddRange(manager.miniQuad[x, y - 1].GetComponent<MiniQuad>().listEnemy);
                if (allEnemy.Count > 0)
                {
                    return GetClosestEnemy(allEnemy);
                }
            }
        }

        return null;
    }

    private EnemyArcade GetClosestEnemy(List<EnemyArcade> enemyList)
    {

        if (enemyList.Count > 0)
        {
            EnemyArcade closestEnemy = null;
            // Linear scan; the strict less-than keeps the first of two equally close enemies.
            float closestDistance = Mathf.Infinity;

            foreach (EnemyArcade enemy in enemyList)
            {
                // Booked enemies are skipped, so a list holding only booked enemies yields null.
                if (enemy.fictiveLife > 0)
                {
                    float distance = Vector3.Distance(transform.position, enemy.transform.position);

                    if (distance < closestDistance)
                    {
                        closestEnemy = enemy;
                        closestDistance = distance;
                    }
                }
            }

            return closestEnemy;
        }

        return null;
    }
    public void Retry()
    {
        // timeScale is not reset by loading a scene, so it is set back to 1 before reloading after
        // a game-over pause.
        Time.timeScale = 1;
        SceneManager.LoadScene("ArcadeScene");
    }

    public void GoToCamp()
    {
        Time.timeScale = 1;
        SceneManager.LoadScene("CampScene");
    }
}
