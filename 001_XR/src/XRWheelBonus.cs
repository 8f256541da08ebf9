/*
 * Runs a prize wheel bonus. After the pot fill, MainRoutine walks the ticket's freeplays in order:
 * it spins the wheel, loads that freeplay's symbols onto the segments and puts the ticket's prize
 * on the middle segment, then collects the prize. Collecting either adds plays, raises the wheel
 * from bronze to silver to gold, or adds the amount to the running total. currentPlay,
 * availablePlays, totalWiningAmount, the current prize kind and amount, and currentWheelLevel
 * carry over between spins, and Setup must run first to load the grid data and reset them. Skip
 * jumps straight to the end state worked out from the whole ticket, and both transitions swap base
 * and bonus rendering partway through a video.
 */
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using _Core._Scripts.Utility;

namespace XR
{
    public class XRWheelBonus : XR_BonusBase
    {
        /// <summary>
        /// Order matters: SetWheelStateOnSkip casts the number of LevelUp prizes to this enum, so 0
        /// is bronze, 1 silver and 2 gold.
        /// </summary>
        private enum WHEEL_LEVEL
        {
            BRONZE,
            SILVER,
            GOLD
        }

        /// <summary>
        /// Names must match the ticket's prize kind strings exactly, because Enum.Parse and
        /// ToString comparisons convert between them; an unknown name makes Enum.Parse throw.
        /// </summary>
        public enum PRIZE_KIND
        {
            NONE = 0,
            CASH_WIN = 1,
            AddPlays = 2,
            LevelUp = 3,
            Minor = 4,
            Mini = 5,
            Major = 6,
            Grand = 7,
            PICK_POT_BONUS = 8
        }

        [Header("UI")]
        [SerializeField] private XR_InfoPanel m_InfoPanel;
        /// <summary>
        /// Segments in wheel order; index middleSegmentIndex is the one that ends each spin showing
        /// the won prize.
        /// </summary>
        [SerializeField] private List<XR_WheelSegment> wheelSegements;
        [SerializeField] private SkeletonAnimation wheelSklAnim;
        [SerializeField] private SkeletonAnimation wheelTransitionSklAnim;

        [SerializeField] private Sprite levelUpSprite;
        [SerializeField] private Sprite miniSprite;
        [SerializeField] private Sprite minorSprite;
        [SerializeField] private Sprite majorSprite;
        [SerializeField] private Sprite grandSprite;

        [SerializeField] private XR_WheelBonusMaleCharacterAnimController maleAnimController;
        [SerializeField] private Transform maskTransform;

        [SerializeField] private XR_WheelBonusJackpotAnimController jackpotAnimController;

        [SerializeField] private SkeletonGraphic zapAnimation;
        [SerializeField] private TextMeshPro winningText;

        [SerializeField] private XR_CollectorVisualController potVisualController;
        [SerializeField] private Vector3 coinShowerPosition;
        [SerializeField] private ParticleSystem coinShowerPFX;

        [Header("Transition")]
        [SerializeField] private UIRawImageVideoPlayer m_TransitionVideoPlayer;
        [SerializeField] private UnityEngine.Video.VideoClip m_TranstionInClip;
        [SerializeField] private UnityEngine.Video.VideoClip m_TranstionOutClip;

        [Header("SFX")]
        [SerializeField] private CustomAudioClip m_TransitionIntroSfx;
        [SerializeField] private CustomAudioClip m_TransitionOutroSfx;
        [SerializeField] private CustomAudioClip WinHighlightCustomAudioClip;
        [SerializeField] private CustomAudioClip WheelUpgradeCustomAudioClip;
        [SerializeField] private List<CustomAudioClip> WheelUpgradedSpinsCustomAudioClips;

        [SerializeField] private CustomAudioClip spinWheelTriggerCustomAudioClip;
        [SerializeField] private CustomAudioClip CharacterTeleportCustomAudioClip;
        [SerializeField] private CustomAudioClip m_SpinsLeftCountCustomAuidoClip;
        [SerializeField] private CustomAudioClip m_FeederToCollecterCustomAuidoClip;
        [SerializeField] private CustomAudioClip m_LeprechaunWinCustomAudioClip;
        /// <summary>
        /// Overwritten by PlayWheelRotationAnimation with the handle of the spin sound, which Skip
        /// uses to stop it.
        /// </summary>
        [SerializeField] private QuavoVia.Pool.AudioPoolObject m_AudioPoolObject;

        [Header("Hack")]
        [SerializeField] private int m_LockPlayIndex = 2;
        private XR_FreeplaysData m_FreeplaysData;
        private XR_GridData m_GridData;
        /// <summary>
        /// Segment that receives the ticket's prize in SetFinalPrizeValue and the level-up sprite
        /// in SetMiddleSegmentOnLevelUp.
        /// </summary>
        private const int middleSegmentIndex = 6;
        private const int middleSegmentIndexDuringLevelUp = 6;
        private const int maxTotalNumberOfPlays = 3;
        private const string GOLD_WHEEL_LIGHTS = "BonusWheelGold";
        private const string BRONZE_WHEEL_ANIM_NAME = "Bronze_Full";
        private const string SILVER_WHEEL_ANIM_NAME = "Silver_Full";
        private const string GOLD_WHEEL_ANIM_NAME = "Gold_Full";
        private const string BRONZE_STATIC = "Bronze_static";
        private const string SILVER_STATIC = "Silver_static";
        private const string GOLD_STATIC = "Gold_static";
        private const string SILVER_WHEEL_TRANSITION_ANIM_NAME = "Transition_Silver";
        private const string GOLD_WHEEL_TRANSITION_ANIM_NAME = "Transition_Gold";

        private const float WINNING_FLOATER_ANIM_DURATION = 0.6f;
        private const float DELAY_AFTER_FREEPLAY = 2.0f;
        private const string ZAP_TO_WIN = "Zap_to_win";
        private const string ZAP_TO_PLAYS = "Zap_to_cash";
        /// <summary>
        /// Rich-text size prefix used for large cash values and play counts.
        /// </summary>
        private const string FONT_SCALE = "<size=5.5>";
        /// <summary>
        /// Slot {0} takes the number of added plays; SetPrize appends PLAYS_TEXT after it.
        /// </summary>
        private const string PLAYS_COLOR = "<color=green>{0}<size=3.5><indent=16%>";
        private const float WAIT_DURATION = 2.0f;
        private const float WAIT_DURATION_FOR_WHEEL_TO_ROTATE_RIGHT = 0.4f;
        /// <summary>
        /// Transition video frame after which base and bonus visuals are swapped.
        /// </summary>
        private const int FULLSCREEN_COVERED_FRAME = 70;
        private const string PLAYS_TEXT = "JOGADAS";

        /// <summary>
        /// Plays shown to the player; reset to 3 and raised by each AddPlays prize.
        /// </summary>
        private int availablePlays = 3;
        /// <summary>
        /// Count of spins started, incremented just before each spin.
        /// </summary>
        private int currentPlay;
        /// <summary>
        /// Kind of the current freeplay's prize; CollectionRoutine branches on it.
        /// </summary>
        private PRIZE_KIND currentPrizeKind;
        private PRIZE_KIND prevPrizeKind;
        /// <summary>
        /// Ticket amount for the current freeplay: cash to add to the total, or plays to add for
        /// AddPlays.
        /// </summary>
        private int currentPrizeAmount;
        private int totalWiningAmount;
        private WHEEL_LEVEL currentWheelLevel;
        private Dictionary<int, int> flarePrizesReference = new Dictionary<int, int>()
        {
            {0,7},{1,2},{2,8},{3,6},{4,1},{5,6},{6,5},{7,0},
            {8,3},{9,4},{10,2},{11,5},{12,6},{13,1},{14,7},{15,2}
        };

        private PaytableValues currentPaytable;
        public List<int> topPrizesValues = new List<int>();
        private List<int> prizesDummy = new List<int>()
        {
             500,10000,2000,4000,20000,
             5000,7500,30000,7500,5000,
             10000,4000,2000,20000,500,10000
        };

        /// <summary>
        /// Created once and reused on every run of MainRoutineInternal.
        /// </summary>
        private readonly WaitForSeconds basePotFillDelay = new WaitForSeconds(2.5f); 
        /// <summary>
        /// Freeplay whose symbols SetMiddleSegmentOnLevelUp reads; set by SetCurrentPrizeKind.
        /// </summary>
        private int currentFreeplayIndex = 0;

        /// <summary>
        /// Hooks the rendering toggles to the transition point events raised from the transition
        /// routines.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            OnBonusTransitionInPointReachEvent += OnBonusTransitionInPointReach;
            OnBonusTransitionOutPointReachEvent += OnBonusTransitionOutPointReach;
        }

        /// <summary>
        /// Loads the ticket data from the game controller and resets spin state. If the current
        /// data is not XR_GridData, the 'as' cast gives null and the next line throws.
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            m_GridData = Singleton<AbstractGameController>.Instance.currentData as XR_GridData;
            m_FreeplaysData = m_GridData.freeplaysData as XR_FreeplaysData;
            ResetConfigs();
            DisablePrizeVisuals();
            m_SkipButton.Disabled = true;
            UpdatePlaysText();
            DisablePrizeVisuals();
            // Show the first freeplay's symbols so the wheel has values before any spin.
            SetWheelSegmentValues(0);
        }

        /// <summary>
        /// Fills the pot and plays the coin shower at the configured local position, then waits 2.5
        /// seconds before the base main routine runs.
        /// </summary>
        protected override IEnumerator MainRoutineInternal() {
            potVisualController.FillChest();
            coinShowerPFX.transform.localPosition = coinShowerPosition;
            coinShowerPFX.Play();
            yield return basePotFillDelay;
            yield return base.MainRoutineInternal();

        }

        /// <summary>
        /// Returns spin state to a bronze wheel with 3 plays, no plays used and a zero total, and
        /// resets both character controllers.
        /// </summary>
        private void ResetConfigs()
        {
            wheelSklAnim.state.SetAnimation(0, BRONZE_STATIC, true);
            currentPlay = 0;
            totalWiningAmount = 0;
            m_InfoPanel.SetTotalWin(totalWiningAmount);
            availablePlays = 3;
            currentWheelLevel = WHEEL_LEVEL.BRONZE;
            maleAnimController.Reset();
            jackpotAnimController.Reset();
        }

        /// <summary>
        /// Plays one spin per ticket freeplay, in ticket order. For each spin it reads the prize
        /// kind, counts the play, starts the spin animation and sound, and waits 0.4 s. It then
        /// replaces every segment's content with this freeplay's symbols and the won prize, waits
        /// for the spin to finish, and collects. After the loop the outro plays, and EndRoutine
        /// completes before the bonus-ended event is raised.
        /// </summary>
        protected override IEnumerator MainRoutine()
        {
            m_SkipButton.Disabled = false;
            maleAnimController.PlaySpellAnim();
            spinWheelTriggerCustomAudioClip.Play();
            yield return WaitForSecondsCustom.Get(2.0f, true, false);
            for (int i = 0; i < m_GridData.currentTicket.play.freeplays.Length; i++)
            {

                // Skip stays available until the last spin starts.
                if (i == m_GridData.currentTicket.play.freeplays.Length - 1)
                {
                    m_SkipButton.Disabled = true;
                }

                // Must run before CollectionRoutine, which reads currentPrizeKind.
                SetCurrentPrizeKind(i);
                currentPlay++;
                UpdatePlaysText();
                PlayWheelRotationAnimation();
                yield return WaitForSecondsCustom.Get(WAIT_DURATION_FOR_WHEEL_TO_ROTATE_RIGHT, true, false);
                // Clear every sprite and text first, because the fallback branch of
                // SetWheelSegmentPrize sets only text and an old sprite would otherwise stay
                // visible.
                DisablePrizeVisuals();
                // Segments must be filled before SetFinalPrizeValue, which copies the middle
                // segment's current content elsewhere before overwriting it.
                SetWheelSegmentValues(i);
                SetFinalPrizeValue(i);
                // Waits on the track-0 entry started by PlayWheelRotationAnimation.
                yield return new WaitForSpineAnimationComplete(wheelSklAnim.state.GetCurrent(0));
                yield return WaitForSecondsCustom.Get(WAIT_DURATION_FOR_WHEEL_TO_ROTATE_RIGHT, true, false);

                // Level-up spins get a win animation and a recall snapshot taken before the wheel
                // changes.
                if (currentPrizeKind == XRWheelBonus.PRIZE_KIND.LevelUp)
                {
                    m_LeprechaunWinCustomAudioClip.Play();
                    maleAnimController.PlayWinAnim();
                    Singleton<AbstractGameController>.Instance.TakeGameRecall($"Free Play #{currentPlay} Symbols before leveling up");
                    yield return WaitForSecondsCustom.Get(WAIT_DURATION_FOR_WHEEL_TO_ROTATE_RIGHT, true, false);
                }

                yield return StartCoroutine(CollectionRoutine());
                // Level-up recalls are taken inside CollectionRoutine after the upgrade, so only
                // other kinds record one here.
                if(currentPrizeKind != XRWheelBonus.PRIZE_KIND.LevelUp)
                {
                    Singleton<AbstractGameController>.Instance.TakeGameRecall($"Free Play #{currentPlay} Symbols <No level up>");
                }
            }

            CharacterTeleportCustomAudioClip.Play();
            maleAnimController.PlayOutroAnim();
            jackpotAnimController.ShowOutroAnim();
            potVisualController.ResetChest();
            yield return StartCoroutine(EndRoutine());
            InvokeOnBonusEndedEvent(true);
        }

        /// <summary>
        /// Applies the current prize, changing values only after its animation finishes. AddPlays
        /// plays the plays zap and then raises availablePlays: 3 plus a prize of 2 gives 5, shown
        /// as "1 OF 5" on the first spin. LevelUp upgrades the wheel. Every other kind, jackpots
        /// included, plays the win zap and adds currentPrizeAmount to the total.
        /// </summary>
        private IEnumerator CollectionRoutine()
        {
            m_FeederToCollecterCustomAuidoClip.Play();
            if (currentPrizeKind == XRWheelBonus.PRIZE_KIND.AddPlays)
            {
                ResetZapSkl();
                zapAnimation.AnimationState.SetAnimation(0, ZAP_TO_PLAYS, false);
                yield return new WaitForSpineAnimationComplete(zapAnimation.AnimationState.GetCurrent(0));
                availablePlays += currentPrizeAmount;
                m_SpinsLeftCountCustomAuidoClip.Play();
                UpdatePlaysText();
            }
            else if (currentPrizeKind == XRWheelBonus.PRIZE_KIND.LevelUp)
            {
                yield return StartCoroutine(UpgradeLevel());
                Singleton<AbstractGameController>.Instance.TakeGameRecall($"Free Play #{currentPlay} Symbols after leveling up");
            }
            else
            {
                ResetZapSkl();
                zapAnimation.AnimationState.SetAnimation(0, ZAP_TO_WIN, false);
                yield return new WaitForSpineAnimationComplete(zapAnimation.AnimationState.GetCurrent(0));
                totalWiningAmount += currentPrizeAmount;
                m_InfoPanel.SetTotalWin(totalWiningAmount);
            }
        }

        /// <summary>
        /// Keeps the previous kind, then parses the first prize of the given freeplay. Only
        /// prizes[0] is read, so a freeplay with no prizes throws.
        /// </summary>
        private void SetCurrentPrizeKind(int freeplayIndex)
        {
            prevPrizeKind = this.currentPrizeKind;
            var prize = m_GridData.currentTicket.play.freeplays[freeplayIndex].play.prizes[0];
            PRIZE_KIND currentPrizeKind = (PRIZE_KIND)System.Enum.Parse(typeof(PRIZE_KIND), prize.kind);
            this.currentPrizeKind = currentPrizeKind;
            currentFreeplayIndex = freeplayIndex;
        }

        /// <summary>
        /// Clears track 0 and returns the skeleton to setup pose, so the next zap starts from its
        /// first frame and not from the last pose of the previous one.
        /// </summary>
        private void ResetZapSkl()
        {
            zapAnimation.AnimationState.SetEmptyAnimations(0);
            zapAnimation.Skeleton.SetBonesToSetupPose();
            zapAnimation.AnimationState.ClearTrack(0);
        }

        /// <summary>
        /// Checks the video frame once per frame until it passes FULLSCREEN_COVERED_FRAME. It then
        /// hides the base game and raises the in-point, which turns bonus rendering on through the
        /// Start subscription. The character intro and jackpot intro start only after the whole
        /// video has played.
        /// </summary>
        protected override IEnumerator TransitionInRoutineInternal()
        {
            m_TransitionVideoPlayer.Play(m_TranstionInClip, false, videoSpeed);

            m_TransitionIntroSfx.Play();
            while (m_TransitionVideoPlayer.VideoPlayer.frame <= FULLSCREEN_COVERED_FRAME)
            {
                yield return null;
            }
            SetBaseGameActiveState(false);
            InvokeOnBonusTransitionInPointReach();
            yield return m_TransitionVideoPlayer.waitWhilePlaying;
            maleAnimController.PlayIntroAnim();
            CharacterTeleportCustomAudioClip.Play();
            jackpotAnimController.ShowIntroAnim();
        }

        /// <summary>
        /// Mirror of the intro: past the covered frame it shows the base game again and raises the
        /// out-point, which turns bonus rendering off, then waits for the video to end.
        /// </summary>
        protected override IEnumerator TransitionOutRoutineInternal()
        {
            m_TransitionVideoPlayer.Play(m_TranstionOutClip, false, videoSpeed);
            m_TransitionOutroSfx.Play();
            while (m_TransitionVideoPlayer.VideoPlayer.frame <= FULLSCREEN_COVERED_FRAME)
            {
                yield return null;
            }
            SetBaseGameActiveState(true);
            InvokeOnBonusTransitionOutPointReach();
            yield return m_TransitionVideoPlayer.waitWhilePlaying;

        }

        private void OnBonusTransitionInPointReach(XR_BonusBase bonus)
        {
            SetBonusRendering(true);
        }

        private void OnBonusTransitionOutPointReach(XR_BonusBase bonus)
        {
            SetBonusRendering(false);
        }

        /// <summary>
        /// Jumps to the final ticket state. It stops the spin sound, shows the grid's total prize,
        /// and uses the freeplay count as both current and total plays. It then sets the wheel
        /// level and segments from the whole ticket and plays the outro. EndRoutine is started but
        /// not awaited.
        /// </summary>
        protected override void Skip()
        {
            Singleton<SoundManager>.Instance.StopSource(m_AudioPoolObject);
            base.Skip();
            m_SkipButton.Disabled = true;
            maleAnimController.PlayIdle();
            SetWheelStateOnSkip();
            m_InfoPanel.SetTotalWin(m_GridData.totalPrize);
            // Both counters become the full count, so with 5 freeplays the text reads "5 OF 5".
            var plays = m_FreeplaysData.PlaysCount;
            m_InfoPanel.SetTotalPlays(plays);
            m_InfoPanel.SetPlay(plays);
            currentPlay = plays; 
            availablePlays = plays;
            UpdatePlaysText();
            Singleton<AbstractGameController>.Instance.TakeGameRecall("Skip",0.5f);
            CharacterTeleportCustomAudioClip.Play();
            maleAnimController.PlayOutroAnim();
            jackpotAnimController.ShowOutroAnim();
            PlayWheelStaticAnimation();
            potVisualController.ResetChest();
            StartCoroutine(EndRoutine());
        }

        /// <summary>
        /// Counts LevelUp prizes across all freeplays to get the final wheel level; two level-ups
        /// give 2, which is GOLD. It then shows the last freeplay's symbols and prize.
        /// </summary>
        void SetWheelStateOnSkip()
        {
            int levelCount = 0;
            for (int i = 0; i < m_GridData.currentTicket.play.freeplays.Length; i++)
            {
                if(m_GridData.currentTicket.play.freeplays[i].play.prizes[0].kind == XRWheelBonus.PRIZE_KIND.LevelUp.ToString())
                {
                    levelCount++;
                }
            }
            currentWheelLevel = (WHEEL_LEVEL)levelCount;
            SetWheelSegmentValues(m_GridData.currentTicket.play.freeplays.Length-1);
            SetFinalPrizeValue(m_GridData.currentTicket.play.freeplays.Length-1);
        }

        /// <summary>
        /// Fills every segment from the freeplay's first symbol row and wraps when the row is
        /// shorter: with 16 segments and 12 symbols, segment 13 takes symbol 13 % 12 = 1. An empty
        /// row throws on the modulo.
        /// </summary>
        private void SetWheelSegmentValues(int freePlayIndex)
        {
           string[] currentSet = m_GridData.currentTicket.play.freeplays[freePlayIndex].play.symbols[0];
            for (int i = 0; i < wheelSegements.Count; i++)
            {
                string currentValue = currentSet[i % currentSet.Length];
                SetWheelSegmentPrize(currentValue, i);
            }
        }

        /// <summary>
        /// Classifies a symbol string in this order: integer cash first, then decimal cash rounded
        /// down ("12.75" gives 12). After that come exact LevelUp or jackpot names, then any string
        /// containing AddPlays, whose count is the second underscore-separated part ("AddPlays_2"
        /// gives 2). Decimal parsing follows the current culture.
        /// </summary>
        private void SetWheelSegmentPrize(string prizeValue, int segementIdx)
        {
            if (int.TryParse(prizeValue, out int result))
            {
                SetPrize(segementIdx, PRIZE_KIND.CASH_WIN, result);
            }
            else if (float.TryParse(prizeValue, out float floatVal))
            {
                result = Mathf.FloorToInt(floatVal);
                SetPrize(segementIdx, PRIZE_KIND.CASH_WIN, result);
            }
            else if (prizeValue == XRWheelBonus.PRIZE_KIND.LevelUp.ToString())
            {
                SetPrize(segementIdx, PRIZE_KIND.LevelUp, 0);
            }
            else if (prizeValue == XRWheelBonus.PRIZE_KIND.Mini.ToString())
            {
                SetPrize(segementIdx, PRIZE_KIND.Mini, 0);
            }
            else if (prizeValue == XRWheelBonus.PRIZE_KIND.Major.ToString())
            {
                SetPrize(segementIdx, PRIZE_KIND.Major, 0);
            }
            else if (prizeValue == XRWheelBonus.PRIZE_KIND.Minor.ToString())
            {
                SetPrize(segementIdx, PRIZE_KIND.Minor, 0);
            }
            else if (prizeValue == XRWheelBonus.PRIZE_KIND.Grand.ToString())
            {
                SetPrize(segementIdx, PRIZE_KIND.Grand, 0);
            }
            else if (prizeValue.Contains(XRWheelBonus.PRIZE_KIND.AddPlays.ToString()))
            {
                string[] prize = prizeValue.Split('_');
                SetPrize(segementIdx, PRIZE_KIND.AddPlays, int.Parse(prize[1]));
            }
            else
            {

                // Unrecognised strings are shown as raw text; the segment's kind is not changed.
                wheelSegements[segementIdx].SetValue(prizeValue);
            }
        }

        /// <summary>
        /// Refills segments 0 to 11 from entries 12 to 23 of the current freeplay's first symbol
        /// row, then forces the middle segment to the level-up sprite with no text. The row needs
        /// at least 24 entries.
        /// </summary>
        private void SetMiddleSegmentOnLevelUp()
        {
            for (int i = 0; i < 12; i++)
            {
                string currentValue = m_GridData.currentTicket.play.freeplays[currentFreeplayIndex].play.symbols[0][i + 12];
                SetWheelSegmentPrize(currentValue, i);
            }

            wheelSegements[middleSegmentIndex].SetVisual(levelUpSprite);
            wheelSegements[middleSegmentIndex].SetValue(string.Empty);
        }

        /// <summary>
        /// Hides every segment sprite and clears every text; segment kinds are left as they are.
        /// </summary>
        private void DisablePrizeVisuals()
        {
            for (int i = 0; i < wheelSegements.Count; i++)
            {
                wheelSegements[i].DisableSpriteRenderer();
                wheelSegements[i].SetValue(string.Empty);
            }
        }

        /// <summary>
        /// Puts the ticket's prize on the middle segment. Before overwriting it, the first segment
        /// whose kind equals the prize kind takes over the middle's text, and also its sprite
        /// unless the middle held cash or plays. For cash, any CASH_WIN segment matches, whatever
        /// its amount.
        /// </summary>
        private void SetFinalPrizeValue(int freePlayIndex)
        {
            var prize = m_GridData.currentTicket.play.freeplays[freePlayIndex].play.prizes[0];
            PRIZE_KIND currentPrizeKind = (PRIZE_KIND)System.Enum.Parse(typeof(PRIZE_KIND), prize.kind);
            this.currentPrizeKind = currentPrizeKind;
            currentPrizeAmount = prize.prize;
            XR_WheelSegment middleSegment = wheelSegements[middleSegmentIndex];

            foreach (var segment in wheelSegements)
            {
                if (segment.Kind == currentPrizeKind)
                {
                    segment.SetValue(middleSegment.GetValue().Item2);
                    segment.DisableSpriteRenderer();

                    // Cash and play segments show text only, so the sprite is not moved.
                    if (middleSegment.Kind == XRWheelBonus.PRIZE_KIND.CASH_WIN || middleSegment.Kind == XRWheelBonus.PRIZE_KIND.AddPlays)
                    {
                        break;
                    }
                    segment.SetVisual(middleSegment.GetValue().Item1);
                    break;
                }
            }
            SetPrize(middleSegmentIndex, currentPrizeKind, prize.prize);
        }

        /// <summary>
        /// Sets the segment's kind and how it looks. Cash and play prizes show text with the sprite
        /// hidden; LevelUp and the four jackpot kinds show a sprite with empty text. NONE and
        /// PICK_POT_BONUS only change the kind.
        /// </summary>
        private void SetPrize(int index, PRIZE_KIND prizeKind, int prizeValue)
        {
            wheelSegements[index].SetKind(prizeKind);

            switch (prizeKind)
            {
                case XRWheelBonus.PRIZE_KIND.CASH_WIN:
                    wheelSegements[index].DisableSpriteRenderer();
                    prizeValue = Mathf.FloorToInt(prizeValue);
                    // Integer division: values of 100000 or more (100000 / 100 = 1000) get the
                    // smaller font prefix, while 99999 gives 999 and keeps normal size.
                    if (prizeValue/100 >= 1000)
                    {
                        wheelSegements[index].SetValue(FONT_SCALE + prizeValue.FormatCash(false));
                    }
                    else
                    {
                        wheelSegements[index].SetValue(prizeValue.FormatCash(false));
                    }
                    break;

                case XRWheelBonus.PRIZE_KIND.LevelUp:
                    wheelSegements[index].SetVisual(levelUpSprite);
                    wheelSegements[index].SetValue(string.Empty);
                    break;

                case XRWheelBonus.PRIZE_KIND.Mini:
                    wheelSegements[index].SetVisual(miniSprite);
                    wheelSegements[index].SetValue(string.Empty);
                    break;

                case XRWheelBonus.PRIZE_KIND.Minor:
                    wheelSegements[index].SetVisual(minorSprite);
                    wheelSegements[index].SetValue(string.Empty);
                    break;

                case XRWheelBonus.PRIZE_KIND.Major:
                    wheelSegements[index].SetVisual(majorSprite);
                    wheelSegements[index].SetValue(string.Empty);
                    break;

                case XRWheelBonus.PRIZE_KIND.Grand:
                    wheelSegements[index].SetVisual(grandSprite);
                    wheelSegements[index].SetValue(string.Empty);
                    break;

                case XRWheelBonus.PRIZE_KIND.AddPlays:
                    wheelSegements[index].DisableSpriteRenderer();
                    // For 2 added plays the text is the size prefix, then 2 in green, then
                    // PLAYS_TEXT.
                    wheelSegements[index].SetValue(FONT_SCALE + string.Format(PLAYS_COLOR, prizeValue) + PLAYS_TEXT);

                    break;
            }
        }

        /// <summary>
        /// Pushes both counters to the info panel and raises OnPlaysUpdated; currentPlay 2 and
        /// availablePlays 4 give "2 OF 4".
        /// </summary>
        private void UpdatePlaysText()
        {
            m_InfoPanel.SetTotalPlays(availablePlays);
            m_InfoPanel.SetPlay(currentPlay);
            OnPlaysUpdated?.Invoke(currentPlay.ToString() + " OF " + availablePlays.ToString());
        }

        /// <summary>
        /// Raises the wheel one level per call: bronze to silver, or silver to gold with the gold
        /// cabinet lights. Both skeletons play the same transition, but only the main wheel's is
        /// awaited. At gold it only logs.
        /// </summary>
        private IEnumerator UpgradeLevel()
        {
            WheelUpgradeCustomAudioClip.Play();
            switch (currentWheelLevel)
            {
                case WHEEL_LEVEL.BRONZE:

                    currentWheelLevel = WHEEL_LEVEL.SILVER;
                    wheelSklAnim.state.SetAnimation(0, SILVER_WHEEL_TRANSITION_ANIM_NAME, false);
                    wheelTransitionSklAnim.state.SetAnimation(0, SILVER_WHEEL_TRANSITION_ANIM_NAME, false);
                    yield return new WaitForSpineAnimationComplete(wheelSklAnim.state.GetCurrent(0));
                    break;

                case WHEEL_LEVEL.SILVER:
                    cabinetLightController.Play(GOLD_WHEEL_LIGHTS);
                    currentWheelLevel = WHEEL_LEVEL.GOLD;
                    wheelSklAnim.state.SetAnimation(0, GOLD_WHEEL_TRANSITION_ANIM_NAME, false);
                    wheelTransitionSklAnim.state.SetAnimation(0, GOLD_WHEEL_TRANSITION_ANIM_NAME, false);
                    yield return new WaitForSpineAnimationComplete(wheelSklAnim.state.GetCurrent(0));
                    break;
                default:
                    Debug.Log($"Invalid upgrade already reached max level  {currentWheelLevel.ToString()}");
                    break;
            }
        }

        /// <summary>
        /// Starts the spin animation for the current level and keeps the returned sound handle for
        /// Skip. WheelUpgradedSpinsCustomAudioClips needs entries at indexes 0 to 2, one per level.
        /// </summary>
        private void PlayWheelRotationAnimation()
        {
            switch (currentWheelLevel)
            {
                case WHEEL_LEVEL.BRONZE:
                    wheelSklAnim.state.SetAnimation(0, BRONZE_WHEEL_ANIM_NAME, false);
                    m_AudioPoolObject = Singleton<SoundManager>.Instance.PlayTimeline(WheelUpgradedSpinsCustomAudioClips[0]);
                    break;

                case WHEEL_LEVEL.SILVER:
                    wheelSklAnim.state.SetAnimation(0, SILVER_WHEEL_ANIM_NAME, false);
                    m_AudioPoolObject = Singleton<SoundManager>.Instance.PlayTimeline(WheelUpgradedSpinsCustomAudioClips[1]);
                    break;

                case WHEEL_LEVEL.GOLD:
                    wheelSklAnim.state.SetAnimation(0, GOLD_WHEEL_ANIM_NAME, false);
                    m_AudioPoolObject = Singleton<SoundManager>.Instance.PlayTimeline(WheelUpgradedSpinsCustomAudioClips[2]);
                    break;
            }
        }

        /// <summary>
        /// Looping static pose for the current level; Skip uses it once the level has been worked
        /// out.
        /// </summary>
        private void PlayWheelStaticAnimation()
        {
            switch (currentWheelLevel)
            {
                case WHEEL_LEVEL.BRONZE:
                    wheelSklAnim.state.SetAnimation(0, BRONZE_STATIC, true);
                    break;

                case WHEEL_LEVEL.SILVER:
                    wheelSklAnim.state.SetAnimation(0, SILVER_STATIC, true);
                    break;

                case WHEEL_LEVEL.GOLD:
                    wheelSklAnim.state.SetAnimation(0, GOLD_STATIC, true);
                    break;
            }
        }
    }
}
