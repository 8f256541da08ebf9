using UnityEngine;

/// <summary>
/// A panel of the operator menu: shown while its object is active.
/// </summary>
public class OperatorPanel : MonoBehaviour
{
    public virtual void Activate()
    {
        gameObject.SetActive(true);
    }

    public virtual void Disable()
    {
        gameObject.SetActive(false);
    }
}
