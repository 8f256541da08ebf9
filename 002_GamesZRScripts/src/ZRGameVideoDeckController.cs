/*
 * After base start-up it subscribes to the game controller's idle and bonus-transition-start
 * events, and it unsubscribes in OnDestroy. Going back to idle turns lookup off and then switches
 * to the window named BaseGameWindow.
 */
using UnityEngine;

namespace Games.ZR._Scripts {
	public class ZRGameVideoDeckController : GameVideoDeckControllerBase<ZRGameController, ZRGameLayout, MainButtonBar, CanvasGroupVideoDeckWindow> {
		protected override void Start () {
			base.Start();
			gameController.OnGameIdleEvent += OnGameBackToIdle;
			gameController.OnBonusTransitionInStart += GameController_OnBonusTransitionInEnd;
		}

		protected override void OnDestroy () {
			base.OnDestroy();
			gameController.OnGameIdleEvent -= OnGameBackToIdle;
			gameController.OnBonusTransitionInStart -= GameController_OnBonusTransitionInEnd;
		}

		private void OnGameBackToIdle() {
			TurnOffLookup();
			ChangeWindow("BaseGameWindow", true, false, null);
		}

		private void GameController_OnBonusTransitionInEnd(BonusBase bonus) {
		}
	}
}
