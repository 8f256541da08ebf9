/*
 * Base for bonus features that run as a chain of coroutines. Setup claims a static isPlaying flag
 * shared by every bonus, shows the bonus scene and runs MainRoutineInternal. That routine plays
 * the intro popup, the subclass transition-in and the transition-in events, and enters the
 * BONUS_MINOR hardware context. It then starts the subclass MainRoutine and waits until the bonus
 * is skipped or its coroutine field is cleared. EndRoutine runs the transition-out, clears
 * isPlaying, hides the bonus scene and fires the out-end event, which restarts the base-game video
 * and exits BONUS_MINOR.
 */
using System;
using System.Collections;
using _Core._Scripts.Utility;
using com.telbeno.cabinet.context;
using DG.Tweening;
using QuavoVia.Pool;
using UnityEngine;
using UnityEngine.Assertions.Must;
using UnityEngine.Video;

namespace Games.ZR._Scripts
{
    public abstract class ZRBonusBase : BonusBase
    {
        #region Serialized field
        [Header("GameObjects")]
        [SerializeField] protected GameObject[] baseGameObjs;
        [SerializeField] protected GameObject bonusParentScene;
        
        [Header("Camera/Canvas")]
        [SerializeField] private System.Collections.Generic.List<Camera> bonusCameras;
        [SerializeField] private Canvas       bonusUICanvas;
        [SerializeField] protected VideoPlayer     baseGameBG;
        
        [Header("Popups")]
        [SerializeField] protected ZR_BonusIntroPopup introPopup;
        [SerializeField] protected ZR_EndPopupController  endPopupController;
        [SerializeField] protected ZR_BonusIntroPopup.BonusType bonusType;
        
        [Header("Transition")]
        [SerializeField] protected UIRawImageVideoPlayer m_TransitionVideoPlayer;
        [SerializeField] protected VideoClip m_TranstionInClip;
        [SerializeField] protected VideoClip m_TranstionOutClip;
        
        [Header("UI")]
        [SerializeField] protected ZRInfoPanel infoPanel;
        [SerializeField] protected RectTransform growingWinParent_RectT;
        [SerializeField] protected Vector2 defaultGrowingWinPos;
        [SerializeField] protected Vector2 featureGrowingWinPos;
            
        [SerializeField] protected GenericButton skipButton;

        [Header("Time Configurations")]
        [SerializeField] protected float transitionInWaitTime;
        [SerializeField] protected float transitionOutWaitTime;
        [SerializeField] protected float transitionInEndWaitTime;
        [SerializeField] protected float endpopupDelay;
        
        #endregion serialized field
        
        public System.Action<string> OnPlaysUpdated;
        public event Action<ZRBonusBase> OnBonusTransitionInPointReachEvent;
        public event Action<ZRBonusBase> OnBonusTransitionOutPointReachEvent;

        protected UnityEngine.Coroutine bonusMainCoroutine;
        protected UnityEngine.Coroutine skipCoroutine;
        protected bool isSkipped;
        /// <summary>
        /// Static, so it is shared by all bonus instances: while one bonus runs, Setup on any bonus
        /// returns without doing anything.
        /// </summary>
        protected static bool isPlaying;
        private AudioPoolObject soundBGMSfx = null;

        protected ZRGameController gameController => Singleton<AbstractGameController>.InstanceAs<ZRGameController>();
        protected ZRGridData gridData => gameController.currentData as ZRGridData;
        
        public GenericButton SkipButton{
            get => skipButton;
        }

        /// <summary>
        /// Created once in Awake and reused for each run. It keeps waiting while the main coroutine
        /// field is set and Skip has not been called.
        /// </summary>
        private WaitWhile waitWhileBonusRunning;

        public static bool IsPlaying {get => isPlaying;}

        
        #region Transition
        protected const int TRANSITION_IN_FEATURE_SCREEN_FRAME_NUMBER = 15;
        protected const int TRANSITION_OUT_FEATURE_SCREEN_FRAME_NUMBER = 15;
        #endregion
        
        protected virtual void Awake()
        {
            // The soundtrack starts only after the transition-in has finished and stops as the
            // transition-out begins. The base-game video is stopped at transition-in start and
            // restarted at transition-out end.
            OnTransitionInEndEvent += PlaySoundTrack;
            OnTransitionOutStartEvent += StopSoundTrack;
            
            OnTransitionInStartEvent += PauseBaseGameBG;
            OnTransitionOutEndEvent += PlayBaseGameBG;
            // The buttons the bonus took as its transition in ended go back to the base game.
            OnTransitionOutEndEvent += () => GameTerminal.Instance.hardwareControl.contextExit(ControlContext.BONUS_MINOR);

            if(SkipButton != null) SkipButton.onClick.AddListener(Skip);

            // Bonus cameras and UI start disabled. This step needs the game controller and grid
            // data; otherwise it only logs and returns.
            SetBonusRendering(false);
            
            waitWhileBonusRunning = new WaitWhile(() => bonusMainCoroutine != null && !isSkipped);
        }

        protected override void Start()
        {
            // Static values outlive scene reloads, so the flag is reset here to let Setup run
            // again.
            isPlaying = false;
            base.Start();

            bonusParentScene.SetActive(false);
        }

        public override void Setup()
        {
            // A second Setup while any bonus is playing is ignored, including a call on the same
            // instance.
            if (isPlaying)
                return;

            isPlaying = true;
            Singleton<AbstractGameLayout>.Instance.cabinetLightController.Play("Bonuses");
            
            // Cleared before the routines start, so an earlier skip cannot release the wait in
            // MainRoutineInternal.
            isSkipped = false;

            bonusParentScene.SetActive(true);

            StartCoroutine(MainRoutineInternal());
        }

        protected void StartMainRoutine()
        {
            if (bonusMainCoroutine != null)
            {
                // Stops any previous main routine so two copies never run on one bonus, then
                // replaces the handle with the new one.
                StopCoroutine(bonusMainCoroutine);
            }

            bonusMainCoroutine = StartCoroutine(MainRoutine());
        }

        protected abstract IEnumerator MainRoutine();

        private void PlayBaseGameBG()
        {
            if (baseGameBG != null)
            {
                baseGameBG.Play();
            }
        }

        private void PauseBaseGameBG()
        {
            if (baseGameBG != null)
            {
                baseGameBG.Stop();
            }
        }
        
        protected virtual IEnumerator MainRoutineInternal()
        {
            // The main routine starts only after the intro, the transition-in and the start events
            // have all completed.
            yield return BeginRoutine();
            
            logger.PLAYER_DEBUG(GameLogCategory.BONUS, "Start Main sequence Bonus");

            StartMainRoutine();

            // Returning from this wait ends the internal routine; leaving the bonus scene is done
            // in EndRoutine, which this routine does not call.
            yield return waitWhileBonusRunning;
        }
        
        private IEnumerator BeginRoutine()
        {
            // The intro popup for the configured bonus type must finish before any transition
            // starts.
            yield return introPopup.PlayPopupAnim(bonusType);
            
            logger.PLAYER_DEBUG(GameLogCategory.BONUS, "Start In Transition");

            InvokeOnTransitionInStartEvent();
            
            yield return TransitionInRoutineInternal();
            
            // Hardware input switches to BONUS_MINOR only after the transition-in completes,
            // routing control events to OnHardwareControlEvent.
            GameTerminal.Instance.hardwareControl.contextEnter(ControlContext.BONUS_MINOR, OnHardwareControlEvent);

            yield return WaitForSecondsCustom.Get(transitionInEndWaitTime);

            // The transition-in end event fires before bonus started, so the soundtrack is already
            // playing when started listeners run.
            InvokeOnTransitionInEndEvent();

            InvokeOnBonusStartedEvent();
        }

        protected abstract IEnumerator TransitionInRoutineInternal();

        protected virtual IEnumerator EndRoutine()
        {
            yield return WaitForSecondsCustom.Get(transitionOutWaitTime);
            
            logger.PLAYER_DEBUG(GameLogCategory.BONUS, "Start OUT Transition");
            
            InvokeOnTransitionOutStartEvent();

            yield return TransitionOutRoutineInternal();
            
            // The shared flag is released only after the transition-out, so no new bonus can start
            // while this one is still on screen.
            isPlaying = false;

            bonusParentScene.SetActive(false);
            InvokeOnTransitionOutEndEvent();
        }

        protected abstract IEnumerator TransitionOutRoutineInternal();

        protected virtual void SetBaseGameActiveState(bool state)
        {
            if (baseGameObjs.Length > 0)
            {
                foreach (var go in baseGameObjs)
                {
                    go.SetActive(state);
                }
            }
        }
        
        protected void SetBonusRendering(bool enabled)
        {
            if (gameController == null || gridData == null)
            {
                logger.PLAYER_DEBUG(GameLogCategory.BONUS, "[ZRBonusBase] GridData or GameController is null");
                return;
            }
            
            // Enable/disable the bonus cameras
            if (bonusCameras != null)
            {
                foreach (var camera in bonusCameras)
                {
                    camera.enabled = enabled;
                }
                logger.PLAYER_DEBUG(GameLogCategory.BONUS, $"[ZRBonusBase] BonusCameras set to {enabled}");
            }
            else
            {
                logger.PLAYER_DEBUG(GameLogCategory.BONUS, "[ZRBonusBase] BonusCameras is null");
            }
            
            // When the grid is in a bonus whose index equals bonuses.Length, one past the last
            // array entry, only the cameras are toggled. For example, with three bonuses, index 3
            // returns here and leaves the UI canvas and its camera unchanged.
            if (gridData != null 
                && gridData.IsBonus 
                && gridData.bonusIndex == gameController.bonuses.Length)
            {
                logger.PLAYER_DEBUG(GameLogCategory.BONUS, $"[ZRBonusBase] Inside Locked HNR / ThunderStrike, Enable: {enabled} base game UI Camera");
                return;
            }
            
            logger.PLAYER_DEBUG(GameLogCategory.BONUS, $"[ZRBonusBase] Inside other feature, Enable: {enabled} base game UI Camera");
            // Other bonuses toggle the UI canvas together with the camera it renders through.
            bonusUICanvas.enabled = enabled;
            bonusUICanvas.worldCamera.enabled = enabled;
        }
        
        public override void PlaySoundTrack()
        {
            // The current track is stopped first so the looped bonus soundtrack does not overlap
            // it. The returned pool object is kept so StopSoundTrack stops exactly this source.
            Singleton<SoundManager>.Instance.StopTrack();
            soundBGMSfx = Singleton<SoundManager>.Instance.PlayTimeline(soundtrack
                , EAudioType.AUDIO_TYPE_LOOPED);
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
        /// Invoke this to skip current feature
        /// </summary>
        protected virtual void Skip()
        {
            logger.PLAYER_DEBUG(GameLogCategory.BONUS, "Bonus Skipped");

            if (bonusMainCoroutine != null)
            {
                StopCoroutine(bonusMainCoroutine);
            }

            bonusMainCoroutine = null;

            // Together with the cleared handle, this flag releases the wait in
            // MainRoutineInternal.
            isSkipped = true;
        }

        protected virtual void OnHardwareControlEvent(ControlEvent controlEvent)
        {

        }
        
        private void OnTapToContinueBtnClick()
        {
            // Restarts the main routine from its beginning and leaves the BONUS_MAJOR hardware
            // context.
            StartMainRoutine();

            GameTerminal.Instance.hardwareControl.contextExit(ControlContext.BONUS_MAJOR);
        }
    }
}
