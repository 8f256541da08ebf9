/*
 * Runs a three-pick pot bonus. Each pick reveals the next prize in the current ticket's prize
 * list, whichever pot is chosen. Picks come from pot clicks, hardware buttons or autoplay, and all
 * of them go through PickSpot. PickSpot clears waitingPick, which releases MainRoutine's wait, and
 * it updates the shared pick state: availablePots, selectedPots, currentPick and the delayed total
 * updates counted by pendingBottomBarUpdateCount. After the third pick, free-play data in the grid
 * sends the round to the wheel bonus. Without it, the picked pots merge into one big pot and a
 * clover pick reveals the multiplied total before EndRoutine transitions out. Skip stops whichever
 * stored coroutines are running and jumps to the state that matches how far the round has got.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QuavoVia.Data;
using core.models;
using core.constants;
using core.enums;
using core.events;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using TMPro;
using _Core._Scripts.Utility;
using com.telbeno.cabinet.context;
using com.telbeno.common.model;
using QuavoVia.Pool;
using UnityEngine.Video;

namespace FG2
{
    /// <summary>
    /// Bonus scene controller built on FG2_BonusBase. Setup must run before the transition in,
    /// because it rebuilds the pot lists that the anticipation loop and the pick handlers read.
    /// </summary>
    public class FG2_PickPotBonus : FG2_BonusBase
    {
        [Header("Transition")]
        [SerializeField] private FG2_InfoPanel infoPanel = null;
        [SerializeField] private UIRawImageVideoPlayer transitionVideoPlayer = null;
        [SerializeField] private VideoClip transtionInClip = null;
        [SerializeField] private VideoClip transtionOutClip = null;
        /// <summary>
        /// Seconds to wait after handing off to the wheel bonus before this scene's objects are
        /// hidden.
        /// </summary>
        [SerializeField] private float transitionToWheelFeatureDelay = 10f;
        [SerializeField] private GameObject m_multiplierParentObject = null;
        /// <summary>
        /// Delay between a pot's splash and the matching total-win update in the info panel. The
        /// merge waits until every one of these updates has landed.
        /// </summary>
        [SerializeField] private float bottomBarUpdateDelay = 0.25f;
        [SerializeField] private FG2_CollectorVisualController potVisualController = null;
        [SerializeField] private SkeletonAnimation HUDBannerPopup = null;
        [SerializeField] private AnimationReferenceAsset HUDIntroPopup = null;
        [SerializeField] private AnimationReferenceAsset HUDLoopPopup = null;
        [SerializeField] private AnimationReferenceAsset HUDOutroPopup = null;
        [SerializeField] private TextMeshPro HUDPromptText = null;
        /// <summary>
        /// Pause before the first pick is announced, between picks, and after the chosen clover
        /// drops.
        /// </summary>
        [SerializeField] private float waitForNextPick = 0.0f;
        /// <summary>
        /// Duration of the big-pot amount text tweens. The routines also wait this long after
        /// starting them so the next step begins once the tween ends.
        /// </summary>
        [SerializeField] private float tweenDuration;
        /// <summary>
        /// Uniform scale applied to the amount text at the giant-pot stage. For example, 1.5 grows
        /// the text from scale 1 to 1.5.
        /// </summary>
        [SerializeField] private float bigCashScaleFactor;

        [Header("Video Deck Controller")]
        [SerializeField] private FG2_EagleFishingVideoDeckWindow videoDeckController = null;

        [Header("Fishing spots")]
        [SerializeField] private List<FG2_PickPot> fishSpots;
        public List<FG2_PickPot> FishSpots => fishSpots;

        [Header("Others")]
        [SerializeField] private SkeletonAnimation m_MultiplierRainbow = null;
        [SerializeField] private SkeletonAnimation m_bigPotSpine = null;
        /// <summary>
        /// Clover spines. The clover animation arrays below are parallel to this one, and a clover
        /// index picks the entry from each of them.
        /// </summary>
        [SerializeField] private SkeletonAnimation[] m_MultiplierClovers = null;
        [SerializeField] private TextMeshPro[] m_multiplierValueText = null;
        [SerializeField] private AnimationReferenceAsset m_MultiplierRainbowIntroAnimation = null;
        [SerializeField] private AnimationReferenceAsset m_MultiplierRainbowLoopAnimation = null;
        [SerializeField] private AnimationReferenceAsset m_MultiplierRainbowOutroAnimation = null;
        [SerializeField] private AnimationReferenceAsset[] m_MultiplierCloverIntroAnimations = null;
        [SerializeField] private AnimationReferenceAsset[] m_MultiplierCloverIdleAnimations = null;
        [SerializeField] private AnimationReferenceAsset[] m_MultiplierCloverDimAnimations = null;
        [SerializeField] private AnimationReferenceAsset[] m_MultiplierCloverSelectAnimations = null;
        [SerializeField] private AnimationReferenceAsset[] m_MultiplierCloverDimOutroAnimations = null;
        [SerializeField] private AnimationReferenceAsset[] m_MultiplierCloverSelectDropAnimations = null;

        [SerializeField] private AnimationReferenceAsset m_bigPotIntro = null;
        [SerializeField] private AnimationReferenceAsset m_bigPotIdle = null;
        [SerializeField] private AnimationReferenceAsset m_bigPotDrop = null;
        [SerializeField] private AnimationReferenceAsset m_giantPotIntro = null;
        [SerializeField] private AnimationReferenceAsset m_giantPotIdle = null;
        [SerializeField] private TextMeshPro m_bigPotAmountText = null;
        /// <summary>
        /// Local positions for the amount text: center when it first appears, ground after the pot
        /// drops, and giant after the multiplier is applied.
        /// </summary>
        [SerializeField] private Vector3 m_bigPotTextCenterPosition = Vector3.zero;
        [SerializeField] private Vector3 m_bigPotTextGroundPosition = Vector3.zero;
        [SerializeField] private Vector3 m_bigPotTextGiantPosition = Vector3.zero;

        [SerializeField] private ParticleSystem m_CoinShower = null;
        [SerializeField] private Vector3 coinShowerPosition = Vector3.zero;
        [SerializeField] private ParticleSystem baseCoinShowerPFX;

        // Fiona and Leprechaun idle/glow at clover-multiplier transition
        [SerializeField] private SkeletonGraphic m_FionaSpine = null;
        [SerializeField] private SkeletonGraphic m_LeprechaunSpine = null;
        [SerializeField] private AnimationReferenceAsset m_FionaIdleAnim = null;
        [SerializeField] private AnimationReferenceAsset m_FionaGlowAnim = null;
        [SerializeField] private AnimationReferenceAsset m_LeprechaunIdleAnim = null;
        [SerializeField] private AnimationReferenceAsset m_LeprechaunGlowAnim = null;

        [SerializeField] private SpriteButton[] m_CloverButtons = null;
        public SpriteButton[] CloverButtons => m_CloverButtons;

        [Header("SFX")]
        [SerializeField] private CustomAudioClip transitionIntroSfx = null;
        [SerializeField] private CustomAudioClip transitionOutroSfx = null;
        [Header("SFX")]
        [SerializeField] private CustomAudioClip popupIntroSfx = null;
        [SerializeField] private CustomAudioClip popupOutroSfx = null;
        [SerializeField] private CustomAudioClip coinShowerCustomAudioClip = null;
        [SerializeField] private CustomAudioClip cloverToPotWinCustomAudioClip = null;
        [SerializeField] private CustomAudioClip m_MergePotCustomAudioClip = null;
        [SerializeField] private CustomAudioClip m_RainBowAppearCustomAudioClip = null;
        [SerializeField] private CustomAudioClip m_CloverAppearCustomAudioClip = null;
        [SerializeField] private CustomAudioClip m_CloverMultiplierWinCustomAudioClip = null;
        [SerializeField] private CustomAudioClip m_GiantPotSizeIncreaseCustomAudioClip = null;
        [SerializeField] private CustomAudioClip m_PotsMergeZapCustomAudioClip = null;

        /// <summary>
        /// Cursor into availablePots used by hardware button TWO. A value of -1 means no pot is
        /// highlighted, so button THREE then picks at random.
        /// </summary>
        private int currentSpotIndex = -1;
        /// <summary>
        /// Keeps the anticipation loop rescheduling itself. It is cleared once the round leaves the
        /// picking stage.
        /// </summary>
        private bool isAnticipation = true;
        /// <summary>
        /// Cached wait objects, so the coroutines reuse one instance per delay instead of
        /// allocating a new one on each yield.
        /// </summary>
        private readonly WaitForSeconds m_WaitForPotsMergeToStart = new WaitForSeconds(1f);
        private readonly WaitForSeconds m_WaitForPotsMerge = new WaitForSeconds(0.8f);
        private readonly WaitForSeconds m_WaitForLevelUpRainbowToStart = new WaitForSeconds(1.0667f);
        private readonly WaitForSeconds basePotFillDelay = new WaitForSeconds(2.5f);
        private readonly WaitForSeconds TransitionOutDelay = new WaitForSeconds(4.2f);
        private readonly WaitForSeconds m_WaitForLevelUpRainbowAnimation = new WaitForSeconds(1.0667f);
        private readonly WaitForSeconds m_WaitForLevelUpCloverStartAnimation = new WaitForSeconds(0.5f);
        private readonly WaitForSeconds m_WaitForLevelUpCloverFinishAnimation = new WaitForSeconds(1.5f);
        private readonly WaitForSeconds m_WaitForLevelUpCloverDelay = new WaitForSeconds(0.4f);
        private readonly WaitForSeconds m_WaitForTextAppear = new WaitForSeconds(0.150f);
        private readonly WaitForSeconds m_WaitForMultiplierShownEnough = new WaitForSeconds(1.5f);
        private readonly WaitForSeconds m_WaitForMultipliedValueShownEnough = new WaitForSeconds(3f);

        public event System.Action OnWaitingPickEvent;
        public event System.Action<FG2_PickPot> OnPickEvent;
        public event System.Action OnTransistionToWheel;
        public event System.Action OnSkipEvent;
        public event System.Action<string> OnPromptUpdated;
        public event System.Action<bool> OnShowPrompt;

        private readonly int fishPreyIndex;
        private readonly float fishPreyScale;
        /// <summary>
        /// Ticket prize entry for the most recent pick.
        /// </summary>
        private TicketPrizeModel fishValue;
        /// <summary>
        /// Running total shown in the info panel. It is recounted from the ticket at the merge and
        /// replaced by the grid's total prize once a clover is picked.
        /// </summary>
        private int currentWinCash = 0;
        /// <summary>
        /// Number of picks per round. Pick n reads prizes[n] from the current ticket, so the prize
        /// list needs at least this many entries.
        /// </summary>
        private const int TOTAL_PICKS = 3;
        private int currentPick;
        /// <summary>
        /// True while MainRoutine waits for a pick. PickSpot clears it, and that releases
        /// WaitUntilPickDone.
        /// </summary>
        private bool waitingPick;
        /// <summary>
        /// Blocks further PickSpot calls once a pick is accepted. MainRoutine clears it at the
        /// start of each pick.
        /// </summary>
        private bool isPickInProgress;
        /// <summary>
        /// Set while the clover choice is open. ClickedMultiplier clears it after the clover drop,
        /// which releases the merge routine's WaitUntilClicked.
        /// </summary>
        public bool waitingPickMultiplier;
        private FG2_PickPot currentSpot;
        private FG2_PickPot selectedSpot;
        /// <summary>
        /// While true, hardware button THREE chooses a clover instead of a pot.
        /// </summary>
        private bool cloverSelection;
        private bool inFeature;
        /// <summary>
        /// Set when the merge routine starts. SkipRoutine uses it to decide between starting the
        /// merge and jumping straight to the end state.
        /// </summary>
        private bool isPotsMerged;
        /// <summary>
        /// Pots not yet picked. PickSpot moves each chosen pot from this list to selectedPots.
        /// </summary>
        private List<FG2_PickPot> availablePots;
        private List<FG2_PickPot> selectedPots;

        private RectTransform m_bigCashRectTransform;

        /// <summary>
        /// Stopped and cleared when a skip jumps to the end state.
        /// </summary>
        private RoutineCancelToken valuePopupDisplayRoutine;
        private Coroutine clickedMultiplierRoutine;
        private Coroutine anticipationRoutine;
        private Coroutine mergePotsRoutine;

        /// <summary>
        /// Number of delayed total-win updates still pending. The merge waits for zero so that a
        /// late update cannot add onto the recounted total.
        /// </summary>
        private int pendingBottomBarUpdateCount;

        private const string PICK_PROMPT = "Escolha um Pote da Sorte";
        private const string MULTIPLIER_PROMPT = "Escolha um Trevo";
        /// <summary>
        /// Frame of the transition video after which the screen counts as fully covered. Scenes are
        /// swapped only once playback passes it.
        /// </summary>
        private const int FULLSCREEN_COVERED_FRAME = 54;

        #region Monobehaviour
        protected override void Awake()
        {
            base.Awake();
            // Every pot click is routed to OnSpotPick. The handlers are attached once here, so
            // Setup can rebuild the pot lists without attaching them again.
            for (int spot = 0; spot < fishSpots.Count; spot++)
            {
                fishSpots[spot].OnSelectEvent += OnSpotPick;
            }
        }

        protected override void Start()
        {
            base.Start();
            // Cached for the amount text's move and scale tweens in the merge, clover and skip
            // routines.
            m_bigCashRectTransform = m_bigPotAmountText.GetComponent<RectTransform>();
        }
        #endregion

        #region Main gameflow
        /// <summary>
        /// Resets all per-round state and visuals back to the picking stage.
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            currentSpot = null;
            selectedSpot = null;
            cloverSelection = false;
            isPotsMerged = false;
            isPickInProgress = false;

            currentSpotIndex = -1;
            currentWinCash = 0;
            currentPick = 0;

            videoDeckController.LookUpAndHideVolume();
            HUDBannerPopup.gameObject.SetActive(false);
            m_SkipButton.Disabled = true;

            infoPanel.SetTotalPlays(TOTAL_PICKS);
            infoPanel.SetPlay(currentPick);
            infoPanel.SetTotalWin(0);

            // Works on a copy, so removing picked pots never changes fishSpots itself.
            availablePots = new List<FG2_PickPot>(fishSpots);
            selectedPots = new List<FG2_PickPot>();

            // ResetPots and ResetSpotsAnimState iterate availablePots, so they have to come after
            // the list is rebuilt.
            ResetPots();
            ResetSpotsAnimState();

            SetFishSpotInteract(false);

            PlayFionaIdle();

            m_multiplierParentObject.SetActive(false);
            m_MultiplierRainbow.state.SetEmptyAnimation(0, 0f);
            m_bigPotAmountText.SetText(string.Empty);

            // Starts the anticipation loop. MainRoutine's wheel path, EndRoutine and SkipRoutine
            // each stop it through this handle.
            anticipationRoutine = StartCoroutine(PlayAnticipation());

            m_bigPotSpine.state.SetEmptyAnimations(0f);

            // Indexes the clover arrays by pot index. EnableClovers(false) repeats on each pass
            // with the same effect.
            for (int spot = 0; spot < fishSpots.Count; spot++)
            {
                m_MultiplierClovers[spot].state.SetEmptyAnimation(0, 0f);
                m_CloverButtons[spot].Interactable = false;

                videoDeckController.EnableClovers(false);

                fishSpots[spot].gameObject.SetActive(true);
                fishSpots[spot].MergePotZap.state.SetEmptyAnimations(0f);
                m_multiplierValueText[spot].SetText(string.Empty);
            }
        }

        /// <summary>
        /// Loops the idle animation on both characters. Each one is null-checked, so a scene may
        /// leave either unassigned. This also replaces the glow animation when the clover choice
        /// opens.
        /// </summary>
        private void PlayFionaIdle()
        {
            if (m_FionaSpine != null && m_FionaIdleAnim != null)
            {
                m_FionaSpine.gameObject.SetActive(true);
                m_FionaSpine.AnimationState.SetAnimation(0, m_FionaIdleAnim, true);
            }
            if (m_LeprechaunSpine != null && m_LeprechaunIdleAnim != null)
            {
                m_LeprechaunSpine.gameObject.SetActive(true);
                m_LeprechaunSpine.AnimationState.SetAnimation(0, m_LeprechaunIdleAnim, true);
            }
        }

        /// <summary>
        /// Fills the chest and plays the coin shower at its base position, then waits 2.5 seconds
        /// before the base main routine runs.
        /// </summary>
        protected override IEnumerator MainRoutineInternal()
        {
            potVisualController.FillChest();
            baseCoinShowerPFX.transform.localPosition = coinShowerPosition;
            baseCoinShowerPFX.Play();
            yield return basePotFillDelay;
            yield return base.MainRoutineInternal();
        }

        /// <summary>
        /// Plays the intro popup first and then the transition video. The base game is hidden only
        /// after the covering frame, so the swap happens behind the video. MainRoutine starts 0.25
        /// seconds after playback ends.
        /// </summary>
        protected override IEnumerator TransitionInRoutineInternal()
        {
            popupIntroSfx.Play();
            SetIntroBonusText(PICK_BONUS_TEXT);
            yield return ShowIntroRoutine();

            transitionVideoPlayer.Play(transtionInClip, false, videoSpeed);
            transitionIntroSfx.Play();
            while (transitionVideoPlayer.VideoPlayer.frame <= FULLSCREEN_COVERED_FRAME) yield return null;
            SetBaseGameActiveState(false);
            InvokeOnBonusTransitionInPointReach();

            yield return transitionVideoPlayer.waitWhilePlaying;
            yield return new WaitForSeconds(0.25f);
            StartCoroutine(MainRoutine());
        }

        /// <summary>
        /// Mirror of the transition in: the base game is shown again once the outro video covers
        /// the screen, and the routine then waits for playback to end.
        /// </summary>
        protected override IEnumerator TransitionOutRoutineInternal()
        {
            transitionVideoPlayer.Play(transtionOutClip, false, videoSpeed);
            transitionOutroSfx.Play();
            while (transitionVideoPlayer.VideoPlayer.frame <= FULLSCREEN_COVERED_FRAME) yield return null;
            SetBaseGameActiveState(true);
            InvokeOnBonusTransitionOutPointReach();

            yield return transitionVideoPlayer.waitWhilePlaying;
        }
        #endregion Main gameflow

        /// <summary>
        /// Enables the pots after one second. The method is named by string, so renaming EnablePots
        /// would stop this call from finding it.
        /// </summary>
        public void EnableInteraction()
        {
            Invoke("EnablePots", 1f);
        }

        /// <summary>
        /// Plays the anticipation animation on a random unpicked pot and waits for its duration
        /// plus a random extra. It then starts a fresh copy of itself while anticipation is on and
        /// picks remain.
        /// </summary>
        private IEnumerator PlayAnticipation()
        {
            float anticipationDuration = availablePots[Random.Range(0, availablePots.Count)].PlayAnticipation();
            yield return new WaitForSeconds(anticipationDuration + Random.Range(4f, 1f));

            if (isAnticipation && currentPick < TOTAL_PICKS)
            {
                // Stores the new loop in anticipationRoutine, so a later StopCoroutine call
                // reaches the latest copy.
                StopCoroutine(anticipationRoutine);
                anticipationRoutine = StartCoroutine(PlayAnticipation());
            }
        }

        private void EnablePots()
        {
            SetFishSpotInteract(true);
        }

        /// <summary>
        /// Shows the banner intro and queues its loop, then sets the prompt text and raises
        /// OnShowPrompt(true) and OnPromptUpdated for listeners.
        /// </summary>
        private void PlayHUDIntro(string txt)
        {
            HUDBannerPopup.gameObject.SetActive(true);
            HUDBannerPopup.state.SetAnimation(0, HUDIntroPopup, false);

            OnShowPrompt?.Invoke(true);

            HUDBannerPopup.state.AddAnimation(0, HUDLoopPopup, true, 0f);
            HUDPromptText.text = txt;

            OnPromptUpdated?.Invoke(txt);
        }

        /// <summary>
        /// Runs the three picks. Each pass enables the remaining pots, takes a pick from autoplay
        /// or the hardware buttons, and waits until PickSpot clears waitingPick. After the last
        /// pick the route depends on freeplaysData.
        /// </summary>
        protected override IEnumerator MainRoutine()
        {
            m_SkipButton.Disabled = false;
            PlayHUDIntro(PICK_PROMPT);

            yield return WaitForSecondsCustom.Get(waitForNextPick, true, false);
            OnWaitingPickEvent?.Invoke();

            videoDeckController.HideLookUp();

            for (int pick = 0; pick < TOTAL_PICKS; pick++)
            {
                inFeature = true;
                SetFishSpotInteract(true);
                isPickInProgress = false;
                waitingPick = true;

                // Under autoplay the pick is made at once. PickSpot clears waitingPick
                // synchronously, so the wait below passes on its next check.
                if (Singleton<AutoplayTerminal>.Instance != null && Singleton<AutoplayTerminal>.Instance.Active)
                {
                    PickRandomSpot();
                }
                else
                {
                    GameTerminal.Instance.hardwareControl.contextEnter(ControlContext.FG_TERMINAL_3_BUTTONS, OnHardwareControlEvent);
                }

                yield return new WaitUntil(WaitUntilPickDone);

                waitingPick = true;

                // The hardware context is left after every pick and entered again on the next
                // pass, so button presses between picks are ignored.
                GameTerminal.Instance.hardwareControl.contextExit(ControlContext.FG_TERMINAL_3_BUTTONS);

                SetFishSpotInteract(false);

                // PickSpot increments currentPick, so it reaches TOTAL_PICKS only after the third
                // accepted pick.
                if (currentPick == TOTAL_PICKS)
                {
                    m_SkipButton.Disabled = true;

                    foreach (FG2_PickPot fishPot in availablePots)
                    {
                        fishPot.DimPot();
                    }

                    HUDBannerPopup.state.SetAnimation(0, HUDOutroPopup, false);

                    OnShowPrompt?.Invoke(false);

                    yield return new WaitForSpineAnimationComplete(HUDBannerPopup.state.GetCurrent(0));
                    HUDBannerPopup.gameObject.SetActive(false);
                    break;
                }
                else
                {
                    yield return YieldInstructionUtility.RequestWaitForSeconds(waitForNextPick, true, false);
                }

                // Clears pot highlights and anticipation states before the next pick.
                ResetSpotsAnimState();
            }

            // Without free-play data the picked pots merge. The pots are hidden, a zap plays on
            // each picked pot (each one missing from availablePots), and the merge runs as its own
            // stored coroutine so Skip can stop it.
            if (m_GridData.freeplaysData == null)
            {
                videoDeckController.LookUpAndHideVolume();

                m_multiplierParentObject.SetActive(true);

                yield return m_WaitForPotsMergeToStart;

                for (int spot = 0; spot < fishSpots.Count; spot++)
                {
                    fishSpots[spot].gameObject.SetActive(false);
                }

                for (int spot = 0; spot < fishSpots.Count; spot++)
                {
                    if (!availablePots.Contains(fishSpots[spot]))
                    {
                        fishSpots[spot].MergePotZap.state.SetAnimation(0, fishSpots[spot].MergePotZapAnimation, false);
                    }
                }
                m_PotsMergeZapCustomAudioClip.Play();
                
                yield return m_WaitForPotsMerge;
                // Skip becomes available again for the merge and clover stage.
                m_SkipButton.Disabled = false;

                mergePotsRoutine = StartCoroutine(StartMergePotsRoutine());

                yield break;
            }

            // With free-play data the round hands off to the wheel. Clearing bonusMainCoroutine
            // stops a later Skip from trying to stop this routine while it waits.
            m_SkipButton.Disabled = true;
            isAnticipation = false;
            bonusMainCoroutine = null;

            SetFishSpotInteract(false);
            foreach (FG2_PickPot pot in selectedPots)
            {
                pot.TriggerWheel();
            }
            StopCoroutine(anticipationRoutine);
            logger.PLAYER_DEBUG(GameLogCategory.BONUS, $"Start OUT Transition");
            InvokeOnTransitionOutStartEvent();
            potVisualController.ResetChest();
            // Marks the wheel as the next bonus before gameController.StartBonus is called.
            m_GridData.bonusIndex = 2;
            isPlaying = false;
            gameController.StartBonus();
            OnTransistionToWheel?.Invoke();
            yield return new WaitForSeconds(transitionToWheelFeatureDelay);
            HideBonusObjects();
        }

        /// <summary>
        /// Hides this scene and raises the transition-out point event.
        /// </summary>
        private void HideBonusObjects()
        {
            bonusParentScene.gameObject.SetActive(false);
            InvokeOnBonusTransitionOutPointReach();
        }

        private bool WaitUntilPendingBottomBarUpdateFinish() => pendingBottomBarUpdateCount == 0;

        /// <summary>
        /// Builds the big pot from the picks. The steps run in order: recount the total, pot intro,
        /// amount text dropping to the ground, rainbow, character glow, staggered clovers, then the
        /// clover choice and coin shower before EndRoutine starts.
        /// </summary>
        private IEnumerator StartMergePotsRoutine()
        {
            HUDBannerPopup.gameObject.SetActive(false);

            isPotsMerged = true;
            for (int spot = 0; spot < fishSpots.Count; spot++)
            {
                fishSpots[spot].MergePotZap.state.SetEmptyAnimations(0f);
            }
            // Ensure the pending prize updates have completed before counting.
            yield return new WaitUntil(WaitUntilPendingBottomBarUpdateFinish);

            currentWinCash = 0;
            // Recounts the total from the ticket and skips negative entries. For example, prizes
            // of 100, -1 and 250 give 350.
            foreach (TicketPrizeModel prize in m_GridData.currentTicket.play.prizes)
            {
                if (prize.prize >= 0)
                {
                    currentWinCash += prize.prize;
                }
            }

            m_MergePotCustomAudioClip.Play();
            m_bigPotSpine.state.SetAnimation(0, m_bigPotIntro, false);
            yield return new WaitForSpineAnimationComplete(m_bigPotSpine.state.GetCurrent(0));
            // The amount text appears only after the pot intro finishes. It starts at the center
            // and tweens to the ground while the drop and idle animations are queued.
            m_bigPotAmountText.SetText(PulltabsUtility.FormatCash(currentWinCash, false));

            m_bigCashRectTransform.localPosition = m_bigPotTextCenterPosition;
            m_bigCashRectTransform.localScale = Vector3.one;
            m_bigCashRectTransform.DOLocalMove(m_bigPotTextGroundPosition, tweenDuration);
            m_bigPotSpine.state.AddAnimation(0, m_bigPotDrop, false, 0f);
            m_bigPotSpine.state.AddAnimation(0, m_bigPotIdle, true, 0f);
            
            yield return WaitForSecondsCustom.Get(tweenDuration, true, false);

            m_RainBowAppearCustomAudioClip.Play();

            m_MultiplierRainbow.state.SetAnimation(0, m_MultiplierRainbowIntroAnimation, false);
            m_MultiplierRainbow.state.AddAnimation(0, m_MultiplierRainbowLoopAnimation, true, 0f);

            yield return m_WaitForLevelUpRainbowAnimation;

            if (m_FionaSpine != null && m_FionaGlowAnim != null)
            {
                m_FionaSpine.gameObject.SetActive(true);
                m_FionaSpine.AnimationState.SetAnimation(0, m_FionaGlowAnim, false);
            }
            if (m_LeprechaunSpine != null && m_LeprechaunGlowAnim != null)
            {
                m_LeprechaunSpine.gameObject.SetActive(true);
                m_LeprechaunSpine.AnimationState.SetAnimation(0, m_LeprechaunGlowAnim, false);
            }

            yield return m_WaitForTextAppear;

            yield return m_WaitForLevelUpCloverStartAnimation;

            m_CloverAppearCustomAudioClip.Play();

            // Each clover waits 0.4 seconds before its intro, so with three clovers the last one
            // starts about 1.2 seconds after the loop begins.
            for (int spot = 0; spot < m_MultiplierClovers.Length; spot++)
            {
                yield return m_WaitForLevelUpCloverDelay;

                m_MultiplierClovers[spot].state.SetAnimation(0, m_MultiplierCloverIntroAnimations[spot], false);
            }

            // Clears the skip flag, which may have been set by an earlier skip, so the clover
            // stage can be skipped again.
            isSkipped = false;
            m_SkipButton.Disabled = false;

            yield return m_WaitForLevelUpCloverFinishAnimation;

            videoDeckController.HideLookUp();

            cloverSelection = true;
            PlayFionaIdle();

            PlayHUDIntro(MULTIPLIER_PROMPT);

            for (int spot = 0; spot < m_MultiplierClovers.Length; spot++)
            {
                // Switches every clover to its idle animation before the buttons become clickable.
                m_MultiplierClovers[spot].state.SetAnimation(0, m_MultiplierCloverIdleAnimations[spot], false);
            }

            for (int spot = 0; spot < m_CloverButtons.Length; spot++)
            {
                m_CloverButtons[spot].Interactable = true;
            }
            videoDeckController.EnableClovers(true);

            waitingPickMultiplier = true;

            yield return m_WaitForLevelUpCloverFinishAnimation;

            // Autoplay always takes the first clover. Otherwise the hardware buttons are routed to
            // OnHardwareControlEvent.
            if (Singleton<AutoplayTerminal>.Instance != null && Singleton<AutoplayTerminal>.Instance.Active)
            {
                MultiplierClicked(0);
            }
            else
            {
                GameTerminal.Instance.hardwareControl.contextEnter(ControlContext.FG_TERMINAL_3_BUTTONS, OnHardwareControlEvent);
            }

            // Released when ClickedMultiplier clears waitingPickMultiplier. Its giant-pot steps
            // keep running alongside the coin shower below.
            yield return new WaitUntil(WaitUntilClicked);
            m_CoinShower.Play();
            QuavoVia.Pool.AudioPoolObject coinShowerClipPO = Singleton<SoundManager>.Instance.PlayTimeline(coinShowerCustomAudioClip);

            yield return m_WaitForMultipliedValueShownEnough;
            m_CoinShower.Stop();

            Singleton<SoundManager>.Instance.StopSource(coinShowerClipPO);

            // EndRoutine runs as its own coroutine. The handles are cleared so Skip does not try
            // to stop this finished routine.
            StartCoroutine(EndRoutine());
            isAnticipation = false;
            bonusMainCoroutine = null;
            mergePotsRoutine = null;
        }

        /// <summary>
        /// Handles a clover choice from a clover button, autoplay or hardware button THREE. It
        /// picks up the grid's total prize, which ClickedMultiplier later shows as the giant pot
        /// value, and plays the select animation on the chosen clover and the dim animation on the
        /// others.
        /// </summary>
        public void MultiplierClicked(int cloverIndex)
        {
            currentWinCash = m_GridData.totalPrize;

            cloverSelection = false;
            GameTerminal.Instance.hardwareControl.contextExit(ControlContext.FG_TERMINAL_3_BUTTONS);

            foreach (var cloverButton in m_CloverButtons)
            {
                cloverButton.Interactable = false;
            }

            for (int spot = 0; spot < m_MultiplierClovers.Length; spot++)
            {
                var animation = (spot == cloverIndex) ? m_MultiplierCloverSelectAnimations[spot] : m_MultiplierCloverDimAnimations[spot];
                m_MultiplierClovers[spot].state.SetAnimation(0, animation, false);
            }
            
            clickedMultiplierRoutine = StartCoroutine(ClickedMultiplier(cloverIndex));
        }

        /// <summary>
        /// Reveals the multiplier on the chosen clover and drops that clover into the pot. It then
        /// grows the amount text to the giant position and scale, and writes the multiplied total
        /// once the tween ends.
        /// </summary>
        private IEnumerator ClickedMultiplier(int cloverIndex)
        {
            HUDBannerPopup.state.SetAnimation(0, HUDOutroPopup, false);

            OnShowPrompt?.Invoke(false);

            yield return new WaitForSpineAnimationComplete(HUDBannerPopup.state.GetCurrent(0));
            HUDBannerPopup.gameObject.SetActive(false);

            m_CloverMultiplierWinCustomAudioClip.Play();

            // For example, a PickMultiplier of 3 shows "x3" on the chosen clover.
            m_multiplierValueText[cloverIndex].text = $"x{m_GridData.PickMultiplier}";
            // Skip stays disabled from here to the end of the round.
            m_SkipButton.Disabled = true;

            Singleton<AbstractGameController>.Instance.TakeGameRecall("PickMultiplier", 0f);
            yield return m_WaitForMultiplierShownEnough;

            m_multiplierValueText[cloverIndex].SetText(string.Empty);

            for (int spot = 0; spot < m_MultiplierClovers.Length; spot++)
            {
                var animation = (spot == cloverIndex) ? m_MultiplierCloverSelectDropAnimations[spot] : m_MultiplierCloverDimOutroAnimations[spot];
                m_MultiplierClovers[spot].state.SetAnimation(0, animation, false);
            }

            cloverToPotWinCustomAudioClip.Play();
            yield return WaitForSecondsCustom.Get(waitForNextPick, true, false);
            HUDBannerPopup.gameObject.SetActive(false);

            m_MultiplierRainbow.state.SetAnimation(0, m_MultiplierRainbowOutroAnimation, false);
            // Releases the merge routine's WaitUntilClicked. The remaining giant-pot steps
            // continue alongside it.
            waitingPickMultiplier = false;

            // Clean unused clovers
            for (int spot = 0; spot < m_MultiplierClovers.Length; spot++)
            {
                if (spot != cloverIndex)
                {
                    m_MultiplierClovers[spot].ClearState();
                }
            }

            // The text is snapped back to the ground position before scaling, so the tween to the
            // giant position always starts from the same place.
            m_bigCashRectTransform.localPosition = m_bigPotTextGroundPosition;
            yield return m_WaitForTextAppear;
            m_bigCashRectTransform.DOScale(Vector3.one * bigCashScaleFactor, tweenDuration);
            m_bigCashRectTransform.DOLocalMove(m_bigPotTextGiantPosition, tweenDuration);
            m_GiantPotSizeIncreaseCustomAudioClip.Play();
            m_bigPotSpine.state.SetAnimation(0, m_giantPotIntro, false);
            m_bigPotSpine.state.AddAnimation(0, m_giantPotIdle, true, 0f);
            yield return WaitForSecondsCustom.Get(tweenDuration, true, false);
            m_bigPotAmountText.SetText(PulltabsUtility.FormatCash(currentWinCash, false));
            infoPanel.SetTotalWin(currentWinCash);
            Singleton<AbstractGameController>.Instance.TakeGameRecall("Giant Pot value", 0.5f);
        }

        
        /// <summary>
        /// Stops picking and anticipation, shows the prize popup, plays the transition out and
        /// deactivates the scene. The popup uses the grid's total prize, or the inherited prize
        /// when there is no grid data.
        /// </summary>
        protected override IEnumerator EndRoutine()
        {
            inFeature = false;
            m_SkipButton.Disabled = true;

            potVisualController.ResetChest();

            OnTransistionToWheel?.Invoke();
            SetFishSpotInteract(false);
            StopCoroutine(anticipationRoutine);

            int prizeToPopup = (m_GridData != null) ? m_GridData.totalPrize : prize;
            yield return PlayPrizePopup(prizeToPopup);

            logger.PLAYER_DEBUG(GameLogCategory.BONUS, $"Start OUT Transition");
            popupOutroSfx.Play();
            InvokeOnTransitionOutStartEvent();
            yield return TransitionOutRoutineInternal();
            InvokeOnTransitionOutEndEvent();
            isPlaying = false;

            bonusParentScene.SetActive(false);
        }

        /// <summary>
        /// Entry point for pot clicks, and for button THREE when a pot is highlighted.
        /// </summary>
        public void OnSpotPick(FG2_PickPot selectedSpot)
        {
            ResetSpotsAnimState();

            PickSpot(selectedSpot);
        }

        /// <summary>
        /// Moves the hardware highlight to the next unpicked pot and wraps at the end. For example,
        /// with two pots left and index 1, the index becomes 2 and wraps to 0.
        /// </summary>
        private void SelectNextSpot()
        {
            if (waitingPick)
            {
                if (currentSpotIndex >= 0) 
                {
                    selectedSpot.SelectSpot(false);
                }
                
                currentSpotIndex++;
                if (currentSpotIndex >= availablePots.Count)
                {
                    currentSpotIndex = 0;
                }
                selectedSpot = availablePots[currentSpotIndex];

                selectedSpot.SelectSpot(true);
            }
        }

        /// <summary>
        /// Picks any unpicked pot at random, as used by autoplay or by button THREE with nothing
        /// highlighted.
        /// </summary>
        private void PickRandomSpot()
        {
            ResetSpotsAnimState();

            int rndSpot = Random.Range(0, availablePots.Count);
            currentSpot = availablePots[rndSpot];

            PickSpot(currentSpot);
        }

        /// <summary>
        /// Accepts a pick only while MainRoutine is waiting, the pot is still unpicked and picks
        /// remain. The prize comes from the ticket by pick number, not from which pot was chosen.
        /// </summary>
        private void PickSpot(FG2_PickPot selectedSpot)
        {
            if (isPickInProgress) return;
            SetFishSpotInteract(false);
            selectedSpot.Interactable = false;

            currentSpot = selectedSpot;
            if (availablePots.Contains(currentSpot) && waitingPick && currentPick < TOTAL_PICKS)
            {
                isPickInProgress = true;
                availablePots.Remove(currentSpot);
                selectedPots.Add(currentSpot);
                OnPickEvent?.Invoke(currentSpot);
                waitingPick = false;

                Singleton<AbstractGameController>.Instance.TakeGameRecall($"Pot Selected {currentPick}", 1f);

                fishValue = m_GridData.currentTicket.play.prizes[currentPick];

                // A nonzero prize of any kind other than IRISH_SYMBOL shows formatted cash on the
                // pot. Zero prizes and that kind show the pot's image instead.
                if (fishValue.prize != 0 && fishValue.kind != "IRISH_SYMBOL")
                {
                    currentSpot.WinMessage = PulltabsUtility.FormatCash(fishValue.prize, false);
                    currentSpot.ShowText = true;
                }
                else
                {
                    currentSpot.WinMessage = string.Empty;
                    currentSpot.ShowImage = true;
                }

                currentSpot.Splash();

                // The counter is raised before the delayed update starts, so the merge cannot
                // recount while this update is still pending.
                pendingBottomBarUpdateCount++;
                StartCoroutine(UpdateBottomBarAfterDelay(fishValue.prize));

                currentPick++;

                infoPanel.SetPlay(currentPick);

                // Resets the highlight cursor because availablePots just shrank.
                currentSpotIndex = -1;
            }
        }

        /// <summary>
        /// Adds the prize to the running total after the delay and then lowers the pending count. A
        /// prize of -1 leaves the total unchanged.
        /// </summary>
        private IEnumerator UpdateBottomBarAfterDelay(int prizeValue)
        {
            yield return new WaitForSeconds(bottomBarUpdateDelay);

            if (prizeValue != -1)
            {
                currentWinCash += prizeValue;
                infoPanel.SetTotalWin(currentWinCash);
            }

            pendingBottomBarUpdateCount--;
        }

        /// <summary>
        /// Clears the value, text, image and pressed state on every unpicked pot.
        /// </summary>
        private void ResetPots()
        {
            foreach (FG2_PickPot fishSpot in availablePots)
            {
                fishSpot.SelectionValue = 1f;
                fishSpot.WinMessage = null;
                fishSpot.ShowText = false;
                fishSpot.ShowImage = false;
                fishSpot.SpriteButton.ForcePressedRelease();
            }
        }

        private bool WaitUntilPickDone() => !waitingPick;

        /// <summary>
        /// Touches only unpicked pots and the video deck's pick buttons, so picked pots keep the
        /// disabled state PickSpot gave them.
        /// </summary>
        private void SetFishSpotInteract(bool state)
        {
            for (int spot = 0; spot < availablePots.Count; spot++)
            {
                availablePots[spot].Interactable = state;
            }
            videoDeckController.EnablePicks(state);
        }

        /// <summary>
        /// Clears animation states on the unpicked pots only.
        /// </summary>
        private void ResetSpotsAnimState()
        {
            for (int spot = 0; spot < availablePots.Count; spot++)
            {
                availablePots[spot].ResetAnimState();
            }
        }

        /// <summary>
        /// Runs at most once until isSkipped is cleared. It stops the stored main, merge and clover
        /// coroutines, then either jumps to the end state on the reveal path or hands over to
        /// SkipRoutine.
        /// </summary>
        protected override void Skip()
        {
            if (isSkipped) return;
            GameTerminal.Instance.hardwareControl.contextExit(ControlContext.FG_TERMINAL_3_BUTTONS);
            isSkipped = true;

            if (bonusMainCoroutine != null)
            {
                StopCoroutine(bonusMainCoroutine);
                bonusMainCoroutine = null;
            }

            if (mergePotsRoutine != null)
            {
                StopCoroutine(mergePotsRoutine);
                mergePotsRoutine = null;
            }

            if (clickedMultiplierRoutine != null)
            {
                StopCoroutine(clickedMultiplierRoutine);
                clickedMultiplierRoutine = null;
            }

            if (skipByRevealBtn)
            {
                m_SkipButton.Disabled = true;
                for (int spot = 0; spot < fishSpots.Count; spot++)
                {
                    fishSpots[spot].gameObject.SetActive(false);
                }

                SetFishSpotInteract(false);
                StartCoroutine(HandleSkipCommonActions());

                skipByRevealBtn = false;
                return;
            }

            StartCoroutine(SkipRoutine());
        }

        private void SkipByRevealBtn()
        {
            skipByRevealBtn = true;
            Skip();
        }

        /// <summary>
        /// Resolves a skip according to the stage reached. With free-play data it hands off to the
        /// wheel, before the merge it starts the merge at once, and after the merge it jumps to the
        /// end state.
        /// </summary>
        private IEnumerator SkipRoutine()
        {
            m_SkipButton.Disabled = true;
            PlayFionaIdle();
            infoPanel.SetPlay(3);
            infoPanel.SetTotalPlays(3);
            if (m_GridData.freeplaysData != null)
            {
                // Splashes each pick not yet made. It always takes index 0 because the list
                // shrinks on every pass; for example, after one pick this runs twice.
                for (int remainingPlay = 0; remainingPlay < (TOTAL_PICKS - currentPick); remainingPlay++)
                {
                    FG2_PickPot fishSpot = availablePots[0];
                    fishSpot.ShowImage = true;
                    fishSpot.Splash();
                    availablePots.Remove(fishSpot);
                }

                potVisualController.ResetChest();

                SetFishSpotInteract(false);
                StopCoroutine(anticipationRoutine);
                
                logger.PLAYER_DEBUG(GameLogCategory.BONUS, $"Start OUT Transition");
                isPlaying = false;
                InvokeOnTransitionOutStartEvent();
                m_GridData.bonusIndex = 2;
                gameController.StartBonus();
                Singleton<AbstractGameController>.Instance.TakeGameRecall("Skip", 1f);

                yield return TransitionOutDelay;

                OnTransistionToWheel?.Invoke();
                yield return new WaitForSeconds(transitionToWheelFeatureDelay);
                HideBonusObjects();
                yield break;
            }
            if (!isPotsMerged)
            {
                // Shows the sum of every ticket prize value at once instead of waiting for the
                // delayed per-pick updates.
                infoPanel.SetTotalWin(m_GridData.currentTicket.play.prizes.Select(x => x.prize).Sum());
                videoDeckController.LookUpAndHideVolume();
                m_multiplierParentObject.SetActive(true);
                for (int spot = 0; spot < fishSpots.Count; spot++)
                {
                    fishSpots[spot].gameObject.SetActive(false);
                }

                for (int spot = 0; spot < fishSpots.Count; spot++)
                {
                    if (!availablePots.Contains(fishSpots[spot]))
                    {
                        fishSpots[spot].MergePotZap.state.SetAnimation(0, fishSpots[spot].MergePotZapAnimation, false);
                    }
                }
                m_PotsMergeZapCustomAudioClip.Play();

                currentWinCash = 0;
                foreach (TicketPrizeModel prize in m_GridData.currentTicket.play.prizes)
                {
                    if (prize.prize >= 0)
                    {
                        currentWinCash += prize.prize;
                    }
                }

                // Clears the skip flag so the merge and clover stage started here can be skipped
                // again.
                isSkipped = false;
                mergePotsRoutine = StartCoroutine(StartMergePotsRoutine());
                yield break;
            }

            // The pots have already merged, so the routine goes straight to the final giant-pot
            // state.
            for (int spot = 0; spot < fishSpots.Count; spot++)
            {
                fishSpots[spot].gameObject.SetActive(false);
            }

            SetFishSpotInteract(false);
            yield return HandleSkipCommonActions();
        }
        
        /// <summary>
        /// Sets the final state without animation. Zero-length tweens place the text at the giant
        /// position and scale, and the giant idle animation and the total prize are shown.
        /// EndRoutine starts two seconds later.
        /// </summary>
        private IEnumerator HandleSkipCommonActions()
        {
            OnSkipEvent?.Invoke();

            valuePopupDisplayRoutine?.Stop();
            valuePopupDisplayRoutine = null;

            infoPanel.SetPlay(3);
            HUDBannerPopup.gameObject.SetActive(false);
            m_multiplierParentObject.SetActive(false);
            infoPanel.SetTotalWin(m_GridData.totalPrize);
            m_bigCashRectTransform.DOScale(Vector3.one * bigCashScaleFactor, 0f);
            m_bigCashRectTransform.DOLocalMove(m_bigPotTextGiantPosition, 0f);
            m_bigPotSpine.state.SetAnimation(0, m_giantPotIdle, true);
            m_bigPotAmountText.SetText(PulltabsUtility.FormatCash(m_GridData.totalPrize, false));
            Singleton<AbstractGameController>.Instance.TakeGameRecall("Skip", 1f);

            yield return WaitForSecondsCustom.Get(2f, true, false);
            StartCoroutine(EndRoutine());
        }
        /// <summary>
        /// Button TWO moves the pot highlight. Button THREE chooses the first clover during the
        /// clover choice, or otherwise picks the highlighted pot, or a random one when nothing is
        /// highlighted. All input is ignored after a skip.
        /// </summary>
        protected override void OnHardwareControlEvent(ControlEvent controlEvent)
        {
            if (isSkipped) return;
            switch (controlEvent.type)
            {
                case ControlEventType.BUTTON:
                    if (controlEvent.action == ButtonAction.TWO)
                    {
                        SelectNextSpot();
                    }
                    if (controlEvent.action == ButtonAction.THREE)
                    {
                        if (cloverSelection)
                        {
                            // Hardware input always takes the first clover.
                            MultiplierClicked(0);
                            cloverSelection = false;
                            return;
                        }
                        if (waitingPick && inFeature && !isPickInProgress)
                        {
                            if (currentSpotIndex == -1)
                            {
                                PickRandomSpot();
                            }
                            else
                            {
                                OnSpotPick(selectedSpot);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Wait predicate for the clover choice. It turns true once ClickedMultiplier clears
        /// waitingPickMultiplier.
        /// </summary>
        private bool WaitUntilClicked() => !waitingPickMultiplier;
    }
}
