/*
 * Extends the base info panel. Each change to the play count or total also rewrites a second plays
 * label and raises the plays-changed notification. The plays text pulses when the total changes,
 * the total win label is hidden at zero, and skip button clicks become an event.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace CT
{
    public class CT_InfoPanel : InfoPanelBase
    {
        [Header("UI References")]
        [SerializeField] private TextMeshProUGUI playsTextInfoPanel;
        [SerializeField] private GenericButton skipButton;
        
        private readonly int promptOutTriggerID = Animator.StringToHash("Out");
        private float scaleMultiplier = 1.5f;
        private float duration = 0.25f;


        public GenericButton SkipButton => skipButton;

        public event System.Action OnSkipButtonPressed;

        private void Awake()
        {
            if (skipButton != null)
                skipButton.onClickEvent += SkipButton_onClickEvent;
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

            // Scales up by 1.5× over 0.25 s, then back to the scale read here, 0.5 s in all.
            Vector3 baseScale = playsText.transform.localScale;

            Sequence sequence = DOTween.Sequence();

            sequence.Append(playsText.transform.DOScale(baseScale * scaleMultiplier, duration).SetEase(Ease.OutQuad));
            sequence.Append(playsText.transform.DOScale(baseScale, duration).SetEase(Ease.InQuad));
            sequence.Play();
        }
        public override void SetTotalWin(int totalWin)
        {
            // Hidden when the total win is 0 or less.
            totalWinText.gameObject.SetActive(totalWin > 0);
            base.SetTotalWin(totalWin);
        }

        protected override void UpdatePlays()
        {
            base.UpdatePlays();
            // playsDraftText receives currentPlay and then totalPlays as format arguments.
            var text = string.Format(playsDraftText, currentPlay, totalPlays);
            playsTextInfoPanel?.SetText(text);
            InvokeOnPlaysValueChanged(text);
        }

        private void SkipButton_onClickEvent(GenericButton button)
        {
            // The button is disabled before subscribers are notified.
            skipButton.Disabled = true;
            OnSkipButtonPressed?.Invoke();
        }
    }
}
