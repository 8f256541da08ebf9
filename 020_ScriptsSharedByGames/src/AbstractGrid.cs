using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _Core._Scripts.Utility;
using UnityEngine;

/// <summary>
/// The grid of slots a play is revealed on. PlayWithData takes a play's grid data and runs the
/// reveal: the symbols hide (reveal out), the play's symbols are set, the slots appear (reveal
/// in), expectations waiting on the slots still to come, and EndReveal closes it. A game's grid
/// lays its slots out in AssembleSlots and animates the reveal in its own steps; its EndReveal
/// raises the finished event.
/// </summary>
public abstract class AbstractGrid : MonoBehaviour
{
    [SerializeField] protected Vector2Int bounds = new Vector2Int(5, 3);

    protected readonly List<AbstractGridSlot> slots = new List<AbstractGridSlot>();

    protected Coroutine revealRoutine;

    public event Action OnRevealSymbolsOutStartedEvent;
    public event Action OnRevealSymbolsOutEndedEvent;
    public event Action OnRevealSymbolsInStartedEvent;
    public event Action OnRevealSymbolsInEndedEvent;
    public event Action OnRevealFinishedEvent;

    public AbstractGridData currentData { get; protected set; }

    public List<AbstractGridSlot> Slots => slots;

    public Vector2Int Bounds => bounds;

    /// <summary>
    /// The symbols the grid builds expectations for, and the scatters it leaves out of them.
    /// </summary>
    public virtual List<SymbolType> ExpectationSymbols => new List<SymbolType>();

    public virtual List<SymbolType> RemovedSymbolsForScatterExpectations => new List<SymbolType>();

    protected virtual void Awake()
    {
        AssembleSlots();
    }

    /// <summary>
    /// Fills slots, in index order (row by row from the top left), and gives each its coordinates.
    /// </summary>
    protected abstract void AssembleSlots();

    public void PlayWithData<T>(T data) where T : AbstractGridData
    {
        currentData = data;
        PlayReveal();
    }

    protected virtual void PlayReveal()
    {
        if (revealRoutine != null)
            StopCoroutine(revealRoutine);
        revealRoutine = StartCoroutine(Reveal_Routine());
    }

    protected virtual IEnumerator Reveal_Routine()
    {
        InvokeRevealSymbolsOutStartedEvent();
        foreach (AbstractGridSlot slot in slots)
            slot.Hide();
        yield return new WaitWhile(() => slots.Any(s => s.isHiding));
        InvokeRevealSymbolsOutEndedEvent();

        SetSymbols(currentData.symbols);
        InvokeRevealSymbolsInStartedEvent();
        ExpectationData[] expectations = currentData.expectationsData ?? new ExpectationData[0];
        for (int column = 0; column < bounds.x; column++)
        {
            List<AbstractGridSlot> columnSlots = GetColumnSlots<AbstractGridSlot>(column);
            foreach (AbstractGridSlot slot in columnSlots)
                slot.Appear();
            yield return new WaitWhile(() => columnSlots.Any(s => s.isAppearing));

            ExpectationData[] next = GetColumnExpectations(expectations, column + 1);
            if (next.Length > 0)
            {
                foreach (AbstractGridSlot slot in slots.Where(s => next.Any(e => e.slotIndexes.Take(2).Contains(slots.IndexOf(s)))))
                    slot.Expect();
                yield return WaitForSecondsCustom.Get(AbstractGameController.GetFloatSetting("Grid", "ExpectationDuration"));
            }
        }
        foreach (AbstractGridSlot slot in slots.Where(s => s.isExpecting))
            slot.ResetAnimation();
        InvokeRevealSymbolsInEndedEvent();
        EndReveal();
    }

    protected virtual void EndReveal()
    {
        revealRoutine = null;
    }

    public virtual void SetSymbols(SymbolType[] symbols)
    {
        for (int i = 0; i < slots.Count && i < symbols.Length; i++)
            slots[i].SetSymbol(symbols[i]);
    }

    /// <summary>
    /// Stops the reveal and shows the symbols at rest, as at the end of a reveal.
    /// </summary>
    public virtual void SetRevealToEndState(SymbolType[] symbols, Action onEndReveal = null)
    {
        if (revealRoutine != null)
            StopCoroutine(revealRoutine);
        revealRoutine = null;
        SetSymbols(symbols);
        foreach (AbstractGridSlot slot in slots)
            slot.AppearRaw();
        onEndReveal?.Invoke();
    }

    public T GetCurrentData<T>() where T : AbstractGridData => currentData as T;

    public List<T> GetGridSlots<T>(IEnumerable<int> indexes) where T : AbstractGridSlot => indexes.Select(i => slots[i] as T).ToList();

    public T GetGridSlot<T>(int x, int y) where T : AbstractGridSlot => slots[GetIndex(x, y)] as T;

    public List<T> GetColumnSlots<T>(int column) where T : AbstractGridSlot
    {
        var result = new List<T>();
        for (int y = 0; y < bounds.y; y++)
            result.Add(slots[GetIndex(column, y)] as T);
        return result;
    }

    /// <summary>
    /// (column, row) of a slot index.
    /// </summary>
    public (int, int) GetSlotColumnRow(int index)
    {
        Vector2Int coords = bounds.OneToBiDimensionalIterator(index);
        return (coords.x, coords.y);
    }

    public int GetIndex(int x, int y) => GridExtensions.BiToOneDimensionalIterator(bounds, x, y);

    /// <summary>
    /// The expectations still open at a column: started (their first two slots shown) in an
    /// earlier column.
    /// </summary>
    public ExpectationData[] GetColumnExpectations(ExpectationData[] expectations, int column)
    {
        return expectations.Where(e => e.slotIndexes.Length >= 2 && bounds.OneToBiDimensionalIterator(e.slotIndexes[1]).x < column && column < bounds.x).ToArray();
    }

    protected void InvokeRevealSymbolsOutStartedEvent() => OnRevealSymbolsOutStartedEvent?.Invoke();

    protected void InvokeRevealSymbolsOutEndedEvent() => OnRevealSymbolsOutEndedEvent?.Invoke();

    protected void InvokeRevealSymbolsInStartedEvent() => OnRevealSymbolsInStartedEvent?.Invoke();

    protected void InvokeRevealSymbolsInEndedEvent() => OnRevealSymbolsInEndedEvent?.Invoke();

    protected void InvokeRevealFinishedEvent() => OnRevealFinishedEvent?.Invoke();
}
