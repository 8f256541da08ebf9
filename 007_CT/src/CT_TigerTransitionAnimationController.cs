/*
 * Plays the tiger walk animation once with its sound; the coroutine ends only when the walk
 * completes, so callers can yield on it to sequence the transition.
 */
using Spine.Unity;
using System.Collections;
using UnityEngine;


namespace CT
{
    public class CT_TigerTransitionAnimationController : MonoBehaviour
    {
        [SerializeField] private CustomAudioClip audioClip;
        [SerializeField] private SkeletonAnimation tigerSpineAnim;
        [SpineAnimation][SerializeField] private string walk;

        public IEnumerator PlayTigerTransition()
        {
            audioClip?.Play();
            tigerSpineAnim.state.SetAnimation(0, walk, false);
            yield return new WaitForSpineAnimationComplete(tigerSpineAnim.state.GetCurrent(0));
            
        }
    }
}
