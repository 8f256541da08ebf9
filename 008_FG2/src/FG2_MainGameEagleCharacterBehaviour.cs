/*
 * Drives the main-game eagle Animator from game events through triggers. After a non-bonus win it
 * swaps the character object for one of two win objects. ExitAnimation swaps back.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FG2
{
	public class FG2_MainGameEagleCharacterBehaviour : FG2_EagleCharacterBehaviourBase
	{
		[SerializeField]
		private Animator eagleAnimator;

		[Header("Anticipation")]
		[SerializeField]
		private float anticipationOutDelay = 2f;

		/// <summary>
		/// Hashed once per instance so Play and SetTrigger avoid string lookups.
		/// </summary>
		private readonly int idleHash = Animator.StringToHash("Idle");

		private readonly int interactionHash = Animator.StringToHash("Interaction");

		private readonly int win1Hash = Animator.StringToHash("Win1");

		private readonly int win2Hash = Animator.StringToHash("Win2");

		private readonly int anticipationHash = Animator.StringToHash("Anticipation");

		private readonly int expectationHash = Animator.StringToHash("Expectation");

		private readonly int entryHash = Animator.StringToHash("Entry");

		private const string idleName = "Idle";

		private const string idleBreakerName = "idleBreaker";

		public GameObject _BaldEagleWin01;

		public GameObject _BaldEagleWin02;

		public GameObject _BaldEagleTransition;

		public GameObject _BaldEagleCharacter;

		protected override void Start()
		{
			base.Start();
			// Play jumps straight to the idle state; the other events use triggers.
			PlayAnimation(idleHash);
		}

		protected override void GameController_OnGoldModeChangeEndEvent(bool goldMode)
		{
			TriggerAnimation(entryHash);
		}

		protected virtual void PlayAnimation(int animHash)
		{
			eagleAnimator.Play(animHash);
		}

		protected virtual void TriggerAnimation(int triggerHash)
		{
			eagleAnimator.SetTrigger(triggerHash);
		}

		protected override void OnAnticipationStartEvent(float duration)
		{
			TriggerAnimation(anticipationHash);
		}

		protected override void OnAnticipationEndEvent()
		{
			TriggerAnimation(idleHash);
		}

		protected override void OnExpectationStartEvent(List<int> obj)
		{
			TriggerAnimation(expectationHash);
		}

		protected override void OnExpectationColumnEndEvent(int columnIndex)
		{
			// Only the end of column 4 stops the pending expectation coroutines and sends the
			// eagle back to idle.
			if (columnIndex == 4)
			{
				endExpectationCoroutienHandler.StopAndClearAllCoroutines();
				TriggerAnimation(idleHash);
			}
		}

		protected override void OnGridRevealFinishedEvent()
		{
			endExpectationCoroutienHandler.StopAndClearAllCoroutines();
			AbstractGridData currentData = gameController.currentData;
			// Bonus results and zero prizes leave the character as it is.
			if (!currentData.IsBonus && currentData.totalPrize > 0)
			{
				int totalPrize = gameController.currentData.totalPrize;
				// Commemoration level 0 shows the first win object; any other level shows the
				// second.
				if (gameController.GetCommemorationLevel(totalPrize) == 0)
				{
					_BaldEagleWin01.SetActive(true);
					_BaldEagleCharacter.SetActive(false);
				}
				else
				{
					_BaldEagleWin02.SetActive(true);
					_BaldEagleCharacter.SetActive(false);
				}
			}
		}

		protected override bool IsIdleState()
		{
			AnimatorStateInfo currentAnimatorStateInfo = eagleAnimator.GetCurrentAnimatorStateInfo(0);
			// Both the Idle and idleBreaker states of layer 0 count as idle.
			if (!currentAnimatorStateInfo.IsName("Idle"))
			{
				return currentAnimatorStateInfo.IsName("idleBreaker");
			}
			return true;
		}

		protected override void OnInteraction()
		{
			TriggerAnimation(interactionHash);
		}

		/// <summary>
		/// Restores the character and hides both win objects.
		/// </summary>
		public void ExitAnimation()
		{
			_BaldEagleCharacter.SetActive(true);
			_BaldEagleWin01.SetActive(false);
			_BaldEagleWin02.SetActive(false);
		}
	}
}
