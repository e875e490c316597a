/*
 * Opens the two upgrade panels and applies the player's pick. Each button changes one PlayerArcade
 * stat or turns on a power, then hands its panel to Close, which resumes play only once neither
 * panel is open. SelectUpgradeBoss stops time itself, while SelectUpgradeLv leaves Time.timeScale
 * as it finds it.
 */
using UnityEngine;

public class UIUpgrade : MonoBehaviour
{
    public PlayerArcade player;
    public GameObject panelLv, panelBoss;

    public void SelectUpgradeLv()
    {
        panelLv.SetActive(true);
        player.inUI = true;
    }

    public void SelectUpgradeBoss()
    {
        Time.timeScale = 0;
        panelBoss.SetActive(true);
        player.inUI = true;
    }

    //boutons du panel de level
    public void UpgradeDamage()
    {
        player.damage++;
        Close(panelLv);
    }

    public void UpgradeIntervalFireBall()
    {
        // Each pick multiplies the interval by 0.9, so 2 becomes 1.8 and a second pick gives 1.62.
        player.shootBasicIntervalFireBall *= 0.9f;
        Close(panelLv);
    }

    public void UpgradeIntervalLightStrike()
    {
        player.shootBasicIntervalLightStrike *= 0.9f;
        Close(panelLv);
    }

    public void UpgradeLife()
    {
        // Sets life back to 10 rather than adding, so a player at 2 ends at 10.
        player.life = 10;
        player.SetUpLifeUI();
        Close(panelLv);
    }

    //boutons du panel de boss
    public void UpgradeNbFireBall()
    {
        player.nbFireBall++;
        Close(panelBoss);
    }

    public void UpgradeLightStrike()
    {
        player.lightStrikeEnabled = true;
        player.lightStrike++;
        Close(panelBoss);
    }

    public void UpgradeShield()
    {
        player.shield++;
        player.shieldGo.SetActive(true);
        Close(panelBoss);
    }

    public void UpgradeGlacialAura()
    {
        player.glacialAura++;
        player.glacialAuraGo.SetActive(true);
        Close(panelBoss);
    }

    //ferme le panel, le jeu reprend si aucun choix n'est ouvert
    private void Close(GameObject panel)
    {
        panel.SetActive(false);

        // A level-up and a boss death can leave both panels open at once; closing one keeps inUI
        // on and time stopped until the other is closed too.
        if (!panelLv.activeSelf && !panelBoss.activeSelf)
        {
            player.inUI = false;
            Time.timeScale = 1;
        }
    }
}
