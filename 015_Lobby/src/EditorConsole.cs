using UnityEngine;

/// <summary>
/// The developer console: shown and hidden by the terminal's toggle event.
/// </summary>
public class EditorConsole : MonoBehaviour
{
    public void Toggle()
    {
        gameObject.SetActive(!gameObject.activeSelf);
    }
}
