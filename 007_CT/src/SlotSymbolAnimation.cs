/*
 * Base for pooled slot-symbol animations. Every method has an empty body, so a subclass overrides
 * only what it needs. The two flags implement IPoolableObject for the pool.
 */
using UnityEngine;

namespace CT
{
    [System.Serializable]
    public class SlotSymbolAnimation : IPoolableObject
    {
		public bool isReleased { get; set; }
		public bool isPooled { get; set; }
        public virtual void Play<SLOTSYMBOL> (SLOTSYMBOL slotsymbol) where SLOTSYMBOL : SlotSymbolBase
        {

        }

        public virtual void Stop<SLOTSYMBOL> (SLOTSYMBOL slotsymbol) where SLOTSYMBOL : SlotSymbolBase
        {

        }

        public virtual void Release ()
        {

        }

        public virtual void ClearReferences ()
        {

        }
    }
}
