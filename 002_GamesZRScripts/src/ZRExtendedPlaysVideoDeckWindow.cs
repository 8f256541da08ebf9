/*
 * Window for the extended-plays bonus. On start it takes the first bonus from the game controller
 * and slaves the skip button to it. It enables the volume button when opening starts and ends, and
 * it shows a free-play counter.
 */
using System;

using UnityEngine;

namespace Games.ZR._Scripts {
	public class ZRExtendedPlaysVideoDeckWindow : GameVideoDeckWindowBase<ZRGameController, ZRGameLayout, MainButtonBar> {
		[Header("Extended Plays")]
		[SerializeField]
		private ImageButton skipButton;

		[SerializeField]
		private ImageButton volumeButton;

		[SerializeField]
		private TMPro.TextMeshProUGUI playCount;

		public Action OnRequestTurnOnLookUp;
		public Action OnRequestTurnOffLookUp;

		private ZRExtendedPlaysBonus extendedPlays;

		protected override void Start () {
			base.Start();
			// Requires bonuses[0] to be a ZRExtendedPlaysBonus, because otherwise the as-cast
			// yields null and Initialize throws.
			extendedPlays = gameController.bonuses[0] as ZRExtendedPlaysBonus;
			Initialize();
		}

		private void Initialize () {
			skipButton.SetSlaveMode(extendedPlays.SkipButton);
		}

		protected override void OnWindowOpenEnd () {
			base.OnWindowOpenEnd();
			volumeButton.Disabled = false;
			OnRequestTurnOffLookUp?.Invoke();
		}

		protected override void OnWindowOpenStart () {
			base.OnWindowOpenStart();
			volumeButton.Disabled = false;
		}

		/// <summary>
		/// For example, plays 3 and totalPlays 10 display "3 of 10".
		/// </summary>
		public void SetFreePlays(int plays, int totalPlays) {
			this.playCount.text = $"{plays} of {totalPlays}";
		}
	}
}
