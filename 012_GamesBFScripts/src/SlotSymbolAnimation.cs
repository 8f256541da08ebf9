/*
 * Base pooled symbol animation. Play, Stop, Release and ClearReferences do nothing here and are
 * overridden by the BF reveal animations. isReleased and isPooled carry the IPoolableObject state.
 */
using System;
using UnityEngine;

namespace Games.BF._Scripts
{
    [Serializable]
    public class SlotSymbolAnimation : IPoolableObject
    {
        public virtual void Play<SLOTSYMBOL>(SLOTSYMBOL slotsymbol) where SLOTSYMBOL : SlotSymbolBase
        {

        }

        public virtual void Stop<SLOTSYMBOL>(SLOTSYMBOL slotsymbol) where SLOTSYMBOL : SlotSymbolBase
        {

        }

        public bool isReleased { get; set; }
        public bool isPooled { get; set; }


        public virtual void Release()
        {

        }

        public virtual void ClearReferences()
        {

        }
    }
}
