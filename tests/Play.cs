using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One player session for a test: a fresh data folder, a seeded Random, the player's driver, and
/// everything the game prints captured in Log.
/// </summary>
public class Play : IDisposable
{
    public readonly string Dir;
    public Driver Driver;
    public readonly StringWriter Log = new StringWriter();
    /// <summary>The exceptions the engine logged while scripts ran.</summary>
    public readonly StringWriter Errors = new StringWriter();
    readonly TextWriter console = Console.Out, errors = Console.Error;

    public Play(int seed = 1, string dir = null)
    {
        Dir = dir ?? Path.Combine(Path.GetTempPath(), "tower-test-" + Guid.NewGuid().ToString("N"));
        Console.SetOut(Log);
        Console.SetError(Errors);
        Start(seed);
    }

    /// <summary>Starts the player again on the same data folder, as a person who restarts the game.</summary>
    public void Start(int seed = 1)
    {
        UnityEngine.Random.InitState(seed);
        Driver = new Driver(Dir);
        Driver.Output = Log;
    }

    /// <summary>Runs typed commands, one a line, and returns what `show` prints afterwards.</summary>
    public string Run(string commands)
    {
        foreach (string line in commands.Split('\n')) Driver.Command(line);
        return Driver.Show();
    }

    /// <summary>Twenty presses on ShowDebug, then SkipTutorial: a player past the tutorials, back in the menu.</summary>
    public void SkipTutorials()
    {
        Run("wait 8");
        for (int i = 0; i < 20; i++) Driver.Command("click ShowDebug");
        Run("wait 1\nclick SkipTutorial\nwait 10");
    }

    /// <summary>Waits out the menu's entrance, clicks the play button and waits for the game to start.</summary>
    public void StartGame()
    {
        Run("wait 8\nclick PlayButton\nwait 6");
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    public static GameManager Game { get { return Find<GameManager>(); } }
    public static MainMenuManager Menu { get { return Find<MainMenuManager>(); } }

    /// <summary>The text of the active Text on the object of that name.</summary>
    public static string Text(string name)
    {
        Text text = UnityEngine.Object.FindObjectsOfType<Text>().FirstOrDefault(t => t.gameObject.name == name);
        return text == null ? null : text.text;
    }

    /// <summary>The values of the tower's tiles, bottom first.</summary>
    public static float[] Tower()
    {
        return Game.GameTiles.Select(t => t.GetComponent<GameTile>().TileValue).ToArray();
    }

    /// <summary>The game's merge rule on tower values (bottom first): equal neighbours merge into double, top down, until none do.</summary>
    public static List<float> Settle(List<float> tower)
    {
        for (bool merged = true; merged; )
        {
            merged = false;
            for (int i = tower.Count - 1; i > 0; i--)
                if (tower[i] == tower[i - 1]) { tower[i - 1] *= 2; tower.RemoveAt(i); merged = true; }
        }
        return tower;
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Console.SetError(errors);
        try { Directory.Delete(Dir, true); } catch (IOException) { }
    }
}
