/*
 * Plays named sound effects through one shared AudioSource, made on first use and kept across
 * scene loads.
 */
using UnityEngine;

public static class GlobalAudioPlayer
{
    static AudioSource source;

    public static void PlaySFX(string name)
    {
        PlaySFXAtPosition(name, Vector3.zero);
    }

    public static void PlaySFXAtPosition(string name, Vector3 position)
    {
        if (string.IsNullOrEmpty(name)) return;
        if (source == null)
        {
            var go = new GameObject("GlobalAudioPlayer");
            Object.DontDestroyOnLoad(go);
            source = go.AddComponent<AudioSource>();
        }
        // The one source moves on each call, so PlaySFX plays from the world origin.
        source.transform.position = position;
        source.PlayOneShot(AudioClip.Create(name, 1, 1, 44100, false));
    }
}
