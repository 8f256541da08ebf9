using System;
using System.Collections;
using _Core._Scripts.Utility;
using TMPro;
using UnityEngine;

/// <summary>
/// The game screen around the grid: the win output, which a prize is rolled up on (after the
/// big-win celebration, for a prize big enough), the soundtrack, and what the screen does when the
/// game is ready and when a bonus starts. OnWinOutputRollupEndedEvent tells that a prize is shown.
/// </summary>
public abstract class AbstractGameLayout : Singleton<AbstractGameLayout>
{
    [SerializeField] public CabinetLightController cabinetLightController;
    [SerializeField] protected TMP_Text winOutputText;
    [SerializeField] protected CustomAudioClip soundtrack;
    [SerializeField] protected GrowingWinBase bigWinUI;
    [SerializeField] protected float rollupDuration = 1f;
    [SerializeField] protected float popDuration = 0.25f;

    private Coroutine rollupCoroutine;

    public event Action OnWinOutputRollupEndedEvent;

    public int WinOutput { get; private set; }

    public GrowingWinBase BigWinUI => bigWinUI;

    public bool BigWinActive => bigWinUI != null && bigWinUI.IsCelebrating;

    protected virtual void Start()
    {
        Singleton<AbstractGameController>.IfInstanceNotNull(controller =>
        {
            controller.OnGameReadyEvent += GameController_OnGameReadyEvent;
            controller.OnBonusStartEvent += OnBonusStart;
        });
    }

    protected override void OnDestroy()
    {
        Singleton<AbstractGameController>.IfInstanceNotNull(controller =>
        {
            controller.OnGameReadyEvent -= GameController_OnGameReadyEvent;
            controller.OnBonusStartEvent -= OnBonusStart;
        });
        base.OnDestroy();
    }

    /// <summary>
    /// Shows amount (added to the output when isAdditive). rollup counts up to it (after the
    /// big-win celebration unless skipBigwin) and raises OnWinOutputRollupEndedEvent at the end;
    /// without rollup the output is set at once. comingFrom tells whose prize it is (1 the base
    /// game, 2 a bonus).
    /// </summary>
    public void UpdateWinOutput(int amount, bool isAdditive = false, bool rollup = false, int comingFrom = 1, bool skipBigwin = false)
    {
        int target = isAdditive ? WinOutput + amount : amount;
        if (rollupCoroutine != null)
            StopCoroutine(rollupCoroutine);
        rollupCoroutine = null;
        if (!rollup)
        {
            SetWinOutput(target);
            return;
        }
        rollupCoroutine = StartCoroutine(Rollup(new LayoutRollupData { from = WinOutput, to = target, duration = rollupDuration }, amount, skipBigwin));
    }

    private IEnumerator Rollup(LayoutRollupData rollupData, int prize, bool skipBigwin)
    {
        if (!skipBigwin && bigWinUI != null)
            yield return bigWinUI.Celebrate(prize);
        yield return WinAmountRollup_Routine(rollupData);
        SetWinOutput(rollupData.to);
        rollupCoroutine = null;
        OnWinOutputRollupEndedEvent?.Invoke();
    }

    protected virtual IEnumerator WinAmountRollup_Routine(LayoutRollupData rollupData)
    {
        yield return CoroutineUtility.FloatRoutine(AnimRoutineConfigFloat.Get(rollupData.from, rollupData.to, rollupData.duration), null,
            step => SetWinOutputText(((int)step.value).FormatCash()));
    }

    public void SetWinOutput(int winValue)
    {
        WinOutput = winValue;
        SetWinOutputText(winValue.FormatCash());
    }

    protected virtual void SetWinOutputText(string text)
    {
        winOutputText?.SetText(text);
    }

    public virtual void PlayDefaultSoundtrack()
    {
        Singleton<SoundManager>.Instance?.PlayTrack(soundtrack);
    }

    protected virtual void GameController_OnGameReadyEvent()
    {
        PlayDefaultSoundtrack();
    }

    protected virtual void OnBonusStart(int bonusIndex)
    {
    }
}
