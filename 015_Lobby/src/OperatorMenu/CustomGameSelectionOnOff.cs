using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The operator's switch for choosing the enabled games by hand.
/// </summary>
public class CustomGameSelectionOnOff : MonoBehaviour
{
    public Button Button;
    public bool isON;
}
