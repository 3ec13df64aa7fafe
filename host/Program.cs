using System;
using System.IO;
using GooglePlayGames;
using UnityEngine;

// The start: loads the Gameplay scene as Unity would, then runs the typed commands (see README.md) until input ends.
public static class Program
{
    public static void Main()
    {
        Application.persistentDataPath = Environment.GetEnvironmentVariable("JUGGLE_DATA_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TheRealJuggle");
        var commands = new Commands(GameplayScene.Load());
        PlayGamesPlatform.SignInFails = Environment.GetEnvironmentVariable("JUGGLE_SIGN_IN_FAILS") == "1";

        Console.Write(commands.Run("state"));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.Write(commands.Run(line));
        }
    }
}
