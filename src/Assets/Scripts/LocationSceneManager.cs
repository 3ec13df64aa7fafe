/*
 * Awake makes sure GameManager exists, registers this as its LocationSceneManager and matches the
 * ambience audio to the ambient-sounds option. Each later UpdateAmbienceAudioSource call
 * re-applies that option without restarting audio already playing. OnDestroy clears the
 * registration only if it still points here.
 */
using UnityEngine;

public class LocationSceneManager : MonoBehaviour
{
    public AudioSource AmbienceAudioSource;

    void Awake()
    {
        GameManager.InitializeInstance();
        GameManager.Instance.LocationSceneManager = this;

        UpdateAmbienceAudioSource();
    }

    void OnDestroy()
    {
        // A location change loads the new location before it unloads this one.
        if (GameManager.Instance.LocationSceneManager == this)
        {
            GameManager.Instance.LocationSceneManager = null;
        }
    }

    public void UpdateAmbienceAudioSource()
    {
        if (GameManager.Instance.OptionsData.IsAmbientSoundsEnabled)
        {
            if (!AmbienceAudioSource.isPlaying)
            {
                AmbienceAudioSource.Play();
            }
        }
        else
        {
            AmbienceAudioSource.Stop();
        }
    }
}
