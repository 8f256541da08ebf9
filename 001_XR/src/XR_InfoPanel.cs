/*
 * Adds a second plays text and a skip button to the base info panel. A click disables the button
 * and raises OnSkipButtonPressed. Each plays change formats playsDraftText with the current and
 * total plays, writes it to the extra text when one is assigned, and passes it on through the base
 * event. The total win text is shown only when the total is above zero.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace XR
{
    public class XR_InfoPanel : InfoPanelBase {

        [Header("Double Eagle")]
        [SerializeField] private TextMeshProUGUI playsTextInfoPanel;
        private int promptOutTriggerID = Animator.StringToHash("Out");

        [SerializeField] private GenericButton skipButton;
        public GenericButton SkipButton { get { return skipButton; } }
        public event System.Action OnSkipButtonPressed;

        /// <summary>
        /// Subscribes only when a button is assigned, so the panel also works without one.
        /// </summary>
        private void Awake()
        {
            if (skipButton != null)
            {
                skipButton.onClickEvent += SkipButton_onClickEvent;
            }
        }

        private void SkipButton_onClickEvent(GenericButton button)
        {
            // The button is turned off before listeners run.
            EnableSkip(false);
            OnSkipButtonPressed?.Invoke();
        }

        public void EnableSkip(bool enable)
        {
            if (skipButton != null)
            {
                skipButton.Disabled = !enable;
            }
        }

        public override void SetPlay(int currentPlay)
        {
            UpdatePlays();
            base.SetPlay(currentPlay);
        }

        public override void SetTotalPlays(int totalPlays)
        {
            UpdatePlays();
            base.SetTotalPlays(totalPlays);
        }

        protected override void UpdatePlays() {
            base.UpdatePlays();
            string playsString = string.Format(playsDraftText, currentPlay, totalPlays);
            playsTextInfoPanel?.SetText(playsString);
            InvokeOnPlaysValueChanged(playsString);
        }

        public override void SetTotalWin(int totalWin)
        { 
            totalWinText.gameObject.SetActive(totalWin > 0);
            base.SetTotalWin(totalWin);
        }
    }
}
