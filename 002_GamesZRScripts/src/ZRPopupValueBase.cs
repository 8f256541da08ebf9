using System.Collections;
using UnityEngine;
using UnityEngine.Playables;

namespace Games.ZR._Scripts
{
    /// <summary>
    /// A popup shown through its appear timeline and hidden through its disappear timeline.
    /// </summary>
    public abstract class ZRPopupValueBase : MonoBehaviour
    {
        [SerializeField]
        protected PlayableDirector appearTimeline;
        [SerializeField]
        protected PlayableDirector disappearTimeline;
        [SerializeField]
        protected CustomAudioClip PopUpIntroSfx;

        protected bool isOpen;
        protected bool isClosing;

        /// <summary>
        /// Stopping the token leaves the popup where it is; CloseImmediate hides it.
        /// </summary>
        public virtual RoutineCancelToken Show()
        {
            return new RoutineCancelToken(this, ShowAnimCoroutine());
        }

        public virtual void Close()
        {
            isOpen = false;
            isClosing = true;
            disappearTimeline.Play();
        }

        public virtual void CloseImmediate()
        {
            appearTimeline.Stop();
            disappearTimeline.Stop();
            isOpen = false;
            isClosing = false;
        }

        private IEnumerator ShowAnimCoroutine()
        {
            isOpen = false;
            isClosing = false;

            PopUpIntroSfx?.Play();
            yield return appearTimeline.PlayDelayed();
            isOpen = true;

            Close();
            yield return disappearTimeline.PlayDelayed();
            isOpen = false;
            isClosing = false;
        }
    }
}
