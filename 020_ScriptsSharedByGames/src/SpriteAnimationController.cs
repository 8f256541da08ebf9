using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays an object's sprite animations from the library on a sprite renderer, frame by frame on
/// the frame clock.
/// </summary>
public class SpriteAnimationController : MonoBehaviour
{
    [SerializeField] private SpriteAnimationLibrary library;
    [SerializeField] private SpriteRenderer target;

    private ObjectAnimationsDefinition<Sprite, string>.AnimationDefinition current;
    private Coroutine playing;
    private MonoBehaviour playingHost;

    /// <summary>
    /// Only while this is set does SetNormalizedTime move the animation.
    /// </summary>
    public bool externalControlled;

    public SpriteAnimationLibrary Library
    {
        get => library;
        set => library = value;
    }

    public float NormalizedTime { get; private set; }

    protected virtual void Awake()
    {
        if (target == null)
            target = GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Plays the object's animation over percentNormalizedDuration of its length (1: its own
    /// length), backwards with reverse, and loops more times after the first (-1: until stopped). onStart and onEnd come
    /// at the ends, onLoop at each repeat, onUpdate each frame with (normalised time, seconds
    /// into this run, run number). It runs on host when given, else on this controller.
    /// An animation the library lacks (blank art) plays as an empty one, which ends at once; one
    /// that loops until stopped doesn't play.
    /// </summary>
    public void Play(int animationHash, int objectHash, float percentNormalizedDuration = 1f, bool reverse = false, int loops = 0, Action onStart = null, Action onLoop = null, Action onEnd = null, MonoBehaviour host = null, Action<(float, float, int)> onUpdate = null)
    {
        Stop();
        current = Find(animationHash, objectHash);
        if (current == null && loops < 0) return;
        playingHost = host != null ? host : this;
        playing = playingHost.StartCoroutine(PlayRoutine((current?.Duration ?? 0f) * percentNormalizedDuration, reverse, loops, onStart, onLoop, onEnd, onUpdate));
    }

    /// <summary>
    /// Shows the object's animation at normalizedTime without playing it; autoPlay plays it
    /// instead.
    /// </summary>
    public void SetAnimation(int animationHash, int objectHash, float normalizedTime = 0f, bool reverse = false, int loops = 0, bool autoPlay = false)
    {
        if (autoPlay)
        {
            Play(animationHash, objectHash, 1f, reverse, loops);
            return;
        }
        Stop();
        current = Find(animationHash, objectHash);
        Show(reverse ? 1f - normalizedTime : normalizedTime);
    }

    public void SetNormalizedTime(float normalizedTime)
    {
        if (!externalControlled) return;
        Stop();
        Show(normalizedTime);
    }

    public void Stop()
    {
        if (playing != null)
            playingHost.StopCoroutine(playing);
        playing = null;
    }

    private ObjectAnimationsDefinition<Sprite, string>.AnimationDefinition Find(int animationHash, int objectHash)
    {
        if (library == null) return null;
        foreach (var definition in library.GetObjects(objectHash))
            foreach (var animation in definition.Animations)
                if (animation.HashID == animationHash)
                    return animation;
        return null;
    }

    private void Show(float normalizedTime)
    {
        NormalizedTime = Math.Max(0f, Math.Min(1f, normalizedTime));
        if (current == null || current.Frames.Count == 0 || target == null) return;
        target.sprite = current.Frames[Math.Min(current.Frames.Count - 1, (int)(NormalizedTime * current.Frames.Count))];
    }

    private IEnumerator PlayRoutine(float duration, bool reverse, int loops, Action onStart, Action onLoop, Action onEnd, Action<(float, float, int)> onUpdate)
    {
        onStart?.Invoke();
        for (int run = 0; loops < 0 || run <= loops; run++)
        {
            if (run > 0)
                onLoop?.Invoke();
            for (float elapsed = 0f; ; elapsed += Time.deltaTime)
            {
                float t = duration > 0f ? Math.Min(1f, elapsed / duration) : 1f;
                Show(reverse ? 1f - t : t);
                onUpdate?.Invoke((t, Math.Min(elapsed, duration), run));
                if (t >= 1f)
                    break;
                yield return null;
            }
        }
        playing = null;
        onEnd?.Invoke();
    }
}
