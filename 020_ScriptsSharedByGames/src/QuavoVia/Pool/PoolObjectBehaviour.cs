using UnityEngine;

namespace QuavoVia.Pool
{
    /// <summary>
    /// A scene object kept for reuse: handed back, it is switched off rather than destroyed, and
    /// switched on again when it is handed out.
    /// </summary>
    public class PoolObjectBehaviour : MonoBehaviour, IPoolableObject
    {
        public bool isReleased { get; set; }

        public bool isPooled { get; set; }

        public virtual void OnSpawn()
        {
            isPooled = false;
            isReleased = false;
            enabled = true;
        }

        public virtual void Release()
        {
            ClearReferences();
            isReleased = true;
            isPooled = true;
            enabled = false;
        }

        public virtual void ClearReferences()
        {
        }
    }
}
