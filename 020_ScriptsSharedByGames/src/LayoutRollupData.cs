using System;

/// <summary>
/// A win-amount rollup on the game layout: the amount (cents) it counts from and to, over
/// duration seconds.
/// </summary>
[Serializable]
public class LayoutRollupData
{
    public int from;
    public int to;
    public float duration;
}
