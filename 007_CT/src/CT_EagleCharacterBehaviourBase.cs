/*
 * Base for a character that reacts to the grid and to player taps. Start subscribes empty virtual
 * handlers to the CT_Grid reveal, expectation and anticipation events so subclasses override only
 * what they need, and connects the optional interaction button to Interact. Interact runs
 * OnInteraction only when the subclass reports an idle state and no cooldown is pending.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using _Core._Scripts.Utility;

namespace CT
{
    public abstract class CT_EagleCharacterBehaviourBase : MonoBehaviour
    {
        [Header("Interaction")]
        [SerializeField] private GenericButton interactionButton;

        /// <summary>
        /// Seconds a tap is ignored after an interaction.
        /// </summary>
        [SerializeField] private float interactionCoolDown = 5;

        protected Coroutine animationCoroutine = null;
        protected CoroutineHandler coroutineHandler;
        protected CTGameController gameController;

        /// <summary>
        /// Both handlers are bound to this MonoBehaviour in Start.
        /// </summary>
        protected CoroutineHandler endExpectationCoroutienHandler;

        private bool isInteracting = false;

        protected virtual void Start()
        {
            endExpectationCoroutienHandler = new CoroutineHandler(this);
            coroutineHandler = new CoroutineHandler(this);
            gameController = Singleton<AbstractGameController>.InstanceAs<CTGameController>();

            // The controller's grid must exist by Start, since the subscriptions are made only
            // here.
            var grid = gameController.GetGrid<CT_Grid>();
            grid.OnRevealFinishedEvent += OnGridRevealFinishedEvent;
            grid.OnExpectationStartEvent += OnExpectationStartEvent;
            grid.OnColumnExpectationEndEvent += OnExpectationColumnEndEvent;
            grid.OnAnticipationStartEvent += OnAnticipationStartEvent;
            grid.OnAnticipationEndEvent += OnAnticipationEndEvent;

            if (interactionButton != null)
            {
                interactionButton.onClick.AddListener(Interact);
            }
        }

        protected abstract bool IsIdleState();

        /// <summary>
        /// Not subscribed by this class.
        /// </summary>
        protected virtual void GameController_OnGoldModeChangeEndEvent(bool goldMode)
        {

        }

        protected virtual void OnAnticipationEndEvent()
        {

        }

        protected virtual void OnAnticipationStartEvent(float duration)
        {

        }

        protected virtual void OnExpectationColumnEndEvent(int columnIndex)
        {

        }

        protected virtual void OnExpectationStartEvent(List<int> columns)
        {

        }

        protected virtual void OnGridRevealFinishedEvent()
        {

        }

        private void Interact()
        {
            // A tap while busy or not idle is dropped, not queued.
            if (IsIdleState() == false || isInteracting) return;
            StartCoroutine(InteractionRoutine());
        }

        private IEnumerator InteractionRoutine()
        {
            // The flag is held for the whole cooldown so repeated taps are ignored.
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
