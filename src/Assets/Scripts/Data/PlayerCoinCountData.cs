/*
 * Holds the coin count, read from PlayerPrefs on construction (0 if never saved) and written and
 * flushed by Save.
 */
using UnityEngine;

public class PlayerCoinCountData
{
    private const string PlayerCoinCountKey = "PlayerCoinCount";

    public int PlayerCoinCount { get; set; }

    public PlayerCoinCountData()
    {
        PlayerCoinCount = PlayerPrefs.GetInt(PlayerCoinCountKey, 0);
    }

    public void Save()
    {
        PlayerPrefs.SetInt(PlayerCoinCountKey, PlayerCoinCount);
        PlayerPrefs.Save();
    }
}
