using System;
using JazzDev.Pool;
using UnityEngine;

/// <summary>
/// A clip with how it plays: its volume and whether it loops. SoundManager finds it by name.
/// </summary>
[Serializable]
public class CustomAudioClip
{
    public string name;
    public AudioClip clip;
    public float volume = 1f;
    public bool loop;

    public string Name => string.IsNullOrEmpty(name) && clip != null ? clip.name : name;

    /// <summary>
    /// Plays the clip once through the SoundManager; nothing without one.
    /// </summary>
    public AudioPoolObject Play()
    {
        return SoundManager.Instance?.PlaySingle(this);
    }
}
