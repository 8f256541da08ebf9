/*
 * Runs a video deck window shown during a bonus. After the base start, it takes entry 1 of the
 * controller's bonus list as a ZRMultiplierHnRPlaysBonus and puts its own skip button in slave
 * mode to that bonus's skip button. Both the start and the end of the window opening re-enable the
 * volume button, and the end also raises OnRequestTurnOffLookUp.
 */
using TMPro;
using UnityEngine;

namespace Games.ZR._Scripts
{
    public class ZRDoubleEagleCollectorVideoDeckWindow : GameVideoDeckWindowBase<ZRGameController, ZRGameLayout, MainButtonBar>
    {
        [Header("Double Eagle Collector")]
        [SerializeField] private ImageButton skipButton;
        [SerializeField] private ImageButton volumeButton;
        [SerializeField] private TextMeshProUGUI playCount;

        private ZRMultiplierHnRPlaysBonus multiplierHnR;
        public System.Action OnRequestTurnOnLookUp;
        public System.Action  OnRequestTurnOffLookUp;
        protected override void Start()
        {
            base.Start();
            multiplierHnR = gameController.bonuses[1] as ZRMultiplierHnRPlaysBonus;
            // Initialize reads multiplierHnR, so it has to run after the assignment above.
            Initialize();
        }

        private void Initialize()
        {
            skipButton.SetSlaveMode(multiplierHnR.SkipButton);
        }

        protected override void OnWindowOpenEnd()
        {
            base.OnWindowOpenEnd();
            volumeButton.Disabled = false;
            OnRequestTurnOffLookUp?.Invoke();
        }
        protected override void OnWindowOpenStart()
        {
            base.OnWindowOpenStart();
            volumeButton.Disabled = false;
        }

        public void SetFreePlays(int plays, int totalPlays)
        {
            // Example: plays 3 and totalPlays 10 show "3 of 10".
            playCount.text = $"{plays} of {totalPlays}";
        }
    }
}
