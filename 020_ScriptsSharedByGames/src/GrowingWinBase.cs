using System;
using System.Collections;
using _Core._Scripts.Utility;
using TMPro;
using UnityEngine;

/// <summary>
/// The big-win celebration: a prize at or above the first level (GetBigWinLevel) is rolled up on
/// its own screen, which grows a level each time the rollup passes one; the skip button snaps the
/// rollup to the prize. OnBigWinStart and OnBigWinEnd frame it.
/// </summary>
public abstract class GrowingWinBase : MonoBehaviour
{
    [SerializeField] protected TMP_Text prizeText;
    [SerializeField] protected GenericButton skipButton;
    [SerializeField] protected float minTime = 2f;
    [SerializeField] protected float maxTime = 8f;
    [SerializeField] protected CustomAudioClip coinsLoop;
    [SerializeField] protected CustomAudioClip bigWinSfx;
    [SerializeField] protected CustomAudioClip superWinSfx;
    [SerializeField] protected CustomAudioClip megaWinSfx;
    [SerializeField] protected CustomAudioClip growingWinLvl1Loop;
    [SerializeField] protected CustomAudioClip growingWinLv2Loop;
    [SerializeField] protected CustomAudioClip growingWinLv3Loop;

    public event Action OnBigWinStart;
    public event Action OnBigWinEnd;

    protected int prize;
    protected int currentLevel;
    protected AnimRoutine rollupRoutine;
    protected CoroutineHandler rollupCoroutineHandler;
    protected SoundManager.TrackSequencePlayer trackSequence;

    private Coroutine rollupCoroutine;

    public bool IsCelebrating { get; private set; }

    protected abstract float skipButtonAlpha { get; set; }

    protected virtual void Awake()
    {
        rollupCoroutineHandler = new CoroutineHandler(this);
        if (skipButton != null)
            skipButton.onClickEvent += button => Skip();
    }

    protected virtual void Start()
    {
    }

    /// <summary>
    /// Celebrates a prize when it reaches a big-win level; a smaller prize passes at once.
    /// </summary>
    public IEnumerator Celebrate(int prize)
    {
        int level = GetBigWinLevel(prize);
        if (level < 0) yield break;

        this.prize = prize;
        IsCelebrating = true;
        OnBigWinStart?.Invoke();
        yield return CelebrateCore_Routine(level + 1, prize);
        IsCelebrating = false;
        OnBigWinEnd?.Invoke();
    }

    /// <summary>
    /// index is the 1-based level the celebration starts at.
    /// </summary>
    protected abstract IEnumerator CelebrateCore_Routine(int index, int prize);

    /// <summary>
    /// The level of a prize: -1 below the first.
    /// </summary>
    protected abstract int GetBigWinLevel(int prize);

    protected virtual IEnumerator GrowingWinStart()
    {
        yield break;
    }

    /// <summary>
    /// Runs the rollup to its end (or skip), then AfterGrowingWinRollup.
    /// </summary>
    protected virtual IEnumerator BeforeGrowingWinRollup()
    {
        rollupRoutine = RollupAnimRoutine();
        rollupCoroutine = rollupCoroutineHandler.StartCoroutine(rollupRoutine);
        yield return new WaitWhile(() => rollupRoutine != null);
        rollupCoroutine = null;
        yield return AfterGrowingWinRollup();
    }

    protected virtual IEnumerator AfterGrowingWinRollup()
    {
        yield break;
    }

    protected virtual IEnumerator GrowingWinEnd()
    {
        yield break;
    }

    /// <summary>
    /// The rollup from 0 to the prize; it clears rollupRoutine when done.
    /// </summary>
    protected virtual AnimRoutine RollupAnimRoutine()
    {
        return CoroutineUtility.FloatRoutine(AnimRoutineConfigFloat.Get(0, 1, minTime), null, step =>
        {
            prizeText?.SetText(((int)(prize * step.value)).FormatCash());
            OnRollupUpdate(step.value, step.value);
        }, () => rollupRoutine = null);
    }

    protected virtual void OnRollupUpdate(float rollupNormalizedLerpTime, float relativePrizeLerpTime)
    {
    }

    protected virtual void LevelWillChange(int newLevel, AnimRoutine rollupAnimRoutine)
    {
        currentLevel = newLevel;
        SetGrowingLevel(newLevel);
    }

    protected virtual void SetGrowingLevel(int level)
    {
    }

    /// <summary>
    /// Stops the rollup where it is; the celebration goes on to its end.
    /// </summary>
    protected virtual void Skip()
    {
        if (rollupCoroutine != null)
            rollupCoroutineHandler.StopCoroutine(rollupCoroutine);
        rollupCoroutine = null;
        rollupRoutine = null;
        prizeText?.SetText(prize.FormatCash());
    }

    protected void ToogleSkipButtonContext(bool enabled)
    {
        if (skipButton != null)
            skipButton.Disabled = !enabled;
    }
}
