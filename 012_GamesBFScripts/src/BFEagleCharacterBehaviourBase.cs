/*
 * Base for an eagle character that reacts to grid events. Start finds the game controller,
 * subscribes virtual no-op handlers to the BFGrid reveal-finished, expectation and anticipation
 * events, and hooks the optional interaction button. Subclasses override those handlers and
 * OnInteraction. A click starts an interaction only when the subclass reports an idle state and no
 * earlier interaction is still cooling down.
 */
using JazzDev.Core;
using _Core._Scripts.Utility;
using System.Collections;
using System.Collections.Generic;
using System.Runtime;
using UnityEngine;

namespace Games.BF._Scripts
{
    public abstract class BFEagleCharacterBehaviourBase : MonoBehaviour
    {
        [Header("Interaction")]
        [SerializeField] private GenericButton interactionButton;
        /// <summary>
        /// Seconds after an interaction during which further clicks are ignored.
        /// </summary>
        [SerializeField] private float interactionCoolDown = 5f;

        protected Coroutine animationCoroutine;
        /// <summary>
        /// Both handlers are created in Start, so a subclass that overrides Start must call
        /// base.Start or these stay null.
        /// </summary>
        protected CoroutineHandler coroutineHandler;
        protected BFGameController gameController;
        protected CoroutineHandler endExpectationCoroutienHandler;

        private bool isInteracting;

        protected virtual void Start()
        {
            endExpectationCoroutienHandler = new CoroutineHandler(this);
            coroutineHandler = new CoroutineHandler(this);
            gameController = Singleton<AbstractGameController>.InstanceAs<BFGameController>();

            var grid = gameController.GetGrid<BFGrid>();
            grid.OnRevealFinishedEvent += OnGridRevealFinishedEvent;

            grid.OnExpectationStartEvent += OnExpectationStartEvent;
            grid.OnColumnExpectationEndEvent += OnExpectationColumnEndEvent;

            grid.OnAnticipationStartEvent += OnAnticipationStartEvent;
            grid.OnAnticipationEndEvent += OnAnticipationEndEvent;

            if (interactionButton != null)
                interactionButton.onClick.AddListener(Interact);
        }

        /// <summary>
        /// Not subscribed in Start; a subclass has to wire it itself.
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

        protected abstract bool IsIdleState();

        /// <summary>
        /// Example: with the default 5 s cooldown, a click at 0 s runs OnInteraction, and clicks
        /// before 5 s are ignored because isInteracting is still true.
        /// </summary>
        private void Interact()
        {
            if (!IsIdleState() || isInteracting) return;

            StartCoroutine(InteractionRoutine());
        }

        private IEnumerator InteractionRoutine()
        {
            isInteracting = true;
            OnInteraction();
            yield return WaitForSecondsCustom.Get(interactionCoolDown, true);
            isInteracting = false;
        }

        protected virtual void OnInteraction()
        {
        }
    }
}
