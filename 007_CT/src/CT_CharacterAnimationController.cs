/*
 * Drives one character's Spine skeleton. It loops idle from Start and can play a one-shot win,
 * stack-win or bonus animation before returning to the loop. For free spins it tweens the
 * character off to the side and deactivates it, and it later restores the position recorded at
 * Start.
 */
using System.Collections;
using DG.Tweening;
using ScriptsSharedByGames;
using Spine.Unity;
using UnityEngine;

namespace CT
{
    public class CT_CharacterAnimationController : MonoBehaviour
    {
        [Header("Spine Animation")]
        [SerializeField] private SkeletonAnimation characterSpineAnim;
        [SerializeField, SpineAnimation] private string idleAnim;
        [SerializeField, SpineAnimation] private string winAnim;
        [SerializeField, SpineAnimation] private string stackWinAnim;
        [SerializeField, SpineAnimation] private string bonusTrigger;
        
        [Header("Misc")]
        [SerializeField] private CharacterType characterType;
        [SerializeField] private float movedPosX;
        [SerializeField] private float moveDuration;
        
        private CTGameController GameController => Singleton<AbstractGameController>.Instance as CTGameController;
        public CharacterType CharacterType => characterType;
        private GirlAnimationState currentAnimState;
        private Vector3 defaultPos;

        private void Start()
        {
            if (characterSpineAnim == null )
            {
                characterSpineAnim = GetComponent<SkeletonAnimation>();
            }
            // Recorded once here; ResetPosition puts the character back to this position after
            // MoveOutsideForFreeSpin.
            defaultPos = transform.localPosition;
            SetAnimationOnLoop();
        }

        public IEnumerator PlayAnimationThenIdle(GirlAnimationState state)
        {
            // An IDLE request skips the one-shot part and goes straight to the loop.
            if (state != GirlAnimationState.IDLE)
            {
                string anim = GetAnimName( state );
                characterSpineAnim?.AnimationState.SetAnimation( 0, anim, false );
                currentAnimState = state;
                // Waits until the one-shot track entry completes, then falls through to restore
                // the idle loop.
                yield return new WaitForSpineAnimationComplete( characterSpineAnim?.AnimationState.GetCurrent( 0 ) );
            }
            
            SetAnimationOnLoop();
        }
        
        public void SetAnimationOnLoop(GirlAnimationState state = GirlAnimationState.IDLE)
        {
            // Avoids restarting an animation that is already looping. Because
            // PlayAnimationThenIdle records the one-shot state, the later idle call is not
            // skipped.
            if (currentAnimState == state) { return; }
            string anim = GetAnimName( state );
            characterSpineAnim?.AnimationState.SetAnimation( 0, anim, true );
            currentAnimState = state;
        }

        public void MoveOutsideForFreeSpin()
        {
            // Deactivation happens only in the tween's completion callback; ResetPosition
            // reactivates the object.
            transform.DOLocalMoveX(movedPosX, moveDuration)
                .OnComplete(() => gameObject.SetActive(false));
        }

        public void ResetPosition()
        {
            transform.gameObject.SetActive( true );
            transform.localPosition = defaultPos;
        }
        
        private string GetAnimName(GirlAnimationState state)
        {
            // Any state without its own case falls back to the idle animation name.
            return state switch
            {
                GirlAnimationState.IDLE => idleAnim,
                GirlAnimationState.WIN => winAnim,
                GirlAnimationState.STACK_WIN => stackWinAnim,
                GirlAnimationState.BONUS => bonusTrigger,
                _ => idleAnim,
            };
        }
    }
    
    
}
