using System;
using UnityEngine;

/// <summary>
/// The details of one recalled play (issue 13 completes it).
/// </summary>
public class GameRecallDetails : MonoBehaviour
{
    public event Action onLoadFailedEvent;
}
