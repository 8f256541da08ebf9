/*
 * Runs the lifecycle of one bonus sequence, with subclasses supplying MainRoutine and the in and
 * out transition coroutines. Setup is blocked while the static isPlaying flag is set, which every
 * bonus instance shares, so only one bonus runs at a time. Setup turns on the bonus lights and
 * scene, then MainRoutineInternal runs the in-transition, enters the skip-bonus hardware context,
 * starts MainRoutine and waits until mainCoroutine is cleared or the bonus is skipped. EndRoutine
 * plays the out-transition and clears isPlaying. Awake ties the transition-point events to turning
 * bonus cameras and canvas on or off, and the inherited transition and ended events to soundtrack
 * and cabinet lights.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using _Core._Scripts.Utility;
using DG.Tweening;
using com.telbeno.cabinet.context;
using com.telbeno.common.log;
using com.telbeno.common.model;
using JazzDev.Pool;
using UnityEngine;

namespace CT
{
    public abstract class CT_BonusBase : BonusBase
    {
        /// <summary>
        /// Switched on or off as one group by SetBaseGameActiveState.
        /// </summary>
        [Header("General")] [SerializeField] protected GameObject[] baseGameObjs;
        /// <summary>
        /// Cabinet light sequence played when Setup starts the bonus.
        /// </summary>
        [SerializeField] protected string bonusLightsName;
        [SerializeField] protected GameObject bonusParentScene;

        [Header("Transition")] [SerializeField]
        protected CT_TransitionAnimationController transitionAnimationController;

        [SerializeField] protected float waitForTransitionToCoverScreen;
        /// <summary>
        /// Pause used twice: after the in-transition before the start events, and at the start of
        /// EndRoutine before the out-transition.
        /// </summary>
        [SerializeField] protected float transitionWaitTime;
        [SerializeField] protected float transitionDuration;

        [Header("Camera/Canvas")] 
        [SerializeField] private List<Camera> bonusCameras;
        [SerializeField] protected Canvas bonusUICanvas;
        [SerializeField] protected CT_InfoPanel infoPanel;
        
        [Header("Popup Settings")]
        [SerializeField] protected CT_BonusPopupAnimationController popupAnimController;
        [SerializeField] protected FeatureType featureType;

        [Header("Growing Win")]
        [SerializeField] protected RectTransform growingWinParent_RectT;
        [SerializeField] protected Vector2 defaultGrowingWinPos;
        [SerializeField] protected Vector2 featureGrowingWinPos;
        
        /// <summary>
        /// Raised through InvokeOnBonusTransitionInPointReach; Awake subscribes this instance so
        /// the bonus cameras and canvas are turned on at that point.
        /// </summary>
        public event Action<CT_BonusBase> OnBonusTransitionInPointReachEvent;
        public event Action<CT_BonusBase> OnBonusTransitionOutPointReachEvent;
        public Action<string> OnPlaysUpdated;

        /// <summary>
        /// Handle of the subclass MainRoutine. waitWhileBonusRunning polls it, so the wait ends
        /// only once it is set back to null (as Skip does) or isSkipped is set, not merely when
        /// MainRoutine returns.
        /// </summary>
        protected Coroutine mainCoroutine = null;
        protected Coroutine transitionCoroutine = null;
        protected Coroutine endBonusCoroutine;

        protected bool isSkipped = false;
        protected bool skipByRevealBtn;

        protected CabinetLightController cabinetLightController;

        /// <summary>
        /// Static, so one bonus setting it blocks Setup on every other CT_BonusBase instance until
        /// EndRoutine clears it.
        /// </summary>
        protected static bool isPlaying = false;
        public static bool IsPlaying
        {
            get { return isPlaying; }
        }

        /// <summary>
        /// Looked up from the singleton on every access; m_GridData is null when the current data
        /// is not a CT_GridData.
        /// </summary>
        protected CTGameController gameController => Singleton<AbstractGameController>.InstanceAs<CTGameController>();
        protected CT_GridData m_GridData => gameController.currentData as CT_GridData;
        protected CT_CharacterAnimationManager CharacterAnimationManager => CT_CharacterAnimationManager.Instance;

        /// <summary>
        /// Built once in Awake and reused for every run, since its lambda reads the fields live.
        /// </summary>
        private WaitWhile waitWhileBonusRunning;

        protected virtual void Awake()
        {
            // The transition-point events toggle rendering; the inherited events start the
            // soundtrack after the in-transition, stop it when the out-transition begins and
            // return the cabinet lights to idle when the bonus ends.
            OnBonusTransitionInPointReachEvent += OnBonusTransitionInPointReach;
            OnBonusTransitionOutPointReachEvent += OnBonusTransitionOutPointReach;
            OnTransitionInEndEvent += PlaySoundTrack;
            OnTransitionOutStartEvent += StopSoundTrack;
            OnBonusEndedEvent += PlayIdleLights;

            // Bonus cameras and canvas stay off until the in-transition point is reached.
            SetBonusRendering(false);
            waitWhileBonusRunning = new WaitWhile(() => mainCoroutine != null && !isSkipped);
        }

        protected override void Start()
        {
            // Reset before base.Start so a bonus left marked as playing cannot block the first
            // Setup.
            isPlaying = false;
            base.Start();
            cabinetLightController = Singleton<AbstractGameLayout>.InstanceAs<GameLayout>().cabinetLightController;
            // The bonus scene stays hidden until Setup shows it.
            bonusParentScene.SetActive(false);
        }

        public override void Setup()
        {
            // Second call while any bonus runs is ignored.
            if (isPlaying) return;

            isPlaying = true;
            isSkipped = false;

            cabinetLightController.Play(bonusLightsName);
            bonusParentScene.SetActive(true);
            infoPanel.gameObject.SetActive(true);

            // This outer coroutine is not stored; only MainRoutine's handle is kept in
            // mainCoroutine.
            StartCoroutine(MainRoutineInternal());
        }

        public override void PlaySoundTrack()
        {
            // Without a timeline soundtrack the current track is ducked to 0.2 over 0.25 instead;
            // StopSoundTrack restores it to 1 the same way.
            if (soundtrack == null)
            {
                Singleton<SoundManager>.Instance.SetTrackVolume(Mathf.Clamp01(TARGET_LOW_VOLUME), 0.25f, 0f);
                return;
            }

            Singleton<SoundManager>.Instance.StopTrack();
            // Stored so StopSoundTrack and FadeBGM can act on the same source.
            soundBGMSfx = Singleton<SoundManager>.Instance.PlayTimeline(soundtrack, EAudioType.BASEGAME_MUSIC);
        }

        public void StopSoundTrack()
        {
            if (soundtrack == null)
            {
                Singleton<SoundManager>.Instance.SetTrackVolume(Mathf.Clamp01(1), 0.25f, 0f);
                return;
            }

            Singleton<SoundManager>.Instance.StopSource(soundBGMSfx);
        }

        private AudioPoolObject soundBGMSfx;
        private const float TARGET_LOW_VOLUME = 0.2f;

        /// <summary>
        /// Does nothing until PlaySoundTrack has stored a timeline source.
        /// </summary>
        public void FadeBGM(float targetVolume = 1)
        {
            if (soundBGMSfx == null)
            {
                return;
            }

            soundBGMSfx?.FadeTo(targetVolume, 1, false);
        }


        protected abstract IEnumerator MainRoutine();
        protected abstract IEnumerator TransitionInRoutineInternal();
        protected abstract IEnumerator TransitionOutRoutineInternal();

        protected void SetBaseGameActiveState(bool activeState)
        {
            // An empty array does nothing.
            if (baseGameObjs.Length > 0)
            {
                foreach (GameObject obj in baseGameObjs)
                {
                    obj.SetActive(activeState);
                }
            }
        }

        protected void OnBonusTransitionInPointReach(CT_BonusBase bonus)
        {
            SetBonusRendering(true);
        }

        /// <summary>
        /// The popup shows the inherited prize field. The ended event fires before the popup plays,
        /// so the idle cabinet lights start while it is on screen.
        /// </summary>
        protected virtual IEnumerator PlayPrizePopup(int totalWin)
        {
            SetFeaturePopupEnableState(true);
            InvokeOnBonusEndedEvent(true);
            yield return popupAnimController.PlayWinningsPopupAnimation(prize);
            SetFeaturePopupEnableState(false);
        }

        protected void OnBonusTransitionOutPointReach(CT_BonusBase bonus)
        {
            SetBonusRendering(false);
        }

        /// <summary>
        /// Any running MainRoutine is stopped first so only one copy runs under the stored handle.
        /// </summary>
        protected void StartMainRoutine()
        {
            if (mainCoroutine != null)
            {
                StopCoroutine(mainCoroutine);
            }

            mainCoroutine = StartCoroutine(MainRoutine());
        }

        /// <summary>
        /// BeginRoutine must finish (transition in, hardware context, start events) before
        /// MainRoutine starts; the final wait keeps this coroutine alive until the bonus is cleared
        /// or skipped.
        /// </summary>
        protected virtual IEnumerator MainRoutineInternal()
        {
            yield return BeginRoutine();
            logger.PLAYER_DEBUG(GameLogCategory.BONUS, "Start Main sequence Bonus");
            StartMainRoutine();

            yield return waitWhileBonusRunning;
        }

        /// <summary>
        /// The popup object is active only while its animation plays; onComplete runs after it is
        /// hidden again.
        /// </summary>
        protected IEnumerator ShowIntroPopup(int totalPlays = 0, Action onComplete = null)
        {
            SetFeaturePopupEnableState(true);
            yield return popupAnimController.PlayFeaturePopupAnimation(featureType, totalPlays);
            SetFeaturePopupEnableState(false);
            
            onComplete?.Invoke();
        }
        
        /// <summary>
        /// isPlaying is cleared only after the out-transition finishes, so no new bonus can start
        /// during it; the scene is hidden before the out-end event is raised.
        /// </summary>
        protected virtual IEnumerator EndRoutine()
        {
            var totalPrize = m_GridData?.totalPrize ?? 0;
            yield return WaitForSecondsCustom.Get(transitionWaitTime);

            logger.PLAYER_DEBUG(GameLogCategory.BONUS, "Start OUT Transition");
            InvokeOnTransitionOutStartEvent();
            yield return TransitionOutRoutineInternal();
            isPlaying = false;
            bonusParentScene.SetActive(false);
            InvokeOnTransitionOutEndEvent();
        }

        protected void SetFeaturePopupEnableState(bool enable)
        {
            popupAnimController?.gameObject.SetActive(enable);
        }

        /// <summary>
        /// Also toggles the canvas's own world camera when it has one, so that camera does not keep
        /// rendering while the bonus is hidden.
        /// </summary>
        protected void SetBonusRendering(bool enabled)
        {
            if (bonusCameras.Count > 0)
            {
                foreach(Camera camera in bonusCameras)
                {
                    camera.enabled = enabled;
                }
            }

            if (bonusUICanvas != null)
            {
                bonusUICanvas.enabled = enabled;
                if (bonusUICanvas.worldCamera != null)
                {
                    bonusUICanvas.worldCamera.enabled = enabled;
                }
            }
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
        /// The skip-bonus hardware context is entered only after the in-transition finishes, so
        /// OnHardwareControlEvent receives button input only from then on.
        /// </summary>
        private IEnumerator BeginRoutine()
        {
            logger.PLAYER_DEBUG(GameLogCategory.BONUS, "Start In Transition");
            InvokeOnTransitionInStartEvent();
            yield return TransitionInRoutineInternal();
            
            GameTerminal.Instance.hardwareControl.contextEnter(ControlContext.SKIP_BONUS, OnHardwareControlEvent);
            yield return WaitForSecondsCustom.Get(transitionWaitTime);
            
            InvokeOnTransitionInEndEvent();
            InvokeOnBonusStartedEvent();
        }

        /// <summary>
        /// Requests a game recall, stops MainRoutine and clears its handle. Setting isSkipped ends
        /// waitWhileBonusRunning even if a subclass later assigns mainCoroutine again.
        /// </summary>
        protected virtual void Skip()
        {
            logger.PLAYER_DEBUG(GameLogCategory.BONUS, "Bonus Skipped");
            Singleton<AbstractGameController>.Instance.TakeGameRecall("Skip", 0.5f);

            if (mainCoroutine != null)
            {
                StopCoroutine(mainCoroutine);
            }
            mainCoroutine = null;
            isSkipped = true;
        }

        protected virtual void OnHardwareControlEvent(ControlEvent controlEvent)
        {
            // Both a press and a release match, so one physical tap calls OnTapToContinueBtnClick
            // twice.
            if (controlEvent.type == ControlEventType.BUTTON && (controlEvent.action == ButtonAction.PRESS || controlEvent.action == ButtonAction.RELEASE))
            {
                OnTapToContinueBtnClick();
            }
        }

        /// <summary>
        /// Reactivates the transition object and restarts its animation; the completion callback
        /// deactivates it again.
        /// </summary>
        protected virtual void PlayTransition()
        {
            transitionAnimationController?.gameObject.SetActive(true);
            if (transitionCoroutine != null)
            {
                StopCoroutine(transitionCoroutine);
            }

            transitionCoroutine = StartCoroutine(transitionAnimationController.PlayAnim(() =>
            {
                transitionAnimationController?.gameObject.SetActive(false);
            }));
        }

        protected void OnTapToContinueBtnClick()
        {
            GameTerminal.Instance.hardwareControl.contextExit(ControlContext.TAP_TO_CONTINUE);
        }

        /// <summary>
        /// The bool from the ended event is ignored; the idle light sequence always plays.
        /// </summary>
        private void PlayIdleLights(bool value)
        {
            cabinetLightController.Play("BaseGame_Idle");
        }
    }
}
