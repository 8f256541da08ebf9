using System;
using System.Collections;
using _Core._Scripts.Utility;
using UnityEngine;

/// <summary>
/// Plays by itself (a test terminal): while Active, each callback the game hands over (its next
/// play) runs interval seconds later, one at a time.
/// </summary>
public class AutoplayTerminal : Singleton<AutoplayTerminal>
{
    [SerializeField] private float interval = 1f;

    private bool active;
    private Coroutine pending;

    public event Action<bool> OnActiveChanged;

    public bool Active
    {
        get => active;
        set
        {
            if (active == value) return;
            active = value;
            OnActiveChanged?.Invoke(value);
        }
    }

    public void ExecuteAutoplayCallback(Action callback)
    {
        if (pending == null)
            pending = StartCoroutine(Execute(callback));
    }

    private IEnumerator Execute(Action callback)
    {
        yield return WaitForSecondsCustom.Get(interval);
        pending = null;
        if (active)
            callback?.Invoke();
    }
}
