/*
 * Holds the player's level, read from PlayerPrefs on construction and starting at 1 if never
 * saved; Save writes and flushes it.
 */
using UnityEngine;

public class PlayerLevelData
{
    private const string PlayerLevelKey = "PlayerLevel";

    public int PlayerLevel { get; set; }

    public PlayerLevelData()
    {
        PlayerLevel = PlayerPrefs.GetInt(PlayerLevelKey, 1);
    }

    public void Save()
    {
        PlayerPrefs.SetInt(PlayerLevelKey, PlayerLevel);
        PlayerPrefs.Save();
    }
}
