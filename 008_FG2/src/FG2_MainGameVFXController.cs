/*
 * At Start, caches the game controller and subscribes a handler to the winline controller's
 * intro-started event; the handler body has no statements.
 */
using UnityEngine;

namespace FG2
{
	public class FG2_MainGameVFXController : MonoBehaviour
	{
		private FG2GameController gameController;

		private bool IsGoldMode => gameController.IsGoldMode;

		private void Start()
		{
			gameController = Singleton<AbstractGameController>.InstanceAs<FG2GameController>();
			gameController.WinlineController.OnWinlinesIntroStartedEvent += OnWinlinesIntroStartedEvent;
		}

		private void OnWinlinesIntroStartedEvent(AbstractWinlinesController<FG2WinlineModuleBase<FG2_GridSlotBase, FG2_GridSlotSymbol>, FG2_GridSlotBase, FG2_WinlineControllerData> wlController)
		{
		}
	}
}
