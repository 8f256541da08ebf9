using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The collectables of a play: the grid coordinates (column, row) that hold one.
/// </summary>
[Serializable]
public class CollectablesData
{
    public List<Vector2Int> coordsList = new List<Vector2Int>();
}
