/*
 * Adds a canvas group to the base value popup, so the popup can be shown by setting its alpha to
 * full or removed at once. CloseImmediate stops both timelines before hiding, so neither of them
 * can change the popup after it has closed.
 */
using UnityEngine;

namespace FG2
{
    public class FG2_PopupValueEagleFishing : FG2PopupValueBase
    {
        [Header("PopUp Canvas Group")]
        [SerializeField] private CanvasGroup popup;

        public override RoutineCancelToken Show()
        {
            // Alpha is set before the base Show runs, so the popup is visible for the whole appear
            // sequence.
            popup.alpha = 1;
            return base.Show();
        }

        public virtual void CloseImmediate()
        {
            appearTimeline.Stop();
            disappearTimeline.Stop();
            popup.alpha = 0;

            HideAllFishes();
            Close();
        }

        private void DisplayFish()
        {
            HideAllFishes();
        }

        private void HideAllFishes()
        {

        }

        public void SetPreyFish(int index)
        {
        }
    }
}
