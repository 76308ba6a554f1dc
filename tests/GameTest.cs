using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine is one static world: one test at a time, each from a fresh world.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the host's world at the menu, with its own settings folder.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Engine.LogSink = null;
        GameHost.Start(DataPath, 7);
    }

    public void Dispose()
    {
        if (Directory.Exists(DataPath))
            Directory.Delete(DataPath, true);
    }

    /// <summary>Typed host commands, one after another.</summary>
    protected static void Run(params string[] commands)
    {
        foreach (string command in commands)
            GameHost.Execute(command);
    }

    protected static T Find<T>(string name)
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    protected static bool Logged(string text)
    {
        return Engine.LogLines.Exists(line => line.Contains(text));
    }

    protected static int Count(string text)
    {
        return Engine.LogLines.FindAll(line => line.Contains(text)).Count;
    }

    protected static SharkSapwner Spawner { get { return Camera.main.GetComponent<SharkSapwner>(); } }
    protected static NetLayouter Net { get { return Camera.main.GetComponent<NetLayouter>(); } }
    protected static PlayerControl Player { get { return GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>(); } }

    /// <summary>Opens the game (scene 2) from the menu through the tutorial's skip button.</summary>
    protected static void OpenGame()
    {
        Run("click Menu startGame", "click MainCamera skipTutorial", "wait 0.1");
    }

    /// <summary>Lets the flies settle, puts the spider on one of that kind, and runs frames until it is caught.</summary>
    protected static void CatchFly(bool green)
    {
        Run("wait 0.5");
        GameObject fly = Array.Find(GameObject.FindGameObjectsWithTag("Fly"), f => f.GetComponent<FlyScript>().isHealthFly == green);
        Player.transform.parent = null;
        Player.transform.position = fly.transform.position;
        Run("wait 0.1");
    }
}
