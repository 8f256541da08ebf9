/*
 * Plays tiger Spine animations on track 0, starting in idle and looping whichever state is
 * requested; ROAR and HIT also play a shared sound.
 */
using UnityEngine;
using Spine.Unity;
namespace CT
{
    public class CT_TigerAnimationController : MonoBehaviour
    {

        [Header("Spine Animations")]
        [SerializeField] private SkeletonAnimation tigerSpineAnim;
        [SpineAnimation][SerializeField] private string roar;
        [SpineAnimation][SerializeField] private string hit;
        [SpineAnimation][SerializeField] private string idleAnim;

        [Header("Audio Clips")]
        [SerializeField] private CustomAudioClip roarAndHitAudioClip;

        private void Start()
        {
            if (tigerSpineAnim == null)
            {
                // Falls back to a SkeletonAnimation on this same object.
                tigerSpineAnim = GetComponent<SkeletonAnimation>();
            }
            SetAnimationOnLoop(TigerAnimationState.IDLE);
        }
        
        public void SetAnimationOnLoop(TigerAnimationState state)
        {
            string clip = GetAnimName(state);

            // The sound plays once per call, even though the animation loops.
            if (state == TigerAnimationState.ROAR || state == TigerAnimationState.HIT)
            {
                roarAndHitAudioClip?.Play();
            }
            
            tigerSpineAnim.state.SetAnimation(0, clip, true);
        }

        private string GetAnimName(TigerAnimationState state)
        {
            string animClip;

            switch (state)
            {
                case TigerAnimationState.IDLE:
                    animClip = idleAnim;
                    break;
                case TigerAnimationState.ROAR:
                    animClip = roar;
                    break;
                case TigerAnimationState.HIT:
                    animClip = hit;
                    break;
                // Any other state falls back to the idle animation.
                default:
                    animClip = idleAnim;
                    break;
            }
            return animClip;
        }
    }
}
