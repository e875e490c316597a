// Builds the arcade scene as Unity's editor would: its objects and prefabs, with the names and the wiring that the
// scripts look up.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class ArcadeScene
{
    // each button of a panel, by the command that clicks it: the panel that shows it, and its click
    public static Dictionary<string, (GameObject panel, Action click)> buttons;

    public static void Build()
    {
        var manager = Make<GameManagerArcade>("GameManager");
        manager.miniQuadList = new List<GameObject>();
        // Lays out a 9×9 grid of 4-unit cells centred on the origin: column i % 9 and row i / 9
        // are shifted by 4, so i = 0 sits at (-16, -16), i = 40 at (0, 0) and i = 80 at (16, 16);
        // the tests turn a position back into a cell with round(x / 4) + 4.
        for (int i = 0; i < 81; i++)
        {
            var quad = Make<BoxCollider2D>("MiniQuad", new Vector3((i % 9 - 4) * 4, (i / 9 - 4) * 4, 0));
            quad.isTrigger = true;
            quad.size = new Vector2(4, 4);
            quad.gameObject.AddComponent<MiniQuad>();
            manager.miniQuadList.Add(quad.gameObject);
        }

        manager.enemyBasic = Make<CircleCollider2D>("Enemy").gameObject;
        manager.enemyBasic.AddComponent<EnemyArcade>();
        // The boss carries both UIBossLife and EnemyArcade on one object, and its BossLife child
        // is the bar whose x scale Program prints.
        var boss = Make<UIBossLife>("Boss");
        boss.boss = boss.gameObject.AddComponent<EnemyArcade>();
        boss.gameObject.AddComponent<CircleCollider2D>().radius = 1;
        boss.life = new GameObject("BossLife");
        boss.life.transform.parent = boss.transform;
        manager.enemyBoss = boss.gameObject;
        var fireBall = Make<FireBallArcade>("FireBall");
        fireBall.fireExplosion = new GameObject("Explosion");
        var lightStrike = Make<LightStrikeArcade>("LightStrike");
        // Engine.Prefab takes these out of the scene list, children such as BossLife included, so
        // they get no Start, Update or contacts and are never found; only their Instantiate copies
        // act. The explosion is listed on its own because it is not a child of the fireball.
        foreach (GameObject prefab in new[] { manager.enemyBasic, manager.enemyBoss, fireBall.gameObject, fireBall.fireExplosion, lightStrike.gameObject })
            Engine.Prefab(prefab);

        var player = manager.player = Make<PlayerArcade>("Player", new Vector3(0, 0, -1));
        player.gameObject.AddComponent<CircleCollider2D>();
        player.fireBall = fireBall.gameObject;
        player.lightStrikeGo = lightStrike.gameObject;
        // As a child placed at the player's origin, the shield follows the player; its sprite
        // starts hidden.
        var shield = Make<ShieldArcade>("Shield", default, player.transform);
        shield.player = player;
        shield.gameObject.AddComponent<SpriteRenderer>().enabled = false;
        player.shieldGo = shield.gameObject;
        var aura = Make<GlacialAura>("GlacialAura", default, player.transform);
        aura.player = player;
        var auraCollider = aura.gameObject.AddComponent<CircleCollider2D>();
        auraCollider.isTrigger = true;
        // An enemy circle of the default radius 0.5 overlaps this aura while its centre is closer
        // than 2.5 to the player.
        auraCollider.radius = 2;
        player.glacialAuraGo = aura.gameObject;
        player.imgLife = Make<Image>("ImageLife");
        player.UIClose = new GameObject("UIClose");
        // Parented to UIClose, so the score is shown only together with the game-over panel.
        manager.textScore = Make<TextMeshProUGUI>("TextScore", default, player.UIClose.transform);

        manager.textLevel = Make<TextMeshProUGUI>("TextLevel");
        manager.textExp = Make<TextMeshProUGUI>("TextExp");
        manager.imageToFill = Make<Image>("ImageExp");
        Make<Camera>("Main Camera");
        var ui = manager.uiUpgrade = Make<UIUpgrade>("UIUpgrade");
        ui.player = player;
        ui.panelLv = new GameObject("PanelLv");
        ui.panelBoss = new GameObject("PanelBoss");
        // All start inactive. The shield and aura wait for their boss upgrades, and the panels and
        // UIClose wait for a level-up, a boss death or game over. Program clicks a button only
        // while its panel is active.
        foreach (GameObject hidden in new[] { player.shieldGo, player.glacialAuraGo, player.UIClose, ui.panelLv, ui.panelBoss })
            hidden.SetActive(false);

        // Keys are a command's words joined by single spaces, as Program builds them, so "upgrade
        // damage" matches too.
        buttons = new()
        {
            ["upgrade damage"] = (ui.panelLv, ui.UpgradeDamage),
            ["upgrade fireball-interval"] = (ui.panelLv, ui.UpgradeIntervalFireBall),
            ["upgrade strike-interval"] = (ui.panelLv, ui.UpgradeIntervalLightStrike),
            ["upgrade life"] = (ui.panelLv, ui.UpgradeLife),
            ["upgrade fireball"] = (ui.panelBoss, ui.UpgradeNbFireBall),
            ["upgrade strike"] = (ui.panelBoss, ui.UpgradeLightStrike),
            ["upgrade shield"] = (ui.panelBoss, ui.UpgradeShield),
            ["upgrade aura"] = (ui.panelBoss, ui.UpgradeGlacialAura),
            ["retry"] = (player.UIClose, player.Retry),
            ["camp"] = (player.UIClose, player.GoToCamp),
        };
    }

    /// <summary>
    /// Makes a named object with one component of type T. The parent is set before localPosition,
    /// so the position given is relative to that parent, or world when there is none.
    /// </summary>
    static T Make<T>(string name, Vector3 position = default, Transform parent = null) where T : Component, new()
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = position;
        return go.AddComponent<T>();
    }
}
