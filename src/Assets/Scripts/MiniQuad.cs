using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One cell of the 9x9 grid. It keeps the enemies currently inside it, so targeting only scans
/// cells near the player.
/// </summary>
public class MiniQuad : MonoBehaviour
{
    [System.NonSerialized] public GameManagerArcade gameManager;
    [System.NonSerialized] public int x, y;
    [System.NonSerialized] public List<EnemyArcade> listEnemy = new List<EnemyArcade>();

    void Start()
    {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManagerArcade>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        //si le collider toucher est un ennemi 
        if (collision.gameObject.GetComponent<EnemyArcade>() != null)
        {
            //et que l'ennemi n'est pas null, alors on l'enlève de l'autre carré avant de l'add a la nouvelle 
            if (collision.GetComponent<EnemyArcade>().miniQuad != null)
            {
                // An enemy belongs to one quad at a time, so it is removed from its previous quad
                // before being added here.
                collision.GetComponent<EnemyArcade>().miniQuad.listEnemy.Remove(collision.GetComponent<EnemyArcade>());
            }

            //on l'add a la liste de cette instance
            listEnemy.Add(collision.gameObject.GetComponent<EnemyArcade>());

            //si la miniQuad actuelle est dans l'affichage on follow le player
            if (gameManager.x - 3 < x && x < gameManager.x + 3 && gameManager.y - 3 < y && y < gameManager.y + 3)
            {
                // Enemies within 2 cells of the player's cell home in on the player. Enemies
                // farther away keep a fixed heading.
                collision.gameObject.GetComponent<EnemyArcade>().accurateFollow = true;
                collision.gameObject.GetComponent<EnemyArcade>().miniQuad = this;
            }
            else
            {
                //fix directionnel
                Vector3 posTarget = new Vector3(x, y, -1);
                collision.gameObject.GetComponent<EnemyArcade>().SetDirection(posTarget);

                //set le nouveau quad 
                collision.gameObject.GetComponent<EnemyArcade>().miniQuad = this;
            }
        }

        //set la pos du player si il entre dans les carrés
        else if (collision.gameObject.GetComponent<PlayerArcade>() != null)
        {
            // The player's cell drives both where waves spawn and which cells targeting scans.
            gameManager.SetPosPlayer(x, y);

            PlayerArcade player = collision.gameObject.GetComponent<PlayerArcade>();
            player.x = x;
            player.y = y;
        }
    }
}
