/*
 * Shows a value popup in one coroutine: intro sound, appear timeline, Close, then the disappear
 * timeline, with isOpen true only between the two timelines. Show starts that coroutine and
 * returns a RoutineCancelToken whose cancel action clears both flags and leaves the popup at the
 * disappear timeline's last frame.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace Games.BF._Scripts
{
    public abstract class BFPopupValueBase : BFPopupBase
    {
        [SerializeField]
        protected TextMeshProUGUI valueText;

        public override RoutineCancelToken Show()
        {
            var r = StartCoroutine(ShowAnimCoroutine());
            return new RoutineCancelToken(this, r, () =>
            {
                isOpen = false;
                isClosing = false;
                appearTimeline.Stop();
                // Setting the time to the duration and calling Evaluate applies the final hidden
                // frame at once instead of playing the timeline.
                disappearTimeline.time = disappearTimeline.duration;
                disappearTimeline.Evaluate();
            });
        }

        public virtual void SetValue(int value)
        {
            // The value is shown through PulltabsUtility.FormatCash, the same formatter the
            // winline prize texts use.
            valueText.text = PulltabsUtility.FormatCash(value);
        }

        private IEnumerator ShowAnimCoroutine()
        {
            isOpen = false;
            isClosing = false;

            PopUpIntroSfx.Play();
            yield return appearTimeline.PlayDelayed();
            isOpen = true;

            Close();
            yield return disappearTimeline.PlayDelayed();
            isOpen = false;
            isClosing = false;
        }
    }
}
