/*
 * A sprite symbol whose clips a SpriteAnimationController selects by an animation id hash together
 * with the symbol's type hash. The idle clip is set on SetSymbol, the trigger clip plays with
 * begin and end events, and reveal-in and reveal-out animations come from behaviours the grid
 * assigns. ResetAnimation is the shared cleanup: it stops the move, scale and colour coroutines,
 * stops and releases the reveal animations, and restores position, scale and colour. AppearRaw,
 * Hide and HideRaw all start with it.
 */
using System;
using _Core._Scripts.Utility;
using UnityEngine;

namespace CT
{
    public class CT_GridSlotSymbolBase : SpriteSlotSymbolBase
    {
        public event Action<float> OnSymbolTriggerAnimationUpdate;
        [HideInInspector] public SlotSymbolAnimationBehaviour revealInAnimationBehaviour;
        [HideInInspector] public SlotSymbolAnimationBehaviour revealOutAnimationBehaviour;
       
        protected Material symbolMaterial;
        protected int motionBlurPropertyID;
        protected SlotSymbolAnimation revealInAnimation;
        protected SlotSymbolAnimation revealOutAnimation;
        protected SpriteAnimationController spriteAnimationController;

        /// <summary>
        /// These id hashes are paired with the symbol's type hash to select a clip.
        /// </summary>
        protected IDDescriptor idleIDDescriptor = new IDDescriptor("idle");
        protected IDDescriptor triggerIDDescriptor = new IDDescriptor("trigger");
        protected IDDescriptor idleTriggeredIDDescriptor = new IDDescriptor("idleTriggered");
        private int lastAnimationState;
        
        public Vector3 defaultRenderLocalPosition { get; protected set; }

        protected override void Awake()
        {
            base.Awake();
            spriteAnimationController = GetComponent<SpriteAnimationController>();
            // sharedMaterial is used, so the blur amount set here applies to every renderer using
            // that material, not just this symbol.
            symbolMaterial = render.sharedMaterial;
            motionBlurPropertyID = Shader.PropertyToID("_Amount");

            SetMotionBlurAmount(0);
            // Captured once in Awake. ResetAnimation returns the renderer to this position.
            defaultRenderLocalPosition = render.transform.localPosition;
        }

        public override void SetSymbol(SymbolType type)
        {
            base.SetSymbol(type);
            // A new symbol type starts on its own idle clip.
            spriteAnimationController.SetAnimation(idleIDDescriptor.idHash, SymbolTypeMapper.GetHashFromType(Symbol));
            lastAnimationState = idleIDDescriptor.idHash;
        }

        public void SetIdleAnimation()
        {
            spriteAnimationController.SetAnimation(idleIDDescriptor.idHash, SymbolTypeMapper.GetHashFromType(Symbol));
            lastAnimationState = idleIDDescriptor.idHash;
        }

        public override void Appear(bool immediate = false)
        {
            // Takes an animation from the assigned behaviour and plays it on this symbol.
            revealInAnimation = revealInAnimationBehaviour.GetAnimation();
            revealInAnimation.Play(this);
        }

        public virtual void OnSymbolLanded()
        {
        }

        public override void AppearRaw()
        {
            // The begin and end events fire back to back around the reset, so listeners see an
            // appearance that completes at once.
            InvokeOnAppearBeginEvent();
            ResetAnimation();
            InvokeOnAppearEndEvent();
        }

        public override void Hide()
        {
            ResetAnimation();
            // The reset runs first, so a running reveal-in is stopped and released before the
            // reveal-out starts.
            revealOutAnimation = revealOutAnimationBehaviour.GetAnimation();
            revealOutAnimation.Play(this);
        }

        public void HideRaw()
        {
            ResetAnimation();
            // After the reset sets opaque white, alpha 0 leaves the symbol invisible.
            color = new Color(1, 1, 1, 0);
        }

        public void SetMotionBlurAmount(float amount)
        {
            // The amount goes in the y component of the vector property.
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
            // Each animation is stopped before release, then set to null, so a second reset skips
            // them.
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
            TriggerAnimation(0);
        }

        public void TriggerAnimation(int loops)
        {
            
            InvokeOnTriggerBeginEvent();
            
            lastAnimationState = triggerIDDescriptor.idHash;
            // The clip is chosen by the trigger id and GetSymbolHash, which subclasses can
            // override. The completion delegate raises the trigger-end event, and the update
            // delegate forwards the first value of each progress tuple through
            // OnSymbolTriggerAnimationUpdate.
            spriteAnimationController.Play(triggerIDDescriptor.idHash, GetSymbolHash(), 1, false, loops, null, null,
                delegate
                {
                    // Rewinds to the first frame once the trigger clip ends.
                    spriteAnimationController.externalControlled = true;
                    spriteAnimationController.SetNormalizedTime(0);
                    spriteAnimationController.externalControlled = false;

                    InvokeOnTriggerEndEvent();
                }, Singleton<AbstractGameController>.Instance, delegate(ValueTuple<float,float,int> result)
            {
                OnSymbolTriggerAnimationUpdate?.Invoke(result.Item1);
            });
        }

        protected virtual int GetSymbolHash()
        {
            return SymbolTypeMapper.GetHashFromType(Symbol);
        }
        
        private void OnApplicationQuit()
        {
            // The material is shared, so the blur is set back to zero on quit rather than left on
            // it.
            SetMotionBlurAmount(0);
        }
    }
}
