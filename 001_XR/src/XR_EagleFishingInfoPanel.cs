/*
 * Info panel that mirrors the base class's play counter into its own text field and toggles a skip
 * button. Turning the prompt on only activates its object. Turning it off fires the Out trigger
 * and deactivates the object once that state's length has passed.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace XR
{
    public class XR_EagleFishingInfoPanel : InfoPanelBase
    {
        [Header("Honey Pot")]
        [SerializeField] private ImageButton skipButton;
        [SerializeField] private Animator promptAnim;
        [SerializeField] private TextMeshProUGUI playsInfoPanel;
        /// <summary>
        /// The trigger name is hashed once per instance, so SetTrigger does not hash the string on
        /// every call.
        /// </summary>
        private int promptOutTriggerID = Animator.StringToHash("Out");

        public void SetSkipButtonState(bool state)
        {
            skipButton.Disabled = !state;
        }

        public void SetActivePrompt(bool state)
        {
            if (state)
            {
                promptAnim.gameObject.SetActive(state);
                return;
            }
            
            // The object stays active here so the Out animation can play, and WaitPromptAnim
            // deactivates it afterwards.
            promptAnim.SetTrigger(promptOutTriggerID);
            StartCoroutine(WaitPromptAnim());
        }

        public override void SetPlay(int currentPlay)
        {
            base.SetPlay(currentPlay);
            UpdatePlays();
        }

        public override void SetTotalPlays(int totalPlays)
        {
            base.SetTotalPlays(totalPlays);
            UpdatePlays();
        }

        protected override void UpdatePlays()
        {
            string draft = string.Format(playsDraftText, currentPlay, totalPlays);
            // A missing text field is skipped, but the formatted string is still passed to the
            // change event.
            playsInfoPanel?.SetText(draft);
            InvokeOnPlaysValueChanged(draft);
        }
        
        private IEnumerator WaitPromptAnim()
        {
            // One frame passes so the Animator can enter the Out state; reading the length at once
            // would give the previous state's length.
            yield return null;
            yield return new WaitForSeconds(promptAnim.GetCurrentAnimatorStateInfo(0).length);
            promptAnim.gameObject.SetActive(false);
        }
    }
}
