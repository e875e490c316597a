/*
 * Shows the shield sprite after a cooldown of 35 seconds minus 5 per shield level, for example 25
 * at level 2. The player's collision handler turns it off, and the count restarts from zero.
 * Starting elapsedTime at 100 makes the shield active on the first frame.
 */
using UnityEngine;

public class ShieldArcade : MonoBehaviour
{
    public PlayerArcade player;
    private int timer = 35;
    [System.NonSerialized] public bool activated;

    private float elapsedTime;

    private void Start()
    {
        elapsedTime = 100;
    }

    void Update()
    {
        if (!activated)
        {
            elapsedTime += Time.deltaTime;
            if (elapsedTime >= timer - (player.shield * 5))
            {
                elapsedTime = 0;
                activated = true;
                GetComponent<SpriteRenderer>().enabled = true;
            }
        }
    }

    public void DesactivateShield()
    {
        GetComponent<SpriteRenderer>().enabled = false;
        activated = false;
    }
}
