using UnityEngine;

/// <summary>
/// Clips of which one, picked at random, plays each time.
/// </summary>
public class AudioClipCollection : ScriptableObject
{
    public AudioClip[] clips = new AudioClip[0];
    public float volume = 1f;

    public AudioClip GetRandomClip()
    {
        return clips.Length == 0 ? null : clips[Random.Range(0, clips.Length)];
    }
}
