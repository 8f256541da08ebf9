/*
 * Extends the base grid symbol with the sprite animations a slot plays for its symbol: a landing
 * clip for Bonus symbols when appearing ends, expectation effects, idle breakers, static and
 * upgrade clips, and sprite-mask switching. Expect and StopExpect work as a pair around the
 * expectationAnimation field. That field holds the effect taken from expectationAnimationBehaviour
 * until StopExpect stops and releases it, and ResetAnimation also goes through StopExpect. The
 * collect-begin and collect-end events are raised only through their Invoke methods, which other
 * code calls to signal a collect.
 */
using DG.Tweening;
using JazzDev.Pool;
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace XR
{
    public class XR_GridSlotSymbol : XR_GridSlotSymbolBase
    {
        /// <summary>
        /// Hidden in the Inspector, so it has to be assigned from code before Expect runs, because
        /// Expect calls GetAnimation on it without a null check.
        /// </summary>
        [HideInInspector]
        public SlotSymbolAnimationBehaviour expectationAnimationBehaviour;
        /// <summary>
        /// Holds the running expectation effect between Expect and StopExpect, and is null when
        /// none is playing.
        /// </summary>
        private XR_ExpectationAnimation expectationAnimation;

        public event Action OnCollectEndEvent;

        public event Action OnCollectBeginEvent;

        protected override void Awake()
        {
            base.Awake();
            // Bonus symbols play their landing clip once each time an appear animation finishes.
            OnAppearEndEvent += DE_GridSlotSymbol_OnAppearEndEvent;
        }

        private void DE_GridSlotSymbol_OnAppearEndEvent()
        {
            if (Symbol == SymbolType.Bonus)
            {
                spriteAnimationController.Play(landingIDDescriptor.idHash, GetSymbolHash(), 1.0f, false, 0, null, null, null, Singleton<AbstractGameController>.Instance, null);
            }
        }

        private IDDescriptor expectationIDDescriptor = new IDDescriptor("expectation");

        private IDDescriptor landingIDDescriptor = new IDDescriptor("landing");

        public override void Expect()
        {
            base.Expect();

            // The behaviour must return an XR_ExpectationAnimation, because the `as` cast
            // otherwise yields null and the Play call below dereferences it.
            expectationAnimation = expectationAnimationBehaviour.GetAnimation() as XR_ExpectationAnimation;
            expectationAnimation.Play(this);

            if (Symbol == SymbolType.Expect)
            {
                // Only Expect symbols also switch their sprite to the expectation clip. It is
                // passed -1 as its loop argument where the other clips here pass 0, and StopExpect
                // returns them to idle.
                spriteAnimationController.Play(expectationIDDescriptor.idHash, GetSymbolHash(), 1.0f, false, -1, null, null, null, Singleton<AbstractGameController>.Instance, null);
            }
        }

        public override void ResetAnimation()
        {
            base.ResetAnimation();

            StopExpect();
        }

        public void StopExpect()
        {
            // The null-conditional calls plus clearing the field mean a repeated StopExpect, for
            // example one reached through ResetAnimation, does nothing to the effect after the
            // first call.
            expectationAnimation?.Stop(this);
            expectationAnimation?.Release();
            expectationAnimation = null;

            if (Symbol == SymbolType.Expect)
            {
                // Puts Expect symbols back on their idle clip at time 0 so no expectation frame is
                // left showing.
                spriteAnimationController.SetAnimation(idleIDDescriptor.idHash, SymbolTypeMapper.GetHashFromType(Symbol), 0, false, 0, false);
            }
        }
        protected IDDescriptor idleBreakerIDDescriptor = new IDDescriptor("idlebreaker");

        public void PlayIdleBreaker(int loops = 0)
        {
            // When the idle breaker finishes, UnFreezeAnimation rewinds the controller to the
            // start of its current clip.
            spriteAnimationController.Play(idleBreakerIDDescriptor.idHash, SymbolTypeMapper.GetHashFromType(Symbol), 1.0f, false, loops, null, null, delegate
            {
                UnFreezeAnimation();
            });
        }

        protected IDDescriptor staticIDDescriptor = new IDDescriptor("static");

        protected IDDescriptor upgradeIDDescriptor = new IDDescriptor("upgrade");

        private void UnFreezeAnimation()
        {
            // The seek to time 0 is made with externalControlled raised, and the flag is lowered
            // right after so the controller's own playback resumes from that point.
            spriteAnimationController.externalControlled = true;
            spriteAnimationController.SetNormalizedTime(0.0f);
            spriteAnimationController.externalControlled = false;
        }

        public void PlayStaticAnim()
        {
            spriteAnimationController.Play(staticIDDescriptor.idHash, GetSymbolHash(), 1.0f, false, 0, null, null, null, Singleton<AbstractGameController>.Instance, null);
        }

        public bool HasIdleBreakerAnimation()
        {
            // Only the first library object registered for this symbol's hash is searched, so a
            // symbol with no entries or a null first entry reports false.
            var animations = spriteAnimationController.Library.GetObjects(GetSymbolHash());
            if (animations.Count > 0)
            {
                var animation = animations[0];
                if (animation != null)
                {
                    for (int i = 0; i < animation.Animations.Count; i++)
                    {
                        if (animation.Animations[i].HashID.Equals(idleBreakerIDDescriptor.idHash))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public void InvokeOnCollectEndEvent()
        {
            if (OnCollectEndEvent != null)
            {
                OnCollectEndEvent();
            }
        }

        public void PlayAnimation(IDDescriptor animationID)
        {
            spriteAnimationController.Play(animationID.idHash, SymbolTypeMapper.GetHashFromType(Symbol), 1.0f, false, 0);
        }

        private void OnCollectDirectorStopped(PlayableDirector playableDirector)
        {
            // Unsubscribes itself, so each director stop raises the collect-end event only once
            // per subscription.
            playableDirector.stopped -= OnCollectDirectorStopped;
            InvokeOnCollectEndEvent();
        }

        public virtual void Collect()
        {
            TriggerAnimation();
        }

        public void InvokeOnCollectBeginEvent()
        {
            if (OnCollectBeginEvent != null)
            {
                OnCollectBeginEvent();
            }
        }

        public void PlayUpgradeAnimation()
        {
            spriteAnimationController.Play(upgradeIDDescriptor.idHash, GetSymbolHash(), 1.0f, false, 0, null, null, null, Singleton<AbstractGameController>.Instance, null);
        }

        public void SetSpriteMask(bool insideMask)
        {
            // True keeps the sprite visible only inside a sprite mask and false only outside it.
            // The HnR grid sets X3 symbols to false after reveal-in and every symbol back to true
            // before reveal-out.
            m_SpriteRenderer.maskInteraction = insideMask ? SpriteMaskInteraction.VisibleInsideMask : SpriteMaskInteraction.VisibleOutsideMask;
        }
    } 
}
