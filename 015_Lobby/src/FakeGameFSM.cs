using UnityEngine;

/// <summary>
/// Marks a terminal started without the cabinet (a game scene on its own): GameTerminal creates it
/// beside itself and runs its game state machine as if the server had connected.
/// </summary>
public class FakeGameFSM : MonoBehaviour
{
}
