using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One winline as the winlines controller shows it: built over the slots its data pays, it plays
/// an intro, a loop (again and again while the winlines loop) and an end, or is killed at once.
/// </summary>
public abstract class AbstractWinlineModule<TSelf, TSlot, TData> : MonoBehaviour
    where TSelf : AbstractWinlineModule<TSelf, TSlot, TData>
    where TSlot : AbstractGridSlot
{
    protected readonly List<TSlot> winlineSlots = new List<TSlot>();
    protected WinlineData winlineData;
    protected TData data;

    public WinlineData WinlineData => winlineData;

    public List<TSlot> WinlineSlots => winlineSlots;

    public bool IsIntroRunning { get; private set; }

    protected virtual void Awake()
    {
    }

    /// <summary>
    /// Takes the winline's slots (its data's slot indexes) from the grid's slots.
    /// </summary>
    public virtual void Build(List<TSlot> allSlots, WinlineData winlineData, Action onBeforeBuild = null, TData data = default)
    {
        onBeforeBuild?.Invoke();
        this.winlineData = winlineData;
        this.data = data;
        winlineSlots.Clear();
        winlineSlots.AddRange(winlineData.slotIndexes.Where(i => i < allSlots.Count).Select(i => allSlots[i]));
    }

    public IEnumerator Intro()
    {
        IsIntroRunning = true;
        yield return InternalIntroAnimation();
        IsIntroRunning = false;
    }

    public IEnumerator Loop()
    {
        yield return InternalLoopAnimation();
    }

    public IEnumerator End()
    {
        yield return InternalEndAnimation();
    }

    public void Kill()
    {
        IsIntroRunning = false;
        InternalKill();
    }

    protected abstract IEnumerator InternalIntroAnimation();

    protected abstract IEnumerator InternalLoopAnimation();

    protected abstract IEnumerator InternalEndAnimation();

    protected abstract void InternalKill();
}
