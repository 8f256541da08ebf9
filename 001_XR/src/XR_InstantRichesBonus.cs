/*
 * Runs the instant-win bonus on top of XR_BonusBase. Setup clears the Spine skeleton, the fade and
 * the info panel, and disables skip. TransitionInRoutineInternal plays the intro video and swaps
 * base-game rendering for bonus rendering behind it. It then starts MainRoutine, which shows the
 * Spine intro and loop, the prize text and the panel totals for three seconds. After the outro it
 * starts EndRoutine and later resets the pot. MainRoutineInternal plays the leprechaun and fills
 * the pot with a coin shower before deferring to the base. TransitionOutRoutineInternal mirrors
 * the intro with the outro clip.
 */
using System.Collections;
using System.Collections.Generic;
using _Core._Scripts.Utility;
using ScriptsSharedByGames.Utils;
using DG.Tweening;
using Spine.Unity;
using TMPro;
using UnityEngine;

namespace XR
{
    public class XR_InstantRichesBonus : XR_BonusBase
    {
        [SerializeField] private SkeletonAnimation m_InstantRichesSkeleton;
        [SerializeField] private AnimationReferenceAsset m_IntroInstantRiches;
        [SerializeField] private AnimationReferenceAsset m_LoopIdleInstantRiches;
        [SerializeField] private AnimationReferenceAsset m_OutroIdleInstantRiches;
        [SerializeField] private XR_CollectorVisualController potVisualController;
        [SerializeField] private XR_LeprechaunCharacterBehaviour leprechaunCharacter;
        [SerializeField] private TextMeshProUGUI winAmountText;
        [SerializeField] private Vector3 coinShowerPosition;
        [SerializeField] private ParticleSystem coinShowerPFX;
        [SerializeField] private SpriteRenderer backgroundFade;
        [SerializeField] private float fadeSpeed;
        [SerializeField] private float fadeAlpha;

        [SerializeField] private CustomAudioClip m_InstantRichesWinAudio;
        [SerializeField] private CustomAudioClip m_InstantRichesCharacterAudio;

        [SerializeField] private UIRawImageVideoPlayer transitionVideoPlayer;
        [SerializeField] private UnityEngine.Video.VideoClip transtionInClip;
        [SerializeField] private UnityEngine.Video.VideoClip transtionOutClip;

        [Header("SFX")]
        [SerializeField] private CustomAudioClip transitionIntroSfx;
        [SerializeField] private CustomAudioClip transitionOutroSfx;

        [SerializeField] XR_InfoPanel m_InfoPanel;

        /// <summary>
        /// Created once and yielded on every run of MainRoutineInternal, so those waits reuse the
        /// same objects.
        /// </summary>
        private readonly WaitForSeconds basePotFillDelay = new WaitForSeconds(2.5f);
        private readonly WaitForSeconds zapDelay = new WaitForSeconds(3.75f);

        private bool isContinueClicked;

        #region Unity Functions

        /// <summary>
        /// Hides the prize text and clears the fade at start, so neither shows before the bonus
        /// runs.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            winAmountText.gameObject.SetActive(false);
            backgroundFade.color = Color.clear;
        }

        #endregion
        
        public override void Setup()
        {
            base.Setup();
            isContinueClicked = false;
            m_InstantRichesSkeleton.ClearState();
            backgroundFade.color = Color.clear;
            // Skip stays off until the intro transition enables it.
            m_SkipButton.Disabled = true;


            // The panel starts at one play and no win. MainRoutine writes the prize later.
            m_InfoPanel.SetTotalWin(0);
            m_InfoPanel.SetTotalPlays(1);
            m_InfoPanel.SetPlay(1);
        }

        #region Transitions

        protected override IEnumerator TransitionInRoutineInternal()
        {
            m_SkipButton.Disabled = false;
            transitionVideoPlayer.Play(transtionInClip, false, videoSpeed);
            transitionIntroSfx?.Play();
            // Polls each frame until the video passes frame 54. The rendering swap happens at
            // frame 55, behind the video.
            while (transitionVideoPlayer.VideoPlayer.frame <= 54)
            {
                yield return null;
            }

            SetBaseGameActiveState(false);
            SetBonusRendering(true);

            // Waits out the rest of the clip plus 0.25 s. MainRoutine is then started on its own,
            // so this routine ends without waiting for it.
            yield return transitionVideoPlayer.waitWhilePlaying;
            yield return new WaitForSeconds(0.25f);

            StartCoroutine(MainRoutine());
        }

        protected override IEnumerator TransitionOutRoutineInternal()
        {
            transitionVideoPlayer.Play(transtionOutClip, false, videoSpeed);
            transitionOutroSfx?.Play();
            // Same frame threshold as the intro, so base-game rendering returns while the outro
            // video covers the screen.
            while (transitionVideoPlayer.VideoPlayer.frame <= 54)
            {
                yield return null;
            }

            SetBaseGameActiveState(true);
            SetBonusRendering(false);
            yield return transitionVideoPlayer.waitWhilePlaying;
        }

        #endregion

        #region Main

        protected override IEnumerator MainRoutine()
        {
            // DOFade takes the end alpha and a duration, so fadeSpeed is the fade time in seconds.
            // The tween is not awaited.
            backgroundFade.DOFade(fadeAlpha, fadeSpeed);
            // Clearing tracks first keeps any leftover animation on track 0 from mixing into the
            // intro.
            m_InstantRichesSkeleton.AnimationState.ClearTracks();
            m_InstantRichesSkeleton.state.SetAnimation(0, m_IntroInstantRiches, false);

            Singleton<SoundManager>.Instance.PlaySingle(m_InstantRichesWinAudio);


            winAmountText.gameObject.SetActive(true);
            // Queues the loop after the intro, so it plays once the intro
            // finishes.
            m_InstantRichesSkeleton.state.AddAnimation(0, m_LoopIdleInstantRiches, true, 0f);

            // The prize is formatted as cash and shown for the three-second wait below.
            winAmountText.text = PulltabsUtility.FormatCash(prize);

            m_InfoPanel.SetTotalWin(prize);
            m_InfoPanel.SetTotalPlays(1);
            m_InfoPanel.SetPlay(1);
            AbstractGameController.Instance.TakeGameRecall("Instant Win", 1f);
            yield return YieldInstructionUtility.RequestWaitForSeconds(3f);

            winAmountText.gameObject.SetActive(false);
            
            // Cleared again so the queued loop does not continue under the outro.
            m_InstantRichesSkeleton.AnimationState.ClearTracks();
            m_InstantRichesSkeleton.state.SetAnimation(0, m_OutroIdleInstantRiches, false);

            yield return new WaitForSeconds(1f);
            
            // EndRoutine runs alongside this routine. Skip is disabled right away, and four
            // seconds later the pot is reset and the background fades back to clear.
            StartCoroutine(EndRoutine());
            
            m_SkipButton.Disabled = true;
            
            yield return new WaitForSeconds(4f);
            potVisualController.ResetChest();
            backgroundFade.DOFade(0, fadeSpeed);
            
        }

        protected override IEnumerator MainRoutineInternal()
        {
            // Sequence timing: the leprechaun animation plays, and 3.75 s later the audio, pot
            // fill and coin shower start together. After 2.5 s more, the base logic runs, so the
            // base starts 6.25 s in.
            leprechaunCharacter.PlayInstantWinAnimation();
            yield return zapDelay;

            Singleton<SoundManager>.Instance.PlaySingle(m_InstantRichesCharacterAudio);
            potVisualController.FillChest();
            // The shower is moved to the configured local position on every run before it plays.
            coinShowerPFX.transform.localPosition = coinShowerPosition;
            coinShowerPFX.Play();
            
            yield return basePotFillDelay;
            yield return base.MainRoutineInternal();
        }

        #endregion
    }
}
