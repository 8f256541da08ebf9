/*
 * Drives a Spine character that loops randomly chosen idle animations and breaks out of them for a
 * touch reaction or for symbol and feature wins raised by the game controller. Start initialises
 * the skeleton. Only if an AnimationState exists afterwards does it start idling and wire the
 * buttons and controller events. Every animation goes through SetSpineAnimation on track 0, and
 * each completion callback calls PlayRandomIdleAnimation, so a finished animation hands back to
 * idling. The isPlayingTouch flag is the state shared between these paths: it blocks repeat
 * touches until an animation completes and idle resumes.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Games;
using Games.ZR;
using Games.ZR._Scripts;
using Newtonsoft.Json.Linq;
using Spine;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Games.ZR._Scripts
{
    public class BaseGameZeusCharacterController : MonoBehaviour
    {
        [field: SerializeField] public List<Button> Button {get; private set;}
        [SerializeField] private SkeletonAnimation m_SkeletonAnimation;
        [SerializeField] private AnimationReferenceAsset[] m_IdleAnimations;
        [SerializeField] private AnimationReferenceAsset m_SymbolWinAnimation;
        [SerializeField] private AnimationReferenceAsset m_FeatureWinAnimation;
        [SerializeField] private AnimationReferenceAsset m_TouchAnimation;
        [SerializeField] private CustomAudioClip m_CharacterTouched;
        [SerializeField] private CustomAudioClip m_FeatureWinSFX;

        /// <summary>
        /// Set when the touch animation starts and cleared only in PlayRandomIdleAnimation. A
        /// symbol or feature win that interrupts a touch leaves it set until that win's animation
        /// completes.
        /// </summary>
        private bool isPlayingTouch = false;
        /// <summary>
        /// Track entry returned by the most recent SetAnimation call on track 0.
        /// </summary>
        private TrackEntry currentTrackEntry;

        protected ZRGameController gameController => Singleton<AbstractGameController>.InstanceAs<ZRGameController>();

        private void Start()
        {
            try
            {
                // Initialize is called with overwrite set. A failure is only logged, so the null
                // check below decides whether setup continues.
                m_SkeletonAnimation.Initialize(true);
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"Spine initialize failed: {ex.Message}");
            }

            if (m_SkeletonAnimation.AnimationState == null)
            {
                Debug.LogError("AnimationState is still null after initialization. Check SkeletonDataAsset.");
                // Returning here leaves the buttons and the win events unsubscribed, so the
                // character never reacts to touches or wins.
                return;
            }
            
            PlayRandomIdleAnimation();

            foreach (var btn in Button)
            {
                if (btn != null)
                {
                    btn.onClick.AddListener(PlayTouchAnimation);
                }
            }
            
            gameController.OnSymbolWin += PlaySymbolWinAnimation;
            gameController.OnFeatureWin += PlayFeatureWinAnimation;
        }

        private void PlayRandomIdleAnimation()
        {
            if (m_IdleAnimations == null || m_IdleAnimations.Length == 0) return;

            var selected = m_IdleAnimations.GetRandom();

            // The idle is set to loop, but Spine raises Complete at the end of each loop pass, so
            // the completion callback picks a fresh random idle after every pass.
            SetSpineAnimation(selected, loop: true, onComplete: OnIdleAnimationComplete);
            isPlayingTouch = false;
        }

        private void PlayTouchAnimation()
        {
            // A touch is ignored while one is already playing, and a missing touch animation also
            // suppresses the touch sound.
            if (!isPlayingTouch && m_TouchAnimation != null)
            {
                SetSpineAnimation(m_TouchAnimation, loop: false, onComplete: OnTouchAnimationComplete);
                isPlayingTouch = true;
                
                m_CharacterTouched?.Play();
            }
        }

        private void PlaySymbolWinAnimation()
        {
            if (m_SymbolWinAnimation != null)
            {
                SetSpineAnimation(m_SymbolWinAnimation, loop: false, onComplete: OnWinAnimationComplete);
            }
        }
        
        private void PlayFeatureWinAnimation()
        {
            if (m_FeatureWinAnimation != null)
            {
                SetSpineAnimation(m_FeatureWinAnimation, loop: false, onComplete: OnFeatureWinAnimationComplete);
                m_FeatureWinSFX?.Play();
            }
        }

        private void SetSpineAnimation(AnimationReferenceAsset animRef, bool loop, Action onComplete)
        {
            // With no skeleton or no animation the call does nothing, so the caller's completion
            // callback never fires and the current animation keeps playing.
            if (m_SkeletonAnimation == null || animRef == null) return;
            
            if (m_SkeletonAnimation.AnimationState == null)
            {
                // Retries initialisation here in case Start could not create the AnimationState.
                m_SkeletonAnimation.Initialize(true);
            }

            if (m_SkeletonAnimation.AnimationState == null)
            {
                Debug.LogError("AnimationState is null, cannot set animation. Check the SkeletonDataAsset and initialization.");
                return;
            }

            if (currentTrackEntry != null)
            {
                currentTrackEntry.Complete -= CompleteHandler;
            }

            // Track 0 is replaced outright, so any win, touch or idle request interrupts whatever
            // was playing.
            currentTrackEntry = m_SkeletonAnimation.AnimationState.SetAnimation(0, animRef, loop);

            if (onComplete != null)
            {
                currentTrackEntry.Complete += CompleteHandler;
            }

            // The local handler captures this call's onComplete. It detaches itself before
            // invoking, so one track entry triggers the callback at most once, even for a looping
            // idle.
            void CompleteHandler(TrackEntry trackEntry)
            {
                trackEntry.Complete -= CompleteHandler;
                onComplete?.Invoke();
            }
        }

        private void OnIdleAnimationComplete()
        {
            PlayRandomIdleAnimation();
        }
        
        private void OnTouchAnimationComplete()
        {
            PlayRandomIdleAnimation();
        }

        private void OnWinAnimationComplete()
        {
            PlayRandomIdleAnimation();
        }
        
        private void OnFeatureWinAnimationComplete()
        {
            PlayRandomIdleAnimation();
        }
    }
}
