/*
 * Holds a bonus's prize and substitution symbols, the reel/symbol coordinates to substitute, and
 * optional per-symbol values.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SubstitutionData
{
    /// <summary>
    /// Readonly fields are set only by the constructors. Any field a constructor does not take
    /// stays null.
    /// </summary>
    public readonly string bonusName;
    public readonly SymbolType[] prizeSymbols;
    public readonly SymbolType[] substitutionSymbols;
    public readonly List<(int reel, int symbol)> substitutionCoord;

    public readonly int[] prizeSymbolValues;
    public readonly int[] substitutionSymbolValues;
    public SubstitutionData(string name, SymbolType[] symbols, SymbolType[] subSymbols, List<(int reel, int symbol)> subCoord)
    {
        bonusName = name;
        prizeSymbols = symbols;
        substitutionSymbols = subSymbols;
        substitutionCoord = subCoord;
    }
    public SubstitutionData(
        string name,
        SymbolType[] symbols,
        SymbolType[] subSymbols,
        List<(int reel, int symbol)> subCoord,
        int[] symbolValues,
        int[] subSymbolValues)
    {
        bonusName = name;
        prizeSymbols = symbols;
        substitutionSymbols = subSymbols;
        substitutionCoord = subCoord;

        prizeSymbolValues = symbolValues;
        substitutionSymbolValues = subSymbolValues;
    }

    /// <summary>
    /// Sets only the coordinates; the names, symbols and value arrays stay null.
    /// </summary>
    public SubstitutionData(List<(int reel, int symbol)> substitutionCoord)
    {
        this.substitutionCoord = substitutionCoord;
    }
}
