/*
 * Base for a character that reacts to grid play and to taps. Start resolves the game controller
 * and subscribes the reveal-finished, expectation and anticipation grid events to virtual
 * handlers, which do nothing at this level. It also hooks the optional interaction button to
 * Interact. Interact runs OnInteraction only when the subclass reports an idle state and no
 * earlier interaction is still in its cool-down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using _Core._Scripts.Utility;
using JazzDev.Pool;
using Spine;

namespace XR
{
    public abstract class XR_EagleCharacterBehaviourBase : MonoBehaviour
    {
        #region Inspector Fields
        [SerializeField, Header("Interaction")]
        private GenericButton interactionButton;
        #endregion

        #region Protected Variables
        protected Coroutine animationCoroutine;
        protected CoroutineHandler coroutineHandler;
        protected XRGameController gameController;
        protected CoroutineHandler endExpectationCoroutienHandler;
        #endregion

        #region Unity Functions
        protected virtual void Start()
        {
            // Two coroutine handlers bound to this component, left for subclasses to drive.
            endExpectationCoroutienHandler = new CoroutineHandler(this);

            coroutineHandler = new CoroutineHandler(this);


            gameController = Singleton<AbstractGameController>.InstanceAs<XRGameController>();

            gameController.GetGrid<XR_Grid>().OnRevealFinishedEvent += OnGridRevealFinishedEvent;
            gameController.GetGrid<XR_Grid>().OnExpectationStartEvent += OnExpectationStartEvent;
            gameController.GetGrid<XR_Grid>().OnColumnExpectationEndEvent += OnExpectationColumnEndEvent;
            gameController.GetGrid<XR_Grid>().OnAnticipationStartEvent += OnAnticipationStartEvent;
            gameController.GetGrid<XR_Grid>().OnAnticipationEndEvent += OnAnticipationEndEvent;

            if(interactionButton != null)
                interactionButton.onClick.AddListener(Interact);
        }
        #endregion

        #region Protected Functions
        protected virtual void GameController_OnGoldModeChangeEndEvent(bool goldMode)
        {}

        protected virtual void OnAnticipationEndEvent()
        {}

        protected virtual void OnAnticipationStartEvent(float duration)
        {}

        protected virtual void OnExpectationColumnEndEvent(int columnIndex)
        {}

        protected virtual void OnExpectationStartEvent(List<int> columns)
        {}

        protected virtual void OnGridRevealFinishedEvent()
        {}
        #endregion

        #region Private Fields
        [SerializeField]
        private float interactionCoolDown = 5;
        private bool isInteracting;
        #endregion

        #region Private Functions
        private void Interact()
        {
            // Example: with the default of 5, a tap 2 seconds after the last accepted one is
            // dropped because isInteracting is still true.
            if (!IsIdleState() || isInteracting)
                return;

            StartCoroutine(InteractRoutine());
        }
        #endregion

        #region Coroutines
        IEnumerator InteractRoutine()
        {
            // isInteracting stays true for the whole cool-down and is cleared only when the wait
            // completes. If this coroutine were stopped early, the flag would stay set.
            isInteracting = true;
            OnInteraction();

            yield return WaitForSecondsCustom.Get(interactionCoolDown);
            isInteracting = false;
        }
        #endregion
        protected virtual void OnInteraction() { }
        protected abstract bool IsIdleState();
    }
}
