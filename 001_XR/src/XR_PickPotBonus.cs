/*
 * Runs a pick-a-pot bonus round: a transition video hides the base game, pots are picked by touch
 * or hardware buttons, and each pick takes the next prize from the current ticket's play prizes. A
 * clover stage then shows the grid's pick multiplier and grows the big pot into a giant pot
 * holding the grid's total prize, before an out transition returns to the base game. Setup must
 * run before each round, because it rebuilds availablePots from fishSpots and starts the
 * anticipation loop that EndRoutine and SkipRoutine later stop. Every pot selection ends in
 * PickSpot, which moves a pot from availablePots to selectedPots. SkipRoutine branches three ways:
 * with freeplays data it reveals the remaining pots and starts another bonus, otherwise it shows
 * the merged-pot view or, once pots are merged, snaps the giant pot to the total prize and ends
 * the round.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _Core;
using _Core._Scripts.Utility;
using com.telbeno.cabinet.context;
using com.telbeno.common.model;
using core.models;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using TMPro;
using UnityEngine.Video;

namespace XR {
    /// <summary>
    /// Extends XR_BonusBase and overrides its transition, main, end and skip hooks; m_GridData,
    /// m_SkipButton and bonusMainCoroutine are not declared here, so they come from the base chain.
    /// </summary>
    public class XR_PickPotBonus : XR_BonusBase {
        #region Properties

        [Header("Transition")]
        [SerializeField] private XR_InfoPanel infoPanel;
        [SerializeField] private UIRawImageVideoPlayer transitionVideoPlayer;
        [SerializeField] private VideoClip transtionInClip;
        [SerializeField] private VideoClip transtionOutClip;
        /// <summary>
        /// Hidden by Setup and shown by the first skip stage.
        /// </summary>
        [SerializeField] private GameObject m_multiplierParentObject;
        [SerializeField] private XR_CollectorVisualController potVisualController;
        [SerializeField] private SkeletonAnimation HUDBannerPopup;
        [SerializeField] private AnimationReferenceAsset HUDIntroPopup;
        [SerializeField] private AnimationReferenceAsset HUDLoopPopup;
        [SerializeField] private AnimationReferenceAsset HUDOutroPopup;
        [SerializeField] private TextMeshPro HUDPromptText;

        /// <summary>
        /// Unscaled pause after the clovers drop and before the rainbow outro and the giant pot
        /// growth.
        /// </summary>
        [SerializeField] private float waitForNextPick;
        /// <summary>
        /// Length in seconds of the amount text's scale and move tweens; ClickedMultiplier waits
        /// this same time before writing the amount.
        /// </summary>
        [SerializeField] private float tweenDuration;
        /// <summary>
        /// Uniform scale that the amount text tweens to; for example 1.5 gives a local scale of
        /// (1.5, 1.5, 1.5).
        /// </summary>
        [SerializeField] private float bigCashScaleFactor;
        private int fishPreyIndex;
        private float fishPreyScale;
        /// <summary>
        /// Prize entry for the latest pick, read from the ticket's prize list at that pick's index.
        /// </summary>
        private TicketPrizeModel fishValue;

        /// <summary>
        /// Running win shown in the info panel: picks add non -1 prizes, a clover click replaces it
        /// with the grid's total prize, and the first skip stage recomputes it.
        /// </summary>
        private int currentWinCash;
        public List<XR_PickPot> FishSpots => fishSpots;
        /// <summary>
        /// Picks per round; it also bounds the index into the ticket's prize list, so that list
        /// needs at least this many entries.
        /// </summary>
        private const int TOTAL_PICKS = 3;
        /// <summary>
        /// Zero-based index of the next pick, advanced in PickSpot after its prize is read.
        /// </summary>
        private int currentPick = 0;
        /// <summary>
        /// Index into availablePots of the pot highlighted by hardware navigation; -1 means none,
        /// which makes START pick at random.
        /// </summary>
        private int currentSpotIndex = -1;
        /// <summary>
        /// Gates both navigation and picking; PickSpot clears it after a pick, so later input is
        /// ignored until it is set again.
        /// </summary>
        private bool waitingPick = false;
        public bool waitingPickMultiplier = false;
        /// <summary>
        /// While true, the anticipation loop keeps scheduling itself until all picks are used.
        /// </summary>
        private bool isAnticipation = true;
        private XR_PickPot currentSpot;
        private XR_PickPot selectedSpot;
        /// <summary>
        /// When true, the START button picks clover 0 instead of a pot.
        /// </summary>
        private bool cloverSelection;
        /// <summary>
        /// Chooses the SkipRoutine stage: false runs the merged-pot view, true runs the common skip
        /// actions.
        /// </summary>
        private bool isPotsMerged;


        [Header("Fishing spots")][SerializeField]
        private List<XR_PickPot> fishSpots;
        public SpriteButton[] CloverButtons => m_CloverButtons;
        /// <summary>
        /// Pots still pickable; interaction, animation reset and navigation only touch this list,
        /// so picked pots keep their revealed state.
        /// </summary>
        private List<XR_PickPot> availablePots = new List<XR_PickPot>();
        private List<XR_PickPot> selectedPots = new List<XR_PickPot>();

        /// <summary>
        /// Cached in Start from the amount text so its scale and position can be tweened.
        /// </summary>
        private RectTransform m_bigCashRectTransform;

        [Header("Others")]
        [SerializeField] private SkeletonAnimation m_MultiplierRainbow;
        [SerializeField] private SkeletonAnimation m_bigPotSpine;
        /// <summary>
        /// Setup indexes m_MultiplierClovers, m_CloverButtons and m_multiplierValueText by
        /// fishSpots index, so each needs at least fishSpots.Count entries.
        /// </summary>
        [SerializeField] private SkeletonAnimation[] m_MultiplierClovers;
        [SerializeField] private TextMeshPro[] m_multiplierValueText;
        [SerializeField] private AnimationReferenceAsset m_MultiplierRainbowIntroAnimation;
        [SerializeField] private AnimationReferenceAsset m_MultiplierRainbowLoopAnimation;
        [SerializeField] private AnimationReferenceAsset m_MultiplierRainbowOutroAnimation;
        /// <summary>
        /// Per-clover animation arrays indexed like m_MultiplierClovers, so each must be at least
        /// as long.
        /// </summary>
        [SerializeField] private AnimationReferenceAsset[] m_MultiplierCloverIntroAnimations;
        [SerializeField] private AnimationReferenceAsset[] m_MultiplierCloverIdleAnimations;
        [SerializeField] private AnimationReferenceAsset[] m_MultiplierCloverDimAnimations;
        [SerializeField] private AnimationReferenceAsset[] m_MultiplierCloverSelectAnimations;
        [SerializeField] private AnimationReferenceAsset[] m_MultiplierCloverDimOutroAnimations;
        [SerializeField] private AnimationReferenceAsset[] m_MultiplierCloverSelectDropAnimations;
        [SerializeField] private AnimationReferenceAsset m_bigPotIntro;
        [SerializeField] private AnimationReferenceAsset m_bigPotIdle;
        [SerializeField] private AnimationReferenceAsset m_bigPotDrop;
        [SerializeField] private AnimationReferenceAsset m_giantPotIntro;
        [SerializeField] private AnimationReferenceAsset m_giantPotIdle;
        [SerializeField] private TextMeshPro m_bigPotAmountText;
        [SerializeField] private Vector3 m_bigPotTextCenterPosition;
        [SerializeField] private Vector3 m_bigPotTextGroundPosition;
        [SerializeField] private Vector3 m_bigPotTextGiantPosition;
        [SerializeField] private ParticleSystem m_CoinShower;
        [SerializeField] private Vector3 coinShowerPosition; 
        [SerializeField] private ParticleSystem baseCoinShowerPFX;
        [SerializeField] private SkeletonGraphic m_FionaSpine;
        [SerializeField] private SkeletonGraphic m_LeprechaunSpine;
        [SerializeField] private AnimationReferenceAsset m_FionaIdleAnim;
        [SerializeField] private AnimationReferenceAsset m_FionaGlowAnim;
        [SerializeField] private AnimationReferenceAsset m_LeprechaunIdleAnim;
        [SerializeField] private AnimationReferenceAsset m_LeprechaunGlowAnim;
        [SerializeField] private SpriteButton[] m_CloverButtons;
        /// <summary>
        /// Stopped and cleared by the common skip actions when set.
        /// </summary>
        private RoutineCancelToken valuePopupDisplayRoutine = null;
        private Coroutine clickedMultiplierRoutine = null;
        private Coroutine anticipationRoutine = null;
        /// <summary>
        /// Cached waits, so coroutines reuse them instead of allocating a new WaitForSeconds at
        /// each yield.
        /// </summary>
        private WaitForSeconds m_WaitForPotsMergeToStart = new WaitForSeconds(1f);
        private WaitForSeconds m_WaitForPotsMerge = new WaitForSeconds(0.8f);
        private WaitForSeconds m_WaitForLevelUpRainbowToStart = new WaitForSeconds(1.0667f);
        private readonly WaitForSeconds basePotFillDelay = new WaitForSeconds(2.5f);
        private readonly WaitForSeconds TransitionOutDelay = new WaitForSeconds(4.2f);
        private WaitForSeconds m_WaitForLevelUpRainbowAnimation = new WaitForSeconds(1.0667f);
        private WaitForSeconds m_WaitForLevelUpCloverStartAnimation = new WaitForSeconds(0.5f);
        private WaitForSeconds m_WaitForLevelUpCloverFinishAnimation = new WaitForSeconds(1.5f);
        private WaitForSeconds m_WaitForLevelUpCloverDelay = new WaitForSeconds(0.4f);
        private WaitForSeconds m_WaitForTextAppear = new WaitForSeconds(0.15f);
        private WaitForSeconds m_WaitForMultiplierShownEnough = new WaitForSeconds(1.5f);
        private WaitForSeconds m_WaitForMultipliedValueShownEnough = new WaitForSeconds(3f);

        private const string PICK_PROMPT = "Escolha um Pote da Sorte";
        private const string MULTIPLIER_PROMPT = "Escolha um Trevo";

        //============
        //  Audio
        //============
        [Header("SFX")]
        [SerializeField] private CustomAudioClip transitionIntroSfx;
        [SerializeField] private CustomAudioClip transitionOutroSfx;
        [Header("SFX")]
        [SerializeField] private CustomAudioClip popupIntroSfx;
        [SerializeField] private CustomAudioClip popupOutroSfx;
        [SerializeField] private CustomAudioClip coinShowerCustomAudioClip;
        [SerializeField] private CustomAudioClip cloverToPotWinCustomAudioClip;
        [SerializeField] private CustomAudioClip m_MergePotCustomAudioClip;
        [SerializeField] private CustomAudioClip m_RainBowAppearCustomAudioClip;
        [SerializeField] private CustomAudioClip m_CloverAppearCustomAudioClip;
        [SerializeField] private CustomAudioClip m_CloverMultiplierWinCustomAudioClip;
        [SerializeField] private CustomAudioClip m_GiantPotSizeIncreaseCustomAudioClip;
        [SerializeField] private CustomAudioClip m_PotsMergeZapCustomAudioClip;

        public event Action OnWaitingPickEvent;
        public event Action<XR_PickPot> OnPickEvent;
        public event Action OnTransistionToWheel;
        public event Action OnSkipEvent;
        public event Action<string> OnPromptUpdated;
        public event Action<bool> OnShowPrompt;
        /// <summary>
        /// Video frame that TransitionInRoutineInternal waits past before hiding the base game and
        /// raising the transition-in point.
        /// </summary>
        private const int FULLSCREEN_COVERED_FRAME = 54;
        #endregion


        #region Unity Methods

        protected override void Awake() {
            base.Awake();

            // Subscribed once here rather than in Setup, so repeated rounds add no duplicate
            // handlers.
            for (var i = 0; i < fishSpots.Count; i++) fishSpots[i].OnSelectEvent += OnSpotPick;
        }

        protected override void Start() {
            base.Start();
            m_bigCashRectTransform = m_bigPotAmountText.GetComponent<RectTransform>();
        }

        #endregion

        #region Pulltabs Methods

        /// <summary>
        /// Restores every per-round field and visual; PickSpot, navigation and the anticipation
        /// loop all read availablePots, which is rebuilt here.
        /// </summary>
        public override void Setup() {
            base.Setup();

            // Reset Var Data
            currentSpot = null;
            selectedSpot = null;
            cloverSelection = false;
            isPotsMerged = false;
            currentSpotIndex = -1;
            currentWinCash = 0;

            currentPick = 0;

            HUDBannerPopup.gameObject.SetActive(false);

            // Reset UI elements
            m_SkipButton.Disabled = true;

            // The panel starts each round at play 0 of TOTAL_PICKS with a zero win.
            infoPanel.SetTotalPlays(TOTAL_PICKS);
            infoPanel.SetPlay(currentPick);
            infoPanel.SetTotalWin(0);

            // A copy, so removing picked pots never alters the serialized fishSpots list.
            availablePots = new List<XR_PickPot>(fishSpots);
            selectedPots = new List<XR_PickPot>();

            // Runs after the rebuild, so these loops cover every pot, including those picked last
            // round.
            ResetPots();
            ResetSpotsAnimState();
            SetFishSpotInteract(false);
            PlayFionaIdle();

            m_multiplierParentObject.SetActive(false);
            m_MultiplierRainbow.state.SetEmptyAnimation(trackIndex:0, mixDuration:0f);
            m_bigPotAmountText.SetText(string.Empty);
            // Needs availablePots already filled, since the loop starts on a random pot from it.
            anticipationRoutine = StartCoroutine(PlayAnticipation());
            m_bigPotSpine.state.SetEmptyAnimations(0f);
            for (int i = 0; i < fishSpots.Count; i++) {
                m_MultiplierClovers[i].state.SetEmptyAnimation(trackIndex:0, mixDuration:0f);
                m_CloverButtons[i].Interactable = false;
                fishSpots[i].gameObject.SetActive(true);
                fishSpots[i].MergePotZap.state.SetEmptyAnimations(0f);
                m_multiplierValueText[i].SetText(string.Empty);
            }
        }
        
        /// <summary>
        /// Puts both character spines into their looping idle; each is skipped when its spine or
        /// animation is unassigned.
        /// </summary>
        void PlayFionaIdle() {
            if (m_FionaSpine != null && m_FionaIdleAnim != null) {
                m_FionaSpine.gameObject.SetActive(true);
                m_FionaSpine.AnimationState.SetAnimation(0, m_FionaIdleAnim, loop: true);
            }
            if (m_LeprechaunSpine != null && m_LeprechaunIdleAnim != null) {
                m_LeprechaunSpine.gameObject.SetActive(true);
                m_LeprechaunSpine.AnimationState.SetAnimation(0, m_LeprechaunIdleAnim, loop: true);
            }
        }

        /// <summary>
        /// Fills the chest and plays the coin shower at coinShowerPosition, then waits 2.5 seconds
        /// before the base class's main routine runs.
        /// </summary>
        protected override IEnumerator MainRoutineInternal() {
            this.potVisualController.FillChest();
            
            baseCoinShowerPFX.transform.localPosition = coinShowerPosition;
            baseCoinShowerPFX.Play();
            yield return basePotFillDelay;
            
            yield return base.MainRoutineInternal();
        }

        protected override IEnumerator TransitionInRoutineInternal() {
            popupIntroSfx.Play();
            transitionVideoPlayer.Play(transtionInClip, false, videoSpeed);
            transitionIntroSfx.Play();
            // Polls every frame until the clip passes FULLSCREEN_COVERED_FRAME, so the base game
            // is hidden and the transition-in point is raised partway through the clip, not at its
            // end.
            while (transitionVideoPlayer.VideoPlayer.frame <= FULLSCREEN_COVERED_FRAME) {
                yield return null;
            }
            SetBaseGameActiveState(activeState:false);
            InvokeOnBonusTransitionInPointReach();
            // Then waits out the rest of the clip plus a quarter second; MainRoutine is started,
            // not awaited, so this routine ends here.
            yield return transitionVideoPlayer.waitWhilePlaying;
            yield return new WaitForSeconds(0.25f);

            StartCoroutine(MainRoutine());
        }

        /// <summary>
        /// EndRoutine runs this inline between its transition-out start and end events; the single
        /// end-of-frame wait is its only delay.
        /// </summary>
        protected override IEnumerator TransitionOutRoutineInternal() {
            infoPanel.gameObject.SetActive(false);
            SetBaseGameActiveState(activeState:true);
            SetBonusRendering(enabled:false);
            InvokeOnBonusTransitionOutPointReach();
            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Invoke calls EnablePots by its name string after one second, which the compiler does not
        /// check, so renaming EnablePots leaves this call without a target.
        /// </summary>
        public void EnableInteraction() { Invoke("EnablePots", 1f); }
        
        /// <summary>
        /// Plays anticipation on a random available pot and waits its returned length plus a random
        /// extra, then starts a fresh run while anticipation is on and picks remain; storing each
        /// new handle in anticipationRoutine is what lets EndRoutine and SkipRoutine stop the loop.
        /// </summary>
        private IEnumerator PlayAnticipation() {
            var anticipationTime = availablePots[UnityEngine.Random.Range(0, availablePots.Count)].PlayAnticipation();
            yield return new WaitForSeconds(anticipationTime + UnityEngine.Random.Range(4f, 1f));
            if (isAnticipation) {
                if (currentPick < TOTAL_PICKS) {
                    StopCoroutine(anticipationRoutine);
                    anticipationRoutine = StartCoroutine(PlayAnticipation());
                }
            }
        }

        private void EnablePots() { SetFishSpotInteract(state:true); }

        /// <summary>
        /// Shows the prompt banner with its intro queued into a looping idle, sets the text and
        /// notifies listeners; ClickedMultiplier plays the matching outro.
        /// </summary>
        private void PlayHUDIntro(string txt) {
            HUDBannerPopup.gameObject.SetActive(true);
            HUDBannerPopup.state.SetAnimation(trackIndex:0, animation:HUDIntroPopup, loop:false);
            OnShowPrompt?.Invoke(true);
            HUDBannerPopup.state.AddAnimation(trackIndex:0, animation:HUDLoopPopup, loop:true, delay:0f);
            HUDPromptText.text = txt;
            OnPromptUpdated?.Invoke(txt);
        }

        protected override IEnumerator MainRoutine() {
            // Disable human input
            GameTerminal.Instance.hardwareControl.contextExit(ControlContext.JPRECLASS1_HUMAN);
            // Human control is re-entered after one unscaled second, with OnHardwareControlEvent
            // as the handler.
            yield return WaitForSecondsCustom.Get(time:1f, useUnscaledTime:true);
            GameTerminal.Instance.hardwareControl.contextEnter(ControlContext.JPRECLASS1_HUMAN, OnHardwareControlEvent);

            // EndRoutine is started, not awaited; clearing bonusMainCoroutine keeps the skip path
            // from stopping a finished routine.
            StartCoroutine(EndRoutine());
            
            bonusMainCoroutine = null;
        }

        /// <summary>
        /// Handles a clover pick by index: the win becomes the grid's total prize, clover buttons
        /// and human control are shut off, the chosen clover plays its select animation while the
        /// rest dim, and ClickedMultiplier continues the sequence, its handle kept so skip paths
        /// can stop it.
        /// </summary>
        public void MultiplierClicked(int cloverIndex) {
            currentWinCash = m_GridData.totalPrize;
            cloverSelection = false;
            GameTerminal.Instance.hardwareControl.contextExit(ControlContext.JPRECLASS1_HUMAN);

            foreach (var spriteButton in m_CloverButtons) {
                spriteButton.Interactable = false;
            }
            
            // Index i selects both the clover and its animation, so the select and dim arrays must
            // match m_MultiplierClovers in length.
            for (int i = 0; i < m_MultiplierClovers.Length; i++) {
                var anim = i == cloverIndex
                    ? m_MultiplierCloverSelectAnimations[i]
                    : m_MultiplierCloverDimAnimations[i];
                m_MultiplierClovers[i].state.SetAnimation(trackIndex:0, animation:anim, loop:false);

            }
            
            clickedMultiplierRoutine = StartCoroutine(ClickedMultiplier(cloverIndex));
        }

        /// <summary>
        /// Timed sequence: hide the banner once its outro completes, show the multiplier on the
        /// chosen clover for 1.5 seconds, drop that clover while the others fade, then grow the big
        /// pot into the giant pot and write the final amount.
        /// </summary>
        private IEnumerator ClickedMultiplier(int cloverIndex) {
            HUDBannerPopup.state.SetAnimation(trackIndex:0, animation:HUDOutroPopup, loop:false);
            OnShowPrompt?.Invoke(false);
            // Waits for the outro entry just set on track 0 to finish before deactivating the
            // banner.
            yield return new WaitForSpineAnimationComplete(HUDBannerPopup.state.GetCurrent(0));
            HUDBannerPopup.gameObject.SetActive(false);
            
            m_CloverMultiplierWinCustomAudioClip.Play();
            // For example, a PickMultiplier of 3 shows x3.
            m_multiplierValueText[cloverIndex].text = $"x{m_GridData.PickMultiplier}";
            m_SkipButton.Disabled = true;
            AbstractGameController.Instance.TakeGameRecall("PickMultiplier", 0);
            
            yield return m_WaitForMultiplierShownEnough;
            m_multiplierValueText[cloverIndex].SetText(string.Empty);
            for (int i = 0; i < m_MultiplierClovers.Length; i++) {
                var anim = i == cloverIndex
                        ? m_MultiplierCloverSelectDropAnimations[i]
                        : m_MultiplierCloverDimOutroAnimations[i];
                m_MultiplierClovers[i].state.SetAnimation(trackIndex:0, animation:anim, loop:false);
            }
                
            cloverToPotWinCustomAudioClip.Play();
            yield return WaitForSecondsCustom.Get(time:waitForNextPick, useUnscaledTime:true);
            HUDBannerPopup.gameObject.SetActive(false);
            m_MultiplierRainbow.state.SetAnimation(trackIndex:0, animation:m_MultiplierRainbowOutroAnimation, loop:false);
            waitingPickMultiplier = false;
            // Only the chosen clover keeps its spine state, so its drop animation can keep
            // playing.
            for (int i = 0; i < m_MultiplierClovers.Length; i++) {
                if (i!=cloverIndex) {
                    m_MultiplierClovers[i].ClearState();
                }
            }
            
            // Snaps the text to the ground position first, then tweens scale and position together
            // while the giant pot intro plays and loops into idle.
            m_bigCashRectTransform.localPosition = m_bigPotTextGroundPosition;
            yield return m_WaitForTextAppear;
            m_bigCashRectTransform.DOScale(Vector3.one * bigCashScaleFactor, tweenDuration);
            m_bigCashRectTransform.DOLocalMove(m_bigPotTextGiantPosition, tweenDuration);
            m_GiantPotSizeIncreaseCustomAudioClip.Play();
            m_bigPotSpine.state.SetAnimation(trackIndex:0, animation:m_giantPotIntro, loop:false);
            m_bigPotSpine.state.AddAnimation(trackIndex:0, animation:m_giantPotIdle, loop:true, delay:0);
            // Waiting the same tweenDuration writes the amount once the text reaches the giant
            // position; with 0.6, both tweens and this wait end together.
            yield return WaitForSecondsCustom.Get(time:tweenDuration, useUnscaledTime:true);
            m_bigPotAmountText.SetText(PulltabsUtility.FormatCash(currentWinCash));
            infoPanel.SetTotalWin(currentWinCash);
            AbstractGameController.Instance.TakeGameRecall("Giant Pot value", 0.5f);
        }

        /// <summary>
        /// Shared exit for MainRoutine, Skip and the final skip stage: stops pot interaction and
        /// the anticipation loop, runs the out transition inline, raises the transition-out end and
        /// bonus-ended events, clears isPlaying and hides the bonus scene.
        /// </summary>
        protected override IEnumerator EndRoutine() {
            potVisualController.ResetChest();
            OnTransistionToWheel?.Invoke();
            SetFishSpotInteract(state:false);
            StopCoroutine(anticipationRoutine);

            logger.PLAYER_DEBUG(GameLogCategory.BONUS, "Start OUT Transition");
            popupOutroSfx.Play();
            InvokeOnTransitionOutStartEvent();
            yield return TransitionOutRoutineInternal();
            
            SetBaseGameActiveState(activeState:true);
            
            InvokeOnTransitionOutEndEvent();
            InvokeOnBonusEndedEvent(true);
            isPlaying = false;
            bonusParentScene.gameObject.SetActive(false);
        }

        #endregion

        #region Fishing Spots Methods

        /// <summary>
        /// Receives pot selections from each pot's OnSelectEvent and from START; the animation
        /// state of all available pots is cleared before the pick is applied.
        /// </summary>
        public void OnSpotPick(XR_PickPot selectedSpot) {
            ResetSpotsAnimState();
            PickSpot(selectedSpot);
        }

        /// <summary>
        /// Moves the hardware highlight to the next available pot and wraps: with three pots at
        /// index 2, the index becomes 3 and wraps to 0. From -1 the first press lands on 0 and no
        /// previous pot is deselected.
        /// </summary>
        private void SelectNextSpot() {
            if (waitingPick) {
                if (currentSpotIndex >= 0) selectedSpot.SelectSpot(false);
                currentSpotIndex++;
                if (currentSpotIndex >= availablePots.Count) currentSpotIndex = 0;
                selectedSpot = availablePots[currentSpotIndex];
                selectedSpot.SelectSpot(true);
            }
        }

        private void PickRandomSpot() {
            ResetSpotsAnimState();
            // The integer Random.Range excludes its upper bound, so the index stays below
            // availablePots.Count.
            var selectedIndex = UnityEngine.Random.Range(0, availablePots.Count);
            currentSpot = availablePots[selectedIndex];
            PickSpot(currentSpot);
        }

        /// <summary>
        /// Interaction is switched off on all available pots first and not restored here;
        /// EnableInteraction does that. The parameter hides the selectedSpot field, so only
        /// currentSpot changes. The pick only counts if the pot is still available, waitingPick is
        /// set and picks remain.
        /// </summary>
        private void PickSpot(XR_PickPot selectedSpot) {
            SetFishSpotInteract(state:false);
            selectedSpot.Interactable = false;
            
            currentSpot = selectedSpot;
            if (availablePots.Contains(currentSpot) && waitingPick) {
                if (currentPick < TOTAL_PICKS) {
                    availablePots.Remove(currentSpot);
                    selectedPots.Add(currentSpot);

                    OnPickEvent?.Invoke(obj:currentSpot);

                    waitingPick = false;
                    // Logged with the pick index before it advances, so the first pick is recorded
                    // as Pot Selected 0.
                    AbstractGameController.Instance.TakeGameRecall(string.Format("Pot Selected {0}",currentPick));
                    // Prizes follow pick order, not the pot: the nth pick takes the nth prize
                    // whichever pot was chosen.
                    fishValue=m_GridData.currentTicket.play.prizes[currentPick];
                                        
                    // A -1 prize adds nothing: prizes 500 then -1 leave the running win at 500.
                    if (fishValue.prize != -1) {
                        currentWinCash += fishValue.prize;
                        infoPanel.SetTotalWin(currentWinCash);
                    }
                    
                    currentPick++;
                    infoPanel.SetPlay(currentPick);

                    // Clears the highlight, so a START press without navigation picks at random.
                    currentSpotIndex = -1;
                    // A nonzero prize shows its formatted cash on the pot unless its kind is
                    // IRISH_SYMBOL; zero prizes and that kind show the pot's image instead.
                    if (fishValue.prize != 0 && fishValue.kind != "IRISH_SYMBOL") {
                        currentSpot.WinMessage = PulltabsUtility.FormatCash(fishValue.prize);
                        currentSpot.ShowText = true;
                    }
                    else {
                        currentSpot.WinMessage = string.Empty;
                        currentSpot.ShowImage = true;
                    }

                    currentSpot.Splash();
                }
            }
        }

        /// <summary>
        /// Resets value, message, display flags and button press state; Setup calls it right after
        /// rebuilding availablePots, so it reaches every pot.
        /// </summary>
        private void ResetPots() {
            foreach (var spot in availablePots) {
                spot.SelectionValue = 1;
                spot.WinMessage = null;
                spot.ShowText = false;
                spot.ShowImage = false;
                spot.SpriteButton.ForcePressedRelease();
            }
        }

        /// <summary>
        /// Only pots still in availablePots change, so picked pots stay non-interactable.
        /// </summary>
        private void SetFishSpotInteract(bool state) {
            for (var i = 0; i < availablePots.Count; i++) {
                availablePots[i].Interactable = state;
            }
        }
        private void ResetSpotsAnimState() {
            for (var i = 0; i < availablePots.Count; i++) {
                availablePots[i].ResetAnimState();
            }
        }

        #endregion

        #region Skip Methods

        /// <summary>
        /// Goes straight to EndRoutine, not through the staged SkipRoutine.
        /// </summary>
        protected override void Skip() {
            // End game was causing issues as both visuals AND finite state machine were setting fishing pulltabs to be revealed in a divergent way
            GameTerminal.Instance.hardwareControl.contextExit(ControlContext.JPRECLASS1_HUMAN);
            isSkipped = true;
            StartCoroutine(EndRoutine());
        }

        /// <summary>
        /// Marks the skip as coming from the reveal button before the normal skip path.
        /// </summary>
        private void SkipByRevealBtn() {
            skipByRevealBtn = true;
            Skip();
        }

        /// <summary>
        /// Staged skip: with freeplays data it reveals the remaining picks and hands over to
        /// another bonus; otherwise it runs the merged-pot stage or, once pots are merged, the
        /// common skip actions.
        /// </summary>
        private IEnumerator SkipRoutine() {
            m_SkipButton.Disabled = true;
            PlayFionaIdle();
            infoPanel.SetPlay(TOTAL_PICKS);
            infoPanel.SetTotalPlays(TOTAL_PICKS);
            if (m_GridData.freeplaysData!=null) {
                // The number of pots revealed is the number of picks left.
                for (var i = 0; i < TOTAL_PICKS-currentPick; i++) {
                    // Takes the first remaining pot on every pass and removes it; with currentPick
                    // 1, two pots are revealed, so availablePots must hold at least that many.
                    var aSpot = availablePots[0];
                    aSpot.ShowImage = true;
                    aSpot.Splash();
                    availablePots.Remove(aSpot);
                }
                potVisualController.ResetChest();
                SetFishSpotInteract(state:false);
                StopCoroutine(anticipationRoutine);

                if (clickedMultiplierRoutine != null) {
                    StopCoroutine(clickedMultiplierRoutine);
                }

                logger.PLAYER_DEBUG(GameLogCategory.BONUS, "Start OUT Transition");
                InvokeOnTransitionOutStartEvent();
                // The bonus index is set before StartBonus; this routine then waits 4.2 seconds
                // before raising the wheel and transition-out point events.
                m_GridData.bonusIndex = 2;
                gameController.StartBonus();
                AbstractGameController.Instance.TakeGameRecall("Skip");
                yield return TransitionOutDelay;
                OnTransistionToWheel?.Invoke();
                InvokeOnBonusTransitionOutPointReach();
                bonusParentScene.gameObject.SetActive(false);
                yield break;
                
            }
            // First stage: shows the multiplier view, hides every pot and plays the merge zap only
            // on pots already picked.
            if (!isPotsMerged) {
                infoPanel.SetTotalWin(m_GridData.currentTicket.play.prizes.Sum(p => p.prize));
                m_multiplierParentObject.SetActive(true);

                for (var i = 0; i < fishSpots.Count; i++) {
                    fishSpots[i].gameObject.SetActive(false);
                }
                
                for (int i = 0; i < fishSpots.Count; i++) {
                    if (!availablePots.Contains(fishSpots[i])) {
                        fishSpots[i].MergePotZap.state.SetAnimation(trackIndex:0, animation:fishSpots[i].MergePotZapAnimation, loop:false);
                    }
                }
                
                m_PotsMergeZapCustomAudioClip.Play();

                currentWinCash = 0;
                // Counts only non-negative prizes: prizes 500, -1 and 200 give 700.
                foreach (var playPrize in m_GridData.currentTicket.play.prizes) {
                    if (playPrize.prize >=0) {
                        currentWinCash += playPrize.prize;
                    }
                }
                yield break;
            }
            //second skip
            for (var i = 0; i < fishSpots.Count; i++) fishSpots[i].gameObject.SetActive(false);
            SetFishSpotInteract(state:false);
            yield return HandleSkipCommonActions();
        }

        /// <summary>
        /// Final skip stage: stops the popup, main and clover routines, hides banner and
        /// multiplier, snaps the giant pot to the grid's total prize, holds for two unscaled
        /// seconds and runs EndRoutine.
        /// </summary>
        private IEnumerator HandleSkipCommonActions() {
            base.Skip();
            OnSkipEvent?.Invoke();

            valuePopupDisplayRoutine?.Stop();
            valuePopupDisplayRoutine = null;
            
            infoPanel.SetPlay(TOTAL_PICKS);
            
            if (bonusMainCoroutine != null) {
                StopCoroutine(bonusMainCoroutine);
            }
            if (clickedMultiplierRoutine != null) {
                StopCoroutine(clickedMultiplierRoutine);
            }
            HUDBannerPopup.gameObject.SetActive(false);
            m_multiplierParentObject.SetActive(false);
            infoPanel.SetTotalWin(m_GridData.totalPrize);
            // A zero duration puts the text straight at the scale and position where
            // ClickedMultiplier's tweens end.
            m_bigCashRectTransform.DOScale(Vector3.one * bigCashScaleFactor, 0f);
            m_bigCashRectTransform.DOLocalMove(m_bigPotTextGiantPosition, 0f);
            m_bigPotSpine.state.SetAnimation(trackIndex:0, animation:m_giantPotIdle, loop:true);
            m_bigPotAmountText.SetText(PulltabsUtility.FormatCash(m_GridData.totalPrize));
            AbstractGameController.Instance.TakeGameRecall("Skip");
            yield return WaitForSecondsCustom.Get(2f, useUnscaledTime:true);

            StartCoroutine(EndRoutine());
        }

        #endregion

        
        /// <summary>
        /// LEFT_CLICK moves the pot highlight; START picks clover 0 during clover selection,
        /// otherwise the highlighted pot, or a random one when none is highlighted. Other event
        /// types are ignored.
        /// </summary>
        protected override void OnHardwareControlEvent(ControlEvent controlEvent) {
            switch (controlEvent.type) {
                case ControlEventType.HUMAN_LIFE_BUTTON_CLICK:
                    if (controlEvent.action == ButtonAction.LEFT_CLICK) {
                        SelectNextSpot();
                    }

                    if (controlEvent.action == ButtonAction.START) {
                        if (cloverSelection) {
                            MultiplierClicked(0);
                            // Leaving the switch here keeps START from also picking a pot during
                            // clover selection.
                            break;
                        }
                        if (currentSpotIndex == -1) {
                            PickRandomSpot();
                        }
                        else {
                            OnSpotPick(selectedSpot);
                        }
                    }

                    break;
            }
        }
    }
}
