/*
 * Switches the video deck between windows as the game moves between the base game and its bonuses.
 * At the start of a bonus transition it turns look-up on. At the end of the transition it picks
 * the window by the bonus's type and gives that window callbacks, so the window itself can turn
 * look-up on or off. When the game returns to idle, look-up is turned off and the base game window
 * comes back.
 */
using TMPro;
using UnityEngine;

namespace FG2
{
    public class FG2_GameVideoDeckController : GameVideoDeckControllerBase<FG2GameController, FG2_GameLayout, MainButtonBar, CanvasGroupVideoDeckWindow>
    {
        FG2_DoubleEagleCollectorVideoDeckWindow doubleEagleWindow;
        FG2_EagleFishingVideoDeckWindow eagleFishingWindow;
        FG2_ExtendedPlaysVideoDeckWindow extendedPlayWindow;

        private const string HNR_WINDOW = "HnRWindow";
        private const string IRISH_CHARM_WINDOW = "IrishCharmWindow";
        private const string PICK_POT_WINDOW = "PickPotWindow";
        
        #region Callback methodss and overrides

        protected override void Start()
        {
            base.Start();
            gameController.OnGameIdleEvent += OnGameBackToIdle;
            gameController.OnBonusTransitionInStart += OnBonusTransitionInStart;
            gameController.OnBonusTransitionInEnd += GameController_OnBonusTransitionInEnd;
        }
        /// <summary>
        /// Unsubscribes the same three handlers added in Start, so a destroyed controller receives
        /// no more game events.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            gameController.OnGameIdleEvent -= OnGameBackToIdle;
            gameController.OnBonusTransitionInStart -= OnBonusTransitionInStart;
            gameController.OnBonusTransitionInEnd -= GameController_OnBonusTransitionInEnd;
        }
        #endregion

        #region Callback methods
        private void OnGameBackToIdle()
        {
            // Look-up is turned off before the window changes so the base game window does not
            // open with look-up still on.
            TurnOffLookup();
            ChangeWindow("BaseGameWindow");
        }
        private void OnBonusTransitionInStart(BonusBase bonus)
        {
            TurnOnLookup();
        }
        private void GameController_OnBonusTransitionInEnd(BonusBase bonus)
        {
            // The type checks run in the order shown; a bonus that matches none of them leaves the
            // current window in place.
            if (bonus is FG2_PickPotBonus)
            {
                // The window registered under this name must be an
                // FG2_EagleFishingVideoDeckWindow, or the cast gives null and the next line
                // throws.
                eagleFishingWindow = ChangeWindow(PICK_POT_WINDOW) as FG2_EagleFishingVideoDeckWindow;
                // Plain assignment replaces whatever callback an earlier bonus left, so each
                // window holds only one handler per request.
                eagleFishingWindow.OnRequestTurnOnLookUp = () => TurnOnLookup();
                eagleFishingWindow.OnRequestTurnOffLookUp = () => TurnOffLookup();
            }
            else if (bonus is FG2WheelBonus)
            {
                extendedPlayWindow = ChangeWindow(IRISH_CHARM_WINDOW) as FG2_ExtendedPlaysVideoDeckWindow;
                extendedPlayWindow.OnRequestTurnOnLookUp = () => TurnOnLookup();
                extendedPlayWindow.OnRequestTurnOffLookUp = () => TurnOffLookup();
            }
            else if (bonus is FG2_HnRBonus)
            {
                doubleEagleWindow = ChangeWindow(HNR_WINDOW) as FG2_DoubleEagleCollectorVideoDeckWindow;
                doubleEagleWindow.OnRequestTurnOnLookUp = () => TurnOnLookup();
                doubleEagleWindow.OnRequestTurnOffLookUp = () => TurnOffLookup();
            }
        }
        #endregion
    }
}
