/*
 * Drives a Spine character on track 0. It plays random idle clips and switches to touch, win,
 * instant-win, entry or exit clips, and every clip except exit hands control back to idle when its
 * completion callback fires. A button press triggers the touch clip, and the game controller's win
 * event triggers a random win clip. SetSpineAnimation replaces the current clip and attaches a
 * one-shot completion handler.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;

namespace XR
{
    public class XR_LeprechaunCharacterBehaviour : MonoBehaviour
    {
        [SerializeField] SkeletonAnimation m_SkeletonAnimation;
        [SerializeField] SkeletonAnimation m_SpeelSkeleton;
        [SerializeField] AnimationReferenceAsset[] m_IdleAnimations;
        [SerializeField] AnimationReferenceAsset[] m_WinAnimations;
        [SerializeField] AnimationReferenceAsset m_EntryAnimation;
        [SerializeField] AnimationReferenceAsset m_TouchAnimation;
        [SerializeField] AnimationReferenceAsset m_InstantWinAnimation;
        [SerializeField] AnimationReferenceAsset m_Spell;
        [SerializeField] AnimationReferenceAsset m_ExitAnimation;

        [SerializeField] CustomAudioClip CharacterTouched;
        [SerializeField] CustomAudioClip CharacterWin;

        [field: SerializeField] public Button Button { get; private set; }

        /// <summary>
        /// True while the touch clip plays, which blocks repeated taps until
        /// PlayRandomIdleAnimation clears it.
        /// </summary>
        bool isPlayingTouch = false;
        TrackEntry currentTrackEntry;

        /// <summary>
        /// Resolved from the singleton on every access.
        /// </summary>
        protected XRGameController gameController { get { return Singleton<AbstractGameController>.InstanceAs<XRGameController>(); } }

        void Awake()
        {
            PlayRandomIdleAnimation();
            Button.onClick.AddListener(PlayTouchAnimation);
            gameController.OnWin += PlayWinAnimation;
        }

        void PlayRandomIdleAnimation()
        {
            if (m_IdleAnimations == null || m_IdleAnimations.Length == 0)
                return;

            AnimationReferenceAsset animAsset = m_IdleAnimations.GetRandom();

            // Rerolls until the pick differs by name from the clip now playing, so two idles in a
            // row are different. With a single idle, or before anything has played, the first pick
            // is kept.
            while (m_IdleAnimations.Length > 1 && currentTrackEntry != null && animAsset.Animation.Name == currentTrackEntry.Animation.Name)
                animAsset = m_IdleAnimations.GetRandom();

            // Set to loop, but the completion handler fires at the end of the first cycle and
            // picks another idle, so each idle plays one cycle before switching.
            SetSpineAnimation(animAsset, true, OnIdleAnimationComplete);
            isPlayingTouch = false;
        }

        void PlayTouchAnimation()
        {
            if (!isPlayingTouch && m_TouchAnimation != null)
            {
                SetSpineAnimation(m_TouchAnimation, false, OnTouchAnimationComplete);
                isPlayingTouch = true;
                CharacterTouched.Play();
            }
        }

        void PlayWinAnimation()
        {
            if (m_WinAnimations == null || m_WinAnimations.Length == 0)
                return;

            AnimationReferenceAsset animAsset = m_WinAnimations.GetRandom();
            SetSpineAnimation(animAsset, false, OnWinAnimationComplete);
        }

        public void PlayInstantWinAnimation()
        {
            // The spell plays on the second skeleton, which is checked with Unity's object test,
            // while the instant-win clip plays on the main skeleton.
            if(m_InstantWinAnimation != null && m_SpeelSkeleton)
            {
                m_SpeelSkeleton.AnimationState.SetAnimation(0, m_Spell, false);
                SetSpineAnimation(m_InstantWinAnimation, false, OnInstantWinAnimationComplete);
                CharacterWin.Play();
            }
        }

        void SetSpineAnimation(AnimationReferenceAsset animRef, bool loop, System.Action onComplete)
        {
            if (m_SkeletonAnimation == null || animRef == null)
                return;

            if (currentTrackEntry != null)
                currentTrackEntry.Complete -= x => onComplete?.Invoke(); ;

            // SetAnimation on track 0 replaces whatever clip was playing there.
            currentTrackEntry = m_SkeletonAnimation.AnimationState.SetAnimation(0, animRef, loop);

            if (onComplete != null)
            {
                Spine.AnimationState.TrackEntryDelegate completeHandler = null;
                // The handler removes itself on its first completion, so onComplete runs once even
                // for looping clips.
                completeHandler = x =>
                {
                    x.Complete -= completeHandler;
                    onComplete?.Invoke();
                };
                currentTrackEntry.Complete += completeHandler;
            }
        }

        void OnIdleAnimationComplete()
        {
            PlayRandomIdleAnimation();
        }

        void OnTouchAnimationComplete()
        {
            PlayRandomIdleAnimation();
        }

        void OnWinAnimationComplete()
        {
            PlayRandomIdleAnimation();
        }

        void OnInstantWinAnimationComplete()
        {
            PlayRandomIdleAnimation();
        }

        public IEnumerator PlayEnterOrExit(CharacterEnterState characterEnterState)
        {
            AnimationReferenceAsset animRef = characterEnterState == CharacterEnterState.ENTER ? m_EntryAnimation : m_ExitAnimation;

            bool finished = false;
            SetSpineAnimation(animRef, false, () => finished = true);
            // Suspends the caller until the clip's completion handler sets finished.
            yield return new WaitWhile(() => { return !finished; });

            // Only the entry clip resumes idling; after the exit clip no new clip is set.
            if (characterEnterState == CharacterEnterState.ENTER)
                PlayRandomIdleAnimation();
        }



        public enum CharacterEnterState
        {
            EXIT,
            ENTER
        }
    }

    public static class ArrayExtensions
    {
        /// <summary>
        /// One generator is shared by every call, so picks from all arrays come from a single
        /// sequence.
        /// </summary>
        private static System.Random rng = new System.Random();

        public static T GetRandom<T>(this T[] array)
        {
            // Returns the type's default, which is null for reference types, when there is nothing
            // to pick.
            if (array == null || array.Length == 0)
                return default;
            // Next returns a value from 0 to Length minus 1, so for a three-element array the
            // index is 0, 1 or 2.
            int index = rng.Next(array.Length);
            return array[index];
        }
    }
}
