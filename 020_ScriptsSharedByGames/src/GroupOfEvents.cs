using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Events set in the scene that play together (an effect's parts).
/// </summary>
public class GroupOfEvents : MonoBehaviour
{
    [SerializeField] protected UnityEvent[] events = new UnityEvent[0];

    public void Play()
    {
        foreach (UnityEvent unityEvent in events)
            unityEvent.Invoke();
    }
}
