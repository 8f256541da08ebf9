#region Using

/* UNITY */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using TMPro;

#endregion



namespace Games.ZR._Scripts
{
    /// <inheritdoc />
    public class ZRPopupValueEagleFishing : ZRPopupValueBase
    {
        [Header("PopUp Canvas Group")]
        [SerializeField]
        CanvasGroup popup;


        /// <inheritdoc />
        public override RoutineCancelToken Show()
        {
            // The canvas group is made fully visible before the base show runs, because
            // CloseImmediate leaves it at alpha 0.
            popup.alpha = 1;
            return base.Show();
        }


        /// <inheritdoc />
        public override void CloseImmediate()
        {
            // Stop timelines
            appearTimeline.Stop();
            // Both timelines are stopped before the fade, so an appear or disappear animation that
            // is still playing does not run on after the immediate close.
            disappearTimeline.Stop();

            // Close game object / fade canvas
            popup.alpha = 0;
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
