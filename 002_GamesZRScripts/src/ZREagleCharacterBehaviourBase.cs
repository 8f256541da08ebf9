/*
 * Base for the eagle character. Start resolves the game controller and subscribes the ZRGrid
 * reveal, expectation and anticipation events to virtual hooks that do nothing here, leaving the
 * reactions to subclasses. An optional button triggers OnInteraction, gated by the subclass's
 * IsIdleState and a cooldown.
 */
using System.Collections;
using System.Collections.Generic;
using _Core._Scripts.Utility;
using UnityEngine;

namespace Games.ZR._Scripts
{
    public abstract class ZREagleCharacterBehaviourBase : MonoBehaviour
    {
        [Header("Interaction")] 
        [SerializeField] private float interactionCoolDown = 5f;
        [SerializeField] private GenericButton interactionButton;
        
        protected Coroutine animationCoroutine;
        protected CoroutineHandler coroutineHandler;
        protected ZRGameController gameController;
        protected CoroutineHandler endExpectationCoroutienHandler;
        
        private bool isInteracting = false;

        protected abstract bool IsIdleState();

        #region Events

        protected virtual void Start()
        {
            endExpectationCoroutienHandler = new CoroutineHandler(this);
            
            coroutineHandler = new CoroutineHandler(this);
            gameController = Singleton<AbstractGameController>.InstanceAs<ZRGameController>();
            
            // The controller singleton and its ZRGrid must exist when Start runs, or the
            // subscriptions below throw.
            var zrGrid = gameController.GetGrid<ZRGrid>();
            
            zrGrid.OnRevealFinishedEvent            += OnGridRevealFinishedEvent;
            
            zrGrid.OnExpectationStartEvent          += OnExpectationStartEvent;
            zrGrid.OnColumnExpectationEndEvent      += OnExpectationColumnEndEvent;
            
            zrGrid.OnAnticipationStartEvent         += OnAnticipationStartEvent;
            zrGrid.OnAnticipationEndEvent           += OnAnticipationEndEvent;
            
            if (interactionButton != null)
            {
                interactionButton.onClick.AddListener(Interact);
            }
        }

        /// <summary>
        /// Called by game flow when Gold Mode End.
        /// </summary>
        protected virtual void GameController_OnGoldModeChangeEndEvent(bool goldMode)
        {
            
        }
        
        #region Anticipation
        protected virtual void OnAnticipationEndEvent()
        {
            
        }

        protected virtual void OnAnticipationStartEvent(float duration)
        {

        }
        #endregion
        
        #region Expectation
        protected virtual void OnExpectationColumnEndEvent(int columnIndex)
        {

        }

        protected virtual void OnExpectationStartEvent(List<int> columns)
        {

        }
        #endregion
        
        protected virtual void OnGridRevealFinishedEvent()
        {

        }

        #endregion

        private void Interact()
        {
            // Presses are dropped unless the subclass reports idle and no interaction cooldown is
            // running.
            if(!IsIdleState() || isInteracting) return;

            StartCoroutine(InteractRoutine());
        }

        IEnumerator InteractRoutine()
        {
            // The flag is set before OnInteraction and held for interactionCoolDown seconds, so
            // with the default of 5 a second press within five seconds does nothing.
            isInteracting = true;
            OnInteraction();
            
            yield return WaitForSecondsCustom.Get(interactionCoolDown);
            
            isInteracting = false;
        }

        protected virtual void OnInteraction()
        {
            
        }
    }
}
