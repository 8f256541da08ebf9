/*
 * Runs the shared lifecycle of a bonus round on top of BonusBase. Setup shows the bonus scene and
 * starts MainRoutineInternal. That routine plays the intro popup, runs the subclass transition-in,
 * enters the BONUS hardware context and raises the transition-in-end and bonus-started events. It
 * then waits until bonusMainCoroutine is cleared or isSkipped is set. Subclasses supply
 * MainRoutine and both transition routines, start MainRoutine through StartMainRoutine and finish
 * with EndRoutine. Handlers wired in Awake stop and restart the base-game background video and the
 * bonus soundtrack around the transitions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using _Core._Scripts.Utility;
using com.telbeno.cabinet.context;
using JazzDev.Pool;
using Newtonsoft.Json.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Object = UnityEngine.Object;

namespace Games.BF._Scripts
{
    public abstract class BFBonusBase : BonusBase
    {
        /// <summary>
        /// Handle of the running MainRoutine. StartMainRoutine sets it and Skip clears it; while it
        /// is non-null and not skipped, MainRoutineInternal keeps waiting.
        /// </summary>
        protected Coroutine bonusMainCoroutine = null;

        /// <summary>
        /// Base-game objects switched together by SetBaseGameActiveState.
        /// </summary>
        [SerializeField] protected GameObject[] baseGameObjs;
        [SerializeField] protected GameObject bonusParentScene;

        /// <summary>
        /// Delays in seconds: before transition-in starts (after the intro popup), before
        /// transition-out starts, and between the end of the transition-in routine and the
        /// transition-in-end event.
        /// </summary>
        [SerializeField] protected float transitionInWaitTime;
        [SerializeField] protected float transitionOutWaitTime;
        [SerializeField] protected float transitionInEndWaitTime;

        /// <summary>
        /// Switched on and off together by SetBonusRendering, which also dereferences
        /// bonusUICanvas.worldCamera without a null check, so the canvas needs a world camera
        /// assigned.
        /// </summary>
        [Header("Camera/Canvas")]
        [SerializeField] private List<Camera> bonusCameras;
        [SerializeField] private Canvas bonusUICanvas;
        /// <summary>
        /// Stopped when transition-in starts and played again when transition-out ends; may be left
        /// empty.
        /// </summary>
        [SerializeField] protected VideoPlayer baseGameBG;

        /// <summary>
        /// Optional; when assigned, a click calls Skip.
        /// </summary>
        [field: SerializeField] public GenericButton SkipButton { get; private set; }

        [Header("Intro Popups")]
        [SerializeField] protected BFPopups bf_Popups;
        /// <summary>
        /// Selects the bf_Popups animation that BeginRoutine plays before the transition in.
        /// </summary>
        [SerializeField] protected BFPopups.PopupType popupType;

        [Header("Outro Popups")]
        [SerializeField] protected CanvasGroup endpopupCanvasGroup;
        [SerializeField] protected TextMeshProUGUI amountText;

        [SerializeField] protected float transitionOutDelay;
        [SerializeField] protected float videoSpeed;

        /// <summary>
        /// Raised only through InvokeOnBonusTransitionInPointReach and
        /// InvokeOnBonusTransitionOutPointReach, with this bonus as the argument.
        /// </summary>
        public event Action<BFBonusBase> OnBonusTransitionInPointReachEvent;
        public event Action<BFBonusBase> OnBonusTransitionOutPointReachEvent;
        /// <summary>
        /// FADE_DURATION is the length of each fade in EndPopupRoutine and SHOW_DURATION the
        /// full-opacity hold between them, so the popup takes about 0.5 + 3.75 + 0.5 = 4.75
        /// seconds.
        /// </summary>
        private const float FADE_DURATION = 0.5f;
        private const float SHOW_DURATION = 3.75f;

        /// <summary>
        /// isPlaying stops StartMainRoutine from launching MainRoutine twice, and isSkipped ends
        /// the wait in MainRoutineInternal; Setup resets both.
        /// </summary>
        protected bool isPlaying;
        protected bool isSkipped;
        /// <summary>
        /// Built once in Awake and reused for every run; its lambda reads the current field values
        /// at each check.
        /// </summary>
        private WaitWhile waitWhileBonusRunning;

        /// <summary>
        /// Handle returned by PlaySoundTrack, later passed to StopSource when the transition out
        /// starts.
        /// </summary>
        private AudioPoolObject soundBGMSfx = null;

        public Action<string> OnPlaysUpdated;

        /// <summary>
        /// Looked up from the singleton on every access instead of being cached.
        /// </summary>
        protected BFGameController gameController
        {
            get { return Singleton<AbstractGameController>.InstanceAs<BFGameController>(); }
        }
        /// <summary>
        /// Null when the controller's current data is not BFGridData, because the as cast yields
        /// null on a mismatch.
        /// </summary>
        protected BFGridData gridData => gameController.currentData as BFGridData;

        public CustomAudioClip m_TransitionInSfx;
        public CustomAudioClip m_TransitionOutSfx;

        /// <summary>
        /// Hooks the soundtrack and video handlers to the transition events, so they run in the
        /// order BeginRoutine and EndRoutine raise those events; bonus rendering starts disabled.
        /// </summary>
        protected virtual void Awake()
        {
            OnTransitionInEndEvent += PlaySoundTrack;
            OnTransitionOutStartEvent += StopSoundTrack;

            OnTransitionInStartEvent += PauseBaseGameBG;
            OnTransitionOutEndEvent += PlayBaseGameBG;

            if (SkipButton != null)
                SkipButton.onClick.AddListener(Skip);

            SetBonusRendering(false);

            // A null handle ends the wait at once, so if StartMainRoutine has not run by then,
            // MainRoutineInternal finishes immediately after BeginRoutine.
            waitWhileBonusRunning = new WaitWhile(() => bonusMainCoroutine != null && !isSkipped);
        }

        protected override void Start()
        {
            base.Start();
            // The scene starts hidden until Setup activates it.
            bonusParentScene.SetActive(false);
        }

        /// <summary>
        /// Clears the flags from any earlier run before starting the intro; MainRoutine itself is
        /// not started here.
        /// </summary>
        public override void Setup()
        {
            Singleton<AbstractGameLayout>.Instance.cabinetLightController.Play("Bonuses");
            isSkipped = false;
            isPlaying = false;
            bonusParentScene.SetActive(true);
            StartCoroutine(MainRoutineInternal());
        }

        /// <summary>
        /// Called from subclasses and from OnTapToContinueBtnClick. While isPlaying is true a
        /// further call does nothing, so MainRoutine starts at most once per Setup.
        /// </summary>
        protected void StartMainRoutine()
        {
            if (isPlaying) return;

            isPlaying = true;
            bonusMainCoroutine = StartCoroutine(MainRoutine());
        }

        private void PlayBaseGameBG()
        {
            if (baseGameBG != null)
                baseGameBG.Play();
        }

        private void PauseBaseGameBG()
        {
            if (baseGameBG != null)
                baseGameBG.Stop();
        }

        /// <summary>
        /// Virtual so subclasses can extend the sequence; it finishes once BeginRoutine is done and
        /// the wait on waitWhileBonusRunning ends.
        /// </summary>
        protected virtual IEnumerator MainRoutineInternal()
        {
            yield return BeginRoutine();

            logger.PLAYER_DEBUG(GameLogCategory.GAME_BONUS, "Start Main sequence Bonus");
            yield return waitWhileBonusRunning;
        }

        /// <summary>
        /// The transition-in start event fires before the subclass transition, and the BONUS
        /// hardware context is entered only after that routine finishes. After
        /// transitionInEndWaitTime, the transition-in-end event (which starts the soundtrack) and
        /// the bonus-started event follow.
        /// </summary>
        IEnumerator BeginRoutine()
        {
            yield return bf_Popups.PlaySpineAnimation(popupType);
            yield return WaitForSecondsCustom.Get(transitionInWaitTime, true);
            logger.PLAYER_DEBUG(GameLogCategory.GAME_BONUS, "Start In Transition");
            InvokeOnTransitionInStartEvent();
            yield return TransitionInRoutineInternal();
            GameTerminal.Instance.hardwareControl.contextEnter(ControlContext.BONUS, OnHardwareControlEvent);
            yield return WaitForSecondsCustom.Get(transitionInEndWaitTime, true);
            InvokeOnTransitionInEndEvent();
            InvokeOnBonusStartedEvent();
        }

        protected abstract IEnumerator MainRoutine();
        protected abstract IEnumerator TransitionInRoutineInternal();
        protected abstract IEnumerator TransitionOutRoutineInternal();

        /// <summary>
        /// Moves the growing-win display to its feature position and fades the popup in while
        /// scaling it from 0.8 to 1. It holds, fades back out, then restores the default position.
        /// Example: at 0.25 s elapsed, t = 0.5, so alpha is 0.5 and scale is 0.9.
        /// </summary>
        protected virtual IEnumerator EndPopupRoutine()
        {
            growingWinParent_RectT.anchoredPosition = featureGrowingWinPos;

            float elaspedTime = 0f;
            amountText.text = PulltabsUtility.FormatCash(prize);

            Vector3 initialScale = Vector3.one * 0.8f;
            Vector3 targetScale = Vector3.one;

            Transform popupTransform = endpopupCanvasGroup.transform;
            popupTransform.localScale = initialScale;

            while (elaspedTime < FADE_DURATION)
            {
                float t = Mathf.Clamp01(elaspedTime / FADE_DURATION);
                endpopupCanvasGroup.alpha = t;
                popupTransform.localScale = Vector3.Lerp(initialScale, targetScale, t);

                elaspedTime += Time.deltaTime;
                yield return null;
            }

            // Snaps to the final values, because the frame-driven loop exits before t reaches
            // exactly 1.
            endpopupCanvasGroup.alpha = 1f;
            popupTransform.localScale = targetScale;

            // Uses plain WaitForSeconds, so this hold runs in scaled time.
            yield return new WaitForSeconds(SHOW_DURATION);

            elaspedTime = 0f;

            while (elaspedTime < FADE_DURATION)
            {
                float t = Mathf.Clamp01(elaspedTime / FADE_DURATION);
                endpopupCanvasGroup.alpha = 1f - t;
                popupTransform.localScale = Vector3.Lerp(targetScale, initialScale, t);

                elaspedTime += Time.deltaTime;
                yield return null;
            }

            endpopupCanvasGroup.alpha = 0f;
            popupTransform.localScale = initialScale;
            growingWinParent_RectT.anchoredPosition = defaultGrowingWinPos;
        }

        /// <summary>
        /// Raises transition-out start (which stops the soundtrack), runs the subclass transition,
        /// then raises transition-out end (which restarts the background video) and bonus-ended.
        /// Only after that is the scene hidden.
        /// </summary>
        protected virtual IEnumerator EndRoutine()
        {
            yield return WaitForSecondsCustom.Get(transitionOutWaitTime, true);
            logger.PLAYER_DEBUG(GameLogCategory.GAME_BONUS, "Start OUT Transition");
            InvokeOnTransitionOutStartEvent();
            yield return TransitionOutRoutineInternal();
            InvokeOnTransitionOutEndEvent();
            InvokeOnBonusEndedEvent(true);
            bonusParentScene.gameObject.SetActive(false);
        }

        /// <summary>
        /// Sets every listed object to state; an empty array returns without changing anything.
        /// </summary>
        protected virtual void SetBaseGameActiveState(bool state)
        {
            if (baseGameObjs.Length == 0) return;

            foreach (var obj in baseGameObjs)
            {
                obj.SetActive(state);
            }
        }

        /// <summary>
        /// Switches each bonus camera, the UI canvas and the canvas's world camera together; Awake
        /// calls it with false so the bonus starts undrawn.
        /// </summary>
        protected void SetBonusRendering(bool enabled)
        {
            foreach (var cam in bonusCameras)
            {
                cam.enabled = enabled;
            }

            bonusUICanvas.enabled = enabled;
            bonusUICanvas.worldCamera.enabled = enabled;
        }

        /// <summary>
        /// Stops the current track first so the two do not overlap, and keeps the returned handle
        /// for StopSoundTrack.
        /// </summary>
        public override void PlaySoundTrack()
        {
            Singleton<SoundManager>.Instance.StopTrack();
            soundBGMSfx = Singleton<SoundManager>.Instance.PlayTimeline(soundtrack, EAudioType.SFX);
        }

        public void StopSoundTrack()
        {
            Singleton<SoundManager>.Instance.StopSource(soundBGMSfx);
        }

        protected void InvokeOnBonusTransitionInPointReach()
        {
            OnBonusTransitionInPointReachEvent?.Invoke(this);
        }

        protected void InvokeOnBonusTransitionOutPointReach()
        {
            OnBonusTransitionOutPointReachEvent?.Invoke(this);
        }

        /// <summary>
        /// Stops MainRoutine and clears its handle. Setting isSkipped also ends the
        /// MainRoutineInternal wait even if no main coroutine was running; EndRoutine is not run.
        /// </summary>
        protected virtual void Skip()
        {
            logger.PLAYER_DEBUG(GameLogCategory.GAME_BONUS, "Bonus Skipped");

            if (bonusMainCoroutine != null)
                StopCoroutine(bonusMainCoroutine);
            bonusMainCoroutine = null;
            isSkipped = true;
        }

        /// <summary>
        /// Receives hardware events for the BONUS context entered in BeginRoutine; empty here so
        /// subclasses can override it.
        /// </summary>
        protected virtual void OnHardwareControlEvent(ControlEvent controlEvent)
        {
        }

        /// <summary>
        /// Starts the main routine and leaves the FREEGAME_TRANSITION_END hardware context.
        /// </summary>
        void OnTapToContinueBtnClick()
        {
            StartMainRoutine();
            GameTerminal.Instance.hardwareControl.contextExit(ControlContext.FREEGAME_TRANSITION_END);
        }
    }
}
