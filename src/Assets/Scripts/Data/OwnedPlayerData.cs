/*
 * Keeps the owned player ids as one comma-joined PlayerPrefs string. With no key stored, two
 * default ids are owned, the second being StartupPlayerSceneData's default.
 */
using System.Collections.Generic;
using UnityEngine;

public class OwnedPlayerData
{
    private const string OwnedPlayerItemIdsKey = "OwnedPlayerItemIds";

    public List<string> OwnedPlayerItemIds { get; set; }

    public OwnedPlayerData()
    {
        OwnedPlayerItemIds = new List<string>(PlayerPrefs.GetString(OwnedPlayerItemIdsKey, "Mohamed,Kevin").Split(','));
    }

    public void Save()
    {
        PlayerPrefs.SetString(OwnedPlayerItemIdsKey, string.Join(",", OwnedPlayerItemIds));
        PlayerPrefs.Save();
    }
}
