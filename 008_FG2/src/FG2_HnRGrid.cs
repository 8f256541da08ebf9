/*
 * Reveals the hold-and-respin grid, five slot indices per step, and leaves slots in the
 * controller's StickyCoin set untouched during reveals. SetGridEqualToFirstSpin loads the first
 * play's symbols and registers sticky symbols in StickyCoin. SetHnRToLastPlay stops any reveal and
 * places a final layout at once. Jackpot symbols show a value of 0 instead of their prize in every
 * path that highlights values.
 */
using System.Collections;
using System.Linq;
using _Core._Scripts.Utility;
using UnityEngine;

namespace FG2
{
	public class FG2_HnRGrid : FG2_Grid
	{
		[SerializeField]
		protected FG2_HnRBonus HnRController;

		private const int FRONT_LAYER_ORDER = 50;

		private const int DEAFULT_LAYER_ORDER = 5;

		/// <summary>
		/// Each step lists five slot indices spaced five apart, covering all 25 slots in order
		/// across the five steps.
		/// </summary>
		protected override int[][] defaultRevealSlotSteps { get; } = new int[5][]
		{
			new int[5] { 0, 5, 10, 15, 20 },
			new int[5] { 1, 6, 11, 16, 21 },
			new int[5] { 2, 7, 12, 17, 22 },
			new int[5] { 3, 8, 13, 18, 23 },
			new int[5] { 4, 9, 14, 19, 24 }
		};

		protected override IEnumerator RevealIn_Routine()
		{
			InvokeRevealSymbolsInStartedEvent();
			int revealSteps = defaultRevealSlotSteps.Length;
			for (int revealStep = 0; revealStep < revealSteps; revealStep++)
			{
				int[] reelSlotsIndexList = defaultRevealSlotSteps[revealStep];
				for (int n = 0; n < reelSlotsIndexList.Length; n++)
				{
					int index = reelSlotsIndexList[n];
					FG2_GridSlot slot = slots[index] as FG2_GridSlot;
					// The reveal animation is assigned to every slot, including sticky ones that
					// are not re-shown.
					slot.GetSlotSymbol<FG2_GridSlotSymbolBase>().revealInAnimationBehaviour = GetSlotAnimationInBehaviour();
					if (!HnRController.StickyCoin.Contains(slot))
					{
						// The argument is true only when the symbol is not one that sticks.
						slot.AppearForHnR(!HnRController.SymbolsToStick.Contains(slot.Symbol));
						// Sticky slots raised to 50 keep their order.
						slot.SetSortingOrder(DEAFULT_LAYER_ORDER);
					}
				}
				// One stop sound per step, so the clip array needs at least five entries.
				m_reelStopCustomAudioClipSFX[revealStep].Play();
				OnRevealInStep(revealStep, reelSlotsIndexList);
				// Whether a pause follows each step is up to WaitForRevealStep.
				if (WaitForRevealStep(revealStep, defaultRevealSlotSteps))
				{
					yield return WaitForSecondsCustom.Get(GetRevealInColumnInterval());
				}
			}
			yield return waitSymbolsAppearing;
			InvokeRevealSymbolsInEndedEvent();
		}

		protected override IEnumerator RevealOut_Routine()
		{
			InvokeRevealSymbolsOutStartedEvent();
			// Every step is hidden in the same frame, with no pause between steps.
			for (int revealStep = defaultRevealSlotSteps.Length, i = 0; i < revealStep; i++)
			{
				int[] reelSlotsIndexList = defaultRevealSlotSteps[i];
				for (int j = 0; j < reelSlotsIndexList.Length; j++)
				{
					int index = reelSlotsIndexList[j];
					FG2_GridSlot slot = slots[index] as FG2_GridSlot;
					slot.GetSlotSymbol<FG2_GridSlotSymbolBase>().revealOutAnimationBehaviour = revealOutAnimationBehaviour;
					if (!HnRController.StickyCoin.Contains(slot))
					{
						slot.HideForHnR();
						slot.SetSortingOrder(5);
					}
				}
				OnRevealOutStep(i, reelSlotsIndexList);
			}
			yield return waitSymbolsHiding;
			// Delay from the Grid settings, 0 if unset.
			yield return WaitForSecondsCustom.Get(AbstractGameController.GetFloatSetting("Grid", "RevealOutEndDelay", 0));
			InvokeRevealSymbolsOutEndedEvent();
		}

		protected override void SetSymbolValues()
		{
			if (base.currentData.hasSymbolValues)
			{
				for (int i = 0; i < slotsList.Count; i++)
				{
					FG2_GridSlot slot = slotsList[i] as FG2_GridSlot;
					// Jackpot symbols keep their jackpot look instead of a value highlight.
					if (!HnRController.JackpotSymbols.Contains(slot.Symbol))
					{
						slot.HighlightSlot(base.currentData.symbolValues[i]);
					}
				}
			}
		}

		protected override IEnumerator Reveal_Routine()
		{
			yield return BeforeRevealOutRoutine?.Invoke();
			yield return RevealOut_Routine();
			// With no current data, only the hide half runs and EndReveal is not called.
			if (base.currentData != null)
			{
				SetSymbols(base.currentData.symbols);
				yield return BeforeRevealInRoutine?.Invoke();
				yield return RevealIn_Routine();
				yield return AfterRevealInRoutine?.Invoke();
				yield return WaitForSecondsCustom.Get(AbstractGameController.GetFloatSetting("Grid", "RevealEndDelay", 0));
				EndReveal();
			}
		}

		public void SetHnRToLastPlay(SymbolType[] symbols, int[] values, System.Action onEndReveal)
		{
			// Stopping a running reveal calls EndReveal for it before the grid is overwritten.
			if (revealRoutine != null)
			{
				StopCoroutine(revealRoutine);
				EndReveal();
			}
			// symbols and values must hold an entry for each of the 25 indices in the steps.
			int revealSteps = defaultRevealSlotSteps.Length;
			for (int revealStep = 0; revealStep < revealSteps; revealStep++)
			{
				int[] array = defaultRevealSlotSteps[revealStep];
				foreach (int slot in array)
				{
					int val = values[slot];
					SymbolType symbol = symbols[slot];
					slotsList[slot].SetSymbol(symbol);
					if (HnRController.JackpotSymbols.Contains(symbol))
					{
						val = 0;
					}
					(slotsList[slot] as FG2_GridSlot).HighlightSlot(val);
					// AppearRaw shows each slot without the staged reveal, and onEndReveal fires
					// in the same call.
					slotsList[slot].AppearRaw();
				}
			}
			onEndReveal?.Invoke();
		}

		public void SetGridEqualToFirstSpin(FG2_FreeplaysData data)
		{
			// Only the first play is used.
			AbstractGridData firstPlay = data.plays[0];
			startingSymbols = firstPlay.symbols.ToList();
			for (int i = 0; i < slotsList.Count; i++)
			{
				FG2_GridSlot slot = slotsList[i] as FG2_GridSlot;
				SymbolType symbolInSlot = firstPlay.symbols[i];
				slot.SetSymbol(symbolInSlot);
				slot.ShowPrize(0);
				// Sticky symbols get a zero prize reset and are added to StickyCoin, so later
				// reveals skip them.
				if (HnRController.SymbolsToStick.Contains(symbolInSlot))
				{
					slot.SetSymbol(symbolInSlot);
					slot.ShowPrize(0);
					if (firstPlay.symbolValues[i] > 0)
					{
						slot.HighlightSlot(firstPlay.symbolValues[i]);
						// A jackpot's positive value is overwritten with 0 right after it is
						// shown.
						if (HnRController.JackpotSymbols.Contains(symbolInSlot))
						{
							slot.HighlightSlot(0);
						}
						// Only sticky slots with a positive value are raised to the front layer
						// order 50.
						slot.SetSortingOrder(50);
					}
					if (HnRController.JackpotSymbols.Contains(symbolInSlot))
					{
						slot.SetJackpot(symbolInSlot);
					}
					HnRController.StickyCoin.Add(slot);
				}
			}
		}
	}
}
