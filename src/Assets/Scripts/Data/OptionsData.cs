/*
 * Loads the three sound options from PlayerPrefs when constructed and writes them back on Save.
 * Each option is stored as an int, 1 for on and 0 for off.
 */
using UnityEngine;

public class OptionsData
{
    private const string IsMusicEnabledKey = "IsMusicEnabled";
    private const string IsSoundEffectsEnabledKey = "IsSoundEffectsEnabled";
    private const string IsAmbientSoundsEnabledKey = "IsAmbientSoundsEnabled";

    public bool IsMusicEnabled { get; set; }
    public bool IsSoundEffectsEnabled { get; set; }
    public bool IsAmbientSoundsEnabled { get; set; }

    public OptionsData()
    {
        // A missing key reads as 1, so every option starts on; any stored value other than 1 reads
        // as off.
        IsMusicEnabled = PlayerPrefs.GetInt(IsMusicEnabledKey, 1) == 1;
        IsSoundEffectsEnabled = PlayerPrefs.GetInt(IsSoundEffectsEnabledKey, 1) == 1;
        IsAmbientSoundsEnabled = PlayerPrefs.GetInt(IsAmbientSoundsEnabledKey, 1) == 1;
    }

    public void Save()
    {
        PlayerPrefs.SetInt(IsMusicEnabledKey, IsMusicEnabled ? 1 : 0);
        PlayerPrefs.SetInt(IsSoundEffectsEnabledKey, IsSoundEffectsEnabled ? 1 : 0);
        PlayerPrefs.SetInt(IsAmbientSoundsEnabledKey, IsAmbientSoundsEnabled ? 1 : 0);
        PlayerPrefs.Save();
    }
}
