using UnityEngine;

/// <summary>
/// Reads the symbols of a grid laid out row by row from the top left (see GridExtensions).
/// </summary>
public static class SymbolArrayExtensions
{
    /// <summary>
    /// The symbols of one column, top to bottom.
    /// </summary>
    public static SymbolType[] GetColumnSymbols(this SymbolType[] symbols, int column, Vector2Int bounds)
    {
        var result = new SymbolType[bounds.y];
        for (int row = 0; row < bounds.y; row++)
            result[row] = symbols[GridExtensions.BiToOneDimensionalIterator(bounds, column, row)];
        return result;
    }
}
