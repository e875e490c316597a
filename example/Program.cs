// The host's part: loads the arcade scene, turns typed commands into frames and clicks, and prints after each one line
// of what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

// Makes float.TryParse read "0.5" and the :0.## formats print a dot, whatever the machine's
// culture.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
Engine.Scenes["ArcadeScene"] = ArcadeScene.Build;
SceneManager.LoadScene("ArcadeScene");
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    string command = string.Join(' ', words);
    // A wait becomes whole 0.02 s frames, so "wait 1" runs 50; while paused they still run, with
    // zero deltaTime. A move only presses the right button for the next frame, so the player
    // reacts during the following wait.
    if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], out float seconds))
        for (int i = 0; i < Math.Round(seconds / 0.02f); i++) Engine.Frame(0.02f);
    else if (words.Length == 3 && words[0] == "move" && float.TryParse(words[1], out float x) && float.TryParse(words[2], out float y))
        Engine.PressRight(new Vector3(x, y, 0));
    else if (words.FirstOrDefault() is "upgrade" or "retry" or "camp")
    {
        // A button clicks only while its panel is active: "retry" before game over, or an upgrade
        // with no pick pending, prints the message instead.
        if (ArcadeScene.buttons.TryGetValue(command, out var button) && button.panel != null && button.panel.activeSelf) button.click();
        else Console.WriteLine($"no open panel shows '{command}'");
    }
    else
    {
        // continue skips the screen line, so an unknown command prints only this.
        Console.WriteLine($"unknown command '{line}'");
        continue;
    }
    Console.WriteLine(Screen());
}

static string Screen()
{
    // After loading a scene that has no builder in Engine.Scenes, no GameManager is live and only
    // the scene name prints.
    GameManagerArcade manager = GameObject.Find("GameManager")?.GetComponent<GameManagerArcade>();
    if (manager == null) return $"scene {Engine.SceneName}";
    PlayerArcade player = manager.player;
    Vector3 at = player.transform.position;
    string screen = $"scene {Engine.SceneName} | wave {manager.waveSpawned} | {manager.textLevel.text} {manager.textExp.text}"
        + $" | life {player.life} bar {player.imgLife.fillAmount:0.##} {(player.imgLife.color == Color.green ? "green" : "red")}"
        + $" | player ({at.x:0.##}, {at.y:0.##}) | enemies {Object.FindObjectsOfType<EnemyArcade>().Length}";
    foreach (UIBossLife boss in Object.FindObjectsOfType<UIBossLife>()) screen += $" | boss bar {boss.life.transform.localScale.x:0.###}";
    if (manager.uiUpgrade.panelLv.activeSelf) screen += " | level upgrade open";
    if (manager.uiUpgrade.panelBoss.activeSelf) screen += " | boss upgrade open";
    // The score text holds a line break, which is flattened to keep the screen on one line.
    if (player.UIClose.activeSelf) screen += " | " + manager.textScore.text.Replace('\n', ' ');
    return screen;
}
