/*
 * Drives the game from the console: Main takes an optional leaderboard URL, loads scene 0 and runs
 * one frame, then passes each input line to Run until input ends or the game quits. Run acts on
 * the first word and ignores a button word whose panel is hidden: the guard fails and default
 * prints the help. After each command Screen prints every active text, the name field and the hull
 * and oxygen bars.
 */
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part. It loads scene 0, reads commands, one a line, runs the
/// frames, passes on the pointer and the buttons, and prints the screen after each command.
/// </summary>
public static class Program
{
    public const float FrameTime = 0.02f;

    public static void Main(string[] args)
    {
        // The URL must be set before Load, since Build copies it into the GameController.
        if (args.Length > 0)
        {
            SceneZero.apiUrl = args[0];
        }
        Load();
        Console.Write(Screen());
        string line;
        while ((line = Console.ReadLine()) != null && Run(line))
        {
        }
    }

    public static void Load()
    {
        SceneManager.Register(0, SceneZero.Build);
        SceneManager.LoadScene(0);
        // One frame after building lets each behaviour's Start run before the first screen is
        // printed.
        Host.Frame(FrameTime);
    }

    // Returns false once the game has quit.
    public static bool Run(string line)
    {
        // Splitting at the first space only keeps the rest whole: "name Deep Diver" gives the name
        // "Deep Diver".
        string[] words = line.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1] : "";
        GameController game = GameController.Instance;
        PlayerController player = PlayerController.Instance;
        switch (words[0])
        {
            case "start" when game.titleSceen.activeSelf:
                game.HideTitleScreen();
                break;
            case "mouse":
                string[] point = rest.Split(' ');
                Input.mousePosition = new Vector3(Number(point[0]), Number(point[1]), 0);
                break;
            case "wait":
                // Seconds become whole frames of 0.02: "wait 1" runs 50 frames, and "wait 0.01"
                // gives 0.5, which Math.Round takes to the even 0, so no frame runs.
                for (int i = 0; i < Math.Round(Number(rest) / FrameTime); i++)
                {
                    Host.Frame(FrameTime);
                }
                break;
            case "hull" when game.upgradeMenu.activeSelf:
                player.UpgradeHull();
                game.HideUpgradeMenu();
                break;
            case "weapons" when game.upgradeMenu.activeSelf:
                player.UpgradeWeapons();
                game.HideUpgradeMenu();
                break;
            case "oxygen" when game.upgradeMenu.activeSelf:
                player.UpgradeOxygen();
                game.HideUpgradeMenu();
                break;
            case "name" when game.titleSceen.activeSelf:
                // Assigning the field raises no change event, so the handler is called with the
                // same text.
                game.playerNameInput.text = rest;
                game.OnNameChange(rest);
                break;
            case "restart" when game.gameOverMenu.activeSelf:
                game.RestartLevel();
                Host.Frame(FrameTime);
                break;
            case "quit":
                game.Quit();
                break;
            default:
                Console.WriteLine("Commands: start, mouse X Y, wait SECONDS, hull, weapons, oxygen, name TEXT, restart, quit; buttons only on their screen.");
                break;
        }
        Console.Write(Screen());
        return !Application.hasQuit;
    }

    public static string Screen()
    {
        var screen = new StringBuilder();
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            screen.AppendLine(text.text);
        }
        foreach (InputField field in UnityEngine.Object.FindObjectsOfType<InputField>())
        {
            screen.AppendLine("Name: " + field.text);
        }
        PlayerController player = PlayerController.Instance;
        screen.AppendLine("Hull " + Bar(player.healthBar) + ", oxygen " + Bar(player.oxygenBar));
        return screen.ToString();
    }

    /// <summary>
    /// The value is rounded to one decimal, and adding 0 turns a rounded -0 into 0: 2.46 with
    /// maximum 3 prints "2.5/3", and -0.04 with maximum 1 prints "0/1" rather than "-0/1".
    /// </summary>
    static string Bar(Slider bar) => (Math.Round(bar.value, 1) + 0).ToString(CultureInfo.InvariantCulture) + "/" + bar.maxValue.ToString(CultureInfo.InvariantCulture);

    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
}
