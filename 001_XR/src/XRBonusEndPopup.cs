/*
 * Coroutines that show and hide a Spine end-of-bonus popup carrying a text value. Showing sets the
 * text, activates the popup and plays the intro animation, and hides the growing-win text and skip
 * button. It then waits a fixed time and switches to the looping animation. Hiding clears the
 * text, plays the out animation, waits the same time, deactivates the popup and brings the
 * growing-win objects back. HidePopup never activates the popup object itself, so it relies on
 * ShowEndPopup having done so first.
 */
using System.Collections;
using Spine;
using Spine.Unity;
using UnityEngine;
using TMPro;

namespace XR
{
    public class XRBonusEndPopup : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI endPopupValue;
        [SerializeField] private SkeletonGraphic endPopupObj;
        [SerializeField] private GameObject growingWinText;
        [SerializeField] private GameObject growingWinSkipBtn;
        [SerializeField] private AnimationReferenceAsset popupInAnim;
        [SerializeField] private AnimationReferenceAsset popupLoopAnim;
        [SerializeField] private AnimationReferenceAsset popupOutAnim;

        [Header("SFX")]
        [SerializeField] private CustomAudioClip popupInSfx;
        [SerializeField] private CustomAudioClip popupLoopSfx;
        [SerializeField] private CustomAudioClip popupOutSfx;

        /// <summary>
        /// One delay is shared by both directions: it is the wait after the intro and also the wait
        /// after the out animation.
        /// </summary>
        private const float POPUP_INTRO_WAIT = 0.667f;

        public IEnumerator ShowEndPopup(string popupVal)
        {
            endPopupValue.text = popupVal;

            endPopupObj.gameObject.SetActive(true);
            endPopupObj.AnimationState.SetAnimation(0, popupInAnim, false);
            PlayClipSafe(popupInSfx);

            growingWinText.SetActive(false);
            growingWinSkipBtn.SetActive(false);

            // Track 0 keeps the intro until this wait ends. An intro longer than 0.667 s is cut
            // off by the loop animation below.
            yield return new WaitForSeconds(POPUP_INTRO_WAIT);

            // Looping is true here, so the popup stays on this animation until HidePopup replaces
            // track 0.
            endPopupObj.AnimationState.SetAnimation(0, popupLoopAnim, true);
            PlayClipSafe(popupLoopSfx);
            
        }

        public IEnumerator HidePopup()
        {
            // The text is cleared at once, before the out animation plays, so the value is gone
            // during the whole exit.
            endPopupValue.text = "";
            endPopupObj.AnimationState.SetAnimation(0, popupOutAnim, false);
            PlayClipSafe(popupOutSfx);

            yield return new WaitForSeconds(POPUP_INTRO_WAIT);
            // The object is deactivated only after the same 0.667 s wait, so a longer out
            // animation is cut short.
            endPopupObj.gameObject.SetActive(false);
            growingWinText.SetActive(true);
            growingWinSkipBtn.SetActive(true);
        }

        private void PlayClipSafe(CustomAudioClip clip)
        {
            if (clip == null) return;
        }
    }

}
