/*
 * Drives the Spine popup that shows which wheel is in play, switching between the big, mega and
 * super animation sets for cash, multiplier and jackpot wheels. preWheelType remembers which set
 * is on screen, so a switch can play that set's outro before the new intro. The expected order is
 * PlaySpineAnimOnFeatureStart, then any number of PlaySpineAnimation calls, then
 * PlaySpineAnimOnFeatureEnd, which resets preWheelType to CASH_VALUES for the next feature.
 */
using System.Collections;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace CT {
    public class CT_WheelPopupAnimationController : MonoBehaviour {
        [SerializeField]
        private SkeletonAnimation wheelPopupSpineAnim;
        
        [SpineAnimation]
        [SerializeField] private string bigWheel_INTRO;
        
        [SpineAnimation]
        [SerializeField] private string bigWheel_LOOP;
        
        [SpineAnimation]
        [SerializeField] private string bigWheel_OUTRO;
        
        [SpineAnimation]
        [SerializeField] private string megaWheel_INTRO;
        
        [SpineAnimation]
        [SerializeField] private string megaWheel_LOOP;
        
        [SpineAnimation]
        [SerializeField] private string megaWheel_OUTRO;
        
        [SpineAnimation]
        [SerializeField] private string superWheel_INTRO;
        
        [SpineAnimation]
        [SerializeField] private string superWheel_LOOP;
        
        [SpineAnimation]
        [SerializeField] private string superWheel_OUTRO;
        
        /// <summary>
        /// Wheel type whose loop is currently showing. It starts as CASH_VALUES to match the set
        /// PlaySpineAnimOnFeatureStart plays.
        /// </summary>
        private WheelType preWheelType = WheelType.CASH_VALUES;
        
        /// <summary>
        /// Falls back to a SkeletonAnimation on the same GameObject when none is assigned.
        /// </summary>
        private void Start() {
            wheelPopupSpineAnim = (wheelPopupSpineAnim != null) ? wheelPopupSpineAnim : GetComponent<SkeletonAnimation>();
        }
        
        /// <summary>
        /// Always opens with the cash wheel set and leaves preWheelType untouched, relying on it
        /// still being CASH_VALUES. The coroutine ends as soon as the looping animation is set.
        /// </summary>
        public IEnumerator PlaySpineAnimOnFeatureStart() {
            
            wheelPopupSpineAnim.ClearState();
            
            var animData = AnimToPlay(WheelType.CASH_VALUES);
            
            var currentIntro = animData.intro;
            var currentLoop = animData.loop;

            // play current intro
            wheelPopupSpineAnim.state.SetAnimation(0, currentIntro, false);
            yield return new WaitForSpineAnimationComplete(wheelPopupSpineAnim.state.GetCurrent(0));
            
            // play current loop
            wheelPopupSpineAnim.state.SetAnimation(0, currentLoop, true);
        }
        
        /// <summary>
        /// Example: going from MULTIPLIERS to JACKPOTS plays the mega outro, then the super intro,
        /// then the super loop. preWheelType is updated only after the loop starts.
        /// </summary>
        public IEnumerator PlaySpineAnimation(WheelType wheelType) { 
           
            // get the anim to be played
            var animData = AnimToPlay(wheelType);
            
            var currentIntro = animData.intro;
            var currentLoop = animData.loop;
            
            // Looked up from the stored type, not the argument, so the outro matches what is
            // really on screen.
            var preOutro = AnimToPlay(preWheelType).outro;

            // play previous outro 
            wheelPopupSpineAnim.state.SetAnimation(0, preOutro, false);
            yield return new WaitForSpineAnimationComplete(wheelPopupSpineAnim.state.GetCurrent(0));
            
            // play current intro
            wheelPopupSpineAnim.state.SetAnimation(0, currentIntro, false);
            yield return new WaitForSpineAnimationComplete(wheelPopupSpineAnim.state.GetCurrent(0));
            
            // play current loop
            wheelPopupSpineAnim.state.SetAnimation(0, currentLoop, true);

            preWheelType = wheelType;
        }

        /// <summary>
        /// Plays the outro of the given wheel type rather than of preWheelType, so the caller must
        /// pass the wheel that is showing.
        /// </summary>
        public IEnumerator PlaySpineAnimOnFeatureEnd(WheelType wheelType) {
            // get the anim to be played
            var anim = AnimToPlay(wheelType);
            var outro = anim.outro;

            wheelPopupSpineAnim.state.SetAnimation(0, outro, false);
            yield return new WaitForSpineAnimationComplete(wheelPopupSpineAnim.state.GetCurrent(0));
            
            // Reset so the next feature's first PlaySpineAnimation plays the cash wheel outro that
            // PlaySpineAnimOnFeatureStart leaves showing.
            preWheelType = WheelType.CASH_VALUES;
        }
        
        /// <summary>
        /// Any WheelType value outside the three cases keeps the big wheel set.
        /// </summary>
        private (string intro, string loop, string outro) AnimToPlay(WheelType wheelType) { 
            var anim = (bigWheel_INTRO, bigWheel_LOOP, bigWheel_OUTRO);
            
            switch (wheelType) {
                case WheelType.CASH_VALUES:
                    anim = (bigWheel_INTRO, bigWheel_LOOP, bigWheel_OUTRO);
                    break;
                
                case WheelType.MULTIPLIERS:
                    anim = (megaWheel_INTRO, megaWheel_LOOP, megaWheel_OUTRO);
                    break;
                
                case WheelType.JACKPOTS:
                    anim = (superWheel_INTRO, superWheel_LOOP, superWheel_OUTRO);
                    break;
            }

            return anim;
        }
    }
}
