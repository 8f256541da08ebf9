using UnityEngine;

/// <summary>
/// A side menu of the operator menu: its buttons show while it is active; Hide takes it away.
/// </summary>
public class OperatorSideMenu : MonoBehaviour
{
    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
