using System;
using UnityEngine;

/// <summary>
/// The details of one recalled play.
/// </summary>
public class GameRecallDetails : MonoBehaviour
{
    public event Action onLoadFailedEvent;
}
