using System;
using com.telbeno.common.log;
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// The base of a game's bonuses. The controller hands a bonus play over with Setup; the bonus
/// raises its transition-in start and end, its start, its transition-out start and end, and at
/// last its end (with whether its prize is to be added to the win), which hands the play back.
/// </summary>
public abstract class BonusBase : MonoBehaviour
{
    protected static readonly ILog logger = LoggerFactory.getLogger(typeof(BonusBase));

    [SerializeField] protected CustomAudioClip soundtrack;
    [SerializeField] protected UIRawImageVideoPlayer m_VideoPlayer;
    [SerializeField] protected VideoClip m_TransitionInClip;
    [SerializeField] protected VideoClip m_TransitionOutClip;

    /// <summary>
    /// What the bonus has won (cents).
    /// </summary>
    protected int prize;

    public event Action OnTransitionInStartEvent;
    public event Action OnTransitionInEndEvent;
    public event Action OnBonusStartedEvent;
    public event Action OnTransitionOutStartEvent;
    public event Action OnTransitionOutEndEvent;
    public event Action<bool> OnBonusEndedEvent;

    protected virtual void Start()
    {
    }

    /// <summary>
    /// Starts the bonus for the current play.
    /// </summary>
    public abstract void Setup();

    public virtual void PlaySoundTrack()
    {
        Singleton<SoundManager>.Instance?.PlayTrack(soundtrack);
    }

    protected void InvokeOnTransitionInStartEvent() => OnTransitionInStartEvent?.Invoke();

    protected void InvokeOnTransitionInEndEvent() => OnTransitionInEndEvent?.Invoke();

    protected void InvokeOnBonusStartedEvent() => OnBonusStartedEvent?.Invoke();

    protected void InvokeOnTransitionOutStartEvent() => OnTransitionOutStartEvent?.Invoke();

    protected void InvokeOnTransitionOutEndEvent() => OnTransitionOutEndEvent?.Invoke();

    protected void InvokeOnBonusEndedEvent(bool addToWinOutputs = true) => OnBonusEndedEvent?.Invoke(addToWinOutputs);
}
