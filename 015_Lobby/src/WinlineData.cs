/*
 * Data for one win line: its slot indexes, prize, symbol and direction, with helper properties for
 * ordering and classification.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public struct WinlineData
{
    public List<int> slotIndexes;

    public int prize;
    public int paytable;
    public int line;
    public string kind;
    public SymbolType symbol;
    public Vector2Int direction;
    /// <summary>
    /// True when the symbol counts as a bonus symbol for PulltabsUtility.
    /// </summary>
    public bool IsExpectation => PulltabsUtility.IsBonusSymbol(symbol);
    public bool IsScatter => kind == "scatter";
    public int ComparisonIndex
    {
        get
        {
            // Both components ±1 gives 2 and only y ±1 gives 1; for example (1,-1) gives 2, (0,1)
            // gives 1 and (1,0) gives 0.
            if(Mathf.Abs(direction.x) == 1 && Mathf.Abs(direction.y) == 1)
            {
                return 2;
            }
            else if(Mathf.Abs(direction.y) == 1)
            {
                return 1;
            }

            return 0;
        }
    }
    /// <summary>
    /// Asks the AbstractGameController singleton on every read, so that instance must exist.
    /// </summary>
    public int ComemorationIndex => Singleton<AbstractGameController>.Instance.GetComemorationIndex(symbol);
}
