/*
 * Runs a short bonus round. Setup shows the info panel with zeroed totals, and the transition-in
 * waits one frame and then starts the main routine. After a quarter second the main routine shows
 * the prize and starts the end sequence, and Skip jumps straight to that sequence. The end
 * sequence raises the bonus-ended and transition-out events, hides the panel, restores the base
 * game and deactivates the bonus scene.
 */
using System.Collections;
using System.Collections.Generic;
using JazzDev.Easing;
using UnityEngine;

namespace XR
{
    public class XR_HnRBonus : XR_BonusBase
    {
        [SerializeField] List<XR_GridSlot> allHnRSlots;
        [SerializeField] XR_InfoPanel infoPanel;

        protected override void Awake()
        {
            base.Awake();
            // Subscribed in Awake so the handlers are attached before any transition can raise
            // these events.
            OnBonusTransitionInPointReachEvent += OnBonusTransitionInPointReach;
            OnBonusTransitionOutPointReachEvent += OnBonusTransitionOutPointReach;
        }

        protected override void Start()
        {
            base.Start();
        }

        public override void Setup()
        {
            base.Setup();
            
            infoPanel.gameObject.SetActive(true);
            infoPanel.SetTotalWin(0);
            infoPanel.SetCash(0);
        }

        protected override IEnumerator TransitionInRoutineInternal()
        {
            yield return new WaitForEndOfFrame();
            StartMainRoutine();
        }

        protected override IEnumerator TransitionOutRoutineInternal()
        {
            infoPanel.gameObject.SetActive(false);
            yield return new WaitForEndOfFrame();
        }

        protected override IEnumerator MainRoutine()
        {
            yield return new WaitForSeconds(0.25f);
            
            UpdateWinFieldText();
            StartCoroutine(EndRoutine());
            // Cleared after EndRoutine has been started, which marks the main coroutine as
            // finished.
            bonusMainCoroutine = null;
        }

        IEnumerator EmptyAreaAboveGrid(bool empty)
        {
            yield return null;
        }

        protected override void Skip()
        {
            // Bypasses MainRoutine's wait and prize display, so on this path the prize is never
            // written to the panel.
            StartCoroutine(EndRoutine());
        }

        protected override IEnumerator EndRoutine()
        {
            InvokeOnBonusEndedEvent(true);
            logger.PLAYER_DEBUG(GameLogCategory.COINS, "Start OUT Transition");
            
            InvokeOnTransitionOutStartEvent();
            infoPanel.gameObject.SetActive(false);
            
            yield return TransitionOutRoutineInternal();
            // The base game is reactivated before the transition-out end event, so handlers of
            // that event run with it active.
            SetBaseGameActiveState(true);
            
            InvokeOnTransitionOutEndEvent();
            
            // Calls the base Skip rather than this override, so the end sequence is not started a
            // second time.
            base.Skip();
            isPlaying = false;
            bonusParentScene.gameObject.SetActive(false);
            yield return null;
        }

        private enum TransitionStates
        {
            LVL_0_UNLOCKED,
            LVL_1_UNLOCKED,
            LVL_2_UNLOCKED
        }

        void UpdateWinFieldText()
        {
            infoPanel.SetTotalWin(prize);
        }
    }
}
