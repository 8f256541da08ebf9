/*
 * Runs the shared flow of an FG2 bonus round around transitions and a main sequence supplied by
 * subclasses. Setup starts MainRoutineInternal, which plays the transition in through BeginRoutine
 * and launches the subclass MainRoutine through StartMainRoutine. It then waits until Skip clears
 * that coroutine or flags the skip. EndRoutine plays the prize popup and the transition out. The
 * static isPlaying flag is shared by every bonus subclass, so only one bonus can be set up at a
 * time until EndRoutine clears it. Awake ties the transition and bonus events to the soundtrack,
 * the base-game character and the cabinet light handlers.
 */
using System;
using System.Collections.Generic;
using _Core._Scripts.Utility;
using com.telbeno.cabinet;
using com.telbeno.cabinet.context;
using QuavoVia.Pool;
using TMPro;
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;

namespace FG2 {
    public abstract class FG2_BonusBase : BonusBase {
        #region Delegates & Events

        public event Action<FG2_BonusBase> OnBonusTransitionInPointReachEvent;
        public event Action<FG2_BonusBase> OnBonusTransitionOutPointReachEvent;
        public Action<string> OnPlaysUpdated;

        #endregion

        #region Serialized Fields

        /// <summary>
        /// Handle of the running subclass MainRoutine. StartMainRoutine stops any previous run
        /// through it, and waitWhileBonusRunning watches it.
        /// </summary>
        protected Coroutine bonusMainCoroutine;

        [SerializeField]
        protected GameObject[] baseGameObjs;

        [SerializeField]
        protected string bonusLightsName;

        [SerializeField]
        protected GameObject bonusParentScene;

        [SerializeField]
        protected float transitionOutWaitTime;

        [SerializeField]
        protected float transitionInEndWaitTime;
        
        [Header("Camera/Canvas")]
        [SerializeField]
        private List<Camera> bonusCameras;

        [SerializeField]
        protected Canvas bonusUICanvas;

        [SerializeField]
        protected bool pauseVideo;

        [SerializeField]
        protected SkeletonGraphic characterSkeleton;

        [Header("SFX")]
        [SerializeField]
        public CustomAudioClip m_CongratulationsIntroSfx;
        [SerializeField]
        public CustomAudioClip m_CongratulationsLoop;

        [SerializeField]
        public CustomAudioClip m_CongratulationsOutroSfx;

        [Header("Popups")]

        [SerializeField]
        protected float videoSpeed;

        [Header("Intro Popup Common")]

        [SerializeField]
        protected SkeletonAnimation welcomePopup;

        [SerializeField]
        protected AnimationReferenceAsset welcomeIntroPopup;

        [SerializeField]
        protected AnimationReferenceAsset welcomeLoopPopup;

        [SerializeField]
        protected AnimationReferenceAsset welcomeOutroPopup;

        [SerializeField]
        protected TextMeshPro welcomePopupText;

        /// <summary>
        /// Wrapped around a bonus name by SetIntroBonusText.
        /// </summary>
        protected const string BONUS_START_TEXT = "Bônus do \n";
        protected const string BONUS_END_TEXT = "\n ativado";
        protected const string WHEEL_BONUS_TEXT = "Irish Charm";
        protected const string PICK_BONUS_TEXT = "Pots of Gold";
        protected const string LEPRECHAUN_BONUS_TEXT = "Leprechaun's Gold";
        protected const string INSTANT_BONUS_TEXT = "Instant Richies";

        [Header("Popup Prize Display")]

        [SerializeField]
        protected SkeletonGraphic endPopupSpine;

        [SerializeField]
        protected AnimationReferenceAsset m_PopupIntro;

        [SerializeField]
        protected AnimationReferenceAsset m_PopupLoop;

        [SerializeField]
        protected AnimationReferenceAsset m_PopupOutro;

        [SerializeField]
        protected TMP_Text prizeText;

        [SerializeField]
        protected TMP_Text congratulationText;
        /// <summary>
        /// Written into congratulationText while the prize popup plays and cleared when its outro
        /// starts.
        /// </summary>
        protected const string congratsMessage = "Parabéns,\n você ganhou \n";

        [SerializeField]
        protected TextMeshProUGUI winText;

        #endregion

        #region Properties & Fields

        [field: SerializeField]
        public GenericButton m_SkipButton { get; private set; }

        protected FG2GameController gameController => Singleton<AbstractGameController>.InstanceAs<FG2GameController>();

        protected FG2_GridData m_GridData => gameController.currentData as FG2_GridData;

        protected CabinetLightController cabinetLightController;

        /// <summary>
        /// Static, so it is shared across all bonus instances and subclasses. Start sets it to
        /// false, and Setup refuses to run while it is true.
        /// </summary>
        protected static bool isPlaying;

        public static bool IsPlaying => isPlaying;

        protected bool isSkipped;

        protected bool skipByRevealBtn;

        protected Coroutine mainRoutine;

        /// <summary>
        /// Ends once bonusMainCoroutine is null or isSkipped is set. Unity does not null a stored
        /// Coroutine handle when its routine finishes, so the wait lasts until code such as Skip
        /// changes one of these fields.
        /// </summary>
        private WaitWhile waitWhileBonusRunning;

        private AudioPoolObject soundBGMSfx;

        #endregion

        #region MonoBehaviour Methods

        protected virtual void Awake() {
            // These subscriptions tie the transition points to rendering, the soundtrack, the
            // base-game character animation and the idle cabinet lights.
            OnBonusTransitionInPointReachEvent += OnBonusTransitionInPointReach;
            OnBonusTransitionOutPointReachEvent += OnBonusTransitionOutPointReach;
            OnTransitionInEndEvent += PlaySoundTrack;
            OnTransitionOutStartEvent += StopSoundTrack;
            OnTransitionInStartEvent += PauseBaseGameBG;
            OnTransitionOutEndEvent += PlayBaseGameBG;
            OnBonusEndedEvent += PlayIdleLights;

            if (m_SkipButton != null) {
                m_SkipButton.onClick.AddListener(Skip);
            }

            // Bonus cameras and canvas start disabled until the transition in reaches its point.
            SetBonusRendering(false);

            waitWhileBonusRunning = new WaitWhile(() => bonusMainCoroutine != null && !isSkipped);
        }

        private void EnableTapToStart() {

        }

        /// <summary>
        /// The bool from the bonus-ended event is ignored; the idle light show plays either way.
        /// </summary>
        private void PlayIdleLights(bool value) {
            cabinetLightController.Play("BaseGame_Idle");
        }

        protected override void Start() {
            // Each instance clears the shared flag when it starts.
            isPlaying = false;

            base.Start();
            // The light controller is looked up here, so Setup and PlayIdleLights need Start to
            // have run first.
            cabinetLightController = Singleton<AbstractGameLayout>.InstanceAs<GameLayout>().cabinetLightController;
            bonusParentScene.gameObject.SetActive(false);
        }
        #endregion

        #region Public Methods

        public override void Setup() {
            // A call while any bonus is playing is ignored rather than restarting it.
            if (isPlaying) {
                return;
            }

            isPlaying = true;
            // Reset so the wait at the end of MainRoutineInternal does not end at once because of
            // a previous skip.
            isSkipped = false;
            cabinetLightController.Play(bonusLightsName);
            bonusParentScene.gameObject.SetActive(true);
            StartCoroutine(MainRoutineInternal());
        }
        #endregion

        protected void SetBaseGameActiveState(bool activeState) {
            // An empty array leaves the base game untouched.
            if (baseGameObjs.Length == 0) {
                return;
            }
            
            foreach (GameObject baseGameObj in baseGameObjs) {
                baseGameObj.SetActive(activeState);
            }
        }

        protected void OnBonusTransitionInPointReach(FG2_BonusBase bonus) {
            SetBonusRendering(true);
        }

        protected virtual System.Collections.IEnumerator PlayPrizePopup(int totalWin) {
            if(endPopupSpine == null || m_PopupIntro == null || m_PopupLoop == null || m_PopupOutro == null) 
                yield break;

            // The growing-win display is moved to featureGrowingWinPos for the popup and returned
            // to defaultGrowingWinPos when the outro completes.
            growingWinParent_RectT.anchoredPosition = featureGrowingWinPos;

            if (m_SkipButton != null) {
                // The skip button is disabled for the popup and is not re-enabled in this method.
                m_SkipButton.Disabled = true;
            }
            endPopupSpine.AnimationState.ClearTracks();
            endPopupSpine.AnimationState.SetAnimation(0, m_PopupIntro, false);

            // One frame passes after the intro is set, before the totals are written and the
            // bonus-ended event is raised with true.
            yield return new WaitForEndOfFrame();

            SetTotalWin(totalWin);
            InvokeOnBonusEndedEvent(true);

            if (congratulationText != null) {
                congratulationText.text = congratsMessage;
            }
            
            yield return new WaitForSpineAnimationComplete(endPopupSpine.AnimationState.GetCurrent(0));

            endPopupSpine.AnimationState.SetAnimation(0, m_PopupLoop, true);

            // The loop holds for 3.5 seconds of scaled time, since WaitForSeconds follows
            // Time.timeScale.
            yield return new WaitForSeconds(3.5f);

            endPopupSpine.AnimationState.SetAnimation(0, m_PopupOutro, false);
            
            // The texts are cleared as the outro starts, so they are already empty while it plays.
            if (congratulationText != null) {
                congratulationText.text = String.Empty;
            }

            if (prizeText != null) {
                prizeText.text = string.Empty;
            }

            yield return new WaitForSpineAnimationComplete(endPopupSpine.AnimationState.GetCurrent(0));

            growingWinParent_RectT.anchoredPosition = defaultGrowingWinPos;
        }

        /// <summary>
        /// Totals below 1 blank both labels. For example, 0 gives an empty string and 250 gives
        /// PulltabsUtility.FormatCash(250).
        /// </summary>
        protected void SetTotalWin(int totalWin) {
            if (winText != null) {
                winText.text = totalWin < 1 ? string.Empty : PulltabsUtility.FormatCash(totalWin);
            }

            if (prizeText != null) {
                prizeText.text = totalWin < 1 ? string.Empty : PulltabsUtility.FormatCash(totalWin);
            }
        }

        protected void OnBonusTransitionOutPointReach(FG2_BonusBase bonus) {
            SetBonusRendering(false);
        }

        protected void StartMainRoutine() {
            // Leaves the ATTRACTOR hardware context before the main sequence begins.
            GameTerminal.Instance.hardwareControl.contextExit(ControlContext.ATTRACTOR);
            
            // Stops an earlier main sequence, so that when this runs again from the
            // tap-to-continue handler only one MainRoutine runs at a time.
            if(bonusMainCoroutine != null) {
                StopCoroutine(bonusMainCoroutine);
            }
            
            bonusMainCoroutine = StartCoroutine(MainRoutine());
        }

        private void PlayBaseGameBG() {
            // Acts only when pauseVideo is set and a skeleton is assigned. It restarts the
            // character's looping Idle on track 0 when the transition out ends, undoing
            // PauseBaseGameBG.
            if (pauseVideo && characterSkeleton != null) {
                characterSkeleton.AnimationState.SetAnimation(0, "Idle", true);
            }
        }

        private void PauseBaseGameBG() {
            if (pauseVideo && characterSkeleton != null) {
                // Clearing track 0 at the start of the transition in leaves the character with no
                // running animation during the bonus.
                characterSkeleton.AnimationState.ClearTrack(0);
            }
        }

        protected abstract System.Collections.IEnumerator MainRoutine();

        protected virtual System.Collections.IEnumerator MainRoutineInternal() {
            // The transition in and its events complete before the main sequence starts. This
            // routine only finishes when waitWhileBonusRunning releases.
            yield return BeginRoutine();

            logger.PLAYER_DEBUG(GameLogCategory.CONTROLLER, "Start Main sequence Bonus");
            StartMainRoutine();
            
            yield return waitWhileBonusRunning;
        }

        private System.Collections.IEnumerator BeginRoutine() {
            logger.PLAYER_DEBUG(GameLogCategory.CONTROLLER, "Start In Transition");
            InvokeOnTransitionInStartEvent();
            // The subclass transition runs between the in-start event and entering the
            // tap-to-start context, whose hardware events go to OnHardwareControlEvent.
            yield return TransitionInRoutineInternal();

            GameTerminal.Instance.hardwareControl.contextEnter(ControlContext.BONUS_TAP_TO_START, OnHardwareControlEvent);
            EnableTapToStart();

            // transitionInEndWaitTime passes before the in-end event starts the soundtrack and the
            // bonus-started event is raised.
            yield return WaitForSecondsCustom.Get(transitionInEndWaitTime, true);
            InvokeOnTransitionInEndEvent();
            InvokeOnBonusStartedEvent();
        }

        protected void SetIntroBonusText(string text) {
            // Empty text leaves the popup unchanged. PICK_BONUS_TEXT gives "Bônus do ", a line
            // break, "Pots of Gold", a line break and " ativado".
            if (welcomePopupText != null && text != string.Empty) {
                welcomePopupText.SetText(BONUS_START_TEXT + text + BONUS_END_TEXT);
            }
        }
        
        protected virtual System.Collections.IEnumerator ShowIntroRoutine() {
            // Any missing Spine reference skips the whole popup without showing it.
            if (welcomePopup == null || 
                welcomeIntroPopup == null || 
                welcomeLoopPopup == null || 
                welcomeOutroPopup == null) {
                
                yield break;
            }

            welcomePopup.gameObject.SetActive(true);
            welcomePopup.AnimationState.SetAnimation(0, welcomeIntroPopup, false);
            yield return new WaitForSpineAnimationComplete(welcomePopup.AnimationState.GetCurrent(0));

            welcomePopup.AnimationState.SetAnimation(0, welcomeLoopPopup, true);
            // The loop holds for 2 seconds of scaled time before the outro.
            yield return new WaitForSeconds(2f);

            welcomePopup.AnimationState.SetAnimation(0, welcomeOutroPopup, false);
            yield return new WaitForSpineAnimationComplete(welcomePopup.AnimationState.GetCurrent(0));
            
            welcomePopup.gameObject.SetActive(false);
            // The popup is hidden and its Spine state cleared, so the next show starts with no
            // leftover animation.
            welcomePopup.ClearState();
        }

        protected abstract System.Collections.IEnumerator TransitionInRoutineInternal();

        protected virtual System.Collections.IEnumerator EndRoutine() {
            // A currentData that is not FG2_GridData gives null from the cast and a total of 0,
            // which SetTotalWin shows as blank.
            int totalWin = m_GridData != null ? m_GridData.totalPrize : 0;
            yield return PlayPrizePopup(totalWin);
            yield return WaitForSecondsCustom.Get(transitionOutWaitTime, true);

            logger.PLAYER_DEBUG(GameLogCategory.CONTROLLER, "Start OUT Transition");
            InvokeOnTransitionOutStartEvent();
            yield return TransitionOutRoutineInternal();
            
            // The shared flag is cleared before the out-end event, so its handlers can already set
            // up another bonus. The bonus scene is hidden last.
            isPlaying = false;
            InvokeOnTransitionOutEndEvent();
            bonusParentScene.SetActive(false);
        }

        protected abstract System.Collections.IEnumerator TransitionOutRoutineInternal();

        protected void SetBonusRendering(bool enabled) {
            // Cameras, the canvas and the canvas's world camera are switched together. This
            // happens in Awake and at the transition-in and transition-out points.
            if (bonusCameras.Count > 0) {
                foreach (Camera cam in bonusCameras) {
                    cam.enabled = enabled;
                }
            }

            if (bonusUICanvas != null) {
                bonusUICanvas.enabled = enabled;
                if (bonusUICanvas.worldCamera != null) {
                    bonusUICanvas.worldCamera.enabled = enabled;
                }
            }
        }

        public override void PlaySoundTrack() {
            // The current track is stopped first. The returned pooled source is kept, so
            // StopSoundTrack, run at transition-out start, stops exactly this music.
            Singleton<SoundManager>.Instance.StopTrack();
            soundBGMSfx = Singleton<SoundManager>.Instance.PlayTimeline(soundtrack, EAudioType.Music);
        }

        public void StopSoundTrack() {
            Singleton<SoundManager>.Instance.StopSource(soundBGMSfx);
        }

        protected void InvokeOnBonusTransitionInPointReach() {
            OnBonusTransitionInPointReachEvent?.Invoke(this);
        }

        protected void InvokeOnBonusTransitionOutPointReach() {
            OnBonusTransitionOutPointReachEvent?.Invoke(this);
        }

        protected virtual void Skip() {
            logger.PLAYER_DEBUG(GameLogCategory.CONTROLLER, "Bonus Skipped");

            // Stopping and nulling the handle and setting isSkipped both release
            // waitWhileBonusRunning, letting MainRoutineInternal finish.
            if(bonusMainCoroutine != null) {
                StopCoroutine(bonusMainCoroutine);
            }

            bonusMainCoroutine = null;
            isSkipped = true;
        }

        protected virtual void OnHardwareControlEvent(ControlEvent controlEvent) {

        }

        protected void OnTapToContinueBtnClick() {
            // Restarts the main sequence; StartMainRoutine stops any sequence already running.
            StartMainRoutine();
            GameTerminal.Instance.hardwareControl.contextExit(ControlContext.ATTRACTOR);
        }
    }
}
