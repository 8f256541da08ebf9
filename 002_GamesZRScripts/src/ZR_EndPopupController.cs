/*
 * Shows and hides the end-of-bonus popup. ShowEndPopup makes the panel visible, hides the
 * growing-win text and its skip button, writes the value, and starts the Spine intro, switching to
 * the looping animation one frame later. HidePopup plays the outro, waits, clears the text and
 * restores the growing-win objects before hiding the panel.
 */
using System.Collections;
using DG.Tweening;
using Spine.Unity;
using TMPro;
using UnityEngine;

namespace Games.ZR._Scripts
{
    public class ZR_EndPopupController : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI endPopupValue;
        [SerializeField] SkeletonAnimation endPopupObj; 
        [SerializeField] GameObject growingWinText; 
        [SerializeField] GameObject growingWinSkipBtn; 
        [SerializeField] AnimationReferenceAsset popupInAnim;
        [SerializeField] AnimationReferenceAsset popupLoopAnim;
        [SerializeField] AnimationReferenceAsset popupOutAnim;
        [SerializeField] CanvasGroup Panel;
        /// <summary>
        /// Despite its name, this is used as the wait for the outro in HidePopup.
        /// </summary>
        private const float POPUP_INTRO_WAIT = 0.567f;

        [SerializeField] CustomAudioClip popupIntroSfx;
        [SerializeField] public CustomAudioClip popupLoopSfx;
        [SerializeField] CustomAudioClip popupOutroSfx;
        public IEnumerator ShowEndPopup(string popupVal)
        {
            Panel.alpha = 1;
            growingWinText.SetActive(false);
            growingWinSkipBtn.SetActive(false);

            endPopupObj.gameObject.SetActive(true);
            endPopupValue.text = popupVal;
            // Rebuilds the text mesh at once, so the new value is drawn on the same frame the
            // popup animation starts.
            endPopupValue.ForceMeshUpdate();
            endPopupObj.AnimationState.SetAnimation(0, popupInAnim, false);
            // After one end-of-frame wait, the loop replaces the intro on track 0.
            yield return new WaitForEndOfFrame();
            endPopupObj.AnimationState.SetAnimation(0, popupLoopAnim, true);            
        }
        public IEnumerator HidePopup()
        {
            
            endPopupObj.AnimationState.SetAnimation(0, popupOutAnim, false);
            yield return new WaitForSeconds(POPUP_INTRO_WAIT);
            endPopupValue.text = "";
            endPopupObj.gameObject.SetActive(false);
            growingWinText.SetActive(true);
            growingWinSkipBtn.SetActive(true);
            Panel.alpha = 0;
            yield return null;
        }
    }
}
