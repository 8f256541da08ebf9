using System;

/// <summary>
/// An expectation on a grid: the symbol, the indexes of its slots in reveal order (the last is the
/// slot the expectation waits on), whether it is a scatter expectation, and whether it holds more
/// symbols than needed to start.
/// </summary>
[Serializable]
public class ExpectationData
{
    public SymbolType symbol;
    public int[] slotIndexes;
    public bool scatterExpectation;
    public bool success;

    public int LastIndex => slotIndexes[slotIndexes.Length - 1];
}
