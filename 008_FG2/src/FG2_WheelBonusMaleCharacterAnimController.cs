/*
 * Drives a Spine character on track 0, running one coroutine at a time. Each play call stops the
 * running coroutine and sets a new animation. It then waits for the track entry to complete before
 * calling a follow-up, which is usually a fresh random idle. Outro has no follow-up, so the
 * character stays on its last pose. Reset stops the coroutine and clears the track.
 */
using System;
using System.Collections;
using Spine.Unity;
using UnityEngine;

namespace FG2
{
    public class FG2_WheelBonusMaleCharacterAnimController : MonoBehaviour
    {
        /// <summary>
        /// Compared with a roll from 1 to 99, so it sets how often the second idle is picked.
        /// </summary>
        [SerializeField] private int randomThreshold = 50;

        [SerializeField] private SkeletonAnimation skeletonAnimation;

        [SerializeField] private AnimationReferenceAsset idle1;
        [SerializeField] private AnimationReferenceAsset idle2;
        [SerializeField] private AnimationReferenceAsset intro2;
        [SerializeField] private AnimationReferenceAsset outro;
        [SerializeField] private AnimationReferenceAsset spell;
        [SerializeField] private AnimationReferenceAsset win;

        private Spine.TrackEntry currentTrackEntry;
        private Spine.AnimationState.TrackEntryDelegate currentCompleteDelegate;

        private Coroutine currentAnimationCoroutine;

        private void Start()
        {
            PlayIdle();
        }

        private void PlayRandomIdle()
        {
            // Random.Range with ints excludes its upper bound, so the roll is 1 to 99; with
            // threshold 50, the rolls 1 to 49 (49 of 99) pick idle2.
            var animationReference = UnityEngine.Random.Range(1, 100) < randomThreshold ? idle2 : idle1;
            // Spine reports a looping entry as complete after its first loop, so the idle is
            // re-rolled after each cycle.
            StartSpineAnimation(animationReference, true, PlayRandomIdle);
        }

        public void PlayIdle()
        {
            PlayRandomIdle();
        }

        public void PlayIntroAnim()
        {
            StartSpineAnimation(intro2, false, PlayRandomIdle);
        }

        public void PlaySpellAnim()
        {
            StartSpineAnimation(spell, false, PlayRandomIdle);
        }

        public void PlayWinAnim()
        {
            StartSpineAnimation(win, false, PlayRandomIdle);
        }

        public void PlayOutroAnim()
        {
            StartSpineAnimation(outro, false, null);
        }

        public void Reset()
        {
            if (currentAnimationCoroutine != null)
            {
                StopCoroutine(currentAnimationCoroutine);
                currentAnimationCoroutine = null;
            }

            if (currentTrackEntry != null && currentCompleteDelegate != null)
            {
                currentTrackEntry.Complete -= currentCompleteDelegate;
                currentCompleteDelegate = null;
            }

            currentTrackEntry = null;

            if (skeletonAnimation != null)
            {
                // Clears only track 0, which is the single track this class uses.
                skeletonAnimation.AnimationState.ClearTrack(0);
            }
        }

        private void StartSpineAnimation(AnimationReferenceAsset animRef, bool loop, Action onComplete)
        {
            // Stopping the earlier coroutine keeps its follow-up from firing after a newer
            // animation has started.
            if (currentAnimationCoroutine != null)
            {
                StopCoroutine(currentAnimationCoroutine);
                currentAnimationCoroutine = null;
            }

            currentAnimationCoroutine = StartCoroutine(SetSpineAnimation(animRef, loop, onComplete));
        }

        private IEnumerator SetSpineAnimation(AnimationReferenceAsset animRef, bool loop, Action onComplete)
        {
            // A missing skeleton or animation ends the coroutine without changing the current
            // animation.
            if (skeletonAnimation == null || animRef == null) yield break;

            if (currentTrackEntry != null && currentCompleteDelegate != null)
            {
                currentTrackEntry.Complete -= currentCompleteDelegate;
                currentCompleteDelegate = null;
            }

            currentTrackEntry = skeletonAnimation.AnimationState.SetAnimation(0, animRef, loop);
            if (currentTrackEntry == null) yield break;

            if (onComplete != null)
            {
                // Polls once per frame until the entry completes; if a newer animation replaces
                // this one, StartSpineAnimation has already stopped the coroutine.
                while (!currentTrackEntry.IsComplete)
                {
                    yield return null;
                }
                onComplete?.Invoke();
            }
        }
    }
}
