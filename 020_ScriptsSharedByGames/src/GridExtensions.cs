using UnityEngine;

/// <summary>
/// Slot index to grid position and back. Slots count row by row from the top left: on a 5 by 3
/// grid, index 7 is column 2 of row 1.
/// </summary>
public static class GridExtensions
{
    public static Vector2Int OneToBiDimensionalIterator(this Vector2Int bounds, int index)
    {
        return new Vector2Int(index % bounds.x, index / bounds.x);
    }

    public static int BiToOneDimensionalIterator(Vector2Int bounds, int x, int y)
    {
        return y * bounds.x + x;
    }
}
