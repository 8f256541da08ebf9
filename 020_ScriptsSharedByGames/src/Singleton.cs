using System;
using UnityEngine;

/// <summary>
/// A behaviour of which one copy is reached through Instance: the copy that woke first takes the
/// place, a later copy is destroyed, and the place is free again when the copy is destroyed.
/// A subclass registers under T, so a game controller of any subclass is the
/// Singleton&lt;AbstractGameController&gt;.
/// </summary>
public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T instance;

    public static T Instance => instance;

    /// <summary>
    /// The instance as its subclass, or null when there is none or it is another subclass.
    /// </summary>
    public static U InstanceAs<U>() where U : class
    {
        return instance as U;
    }

    public static void IfInstanceNotNull(Action<T> onNotNull, Action onNull = null)
    {
        if (instance != null)
            onNotNull?.Invoke(instance);
        else
            onNull?.Invoke();
    }

    /// <summary>
    /// True keeps the instance across scene loads.
    /// </summary>
    protected virtual bool dontDestroyOnLoad => false;

    protected virtual void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this as T;
        if (dontDestroyOnLoad)
            DontDestroyOnLoad(gameObject);
    }

    protected virtual void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }
}
