/*
 * Mirrors the wheel bonus (the controller's second bonus) on the video deck. Its skip button is
 * slaved to the wheel's skip button and is made interactable on each opening. Its play counter
 * shows each text that the bonus base raises. When an opening finishes, volume is enabled and the
 * controller is asked to turn look-up off.
 */
using TMPro;
using UnityEngine;

namespace FG2
{
    public class FG2_ExtendedPlaysVideoDeckWindow : GameVideoDeckWindowBase<FG2GameController, FG2_GameLayout, MainButtonBar>
    {
        [Header("Extended Plays")]
        [SerializeField] private ImageButton skipButton;
        [SerializeField] private ImageButton volumeButton;
        [SerializeField] TMP_Text playCount;

        [SerializeField] private FG2_BonusBase bonusBase;

        FG2WheelBonus wheelBonus;

        public System.Action OnRequestTurnOnLookUp;
        public System.Action OnRequestTurnOffLookUp;


        protected override void Start()
        {
            base.Start();
            // A null cast result here would fail at SetSlaveMode below, so the second bonus must
            // be an FG2WheelBonus.
            wheelBonus = gameController.bonuses[1] as FG2WheelBonus;
            skipButton.Interactable = true;
            bonusBase.OnPlaysUpdated += OnPlayCounterChanges;

            skipButton.SetSlaveMode(wheelBonus.m_SkipButton);
        }

        protected override void OnWindowOpenEnd()
        {
            base.OnWindowOpenEnd();
            volumeButton.Disabled = false;
            // The callback is assigned by the controller, and the null check covers the case where
            // none has been assigned.
            OnRequestTurnOffLookUp?.Invoke();
        }

        private void OnPlayCounterChanges(string plays)
        {
            playCount.text = plays;
        }

        protected override void OnWindowOpenStart()
        {
            skipButton.Interactable = true;
        }
    }
}
