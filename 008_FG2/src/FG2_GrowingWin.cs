/*
 * Runs the big-win celebration, whose three tiers are prizes of at least 15, 60 and 100 times the
 * wager. CelebrateCore_Routine calls GrowingWinStart, BeforeGrowingWinRollup and GrowingWinEnd in
 * order. The rollup animation built by RollupAnimRoutine counts the prize text upward and calls
 * LevelWillChange when a higher tier threshold is crossed. LevelWillChange pauses the rollup,
 * swaps the Spine popups and ramps the speed back up. The isLevelChanging flag, shared between
 * these methods, makes GrowingWinEnd wait until a swap has finished.
 */
using System.Collections;
using _Core._Scripts.Utility;
using AnimationComponents;
using QuavoVia.Easing;
using QuavoVia.Pool;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using WildCashEngine.Settings;

namespace FG2
{
	/// <summary>
	/// Each levelData entry holds the popup for one tier, indexed like currentLevel and
	/// BetMultiplierTiers.
	/// </summary>
	public class FG2_GrowingWin : GrowingWinBase
	{
		[SerializeField]
		protected CustomAudioClip coinsLoopSfx;

		[HeaderAttribute("DE REFERENCES")]
		[SerializeField]
		private GrowingWinLevelSpineData[] levelData;

		[SerializeField]
		private CanvasGroup mainCanvasGroup;

		[SerializeField]
		private CanvasGroup skipButtonCanvasGroup;

		[SerializeField]
		private Transform popupRoot;

		[SerializeField]
		private Volume[] postEffects;

		[SerializeField]
		private SkeletonAnimation bgCharacterVideo;

		/// <summary>
		/// Coin loop timeline; GrowingWinEnd stops it.
		/// </summary>
		protected AudioPoolObject coinsSfxTimeline;

		/// <summary>
		/// Holds the tier timeline started by SetGrowingLevel, so the next call can stop it first.
		/// </summary>
		protected AudioPoolObject winSfxTimeline;

		/// <summary>
		/// Speed ramp started by LevelWillChange; it is stopped when the next tier change begins,
		/// so two ramps never run at once.
		/// </summary>
		private Coroutine rollupRampSpeedCoroutine;

		/// <summary>
		/// Cached yield instruction that holds GrowingWinEnd until isLevelChanging is false.
		/// </summary>
		private WaitWhile waitWhileLevelChanging;

		/// <summary>
		/// Set by LevelWillChange and cleared when its speed ramp completes, or by Skip.
		/// </summary>
		private bool isLevelChanging;

		/// <summary>
		/// Highest paytable prize, read in GrowingWinStart; it is the upper bound for the rollup
		/// duration and text scale.
		/// </summary>
		protected int maxPrize;

		/// <summary>
		/// Wager multipliers for tiers 0, 1 and 2. The tier count is this array's length, so
		/// levelData needs at least as many entries.
		/// </summary>
		private int[] BetMultiplierTiers = new int[3] { 15, 60, 100 };

		/// <summary>
		/// Raised in GrowingWinEnd half a second before the overlay fades out.
		/// </summary>
		public event System.Action OnGrowingWinEndFadeStarted;

		protected override void Awake()
		{
			base.Awake();
			// The overlay starts hidden and lets clicks through until GrowingWinStart fades it in.
			mainCanvasGroup.alpha = 0f;
			mainCanvasGroup.interactable = false;
			mainCanvasGroup.blocksRaycasts = false;
			// Built once here so each GrowingWinEnd reuses the same instance.
			waitWhileLevelChanging = new WaitWhile(() => isLevelChanging);
			for (int i = 0; i < postEffects.Length; i++)
			{
				postEffects[i].weight = 0f;
			}
		}

		protected override void Start()
		{
			base.Start();
			// One loop clip per tier, fed to the sequence player in tier order.
			trackSequence = new SoundManager.TrackSequencePlayer(new CustomAudioClip[3] { growingWinLvl1Loop, growingWinLv2Loop, growingWinLv3Loop }, 0f, _randomizeStartingLoop: false);
			for (int i = 0; i < levelData.Length; i++)
			{
				levelData[i].SetEnable(value: false);
			}
		}

		protected override void Skip()
		{
			base.Skip();
			// Clears the flag so a skip during a popup swap does not leave GrowingWinEnd waiting
			// forever.
			isLevelChanging = false;
			// Lerp with t = 1 returns the full prize, so the text scale jumps to its final size.
			float valueToLerp = Mathf.Lerp(0f, base.prize, 1f);
			float prizeLerp = Mathf.InverseLerp(0f, maxPrize, valueToLerp);
			OnRollupUpdate(1f, prizeLerp);
		}

		protected override float skipButtonAlpha {
			get {
				return skipButtonCanvasGroup.alpha;
			}
			set {
				skipButtonCanvasGroup.alpha = value;
			}
		}

		/// <summary>
		/// Level 0 plays the big-win timeline and level 1 the super-win timeline; any other value,
		/// including 2 and above, plays mega.
		/// </summary>
		protected override void SetGrowingLevel(int level)
		{
			Singleton<SoundManager>.Instance.StopSource(winSfxTimeline);
			if (level == 0)
			{
				winSfxTimeline = Singleton<SoundManager>.Instance.PlayTimeline(bigWinSfx, EAudioType.TIMELINESFX);
			}
			else if (level == 1)
			{
				winSfxTimeline = Singleton<SoundManager>.Instance.PlayTimeline(superWinSfx, EAudioType.TIMELINESFX);
			}
			else
			{
				winSfxTimeline = Singleton<SoundManager>.Instance.PlayTimeline(megaWinSfx, EAudioType.TIMELINESFX);
			}
		}

		protected override IEnumerator CelebrateCore_Routine(int index, int prize)
		{
			// The caller's index is one above the tier index, so an index of 1 selects tier 0.
			currentLevel = index - 1;
			prizeText.text = prize.FormatCash();
			ToogleSkipButtonContext(active: false);
			// Freezes the background character animation until the celebration ends.
			bgCharacterVideo.AnimationState.TimeScale = 0f;
			yield return GrowingWinStart();
			SetGrowingLevel(currentLevel);
			yield return BeforeGrowingWinRollup();
			ToogleSkipButtonContext(active: false);
			// Stops the tier timeline so the fade-out runs without it.
			Singleton<SoundManager>.Instance.StopSource(winSfxTimeline);
			StartCoroutine(CoroutineUtility.FloatRoutine(AnimRoutineConfigFloat.Get(1f, 0f, 1f), Interpolator.Get(EaseStyle.InQuart), delegate(UpdateResult<float> result)
			{
				skipButtonAlpha = result.value;
			}));
			yield return GrowingWinEnd();
			bgCharacterVideo.AnimationState.TimeScale = 1f;
		}

		protected override void OnRollupUpdate(float rollupNormalizedLerpTime, float relativePrizeLerpTime)
		{
			base.OnRollupUpdate(rollupNormalizedLerpTime, relativePrizeLerpTime);
			// Scale goes from 1 at zero prize to 1.3 at maxPrize. PingPong then adds a 0 to 0.025
			// wobble that rises and falls as the prize grows; at 0.5 of max the base scale is
			// 1.15.
			Vector3 target = Vector3.LerpUnclamped(Vector3.one, Vector3.one * 1.3f, relativePrizeLerpTime);
			prizeText.transform.localScale = target + Vector3.one * Mathf.PingPong(relativePrizeLerpTime, 0.025f);
		}

		protected override void LevelWillChange(int newLevel, AnimRoutine rollupAnimRoutine)
		{
			// Must be set before the popup swap starts, because GrowingWinEnd polls this flag.
			isLevelChanging = true;
			rollupCoroutineHandler.StopCoroutine(rollupRampSpeedCoroutine);
			// Shows the exact threshold of the new tier. With a wager of 100 and newLevel 1, it
			// shows 6000 while the popups swap.
			prizeText.text = (BetMultiplierTiers[newLevel] * Singleton<AbstractGameController>.Instance.CurrentWager).FormatCash();
			float startSpeed = 0f;
			// Rollup speed 0 freezes the count during the swap.
			rollupAnimRoutine.speed = startSpeed;
			// Requires newLevel of at least 1. setActive false keeps the old skeleton enabled.
			// EndPopup calls back after 0.15 s, so the new popup starts while the old one is still
			// animating out.
			rollupCoroutineHandler.StartCoroutine(levelData[newLevel - 1].EndPopup(delegate
			{
				rollupCoroutineHandler.StartCoroutine(levelData[newLevel].StartPopup(delegate
				{
					// The base class is told of the change only once the new tier's loop animation
					// starts.
					base.LevelWillChange(newLevel, rollupAnimRoutine);
					// Eases speed from 0 back to 1 over one second, then clears isLevelChanging.
					rollupRampSpeedCoroutine = rollupCoroutineHandler.StartCoroutine(CoroutineUtility.FloatRoutine(AnimRoutineConfigFloat.Get(startSpeed, 1f, 1f), Interpolator.Get(EaseStyle.InSine), delegate(UpdateResult<float> onUpdate)
					{
						rollupAnimRoutine.speed = onUpdate.value;
					}, delegate
					{
						isLevelChanging = false;
					}));
				}));
			}, setActive: false));
		}

		protected override IEnumerator GrowingWinStart()
		{
			FG2GameController gc = Singleton<AbstractGameController>.InstanceAs<FG2GameController>();
			// Read here on each celebration, before RollupAnimRoutine and OnRollupUpdate use it.
			maxPrize = gc.ServerData.GetCurrentPaytable().GetHighestPrizeValue();
			for (int i = 0; i < levelData.Length; i++)
			{
				levelData[i].SetEnable(value: false);
			}
			popupRoot.transform.localScale = Vector3.one;
			// Not awaited: the intro popup plays alongside the fade-in below.
			StartCoroutine(levelData[currentLevel].StartPopup());
			prizeText.transform.localScale = Vector3.one;
			if (!IsBonusPlaying())
			{
				prizeText.canvasRenderer.SetAlpha(1f);
			}
			Singleton<AbstractGameLayout>.Instance.cabinetLightController.Play("GrowingWin");
			// Fades the post-processing volumes and the canvas in together over one second.
			yield return CoroutineUtility.FloatRoutine(0f, 1f, 1f, EaseStyle.InQuart, delegate(UpdateResult<float> onUpdate)
			{
				float value = onUpdate.value;
				Volume[] array = postEffects;
				foreach (Volume volume in array)
				{
					volume.weight = value;
				}
				mainCanvasGroup.alpha = value;
			});
			// While a bonus plays, the prize text stays hidden and the overlay passes input
			// through.
			if (IsBonusPlaying())
			{
				prizeText.gameObject.SetActive(value: false);
				mainCanvasGroup.interactable = false;
				mainCanvasGroup.blocksRaycasts = false;
			}
			else
			{
				prizeText.gameObject.SetActive(value: true);
				mainCanvasGroup.interactable = true;
				mainCanvasGroup.blocksRaycasts = true;
			}
		}

		protected override IEnumerator BeforeGrowingWinRollup()
		{
			StartCoroutine(CoroutineUtility.FloatRoutine(AnimRoutineConfigFloat.Get(0f, 1f, 0.25f), Interpolator.Get(EaseStyle.InQuart), delegate(UpdateResult<float> result)
			{
				skipButtonAlpha = result.value;
			}, delegate
			{
				skipButton.Disabled = false;
			}));
			ToogleSkipButtonContext(active: true);
			yield return base.BeforeGrowingWinRollup();
		}

		protected override IEnumerator GrowingWinEnd()
		{
			// Holds the ending back while a tier change is still ramping.
			yield return waitWhileLevelChanging;
			for (int i = 0; i < levelData.Length; i++)
			{
				if (i == currentLevel)
				{
					// Snaps the current tier straight to its loop animation and hides the others,
					// which also covers a skip that cut a swap short.
					levelData[i].ForcePopupEndState();
				}
				else
				{
					levelData[i].SetEnable(value: false);
				}
			}
			Singleton<SoundManager>.Instance.StopSource(coinsSfxTimeline);
			// The final tier stays on screen for three seconds before its outro.
			yield return WaitForSecondsCustom.Get(3f);
			StartCoroutine(levelData[currentLevel].EndPopup());
			if (!IsBonusPlaying())
			{
				prizeText.CrossFadeAlpha(0f, 0.25f, ignoreTimeScale: false);
			}
			skipButton.Disabled = true;
			yield return WaitForSecondsCustom.Get(0.5f);
			this.OnGrowingWinEndFadeStarted?.Invoke();
			// Half-second fade-out of the volumes and canvas; input is blocked until the fade
			// ends.
			yield return CoroutineUtility.FloatRoutine(1f, 0f, 0.5f, EaseStyle.InQuart, delegate(UpdateResult<float> onUpdate)
			{
				float value = onUpdate.value;
				Volume[] array = postEffects;
				foreach (Volume volume in array)
				{
					volume.weight = value;
				}
				mainCanvasGroup.alpha = value;
			});
			mainCanvasGroup.interactable = false;
			mainCanvasGroup.blocksRaycasts = false;
			Singleton<AbstractGameLayout>.Instance.cabinetLightController.Play("BaseGame_Idle");
		}

		protected override IEnumerator AfterGrowingWinRollup()
		{
			// Same tier mapping as SetGrowingLevel: 0 is big, 1 is super, anything higher is mega.
			if (currentLevel == 0)
			{
				bigWinSfx?.Play();
			}
			else if (currentLevel == 1)
			{
				superWinSfx?.Play();
			}
			else
			{
				megaWinSfx?.Play();
			}
			yield break;
		}

		protected override int GetBigWinLevel(int prizeParam)
		{
			// Returns the index of the highest tier the prize reaches, or -1 below the first. With
			// a wager of 100 and a prize of 7000: 1500 passes, 6000 passes, and 10000 fails, so
			// the result is 1.
			int lvl = -1;
			for (int i = 0; i < BetMultiplierTiers.Length; i++)
			{
				if (prizeParam >= Singleton<AbstractGameController>.Instance.CurrentWager * BetMultiplierTiers[i])
				{
					lvl = i;
					continue;
				}
				// Tiers rise in value, so the first failed tier ends the search.
				break;
			}
			return lvl;
		}

		private bool IsBonusPlaying()
		{
			return FG2_BonusBase.IsPlaying;
		}

		protected override AnimRoutine RollupAnimRoutine()
		{
			// Wager and prize are both divided by 100 before they are compared with the tier
			// thresholds.
			float currentWager = Singleton<AbstractGameController>.Instance.CurrentWager / 100f;
			// Duration grows from minTime at 15x the wager to maxTime at maxPrize. With a wager of
			// 100, maxPrize 100000 and prize 50000, InverseLerp(15, 1000, 500) is about 0.49.
			float t = Mathf.Lerp(minTime, maxTime, Mathf.InverseLerp((float)BetMultiplierTiers[0] * currentWager, (float)maxPrize / 100f, (float)base.prize / 100f));
			int levels = BetMultiplierTiers.Length - 1;
			// Declared before assignment so the update delegate can pass this same routine to
			// LevelWillChange.
			AnimRoutine result = null;
			result = CoroutineUtility.FloatRoutine(AnimRoutineConfigFloat.Get(0f, 1f, t), null, delegate(UpdateResult<float> onupdate)
			{
				float value = onupdate.value;
				float num = Mathf.Lerp(0f, base.prize, value);
				float num2 = num / 100f;
				prizeText.text = ((int)num).FormatCash();
				OnRollupUpdate(value, Mathf.InverseLerp(0f, maxPrize, num));
				// Moves up at most one tier per update. With a wager of 100, tier 1 is reached
				// once the counted value is 6000 or more.
				if (currentLevel < levels && num2 >= (float)BetMultiplierTiers[currentLevel + 1] * currentWager)
				{
					currentLevel++;
					LevelWillChange(currentLevel, result);
				}
				if (value == 1f)
				{
					// Clears the running-routine reference once the count reaches its end.
					rollupRoutine = null;
				}
			});
			return result;
		}

		[System.Serializable]
		private class GrowingWinLevelSpineData
		{
			[SerializeField]
			private SkeletonGraphic skeleton;

			[SerializeField]
			private AnimationReferenceAsset inAnimation;

			[SerializeField]
			private AnimationReferenceAsset loopAnimation;

			[SerializeField]
			private AnimationReferenceAsset outAnimation;

			[SerializeField]
			private CustomAudioClip introSfx;

			[SerializeField]
			private CustomAudioClip loopSfx;

			[SerializeField]
			private CustomAudioClip outroSfx;

			protected AudioPoolObject LoopAudio;

			/// <summary>
			/// Refreshed by each PlayAnimation call so the routines can wait for the animation just
			/// started.
			/// </summary>
			private WaitForSpineAnimationComplete waitForAnimation;

			public void SetEnable(bool value)
			{
				if (skeleton != null)
				{
					skeleton.gameObject.SetActive(value);
				}
			}

			public IEnumerator StartPopup(System.Action onLoopAnimationStarted = null)
			{
				// If the skeleton or intro is missing, the callback still fires, so
				// LevelWillChange keeps going.
				if (skeleton == null || inAnimation == null)
				{
					onLoopAnimationStarted?.Invoke();
					yield break;
				}
				SetEnable(value: true);
				introSfx?.Play();
				PlayAnimation(inAnimation, loop: false);
				if (loopSfx != null)
				{
					LoopAudio = Singleton<SoundManager>.Instance.PlayTimeline(loopSfx, EAudioType.TIMELINESFX);
				}
				if (waitForAnimation != null)
				{
					yield return waitForAnimation;
				}
				// Invoked once the intro completes, just before the loop starts.
				onLoopAnimationStarted?.Invoke();
				if (loopAnimation != null)
				{
					PlayAnimation(loopAnimation, loop: true);
				}
			}

			public IEnumerator EndPopup(System.Action onEndPopupEnded = null, bool setActive = true)
			{
				// If the skeleton or outro is missing, the callback fires at once so a tier swap
				// does not stall.
				if (skeleton == null || outAnimation == null)
				{
					onEndPopupEnded?.Invoke();
					yield break;
				}
				Singleton<SoundManager>.Instance.StopSource(LoopAudio);
				outroSfx?.Play();
				PlayAnimation(outAnimation, loop: false);
				// The callback fires 0.15 s into the outro, before it finishes, so the next popup
				// can overlap it.
				yield return WaitForSecondsCustom.Get(0.15f);
				onEndPopupEnded?.Invoke();
				if (waitForAnimation != null)
				{
					yield return waitForAnimation;
				}
				// When setActive is false, the skeleton stays enabled after the outro.
				if (setActive)
				{
					SetEnable(value: false);
				}
			}

			/// <summary>
			/// Shows the loop pose directly, with no intro or sound.
			/// </summary>
			public void ForcePopupEndState()
			{
				if (skeleton == null || loopAnimation == null)
				{
					return;
				}
				SetEnable(value: true);
				PlayAnimation(loopAnimation, loop: true);
			}

			private void PlayAnimation(Spine.Animation asset, bool loop)
			{
				if (skeleton == null || asset == null)
				{
					return;
				}
				// Both the popup and its wait use track 0, replacing whatever played there.
				skeleton.AnimationState.SetAnimation(0, asset, loop);
				TrackEntry entry = skeleton.AnimationState.GetCurrent(0);
				waitForAnimation = entry != null ? new WaitForSpineAnimationComplete(entry, false) : null;
			}
		}
	}
}
