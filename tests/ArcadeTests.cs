using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// the stand-in's state is static: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The jobs of the arcade scene, through its scripts as ArcadeScene joins them; each test starts after the first frame.
public class ArcadeTests
{
    readonly GameManagerArcade manager;
    readonly PlayerArcade player;
    readonly UIUpgrade ui;

    public ArcadeTests()
    {
        Engine.Scenes["ArcadeScene"] = ArcadeScene.Build;
        // timeScale is static and Load leaves it alone, so a test that ended paused, with a panel
        // open or at game over, would otherwise stop this one's frames.
        Time.timeScale = 1;
        SceneManager.LoadScene("ArcadeScene");
        manager = GameObject.Find("GameManager").GetComponent<GameManagerArcade>();
        player = manager.player;
        ui = manager.uiUpgrade;
        // Tests see waveSpawned 1 and five enemies after this frame.
        Engine.Frame(0.02f);
    }

    static void Wait(float seconds)
    {
        // Rounds to whole frames like Program, so Wait(1) runs 50 frames and Wait(0.9f) runs 45.
        for (int i = 0; i < Math.Round(seconds / 0.02f); i++) Engine.Frame(0.02f);
    }

    static EnemyArcade[] Enemies => Object.FindObjectsOfType<EnemyArcade>();

    /// <summary>
    /// Reverses ArcadeScene's layout: x = -16 gives round(-4) + 4 = 0, and x = 1.5 gives
    /// round(0.375) + 4 = 4.
    /// </summary>
    static (int x, int y) QuadOf(EnemyArcade enemy) =>
        ((int)MathF.Round(enemy.transform.position.x / 4) + 4, (int)MathF.Round(enemy.transform.position.y / 4) + 4);

    /// <summary>
    /// True when every enemy of the wave shares the column min or max, or the row min or max.
    /// </summary>
    static bool OnOneSide(EnemyArcade[] wave, int min, int max) =>
        wave.All(e => QuadOf(e).x == min) || wave.All(e => QuadOf(e).x == max) || wave.All(e => QuadOf(e).y == min) || wave.All(e => QuadOf(e).y == max);

    EnemyArcade Spawn(float x, float y) =>
        Object.Instantiate(manager.enemyBasic, new Vector3(x, y, -1), Quaternion.identity).GetComponent<EnemyArcade>();

    static void KillTheFirstWave()
    {
        // The first wave was made during the constructor's frame, after that frame's snapshot of
        // the scene, so this frame is the first in which those enemies run Start.
        Engine.Frame(0.02f);
        foreach (EnemyArcade enemy in Enemies) enemy.TakeDamage(int.MaxValue);
    }

    // seconds until the next wave, then the enemies that it brought
    float UntilNextWave(out EnemyArcade[] wave)
    {
        int waveSpawned = manager.waveSpawned;
        float seconds = 0;
        // Gives up after 100 s (5000 frames), so a wave that never comes shows up as about 100.
        for (; manager.waveSpawned == waveSpawned && seconds < 100; seconds += 0.02f) Engine.Frame(0.02f);
        // The wave is taken to be the enemies whose miniQuad is still null.
        wave = Enemies.Where(e => e.miniQuad == null).ToArray();
        return seconds;
    }

    [Fact]
    public void SceneStartsWithAnEmptyLevelAFullLifeAndThePlayerInTheCentreQuad()
    {
        Assert.Equal(("Lv.0", "0 / 20", 0f), (manager.textLevel.text, manager.textExp.text, manager.imageToFill.fillAmount));
        Assert.Equal((1f, Color.green), (player.imgLife.fillAmount, player.imgLife.color));
        // Cell (4, 4) is the grid's centre.
        Assert.Equal((4, 4, 4, 4), (player.x, player.y, manager.x, manager.y));
    }

    [Fact]
    public void FirstWaveComesAtOnceOnOneSideOfTheBlockAndTheNextAfterTheInterval()
    {
        Assert.Equal(1, manager.waveSpawned);
        Assert.Equal(5, Enemies.Length);
        Assert.True(OnOneSide(Enemies, 1, 7));
        Assert.Equal(15, Math.Round(UntilNextWave(out EnemyArcade[] wave)));
        Assert.Equal(5, wave.Length);
    }

    [Fact]
    public void WavesGrowEveryThirdWaveAndTheirIntervalShrinksToTheFloorThatTheLevelSets()
    {
        // The life is raised so that eight waves cannot end the game.
        player.life = 1000;
        // Gives each level exactly its threshold, 20 + 5·l·(l + 1): 20 for level 0, 30 for level
        // 1, 50 for level 2, up to level 21. One UpgradeDamage then closes the level panel and
        // resumes time.
        for (int level = 0; level < 21; level++) manager.GiveExp(20 + 5 * level * (level + 1));
        ui.UpgradeDamage();
        // Puts the player in corner cell (0, 0), so each wave's block is clipped to cells 0 to 3.
        player.transform.position = new Vector3(-16, -16, -1);
        var intervals = new List<double>();
        var sizes = new List<int>();
        for (int i = 0; i < 8; i++)
        {
            intervals.Add(Math.Round(UntilNextWave(out EnemyArcade[] wave)));
            sizes.Add(wave.Length);
            // the block clipped at the grid's corner
            Assert.True(OnOneSide(wave, 0, 3) && wave.All(e => QuadOf(e).x <= 3 && QuadOf(e).y <= 3));
        }
        Assert.Equal(new double[] { 15, 14, 13, 11, 9, 6, 4, 4 }, intervals);
        Assert.Equal(new[] { 5, 5, 6, 6, 6, 7, 7, 7 }, sizes);
    }

    [Fact]
    public void EnemiesKeepTheirHeadingFarFromThePlayerAndChaseItWithinTwoQuads()
    {
        // The enemy sits in cell (4, 1), three rows below the player, who is sent right to x = 8.
        EnemyArcade enemy = Spawn(0, -12);
        Engine.PressRight(new Vector3(8, 0, 0));
        Engine.Frame(0.02f);
        MiniQuad far = manager.miniQuad[4, 1].GetComponent<MiniQuad>();
        Assert.True(enemy.miniQuad == far && far.listEnemy.Contains(enemy) && !enemy.accurateFollow);
        Wait(0.9f);
        // While still far from the player, the enemy keeps its heading straight up and does not
        // follow the player's x.
        Assert.Equal((0f, false), (enemy.transform.position.x, enemy.accurateFollow));
        Wait(0.3f);
        // After 1.2 s it has entered cell (4, 2), two rows from the player, and has left the old
        // cell's list.
        Assert.True(enemy.miniQuad == manager.miniQuad[4, 2].GetComponent<MiniQuad>() && !far.listEnemy.Contains(enemy));
        Assert.True(enemy.accurateFollow);
        Wait(0.5f);
        Assert.True(enemy.transform.position.x > 0.1f);
    }

    [Fact]
    public void RightClickSendsThePlayerThereAndTouchingAnEnemyStopsIt()
    {
        // Fireballs are held back so that they cannot kill the enemy placed on the path below.
        player.shootBasicIntervalFireBall = 100;
        Engine.PressRight(new Vector3(4, 0, 0));
        Wait(1);
        Assert.Equal(2.5f, player.transform.position.x, 1);
        Wait(1);
        // x = 4 lies in cell column 5.
        Assert.Equal((new Vector3(4, 0, -1), 5), (player.transform.position, player.x));
        // This enemy lies on the way back towards x = -4, so the player stops on touching it,
        // somewhere past x = 1.
        Spawn(1, 0);
        Engine.PressRight(new Vector3(-4, 0, 0));
        Wait(1);
        float stoppedAt = player.transform.position.x;
        Wait(1);
        Assert.True(stoppedAt > 1 && player.transform.position.x == stoppedAt);
    }

    [Fact]
    public void FireBallsFlyAtTheNearestEnemiesOfThePlayersQuadFirstAndLeaveAnExplosion()
    {
        // Two fireballs per shot, one shot every frame. near (1.5, 1.5) and nearer (-1, 1.5) are
        // in the player's cell, while neighbour (-4, 0) is in cell (3, 4); both fireballs go to
        // the first two, whose fictiveLife drops to 0.
        player.nbFireBall = 2;
        player.shootBasicIntervalFireBall = 0.02f;
        EnemyArcade near = Spawn(1.5f, 1.5f), nearer = Spawn(-1, 1.5f), neighbour = Spawn(-4, 0);
        Engine.Frame(0.02f);
        Assert.Equal(2, Object.FindObjectsOfType<FireBallArcade>().Length);
        Assert.Equal((0, 0, 1), (near.fictiveLife, nearer.fictiveLife, neighbour.fictiveLife));
        Wait(0.4f);
        Assert.True(near == null && nearer == null);
        // The explosion outlives the dead enemies, and 0.5 s later it is gone.
        Assert.NotNull(GameObject.Find("Explosion"));
        Wait(0.5f);
        Assert.Null(GameObject.Find("Explosion"));
    }

    [Fact]
    public void FireBallsFindTheNeighboursAtTheGridsCornersAndEdges()
    {
        KillTheFirstWave();
        player.shootBasicIntervalFireBall = 0.02f;
        // Each row gives the player's cell and an enemy in the diagonal neighbour towards the
        // centre, covering the four corners, the four edges and the centre.
        foreach (var (x, y, ex, ey) in new[] { (0, 0, 1, 1), (0, 8, 1, 7), (8, 0, 7, 1), (8, 8, 7, 7), (4, 0, 3, 1), (4, 8, 5, 7), (0, 4, 1, 3), (8, 4, 7, 5), (4, 4, 5, 5) })
        {
            player.transform.position = new Vector3((x - 4) * 4, (y - 4) * 4, -1);
            EnemyArcade enemy = Spawn((ex - 4) * 4, (ey - 4) * 4);
            // Set before the enemy's first frame, so the hit leaves it alive and fictiveLife shows
            // that a fireball was aimed at it.
            enemy.initialLife = 100;
            Engine.Frame(0.02f);
            Assert.True(enemy.fictiveLife < enemy.life, $"player in quad ({x}, {y})");
        }
    }

    [Fact]
    public void AKilledEnemyLeavesItsQuadIsDestroyedAndGivesExpAndScore()
    {
        Engine.Frame(0.02f);
        EnemyArcade enemy = Enemies[0];
        MiniQuad quad = enemy.miniQuad;
        enemy.TakeDamage(1);
        Engine.Frame(0.02f);
        Assert.True(enemy == null && !quad.listEnemy.Contains(enemy));
        // One kill gives 3 exp of 20, so the bar fills to 3 / 20 = 0.15, and the score is 3 at
        // wave 1.
        Assert.Equal(("3 / 20", 0.15f, 3), (manager.textExp.text, manager.imageToFill.fillAmount, manager.score));
    }

    [Fact]
    public void ExpCarriesOverALevelTheThresholdGrowsAndTheScoreCountsTheWave()
    {
        manager.waveSpawned = 3;
        // 25 exp passes the threshold of 20 and carries 5 over into level 1, whose threshold is
        // 30; adding 24 gives 29 / 30.
        manager.GiveExp(25);
        ui.UpgradeDamage();
        manager.GiveExp(24);
        Assert.Equal(("Lv.1", "29 / 30"), (manager.textLevel.text, manager.textExp.text));
        manager.GiveExp(1);
        // 25 + 24 + 1 = 50 exp at wave 3 fits a score of 150, as 3 exp at wave 1 gave a score of
        // 3.
        Assert.Equal(("Lv.2", "0 / 50", 150), (manager.textLevel.text, manager.textExp.text, manager.score));
    }

    [Fact]
    public void ALevelUpPausesForTheLevelChoiceAndAPickAppliesAndResumes()
    {
        manager.GiveExp(20);
        // A level-up opens the level panel and stops time.
        Assert.Equal(("Lv.1", "0 / 30", 0f), (manager.textLevel.text, manager.textExp.text, Time.timeScale));
        Assert.True(ui.panelLv.activeSelf && player.inUI);
        // Clicks through the same table that Program uses.
        ArcadeScene.buttons["upgrade damage"].click();
        Assert.Equal((2, 1f, false, false), (player.damage, Time.timeScale, player.inUI, ui.panelLv.activeSelf));
    }

    [Fact]
    public void LevelPicksShortenTheIntervalsOrGiveTheLifeBack()
    {
        player.life = 2;
        foreach (Action pick in new Action[] { ui.UpgradeIntervalFireBall, ui.UpgradeIntervalLightStrike, ui.UpgradeLife })
        {
            // The panel is opened before each pick, so each pick's Close sees no open panel and
            // resumes play.
            ui.SelectUpgradeLv();
            pick();
        }
        Assert.Equal(1.8f, player.shootBasicIntervalFireBall, 4);
        Assert.Equal(1.8f, player.shootBasicIntervalLightStrike, 4);
        Assert.Equal((10, 1f, Color.green), (player.life, player.imgLife.fillAmount, player.imgLife.color));
    }

    [Fact]
    public void ALevelUpAndABossDeathInOneFrameEachGetTheirChoice()
    {
        manager.GiveExp(20);
        // Both panels are now open, so closing the level choice alone leaves the game paused.
        ui.SelectUpgradeBoss();
        ui.UpgradeDamage();
        Assert.Equal((0f, true), (Time.timeScale, player.inUI));
        ui.UpgradeNbFireBall();
        Assert.Equal((1f, false, 2), (Time.timeScale, player.inUI, player.nbFireBall));
    }

    [Fact]
    public void EveryTenthWaveABossComesWhoseBarFollowsItsLifeAndWhoseDeathOpensTheBossChoice()
    {
        Engine.Frame(0.02f);
        manager.waveSpawned = 10;
        // The wave that follows waveSpawned 10 brings the boss, and the next frame lets it start.
        UntilNextWave(out _);
        Engine.Frame(0.02f);
        UIBossLife boss = Object.FindObjectsOfType<UIBossLife>().Single();
        Assert.Equal((1500, 1500), (boss.boss.life, boss.boss.fictiveLife));
        Object.Instantiate(player.fireBall, player.transform.position, Quaternion.identity).GetComponent<FireBallArcade>().Initialisation(boss.gameObject, 1);
        // Waits up to 500 frames (10 s) for the fireball to reach the boss.
        for (int i = 0; i < 500 && boss.boss.life == 1500; i++) Engine.Frame(0.02f);
        Assert.Equal(1499, boss.boss.life);
        // The bar's x scale is life over 1500.
        Assert.Equal(1499 / 1500f, boss.life.transform.localScale.x, 5);
        boss.boss.TakeDamage(1499);
        Engine.Frame(0.02f);
        // The boss's death opens the boss panel and pauses the game.
        Assert.True(boss == null && ui.panelBoss.activeSelf && player.inUI);
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void APickedLightStrikeHitsTheNearestEnemyAtOnce()
    {
        // The boss panel is opened first, so the click's Close finds it and play resumes.
        ui.SelectUpgradeBoss();
        ArcadeScene.buttons["upgrade strike"].click();
        EnemyArcade enemy = Spawn(-4, 0);
        Engine.Frame(0.02f);
        Assert.NotNull(GameObject.Find("LightStrike"));
        // The strike kills the enemy in its first frame, giving the 3 exp of a kill.
        Assert.Equal((0, "3 / 20"), (enemy.life, manager.textExp.text));
        Wait(0.2f);
        // The strike object is gone within 0.2 s.
        Assert.Null(GameObject.Find("LightStrike"));
    }

    [Fact]
    public void APickedShieldRisesTakesAHitInsteadOfTheLifeAndRisesAgainLater()
    {
        KillTheFirstWave();
        // Each of the five picks opens the boss panel first, so each click applies.
        for (int i = 0; i < 5; i++)
        {
            ui.SelectUpgradeBoss();
            ArcadeScene.buttons["upgrade shield"].click();
        }
        Engine.Frame(0.02f);
        SpriteRenderer sprite = player.shieldGo.GetComponent<SpriteRenderer>();
        Assert.True(sprite.enabled);
        EnemyArcade enemy = Spawn(0, 0);
        Engine.Frame(0.02f);
        // The enemy placed on the player dies; the shield takes the hit and drops, and the life
        // stays at 10.
        Assert.Equal((true, false, 10), (enemy == null, sprite.enabled, player.life));
        Wait(9.9f);
        // The shield comes back between 9.9 s and 10.1 s after the hit.
        Assert.False(sprite.enabled);
        Wait(0.2f);
        Assert.True(sprite.enabled);
    }

    [Fact]
    public void EnemiesInsideThePickedGlacialAuraSlowDownAndGetTheirSpeedBackOnLeaving()
    {
        KillTheFirstWave();
        ui.SelectUpgradeBoss();
        ArcadeScene.buttons["upgrade aura"].click();
        // At (-2, 0), the enemy's centre is within 2.5 of the player, so it starts inside the
        // aura.
        EnemyArcade enemy = Spawn(-2, 0);
        Engine.PressRight(new Vector3(12, 0, 0));
        Engine.Frame(0.02f);
        // 1.35 is 0.9 × 1.5: slowed while inside the aura.
        Assert.Equal(1.35f, enemy.speed, 4);
        // By now the player has moved far to the right, taking the aura away, and the speed is 1.5
        // again.
        Wait(3);
        Assert.Equal(1.5f, enemy.speed, 4);
    }

    [Fact]
    public void AnEnemyTouchingThePlayerDiesAndTakesItsDamageOffTheLifeUntilGameOver()
    {
        player.life = 4;
        EnemyArcade enemy = Spawn(0, 0);
        Engine.Frame(0.02f);
        // One touching enemy takes one life: 3 of 10 shows as a 0.3 bar, turned red.
        Assert.Equal((3, 0.3f, Color.red), (player.life, player.imgLife.fillAmount, player.imgLife.color));
        player.life = 1;
        Spawn(0, 0);
        Engine.Frame(0.02f);
        // At life 1 another touch ends the game and shows UIClose with the score.
        Assert.True(enemy == null && player.UIClose.activeSelf);
        Assert.Equal(("Score\n3", 0f), (manager.textScore.text, Time.timeScale));
    }

    [Fact]
    public void RetryResumesInAFreshArcadeSceneAndGoToCampLoadsTheCampScene()
    {
        Time.timeScale = 0;
        // Retry reloads the scene at once, and the old player compares equal to null because
        // loading marks every old object gone.
        player.Retry();
        Assert.Equal((1f, "ArcadeScene"), (Time.timeScale, Engine.SceneName));
        PlayerArcade fresh = GameObject.Find("Player").GetComponent<PlayerArcade>();
        Assert.True(player == null && fresh != null);
        Time.timeScale = 0;
        fresh.GoToCamp();
        // No builder for CampScene is registered here, so the loaded scene is empty and no Player
        // is found.
        Assert.Equal((1f, "CampScene", null), (Time.timeScale, Engine.SceneName, GameObject.Find("Player")));
    }
}
