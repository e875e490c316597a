/*
 * Scales the boss bar's x to life over initialLife, so 750 of 1500 gives 0.5, and opens the boss
 * upgrade choice when the boss object is destroyed.
 */
using UnityEngine;

public class UIBossLife : MonoBehaviour
{
    public GameObject life;
    public EnemyArcade boss;
    public void setLifeUI()
    {
        if (boss.life > 0)
        {
            float healthRatio = (float)boss.life / (float)boss.initialLife;
            life.transform.localScale = new Vector3(healthRatio, life.transform.localScale.y, life.transform.localScale.z);
        }
    }

    private void OnDestroy()
    {
        GameObject.Find("GameManager").GetComponent<GameManagerArcade>().uiUpgrade.SelectUpgradeBoss();
    }
}
