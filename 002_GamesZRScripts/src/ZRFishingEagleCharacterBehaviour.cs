/*
 * Controls the eagle perched in the tree, which idles at a random scale with idle-breaker
 * animations at random intervals until FishingRoutine makes it take off. ResetState shows the
 * perched eagle and (re)starts the idle-breaker loop. FishingRoutine waits for the take-off
 * animation, hides the perched eagle, and stops this behaviour's coroutines, which ends that loop.
 * After a one-second pause it yields to the fishing timeline.
 */
using _Core._Scripts.Utility;
using System.Collections;
using UnityEngine;
using UnityEngine.Playables;

namespace Games.ZR._Scripts
{
    public class ZRFishingEagleCharacterBehaviour : MonoBehaviour
    {
        [SerializeField] private Animator treeEagleAnimation;

        [SerializeField] private PlayableDirector fishingTimeline;

        private Coroutine idleBreakerRoutine;

        public IEnumerator FishingRoutine()
        {
            yield return TriggerAndWaitAnimation(treeEagleAnimation, standToFlyTriggerID);
            treeEagleAnimation.gameObject.SetActive(false);
            // Ends every coroutine on this behaviour, including the idle-breaker loop, so no
            // breaker trigger reaches the hidden eagle.
            StopAllCoroutines();

            yield return WaitForSecondsCustom.Get(1f);

            yield return fishingTimeline.PlayDelayed(0,0);
        }

        private readonly int standToFlyTriggerID = Animator.StringToHash("StandToFlyHeavy");

        private readonly int idleAnimationId = Animator.StringToHash("ANIM_idle");
        private readonly int idleBreakerAnimationId = Animator.StringToHash("IdleBreaker");

        private readonly float minScale = 45f;
        private readonly float maxScale = 56f;

        private readonly float minTimeToIdleBreaker = 3f;
        private readonly float maxTimeToIdleBreaker = 8f;

        public void ResetState(bool state)
        {
            treeEagleAnimation.gameObject.SetActive(state);

            if (state)
            {
                treeEagleAnimation.Play(idleAnimationId);
                ResizeEagle();

                // Stops any loop already running before a new one starts, so repeated resets never
                // run two loops.
                if (idleBreakerRoutine != null)
                    StopCoroutine(idleBreakerRoutine);
                idleBreakerRoutine = StartCoroutine(RandomIdleBreaker());
            }
        }

        private void ResizeEagle()
        {
            // Uniform scale picked between 45 and 56 on every reset.
            float randomSize = Random.Range(minScale, maxScale);
            treeEagleAnimation.transform.localScale =new Vector3(randomSize, randomSize, randomSize);
        }

        /// <summary>
        /// Waits a random 3 to 8 seconds, fires the breaker, waits for it to play, then starts
        /// itself again. For example, a 5-second timer and a 2-second clip give about 7.5 seconds
        /// until the next cycle begins.
        /// </summary>
        private IEnumerator RandomIdleBreaker()
        {
            float timer = Random.Range(minTimeToIdleBreaker, maxTimeToIdleBreaker);
            yield return WaitForSecondsCustom.Get(timer);

            treeEagleAnimation.SetTrigger(idleBreakerAnimationId);

            // The half-second lets the animator move into the breaker clip before its length is
            // read.
            yield return WaitForSecondsCustom.Get(0.5f);

            float length = treeEagleAnimation.GetCurrentAnimatorClipInfo(0)[0].clip.length;
            yield return WaitForSecondsCustom.Get(length);

            idleBreakerRoutine = StartCoroutine(RandomIdleBreaker());
        }

        private IEnumerator TriggerAndWaitAnimation(Animator animator, int animationTrigger)
        {
            animator.SetTrigger(animationTrigger);
            // The trigger is taken on the animator's next update, so transition info is read a
            // frame later.
            yield return null;

            float waitingTime = animator.GetAnimatorTransitionInfo(0).duration;
            yield return WaitForSecondsCustom.Get(waitingTime);
            // One more frame so the target state is current before its length is read.
            yield return null;
            yield return WaitForSecondsCustom.Get(animator.GetCurrentAnimatorStateInfo(0).length);
        }
    }
}
