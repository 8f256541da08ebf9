using System.Collections.Generic;

/// <summary>
/// One pool per type: Spawn hands out an object that was handed back, or a new one when none
/// waits; Despawn takes one back. An object already in the pool is not taken twice.
/// </summary>
public static class ObjectPoolManager<T> where T : class, IPoolableObject, new()
{
    private static readonly Stack<T> pool = new Stack<T>();

    public static int Count
    {
        get
        {
            lock (pool)
                return pool.Count;
        }
    }

    public static T Spawn()
    {
        T item;
        lock (pool)
            item = pool.Count > 0 ? pool.Pop() : new T();
        item.isPooled = false;
        item.isReleased = false;
        return item;
    }

    public static void Despawn(T item)
    {
        if (item == null || item.isPooled) return;
        item.ClearReferences();
        item.isReleased = true;
        item.isPooled = true;
        lock (pool)
            pool.Push(item);
    }
}
