/*
 * Holds the ball id to use at startup, read from PlayerPrefs and saved back. When unset it is
 * Classic, the ball owned by default.
 */
using UnityEngine;

public class StartupBallData
{
    private const string StartupBallItemIdKey = "StartupBallItemId";

    public string StartupBallItemId { get; set; }

    public StartupBallData()
    {
        StartupBallItemId = PlayerPrefs.GetString(StartupBallItemIdKey, "Classic");
    }

    public void Save()
    {
        PlayerPrefs.SetString(StartupBallItemIdKey, StartupBallItemId);
        PlayerPrefs.Save();
    }
}
