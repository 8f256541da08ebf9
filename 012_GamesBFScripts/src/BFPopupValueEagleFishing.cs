/*
 * Value popup that makes its canvas group fully visible on Show. CloseImmediate stops both
 * timelines, sets the group's alpha to 0 and then runs the normal Close.
 */
using UnityEngine;

namespace Games.BF._Scripts
{
    public class BFPopupValueEagleFishing : BFPopupValueBase
    {
        [Header("PopUp Canvas Group")]
        [SerializeField] CanvasGroup popup;

        public override RoutineCancelToken Show()
        {
            popup.alpha = 1f;
            return base.Show();
        }

        public override void CloseImmediate()
        {
            // Both timelines are stopped before alpha is set to 0, so no running appear or
            // disappear animation keeps playing on a hidden popup.
            appearTimeline.Stop();
            disappearTimeline.Stop();
            popup.alpha = 0f;
            HideAllFishes();
            Close();
        }

        void HideAllFishes()
        {

        }
        public void SetPreyFish(int index)
        {

        }
    }
}
