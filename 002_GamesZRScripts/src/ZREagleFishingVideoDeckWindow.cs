/*
 * Runs a video deck window shown during a bonus. After the base start, it takes entry 2 of the
 * controller's bonus list as a ZRLockedRowHnRBonus and puts its own skip button in slave mode to
 * that bonus's skip button. Both the start and the end of the window opening re-enable the volume
 * button, and the end also raises OnRequestTurnOffLookUp.
 */
using TMPro;
using UnityEngine;

namespace Games.ZR._Scripts
{
    public class ZREagleFishingVideoDeckWindow : GameVideoDeckWindowBase<ZRGameController, ZRGameLayout, MainButtonBar>
    {
        [Header("Eagle Fishing")]
        [SerializeField] private ImageButton skipButton;
        [SerializeField] private ImageButton volumeButton;
        [SerializeField] private TextMeshProUGUI playCount;

        private ZRLockedRowHnRBonus lockedHNR;
        public System.Action OnRequestTurnOnLookUp;
        public System.Action  OnRequestTurnOffLookUp;
        protected override void Start()
        {
            base.Start();
            lockedHNR  = gameController.bonuses[2] as ZRLockedRowHnRBonus;
           // Initialize reads lockedHNR, so it has to run after the assignment above.
           Initialize();
        }
        
        private void Initialize()
        {
            skipButton.SetSlaveMode(lockedHNR.SkipButton);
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
            playCount.text = $"{plays} of {totalPlays}";
        }
    }
}
