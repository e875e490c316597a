/*
 * Runs the arcade loop on a 9 by 9 grid of cells. It builds the grid and, on a timer that shrinks
 * each wave, spawns enemies on a random side of a 7 by 7 block around the player's cell, adding a
 * boss every tenth wave. The player's cell comes in through SetPosPlayer. GiveExp, called by dying
 * enemies, adds score and experience, raises the level, stops time and opens the upgrade choice.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameManagerArcade : MonoBehaviour
{
    public GameObject[,] miniQuad;
    public List<GameObject> miniQuadList;
    [System.NonSerialized] public int x, y;

    private float spawnXMin, spawnXMax, spawnYMin, spawnYMax, posX, posY;
    public GameObject enemyBasic, enemyBoss;
    private int enemyToSpawn, scaleLifeBoss = 150;
    private float elapsedTime, spawnInterval;
    [System.NonSerialized] public int waveSpawned;
    private Vector3 spawnPos;

    public PlayerArcade player;

    private int exp, expToLevelUp, level;
    public UIUpgrade uiUpgrade;
    public TextMeshProUGUI textLevel, textExp;

    public Image imageToFill;
    public float fillSpeed = 1f;
    private float targetFillAmount = 1f;
    public TextMeshProUGUI textScore;
    [System.NonSerialized] public int score;

    void Start()
    {
        miniQuad = new GameObject[9, 9];
        for (int i = 0; i < miniQuadList.Count; i++)
        {
            MiniQuad quad = miniQuadList[i].GetComponent<MiniQuad>();
            // The list is read row by row, so index 20 becomes column 2, row 2.
            quad.x = i % 9;
            quad.y = i / 9;

            miniQuad[i % 9, i / 9] = miniQuadList[i];
        }
        enemyToSpawn = 5;
        spawnInterval = 15;
        waveSpawned = 0;
        // Starting elapsedTime equal to spawnInterval makes the first wave spawn on the first
        // Update.
        elapsedTime = 15;

        //level 
        exp = 0;
        level = 0;
        expToLevelUp = 20;
        SetUIExpLevel();
    }

    void Update()
    {
        elapsedTime += Time.deltaTime;

        if (elapsedTime >= spawnInterval)
        {
            elapsedTime = 0;
            SpawnEnemy(enemyToSpawn);
        }
    }

    public void SetPosPlayer(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    private void SpawnEnemy(int nbEnemyToSpawn)
    {
        //Block 7x7
        spawnXMin = x - 3 >= 0 ? x - 3 : 0;
        // The bounds clamp the block to the grid: a player at column 1 gives columns 0 to 4.
        spawnXMax = x + 3 < 9 ? x + 3 : 8;
        spawnYMin = y - 3 >= 0 ? y - 3 : 0;
        spawnYMax = y + 3 < 9 ? y + 3 : 8;

        //random des cotées du block 
        int randPos = Random.Range(0, 4);

        //set le side du block choisi
        switch (randPos)
        {
            case 0:
                posY = spawnYMin;
                break;
            case 1:
                posX = spawnXMax;
                break;
            case 2:
                posY = spawnYMax;
                break;
            case 3:
                posX = spawnXMin;
                break;
        }

        //spawn des minis
        for (int i = 0; i < nbEnemyToSpawn; i++)
        {

            //random la position sur le side random
            switch (randPos)
            {
                case 0:
                    // The float draw is truncated to a cell index by the casts below, so 5.8 lands
                    // in column 5.
                    posX = Random.Range(spawnXMin, spawnXMax);
                    break;
                case 1:
                    posY = Random.Range(spawnYMin, spawnYMax);
                    break;
                case 2:
                    posX = Random.Range(spawnXMin, spawnXMax);
                    break;
                case 3:
                    posY = Random.Range(spawnYMin, spawnYMax);
                    break;
            }

            //random la position dans le mini carré
            float posXInQuad = Random.Range(miniQuad[(int)posX, (int)posY].transform.position.x - 2, miniQuad[(int)posX, (int)posY].transform.position.x + 2);
            float posYInQuad = Random.Range(miniQuad[(int)posX, (int)posY].transform.position.y - 2, miniQuad[(int)posX, (int)posY].transform.position.y + 2);

            //spawn le basic
            spawnPos = new Vector3(posXInQuad, posYInQuad, -1);
            Instantiate(enemyBasic, spawnPos, Quaternion.identity);
        }

        //si c'est le wave 10 => boss
        if (waveSpawned % 10 == 0 && waveSpawned != 0) {
            GameObject boss = Instantiate(enemyBoss, spawnPos, Quaternion.identity);
            boss.GetComponent<EnemyArcade>().life = scaleLifeBoss * waveSpawned;
            // Setting initialLife before the boss's Start runs makes EnemyArcade.Start keep this
            // life instead of the wave formula.
            boss.GetComponent<EnemyArcade>().initialLife = scaleLifeBoss * waveSpawned;
        }

        waveSpawned++;
        SetWave();
    }

    private void SetWave()
    {
        // Runs after the increment: every third wave adds one enemy to each following wave.
        if (waveSpawned % 3 == 0) enemyToSpawn++;

        // Integer division makes the cut grow. Starting from 15, the interval goes 15, 14, 13, 11,
        // 9, 6, then 3, which is clamped.
        spawnInterval -= waveSpawned / 2;

        // Once below 5, it is reset every wave to 5, or to 4, 3, 2 or 1 as level passes 20, 40, 60
        // and 80.
        if (spawnInterval < 5)
        {
            spawnInterval = 5;

            if (level > 80) spawnInterval = 1;
            else if(level > 60) spawnInterval = 2;
            else if (level > 40) spawnInterval = 3;
            else if (level > 20) spawnInterval = 4;
        }
    }

    public void GiveExp(int expGiven)
    {
        exp += expGiven;
        score += expGiven * waveSpawned;
        textExp.text = exp.ToString();

        if (exp >= expToLevelUp)
        {
            level++;
            // At most one level is gained per call: 18 + 5 = 23 against 20 gives level 1, exp 3
            // and a next threshold of 30.
            exp %= expToLevelUp;
            expToLevelUp += 10 * level;

            Time.timeScale = 0;
            uiUpgrade.SelectUpgradeLv();
        }

        SetUIExpLevel();
    }

    private void SetUIExpLevel()
    {
        textExp.text = exp.ToString() + " / " + expToLevelUp.ToString();
        textLevel.text = "Lv." + level.ToString();

        // The casts avoid integer division; 3 / 30 fills the bar to 0.1.
        targetFillAmount = (float)exp / (float)expToLevelUp;
        imageToFill.fillAmount = targetFillAmount;
    }
}
