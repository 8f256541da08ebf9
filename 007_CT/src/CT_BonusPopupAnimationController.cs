/*
 * Plays the Spine popups shown around a bonus. The feature popup picks intro, loop and outro
 * animations for the FeatureType, plays each once with its audio clip, and ducks the music track
 * while it runs. The winnings popup shows the formatted prize, holds its looping animation for a
 * fixed time and then plays the outro. Each step waits on track 0 until the current animation
 * completes before setting the next, and the popup is moved between its starting Y and
 * winningAnimYPos depending on which popup plays.
 */
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CT
{
    public class CT_BonusPopupAnimationController : MonoBehaviour
    {
        /// <summary>
        /// Seconds the looping winnings animation is held before its outro.
        /// </summary>
        [SerializeField] private float winningAnimLoopDuration;
        
        [Header("General")] 
        [SerializeField] private float winningAnimYPos = -850f;
        
        [SerializeField] private TextMeshPro popupText;
        [SerializeField] private CanvasGroup popupCanvasGroup;

        [Header("Audio Clips")]
        [SerializeField] private CustomAudioClip introAudioClip;
        [SerializeField] private CustomAudioClip loopAudioClip;
        [SerializeField] private CustomAudioClip outroAudioClip;
        

        [Header("Spine References")] 
        [SerializeField] private SkeletonAnimation featurePopupSpineAnim;

        //Free Spin Anim Names
        [SpineAnimation] [SerializeField] private string freeSpin_Intro;
        [SpineAnimation] [SerializeField] private string freeSpin_Loop;
        [SpineAnimation] [SerializeField] private string freeSpin_Outro;
        
        //Wheel Bonus Anim Names
        [SpineAnimation] [SerializeField] private string wheelBonus_Intro;
        [SpineAnimation] [SerializeField] private string wheelBonus_Loop;
        [SpineAnimation] [SerializeField] private string wheelBonus_Outro;
        
        //Winnings Popup Anim Names
        [SpineAnimation] [SerializeField] private string winnings_Intro;
        [SpineAnimation] [SerializeField] private string winnings_Loop;
        [SpineAnimation] [SerializeField] private string winnings_Outro;

        /// <summary>
        /// Local Y captured in Start and restored for feature popups.
        /// </summary>
        private float defaultY;
        private readonly string PLAYS = " JOGADAS";
        /// <summary>
        /// Music level while the feature popup plays, restored to 1 at its end.
        /// </summary>
        private const float TARGET_LOW_VOLUME = 0.2f;
        
        private void Start()
        {
            if (featurePopupSpineAnim == null)
            {
                featurePopupSpineAnim = GetComponent<SkeletonAnimation>();
            }
            // Captured once, so a later move to winningAnimYPos is undone only by
            // SetPopupTransform(false).
            defaultY = gameObject.transform.localPosition.y;

            // Hidden until a feature popup makes it visible.
            popupCanvasGroup.alpha = 0f;
        }

        public IEnumerator PlayFeaturePopupAnimation(FeatureType featureType, int totalPlays = 0)
        {
            Singleton<SoundManager>.Instance.SetTrackVolume(Mathf.Clamp01(TARGET_LOW_VOLUME), 0.25f, 0f);
            popupCanvasGroup.alpha = 1f;

            // For example, 10 plays shows "10 JOGADAS".
            popupText.text = totalPlays + PLAYS;

            SetPopupTransform();
            // Clears the previous popup's track so the intro starts fresh.
            featurePopupSpineAnim.ClearState();
            
            // An unlisted FeatureType yields empty animation names.
            var (currAnimName, loop, outro) = AnimName(featureType);
            featurePopupSpineAnim.state.SetAnimation(0, currAnimName, false);
           
            introAudioClip?.Play();
            yield return new WaitForSpineAnimationComplete(featurePopupSpineAnim.state.GetCurrent(0), false);
            
            // The loop animation is set non-looping so it plays once and completes, which the wait
            // below needs.
            featurePopupSpineAnim.state.SetAnimation(0, loop, false);
            loopAudioClip?.Play();
            yield return new WaitForSpineAnimationComplete(featurePopupSpineAnim.state.GetCurrent(0), false);
            
            featurePopupSpineAnim.state.SetAnimation(0, outro, false);
            outroAudioClip?.Play();
            yield return new WaitForSpineAnimationComplete(featurePopupSpineAnim.state.GetCurrent(0), false);

            popupCanvasGroup.alpha = 0f;
            Singleton<SoundManager>.Instance.SetTrackVolume(Mathf.Clamp01(1), 0.25f, 0f);
        }

        /// <summary>
        /// Leaves canvas alpha and music volume as they are; only the text, position and animations
        /// change.
        /// </summary>
        public IEnumerator PlayWinningsPopupAnimation(int prize = 0)
        {
            popupText.text = PulltabsUtility.FormatCash(prize, false);

            SetPopupTransform(true);
            featurePopupSpineAnim.ClearState();
            
            featurePopupSpineAnim.state.SetAnimation(0, winnings_Intro, false);
            yield return new WaitForSpineAnimationComplete(featurePopupSpineAnim.state.GetCurrent(0), false);
            
            // Set to loop because it is held for winningAnimLoopDuration instead of waiting for it
            // to complete.
            featurePopupSpineAnim.state.SetAnimation(0, winnings_Loop, true);
            yield return new WaitForSeconds(winningAnimLoopDuration);
            
            featurePopupSpineAnim.state.SetAnimation(0, winnings_Outro, false);
            yield return new WaitForSpineAnimationComplete(featurePopupSpineAnim.state.GetCurrent(0), false);

            popupText.text = string.Empty;
        }

        private void SetPopupTransform(bool isWinnings = false)
        {
            // The two-argument Vector3 sets local z to 0.
            transform.localPosition = isWinnings ? 
                new Vector3(transform.localPosition.x, winningAnimYPos) :
                new Vector3(transform.localPosition.x, defaultY);
        }

        /// <summary>
        /// Returns the intro, loop and outro names for the given feature type.
        /// </summary>
        private (string intro, string loop, string outro) AnimName(FeatureType featureType)
        {
            switch (featureType)
            {
                case FeatureType.FREE_SPIN:
                    return (freeSpin_Intro, freeSpin_Loop, freeSpin_Outro);
                case FeatureType.WHEEL_BONUS:
                    return (wheelBonus_Intro, wheelBonus_Loop, wheelBonus_Outro);
                default:
                    return (string.Empty, string.Empty, string.Empty);
            }
        }
    }
}
