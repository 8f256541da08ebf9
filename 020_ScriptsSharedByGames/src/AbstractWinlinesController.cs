/*
 * Shows a play's winlines in stages. ShowWinlines ends any winlines still shown without animation,
 * builds one pooled module per winline over the given slots, and splits those slots into paying
 * and non-paying lists. It then starts every module's intro at once and waits until none reports
 * its intro running, before starting a loop that plays each module's loop in turn. EndWinlines,
 * PauseWinlines and ResumeWinlines stop or restart these stages through the coroutine fields,
 * where null means that stage is not running. Subclasses hook in through the virtual Before, After
 * and On methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _Core._Scripts.Utility;
using UnityEngine;

/// <summary>
/// Shows a play's winlines on the grid: one module per winline (copies of the module prefab, kept
/// for the next play), the intro of all of them together, then, while nothing ends or pauses
/// them, each winline's loop in turn. TotalPrize is what the winlines pay.
/// </summary>
public abstract class AbstractWinlinesController<TModule, TSlot, TData> : MonoBehaviour
    where TModule : AbstractWinlineModule<TModule, TSlot, TData>
    where TSlot : AbstractGridSlot
{
    [SerializeField] protected TModule winlineModulePrefab;

    /// <summary>
    /// Winline i always reuses the i-th instance, and instances are never destroyed here: after a
    /// play with 3 winlines and then one with 2, the pool still holds 3.
    /// </summary>
    private readonly List<TModule> modulePool = new List<TModule>();
    private Coroutine loopCoroutine;
    private Coroutine introCoroutine;

    protected CoroutineHandler coroutineHandler;
    protected Coroutine showWinlinesCoroutine;

    public event Action<AbstractWinlinesController<TModule, TSlot, TData>> OnWinlinesIntroStartedEvent;

    public List<TModule> Winlines { get; } = new List<TModule>();

    public List<TSlot> AllWinlineSlots { get; } = new List<TSlot>();

    public List<TSlot> NonWinlineSlots { get; } = new List<TSlot>();

    public TData Data { get; private set; }

    public int TotalPrize { get; private set; }

    public bool IsLoopingRunning => loopCoroutine != null;

    protected virtual void Awake()
    {
        coroutineHandler = new CoroutineHandler(this);
    }

    /// <summary>
    /// Builds the winlines over slots and plays their intro; the returned coroutine ends with the
    /// intro, and the loop goes on after it.
    /// </summary>
    public Coroutine ShowWinlines(List<TSlot> slots, WinlineData[] winlinesData, TData data)
    {
        // This runs through coroutineHandler rather than this component, and EndWinlines stops it
        // through the same handler.
        showWinlinesCoroutine = coroutineHandler.StartCoroutine(ShowWinlines_Routine(slots, winlinesData, data));
        return showWinlinesCoroutine;
    }

    private IEnumerator ShowWinlines_Routine(List<TSlot> slots, WinlineData[] winlinesData, TData data)
    {
        // Clearing here keeps the slot lists below from piling up the previous play's slots on top
        // of the new ones.
        EndWinlines(false);
        Data = data;
        // For example, prizes of 50 and 150 give 200, and no winlines give 0.
        TotalPrize = winlinesData.Sum(w => w.prize);
        for (int i = 0; i < winlinesData.Length; i++)
        {
            TModule module = GetModule(i);
            module.Build(slots, winlinesData[i], null, data);
            Winlines.Add(module);
        }
        // Distinct keeps a slot paid by two winlines in the list once.
        AllWinlineSlots.AddRange(Winlines.SelectMany(w => w.WinlineSlots).Distinct());
        // Except is set-based, so this list also holds no duplicate slots.
        NonWinlineSlots.AddRange(slots.Except(AllWinlineSlots));
        OnWinlinesBuilded();

        yield return BeforeShowIntroWinlinesRoutine();
        OnShowWinlines();
        OnWinlinesIntroStartedEvent?.Invoke(this);
        // Each module's Intro sets its flag before its first yield, so the wait below already sees
        // the intros as running.
        introCoroutine = StartCoroutine(IntroRoutine());
        yield return new WaitWhile(IntroIsRunning);
        introCoroutine = null;
        yield return AfterShowIntroWinlinesRoutine();
        loopCoroutine = StartCoroutine(LoopRoutine());
        showWinlinesCoroutine = null;
    }

    private TModule GetModule(int index)
    {
        // For example, index 4 with 2 pooled modules adds 3 instances as children of this
        // controller.
        while (modulePool.Count <= index)
            modulePool.Add(Instantiate(winlineModulePrefab, transform));
        return modulePool[index];
    }

    private IEnumerator IntroRoutine()
    {
        // The intros are started, not awaited, so this routine itself ends at once.
        foreach (TModule module in Winlines)
            StartCoroutine(module.Intro());
        yield break;
    }

    private IEnumerator LoopRoutine()
    {
        yield return BeforeLoopRoutine();
        while (Winlines.Count > 0)
        {
            // The snapshot keeps the pass from failing if Winlines changes during a module's loop.
            foreach (TModule module in Winlines.ToArray())
                yield return SingleWinlineLoopRoutine(module);
            // Yielding a frame stops winlines whose loops finish instantly from spinning forever
            // within one frame.
            yield return null;
        }
        // Reached only once Winlines is empty.
        loopCoroutine = null;
    }

    /// <summary>
    /// Stops the loop and ends the winlines: with their end animation when animated, else at once.
    /// </summary>
    public void EndWinlines(bool animated = true)
    {
        if (showWinlinesCoroutine != null) coroutineHandler.StopCoroutine(showWinlinesCoroutine);
        if (introCoroutine != null) StopCoroutine(introCoroutine);
        if (loopCoroutine != null) StopCoroutine(loopCoroutine);
        // With all three fields null, IsLoopingRunning reads false and ResumeWinlines may start a
        // new loop.
        showWinlinesCoroutine = introCoroutine = loopCoroutine = null;
        if (Winlines.Count == 0) return;

        OnEndWinlinesStarted();
        // Each end animation runs on the module's own coroutine, so it is not cut off when this
        // controller stops its coroutines.
        foreach (TModule module in Winlines)
        {
            if (animated)
                module.StartCoroutine(module.End());
            else
                module.Kill();
        }
        // The list empties at once while end animations may still play; the modules stay in the
        // pool.
        Winlines.Clear();
        OnEndWinlinesFinished();
        AllWinlineSlots.Clear();
        NonWinlineSlots.Clear();
    }

    public void PauseWinlines(bool animated = true)
    {
        // Pausing keeps Winlines intact, so the winlines can be resumed.
        if (loopCoroutine != null) StopCoroutine(loopCoroutine);
        loopCoroutine = null;
        StartCoroutine(PauseWinlinesRoutine(animated));
    }

    public void ResumeWinlines(bool animated = true)
    {
        // The restarted loop begins again with the first winline and runs BeforeLoopRoutine again.
        if (loopCoroutine == null && Winlines.Count > 0)
            loopCoroutine = StartCoroutine(LoopRoutine());
    }

    protected virtual void OnWinlinesBuilded()
    {
    }

    protected virtual void OnShowWinlines()
    {
    }

    protected virtual bool IntroIsRunning()
    {
        return Winlines.Any(w => w.IsIntroRunning);
    }

    protected virtual IEnumerator BeforeShowIntroWinlinesRoutine()
    {
        yield break;
    }

    protected virtual IEnumerator AfterShowIntroWinlinesRoutine()
    {
        yield break;
    }

    protected virtual IEnumerator BeforeLoopRoutine()
    {
        yield break;
    }

    protected virtual IEnumerator SingleWinlineLoopRoutine(TModule winlineModule)
    {
        yield return winlineModule.Loop();
    }

    protected virtual IEnumerator PauseWinlinesRoutine(bool animated)
    {
        foreach (TModule module in Winlines)
            module.Kill();
        yield break;
    }

    protected virtual void OnEndWinlinesStarted()
    {
    }

    protected virtual void OnEndWinlinesFinished()
    {
    }
}
