/*
 * Plays one Spine animation on track 0 together with a sound. The coroutine finishes once that
 * track's entry completes, then invokes the optional callback.
 */
using System;
using System.Collections;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace CT
{
    public class CT_TransitionAnimationController : MonoBehaviour
    {
        [SerializeField] private CustomAudioClip transitionAudioClip;
        [SerializeField] private SkeletonGraphic skeletonAnim;
        [SerializeField, SpineAnimation] private string anim;

        private void Start()
        {
            // Falls back to a SkeletonGraphic on the same object when none is assigned.
            skeletonAnim = skeletonAnim != null ? skeletonAnim : GetComponent<SkeletonGraphic>();
        }

        public IEnumerator PlayAnim(Action onComplete = null)
        {
            // Clearing the tracks first means the new animation starts without any earlier entry
            // still playing.
            skeletonAnim.AnimationState.ClearTracks();
            transitionAudioClip?.Play();

            skeletonAnim.AnimationState.SetAnimation(0, anim, false);
            // The wait is bound to the entry just set on track 0.
            yield return new WaitForSpineAnimationComplete(skeletonAnim.AnimationState.GetCurrent(0));

            onComplete?.Invoke();
        }
    }
}
