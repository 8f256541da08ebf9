/*
 * Template for components that hand out pooled symbol animations. GetAnimation takes an instance
 * from the subclass's pool and returns it after the subclass has copied its configured parameters
 * onto it.
 */
using UnityEngine;

namespace Games.ZR._Scripts
{
    public abstract class SlotSymbolAnimationBehaviour : MonoBehaviour
    {
        protected abstract ANIMATION UpdateAnimationParameters <ANIMATION>(ANIMATION revealAnimation)
            where ANIMATION : SlotSymbolAnimation, new();
        
        protected abstract SlotSymbolAnimation GetPooledInstance();

        public virtual SlotSymbolAnimation GetAnimation()
        {
            return UpdateAnimationParameters(GetPooledInstance());
        }
    }
}
