using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using _Core._Scripts.Utility;

namespace CT
{
	/// <summary>
	/// The base-game grid. Adds the expectation and anticipation reveals to the base grid's column
	/// reveal, and the server-mode reveal that starts when the ticket arrives while the reels spin.
	/// </summary>
	public class CT_Grid : CT_GridBase<CT_GridSlotBase>
	{
		[SerializeField]
		private CT_ExpectationAnimationBehaviour expectationAnimationBehaviour;

		private bool IsExpecting;

		public event Action<List<int>> OnExpectationStartEvent;
		public event Action<bool> OnExpectationEndEvent;
		public event Action<int> OnColumnExpectationStartEvent;
		public event Action<int> OnColumnExpectationEndEvent;
		public event Action<float> OnAnticipationStartEvent;
		public event Action OnAnticipationEndEvent;

		public void SetFocusedReset()
		{
			for (int i = 0; i < slotsList.Count; i++)
			{
				((CT_GridSlot)slotsList[i]).SetFocused(true, false);
			}
		}

		/// <summary>
		/// In server mode the reveal out ran when play was pressed and the reels keep looping;
		/// the ticket's symbols land from here, as the second half of Reveal_Routine.
		/// </summary>
		internal void OnTicketArrival(AbstractGridData data)
		{
			currentData = data;
			revealRoutine = StartCoroutine(TicketArrivalRevealIn_Routine());
		}

		private IEnumerator TicketArrivalRevealIn_Routine()
		{
			SetSymbols(currentData.symbols);
			SetFocusedReset();

			yield return BeforeRevealInRoutine?.Invoke();

			yield return RevealIn_Routine();

			Singleton<SoundManager>.Instance.StopSource(m_AudioPool);

			yield return HandleStackAndBonusSymbolsOnRevealEnd();

			yield return AfterRevealInRoutine?.Invoke();

			yield return WaitForSecondsCustom.Get(AbstractGameController.GetFloatSetting("Grid", "RevealEndDelay"), true);

			EndReveal();
		}

		protected override IEnumerator RevealIn_Routine()
		{
			CT_GridData data = this.GetCurrentData<CT_GridData>();

			for (int i = 0; i < slots.Count; i++)
			{
				// Every symbol must share the grid's behaviours before any reveal path runs.
				var slotSymbol = slots[i].GetSlotSymbol<CT_GridSlotSymbol>();
				slotSymbol.expectationAnimationBehaviour = expectationAnimationBehaviour;
				slotSymbol.revealInAnimationBehaviour = revealInAnimationBehaviour;
				slotSymbol.revealOutAnimationBehaviour = revealOutAnimationBehaviour;
			}

			if (data.hasExpectation)
			{
				yield return RevealInExpectation_Routine();
			}
			else
			{
				if (data.hasAnticipation)
				{
					yield return Anticipation_Routine();
				}

				yield return base.RevealIn_Routine();
			}
		}

		private IEnumerator RevealInExpectation_Routine()
		{
			IsExpecting = false;

			int revealSteps = defaultRevealSlotSteps.Length;
			var expectationValidColumns = GetExpectationColumnIndexes();
			var activeExpectations = new List<ExpectationData>();

			InvokeRevealSymbolsInStartedEvent();

			int revealStep = 0;
			while (revealStep < revealSteps)
			{
				int[] currentStep = defaultRevealSlotSteps[revealStep];
				// CT_Reels is indexed by reveal step. The loop stops before that column's symbols
				// appear.
				CT_Reels[revealStep].SetLoopStatus(false);

				// The list is sorted, so element 0 is the first expecting column.
				if (expectationValidColumns[0] == revealStep)
				{
					OnExpectationStartEvent?.Invoke(expectationValidColumns);
					StartCoroutine(UpdateExpectationStatus(revealStep, activeExpectations));
					IsExpecting = true;
					var firstExpectationEndDelay = AbstractGameController.GetFloatSetting("Grid", "FirstExpectationEndDelay");
					yield return WaitForSecondsCustom.Get(firstExpectationEndDelay, scaledDeltaTime: true);
				}
				else if (revealStep > expectationValidColumns[0])
				{
					StartCoroutine(UpdateExpectationStatus(revealStep, activeExpectations));
				}

				// While expecting, ColumnExpectation_Routine reveals this column after its
				// interval.
				if (IsExpecting)
				{
					StartCoroutine(ColumnExpectation_Routine(revealStep, currentStep, activeExpectations));
					var expectationColumnInterval = AbstractGameController.GetFloatSetting("Grid", "ExpectationColumnInterval");
					yield return WaitForSecondsCustom.Get(expectationColumnInterval, scaledDeltaTime: true);
				}
				else
				{
					for (int i = 0; i < currentStep.Length; i++)
					{
						slots[currentStep[i]].Appear();
					}
					OnRevealInStep(revealStep, currentStep);
					yield return WaitForSecondsCustom.Get(GetRevealInColumnInterval(), true);
					Singleton<SoundManager>.Instance.PlaySingle("CT_reel_stop_" + revealStep);
				}
				++revealStep;
			}

			yield return waitSymbolsAppearing;

			OnExpectationEndEvent?.Invoke(currentData.IsBonus);

			var expectationRevealEndDelay = AbstractGameController.GetFloatSetting("Grid", "ExpectationRevealEndDelay");
			yield return WaitForSecondsCustom.Get(expectationRevealEndDelay, scaledDeltaTime: true);

			// Clears every slot's expectation, including slots that never expected.
			for (int i = 0; i < slotsList.Count; i++)
			{
				((CT_GridSlot)slotsList[i]).StopExpect();
			}

			IsExpecting = false;

			Singleton<AbstractGameLayout>.Instance.cabinetLightController.Play("BaseGame_Idle");
			InvokeRevealSymbolsInEndedEvent();
		}

		private IEnumerator ColumnExpectation_Routine(int columnStepIndex, int[] columnSteps, List<ExpectationData> activeExpectations)
		{
			OnColumnExpectationStartEvent?.Invoke(columnStepIndex);
			var expectationDuration = AbstractGameController.GetFloatSetting("Grid", "ExpectationDuration");
			var expectationSymbolRevealInDelay = AbstractGameController.GetFloatSetting("Grid", "ExpectationSymbolRevealInDelay");
			yield return WaitForSecondsCustom.Get(expectationSymbolRevealInDelay, scaledDeltaTime: true);

			for (int i = 0; i < columnSteps.Length; i++)
			{
				CT_GridSlotBase currentSlot = slots[columnSteps[i]] as CT_GridSlotBase;
				currentSlot.AppearRaw();
				currentSlot.SetFocused(false, false);
			}
			OnRevealInStep(columnStepIndex, columnSteps);
			Singleton<SoundManager>.Instance.PlaySingle("CT_reel_stop_" + columnStepIndex);

			// Symbols of an open expectation landing in this column join it.
			for (int i = 0; i < activeExpectations.Count; i++)
			{
				var expectationSymbol = activeExpectations[i].symbol;
				foreach (CT_GridSlot slot in this.GetColumnSlots<CT_GridSlot>(columnStepIndex))
				{
					if (slot.isExpecting == false && slot.Symbol == expectationSymbol)
					{
						slot.Expect();
					}
				}
			}

			// Waits out the rest of ExpectationDuration, so each column's expectation lasts that
			// long in total.
			yield return WaitForSecondsCustom.Get(expectationDuration - expectationSymbolRevealInDelay, scaledDeltaTime: true);

			OnColumnExpectationEndEvent?.Invoke(columnStepIndex);
		}

		/// <summary>
		/// Every column from the one holding an expectation's last reveal index through the last
		/// column, once each, sorted.
		/// </summary>
		private List<int> GetExpectationColumnIndexes()
		{
			var result = new List<int>();
			for (int i = 0; i < currentData.expectationsData.Length; i++)
			{
				int lastRevealIndex = currentData.expectationsData[i].LastIndex;
				int column = (int)this.GetSlotColumnRow(lastRevealIndex).Item1;
				for (int j = column; j < bounds.x; j++)
				{
					if (result.Contains(j) == false)
						result.Add(j);
				}
			}
			result.Sort();
			return result;
		}

		private IEnumerator UpdateExpectationStatus(int columnStepIndex, List<ExpectationData> activeExpectations)
		{
			var columnExpectations = GetColumnExpectations(currentData.expectationsData, columnStepIndex);
			if (columnExpectations != null)
			{
				for (int i = 0; i < columnExpectations.Length; i++)
				{
					// The same expectation can be open at several columns, so it is added once.
					if (activeExpectations.Contains(columnExpectations[i]) == false)
					{
						activeExpectations.Add(columnExpectations[i]);
					}
				}
			}

			var updateExpectationStatusDelay = AbstractGameController.GetFloatSetting("Grid", "UpdateExpectationStatusDelay");
			yield return WaitForSecondsCustom.Get(updateExpectationStatusDelay, scaledDeltaTime: true);
			for (int i = 0; i < activeExpectations.Count; i++)
			{
				var expectation = activeExpectations[i];
				// All but the last index: the last one is still to land.
				var expectationSlots = this.GetGridSlots<CT_GridSlot>(expectation.slotIndexes.Take(expectation.slotIndexes.Length - 1));
				foreach (CT_GridSlot slot in expectationSlots)
				{
					if (slot.isExpecting == false)
					{
						slot.Expect();
						Singleton<AbstractGameLayout>.Instance.cabinetLightController.Play("Expectation");
					}
				}
			}

			// Slots not expecting after the delay are dimmed.
			foreach (CT_GridSlotBase slot in slotsList)
			{
				if (slot.isExpecting == false)
				{
					slot.SetFocused(false, true);
				}
			}
		}

		private IEnumerator Anticipation_Routine()
		{
			var anticipationStartDelay = AbstractGameController.GetFloatSetting("Grid", "AnticipationStartDelay");
			yield return WaitForSecondsCustom.Get(anticipationStartDelay, scaledDeltaTime: true);
			var anticipationDuration = AbstractGameController.GetFloatSetting("Grid", "AnticipationDuration");
			OnAnticipationStartEvent?.Invoke(anticipationDuration);
			Singleton<AbstractGameLayout>.Instance.cabinetLightController.Play("Anticipation");

			yield return WaitForSecondsCustom.Get(anticipationDuration, scaledDeltaTime: true);
			OnAnticipationEndEvent?.Invoke();
			var anticipationEndDelay = AbstractGameController.GetFloatSetting("Grid", "AnticipationEndDelay");
			yield return WaitForSecondsCustom.Get(anticipationEndDelay, scaledDeltaTime: true);

			Singleton<AbstractGameLayout>.Instance.cabinetLightController.Play("BaseGame_Idle");
		}
	}
}
