/*
 * Base for pooled slot-symbol animations. Play, Stop, Release and ClearReferences do nothing here
 * and are overridden by subclasses such as ZRExpectationAnimation, while isReleased and isPooled
 * are the flags the pool interface requires.
 */
using _Core._Scripts.Utility;
using QuavoVia.Pool;
using UnityEngine;

namespace Games.ZR._Scripts
{
    [System.Serializable]
    public class SlotSymbolAnimation
        : IPoolableObject
    {
        public bool isReleased { get; set; }
        public bool isPooled { get; set; }
        public virtual void Play<SLOTSYMBOL>(SLOTSYMBOL slotsymbol) where SLOTSYMBOL : SlotSymbolBase
        {
        }

        public virtual void Stop<SLOTSYMBOL>(SLOTSYMBOL slotsymbol) where SLOTSYMBOL : SlotSymbolBase
        {
        }

        public virtual void Release()
        {
        }

        public virtual void ClearReferences() { }
    }
}
