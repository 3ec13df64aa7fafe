/*
 * Keeps the owned location ids as one comma-joined PlayerPrefs string, loaded on construction and
 * flushed on Save. Simple and Park are owned before anything is saved.
 */
using System.Collections.Generic;
using UnityEngine;

public class OwnedLocationData
{
    private const string OwnedLocationItemIdsKey = "OwnedLocationItemIds";

    public List<string> OwnedLocationItemIds { get; set; }

    public OwnedLocationData()
    {
        OwnedLocationItemIds = new List<string>(PlayerPrefs.GetString(OwnedLocationItemIdsKey, "Simple,Park").Split(','));
    }

    public void Save()
    {
        PlayerPrefs.SetString(OwnedLocationItemIdsKey, string.Join(",", OwnedLocationItemIds));
        PlayerPrefs.Save();
    }
}
