using UnityEngine;

/// <summary>
/// The colour sent to one light.
/// </summary>
public class LightColorData
{
    public Color color;
}
