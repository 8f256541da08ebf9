/*
 * Component that hands out symbol animations. GetAnimation takes an instance from the subclass's
 * pool through GetPooledInstance and returns it once UpdateAnimationParameters has set it up.
 */
using UnityEngine;

namespace XR
{
    public abstract class SlotSymbolAnimationBehaviour : MonoBehaviour
    {
        public virtual SlotSymbolAnimation GetAnimation()
        {
            return UpdateAnimationParameters(GetPooledInstance());
        }
        
        protected abstract ANIMATION UpdateAnimationParameters<ANIMATION>(ANIMATION revealAnimation) where ANIMATION : SlotSymbolAnimation, new();
    
        protected abstract SlotSymbolAnimation GetPooledInstance();
    }  
}
