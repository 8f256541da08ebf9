using System;
using System.Collections;
using System.Collections.Generic;
using _Core._Scripts.Utility;
using com.telbeno.common.log;
using JazzDev.Pool;
using UnityEngine;

/// <summary>
/// Plays the games' sounds through pooled sources: single sounds, sounds kept playing until
/// stopped ("timelines"), and one soundtrack at a time, whose volume it keeps.
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
    private static readonly ILog logger = LoggerFactory.getLogger(typeof(SoundManager));

    public enum ESequenceType
    {
        ORDERED,
        RANDOM,
    }

    /// <summary>
    /// Plays a set of tracks as the soundtrack one after another: in order, or at random
    /// (never the same one twice running); past the last one it stops, or starts over with loop.
    /// </summary>
    public class TrackSequencePlayer
    {
        private readonly CustomAudioClip[] tracks;
        private readonly bool loop;
        private readonly ESequenceType sequenceType;
        private int index;

        public CustomAudioClip Current => index >= 0 && index < tracks.Length ? tracks[index] : null;

        public TrackSequencePlayer(CustomAudioClip[] tracks, int startIndex = 0, bool loop = false, ESequenceType sequenceType = ESequenceType.ORDERED)
        {
            this.tracks = tracks;
            this.loop = loop;
            this.sequenceType = sequenceType;
            index = startIndex - 1;
        }

        /// <summary>
        /// Cross-fades to the next track; false when the sequence is over.
        /// </summary>
        public bool PlayNext(float crossFade = 0.5f)
        {
            if (sequenceType == ESequenceType.RANDOM && tracks.Length > 1)
                index = (index + UnityEngine.Random.Range(1, tracks.Length)) % tracks.Length;
            else if (index + 1 < tracks.Length)
                index++;
            else if (loop && tracks.Length > 0)
                index = 0;
            else
                return false;
            Instance?.PlayTrackCrossFaded(tracks[index], crossFade);
            return true;
        }

        public void Stop()
        {
            Instance?.StopTrack();
        }
    }

    [SerializeField] private CustomAudioClip[] library = new CustomAudioClip[0];

    private readonly List<AudioPoolObject> sources = new List<AudioPoolObject>();
    private readonly HashSet<AudioPoolObject> singles = new HashSet<AudioPoolObject>();
    private AudioPoolObject track;
    private Coroutine trackVolumeRoutine;

    public CustomAudioClip CurrentTrack { get; private set; }

    /// <summary>
    /// The source the soundtrack plays on; with no soundtrack, the manager's own (silent) source.
    /// </summary>
    public AudioSource TrackSource => track != null ? track.Source : GetComponent<AudioSource>() ?? gameObject.AddComponent<AudioSource>();

    /// <summary>
    /// The soundtrack's volume, 0..1.
    /// </summary>
    public float TrackVolume { get; private set; } = 1f;

    /// <summary>
    /// The clips PlaySingle and PlayTimeline find by name.
    /// </summary>
    public void SetLibrary(CustomAudioClip[] clips)
    {
        library = clips;
    }

    public AudioPoolObject PlaySingle(string clipName)
    {
        CustomAudioClip clip = Find(clipName);
        return clip == null ? null : PlaySingle(clip);
    }

    /// <summary>
    /// Plays the clip once, whatever its loop setting.
    /// </summary>
    public AudioPoolObject PlaySingle(CustomAudioClip clip)
    {
        return clip?.clip == null ? null : Play(clip.clip, clip.volume, false, EAudioType.SFX, true);
    }

    public AudioPoolObject PlaySingle(AudioClipCollection collection)
    {
        AudioClip clip = collection?.GetRandomClip();
        return clip == null ? null : Play(clip, collection.volume, false, EAudioType.SFX, true);
    }

    /// <summary>
    /// Plays the clip (looping when the clip says so) until it ends or StopSource is called.
    /// </summary>
    public AudioPoolObject PlayTimeline(CustomAudioClip clip, EAudioType audioType = EAudioType.Unspecified)
    {
        return clip?.clip == null ? null : Play(clip.clip, clip.volume, clip.loop, audioType);
    }

    public AudioPoolObject PlayTimeline(string clipName, EAudioType audioType = EAudioType.Unspecified)
    {
        return PlayTimeline(Find(clipName), audioType);
    }

    /// <summary>
    /// A null source is ignored.
    /// </summary>
    public void StopSource(QuavoVia.Pool.AudioPoolObject source)
    {
        if (source == null) return;
        source.Stop();
        source.Release();
    }

    public static void StopSourceDelayed(QuavoVia.Pool.AudioPoolObject source, float delay)
    {
        if (source == null || Instance == null) return;
        InvokeAlternatives.Invoke(Instance, delay, () => Instance?.StopSource(source));
    }

    /// <summary>
    /// Makes the clip the soundtrack, looping at the track volume; the one before stops.
    /// </summary>
    public void PlayTrack(CustomAudioClip clip)
    {
        StopTrack();
        CurrentTrack = clip;
        if (clip?.clip != null)
            track = Play(clip.clip, clip.volume * TrackVolume, true, EAudioType.Music);
    }

    /// <summary>
    /// As PlayTrack, with the old soundtrack fading out and the new one fading in over the
    /// duration.
    /// </summary>
    public void PlayTrackCrossFaded(CustomAudioClip clip, float duration)
    {
        if (track != null)
        {
            AudioPoolObject old = track;
            StartCoroutine(FadeAndStop(old, duration));
            track = null;
        }
        CurrentTrack = clip;
        if (clip?.clip == null) return;
        track = Play(clip.clip, 0f, true, EAudioType.Music);
        track.FadeTo(clip.volume * TrackVolume, duration, false);
    }

    public void StopTrack()
    {
        StopSource(track);
        track = null;
        CurrentTrack = null;
    }

    /// <summary>
    /// Moves the soundtrack volume to volume over duration seconds, after delay seconds.
    /// </summary>
    public void SetTrackVolume(float volume, float duration, float delay = 0f, Action onComplete = null)
    {
        if (trackVolumeRoutine != null)
            StopCoroutine(trackVolumeRoutine);
        float from = TrackVolume;
        trackVolumeRoutine = StartCoroutine(CoroutineUtility.FloatRoutine(AnimRoutineConfigFloat.Get(from, volume, duration, delay: delay), null, step =>
        {
            TrackVolume = step.value;
            if (track != null && CurrentTrack != null)
                track.Source.volume = CurrentTrack.volume * TrackVolume;
        }, () =>
        {
            trackVolumeRoutine = null;
            onComplete?.Invoke();
        }));
    }

    private CustomAudioClip Find(string clipName)
    {
        foreach (CustomAudioClip clip in library)
            if (clip != null && clip.Name == clipName)
                return clip;
        logger.PLAYER_WARNING(GameLogCategory.SOUND, "No sound named", clipName);
        return null;
    }

    /// <summary>
    /// A source is taken again once it is handed back, or, for a single sound, once it has ended.
    /// </summary>
    private AudioPoolObject Play(AudioClip clip, float volume, bool loop, EAudioType audioType, bool single = false)
    {
        AudioPoolObject source = sources.Find(s => s.isPooled || (singles.Contains(s) && !s.IsPlaying));
        if (source == null)
        {
            GameObject sourceObject = new GameObject("AudioPoolObject");
            sourceObject.transform.SetParent(transform);
            source = sourceObject.AddComponent<AudioPoolObject>();
            sources.Add(source);
        }
        if (single)
            singles.Add(source);
        else
            singles.Remove(source);
        source.Play(clip, volume, loop, audioType);
        return source;
    }

    private IEnumerator FadeAndStop(QuavoVia.Pool.AudioPoolObject source, float duration)
    {
        yield return source.FadeTo(0f, duration, false);
        StopSource(source);
    }
}
