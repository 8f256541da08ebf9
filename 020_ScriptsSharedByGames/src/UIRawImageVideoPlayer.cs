using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// Plays a video clip on a UI image (a bonus transition): Play starts the clip, waitWhilePlaying
/// lasts while it runs, and onFinished is called when a clip that doesn't loop has ended.
/// </summary>
public class UIRawImageVideoPlayer : MonoBehaviour
{
    [SerializeField] private VideoPlayer videoPlayer;

    private Coroutine finishRoutine;

    public VideoPlayer VideoPlayer => videoPlayer;

    public WaitWhile waitWhilePlaying { get; private set; }

    protected virtual void Awake()
    {
        waitWhilePlaying = new WaitWhile(() => videoPlayer.isPlaying);
    }

    public void Play(VideoClip clip, bool loop = false, float speed = 1f, Action onStarted = null, Action onFinished = null)
    {
        if (finishRoutine != null)
            StopCoroutine(finishRoutine);
        videoPlayer.clip = clip;
        videoPlayer.isLooping = loop;
        videoPlayer.playbackSpeed = speed;
        videoPlayer.Play();
        onStarted?.Invoke();
        if (!loop)
            finishRoutine = StartCoroutine(Finish(onFinished));
    }

    private IEnumerator Finish(Action onFinished)
    {
        yield return waitWhilePlaying;
        finishRoutine = null;
        onFinished?.Invoke();
    }
}
