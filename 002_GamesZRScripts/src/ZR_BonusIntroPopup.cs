/*
 * Plays a bonus intro popup as a fixed Spine sequence with sound. The popup stays hidden until
 * PlayPopupAnim runs. That coroutine picks the intro, loop and outro animation names for the bonus
 * type, shows the canvas, plays each part with its sound on track 0, and then hides the canvas and
 * empties the track.
 */
using System.Collections;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Games.ZR._Scripts
{
    public class ZR_BonusIntroPopup : MonoBehaviour
    {
        [Header("Animation")]
        [SerializeField] CanvasGroup _canvasGroup;
        [SerializeField] private SkeletonAnimation popupSpineAnim;
        [SpineAnimation,SerializeField] private string br_Intro;
        [SpineAnimation,SerializeField] private string br_Loop;
        [SpineAnimation,SerializeField] private string br_Outro;
        [SpineAnimation,SerializeField] private string rm_Intro;
        [SpineAnimation,SerializeField] private string rm_Loop;
        [SpineAnimation,SerializeField] private string rm_Outro;
        [SerializeField] CustomAudioClip Introsfx;
        [SerializeField] CustomAudioClip Loopsfx;
        [SerializeField] CustomAudioClip Outrosfx;

        /// <summary>
        /// Used as the wait after both the intro and the outro animations.
        /// </summary>
        private const float INTRO_WAIT_TIME = 0.667f;
        public enum BonusType
        {
            BR,
            RM,
            RB,
        }

        private void Awake()
        {
            _canvasGroup.alpha = 0.0f;
            // The null-conditional call skips clearing when the Spine animation state does not
            // exist yet.
            popupSpineAnim.AnimationState?.ClearTracks();
        }

        public IEnumerator PlayPopupAnim(BonusType bonusType)
        {
            // Timeline: 1 s delay, 0.667 s intro, 2 s loop, 0.667 s outro, so about 4.33 s pass
            // before the popup hides.
            yield return new WaitForSeconds(1);
            var (introAnimName, loopAnimName, outroAnimName) = AnimNameLoopParts(bonusType);
            _canvasGroup.alpha = 1.0f;

            Introsfx.Play();
            popupSpineAnim.AnimationState.SetAnimation(0, introAnimName, false);
            yield return new WaitForSeconds(INTRO_WAIT_TIME);
            
            Loopsfx.Play();
            popupSpineAnim.AnimationState.SetAnimation(0, loopAnimName, true);
            yield return new WaitForSeconds(2);
            
            Outrosfx.Play();
            popupSpineAnim.AnimationState.SetAnimation(0, outroAnimName, false);
            yield return new WaitForSeconds(INTRO_WAIT_TIME);

            _canvasGroup.alpha = 0.0f;
            // Mixes track 0 to the empty animation at once, so nothing stays posed after the
            // canvas is hidden.
            popupSpineAnim.AnimationState.SetEmptyAnimation(0,0);
            yield return null;
            
        }

        /// <summary>
        /// RB has no names here and falls into the default case, which returns three empty strings.
        /// </summary>
        private (string, string, string) AnimNameLoopParts(BonusType bonusType)
        {
            return bonusType switch
            {
                BonusType.BR => (br_Intro, br_Loop, br_Outro),
                BonusType.RM => (rm_Intro, rm_Loop, rm_Outro),
                _ => (string.Empty, string.Empty, string.Empty)
            };
        }
    }
}
