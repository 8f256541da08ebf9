/*
 * Hands out ready-to-play symbol animations: GetAnimation takes a fresh instance from the
 * subclass's GetPooledInstance and returns it once the subclass's UpdateAnimationParameters has
 * copied its settings onto it.
 */
using UnityEngine;

namespace Games.BF._Scripts
{
    public abstract class SlotSymbolAnimationBehaviour : MonoBehaviour
    {
        public virtual SlotSymbolAnimation GetAnimation()
        {
            return UpdateAnimationParameters<SlotSymbolAnimation>(GetPooledInstance());
        }

        protected abstract ANIMATION UpdateAnimationParameters<ANIMATION>(ANIMATION revealAnimation) where ANIMATION:SlotSymbolAnimation,new();
        protected abstract SlotSymbolAnimation GetPooledInstance();
    }
}
