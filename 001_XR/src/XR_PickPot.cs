/*
 * One pot in a pick game. Clicks on its SpriteButton raise OnSelectEvent with this pot, so the
 * listener decides what a pick means. Properties forward interactivity and a material float to the
 * button and drive the reveal. WinMessage must be set before ShowText is set to true, because
 * ShowText passes the stored message. Animator triggers and the Selected bool drive highlight,
 * selection, shimmer and dimming. Most visual steps also play their own sound clip.
 */
using System;
using System.Collections;
using UnityEngine;
using TMPro;
using Spine.Unity;

namespace XR
{
    public class XR_PickPot : MonoBehaviour
    {
        [SerializeField] private SpriteButton spriteBtn;
        [SerializeField] private TMP_Text winningText;
        [SerializeField] private XR_GridSlotSymbol wheelBonusSymbol;
        public SkeletonAnimation MergePotZap;
        public AnimationReferenceAsset MergePotZapAnimation;

        #region Sound Variables

        [Header("SFX")]
        [SerializeField] private CustomAudioClip splashSfx;
        [SerializeField] private CustomAudioClip winGlowSfx;
        [SerializeField] private CustomAudioClip valueRevealSfx;
        [SerializeField] private CustomAudioClip dimSfx;
        [SerializeField] private CustomAudioClip anticipationSfx;

        #endregion
        
        private string winMessage;

        public bool Interactable
        {
            get => spriteBtn.Interactable;
            set => spriteBtn.Interactable = value;
        }

        public float SelectionValue
        {
            // Renderer.material gives this renderer its own material instance, so the value
            // changes only this pot.
            get => spriteBtn.spriteRenderer.material.GetFloat("_Float");
            set => spriteBtn.spriteRenderer.material.SetFloat("_Float", value);
        }
        
        /// <summary>
        /// Write-only. The message is stored here and shown only when ShowText is set.
        /// </summary>
        public string WinMessage
        {
            set => winMessage = value;
        }

        /// <summary>
        /// Setting false still writes the stored message into the text before hiding it.
        /// </summary>
        public bool ShowText
        {
            set => EnableText(value, winMessage);
        }

        /// <summary>
        /// Setting true swaps the text for the wheel symbol. Setting false hides the symbol and
        /// turns the text object on.
        /// </summary>
        public bool ShowImage
        {
            set => EnableImage(value);
        }
        
        public SpriteButton SpriteButton => spriteBtn;

        #region Visual Variables

        [Header("Visual")]
        [SerializeField] private Animator animator;

        private readonly int spotShimmerTriggerID = Animator.StringToHash("Shimmer");
        private readonly int spotSelectedBoolID = Animator.StringToHash("Selected");
        private readonly int spotHighlightTriggerID = Animator.StringToHash("Highlight");
        private readonly int spotDimmedTriggerID = Animator.StringToHash("Dimmed");
        private readonly int spotWinTriggerID = Animator.StringToHash("Win_Glow_Intro");
        private readonly int spotOutroTriggerID = Animator.StringToHash("Win_Glow_Outro");
        private readonly int spotAnticipationTriggerID = Animator.StringToHash("Anticipation");
        public event Action<XR_PickPot> OnSelectEvent;

        #endregion
        
        private void Start()
        {
            // The listener is added in Start, so clicks before Start do not raise OnSelectEvent.
            spriteBtn.onClick.AddListener(Interact);
        }
        
        private void Interact()
        {
            OnSelectEvent?.Invoke(this);
        }
        
        public void SelectSpot(bool state)
        {
            animator.SetBool(spotSelectedBoolID, state);
        }

        /// <summary>
        /// Plays the splash sound and fires the highlight trigger. After 0.2 s it plays the glow
        /// sound and sets Selected to true.
        /// </summary>
        public void Splash()
        {
            splashSfx.Play();
            animator.SetTrigger(spotHighlightTriggerID);
            StartCoroutine(PlayWinAnimation());
        }

        private IEnumerator PlayWinAnimation()
        {
            yield return new WaitForSeconds(0.2f);
            winGlowSfx.Play();
            animator.SetBool(spotSelectedBoolID, true);
        }
        
        private IEnumerator DisableSpotRoutine()
        {
            yield return null;
            yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);
        }

        /// <summary>
        /// Reactivates the animator object and clears a pending highlight trigger, so a stale
        /// trigger does not fire on the next round.
        /// </summary>
        public void ResetAnimState()
        {
            animator.gameObject.SetActive(true);
            animator.ResetTrigger(spotHighlightTriggerID);
            SelectSpot(false);
        }
        
        /// <summary>
        /// Returns the length of the animator state to wait on, so a caller can wait that long
        /// after the shimmer.
        /// </summary>
        public float PlayAnticipation()
        {
            animator.SetTrigger(spotShimmerTriggerID);
            // Step the animator by zero time so the trigger is taken, then read the length of the
            // state it leads to.
            animator.Update(0f);
            // If the trigger started a transition, the length of the target state is returned.
            // Otherwise the length of the state already playing is returned.
            return animator.IsInTransition(0)
                ? animator.GetNextAnimatorStateInfo(0).length
                : animator.GetCurrentAnimatorStateInfo(0).length;
        }

        #region ActivationFunctions

        private void EnableText(bool isEnabled, string winValue)
        {
            winningText.text = winValue;
            winningText.gameObject.SetActive(isEnabled);
            
            if(isEnabled)
                valueRevealSfx.Play();
        }

        /// <summary>
        /// Only one of the wheel symbol and the win text is visible after this call.
        /// </summary>
        private void EnableImage(bool isEnabled)
        {
            wheelBonusSymbol.gameObject.SetActive(isEnabled);
            winningText.gameObject.SetActive(!isEnabled);
            
            if (isEnabled)
            {
                // The symbol is set to the wheel type on every reveal before the reveal sound
                // plays.
                wheelBonusSymbol.SetSymbol(SymbolType.XRS_Wheel);
                valueRevealSfx.Play();
            }
        }

        public void TriggerWheel()
        {
            wheelBonusSymbol.TriggerAnimation();
        }

        #endregion

        public void DimPot()
        {
            dimSfx.Play();
            animator.SetTrigger(spotDimmedTriggerID);
        }
    }
}
