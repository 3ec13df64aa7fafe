/*
 * Keeps the owned ball ids as one comma-joined PlayerPrefs string, flushed on Save. With no key
 * stored, only Classic is owned.
 */
using System.Collections.Generic;
using UnityEngine;

public class OwnedBallData
{
    private const string OwnedBallItemIdsKey = "OwnedBallItemIds";

    public List<string> OwnedBallItemIds { get; set; }

    public OwnedBallData()
    {
        OwnedBallItemIds = new List<string>(PlayerPrefs.GetString(OwnedBallItemIdsKey, "Classic").Split(','));
    }

    public void Save()
    {
        PlayerPrefs.SetString(OwnedBallItemIdsKey, string.Join(",", OwnedBallItemIds));
        PlayerPrefs.Save();
    }
}
