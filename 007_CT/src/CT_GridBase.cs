/*
 * Drives one spin of a five-column symbol grid in which each column is hidden while a blurred reel
 * spins behind it, then revealed with the symbols from currentData, then checked for special
 * outcomes. Reveal_Routine sets the order: reset any stacked columns left from the previous spin,
 * run RevealOut_Routine, apply the new symbols with SetSymbols, run RevealIn_Routine, then
 * HandleStackAndBonusSymbolsOnRevealEnd, and finally EndReveal. Stacked high-pay columns are kept
 * in stackSymbolsMap between spins so the next reveal can undo their animations. Slots that won a
 * bonus, with their home positions, are kept in wheelBonusSlots so that MergeWheelBonusSymbols,
 * called from outside afterwards, can tween them together and then put them back. Start must run
 * before any reveal, because it builds the WaitWhile conditions and event subscriptions the
 * routines rely on.
 */
using _Core._Scripts.Utility;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;


namespace CT
{
    public class CT_GridBase<GRIDSLOT> : AbstractGrid where GRIDSLOT : CT_GridSlotBase
    {
        #region Serialized Fields

        /// <summary>
        /// Order matters: AssembleSlots gives each entry the coordinates for its list position, so
        /// this order fixes every slot's index.
        /// </summary>
        [field: SerializeField] public List<GRIDSLOT> slotsList { get; protected set; } = new List<GRIDSLOT>();
        [SerializeField] protected CT_RevealInSlotAnimationBehaviour revealInAnimationBehaviour;
        [SerializeField] protected CT_RevealOutSlotAnimationBehaviour revealOutAnimationBehaviour;

        [Header("Blur Reel Settings")]
        [SerializeField] protected Sprite[] blurSymbolSprites;
        /// <summary>
        /// Indexed by reveal step in both reveal routines, so it needs at least as many entries as
        /// defaultRevealSlotSteps has steps. Null entries are skipped there but not in StopReel.
        /// </summary>
        [SerializeField] protected CT_Reel[] CT_Reels;
        [SerializeField] protected float startDelay;
        [SerializeField] protected float spinSpeed;
        [SerializeField] protected float reelDelay;

        [Header("Misc")]
        [SerializeField] float columnRevealDuringAnticipation;
        [SerializeField] List<SymbolType> expectationSymbols;
        [SerializeField] List<SymbolType> removedSymbolsForScatterExpectations;

        [Header("SFX")]
        [SerializeField] protected CustomAudioClip m_ReelSpinSFX;
        [SerializeField] CustomAudioClip wheelBonusWinAudioClip;
        [SerializeField] CustomAudioClip freeSpinWinAudioClip;
        [SerializeField] CustomAudioClip wheelBonusGridExcitementAudioClip, freeSpinGridExcitementAudioClip;
        [SerializeField] CustomAudioClip wheelBonusMergeAudioClip;
        [SerializeField] SymbolLandingAudioClipData[] landingAudioClipDatas;

        [Header("HP1, HP2 and Bonus Symbols Setting")]
        [SerializeField] private ParticleSystem[] characterConfettiParticles;
        [SerializeField] private Animator[] expandingSymbolsAnimators;
        [SerializeField] private Animator[] anticipationAnimators;
        [SerializeField] private Animator gridExcitementAnimator;
        [SerializeField] private Transform wheelBonusMergePoint;
        [SerializeField] private float mergeDuration;
        [SerializeField] private float waitForExpandSymbolsToReset;
        [SerializeField] private float freeSpinTransformDuration;
        [SerializeField] private float wheelBonusWinAnimationDuration;
        [SerializeField] private float waitForConfetti;
        [SerializeField] private float waitForNumberToReveal;
        [SerializeField] private float waitForReelToResolve;
        [SerializeField] private float gridExcitementAnimationDuration;

        [Header("Excitement Animation Settings")]
        [SerializeField] private SkeletonAnimation excitmentSpineBonus1;
        [SerializeField] private AnimationReferenceAsset excitmentSpineAnimBonus1;
        [SerializeField] private SkeletonAnimation excitmentSpineBonus2;
        [SerializeField] private AnimationReferenceAsset excitmentSpineAnimBonus2;
        #endregion

        #region Public Fields
        /// <summary>
        /// Optional coroutine hooks run by Reveal_Routine. When one is unset, the yield receives
        /// null, which only waits one frame.
        /// </summary>
        public Func<IEnumerator> BeforeRevealInRoutine, AfterRevealInRoutine, BeforeRevealOutRoutine;
        /// <summary>
        /// The two column events carry the column (x coordinate) and are raised through the row-0
        /// slot subscriptions made in Start.
        /// </summary>
        public event Action<int> OnColumnRevealInEnded, OnColumnRevealInBegin, OnRevealAppearStepStarted;

        /// <summary>
        /// Both flags are set by HandleStackedHPSymbols and cleared when the next reveal-out
        /// starts.
        /// </summary>
        public bool IsStackWin { get; private set; } = false;
        public bool AreAllWinlinesStacked { get; private set; } = false;
        #endregion

        /// <summary>
        /// Each inner array is one reveal step and is handled as a single column. Its three slot
        /// indexes are 5 apart, so step 0 touches slots 0, 5 and 10. The step number also selects
        /// the matching CT_Reels entry and the reel-stop sound name.
        /// </summary>
        protected virtual int[][] defaultRevealSlotSteps { get; } = {
            new[] { 0, 5, 10 },
            new[] { 1, 6, 11 },
            new[] { 2, 7, 12 },
            new[] { 3, 8, 13 },
            new[] { 4, 9, 14 },
        };

        #region Properties

        public Sprite[] BlurSymbolSprites => blurSymbolSprites;
        public override List<SymbolType> ExpectationSymbols => expectationSymbols;
        public override List<SymbolType> RemovedSymbolsForScatterExpectations => removedSymbolsForScatterExpectations;
        public CT_CharacterAnimationManager CharacterAnimationManager => CT_CharacterAnimationManager.Instance;
        public CTGameController GameController => Singleton<AbstractGameController>.Instance as CTGameController;

        #endregion
        #region Protected Fields
        /// <summary>
        /// Track volume used during reveal-out. RevealIn_Routine sets it back to 1 once all columns
        /// have landed.
        /// </summary>
        protected const float TARGET_LOW_VOLUME = 0.2f;
        protected float volumeMultiplier;
        /// <summary>
        /// Each condition is built in Start and keeps a coroutine waiting while at least one slot
        /// is still in that phase. They are reused for every spin rather than rebuilt.
        /// </summary>
        protected WaitWhile waitSymbolsAppearing;
        protected WaitWhile waitSymbolsTriggering;
        protected WaitWhile waitSymbolsHiding;
        protected WaitWhile waitSymbolsExpecting;
        protected QuavoVia.Pool.AudioPoolObject m_AudioPool;
        #endregion

        #region Private Fields
        private readonly SymbolType freeSpinBonusSymbol = SymbolType.S11;
        private readonly SymbolType wheelBonusSymbol = SymbolType.S12;
        private readonly SymbolType[] hpSymbols = { SymbolType.S1, SymbolType.S2 };

        /// <summary>
        /// Maps each bonus slot to its position before any merge tween, so MergeWheelBonusSymbols
        /// can restore it. It is filled by the wheel or free-spin handler, whichever ran last.
        /// </summary>
        private Dictionary<GRIDSLOT, Vector3> wheelBonusSlots = new Dictionary<GRIDSLOT, Vector3>();
        /// <summary>
        /// Column index to the high-pay symbol stacked in that column. It is rebuilt after each
        /// reveal-in and cleared by ResetExpandSymbolAnimations.
        /// </summary>
        private Dictionary<int, SymbolType> stackSymbolsMap = new Dictionary<int, SymbolType>();

        /// <summary>
        /// Parameter names on the anticipation and expanding-symbol animators. PAYBOX and CONFETTI
        /// are bool parameters; the other three are triggers.
        /// </summary>
        private readonly string PAYBOX = "isPaybox";
        private readonly string CONFETTI = "isConfeti";
        private readonly string RED_WIN = "RedWin";
        private readonly string BLUE_WIN = "BlueWin";
        private readonly string RESET = "Reset";

        /// <summary>
        /// Holds the running character bonus coroutine so that a new one can stop it first.
        /// </summary>
        private Coroutine characterBonusAnimationRoutine;
        /// <summary>
        /// The lambdas are kept in fields so OnDestroy can unsubscribe the same delegate instances.
        /// </summary>
        private Action onRevealOutStartedHandler;
        private Action onWagerChangeHandler;
        #endregion

        #region MonoBehaviour Methods
        /// <summary>
        /// Subscribes handlers and builds the wait conditions. Any reveal coroutine started before
        /// this has run would yield null wait objects.
        /// </summary>
        protected virtual void Start()
        {

            // Loops over the base slots collection, so the check covers every assembled slot and
            // not only one column.
            waitSymbolsAppearing = new WaitWhile(() =>
            {
                for (int i = 0; i < slots.Count; i++)
                {
                    if (slots[i].isAppearing)
                    {
                        return true;
                    }
                }
                return false;
            });

            waitSymbolsTriggering = new WaitWhile(() =>
            {
                for (int i = 0; i < slots.Count; i++)
                {
                    if (slots[i].isTriggering)
                    {
                        return true;
                    }
                }
                return false;
            });

            waitSymbolsHiding = new WaitWhile(() =>
            {
                for (int i = 0; i < slots.Count; i++)
                {
                    if (slots[i].isHiding)
                    {
                        return true;
                    }
                }
                return false;
            });

            waitSymbolsExpecting = new WaitWhile(() =>
            {
                for (int i = 0; i < slots.Count; i++)
                {
                    if (slots[i].isExpecting)
                    {
                        return true;
                    }
                }
                return false;
            });

            // Only the row-0 slot of each of the five columns is subscribed below. As a result
            // each column event fires once per column, carrying x from 0 to 4.
            void onSymbolColumnRevealInEnded(AbstractGridSlot slot)
            {
                OnColumnRevealInEnded?.Invoke(slot.GetCoords().x);
            }

            void onSymbolColumnRevealInBegin(AbstractGridSlot slot)
            {
                OnColumnRevealInBegin?.Invoke(slot.GetCoords().x);
            }

            this.GetGridSlot<GRIDSLOT>(0, 0).OnSymbolAppearEndsEvent += onSymbolColumnRevealInEnded;
            this.GetGridSlot<GRIDSLOT>(1, 0).OnSymbolAppearEndsEvent += onSymbolColumnRevealInEnded;
            this.GetGridSlot<GRIDSLOT>(2, 0).OnSymbolAppearEndsEvent += onSymbolColumnRevealInEnded;
            this.GetGridSlot<GRIDSLOT>(3, 0).OnSymbolAppearEndsEvent += onSymbolColumnRevealInEnded;
            this.GetGridSlot<GRIDSLOT>(4, 0).OnSymbolAppearEndsEvent += onSymbolColumnRevealInEnded;

            this.GetGridSlot<GRIDSLOT>(0, 0).OnSymbolAppearBeginsEvent += onSymbolColumnRevealInBegin;
            this.GetGridSlot<GRIDSLOT>(1, 0).OnSymbolAppearBeginsEvent += onSymbolColumnRevealInBegin;
            this.GetGridSlot<GRIDSLOT>(2, 0).OnSymbolAppearBeginsEvent += onSymbolColumnRevealInBegin;
            this.GetGridSlot<GRIDSLOT>(3, 0).OnSymbolAppearBeginsEvent += onSymbolColumnRevealInBegin;
            this.GetGridSlot<GRIDSLOT>(4, 0).OnSymbolAppearBeginsEvent += onSymbolColumnRevealInBegin;

            // A failed server ticket stops the reels from looping, so they come to rest without a
            // reveal-in.
            CTGameController.OnServerTicketFail += StopReel;
            // Runs at the start of every reveal-out. It clears the stack-win flags from the
            // previous spin and returns both characters to idle.
            onRevealOutStartedHandler = () =>
            {
                IsStackWin = false;
                AreAllWinlinesStacked = false;
                SetCharacterAnimation(SymbolType.S1, GirlAnimationState.IDLE);
                SetCharacterAnimation(SymbolType.S2, GirlAnimationState.IDLE);
            };
            OnRevealSymbolsOutStartedEvent += onRevealOutStartedHandler;

            // A wager change undoes any stacked-column animations that are still showing and idles
            // both characters.
            onWagerChangeHandler = () =>
            {
                ResetExpandSymbolAnimations();
                SetCharacterAnimation(SymbolType.S1, GirlAnimationState.IDLE);
                SetCharacterAnimation(SymbolType.S2, GirlAnimationState.IDLE);
            };
            CTGameController.OnWagerChange += onWagerChangeHandler;
        }

        /// <summary>
        /// Removes the three handlers that Start stored. The static CTGameController events would
        /// otherwise keep this destroyed grid referenced.
        /// </summary>
        private void OnDestroy()
        {
            CTGameController.OnServerTicketFail -= StopReel;
            OnRevealSymbolsOutStartedEvent -= onRevealOutStartedHandler;
            CTGameController.OnWagerChange -= onWagerChangeHandler;
        }
        #endregion

        #region Public Methods
        public void RevealRoutine() => StartCoroutine(Reveal_Routine());

        /// <summary>
        /// Forwards to the (x, y) overload in the base grid, so it gives the same index that
        /// AssembleSlots assigned.
        /// </summary>
        public int GetIndex(Vector2Int coords) => GetIndex(coords.x, coords.y);

        /// <summary>
        /// Writes symbols up to the shorter of the two lengths. For example, with 15 slots and 12
        /// symbols, slots 12 to 14 keep their old symbols. Each written slot also gets
        /// ShowPrize(0).
        /// </summary>
        public override void SetSymbols(SymbolType[] symbols)
        {
            for (int i = 0; i < Slots.Count; i++)
            {
                if (i > symbols.Length - 1)
                    break;
                var slot = Slots[i] as CT_GridSlotBase;
                slot.SetSymbol(symbols[i]);

                (slot as CT_GridSlot).ShowPrize(0);
            }
        }
        #endregion

        #region Protected Methods
        protected override void AssembleSlots()
        {
            for (int i = 0; i < slotsList.Count; i++)
            {
                GRIDSLOT slot = slotsList[i];
                // Converts the flat list position into grid coordinates with the grid bounds, then
                // adds the slot to the base collection used by all index lookups.
                slot.SetCoords(bounds.OneToBiDimensionalIterator(i));
                slots.Add(slot);
            }
        }

        /// <summary>
        /// The base EndReveal runs before the reveal-finished event is raised.
        /// </summary>
        protected override void EndReveal()
        {
            base.EndReveal();
            InvokeRevealFinishedEvent();
        }

        /// <summary>
        /// The whole reveal runs as one coroutine, and every step waits for the one before it.
        /// </summary>
        protected override IEnumerator Reveal_Routine()
        {
            // If the previous spin left stacked columns, they are reset first, and the grid waits
            // for that reset animation to play out before hiding symbols.
            if (stackSymbolsMap != null && stackSymbolsMap.Count > 0)
            {
                ResetExpandSymbolAnimations();
                yield return new WaitForSeconds(waitForExpandSymbolsToReset);
            }

            yield return BeforeRevealOutRoutine?.Invoke();

            // The spin sound starts before the hide and is stopped only after every column has
            // landed in RevealIn_Routine.
            m_AudioPool = Singleton<SoundManager>.Instance.PlayTimeline(m_ReelSpinSFX);

            yield return RevealOut_Routine();

            // In automatic input mode, or when no result data is present, the routine ends after
            // the hide. New symbols, the reveal-in and EndReveal are then not run from here.
            if (GameController.SelectedInputMode != InputMode.AUTOMATIC && currentData != null)
            {

                // New symbols must be set before RevealIn_Routine, because the reveal-in reads
                // each slot's Symbol to choose landing sounds.
                SetSymbols(currentData.symbols);

                yield return BeforeRevealInRoutine?.Invoke();

                yield return RevealIn_Routine();

                Singleton<SoundManager>.Instance.StopSource(m_AudioPool);

                // Bonus and stack handling waits for every symbol to finish appearing, because
                // RevealIn_Routine ends by waiting on waitSymbolsAppearing.
                yield return HandleStackAndBonusSymbolsOnRevealEnd();

                yield return AfterRevealInRoutine?.Invoke();

                yield return WaitForSecondsCustom.Get(AbstractGameController.GetFloatSetting("Grid", "RevealEndDelay"), true);

                EndReveal();
            }
        }

        /// <summary>
        /// Lands the columns one at a time, from step 0 to the last step, with a configured pause
        /// between them.
        /// </summary>
        protected virtual IEnumerator RevealIn_Routine()
        {
            InvokeRevealSymbolsInStartedEvent();

            SetTopMessage();

            // Only the defaultRevealSlotSteps table is used for step order here, so a subclass
            // changes the order by overriding that property.
            int revealSteps = defaultRevealSlotSteps.Length;

            // Before any column lands, a bonus result plays a fixed excitement clip and waits for
            // it. bonusIndex 1 waits 2.6 seconds and bonusIndex 2 waits 2.5 seconds; other results
            // skip this pause.
            if (currentData.IsBonus && currentData.bonusIndex == 1)
            {
                excitmentSpineBonus1.AnimationState.SetAnimation(0, excitmentSpineAnimBonus1, false);

                wheelBonusGridExcitementAudioClip?.Play();

                yield return new WaitForSeconds(2.6f);

                excitmentSpineBonus1.AnimationState.SetEmptyAnimations(0);
            }
            else if (currentData.IsBonus && currentData.bonusIndex == 2)
            {
                excitmentSpineBonus2?.AnimationState.SetAnimation(0, excitmentSpineAnimBonus2, false);

                freeSpinGridExcitementAudioClip?.Play();

                yield return new WaitForSeconds(2.5f);

                excitmentSpineBonus2?.AnimationState.SetEmptyAnimations(0);
            }

            // For each column, that column's reel stops looping before its slots appear, so the
            // blur reel winds down behind the landing symbols.
            for (int revealStep = 0; revealStep < revealSteps; revealStep++)
            {
                int[] steps = defaultRevealSlotSteps[revealStep];
                CT_Reels[revealStep]?.SetLoopStatus(false);

                for (int j = 0; j < steps.Length; j++)
                {
                    int slotIndex = steps[j];
                    GRIDSLOT gridSlot = slots[slotIndex] as GRIDSLOT;

                    // The reveal-in behaviour is assigned per symbol on every spin, so an override
                    // of GetSlotAnimationInBehaviour takes effect on the next reveal.
                    gridSlot.GetSlotSymbol<CT_GridSlotSymbolBase>().revealInAnimationBehaviour = GetSlotAnimationInBehaviour();
                    gridSlot.Appear(false);

                    // Only the free-spin and wheel bonus symbols play a landing sound, looked up
                    // through landingAudioClipDatas.
                    if (gridSlot.Symbol == freeSpinBonusSymbol || gridSlot.Symbol == wheelBonusSymbol)
                    {
                        PlaySymbolLandingAudioClip(gridSlot.Symbol);
                    }
                }

                OnRevealInStep(revealStep, steps);

                // The stop sound plays after the column interval. For step 3 the clip name is
                // "CT_reel_stop_3".
                yield return WaitForSecondsCustom.Get(GetRevealInColumnInterval(), true);

                Singleton<SoundManager>.Instance.PlaySingle("CT_reel_stop_" + revealStep);
            }


            // Sets the track volume back to full after RevealOut_Routine lowered it to 0.2.
            Singleton<SoundManager>.Instance.SetTrackVolume(Mathf.Clamp01(1f), 0.25f, 0f, null);

            // Column steps only start their appear animations, so this wait holds the end event
            // until every slot has finished.
            yield return waitSymbolsAppearing;

            InvokeRevealSymbolsInEndedEvent();
        }

        /// <summary>
        /// The column pause is read from the "Grid" settings group under "RevealInColumnInterval".
        /// </summary>
        protected virtual float GetRevealInColumnInterval()
        {
            return AbstractGameController.GetFloatSetting("Grid", "RevealInColumnInterval");
        }

        /// <summary>
        /// Returns true for every step except the last. With 5 steps, only step 4 returns false.
        /// </summary>
        protected virtual bool WaitForRevealStep(int currentStep, int[][] revealSteps)
        {
            return currentStep != revealSteps.Length - 1;
        }

        /// <summary>
        /// Hides every column in the same frame with no pause between steps, then waits for all of
        /// them at once.
        /// </summary>
        protected virtual IEnumerator RevealOut_Routine()
        {
            // The track volume is lowered to 0.2 while symbols hide and reels spin.
            Singleton<SoundManager>.Instance.SetTrackVolume(Mathf.Clamp01(TARGET_LOW_VOLUME), 0.25f, 0f, null);
            InvokeRevealSymbolsOutStartedEvent();

            int revealSteps = defaultRevealSlotSteps.Length;

            for (int revealStep = 0; revealStep < revealSteps; revealStep++)
            {
                int[] steps = defaultRevealSlotSteps[revealStep];

                for (int j = 0; j < steps.Length; j++)
                {
                    int slotIndex = steps[j];
                    GRIDSLOT gridSlot = slots[slotIndex] as GRIDSLOT;

                    gridSlot.GetSlotSymbol<CT_GridSlotSymbolBase>().revealOutAnimationBehaviour = revealOutAnimationBehaviour;
                    gridSlot.Hide();
                }
                // Looping is switched on before spinning starts. RevealIn_Routine and StopReel
                // later switch it off to let each reel stop.
                CT_Reels[revealStep]?.SetLoopStatus(true);
                CT_Reels[revealStep]?.StartSpining(spinSpeed, startDelay);

                OnRevealOutStep(revealStep, steps);
            }

            // After all slots finish hiding, a configured "RevealOutEndDelay" passes before the
            // out-ended event is raised.
            yield return waitSymbolsHiding;

            yield return WaitForSecondsCustom.Get(AbstractGameController.GetFloatSetting("Grid", "RevealOutEndDelay"), true);
            InvokeRevealSymbolsOutEndedEvent();
        }

        protected void InvokeOnStepRevealStarted(int step)
        {
            OnRevealAppearStepStarted?.Invoke(step);
        }

        protected virtual void OnRevealInStep(int stepsIndex, int[] steps)
        {
        }

        protected virtual void OnRevealOutStep(int stepsIndex, int[] steps)
        {
        }

        /// <summary>
        /// Subclasses can return a different reveal-in behaviour per spin. The base returns the
        /// serialized one.
        /// </summary>
        protected virtual SlotSymbolAnimationBehaviour GetSlotAnimationInBehaviour()
        {
            return revealInAnimationBehaviour;
        }

        /// <summary>
        /// Translates the anticipation type into its animator bool name and sets it on that
        /// column's animator. The index is a column number, 0 to 4.
        /// </summary>
        protected void SetColumnAnticipationAnimation(int index, bool hasToPlay, AnticipationType type)
        {
            string animationType = GetAnticipationType(type);
            anticipationAnimators?[index].SetBool(animationType, hasToPlay);
        }

        /// <summary>
        /// Uses the first entry whose SymbolType matches. A symbol with no entry plays nothing.
        /// </summary>
        protected void PlaySymbolLandingAudioClip(SymbolType symbolType)
        {
            SymbolLandingAudioClipData landingAudioClipData = landingAudioClipDatas.FirstOrDefault(a => a.SymbolType == symbolType);
            if (landingAudioClipData != null)
                landingAudioClipData.CustomAudioClip?.Play();
        }
        /// <summary>
        /// Runs the stages in order: stacked high-pay columns first, then the wheel bonus, then the
        /// free-spin bonus. Each stage runs to completion before the next one starts.
        /// </summary>
        protected IEnumerator HandleStackAndBonusSymbolsOnRevealEnd()
        {
            yield return HandleStackedHPSymbols();

            // The wheel handler is entered whenever the wheel symbol is on the grid, even if the
            // bonus was not won, because it also undoes darkening in that case.
            if (currentData.symbols.Contains(wheelBonusSymbol))
            {
                yield return HandleWheelBonusSymbol();
            }

            // The free-spin stage runs only when the result's bonusName matches the free-spin
            // symbol's name.
            if (IsBonus(freeSpinBonusSymbol))
            {
                yield return HandleFreeSpinSymbol();
            }
        }

        /// <summary>
        /// Moves every slot recorded in wheelBonusSlots to the merge point, updates the prize shown
        /// on the last free-spin slot, then returns all slots to their saved positions. The
        /// dictionary is empty when this finishes.
        /// </summary>
        public IEnumerator MergeWheelBonusSymbols()
        {
            if (wheelBonusSlots == null)
            {
                yield break;
            }

            var tweens = new List<Tween>();

            // Only the slot returned here has its prize text unmasked, so its number stays visible
            // while the slots overlap at the merge point.
            var lastSlot = wheelBonusSlots.Keys.LastOrDefault();

            foreach (var slot in wheelBonusSlots.Keys)
            {
                // Sprite masking is switched off so the slots stay visible while they move outside
                // their cells. The end of this method switches it back on.
                slot.SetMaskInteraction(SpriteMaskInteraction.None);

                if (slot == lastSlot)
                {
                    (slot as CT_GridSlot)?.SetPrizeTextMask(false);
                }

                // All tweens start together and share mergeDuration, so every slot arrives at the
                // same time.
                Tween tween = slot.transform.DOMove(wheelBonusMergePoint.position, mergeDuration);
                tweens.Add(tween);
            }

            wheelBonusMergeAudioClip?.Play();

            // Halfway through the move, the last free-spin slot shows the total of all free-spin
            // values. For example, values 3 and 5 make featurePrize 8. stepWin keeps the value of
            // the last match, which is 5 here.
            yield return new WaitForSeconds(mergeDuration / 2);
            int featurePrize = 0;
            int stepWin = 0;
            // Reads currentData by slot position, so symbols and symbolValues must have at least
            // as many entries as slotsList.
            for (int i = 0; i < slotsList.Count; i++)
            {
                if (currentData.symbols[i] == freeSpinBonusSymbol)
                {
                    featurePrize += currentData.symbolValues[i];
                    stepWin = currentData.symbolValues[i];
                }
            }
            (slotsList.FindLast(slotsList => slotsList.Symbol == freeSpinBonusSymbol) as CT_GridSlot)?.ShowSpinForFreeSpinBonus(featurePrize);

            // Waits for each tween in turn. Since all tweens share a duration, this ends when the
            // last one completes.
            for (int i = 0; i < tweens.Count; i++)
            {
                Tween tween = tweens[i];
                yield return tween.WaitForCompletion();
            }

            tweens.Clear();

            (slotsList.FindLast(slotsList => slotsList.Symbol == freeSpinBonusSymbol) as CT_GridSlot)?.ShowSpinForFreeSpinBonus(stepWin);

            // Each slot goes back to the position saved before the move, and masking and
            // prize-text masks are restored.
            foreach (KeyValuePair<GRIDSLOT, Vector3> kvp in wheelBonusSlots)
            {
                kvp.Key.transform.position = kvp.Value;
                kvp.Key.SetMaskInteraction(SpriteMaskInteraction.VisibleInsideMask);
                (kvp.Key as CT_GridSlot)?.SetPrizeTextMask(true);
            }

            wheelBonusSlots.Clear();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Only switches looping off on every reel. Each reel then comes to rest on its own.
        /// </summary>
        void StopReel()
        {
            for (int i = 0; i < CT_Reels.Length; i++)
            {
                CT_Reels[i].SetLoopStatus(false);
            }
        }
        /// <summary>
        /// Rebuilds stackSymbolsMap from the current result and starts the stack-win presentation
        /// for each stacked column. It finishes in the same frame.
        /// </summary>
        private IEnumerator HandleStackedHPSymbols()
        {
            // The previous map is cleared before it is replaced by a new dictionary from
            // ShouldShowExpandSymbols.
            stackSymbolsMap?.Clear();
            stackSymbolsMap = ShouldShowExpandSymbols();
            if (stackSymbolsMap != null && stackSymbolsMap.Count > 0)
            {
                IsStackWin = true;
                AreAllWinlinesStacked = CheckForAllWinlinesStacked(stackSymbolsMap);

                foreach (var kvp in stackSymbolsMap)
                {
                    int col = kvp.Key;
                    SymbolType symbol = kvp.Value;

                    // SetSymbolsPartOfExpandingState turns the PAYBOX anticipation off. That is
                    // why the call at the end of this loop turns it back on, after the other
                    // steps.
                    SetSymbolsPartOfExpandingState(col, true);
                    SetExpandSymbolsAnimation(col, symbol);
                    SetCharacterAnimation(symbol, GirlAnimationState.STACK_WIN);
                    SetColumnAnticipationAnimation(col, true, AnticipationType.PAYBOX);
                }
            }
            yield break;
        }

        /// <summary>
        /// Plays the wheel bonus win when that bonus was won, and records the wheel slots for a
        /// later MergeWheelBonusSymbols call.
        /// </summary>
        private IEnumerator HandleWheelBonusSymbol()
        {
            // If the wheel symbol is present but this is not a wheel bonus, all slots are
            // un-darkened and nothing else happens.
            if (!IsBonus(wheelBonusSymbol))
            {
                foreach (var slot in slotsList)
                {
                    slot.Darken(false, true);
                }
                yield break;
            }

            yield return new WaitForSeconds(waitForReelToResolve);

            PlayCharacterBonusAnimation();

            // A fresh dictionary replaces any slots recorded by an earlier spin.
            wheelBonusSlots = new Dictionary<GRIDSLOT, Vector3>();

            yield return new WaitForSeconds(waitForConfetti);
            HandleConfettiParticle(true);

            // Wheel slots play their trigger animation and save their position. Every other slot
            // is darkened.
            foreach (var slot in slotsList)
            {
                if (slot.Symbol == wheelBonusSymbol)
                {
                    slot.TriggerAnimation();
                    var prevPosition = slot.transform.position;
                    wheelBonusSlots.Add(slot, prevPosition);
                }
                else
                {
                    slot.Darken(true);
                }
            }

            wheelBonusWinAudioClip?.Play();

            yield return new WaitForSeconds(wheelBonusWinAnimationDuration);

            HandleConfettiParticle(false);

            // After the win animation time, every slot's animation is reset.
            foreach (var slot in slotsList)
            {
                slot.ResetAnimation();
            }
        }

        /// <summary>
        /// Plays the free-spin bonus: it darkens non-bonus slots, reveals each bonus slot's number
        /// of spins, and records those slots for merging.
        /// </summary>
        private IEnumerator HandleFreeSpinSymbol()
        {
            if (currentData == null || !currentData.hasSymbolValues || !IsBonus(freeSpinBonusSymbol))
            {
                yield break;
            }
            yield return new WaitForSeconds(waitForReelToResolve);
            List<(CT_GridSlot slot, int value)> matches = new List<(CT_GridSlot, int)>();

            // Compares currentData.symbols by position, so the darkening and matching here depend
            // on symbols lining up with slotsList.
            for (int i = 0; i < slotsList.Count; i++)
            {
                var slot = slotsList[i] as CT_GridSlot;
                if (currentData.symbols[i] == freeSpinBonusSymbol)
                {
                    matches.Add((slot, currentData.symbolValues[i]));
                }
                else
                {
                    slot?.Darken(true);
                }
            }

            // When no slot holds the symbol, the method stops after darkening. No confetti or
            // audio plays.
            if (matches.Count == 0)
            {
                yield break;
            }

            PlayCharacterBonusAnimation();

            yield return new WaitForSeconds(waitForConfetti);

            HandleConfettiParticle(true);

            foreach (var match in matches)
            {
                var slot = match.slot;
                slot.TriggerAnimation();
            }

            freeSpinWinAudioClip?.Play();
   
            // The spin numbers appear only after waitForNumberToReveal, once the trigger
            // animations have started.
            yield return new WaitForSeconds(waitForNumberToReveal);
            // Wheel slots recorded earlier in this spin are replaced by the free-spin slots, so a
            // later merge moves these slots.
            wheelBonusSlots = new Dictionary<GRIDSLOT, Vector3>();
            foreach (var match in matches)
            {
                var slot = match.slot;
                int value = match.value;
                 slot?.ShowSpinForFreeSpinBonus(value);
                // Called once per match with that match's own value, in slot order.
                GameController.SetFeatureTotalPlays(value);
                slot?.ResetSortingOrder();
                var prevPosition = slot.transform.position;
                wheelBonusSlots.Add(slot as GRIDSLOT, prevPosition);

            }

            HandleConfettiParticle(false);

            yield return new WaitForSeconds(freeSpinTransformDuration);
        }

        /// <summary>
        /// Returns column to symbol for each column whose slots all hold the same high-pay symbol
        /// and that touches a winline paying that symbol. For example, a column full of S1, where
        /// an S1 winline includes one of its indexes, maps that column to S1. The result is empty
        /// when there is no data or no winline.
        /// </summary>
        private Dictionary<int, SymbolType> ShouldShowExpandSymbols()
        {
            Dictionary<int, SymbolType> dicHPSymbolsColumnIndex = new Dictionary<int, SymbolType>();
            if (currentData == null)
                return dicHPSymbolsColumnIndex;

            WinlineData[] winlines = currentData.winlinesData;
            if (winlines == null || winlines.Length == 0)
                return dicHPSymbolsColumnIndex;

            int cols = bounds.x;
            for (int i = 0; i < cols; i++)
            {
                var columnSlots = this.GetColumnSlots<CT_GridSlot>(i);
                if (columnSlots == null || columnSlots.Count == 0)
                    continue;

                var columnIndexes = new List<int>(columnSlots.Count);
                foreach (var slot in columnSlots)
                    columnIndexes.Add(this.GetIndex(slot.GetCoords()));

                bool addedForCol = false;

                foreach (var hp in hpSymbols)
                {
                    // The whole column must be a single high-pay symbol. A column mixing S1 and S2
                    // fails both checks.
                    if (columnSlots.All(s => s.Symbol == hp))
                    {
                        foreach (var win in winlines)
                        {
                            if (win.symbol == hp && win.slotIndexes != null && win.slotIndexes.Count != 0)
                            {
                                // One index shared between the winline and the column is enough.
                                // The winline does not need to cover all three slots.
                                if (win.slotIndexes.Any(idx => columnIndexes.Contains(idx)))
                                {
                                    // Guard dictionary add to avoid duplicates
                                    if (!dicHPSymbolsColumnIndex.ContainsKey(i))
                                        dicHPSymbolsColumnIndex.Add(i, hp);

                                    addedForCol = true;
                                    break;
                                }
                            }
                        }

                        // S1 is tried before S2. Once a column is added, it is not checked for the
                        // other symbol.
                        if (addedForCol) break; // done with this column
                    }
                }
            }

            return dicHPSymbolsColumnIndex;
        }
        /// <summary>
        /// S1 fires RedWin and S2 fires BlueWin on that column's animator. Any other symbol logs an
        /// error and fires nothing.
        /// </summary>
        private void SetExpandSymbolsAnimation(int col, SymbolType symbol)
        {
            var animator = expandingSymbolsAnimators[col];
            string trigger = string.Empty;

            if (symbol == SymbolType.S1)
            {
                trigger = RED_WIN;
            }
            else if (symbol == SymbolType.S2)
            {
                trigger = BLUE_WIN;
            }
            else
            {
                Debug.LogError($"[CT_HP_Stack] Unwanted stack symbol i.e. {symbol}.");
                return;
            }

            animator.SetTrigger(trigger);
        }

        /// <summary>
        /// Undoes every stacked column: it clears the expanding state, idles the character and
        /// fires Reset. It then empties the map so Reveal_Routine does not repeat this.
        /// </summary>
        private void ResetExpandSymbolAnimations()
        {
            if (stackSymbolsMap != null && stackSymbolsMap.Count > 0)
            {
                foreach (var kvp in stackSymbolsMap)
                {
                    int col = kvp.Key;
                    SymbolType symbol = kvp.Value;
                    SetSymbolsPartOfExpandingState(col, false);
                    SetCharacterAnimation(symbol, GirlAnimationState.IDLE);
                    expandingSymbolsAnimators[col].SetTrigger(RESET);
                }
            }

            // Called without a null check, so this relies on stackSymbolsMap never being null.
            stackSymbolsMap.Clear();
        }

        /// <summary>
        /// S1 drives the red character and S2 drives the blue one. Other symbols only log an error.
        /// </summary>
        private void SetCharacterAnimation(SymbolType symbol, GirlAnimationState state = GirlAnimationState.IDLE)
        {
            if (symbol == SymbolType.S1)
            {
                CharacterAnimationManager.SetAnimationOnLoop(CharacterType.RED, state);
                return;
            }

            if (symbol == SymbolType.S2)
            {
                CharacterAnimationManager.SetAnimationOnLoop(CharacterType.BLUE, state);
                return;
            }

            Debug.LogError($"[CT_HP_Stack] Unwanted stack symbol i.e. {symbol}.");
        }

        /// <summary>
        /// Also switches off the column's PAYBOX anticipation, whatever state is passed in.
        /// </summary>
        private void SetSymbolsPartOfExpandingState(int col, bool state)
        {
            var columnSlots = this.GetColumnSlots<CT_GridSlot>(col);
            if (columnSlots != null)
            {
                SetColumnAnticipationAnimation(col, false, AnticipationType.PAYBOX);

                foreach (var slot in columnSlots)
                {
                    slot.SetExpandingSymbolState(state);
                }
            }
        }
        /// <summary>
        /// Stops any bonus animation still running before starting a new one, so two never overlap.
        /// </summary>
        private void PlayCharacterBonusAnimation()
        {
            if (characterBonusAnimationRoutine != null)
            {
                StopCoroutine(characterBonusAnimationRoutine);
            }
            characterBonusAnimationRoutine = StartCoroutine(CharacterAnimationManager.PlayBonusAnimation(GirlAnimationState.BONUS));
        }

        /// <summary>
        /// The wheel message takes priority when both bonus symbols are on the grid.
        /// </summary>
        private void SetTopMessage()
        {
            if (currentData.symbols.Contains(wheelBonusSymbol))
            {
                GameController.SetTopMessage(TopMessageType.WHEEL);
            }
            else if (currentData.symbols.Contains(freeSpinBonusSymbol))
            {
                GameController.SetTopMessage(TopMessageType.FREE);
            }
            else
            {
                // Random.Range with integers excludes its upper bound, so this picks message type
                // 1 or 2.
                GameController.SetTopMessage((TopMessageType)UnityEngine.Random.Range(1, 3));
            }
        }
        /// <summary>
        /// Enabling activates and plays every confetti system. Disabling only deactivates them.
        /// </summary>
        void HandleConfettiParticle(bool enable)
        {
            if (characterConfettiParticles == null)
            {
                return;
            }
            foreach (var particle in characterConfettiParticles)
            {
                particle.gameObject.SetActive(enable);
                if (enable)
                {
                    particle.Play();
                }
            }
        }
        /// <summary>
        /// Shows or hides the grid excitement object. The wheel excitement clip plays only when
        /// showing.
        /// </summary>
        private void SetGridExcitementAnimation(bool value)
        {
            gridExcitementAnimator?.gameObject?.SetActive(value);

            if (value)
            {
                wheelBonusGridExcitementAudioClip?.Play();
            }
        }

        /// <summary>
        /// Returns true only when every non-empty winline lies entirely within the stacked columns.
        /// For example, with columns 1 and 2 stacked, one winline that also uses a slot in column 0
        /// makes the result false. Winlines without indexes are skipped.
        /// </summary>
        bool CheckForAllWinlinesStacked(Dictionary<int, SymbolType> expandMap)
        {
            if (expandMap.Count == 0 || currentData == null || currentData.winlinesData == null)
                return false;

            // Build list of stacked indexes
            List<int> stackedIndexes = new List<int>();

            // Collects the index of every slot in each stacked column, using the same GetIndex
            // mapping as the winline data.
            foreach (int col in expandMap.Keys)
            {
                var columnSlots = this.GetColumnSlots<CT_GridSlot>(col);
                if (columnSlots != null)
                {
                    foreach (var slot in columnSlots)
                    {
                        stackedIndexes.Add(this.GetIndex(slot.GetCoords()));
                    }
                }
            }

            // Check every winline
            foreach (var win in currentData.winlinesData)
            {
                if (win.slotIndexes == null || win.slotIndexes.Count == 0)
                    continue;

                if (!win.slotIndexes.All(idx => stackedIndexes.Contains(idx)))
                {
                    return false; // this line is not stacked
                }
            }

            // This is also reached when every winline is empty, because no line failed the check.
            return true;
        }
        /// <summary>
        /// Maps each anticipation type to its animator parameter name. Only PAYBOX and CONFETTI
        /// have names.
        /// </summary>
        private string GetAnticipationType(AnticipationType type)
        {
            return type switch
            {
                AnticipationType.PAYBOX => PAYBOX,
                AnticipationType.CONFETTI => CONFETTI,
            };
        }

        /// <summary>
        /// Compares the result's bonusName with the enum member's name, so SymbolType.S11 matches
        /// "S11". It is false when currentData is null.
        /// </summary>
        bool IsBonus(SymbolType type)
        {
            return currentData?.bonusName == type.ToString();
        }
        #endregion
    }
}
