using System.Collections;
using UnityEngine;

/// <summary>
/// A routine running on a host, handed out so that whoever holds it can stop it.
/// </summary>
public sealed class RoutineCancelToken
{
    private readonly MonoBehaviour host;
    private readonly Coroutine coroutine;

    public bool IsCancelled { get; private set; }

    public RoutineCancelToken(MonoBehaviour host, IEnumerator routine)
    {
        this.host = host;
        coroutine = host.StartCoroutine(routine);
    }

    public void Stop()
    {
        IsCancelled = true;
        host.StopCoroutine(coroutine);
    }
}
