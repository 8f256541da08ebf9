/*
 * Runs the reveal of a slot-style symbol grid. When a ticket arrives, the grid stores the data,
 * sets the symbols and resets slot focus, may play a bonus excitement animation, and then reveals
 * the grid column by column using defaultRevealSlotSteps. RevealIn_Routine gives every slot symbol
 * the grid's animation behaviours and then takes the expectation path. In that path,
 * RevealInExpectation_Routine starts overlapping UpdateExpectationStatus and
 * ColumnExpectation_Routine coroutines, and they share activeExpectations, slotsToStopExpectation
 * and revealedSoaringWildsSlots. When the server reports a ticket failure, the grid returns to
 * startingSymbols after a delay and turns the main buttons back on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using _Core._Scripts.Utility;
using Spine;
using Spine.Unity;
using XR;

namespace XR
{
	public class XR_Grid : XR_GridBase<XR_GridSlotBase>
	{
		/// <summary>
		/// Given to every slot symbol in RevealIn_Routine, together with the reveal-in and
		/// reveal-out behaviours.
		/// </summary>
		[SerializeField]
		private XR_ExpectationAnimationBehaviour expectationAnimationBehaviour;
		/// <summary>
		/// Read by slot index in ResetGridSymbols and InitGridSymbols, so it needs at least
		/// slots.Count entries.
		/// </summary>
		public List<SymbolType> startingSymbols = new List<SymbolType>();

		/// <summary>
		/// Used as the reveal-out curve when ChangeRevealCurves(false) is called.
		/// </summary>
		[SerializeField]
		private AnimationCurve collectorCoinRevealOutAnimationCurve;

		/// <summary>
		/// Holds the inspector values read in Start, so ChangeRevealCurves(true) can put them back
		/// after a collector-coin reveal.
		/// </summary>
		private float baseGameRevealInAnimationBounceTime;
		private AnimationCurve baseGameRevealOutAnimationCurve;
		/// <summary>
		/// Set to true when the reveal reaches the first expectation column. From then on, each
		/// later column is revealed by ColumnExpectation_Routine instead of appearing directly.
		/// </summary>
		private bool IsExpecting;
		
		/// <summary>
		/// Waited twice in InitGridSymbols: once before the reset and once before the buttons come
		/// back. A value of 0.5 gives the buttons back one second after the failure.
		/// </summary>
		[SerializeField]
		private float gridResetDelay;
		/// <summary>
		/// Stored so that a second failure stops the pending reset instead of running two resets at
		/// once.
		/// </summary>
		private Coroutine gridResetRoutine;

		/// <summary>
		/// Counts the SoaringWild symbols revealed so far in the expectation reveal. When it
		/// reaches 6 or more, UpdateExpectationStatus drops Wild expectations.
		/// </summary>
		private int revealedSoaringWildsSlots;

		/// <summary>
		/// Filled by UpdateExpectationStatus, read by ColumnExpectation_Routine, and cleared at the
		/// start of every reveal step.
		/// </summary>
		private readonly List<XR_GridSlot> slotsToStopExpectation = new List<XR_GridSlot>();


		public bool bypassAnticipation;
		public bool bypassExpectation;
		/// <summary>
		/// The base values are cached after base.Start. If ChangeRevealCurves(true) ran before
		/// Start, it would apply the default zero and null values.
		/// </summary>
		protected override void Start()
		{
			base.Start();
			OnRevealSymbolsOutStartedEvent += PlayRevealOutSfx;
			OnRevealSymbolsInStartedEvent += SetSymbolValues;
			ResetGridSymbols();
			baseGameRevealInAnimationBounceTime = revealInAnimationBehaviour.OverShootDuration;
			baseGameRevealOutAnimationCurve = revealOutAnimationBehaviour.Curve;
		}

		/// <summary>
		/// Subscribed only while the grid is enabled, so a disabled grid does not reset on a ticket
		/// failure.
		/// </summary>
		private void OnEnable()
		{
			XRGameController.OnServerTicketFail += SetInitSymbol;
		}
		private void OnDisable(){
			XRGameController.OnServerTicketFail -= SetInitSymbol;
		}

		/// <summary>
		/// Sets the starting symbols without resetting animations or prizes. Start calls it to show
		/// the initial grid.
		/// </summary>
		public void ResetGridSymbols()
		{
			for (int i = 0; i < slots.Count; i++)
			{
				slots[i].SetSymbol(startingSymbols[i]);
			}
		}

		private void SetInitSymbol(){
			if (gridResetRoutine != null){
				StopCoroutine(gridResetRoutine);
			}
			gridResetRoutine = StartCoroutine(InitGridSymbols());
		}
		/// <summary>
		/// Restores each slot's starting symbol, resets its animation, re-centres the symbol and
		/// hides its prize. The second wait keeps input locked until the reset has been visible for
		/// gridResetDelay.
		/// </summary>
		private IEnumerator InitGridSymbols()
		{
			yield return new WaitForSeconds(gridResetDelay);
			for (int i = 0; i < slots.Count; i++)
			{
				slots[i].SetSymbol(startingSymbols[i]);
				slots[i].ResetAnimation();
				slots[i].SlotSymbol.transform.localPosition = Vector3.zero;
				((XR_GridSlot)slots[i]).ShowPrize(0, false);
			}
			yield return new WaitForSeconds(gridResetDelay);
			MainButtonBar.instance.ToggleButtons(true);
		}

		/// <summary>
		/// Subscribed to the reveal-in start. symbolValues is read by slotsList index, so it needs
		/// at least slotsList.Count entries when hasSymbolValues is set.
		/// </summary>
		protected virtual void SetSymbolValues()
		{
			if (currentData.hasSymbolValues)
			{
				for (int i = 0; i < slotsList.Count; i++)
				{
					((XR_GridSlot)slotsList[i]).HighlightSlot(currentData.symbolValues[i]);
				}
			}
			else
			{
				for (int i = 0; i < slotsList.Count; i++)
				{
					((XR_GridSlot)slotsList[i]).ShowPrize(0, false);
				}
			}
		}

		/// <summary>
		/// Called from OnTicketArrival after the new symbols are set, so that every slot starts the
		/// reveal with SetFocused(true, false).
		/// </summary>
		public void SetFocusedReset()
		{
			for (int i = 0; i < slotsList.Count; i++)
			{
				((XR_GridSlot)slotsList[i]).SetFocused(true, false);
			}
		}
		public void ResetSortingOrder()
		{
			AssembleSlots();
		}
		/// <summary>
		/// ResetSortingOrder only forwards here. Clearing first means the base rebuilds the list
		/// instead of keeping the old order.
		/// </summary>
		protected override void AssembleSlots()
		{
			slots.Clear();
			// Extension uses this function to access grid slots and it will create a new list if it's null/empty
			base.AssembleSlots();
		}

		/// <summary>
		/// true restores the values cached in Start. false removes the overshoot and swaps in the
		/// collector-coin reveal-out curve.
		/// </summary>
		public virtual void ChangeRevealCurves(bool enableBaseGameCurve)
		{
			if (enableBaseGameCurve)
			{
				revealInAnimationBehaviour.OverShootDuration = baseGameRevealInAnimationBounceTime;
				revealOutAnimationBehaviour.Curve = baseGameRevealOutAnimationCurve;
			}
			else
			{
				revealInAnimationBehaviour.OverShootDuration = 0;
				revealOutAnimationBehaviour.Curve = collectorCoinRevealOutAnimationCurve;
			}
		}
		/// <summary>
		/// The behaviours are assigned before any branch, so the expectation and base reveals
		/// animate with the same objects. The base reveal runs afterwards only when the input mode
		/// is not MANUAL.
		/// </summary>
		protected override IEnumerator RevealIn_Routine()
		{
			Debug.Log("RevealIn_Routine");
			XR_GridData data = this.GetCurrentData<XR_GridData>();
			bool hasAnticipation = data.hasAnticipation;
			bool hasExpectation = data.hasExpectation;
			hasAnticipation = false;

			for (int i = 0; i < slots.Count; i++)
			{
				var slotSymbol = slots[i].GetSlotSymbol<XR_GridSlotSymbol>();
				slotSymbol.expectationAnimationBehaviour = expectationAnimationBehaviour;
				slotSymbol.revealInAnimationBehaviour = revealInAnimationBehaviour;
				slotSymbol.revealOutAnimationBehaviour = revealOutAnimationBehaviour;
			}
			if (hasExpectation && !hasAnticipation)
			{
				yield return RevealInExpectation_Routine();
			}
			else if(hasAnticipation)
			{
				yield return RevealInAnticipation_Routine();
			}

			if(((XRGameController)Singleton<AbstractGameController>.Instance).SelectedInputMode != InputMode.MANUAL)
			{
				yield return base.RevealIn_Routine();
			}
		}

		/// <summary>
		/// The step index also indexes CT_Reels, so CT_Reels needs at least as many entries as
		/// defaultRevealSlotSteps has steps.
		/// </summary>
		private IEnumerator RevealInExpectation_Routine()
		{
			IsExpecting = false;
			revealedSoaringWildsSlots = 0;
			
			int revealSteps = defaultRevealSlotSteps.Length;
			var expectationValidColumns = GetExpectationColumnIndexes();
			var activeExpectations = new List<ExpectationData>();

			InvokeRevealSymbolsInStartedEvent();

			int revealStep = 0;
			while (revealStep < revealSteps)
			{
				int[] currentStep = defaultRevealSlotSteps[revealStep];
				CT_Reels[revealStep].SetLoopStatus(false);
				slotsToStopExpectation.Clear();

				// expectationValidColumns is sorted, so [0] is the earliest expectation column,
				// and the list must not be empty. Example: for [2,3,4], steps 0 and 1 reveal
				// normally, step 2 starts the expectation and waits FirstExpectationEndDelay, and
				// steps 3 and 4 each start their own status update.
				if (expectationValidColumns[0] == revealStep)
				{
					OnExpectationStartEvent?.Invoke(expectationValidColumns);
					StartCoroutine(UpdateExpectationStatus(revealStep, activeExpectations));
					IsExpecting = true;
					var bonusGameFirstExpectationEndDelay = AbstractGameController.GetFloatSetting("Grid", "FirstExpectationEndDelay");
					yield return WaitForSecondsCustom.Get(bonusGameFirstExpectationEndDelay, scaledDeltaTime: true);
				}
				else if(revealStep > expectationValidColumns[0])
				{
					StartCoroutine(UpdateExpectationStatus(revealStep, activeExpectations));
				}

				for (int i = 0; i < currentStep.Length; i++)
				{
					int slotIndex = currentStep[i];
					XR_GridSlotBase currentSlot = slots[slotIndex] as XR_GridSlotBase;
					// UpdateExpectationStatus runs without pausing until its first yield, and it
					// was started above. Its SoaringWild check therefore sees only earlier
					// columns, and this column counts from the next step on.
					revealedSoaringWildsSlots += currentSlot.Symbol == SymbolType.SoaringWild ? 1 : 0;
				}
				
				// Outside bonus games this loop does not yield in expectation mode, so all
				// remaining column routines start in the same frame. In a bonus game they are
				// spaced by ExpectationColumnInterval.
				if (IsExpecting)
				{
					StartCoroutine(ColumnExpectation_Routine(revealStep, currentStep, expectationValidColumns, activeExpectations));
					if (currentData.IsBonus)
					{
						var bonusGameExpectationColumnInterval = AbstractGameController.GetFloatSetting("Grid", "ExpectationColumnInterval");
						yield return WaitForSecondsCustom.Get(bonusGameExpectationColumnInterval, scaledDeltaTime: true);
					}
				}
				else
				{
					for (int i = 0; i < currentStep.Length; i++)
					{
						int slotIndex = currentStep[i];
						slots[slotIndex].Appear();
					}
					OnRevealInStep(revealStep, currentStep);
				}
				++revealStep;
			}

			yield return waitSymbolsAppearing;
			
			OnExpectationEndEvent?.Invoke(currentData.IsBonus);
			
			var bonusGameExpectationRevealEndDelay = AbstractGameController.GetFloatSetting("Grid", "ExpectationRevealEndDelay");
			yield return WaitForSecondsCustom.Get(bonusGameExpectationRevealEndDelay, scaledDeltaTime: true);
			
			// Stops expectation on every slot after the end delay, whichever slots were actually
			// expecting.
			for (int i = 0; i < slotsList.Count; i++)
			{
				((XR_GridSlot)slotsList[i]).StopExpect();
			}
			
			IsExpecting = false;
			
			Singleton<AbstractGameLayout>.Instance.cabinetLightController.Play("BaseGame_Idle");
			InvokeRevealSymbolsInEndedEvent();
		}

		/// <summary>
		/// Reveals one column. After the reveal-in delay it shows the column's symbols without
		/// animation and unfocuses them. Slots whose symbol matches an active expectation then
		/// start expecting, and queued slots are stopped. Example: ExpectationDuration 1.5 and
		/// delay 0.3 gives a 1.2 s second wait, so the column takes 1.5 s in total.
		/// </summary>
		private IEnumerator ColumnExpectation_Routine(int columnStepIndex, int[] columnSteps, List<int> expectationValidColumns, List<ExpectationData> activeExpectations)
		{
			OnColumnExpectationStartEvent?.Invoke(columnStepIndex);
			var bonusGameExpectationDuration = AbstractGameController.GetFloatSetting("Grid", "ExpectationDuration");
			var bonusGameExpectationSymbolRevealInDelay = AbstractGameController.GetFloatSetting("Grid", "ExpectationSymbolRevealInDelay");
			yield return WaitForSecondsCustom.Get(bonusGameExpectationSymbolRevealInDelay, scaledDeltaTime: true);
			
			for (int i = 0; i < columnSteps.Length; i++)
			{
				int slotIndex = columnSteps[i];
				XR_GridSlotBase currentSlot = slots[slotIndex] as XR_GridSlotBase;
				currentSlot.AppearRaw();
				currentSlot.SetFocused(false, false);
			}
			OnRevealInStep(columnStepIndex, columnSteps);
			
			for (int i = 0; i < activeExpectations.Count; i++)
			{
				var expectation = activeExpectations[i];
				var expectationSymbol = expectation.symbol;
				// This local shadows the slots field and holds only this column's slots.
				var slots = this.GetColumnSlots<XR_GridSlot>(columnStepIndex);
				foreach (XR_GridSlot slot in slots)
				{
					if (slot.isExpecting == false && slot.Symbol == expectationSymbol)
					{
						slot.Expect();
					}
				}
			}
			
			foreach (var slotToStop in slotsToStopExpectation)
			{
				slotToStop.StopExpect();
				slotToStop.SetFocused(false, true);
			}
			
			yield return WaitForSecondsCustom.Get(bonusGameExpectationDuration - bonusGameExpectationSymbolRevealInDelay, scaledDeltaTime: true);
			
			// Runs once per active expectation. With no active expectation, the SoaringWild scale
			// is not stopped for this column.
			for (int i = 0; i < activeExpectations.Count; i++)
			{
				var expectation = activeExpectations[i];
				var expectationSymbol = expectation.symbol;
				var slots = this.GetColumnSlots<XR_GridSlot>(columnStepIndex);
				foreach (XR_GridSlot slot in slots)
				{
					if (slot.Symbol == SymbolType.SoaringWild)
					{
						slot.StopSoaringWildExpectationScale();
					}
				}
			}

			OnColumnExpectationEndEvent?.Invoke(columnStepIndex);
		}

		/// <summary>
		/// currentData is assigned first because SetSymbols and the delayed value reveal both read
		/// it.
		/// </summary>
		internal void OnTicketArrival(AbstractGridData data)
		{
			currentData = data;
			SetSymbols(currentData.symbols);
			SetFocusedReset();
			StartCoroutine(SetSymbolValuesWithDelay());
		}

		/// <summary>
		/// For bonusIndex 1, 2 or 3, plays that index's excitement Spine animation and sound, waits
		/// a fixed 3 s, then clears track 0. Then it reveals step by step: stop the reel loop, wait
		/// reelDelay, show the step's slots, play its reel-stop clip after 0.1 s and turn off the
		/// sprite masks. It calls EndReveal one second after the last step.
		/// </summary>
		private IEnumerator SetSymbolValuesWithDelay()
        {
			if(currentData is not null)
			{
				if (currentData.IsBonus && currentData.bonusIndex == 1)
				{
					baseGameHNRExcitement_Spine.AnimationState.SetAnimation(0, baseGameHNRExcitement_AnimRef, false);
					baseGameHNRExcitement_SFX?.Play();
					yield return new WaitForSeconds(3);
					baseGameHNRExcitement_Spine.AnimationState.SetEmptyAnimations(0);
				}else if (currentData.IsBonus && currentData.bonusIndex == 2)
				{
					baseGameHNRExcitement_Spine3?.AnimationState.SetAnimation(0, baseGameHNRExcitement_AnimRef3, false);
					baseGameHNRExcitement_SFX3?.Play();
					yield return new WaitForSeconds(3);
					baseGameHNRExcitement_Spine3?.AnimationState.SetEmptyAnimations(0);
				}
				else if (currentData.IsBonus && currentData.bonusIndex == 3)
				{
					baseGameHNRExcitement_Spine2?.AnimationState.SetAnimation(0, baseGameHNRExcitement_AnimRef2, false);
					baseGameHNRExcitement_SFX2?.Play();
					yield return new WaitForSeconds(3);
					baseGameHNRExcitement_Spine2?.AnimationState.SetEmptyAnimations(0);
				}
				yield return WaitForSecondsCustom.Get(0.1f, scaledDeltaTime: true);
				for (int i = 0; i < slots.Count; i++)
				{
					var currentSlot = slots[i];
					var slotSymbol = slots[i].GetSlotSymbol<XR_GridSlotSymbol>();
					slotSymbol.revealInAnimationBehaviour = revealInAnimationBehaviour;
				}

				int revealSteps = defaultRevealSlotSteps.Length;
				for (int stepsIndex = 0; stepsIndex < revealSteps; stepsIndex++)
				{
					int[] steps = defaultRevealSlotSteps[stepsIndex];
					CT_Reels[stepsIndex].SetLoopStatus(false);
					yield return new WaitForSeconds(reelDelay);
					for (int i = 0; i < steps.Length; i++)
					{
						int slotIndex = steps[i];
						slotsList[slotIndex].Appear(true);
						// Runs inside the slot loop, so the values are refreshed for the whole
						// grid each time one slot appears.
						SetSymbolValues();
					}
					yield return WaitForSecondsCustom.Get(0.1f, scaledDeltaTime: true);
					m_reelStopCustomAudioClipSFX[stepsIndex]?.Play();
					for (int i = 0; i < steps.Length; i++)
					{
						int slotIndex = steps[i];
						slots[slotIndex].GetSlotSymbol<XR_GridSlotSymbol>().SetSpriteMask(false);
					}
				}

				yield return WaitForSecondsCustom.Get(1, scaledDeltaTime: true);
				EndReveal();
			}
			
		}

		/// <summary>
		/// Plays the reveal-in sound once per step, after the base step handling.
		/// </summary>
		protected override void OnRevealInStep(int stepsIndex, int[] steps)
		{
			base.OnRevealInStep(stepsIndex, steps);
			
			Singleton<SoundManager>.Instance.PlaySingle("SFX_DE_reveal_in");
		}

		private void PlayRevealOutSfx()
		{
			Singleton<SoundManager>.Instance.PlaySingle("SFX_DE_reveal_out");
		}

		/// <summary>
		/// For each expectation, takes Item1 of its LastIndex's position as the column where it
		/// starts. It adds that column and every column up to 4, removes duplicates and sorts.
		/// Example: expectations ending in columns 3 and 1 give [1,2,3,4].
		/// </summary>
		private List<int> GetExpectationColumnIndexes()
		{
			var result = new List<int>();
			for (int i = 0; i < currentData.expectationsData.Length; i++)
			{
				int lastRevealIndex = currentData.expectationsData[i].LastIndex;
				int row = (int)this.GetSlotColumnRow(lastRevealIndex).Item1;
				for (int j = row; j < 5; j++)
				{
					if (result.Contains(j) == false)
						result.Add(j);
				}
			}
			result.Sort();
			return result;
		}
		/// <summary>
		/// Merges this column's expectations into the shared list without duplicates. Once 6 or
		/// more SoaringWilds are revealed, it removes Wild expectations and queues their slots for
		/// stopping; i-- keeps the loop on the next item after a removal. After the delay it sets
		/// the remaining expectation slots expecting and unfocuses every slot that is not
		/// expecting.
		/// </summary>
		private IEnumerator UpdateExpectationStatus(int columnStepIndex, List<ExpectationData> activeExpectations)
		{
			var columnExpectations = GetColumnExpectations(currentData.expectationsData, columnStepIndex);
			if (columnExpectations != null && columnExpectations.Length > 0)
			{
				for (int i = 0; i < columnExpectations.Length; i++)
				{
					var expectation = columnExpectations[i];
					if (activeExpectations.Contains(expectation) == false)
					{
						activeExpectations.Add(expectation);
					}
				}
			}
			
			for (int i = 0; i < activeExpectations.Count; i++)
			{
				var expectation = activeExpectations[i];
				var symbol = expectation.symbol;
				if (symbol == SymbolType.Wild && revealedSoaringWildsSlots >= 6)
				{
					// [..^1] leaves out the expectation's last slot index.
					var slots = this.GetGridSlots<XR_GridSlot>(expectation.slotIndexes[..^1]);
					foreach (XR_GridSlot slot in slots)
					{
						slotsToStopExpectation.Add(slot);
					}
					activeExpectations.Remove(expectation);
					i--;
				}
			}
			
			var bonusGameUpdateExpectationStatusDelay = AbstractGameController.GetFloatSetting("Grid", "UpdateExpectationStatusDelay");
			yield return WaitForSecondsCustom.Get(bonusGameUpdateExpectationStatusDelay, scaledDeltaTime: true);
			for (int i = 0; i < activeExpectations.Count; i++)
			{
				var expectation = activeExpectations[i];
				var expectationSlots = this.GetGridSlots<XR_GridSlot>(expectation.slotIndexes[..^1]);
				foreach (XR_GridSlot slot in expectationSlots)
				{
					if (slot.isExpecting == false)
					{
						slot.Expect();
						Singleton<AbstractGameLayout>.Instance.cabinetLightController.Play("Expectation");
					}
				}
			}
			
			foreach (XR_GridSlotBase slot in slotsList)
			{
				if (slot.isExpecting == false)
				{
					slot.SetFocused(false, true);
				}
			}
		}
		/// <summary>
		/// Plays the anticipation intro and lighting, then reveals the steps the same way as the
		/// base reveal. The column interval is added only where WaitForRevealStep asks for it.
		/// </summary>
		private IEnumerator RevealInAnticipation_Routine()
		{
			var bonusGameAnticipationStartDelay = AbstractGameController.GetFloatSetting("Grid", "AnticipationStartDelay");
			yield return WaitForSecondsCustom.Get(bonusGameAnticipationStartDelay, scaledDeltaTime: true);
			var bonusGameAnticipationDuration = AbstractGameController.GetFloatSetting("Grid", "AnticipationDuration");
			OnAnticipationStartEvent?.Invoke(bonusGameAnticipationDuration);
			Singleton<AbstractGameLayout>.Instance.cabinetLightController.Play("Anticipation");
			
			yield return WaitForSecondsCustom.Get(bonusGameAnticipationDuration, scaledDeltaTime: true);
			OnAnticipationEndEvent?.Invoke();
			var bonusGameAnticipationEndDelay = AbstractGameController.GetFloatSetting("Grid", "AnticipationEndDelay");
			yield return WaitForSecondsCustom.Get(bonusGameAnticipationEndDelay, scaledDeltaTime: true);
			
			Singleton<AbstractGameLayout>.Instance.cabinetLightController.Play("BaseGame_Idle");
			
			InvokeRevealSymbolsInStartedEvent();

			int revealSteps = defaultRevealSlotSteps.Length;
			for (int stepIndex = 0; stepIndex < revealSteps; stepIndex++)
			{
				int[] currentStep = defaultRevealSlotSteps[stepIndex];
				CT_Reels[stepIndex].SetLoopStatus(false);
				yield return new WaitForSeconds(reelDelay);
				
				for (int i = 0; i < currentStep.Length; i++)
				{
					int slotIndex = currentStep[i];
					var slot = (XR_GridSlot)slots[slotIndex];
					slot.GetSlotSymbol<XR_GridSlotSymbolBase>().revealInAnimationBehaviour = revealInAnimationBehaviour;
					slot.Appear();
				}
				OnRevealInStep(stepIndex, currentStep);
				if (WaitForRevealStep(stepIndex, defaultRevealSlotSteps))
				{
					var bonusGameRevealInColumnInterval = AbstractGameController.GetFloatSetting("Grid", "RevealInColumnInterval");
					yield return WaitForSecondsCustom.Get(bonusGameRevealInColumnInterval, scaledDeltaTime: true);
				}
			}

			yield return waitSymbolsAppearing;
			// The end delay is added only when the reveal has a prize or a collectable.
			if (currentData.totalPrize > 0 || currentData.hasCollectable)
			{
				var bonusGameRevealInEndDelay = AbstractGameController.GetFloatSetting("Grid", "RevealInEndDelay");
				yield return WaitForSecondsCustom.Get(bonusGameRevealInEndDelay, scaledDeltaTime: true);
			}
			InvokeRevealSymbolsInEndedEvent();
		}

		public event Action<List<int>> OnExpectationStartEvent;
		public event Action<bool> OnExpectationEndEvent;
		public event Action<int> OnColumnExpectationStartEvent;
		public event Action<int> OnColumnExpectationEndEvent;
		public event Action<float> OnAnticipationStartEvent;
		public event Action OnAnticipationEndEvent;

		/// <summary>
		/// Remembers the last slot that played a breaker, so the next call avoids repeating it.
		/// </summary>
		private XR_GridSlot lastIdleBreakerPlayedSymbol;

		/// <summary>
		/// Draws random slots until one has an idle breaker and is not the previous slot, with at
		/// most 50 redraws. If every redraw fails, the last drawn slot plays anyway.
		/// </summary>
		public void PlayIdleBreaker()
		{
			var slot = slots.GetRandom() as XR_GridSlot;

			var hasIdleBreaker = slot.SymbolHasIdleAnimationBreaker();
			int i = 50;
			//if you add symbols that dont have idle breackers meaning, reduce slots[i].Symbol frequency and they will be skipped then
			while ((hasIdleBreaker == false || lastIdleBreakerPlayedSymbol == slot) && i > 0)
			{
				i--;
				slot = slots.GetRandom() as XR_GridSlot; ;
				hasIdleBreaker = slot.SymbolHasIdleAnimationBreaker();
			}
			lastIdleBreakerPlayedSymbol = slot;
			slot.PlayIdleBreaker();
		}

		public void PlayIdleBreakerForAll()
		{
			foreach (var slot in slots)
			{
				((XR_GridSlot)slot).PlayIdleBreaker();
			}
		}

		/// <summary>
		/// After the base handling, sets every slot listed in the reveal steps to its final symbol
		/// and shows it without animation. symbols is indexed by slot index.
		/// </summary>
		public override void SetRevealToEndState(SymbolType[] symbols, Action onEndReveal)
		{
			base.SetRevealToEndState(symbols, onEndReveal);
			for (int stepIndex = 0; stepIndex < defaultRevealSlotSteps.Length; stepIndex++)
			{
				foreach (int slotIndex in defaultRevealSlotSteps[stepIndex])
				{
					var symbol = symbols[slotIndex];
					slotsList[slotIndex].SetSymbol(symbol);
					slotsList[slotIndex].AppearRaw();
				}
			}
		}
	}
}
