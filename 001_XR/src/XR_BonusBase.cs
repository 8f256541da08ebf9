/*
 * Runs the shared flow of a bonus round around a subclass's own MainRoutine. Setup runs only while
 * the static isPlaying flag is false; it turns on the bonus lights and scene and starts
 * MainRoutineInternal. That routine plays the welcome popup, waits a delay, runs the subclass
 * transition-in, enters the BonusGame hardware context, waits a second delay, raises the started
 * events, then runs MainRoutine until it is skipped. Handlers wired in Awake toggle bonus
 * rendering at the transition points, swap the soundtrack, pause and resume the base-game
 * character, and return the lights to idle. EndRoutine plays the transition-out, clears isPlaying
 * and hides the scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using com.telbeno.cabinet.context;
using _Core._Scripts.Utility;
using com.telbeno.common.log;
using UnityEngine.Video;
using Spine.Unity;
using Object = UnityEngine.Object;
using JazzDev.Pool;

namespace XR
{
	public abstract class XR_BonusBase : BonusBase
	{
		#region Inspector Fields
		[SerializeField]
		protected GameObject[] baseGameObjs;
		[SerializeField]
		protected string bonusLightsName;
		[SerializeField]
		protected GameObject bonusParentScene;

		[field: SerializeField]
		public GenericButton m_SkipButton { get; private set; }

		[SerializeField]
		protected float transitionInWaitTime;
		[SerializeField]
		protected float transitionOutWaitTime;
		[SerializeField]
		protected float transitionInEndWaitTime;

		[SerializeField, Header("Transition")]
		protected UIRawImageVideoPlayer transitionVideoPlayer;
		[SerializeField]
		protected VideoClip transitionInClip;
		[SerializeField]
		protected VideoClip transitionOutClip;

		[SerializeField, Header("Camera/Canvas")]
		private List<Camera> bonusCameras;
		[SerializeField]
		protected Canvas bonusUICanvas;
		[SerializeField]
		protected bool pauseVideo;

		[SerializeField]
		protected SkeletonGraphic characterSkeleton;

		[SerializeField, Header("Popups")]
		protected XR_PopupIntroBase m_WelcomePopup;
		[SerializeField]
		protected XRBonusEndPopup m_EndPopup;
		[SerializeField]
		protected XR_PopupIntroBase.BonusType bonusType;


		[SerializeField]
		protected float videoSpeed;

		#region SFX
		[SerializeField, Header("SFX")]
		protected CustomAudioClip m_TransitionInSfx;
		[SerializeField]
		protected CustomAudioClip m_TransitionOutSfx;
		#endregion
		#endregion

		#region Protected Variables
		/// <summary>
		/// Handle of the running MainRoutine. StartMainRoutine replaces it, and Skip sets it to
		/// null.
		/// </summary>
		protected Coroutine bonusMainCoroutine;

		protected CabinetLightController cabinetLightController;

		protected bool isSkipped;
		protected bool skipByRevealBtn;

		protected XRGameController gameController => Singleton<AbstractGameController>.InstanceAs<XRGameController>();

		/// <summary>
		/// This is null whenever the controller's current data is not XR_GridData, because of the
		/// as-cast.
		/// </summary>
		protected XR_GridData m_GridData => gameController.currentData as XR_GridData;

		protected Coroutine mainRoutine;
		#endregion

		public event Action<XR_BonusBase> OnBonusTransitionInPointReachEvent;
		public event Action<XR_BonusBase> OnBonusTransitionOutPointReachEvent;
		public static bool IsPlaying { get { return isPlaying; } }

		private WaitWhile waitWhileBonusRunning;
		private AudioPoolObject soundBGMSfx;
		/// <summary>
		/// Static, so only one bonus runs at a time across all XR_BonusBase instances. Setup sets
		/// it; Start and EndRoutine clear it.
		/// </summary>
		protected static bool isPlaying = false;
		public Action<string> OnPlaysUpdated;


		#region Unity Functions
		protected virtual void Awake()
		{
			OnBonusTransitionInPointReachEvent += OnBonusTransitionInPointReach;
			OnBonusTransitionOutPointReachEvent += OnBonusTransitionOutPointReach;
			OnTransitionInEndEvent += PlaySoundTrack;
			OnTransitionOutStartEvent += StopSoundTrack;
			OnTransitionInStartEvent += PauseBaseGameBG;
			OnTransitionOutEndEvent += PlayBaseGameBG;
			OnBonusEndedEvent += PlayIdleLights;

			if (m_SkipButton != null)
				m_SkipButton.onClick.AddListener(Skip);

			// The bonus cameras and canvas stay off from Awake until the transition-in point event
			// turns them on.
			SetBonusRendering(false);

			// Releases MainRoutineInternal once bonusMainCoroutine is null or isSkipped is true.
			// Skip sets both.
			waitWhileBonusRunning = new WaitWhile(() => { return bonusMainCoroutine != null && !isSkipped; });
		}

		private void EnableTapToStart()
		{
		}

		private void PlayIdleLights(bool value)
		{
			cabinetLightController.Play("BaseGame_Idle");
		}

		protected override void Start()
		{
			isPlaying = false;
			base.Start();
			cabinetLightController = Singleton<AbstractGameLayout>.InstanceAs<GameLayout>().cabinetLightController;

			bonusParentScene.gameObject.SetActive(false);
		}
		#endregion

		#region Public Functions
		public override void Setup()
		{
			// A second Setup call while any bonus is playing is ignored.
			if (isPlaying)
			{
				return;
			}

			isPlaying = true;
			isSkipped = false;

			cabinetLightController.Play(bonusLightsName);
			bonusParentScene.gameObject.SetActive(true);
			StartCoroutine(MainRoutineInternal());
		}
		#endregion

		#region Protected Functions
		protected void SetBaseGameActiveState(bool activeState)
		{
			if (baseGameObjs.Length > 0)
			{
				foreach (var gameObject in baseGameObjs)
				{
					gameObject.SetActive(activeState);
				}
			}
		}

		protected void OnBonusTransitionInPointReach(XR_BonusBase bonus)
		{
			SetBonusRendering(true);
		}

		protected void OnBonusTransitionOutPointReach(XR_BonusBase bonus)
		{
			SetBonusRendering(false);
		}

		protected void StartMainRoutine()
		{
			// Stopping the previous handle keeps a single MainRoutine running. A repeat call
			// restarts it from the beginning.
			if (bonusMainCoroutine != null)
				StopCoroutine(bonusMainCoroutine);

			bonusMainCoroutine = StartCoroutine(MainRoutine());
		}

		protected abstract IEnumerator MainRoutine();

		private void PlayBaseGameBG()
		{
			if (pauseVideo && characterSkeleton != null)
			{
				// At transition-out end, restores the looping "Idle" animation on track 0 that
				// PauseBaseGameBG cleared.
				characterSkeleton.AnimationState.SetAnimation(0, "Idle", true);
			}
		}

		private void PauseBaseGameBG()
		{
			if (pauseVideo && characterSkeleton != null)
			{
				characterSkeleton.AnimationState.ClearTrack(0);
			}
		}

		protected virtual IEnumerator MainRoutineInternal()
		{
			yield return BeginRoutine();

			logger.PLAYER_DEBUG(GameLogCategory.Bonus, "Start Main sequence Bonus");
			StartMainRoutine();
			yield return waitWhileBonusRunning;
		}

		protected abstract IEnumerator TransitionInRoutineInternal();

		IEnumerator BeginRoutine()
		{
			yield return m_WelcomePopup.PlayPopupAnim(bonusType);

			yield return WaitForSecondsCustom.Get(transitionInWaitTime);

			logger.PLAYER_DEBUG(GameLogCategory.Bonus, "Start In Transition");

			InvokeOnTransitionInStartEvent();
			yield return TransitionInRoutineInternal();

			// Hardware events reach OnHardwareControlEvent only once the transition-in has
			// finished.
			GameTerminal.Instance.hardwareControl.contextEnter(ControlContext.BonusGame, OnHardwareControlEvent);
			EnableTapToStart();

			yield return WaitForSecondsCustom.Get(transitionInEndWaitTime);

			InvokeOnTransitionInEndEvent();
			InvokeOnBonusStartedEvent();
		}

		protected virtual IEnumerator EndRoutine()
		{
			if (m_GridData != null)
			{
				int totalWin = m_GridData.totalPrize;
			}

			yield return WaitForSecondsCustom.Get(transitionOutWaitTime);

			logger.PLAYER_DEBUG(GameLogCategory.Bonus, "Start OUT Transition");
			InvokeOnTransitionOutStartEvent();
			yield return TransitionOutRoutineInternal();
			// isPlaying is cleared before the scene is hidden and the transition-out end event
			// fires. From that point Setup accepts a new bonus.
			isPlaying = false;

			bonusParentScene.gameObject.SetActive(false);
			InvokeOnTransitionOutEndEvent();
		}

		protected abstract IEnumerator TransitionOutRoutineInternal();

		protected void SetBonusRendering(bool enabled)
		{
			// An empty camera list skips straight to the canvas, and the canvas's world camera is
			// toggled as well.
			if (bonusCameras.Count > 0)
			{
				foreach (var camera in bonusCameras)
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

		public override void PlaySoundTrack()
		{
			Singleton<SoundManager>.Instance.StopTrack();
			// The returned audio handle is kept so that StopSoundTrack, wired to transition-out
			// start, can stop this same source.
			soundBGMSfx = Singleton<SoundManager>.Instance.PlayTimeline(soundtrack, EAudioType.BONUS);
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

		protected virtual void Skip()
		{
			logger.PLAYER_DEBUG(GameLogCategory.Bonus, "Bonus Skipped");

			// Skipping ends MainRoutine without running EndRoutine. isSkipped stays true until the
			// next Setup.
			if (bonusMainCoroutine != null)
				StopCoroutine(bonusMainCoroutine);

			bonusMainCoroutine = null;
			isSkipped = true;
		}

		#region HardwareControl
		protected virtual void OnHardwareControlEvent(ControlEvent controlEvent)
		{
			// Only button events with a touch or click action count; all other events are ignored.
			if (controlEvent.type == ControlEventType.Button && (controlEvent.action == com.telbeno.common.model.ButtonAction.TOUCH || controlEvent.action == com.telbeno.common.model.ButtonAction.CLICK))
			{
				OnTapToContinueBtnClick();
			}
		}

		protected void OnTapToContinueBtnClick()
		{
			// A tap restarts MainRoutine through StartMainRoutine, then leaves the BonusGame
			// context entered in BeginRoutine.
			StartMainRoutine();
			GameTerminal.Instance.hardwareControl.contextExit(ControlContext.BonusGame);
		}
		#endregion
		#endregion
	}
}
