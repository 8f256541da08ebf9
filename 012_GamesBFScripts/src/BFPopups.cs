/*
 * Plays a three-stage Spine popup for the BR, RM or RB case. The win animation plays once as an
 * intro, then the idle animation plays once, then the win animation plays backwards as an outro,
 * after which the popup is hidden. The caller runs PlaySpineAnimation as a coroutine. Visibility
 * is driven by the CanvasGroup alpha, which is set to 1 at the start and 0 at the end. The
 * skeleton state is cleared on both sides so nothing from a previous run carries over.
 */
using System.Collections;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Games.BF._Scripts
{
    public class BFPopups : MonoBehaviour
    {
        [Header("Spine Animations")]
        [SerializeField] private SkeletonAnimation popupAnim;

        [SpineAnimation] [SerializeField] private string idle_BR;
        [SpineAnimation] [SerializeField] private string win_BR;
        [SpineAnimation] [SerializeField] private string idle_RM;
        [SpineAnimation] [SerializeField] private string win_RM;
        [SpineAnimation] [SerializeField] private string idle_RB;
        [SpineAnimation] [SerializeField] private string win_RB;
        [SpineAnimation] [SerializeField] private string idle_End;
        [SpineAnimation] [SerializeField] private string win_End;

        [Header("Misc")]
        [SerializeField] private CanvasGroup canvasGroup;

        public enum PopupType
        {
            BR,
            RM,
            RB
        }

        private TrackEntry currentEntry;
        /// <summary>
        /// Sets how long the reversed outro is given before the popup is hidden; it is a fixed wait
        /// and does not read the intro's real duration.
        /// </summary>
        private const float OUTRO_DURATION = 1.3f;
        private const float FADE_DURATION = 0.5f;
        public IEnumerator PlaySpineAnimation(PopupType type)
        {
            var (intro, loop) = GetAnimName(type);
            yield return new WaitForEndOfFrame();
            popupAnim.ClearState();
            canvasGroup.alpha = 1;
            popupAnim.AnimationState.SetAnimation(0, intro, false);
            // GetCurrent(0) is the entry just set on track 0, so this waits for the intro to
            // finish.
            yield return new WaitForSpineAnimationComplete(popupAnim.state.GetCurrent(0));
            popupAnim.AnimationState.SetAnimation(0, loop, false);
            // The idle stage gets a fixed 2 seconds, whatever the idle animation's own length.
            yield return new WaitForSeconds(2f);
            currentEntry = popupAnim.AnimationState.SetAnimation(0, intro, false);
            var currentDuration = currentEntry.Animation.Duration;
            // Starting at the animation's duration with TimeScale -1 runs the intro from its end
            // toward its start; a 1.2 s intro, for example, starts at 1.2 s.
            currentEntry.TrackTime = currentDuration;
            currentEntry.TimeScale = -1f;

            yield return new WaitForSeconds(OUTRO_DURATION);
            canvasGroup.alpha = 0;
            popupAnim.ClearState();
        }



        /// <summary>
        /// Returns (win, idle) for the type: the first element is played as both intro and outro,
        /// the second as the middle stage.
        /// </summary>
        private (string, string) GetAnimName(PopupType type)
        {
            switch (type)
            {
                case PopupType.BR:
                    return (win_BR, idle_BR);
                case PopupType.RM:
                    return (win_RM, idle_RM);
                case PopupType.RB:
                    return (win_RB, idle_RB);
                default:
                    return ("","");
            }
        }
    }
}
