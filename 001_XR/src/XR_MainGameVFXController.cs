/*
 * Looks up the XR game controller on Start and subscribes to its winline controller's
 * intro-started event, whose handler checks whether the winlines being introduced trigger a bonus.
 * Start must have run before an intro begins for the handler to receive it.
 */
using UnityEngine;

namespace XR
{
    public class XR_MainGameVFXController : MonoBehaviour
    {
        private XRGameController gameController;
        private bool IsGoldMode
        {
            get
            {
                return gameController.IsGoldMode;
            }
        }

        private void Start()
        {
            gameController = Singleton<AbstractGameController>.InstanceAs<XRGameController>();
            gameController.WinlineController.OnWinlinesIntroStartedEvent += OnWinlinesIntroStartedEvent;
        }

        private void OnWinlinesIntroStartedEvent(AbstractWinlinesController<XRWinlineModuleBase<XR_GridSlotBase, XR_GridSlotSymbol>, XR_GridSlotBase, XR_WinlineControllerData> wlController)
        {
            if (wlController.Data.bonusTriggering)
            {
            }
        }
    }
}
