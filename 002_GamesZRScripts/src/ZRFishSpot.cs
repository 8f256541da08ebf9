/*
 * Drives one selectable fishing spot: a sprite button click raises OnSelectEvent, and callers then
 * drive the spot's Animator triggers, sound effects, win text and dimming. The spot's shader value
 * "_Float" on the button's material is exposed as SelectionValue. Start gives the honey renderer
 * that same material, so tweening the value changes both sprites. Set WinMessage before ShowText,
 * because ShowText displays whatever message is stored at that moment.
 */
using DG.Tweening;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Games.ZR._Scripts
{
    public class ZRFishSpot : MonoBehaviour
    {
        [SerializeField] private SpriteButton spriteBtn;

        [SerializeField] private TMP_Text winningText;

        [Header("Visual")]
        [SerializeField] private Animator animator;

        [SerializeField] private SkeletonAnimation m_LoseAnimation;
        [SerializeField] private AnimationReferenceAsset m_LoseAnimationState;

        [Header("SFX")]
        [SerializeField] private CustomAudioClip splashSfx;
        [SerializeField] private CustomAudioClip winGlowSfx;
        [SerializeField] private CustomAudioClip valueRevealSfx;
        [SerializeField] private CustomAudioClip dimSfx;
        [SerializeField] private CustomAudioClip anticipationSfx;


        private string winMessage;


        public SpriteRenderer honeySpriteRenderer;

        public bool Interactable
        {
            get => spriteBtn.Interactable;
            set => spriteBtn.Interactable = value;
        }
        /// <summary>
        /// Reads and writes the "_Float" property on the button's material. Because Start hands
        /// this material to honeySpriteRenderer, any write here is seen by both renderers.
        /// </summary>
        public float SelectionValue
        {
            get => spriteBtn.spriteRenderer.material.GetFloat("_Float");
            set => spriteBtn.spriteRenderer.material.SetFloat("_Float", value);
        }

        public string WinMessage
        {
            set => winMessage = value;
        }

        public bool ShowText
        {
            // Setting false still writes the stored message into the text before hiding it.
            set => EnableText(value, winMessage);
        }

        public SpriteButton SpriteButton => spriteBtn;

        public event Action<ZRFishSpot> OnSelectEvent;

        private readonly int spotSelectedBoolID = Animator.StringToHash("Selected");

        private readonly int spotSplashTriggerID = Animator.StringToHash("Splash");
        private readonly int spotWinTriggerID = Animator.StringToHash("Win_Glow_Intro");
        private readonly int spotOutroTriggerID = Animator.StringToHash("Win_Glow_Outro");
        private readonly int spotAnticipationTriggerID = Animator.StringToHash("Anticipation");

        private void Start()
        {
            spriteBtn.onClick.AddListener(Interact);
            // From here on both renderers point at one material, so SelectionValue and DimPot
            // affect the honey sprite as well.
            honeySpriteRenderer.material = this.SpriteButton.spriteRenderer.material;
        }

        private void Interact()
        {
            OnSelectEvent?.Invoke(this);
        }

        public void SelectSpot(bool state)
        {
            animator.SetBool(spotSelectedBoolID,state);
        }

        /// <summary>
        /// The splash trigger fires at once, and the glow intro and its sound follow 0.2 seconds
        /// later through PlayWinAnimation.
        /// </summary>
        public void Splash()
        {
            splashSfx.Play();
            animator.SetTrigger(spotSplashTriggerID);
            StartCoroutine(PlayWinAnimation());
        }

        public void SetActiveSpot(bool state)
        {
            animator.gameObject.SetActive(state);
        }

        public void PlayOutro()
        {
            animator.SetTrigger(spotOutroTriggerID);
        }

        private IEnumerator PlayWinAnimation()
        {
            yield return new WaitForSeconds(0.2f);
            winGlowSfx.Play();
            animator.SetTrigger("Win_Glow_Intro");
        }

        /// <summary>
        /// Reactivates the animator object that SetActiveSpot(false) may have hidden. It also
        /// clears a pending splash trigger so it cannot fire later, and drops the Selected bool.
        /// </summary>
        public void ResetAnimState()
        {
            animator.gameObject.SetActive(true);
            animator.ResetTrigger(spotSplashTriggerID);
            SelectSpot(false);
        }

        public float PlayAnticipation()
        {
            animator.SetTrigger(spotAnticipationTriggerID);
            // Step the animator by zero time so the trigger is taken, then read the length of the
            // state it leads to.
            animator.Update(0f);
            // During a transition the current state is still the old one, so the length is taken
            // from the next state.
            return animator.IsInTransition(0)
                ? animator.GetNextAnimatorStateInfo(0).length
                : animator.GetCurrentAnimatorStateInfo(0).length;
        }

        /// <summary>
        /// The text is assigned in both cases, but the reveal sound plays only when the text is
        /// shown.
        /// </summary>
        private void EnableText(bool isEnabled, string winValue)
        {
            winningText.text = winValue;
            winningText.gameObject.SetActive(isEnabled);

            if (isEnabled)
            {
                valueRevealSfx.Play();
            }
        }

        public void DimPot()
        {
            dimSfx.Play();
            m_LoseAnimation.state.SetAnimation(0, m_LoseAnimationState, false);

            // Tweens SelectionValue from its current value to 0 over 1 second. The material is
            // shared, so the honey sprite dims with the button.
            DOTween.To(() => SelectionValue, x => SelectionValue = x, 0, 1);
        }
    }
}
