/*
 * Drives the eagle perched in the tree. ResetState shows or hides the eagle. When it is shown,
 * ResetState restarts the idle clip, sets a random uniform scale and starts a loop that fires an
 * idle-breaker trigger at random intervals. FishingRoutine plays the take-off, hides the eagle and
 * stops the coroutines on this component, which ends that loop. It then waits one second and
 * yields on the fishing timeline. The idleBreakerRoutine field holds the running loop, so a later
 * ResetState(true) can stop it before starting another.
 */
#region Using Directives

using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Playables;
using _Core._Scripts.Utility;

#endregion

namespace XR
{
    public class XR_FishingEagleCharacterBehaviour : MonoBehaviour
    {
        #region Variables

        [SerializeField] private Animator               treeEagleAnimation;
        
        /// <summary>
        /// Hashed once per instance, so the Animator calls below pass ints and not state or
        /// parameter names.
        /// </summary>
        private int      standToFlyTriggerID      = Animator.StringToHash("StandToFlyHeavy");
        private int      idleAnimationId          = Animator.StringToHash("ANIM_idle");
        private int      idleBreakerAnimationId   = Animator.StringToHash("IdleBreaker");
        
        /// <summary>
        /// Bounds for the uniform local scale. Float Random.Range includes both ends, so a roll of
        /// 50.5 gives a scale of (50.5, 50.5, 50.5).
        /// </summary>
        private float    minScale                 = 45f;
        private float    maxScale                 = 56f;
        
        /// <summary>
        /// Seconds of idle before each idle breaker fires, drawn fresh for every cycle.
        /// </summary>
        private float    minTimeToIdleBreaker     = 3f;
        private float    maxTimeToIdleBreaker     = 8f;
        
        [SerializeField] private PlayableDirector          fishingTimeline;

        private Coroutine idleBreakerRoutine;

        #endregion

        #region HelperFunctions

        public IEnumerator FishingRoutine()
        {
            yield return TriggerAndWaitAnimation(treeEagleAnimation, standToFlyTriggerID);
            // The eagle is hidden only after the take-off has run its full length, so it leaves
            // the tree on screen.
            treeEagleAnimation.gameObject.SetActive(false);
            StopAllCoroutines();
            yield return WaitForSecondsCustom.Get(1f);
            yield return fishingTimeline.PlayDelayed();
        }

        public void ResetState(bool state)
        {
            treeEagleAnimation.gameObject.SetActive(state);
            
            if (state)
            {
                // Jumps layer 0 straight to the idle state with no blend, so a hidden eagle comes
                // back already idling.
                treeEagleAnimation.Play(idleAnimationId,0);
                ResizeEagle();
                // Stops the previous loop first, so two loops never fire the trigger on the same
                // animator.
                if (idleBreakerRoutine != null)
                    StopCoroutine(idleBreakerRoutine);
                idleBreakerRoutine = StartCoroutine(RandomIdleBreaker());
            }
        }

        private void ResizeEagle()
        {
            var scale = Random.Range(minScale, maxScale);
            treeEagleAnimation.transform.localScale = new Vector3(scale, scale, scale);
        }

        private IEnumerator RandomIdleBreaker()
        {
            // One cycle: with a roll of 5 s and a 2 s breaker clip, the next cycle starts about
            // 7.5 s after this one began.
            var randomTime = Random.Range(minTimeToIdleBreaker, maxTimeToIdleBreaker);
            yield return WaitForSecondsCustom.Get(randomTime);
            
            treeEagleAnimation.SetTrigger(idleBreakerAnimationId);
            
            // The half second gives the animator time to move into the breaker state before its
            // clip length is read.
            yield return WaitForSecondsCustom.Get(0.5f);
            
            yield return WaitForSecondsCustom.Get(treeEagleAnimation.GetCurrentAnimatorClipInfo(0)[0].clip.length);
            
            // Reschedules itself, so the loop only ends through StopAllCoroutines, a new
            // ResetState(true) or when the object is disabled.
            idleBreakerRoutine = StartCoroutine(RandomIdleBreaker());
        }
        
        /// <summary>
        /// Waits roughly as long as the triggered animation. The first frame lets the animator
        /// begin the transition, and the duration of that transition is waited as seconds. A second
        /// frame then lets the target state become current before its length is waited. If no
        /// transition is active, the duration read is zero.
        /// </summary>
        private IEnumerator TriggerAndWaitAnimation(Animator animator, int animationTrigger)
        {
            animator.SetTrigger(animationTrigger);

            yield return null;

            var transitionDuration = animator.GetAnimatorTransitionInfo(0).duration;

            yield return WaitForSecondsCustom.Get(transitionDuration);

            yield return null;

            yield return WaitForSecondsCustom.Get(animator.GetCurrentAnimatorStateInfo(0).length);
        }

        #endregion
    }
}
