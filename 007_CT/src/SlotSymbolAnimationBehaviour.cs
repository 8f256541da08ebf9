/*
 * GetAnimation takes a pooled instance from the subclass and passes it through the subclass's
 * parameter update, so callers receive an animation that is already configured.
 */
using UnityEngine;

namespace CT
{
    public abstract class SlotSymbolAnimationBehaviour : MonoBehaviour
    {
        public virtual SlotSymbolAnimation GetAnimation ()
        {
            return UpdateAnimationParameters (GetPooledInstance ());
        }

        /// <summary>
        /// The new() constraint lets implementations work on any animation type with a
        /// parameterless constructor.
        /// </summary>
        protected abstract ANIMATION UpdateAnimationParameters<ANIMATION> (ANIMATION revealAnimation) where ANIMATION : SlotSymbolAnimation, new ();

        protected abstract SlotSymbolAnimation GetPooledInstance ();
    }
}
