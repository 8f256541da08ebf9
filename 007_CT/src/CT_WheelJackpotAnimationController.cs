/*
 * Plays a jackpot celebration on a Spine skeleton, one for each jackpot PrizeKind, over a
 * background sprite. GetAnimName maps Mini, Minor, Major or Grand to an intro, loop and outro
 * name, and the coroutine plays these in order on track 0. The background is shown for the length
 * of the sequence. ClearSpine hides the background and clears the skeleton at any time.
 */
using System.Collections;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace CT {
    public class CT_WheelJackpotAnimationController : MonoBehaviour {

        [SerializeField] private SpriteRenderer bgSprite;
        [SerializeField] private SkeletonAnimation jackpotSpineAnim;
        
        [SpineAnimation]
        [SerializeField] private string grand_Intro;
        
        [SpineAnimation]
        [SerializeField] private string grand_Loop;
        
        [SpineAnimation]
        [SerializeField] private string grand_Outro;
        
        [SpineAnimation]
        [SerializeField] private string major_Intro;
        
        [SpineAnimation]
        [SerializeField] private string major_Loop;
        
        [SpineAnimation]
        [SerializeField] private string major_Outro;
        
        [SpineAnimation]
        [SerializeField] private string minor_Intro;
        
        [SpineAnimation]
        [SerializeField] private string minor_Loop;
        
        [SpineAnimation]
        [SerializeField] private string minor_Outro;
        
        [SpineAnimation]
        [SerializeField] private string mini_Intro;
        
        [SpineAnimation]
        [SerializeField] private string mini_Loop;
        
        [SpineAnimation]
        [SerializeField] private string mini_Outro;

        /// <summary>
        /// Falls back to a SkeletonAnimation on the same GameObject when none is assigned, and
        /// starts with the background hidden.
        /// </summary>
        private void Start() {
            jackpotSpineAnim = (jackpotSpineAnim != null) ? jackpotSpineAnim : GetComponent<SkeletonAnimation>();
            bgSprite.enabled = false;
        }

        /// <summary>
        /// Each stage is set with loop off and waited on through its track entry, so the loop stage
        /// plays one cycle before the outro. A total run takes intro, loop and outro lengths.
        /// </summary>
        public IEnumerator PlayJackpotSpineAnimation(PrizeKind kind) {
            bgSprite.enabled = true;
            jackpotSpineAnim.ClearState();
            
            (string intro, string loop, string outro) = GetAnimName(kind);
            // Kinds other than the four jackpots map to empty names, and the coroutine stops
            // before any animation is set.
            if (intro == string.Empty) {
                yield break;
            }
            
            // play intro anim
            jackpotSpineAnim.state.SetAnimation(0, intro, false);
            yield return new WaitForSpineAnimationComplete(jackpotSpineAnim.state.GetCurrent(0));
            
            // play loop anim
            jackpotSpineAnim.state.SetAnimation(0, loop, false);
            yield return new WaitForSpineAnimationComplete(jackpotSpineAnim.state.GetCurrent(0));
            
            // play outro 
            jackpotSpineAnim.state.SetAnimation(0, outro, false);
            yield return new WaitForSpineAnimationComplete(jackpotSpineAnim.state.GetCurrent(0));
            
            bgSprite.enabled = false;
        }

        public void ClearSpine() {
            bgSprite.enabled = false;
            jackpotSpineAnim?.ClearState();
        }

        /// <summary>
        /// Every name starts as string.Empty, which is what PlayJackpotSpineAnimation checks for an
        /// unmapped kind.
        /// </summary>
        private (string, string, string) GetAnimName(PrizeKind kind) {
            (string intro, string loop, string outro) data = ( string.Empty, string.Empty, string.Empty);
            
            switch (kind) {
                case PrizeKind.Mini: 
                    data = (mini_Intro, mini_Loop, mini_Outro);
                    break;
                case PrizeKind.Minor:
                    data = (minor_Intro, minor_Loop, minor_Outro);
                    break;
                case PrizeKind.Major:
                    data = (major_Intro, major_Loop, major_Outro);
                    break;
                case PrizeKind.Grand:
                    data = (grand_Intro, grand_Loop, grand_Outro);
                    break;
            }

            return data;
        }
    }
}
