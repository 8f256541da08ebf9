/*
 * Finds the game controller at Start and listens for the start of the winline intro; the handler
 * only reads, into a local variable, whether those winlines trigger a bonus.
 */
using UnityEngine;

namespace CT
{
    public class CT_MainGameVFXController : MonoBehaviour
    {
        private CTGameController gameController;

        private bool IsGoldMode => gameController.IsGoldMode;

        void Start()
        {
            gameController = AbstractGameController.InstanceAs<CTGameController>();
            
            gameController.WinlineController.OnWinlinesIntroStartedEvent += OnWinlinesIntroStartedEvent;
        }

        private void OnWinlinesIntroStartedEvent(AbstractWinlinesController<CTWinlineModuleBase<CT_GridSlotBase, CT_GridSlotSymbol>, CT_GridSlotBase, CT_WinlineControllerData> wlController)
        {
            bool isBonus = wlController.Data.bonusTriggering;
        }
    }
}
