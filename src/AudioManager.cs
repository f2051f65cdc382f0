/*
 * Starts an audio source and hands it back, or stops it.
 */
using UnityEngine;

public static class AudioManager {

    public static AudioSource SpawnFx(AudioSource source) {
        source.Play();
        return source;
    }

    public static void Despawn(AudioSource source) {
        source.Stop();
    }
}
