/// <summary>
/// An object that ObjectPoolManager hands out and takes back. isPooled: waiting in the pool;
/// isReleased: handed back since it was last handed out.
/// </summary>
public interface IPoolableObject
{
    bool isReleased { get; set; }

    bool isPooled { get; set; }

    /// <summary>
    /// Hands the object back to its pool.
    /// </summary>
    void Release();

    /// <summary>
    /// Drops what the object held from its last use, as it goes back into the pool.
    /// </summary>
    void ClearReferences();
}
