using System;
using UnityEngine;

/// <summary>
/// A transform tweened between its on-screen and off-screen positions.
/// </summary>
[Serializable]
public class TweenerDataTypeTransform
{
    public Transform Obj;
    public Vector3 OnScreenPos;
    public Vector3 OffScreenPos;
}
