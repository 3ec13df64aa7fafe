using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in's state is global: tests run one at a time, each on a fresh scene and empty saved data.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    private readonly string dataPath = Path.Combine(Path.GetTempPath(), "juggle-tests-" + Guid.NewGuid().ToString("N"));

    protected GameplayScene Scene;
    protected Commands Host;

    protected GameTest()
    {
        Application.persistentDataPath = dataPath;
        Restart();
    }

    protected GameplaySceneManager Manager
    {
        get { return Scene.Manager; }
    }

    protected static GameManager Game
    {
        get { return GameManager.Instance; }
    }

    // A new start of the game on the same saved data.
    protected void Restart()
    {
        Scene = GameplayScene.Load();
        Host = new Commands(Scene);
    }

    // Runs host commands and returns their answers, without the echoed commands.
    protected string Run(params string[] lines)
    {
        return string.Join("\n", lines.SelectMany(l => Host.Run(l).Split('\n')).Where(l => l.Length > 0 && !l.StartsWith("> ")));
    }

    protected string Print(string name)
    {
        return Run("print " + name);
    }

    // Play pressed and the left boot touched: the ball drops.
    protected void StartPlaying()
    {
        Run("click OnPlayButtonClicked", "mouse down 420 400", "mouse up 420 400", "wait 0.5");
    }

    protected static int Coins
    {
        get { return Game.PlayerCoinCountData.PlayerCoinCount; }
    }

    // A saved level, then a new start that plays it.
    protected void SetLevel(int level)
    {
        Game.PlayerLevelData.PlayerLevel = level;
        Game.PlayerLevelData.Save();
        Restart();
    }

    public void Dispose()
    {
        if (Directory.Exists(dataPath))
            Directory.Delete(dataPath, true);
    }
}
