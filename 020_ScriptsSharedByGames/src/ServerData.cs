using System;
using UnityEngine;

/// <summary>
/// What the server gave for the game being played: its paytable, from the active game data, or
/// the paytable the scene sets for local play while the server has given none.
/// </summary>
[Serializable]
public class ServerData
{
    [SerializeField] private PaytableValues localPaytable;

    public PaytableValues GetCurrentPaytable()
    {
        return PulltabsPlayer.Instance?.ActiveGameData?.Paytable ?? localPaytable;
    }
}
