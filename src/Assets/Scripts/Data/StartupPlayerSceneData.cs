/*
 * Holds the player id to use at startup, read from PlayerPrefs and saved back. When unset it is
 * the second of OwnedPlayerData's default ids.
 */
using UnityEngine;

public class StartupPlayerSceneData
{
    private const string StartupPlayerItemIdKey = "StartupPlayerItemId";

    public string StartupPlayerItemId { get; set; }

    public StartupPlayerSceneData()
    {
        StartupPlayerItemId = PlayerPrefs.GetString(StartupPlayerItemIdKey, "Kevin");
    }

    public void Save()
    {
        PlayerPrefs.SetString(StartupPlayerItemIdKey, StartupPlayerItemId);
        PlayerPrefs.Save();
    }
}
