/*
 * Mirrors the hold-and-respin bonus (the controller's first bonus) on the video deck. Its skip
 * button follows that bonus's skip button, and its play counter shows each text that the bonus
 * base raises. The two public methods are the hooks for the look-up state: each one calls the
 * controller-assigned callback and switches the volume button so it is usable only while look-up
 * is off.
 */
using TMPro;
using UnityEngine;

namespace FG2
{
    public class FG2_DoubleEagleCollectorVideoDeckWindow : GameVideoDeckWindowBase<FG2GameController, FG2_GameLayout, MainButtonBar>
    {
        [Header("Double Eagle Collector")]
        [SerializeField] private ImageButton skipButton;
        [SerializeField] private ImageButton volumeButton;
        [SerializeField] TMP_Text playCount;

        [SerializeField] private FG2_BonusBase bonusBase;

        FG2_HnRBonus doubleEagleCollector;

        public System.Action OnRequestTurnOnLookUp;
        public System.Action OnRequestTurnOffLookUp;

        protected override void Start()
        {
            base.Start();

            // The cast gives null if the first bonus is not an FG2_HnRBonus, and Initialize then
            // dereferences it, so the bonus order must hold.
            doubleEagleCollector = gameController.bonuses[0] as FG2_HnRBonus;

            bonusBase.OnPlaysUpdated += OnPlayCounterChanges;
            // Runs after the subscription, so the skip button is only slaved once the bonus
            // reference is set.
            Initialize();
        }

        void Initialize()
        {
            skipButton.SetSlaveMode(doubleEagleCollector.SkipButton);
        }

        protected override void OnWindowOpenStart()
        {
            base.OnWindowOpenStart();
            // Each opening re-enables volume, since a look-up request may have disabled it during
            // an earlier bonus.
            volumeButton.Disabled = false;
        }

        private void OnPlayCounterChanges(string plays)
        {
            playCount.text = plays;
        }

        public void EnableLookUpAndDisableVolume()
        {
            OnRequestTurnOnLookUp?.Invoke();
            volumeButton.Disabled = true;
        }

        public void DisableLookUpAndEnableVolume()
        {
            OnRequestTurnOffLookUp?.Invoke();
            volumeButton.Disabled = false;
        }
    }
}
