/*
 * Base for a character that reacts to grid reveal, expectation and anticipation events, and to
 * taps on an optional button. Start subscribes the grid events to virtual hooks that do nothing
 * here, so subclasses override the ones they need. A tap starts an interaction only when the
 * subclass reports an idle state and no interaction is already running. The interaction then
 * blocks further taps for the cooldown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using _Core._Scripts.Utility;
using UnityEngine;
using Object = UnityEngine.Object;

namespace FG2 {
    public abstract class FG2_EagleCharacterBehaviourBase : MonoBehaviour {
        #region Serialized Fields

        [Header("Interaction")]
        [SerializeField]
        private GenericButton interactionButton;

        /// <summary>
        /// Seconds after OnInteraction during which further taps are ignored.
        /// </summary>
        [SerializeField]
        private float interactionCoolDown = 5f;

        #endregion

        #region Properties & Fields

        protected Coroutine animationCoroutine;
        protected CoroutineHandler coroutineHandler;
        protected FG2GameController gameController;
        protected CoroutineHandler endExpectationCoroutienHandler;
        
        private bool isInteracting;

        #endregion

        #region MonoBehaviour Methods

        protected virtual void Start() {
            endExpectationCoroutienHandler = new CoroutineHandler(this);
            coroutineHandler = new CoroutineHandler(this);
            // Needs the FG2GameController singleton and its FG2_Grid to exist when Start runs.
            gameController = Singleton<AbstractGameController>.InstanceAs<FG2GameController>();
            var grid = gameController.GetGrid<FG2_Grid>();

            grid.OnRevealFinishedEvent += OnGridRevealFinishedEvent;
            grid.OnExpectationStartEvent += OnExpectationStartEvent;
            grid.OnColumnExpectationEndEvent += OnExpectationColumnEndEvent;
            grid.OnAnticipationStartEvent += OnAnticipationStartEvent;
            grid.OnAnticipationEndEvent += OnAnticipationEndEvent;

            if (interactionButton != null) {
                interactionButton.onClick.AddListener(Interact);
            }
        }

        #endregion

        #region Private Methods

        protected virtual void GameController_OnGoldModeChangeEndEvent(bool goldMode) {

        }

        protected virtual void OnAnticipationEndEvent() {

        }

        protected virtual void OnAnticipationStartEvent(float duration) {

        }

        protected virtual void OnExpectationColumnEndEvent(int columnIndex) {

        }

        protected virtual void OnExpectationStartEvent(List<int> columns) {

        }

        protected virtual void OnGridRevealFinishedEvent() {
        }

        #endregion

        #region Protected Methods

        protected abstract bool IsIdleState();

        private void Interact() {
            // Taps outside the idle state, or during a running interaction and its cooldown, are
            // dropped.
            if (!IsIdleState() || isInteracting) {
                return;
            }

            StartCoroutine(InteractRoutine());
        }

        protected virtual void OnInteraction() {
        }

        #endregion

        #region Internal IEnumerators

        private IEnumerator InteractRoutine() {
            // The flag is set before OnInteraction and cleared only after the cooldown, which is 5
            // seconds by default.
            isInteracting = true;
            OnInteraction();

            yield return WaitForSecondsCustom.Get(interactionCoolDown, true);
            isInteracting = false;
        }

        #endregion
    }
}
