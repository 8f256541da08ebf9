/*
 * Drives the main-game eagle character from game events. Anticipation, expectation, gold-mode
 * change and interaction each set an Animator trigger, while the idle clip is played directly at
 * start. When the grid reveal finishes on a non-bonus result with a prize, the character object is
 * swapped for one of two win objects chosen by commemoration level, and ExitAnimation swaps them
 * back. IsIdleState lets the base class ask whether the animator's first layer is idle.
 */
using UnityEngine;

namespace Games.ZR._Scripts
{
    public class ZRMainGameEagleCharacterBehaviour : ZREagleCharacterBehaviourBase
    {
        [SerializeField] private Animator eagleAnimator;

        [Header("Anticipation")] 
        [SerializeField] private float anticipationOutDelay = 2f;
        
        /// <summary>
        /// Hashes are computed once per instance, so each Play or SetTrigger call skips string
        /// hashing.
        /// </summary>
        private readonly int idleHash = Animator.StringToHash("Idle");
        private readonly int interactionHash = Animator.StringToHash("Interaction");
        private readonly int anticipationHash = Animator.StringToHash("Anticipation");
        private readonly int expectationHash = Animator.StringToHash("Expectation");
        private readonly int entryHash = Animator.StringToHash("Entry");

        /// <summary>
        /// Matched by name in IsIdleState, where both the plain idle state and the breaker state
        /// count as idle.
        /// </summary>
        private const string idleName = "Idle";
        private const string idleBreakerName = "idleBreaker";
        
        public GameObject _BaldEagleWin01;
        public GameObject _BaldEagleWin02;
        public GameObject _BaldEagleTransition;
        public GameObject _BaldEagleCharacter;

        protected override void Start()
        {
            base.Start();
            PlayAnimation(idleHash);
        }

        protected override void GameController_OnGoldModeChangeEndEvent(bool goldMode)
        {
           // The entry trigger fires whatever the goldMode value is.
           TriggerAnimation(entryHash);
        }

        protected virtual void PlayAnimation(int animHash) => eagleAnimator.Play(animHash);
        protected virtual void TriggerAnimation(int triggerHash) => eagleAnimator.SetTrigger(triggerHash);

        #region Event Handlers

        protected override void OnAnticipationStartEvent(float duration)
        {
            TriggerAnimation(anticipationHash);
        }

        protected override void OnAnticipationEndEvent()
        {
                TriggerAnimation(idleHash);
        }

        protected override void OnExpectationStartEvent(System.Collections.Generic.List<int> obj)
        {
            TriggerAnimation(expectationHash);
        }

        protected override void OnExpectationColumnEndEvent(int columnIndex)
        {
            // Only the end of the column with index 4 clears the pending end-of-expectation
            // coroutines and returns to idle; ends of other columns leave the expectation
            // animation running.
            if (columnIndex == 4)
            {
                endExpectationCoroutienHandler.StopAndClearAllCoroutines();
                TriggerAnimation(idleHash);
            }
        }

        protected override void OnGridRevealFinishedEvent()
        {
            endExpectationCoroutienHandler.StopAndClearAllCoroutines();
            var currentData = gameController.currentData;
            
            // Example: a non-bonus result with totalPrize 500 at commemoration level 0 shows
            // Win01, and any other level shows Win02. Bonus results and zero prizes leave the
            // character as it is.
            if (!currentData.IsBonus && currentData.totalPrize > 0){
                int prize = this.gameController.currentData.totalPrize;
                if (gameController.GetCommemorationLevel(prize)==0){
                    _BaldEagleWin01.SetActive(true);
                    _BaldEagleCharacter.SetActive(false);
                }else{
                    _BaldEagleWin02.SetActive(true);
                    _BaldEagleCharacter.SetActive(false);
                }
            }
        }

        #endregion

        protected override bool IsIdleState()
        {
            // Only animator layer 0 is checked.
            var currentStateInfo = eagleAnimator.GetCurrentAnimatorStateInfo(0);
            return currentStateInfo.IsName(idleName) || currentStateInfo.IsName(idleBreakerName);
        }
        protected override void OnInteraction()
        {
            TriggerAnimation(interactionHash);
        }

        /// <summary>
        /// Undoes the swap made in OnGridRevealFinishedEvent by showing the character again and
        /// hiding both win objects.
        /// </summary>
        public void ExitAnimation()
        {
            _BaldEagleCharacter.SetActive(true);
            _BaldEagleWin01.SetActive(false);
            _BaldEagleWin02.SetActive(false);
        }
    }
}
