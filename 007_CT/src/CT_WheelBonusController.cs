using core.models;
using System.Collections;
using System.Linq;
using DG.Tweening;
using Spine.Unity;
using TMPro;
using UnityEngine;

namespace CT
{
	/// <summary>
	/// Runs one bonus of up to three wheels in a fixed order: cash value, then multiplier, then
	/// jackpot. Each freeplay entry of the ticket drives exactly one spin, and only its first prize
	/// is read.
	/// </summary>
	public class CT_WheelBonusController : CT_BonusBase
	{
		[Header("General")]
		[SerializeField] private GameObject[]				wheelFeatureGOs;
		[SerializeField] private CT_WheelController[]		wheelControllers;
		[SerializeField] private CT_Grid					baseGrid;							// Instance of the base grid.
		[SerializeField] private GameObject					playGroupGO;						// Contains all the wheel play related gameobjects.

		[Header("BangUp Setting")]
		[SerializeField] private TextMeshPro				jackpotBangUpText;					// Flying jackpot prize text.
		[SerializeField] private TextMeshPro				jackpotTargetText;					// jackpot prize text to hide and add flying jackpot prize to.
		[SerializeField] private TextMeshPro				prizeText;							// Text containing updated prize.
		[SerializeField] private TextMeshPro				cashValueText;						// infoPanel.winText.
		[SerializeField] private Transform					targetTransform;					// WinText's transform.
		[SerializeField] private Transform					defaultPrizeTextTransform;			// Prize display text.
		[SerializeField] private Transform					multiplierTextTransform;            // Prize display text.
		[SerializeField] private Transform					defaultCashWinTextTransform;		// Cash value display text.

		[Header("Misc")]
		[SerializeField] private JackpotMeterHandler[]		jackpotMeterHandlers;

		[Header("Time Config")]
		[SerializeField] private float						waitForIntroPopup;					// How much time to wait before showing the intro popup.
		[SerializeField] private float						waitBeforeFirstSpin;				// Time to wait between before the bonus mode starts.
		[SerializeField] private float						waitOnNormalWin;					// Time to wait after displaying a normal win on the display.
		[SerializeField] private float						waitOnLevelUpWin;					// Time to wait after displaying a level up win on the display.
		[SerializeField] private float						waitForColorToSet;					// Time to wait before the color is set on the display.
		[SerializeField] private float						jackpotAddDelay;					// Time difference between incoming jackpot values being added to the display.
		[SerializeField] private float						moveDuration;						// Duration after which the value is either added or moved on the display.

		[Header("Audio Clip")]
		[SerializeField] private CustomAudioClip			wheelSpinAudioClip;
		[SerializeField] private CustomAudioClip			wheelWinAudioClip;
		[SerializeField] private CustomAudioClip			wheelStopAudioClip;
		[SerializeField] private CustomAudioClip			wheelPooperAudioClip;
		[SerializeField] private CustomAudioClip			merge1AudioClip;
		[SerializeField] private CustomAudioClip			merge2AudioClip;

		public	int			MultipliedValue					{ get; private set; }
		public	int			CurrentPrizeValue				{ get; private set; }
		public	PrizeKind	CurrentPrizeKind				{ get; private set; }

		public CustomAudioClip WheelSpinAudioClip => wheelSpinAudioClip;
		public CustomAudioClip WheelStopAudioClip => wheelStopAudioClip;
		public CustomAudioClip WheelWinAudioClip => wheelWinAudioClip;
		public CustomAudioClip WheelPooperAudioClip => wheelPooperAudioClip;

		private TicketFreePlayEntryModel[]			freeplaysData;						// All the Freeplay data received from the backend.
		private Vector3								defaultJackpotPrizeTextPos;			// Stored position whenever jackpot prize moments in the animation.
		private Coroutine							introPopupCRT;						// Coroutine that shows the intro popup.
		private int									cashWin;
		private int									multipliedValue;
		private int									jackpotValue;
		private int									currentPlayCount;					// Store the current freespin index.
		private int									currentPrizeWin;					// Stores the current win to display on the info panel.
		private readonly int						totalPlays;							// Total freespins.
		private WheelType							currentWheelType;					// Cash Value, Multiplier or Jackpot wheel.

		private readonly PrizeKind[]				jackpotPrizeKinds = { PrizeKind.Mini, PrizeKind.Minor, PrizeKind.Major, PrizeKind.Grand };


		[Header("Merge")]
		[SerializeField] private SkeletonAnimation Combine_Wedge;
		[SerializeField] private SkeletonAnimation Combine_WedgeVfx;
		[SerializeField] private AnimationReferenceAsset combine_Wedge_intro_Anim;
		[SerializeField] private AnimationReferenceAsset combine_Wedge_Anim;
		[SerializeField] private AnimationReferenceAsset combine_WedgeVfx_Anim;
		[SerializeField] private TMP_Text combine_Text;
		[SerializeField] private Transform combine_Text_Transform;

		[SerializeField] private GameObject combine_Wedge_Overlay;

		public override void Setup()
		{
			base.Setup();

			// Hidden for the whole bonus and shown again in the transition out.
			playGroupGO.SetActive(false);
			SetJackpotTextsOnSetup();

			freeplaysData			= m_GridData.currentTicket.play.freeplays;
			currentWheelType		= WheelType.CASH_VALUES;
			CurrentPrizeKind		= PrizeKind.NONE;
			currentPlayCount		= 0;
			currentPrizeWin			= 0;
			cashWin					= 0;
			multipliedValue			= 0;
			MultipliedValue			= 0;
			jackpotValue			= 0;
			CurrentPrizeValue		= 0;

			// Removed again in Skip, so a second press does not run Skip twice.
			infoPanel.OnSkipButtonPressed += Skip;
			// Stays disabled until the first-spin wait in MainRoutine is over.
			infoPanel.SkipButton.Disabled = true;
			infoPanel.SetTotalPlays(totalPlays);
			infoPanel.SetPlay(0);
			infoPanel.SetTotalWin(0);

			prizeText.transform.localPosition = defaultPrizeTextTransform.localPosition;
			cashValueText.transform.localPosition = defaultCashWinTextTransform.localPosition;

			prizeText.text				= string.Empty;
			cashValueText.text			= string.Empty;
			cashValueText.enabled		= false;

			combine_Text.text = string.Empty;


			//// Set the prize values on the jackpot meters.
			SetJackpotValues();

			//// Segment setup.
			SetWheelSegment(freeplaysData[0].play.symbols[0], WheelType.CASH_VALUES);
			// Setup reads the first two freeplay entries directly, so the ticket must hold at
			// least two of them. The cash wheel takes its segments from entry 0 and the multiplier
			// wheel from entry 1. The jackpot wheel's segments are not set here.
			SetWheelSegment(freeplaysData[1].play.symbols[0], WheelType.MULTIPLIERS);
			SetSegmentsStaticAnim();

			//// Overlay setup.
			SetWheelOverlay(WheelType.MULTIPLIERS, true);
			SetWheelOverlay(WheelType.JACKPOTS, true);
			SetWheelOverlay(WheelType.CASH_VALUES, false);

			if (Combine_Wedge.AnimationState != null && Combine_WedgeVfx.AnimationState != null)
			{
				Combine_Wedge.AnimationState.SetEmptyAnimations(0);
				Combine_WedgeVfx.AnimationState.SetEmptyAnimations(0);
			}

			combine_Wedge_Overlay.SetActive(false);

		}

		protected override IEnumerator MainRoutine()
		{
			yield return new WaitForSeconds(waitBeforeFirstSpin);

			infoPanel.SkipButton.Disabled = false;

			for (int i = 0; i < freeplaysData.Length; i++)
			{
				TicketFreePlayEntryModel data	= freeplaysData[i];
				CurrentPrizeKind				= GetCurrentWinPrizeType(data.play.prizes[0].kind);
				CurrentPrizeValue				= data.play.prizes[0].prize;
				currentPlayCount++;

				infoPanel.SetPlay(currentPlayCount);

				//// Spin the wheel.
				yield return StartWheelSpin();

				//// to refresh game stats
				Singleton<AbstractGameController>.Instance.TakeGameRecall("Wheel Spin Ended", 0);

				//// Set the win values, ure merg existing values, etc.
				yield return SetWinnings();

				// On Exit the wheel type stays where it is and the loop goes on, so any later
				// entries spin the same wheel again. A kind that parses to NONE still advances the
				// wheel.
				if(CurrentPrizeKind != PrizeKind.Exit && currentWheelType != WheelType.JACKPOTS)
				{
					SetWheelOverlay(currentWheelType, true);
					// Moving to the next wheel relies on CASH_VALUES, MULTIPLIERS and JACKPOTS
					// being consecutive enum values. The JACKPOTS check above keeps the type from
					// stepping past the last wheel.
					currentWheelType += 1;
					SetWheelOverlay(currentWheelType, false);
					yield return new WaitForEndOfFrame();
				}
			}

			//// Update final wins.
			yield return UpdateWinnings();

			// Disabled once the spins are done, so Skip cannot start a second end routine.
			infoPanel.SkipButton.Disabled = true;
			infoPanel.SetTotalWin(prize);
			// Stops the end routine that Skip may have started before this one runs its own.
			if (endBonusCoroutine != null)
			{
				StopCoroutine(endBonusCoroutine);
			}

			//// End Scene.
			yield return StartCoroutine(EndRoutine());
		}

		protected override IEnumerator TransitionInRoutineInternal()
		{
			bool popupComplete = false;
			// The base grid merge must finish before the popup and the wheels appear.
			yield return baseGrid.MergeWheelBonusSymbols();
			//// Show intro Popup.
			SetWheelOverlay(WheelType.MULTIPLIERS, false);
			SetWheelOverlay(WheelType.JACKPOTS, false);
			SetWheelOverlay(WheelType.CASH_VALUES, false);

			// Keeps only one intro popup coroutine running.
			if (introPopupCRT != null)
			{
				StopCoroutine(introPopupCRT);
			}

			introPopupCRT = StartCoroutine(ShowIntroPopup(1, () => { popupComplete = true;}));
			SetDarkStateOnBaseGridSlots(true);
			SetWheelFeatureGameobjectActiveState(true);
			SetBaseGameActiveState(false);
			SetBonusRendering(true);

			yield return new WaitUntil(() => popupComplete);
			// After the popup only the cash wheel is left uncovered, which matches the state Setup
			// leaves.
			SetWheelOverlay(WheelType.MULTIPLIERS, true);
			SetWheelOverlay(WheelType.JACKPOTS, true);
			SetWheelOverlay(WheelType.CASH_VALUES, false);

			yield return null;
		}

		protected override IEnumerator TransitionOutRoutineInternal()
		{
			//// Show Prize Popup.
			growingWinParent_RectT.anchoredPosition = featureGrowingWinPos;
			yield return PlayPrizePopup(prize);

			//// Activate transition.
			PlayTransition();
			// The base game is switched back on only after the transition covers the screen.
			yield return new WaitForSeconds(waitForTransitionToCoverScreen);

			//// Disable button based wheel gameobjects.
			SetWheelFeatureGameobjectActiveState(false);

			//// Enable base game gameobjects.
			SetBaseGameActiveState(true);
			SetBonusRendering(false);

			playGroupGO.SetActive(true);
			//// Wait for transition to finish
			yield return new WaitForSeconds(transitionDuration);
			growingWinParent_RectT.anchoredPosition = defaultGrowingWinPos;
		}

		protected override IEnumerator EndRoutine()
		{
			// The base end routine runs inside this one, so stopping its handle stops it.
			yield return base.EndRoutine();
		}

		protected override void Skip()
		{
			base.Skip();
			infoPanel.OnSkipButtonPressed -= Skip;
			WheelSpinOnSkip();
			infoPanel.SetTotalWin(prize);
			if (endBonusCoroutine != null)
			{
				StopCoroutine(endBonusCoroutine);	
			}
			endBonusCoroutine = StartCoroutine(EndRoutine());
		}

		#region WheelBonus Specific

		private void SetDarkStateOnBaseGridSlots(bool darken)
		{
			if (baseGrid == null)
				return;

			for (int i = 0; i < baseGrid.slotsList.Count; i++)
			{
				baseGrid.slotsList[i].Darken(darken, false);
			}
		}

		private IEnumerator SetWinnings()
		{
			if (CurrentPrizeKind == PrizeKind.Exit)
			{
				yield break;
			}

			switch (currentWheelType)
			{
				case WheelType.CASH_VALUES:
					if (CurrentPrizeKind == PrizeKind.CASH_WIN)
					{
						cashWin = CurrentPrizeValue;
					}
					break;


				//// Cash Colors, Rainbow Colors
				case WheelType.MULTIPLIERS:
					if (CurrentPrizeKind == PrizeKind.Multiplier)
					{
						// The multiplier is applied to the cash won on the first wheel, for
						// example 250 × 3 = 750. If the cash wheel paid nothing, cashWin is 0 and
						// so is the product.
						multipliedValue = CurrentPrizeValue * cashWin;

						Transform FX_pos = combine_Text_Transform;
						//// Move Cash Value below Multiplied Value.
						cashValueText.text		= PulltabsUtility.FormatCash(cashWin);
						cashValueText.enabled	= true;
						prizeText.transform.position = multiplierTextTransform.position;
						prizeText.text			= PulltabsUtility.FormatCash(CurrentPrizeValue);
						prizeText.transform.DOMove(FX_pos.position, moveDuration);
						// Both texts fly to the merge point with the same duration, so waiting on
						// the cash tween alone covers both.
						var moveca = cashValueText.transform.DOMove(FX_pos.position, moveDuration);

						Combine_Wedge.AnimationState.SetAnimation(0, combine_Wedge_intro_Anim, false);
						yield return moveca.WaitForCompletion();
						merge1AudioClip?.Play(); //Play Merge FX

						// After the merge the cash wheel's child shows the combined value and the
						// multiplier wheel's child is hidden. UpdateWinnings re-enables the
						// multiplier child only when a jackpot follows.
						cashValueText.enabled = false;
						prizeText.text = string.Empty;
						SetChildActiveState(true, WheelType.CASH_VALUES);
						SetChildActiveState(false, WheelType.MULTIPLIERS);

						Combine_Wedge.AnimationState.SetAnimation(0, combine_Wedge_Anim, false);
						Combine_WedgeVfx.AnimationState.SetAnimation(0, combine_WedgeVfx_Anim, true);


						combine_Text.text = PulltabsUtility.FormatCash(multipliedValue);
						// A fixed hold for the merge animation, not taken from the time config.
						yield return new WaitForSeconds(1.2f);
					}
					break;

				//// Jackpot Bangup.
				case WheelType.JACKPOTS:
					// Only Mini, Minor, Major and Grand take part in the bang-up; any other kind
					// on this wheel stores no jackpot.
					if (jackpotPrizeKinds.Contains(CurrentPrizeKind))
					{
						jackpotValue	= CurrentPrizeValue;
						yield return JackpotBangUpRoutine();
					}
					break;
			}
		}

		private IEnumerator JackpotBangUpRoutine()
		{
			// If no meter matches the kind, the bang-up is skipped. jackpotValue is already set,
			// though, so UpdateWinnings still adds it to the total.
			JackpotMeterHandler jackpotMeter	= GetJackpotMeterHandler(CurrentPrizeKind);
			if (jackpotMeter == null)
			{
				yield break;
			}

			// The target text gets its value now but stays hidden until the flying copy lands on
			// it.
			jackpotTargetText.text					= PulltabsUtility.FormatCash(jackpotValue);
			jackpotBangUpText.text					= PulltabsUtility.FormatCash(this.jackpotValue);
			jackpotBangUpText.transform.position	= jackpotMeter.jackpotValueText.transform.position;
			jackpotBangUpText.enabled				= true;
			yield return new WaitForEndOfFrame();

			var moveTween = jackpotBangUpText.transform.DOMove(jackpotTargetText.transform.position, moveDuration);
			yield return moveTween.WaitForCompletion();

			//// Hide the value to show the jackpot prize again after the animation is complete.
			SetChildActiveState(false, WheelType.JACKPOTS);
			jackpotTargetText.enabled					= true;
			jackpotBangUpText.enabled					= false;
			// Kept so UpdateWinnings can put the jackpot text back after it is reused as the
			// flight start.
			defaultJackpotPrizeTextPos					= jackpotTargetText.transform.localPosition;
			yield return new WaitForSeconds(moveDuration);

			SetWheelOverlay(currentWheelType, true);
		}

		/// <summary>
		/// Builds the final total from what the wheels stored. Cash alone gives the cash value.
		/// Cash plus a multiplier gives the multiplied value, which already includes the cash. All
		/// three give multiplied plus jackpot. Any other mix, such as a jackpot with no multiplied
		/// value, moves nothing, and the panel keeps its last total.
		/// </summary>
		private IEnumerator UpdateWinnings()
		{
			//// partial multi
			prizeText.text = string.Empty;
			currentPrizeWin = 0;

			if(cashWin > 0 && multipliedValue == 0 && jackpotValue == 0)
			{
				currentPrizeWin = cashWin;
				prizeText.text = PulltabsUtility.FormatCash(currentPrizeWin);
				yield return SetWinningsOnInfoPanel();
				prizeText.text = string.Empty;
				SetSegmentsStaticAnim();
			}
			else if(cashWin > 0 && multipliedValue > 0 && jackpotValue == 0)
			{
				currentPrizeWin = multipliedValue;
				prizeText.text = PulltabsUtility.FormatCash(currentPrizeWin);
				yield return SetWinningsOnInfoPanel();
				Combine_WedgeVfx.AnimationState.SetEmptyAnimations(0);

				prizeText.text = string.Empty;
				SetSegmentsStaticAnim();
				combine_Wedge_Overlay.SetActive(true);
			}
			//// full multi
			else if(cashWin > 0 && multipliedValue > 0 && jackpotValue > 0)
			{
				currentPrizeWin = multipliedValue;
				prizeText.text = PulltabsUtility.FormatCash(currentPrizeWin);
				yield return SetWinningsOnInfoPanel();
				Combine_WedgeVfx.AnimationState.SetEmptyAnimations(0);
				SetChildActiveState(true, WheelType.MULTIPLIERS);

				SetPointerEnableState(false, WheelType.MULTIPLIERS);

				combine_Wedge_Overlay.SetActive(true);

				//// Set the prize based cash value to the sum of both wheels.
				currentPrizeWin	= multipliedValue + jackpotValue;
				// The flying text carries only the jackpot part and starts from the jackpot text,
				// while the panel is set to the full sum when it lands.
				prizeText.text	= PulltabsUtility.FormatCash(jackpotValue);
				prizeText.transform.position = jackpotTargetText.transform.position;
				jackpotTargetText.text = string.Empty;
				jackpotTargetText.transform.localPosition = defaultJackpotPrizeTextPos;

				yield return SetWinningsOnInfoPanel();
				SetSegmentsStaticAnim();
				SetChildActiveState(true, WheelType.JACKPOTS);
				prizeText.text = string.Empty;
			}
		}

		private IEnumerator SetWinningsOnInfoPanel()
		{
			// The total panel changes only after the flight ends. Each call takes about 1.5 ×
			// moveDuration.
			yield return new WaitForSeconds(moveDuration / 2f);
			var moveTween = prizeText.transform.DOLocalMove(targetTransform.localPosition, moveDuration);
			yield return moveTween.WaitForCompletion();

			infoPanel.SetTotalWin(currentPrizeWin);
			prizeText.text = string.Empty;
		}

		#endregion

		#region Wheel Function Calls

		private void SetWheelSegment(string[] data, WheelType wheelType)
		{
			if (data == null)
			{
				Debug.LogError("[CT_WheelBonus] Data to set inner wheel is null.");
				return;
			}

			CT_WheelController setWheel	= GetWheelController(wheelType);
			if (setWheel == null)
			{
				Debug.LogError("[CT_WheelBonus] Unable to fetch wheel to set segments.");
				return;
			}

			setWheel.SetWheelSegment(data);
		}

		private void WheelSpinOnSkip()
		{
			CT_WheelController wheelController	= GetWheelController(currentWheelType);
			if (wheelController == null)
			{
				Debug.LogError("[CT_WheelBonus] Unable to fetch wheel to skip.");
				return;
			}
			
			wheelController.OnSkip();
		}

		private void SetWheelOverlay(WheelType type, bool overlayState)
		{
			CT_WheelController wheel	= GetWheelController(type);
			if(wheel != null)
			{
				wheel.SetOverlayActiveState(overlayState);
			}
		}

		/// <summary>
		/// Hide/Show the text. Used when the text animates on the wheel.
		/// </summary>
		/// <param name="enable">Active state to set on the wheel's child.</param>
		/// <param name="type">Wheel type</param>
		private void SetChildActiveState(bool enable, WheelType type)
		{
			CT_WheelController wheel	= GetWheelController(type);
			if (wheel != null)
			{
				wheel.SetChildActiveState(enable);
				return;
			}

			Debug.LogError("[CT_WheelBonusController] Unable to fetch wheel to show multiplied value");
		}

		private void SetPointerEnableState(bool enable, WheelType prizeType)
		{
			CT_WheelController wheel	= GetWheelController(prizeType);
			if (wheel != null)
			{
				wheel.SetPointerState(enable);
				return;
			}

			Debug.LogError("[CT_WheelBonusController] Unable to fetch wheel to show multiplied value");
		}

		private IEnumerator StartWheelSpin()
		{
			CT_WheelController wheelController	= GetWheelController(currentWheelType);
			if (wheelController == null)
			{
				Debug.LogError("[CT_WheelBonus] Unable to fetch wheel to spin.");
				yield break;
			}

			//// Start the wheel spin, after wheel stops, start the pointer spin.
			yield return wheelController.RotateWheel();
		}

		private void SetWheelFeatureGameobjectActiveState(bool enable)
		{
			if(wheelFeatureGOs != null)
			{
				foreach (var item in wheelFeatureGOs)
				{
					item.SetActive(enable);
				}
			}
		}

		private void SetJackpotTextsOnSetup()
		{
			jackpotBangUpText.enabled		= false;
			jackpotTargetText.enabled		= false;
			jackpotBangUpText.text			= string.Empty;
			jackpotTargetText.text			= string.Empty;
		}

		private void SetSegmentsStaticAnim()
		{
			foreach (var item in wheelControllers)
			{
				item.SetSegmentStaticAnim();
			}
		}

		private void SetJackpotValues()
		{
			foreach (var item in jackpotMeterHandlers)
			{
				// Meter values scale with the wager over 100, for example a prize of 1000 at wager
				// 25 shows 250. Mathf.RoundToInt rounds exact halves to the even integer.
				int calc	= Mathf.RoundToInt(item.jackpotPrize * (gameController.CurrentWager / 100f));
				item.jackpotValueText.text = PulltabsUtility.FormatCash(calc);
			}
		}

		/// <summary>
		/// Returns the current wheel's prize based on the response.
		/// </summary>
		/// <param name="kind">String containing kinds of prize from server.</param>
		/// <returns></returns>
		private PrizeKind GetCurrentWinPrizeType(string kind)
		{
			// The parse is case-sensitive. Unrecognised kinds become NONE, which none of the
			// SetWinnings cases acts on.
			if (System.Enum.TryParse<PrizeKind>(kind, out var data))
			{
				return data;
			}

			return PrizeKind.NONE;
		}

		private CT_WheelController GetWheelController(WheelType type)
		{
			// Returns the first controller of that type, or null if there is none. Callers log the
			// problem and skip their step.
			return wheelControllers.FirstOrDefault(s => s.WheelType == type);
		}

		private JackpotMeterHandler GetJackpotMeterHandler(PrizeKind kind)
		{
			return jackpotMeterHandlers.FirstOrDefault(j => j.PrizeKind == kind);
		}

		#endregion
	}
}
