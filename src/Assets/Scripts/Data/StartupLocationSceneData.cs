/*
 * Holds the location id to load at startup, read from PlayerPrefs and saved back. When unset it is
 * Park, one of the two locations owned by default.
 */
using UnityEngine;

public class StartupLocationSceneData
{
    private const string StartupLocationItemIdKey = "StartupLocationItemId";

    public string StartupLocationItemId { get; set; }

    public StartupLocationSceneData()
    {
        StartupLocationItemId = PlayerPrefs.GetString(StartupLocationItemIdKey, "Park");
    }

    public void Save()
    {
        PlayerPrefs.SetString(StartupLocationItemIdKey, StartupLocationItemId);
        PlayerPrefs.Save();
    }
}
