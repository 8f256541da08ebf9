/*
 * Serializable base for slot symbol animations that live in a pool. Each method is an empty
 * virtual hook for subclasses to fill in, so calling one on this base type does nothing. The two
 * flags hold the pool state that IPoolableObject exposes.
 */
using System;
using _Core._Scripts.Utility;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using Object = UnityEngine.Object;

namespace XR
{
    [Serializable]
    public class SlotSymbolAnimation : IPoolableObject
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
        
        public virtual void ClearReferences()
        {
        
        }
    }
}
