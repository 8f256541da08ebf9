using System;
using UnityEngine;

/// <summary>
/// The free plays a ticket awards: the grid data of each play, and per play the values it resets
/// to, its grid size and its multiplier; initialPlays is the count first awarded (-1 when the
/// ticket doesn't give it).
/// </summary>
[Serializable]
public class FreeplaysData
{
    public AbstractGridData[] plays;
    public int[] resetValues;
    public Vector2Int[] bounds;
    public int[] multipliers;
    public int initialPlays = -1;

    public int PlaysCount => plays?.Length ?? 0;

    public override string ToString()
    {
        return $"plays: {PlaysCount}\ninitialPlays: {initialPlays}\nmultipliers: {(multipliers == null ? "null" : string.Join(", ", multipliers))}";
    }
}
