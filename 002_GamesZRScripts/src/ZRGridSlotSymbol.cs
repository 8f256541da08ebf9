/*
 * Plays this game's named sprite clips for one symbol: expectation, idle breaker, upgrade, static
 * and jackpot intro. Each clip is looked up by its descriptor hash together with the symbol's
 * hash. Expect starts a pooled expectation animation that StopExpect stops and releases, and
 * ResetAnimation calls StopExpect so no expectation outlives a reset.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;

namespace Games.ZR._Scripts
{
    public class ZRGridSlotSymbol : ZRGridSlotSymbolBase
    {
        [UnityEngine.HideInInspector]
        public SlotSymbolAnimationBehaviour expectationAnimationBehaviour;
        private readonly IDDescriptor       expectationIDDescriptor   = new IDDescriptor("expectation");
        protected        IDDescriptor       idleBreakerIDDescriptor   = new IDDescriptor("idlebreaker");
        protected        IDDescriptor       m_UpgradeBreakerIDDescriptor = new IDDescriptor("upgrade");
        protected        IDDescriptor       m_IntroIDDescriptor  = new IDDescriptor("intro");
        protected        IDDescriptor       m_StaticIDDescriptor = new IDDescriptor("static");
        private          ZRExpectationAnimation expectationAnimation;

        public override void Expect()
        {
            base.Expect();
            // The animation comes from the behaviour each time Expect runs. The `as` cast yields
            // null for any other animation type.
            expectationAnimation = expectationAnimationBehaviour.GetAnimation() as ZRExpectationAnimation;
            expectationAnimation.Play(this);
            // Every symbol gets the pooled animation, but only the plain wild also plays its
            // expectation clip.
            if (Symbol != SymbolType.ZR_Wild)
                return;
            spriteAnimationController.Play(expectationIDDescriptor.idHash, GetSymbolHash(), 1, false, -1, null, null, null, Singleton<AbstractGameController>.Instance);
        }

        public override void ResetAnimation()
        {
            base.ResetAnimation();
            StopExpect();
        }

        public void StopExpect()
        {
            // Stops and releases the pooled animation, then clears the reference, so a second call
            // or a call without Expect does nothing here. The wild then returns to its idle clip.
            expectationAnimation?.Stop(this);
            expectationAnimation?.Release();
            expectationAnimation = null;
            if (Symbol != SymbolType.ZR_Wild)
                return;
            spriteAnimationController.SetAnimation(idleIDDescriptor.idHash, GetSymbolHash(), loops: 0);
        }

        public void PlayIdleBreaker(int loops=0)
        {
            // When the clip ends, its normalized time is set back to 0, with externalControlled
            // raised only for that call.
            spriteAnimationController.Play(idleBreakerIDDescriptor.idHash,GetSymbolHash(),loops: loops,percentNormalizedDuration: 1f, onEnd: () =>
            {
                spriteAnimationController.externalControlled = true;
                spriteAnimationController.SetNormalizedTime(0);
                spriteAnimationController.externalControlled = false;
            });
        }

        public void PlayStaticAnim()
        {
            spriteAnimationController.Play(m_StaticIDDescriptor.idHash, GetSymbolHash(), 1, false, 0, null, null, null, Singleton<AbstractGameController>.Instance);
        }

        public void PlayUpgrade(SymbolType type)
        {
            
            spriteAnimationController.Play(m_UpgradeBreakerIDDescriptor.idHash,GetSymbolHash(),loops: 0,percentNormalizedDuration: 1f, onEnd: () =>
            {
                spriteAnimationController.externalControlled = true;
                spriteAnimationController.SetNormalizedTime(0);
                spriteAnimationController.externalControlled = false;
                // The symbol changes only after the upgrade clip ends and is rewound. The idle
                // breaker is then requested with loops -1 after the change.
                Symbol = type;
                PlayIdleBreaker(-1);
            });
        }

        /// <summary>
        /// Checks only the first animation definition returned for this symbol's hash. It returns
        /// true when any of its clips carries the idle-breaker hash.
        /// </summary>
        public bool HasIdleBreakerAnimation()
        {
            List<ObjectAnimationsDefinition<UnityEngine.Sprite, string>> objects =
                spriteAnimationController.Library.GetObjects(GetSymbolHash());
            if (objects.Count > 0)
            {
                var definition = objects[0];
                if (definition != null)
                {
                    for (int i = 0; i < definition.Animations.Count; i++)
                    {
                        if (definition.Animations[i].HashID.Equals(idleBreakerIDDescriptor.idHash))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public void PlayJackpotIntroAnimation()
        {
            // Passes a callback that starts TriggerAnimation, chaining the trigger onto the intro
            // clip.
            spriteAnimationController.Play(m_IntroIDDescriptor.idHash, GetSymbolHash(), 1, false, 0, null, null, () =>
            {
                TriggerAnimation();
            }, Singleton<AbstractGameController>.Instance);
        }
    }
}
