/*
 * Symbol view for ZR slots. It plays reveal-in and reveal-out animations from the behaviours the
 * grid assigns before each Appear or Hide, and drives idle and trigger sprite animations keyed by
 * the symbol's hash. It also controls a motion-blur value on the renderer's shared material.
 * ResetAnimation is the common cleanup: it stops running coroutines and pooled animations and
 * restores position, scale and color, and it runs in Hide, HideRaw and AppearRaw.
 */
using System;
using Spine.Unity;
using UnityEngine;

namespace Games.ZR._Scripts
{
    public class ZRGridSlotSymbolBase : SpriteSlotSymbolBase
    {
        [HideInInspector] public SlotSymbolAnimationBehaviour revealInAnimationBehaviour;
        [HideInInspector] public SlotSymbolAnimationBehaviour revealOutAnimationBehaviour;

        protected IDDescriptor idleIDDescriptor = new("idle");
        protected IDDescriptor triggerIDDescriptor = new("trigger");

        public Vector3 defaultRenderLocalPosition { get; protected set; }
        protected Material symbolMaterial;
        protected int motionBlurPropertyID;

        protected SlotSymbolAnimation revealInAnimation;
        protected SlotSymbolAnimation revealOutAnimation;
        
        [SerializeField] protected SpriteAnimationController spriteAnimationController;
        protected int lastAnimationState;

        public event Action<float> OnSymbolTriggerAnimationUpdate;
        
        protected override void Awake()
        {
            base.Awake();

            // Shared material, so a blur amount set here applies to every renderer using it;
            // OnApplicationQuit sets it back to 0 for the same reason.
            symbolMaterial = render.sharedMaterial;
            motionBlurPropertyID = Shader.PropertyToID("_Amount");
            SetMotionBlurAmount(0);
            defaultRenderLocalPosition = render.transform.localPosition;
        }

        public override void SetSymbol(SymbolType type)
        {
            base.SetSymbol(type);
            // Every new symbol starts on its idle clip, and lastAnimationState records that.
            spriteAnimationController.SetAnimation
                (idleIDDescriptor.idHash, SymbolTypeMapper.GetHashFromType(Symbol));

            lastAnimationState = idleIDDescriptor.idHash;
        }

        public override void Appear(bool immediate = false)
        {
                // Reads the behaviour the grid set just before this call; each Appear takes a new
                // animation object, which ResetAnimation releases.
                revealInAnimation = revealInAnimationBehaviour?.GetAnimation();

            revealInAnimation.Play(this);
        }

        public virtual void OnSymbolLanded()
        {
        }
        
        public override void AppearRaw()
        {
            // Raises begin and end back to back, so listeners such as the grid's column events
            // fire with no animation in between.
            InvokeOnAppearBeginEvent();
            ResetAnimation();
            InvokeOnAppearEndEvent();
        }

        public override void Hide()
        {
            ResetAnimation();
            revealOutAnimation = revealOutAnimationBehaviour.GetAnimation();
            revealOutAnimation.Play(this);
        }

        public void HideRaw()
        {
            ResetAnimation();
            // Fully transparent white, leaving the symbol in place but invisible.
            color = new Color(1, 1, 1, 0);
        }

        public void SetMotionBlurAmount(float amount)
        {
            // The blur goes in the y component of the _Amount vector, and the other components
            // stay 0.
            symbolMaterial.SetVector(motionBlurPropertyID, new Vector4(0, amount, 0, 0));
        }

        public override void ResetAnimation()
        {
            if (scaleToCoroutine != null)
            {
                StopCoroutine(scaleToCoroutine);
            }

            if (colorCoroutine != null)
            {
                StopCoroutine(colorCoroutine);
            }

            if (moveToCoroutine != null)
            {
                StopCoroutine(moveToCoroutine);
            }

            m_SpriteRenderer.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;

            // Each animation is stopped, released, then cleared, so a later reset doesn't release
            // it twice.
            revealOutAnimation?.Stop(this);
            revealOutAnimation?.Release();
            revealOutAnimation = null;

            revealInAnimation?.Stop(this);
            revealInAnimation?.Release();
            revealInAnimation = null;

            localPosition = defaultRenderLocalPosition;
            scale = defaultRenderScale;
            color = Color.white;
        }

        public override void TriggerAnimation()
        {
            var symbolLayer = render.sortingOrder;

            switch (Symbol)
            {
                case SymbolType.CoinBonus:
                case SymbolType.LightningSymbol:
                case SymbolType.CelebratingWolf:
                    // These three symbols get sorting order 10 so their trigger animation draws
                    // above neighbouring slots, whose default order is column plus row.
                    SetSortingOrder(10);
                    TriggerAnimation(0);
                    break;
                default:
                    TriggerAnimation(0);
                    break;
            }
        }

        public void TriggerAnimation(int loops)
        {
            InvokeOnTriggerBeginEvent();
            lastAnimationState = triggerIDDescriptor.idHash;
            // Plays the trigger clip with the given loop count and passes the controller instance
            // along; the update callback forwards the first value of each progress tuple to
            // OnSymbolTriggerAnimationUpdate.
            spriteAnimationController.Play(triggerIDDescriptor.idHash, GetSymbolHash(), 1f, false, loops, null, null, () =>
            {
                switch (Symbol)
                {
                    case SymbolType.CelebratingWolf:
                    case SymbolType.WildWolf:
                        break;
                    default:
                        // Symbols other than the two wolves rewind to the first frame on
                        // completion, with externalControlled set only around the
                        // SetNormalizedTime call.
                        spriteAnimationController.externalControlled = true;
                        spriteAnimationController.SetNormalizedTime(0f);
                        spriteAnimationController.externalControlled = false;
                        break;
                }

                InvokeOnTriggerEndEvent();
            }, Singleton<AbstractGameController>.Instance, result => OnSymbolTriggerAnimationUpdate?.Invoke(result.Item1));
        }
        
        protected virtual int GetSymbolHash()
        {
            return SymbolTypeMapper.GetHashFromType(Symbol);
        }

        private void OnApplicationQuit()
        {
            SetMotionBlurAmount(0);
        }
    }
}
