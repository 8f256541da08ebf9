/*
 * Drives a five-column slot grid's spin cycle: it hides the current symbols step by step while
 * optional blur reels spin, then writes the result symbols into the slots and reveals them step by
 * step, stopping each step's reel just before its slots appear. Reveal_Routine chains reveal-out
 * and reveal-in, but in ReadingData mode it stops after reveal-out, and PlayReveal runs the
 * reveal-in half through RevealEndRoutineForServer. Before slots are filled, SetSymbols rewrites
 * the symbol array in place, and bonus rounds with bonusIndex 2 or 3 are forced to show exactly
 * three of their target symbol. The WaitWhile objects built in Start poll every slot's state
 * flags, so the routines can pause until all appear or hide animations finish. Optional Func hooks
 * let other components insert their own coroutines before and after each half.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QuavoVia.Pool;
using ScriptsSharedByGames.Utils;
using Spine.Unity;
using UnityEngine;

namespace Games.ZR._Scripts
{
    /// <summary>
    /// Generic over the slot type so subclasses get their own slot class back from slotsList and
    /// from the casts in the reveal loops.
    /// </summary>
    public class ZRGridBase<GRIDSLOT> : AbstractGrid where GRIDSLOT : ZRGridSlotBase
    {
        /// <summary>
        /// Inspector-ordered slots; AssembleSlots turns each list position into grid coordinates,
        /// so the order here decides which slot each symbol index lands in.
        /// </summary>
        [field: SerializeField] public List<GRIDSLOT> slotsList { get; protected set; }

        [SerializeField] protected ZRRevealInSlotAnimationBehaviour revealInAnimationBehaviour;
        [SerializeField] protected ZRRevealOutSlotAnimationBehaviour revealOutAnimationBehaviour;

        /// <summary>
        /// Threshold for rounds without prizes: SubstituteBonusSymbols substitutes only when a
        /// random value in 0..1 exceeds it, so 0.3 gives roughly a 70 percent chance of
        /// substitution.
        /// </summary>
        [SerializeField] protected float substitutionFrequency;

        /// <summary>
        /// One reel per reveal step, indexed by step number in both reveal routines, so with
        /// canSpin set it needs at least as many entries as defaultRevealSlotSteps has steps.
        /// </summary>
        [Header("Blur Reel Settings")] [SerializeField]
        protected ZR_Reel[] bf_Reels;

        /// <summary>
        /// startDelay and spinSpeed go to every reel's StartSpining in RevealOut_Routine; reelDelay
        /// is the pause in RevealIn_Routine before each reel is stopped.
        /// </summary>
        [SerializeField] protected float startDelay;
        [SerializeField] protected float spinSpeed;
        [SerializeField] protected float reelDelay;
        [SerializeField][Tooltip("If true, the machine spins. If false, it uses cascading.")] protected bool canSpin;

        /// <summary>
        /// Symbols restored by StopReel, one per slot index, so it needs at least as many entries
        /// as there are slots.
        /// </summary>
        public List<SymbolType> startingSymbols;

        /// <summary>
        /// Returned directly by the RemovedSymbolsForScatterExpectations override, so every caller
        /// gets this same list instance.
        /// </summary>
        private readonly List<SymbolType> removedSymbolsForScatterExpectations = new()
            { SymbolType.MixedReward, SymbolType.PinkseaHorse, SymbolType.GreenseaHorse, SymbolType.BlueseaHorse };

        public override List<SymbolType> ExpectationSymbols => expectationSymbols;

        private readonly List<SymbolType> expectationSymbols = new()
            { SymbolType.CoinBonus, SymbolType.LightningSymbol };

        public override List<SymbolType> RemovedSymbolsForScatterExpectations => removedSymbolsForScatterExpectations;

        /// <summary>
        /// Raised with a column number, only when the top-row slot of a column begins or finishes
        /// appearing (see Start).
        /// </summary>
        public event System.Action<int> OnColumnRevealInEnded, OnColumnRevealInBegin;

        /// <summary>
        /// Built in Start; each keeps a coroutine suspended while any slot has the matching flag
        /// set, so they can only be yielded after Start has run.
        /// </summary>
        protected WaitWhile waitSymbolsAppearing, waitSymbolsTriggering, waitSymbolsHiding, waitSymbolsExpecting;

        /// <summary>
        /// Groups of slot indices revealed together; each inner array is one step, and the outer
        /// index also selects the reel in bf_Reels. The base property has no initializer and
        /// returns null, so subclasses provide the steps.
        /// </summary>
        protected virtual int[][] defaultRevealSlotSteps
        {
            get;
        }

        public event System.Action<int> OnRevealAppearStepStarted;

        /// <summary>
        /// Optional coroutine hooks; when one is unassigned the routine yields null, which in Unity
        /// just waits one frame before continuing.
        /// </summary>
        public System.Func<IEnumerator> BeforeRevealInRoutine, AfterRevealInRoutine, BeforeRevealOutRoutine;
        
        [Header("Excitement Animation")] 
        
        [SerializeField]
        private SkeletonAnimation excitementAnimationofThunderStrike;
        [SerializeField] 
        private SkeletonAnimation excitementAnimationofLightningStrike;

        [Header("SFX")]
        protected AudioPoolObject m_AudioPool;
        [SerializeField] protected CustomAudioClip m_ReelSpinSFX;
        [SerializeField] private CustomAudioClip m_ExcitementSfx;
        [SerializeField] private CustomAudioClip m_thunderStrikeSFX;
        [SerializeField] private CustomAudioClip m_LightningFurySFX;
        [SerializeField] private CustomAudioClip m_LightningLandSFX;
        [SerializeField] private CustomAudioClip m_BonusSymbolLandSFX;

        // The first column's slots (slot index is row * 5 + column), which substitution keeps.
        private readonly int[] firstColumnIndices = { 0, 5, 10 };
        /// <summary>
        /// Pool of replacement symbols drawn at random by SubstituteBonusSymbols and
        /// RemoveExcessTargets.
        /// </summary>
        private List<SymbolType> substituteSymbols = new List<SymbolType>();
        private readonly List<Vector2> skipValues;
        
        /// <summary>
        /// GetGridSlot is called with row 0 for columns 0 to 4, so the grid must already hold its
        /// slots when Start runs.
        /// </summary>
        protected virtual void Start()
        {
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

            // Turns a slot event into its column number, taken from the slot's x coordinate.
            void onSymbolColumnRevealInEnded(AbstractGridSlot slot)
            {
                OnColumnRevealInEnded?.Invoke(slot.GetCoords().x);
            }

            void onSymbolColumnRevealInBegin(AbstractGridSlot slot)
            {
                OnColumnRevealInBegin?.Invoke(slot.GetCoords().x);
            }

            // Only row 0 of each of the five columns is subscribed, so a column counts as begun or
            // ended when its top slot does.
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

            (Singleton<AbstractGameController>.Instance as ZRGameController).OnTicketFailed += StopReel;
        }
        
        private void OnDestroy()
        {
            (Singleton<AbstractGameController>.Instance as ZRGameController).OnTicketFailed -= StopReel;
        }

        /// <summary>
        /// Maps each list position to 2D coordinates through bounds; under the row * 5 + column
        /// layout, index 7 becomes column 2, row 1.
        /// </summary>
        protected override void AssembleSlots()
        {
            for (int i = 0; i < slotsList.Count; i++)
            {
                GRIDSLOT gridSlot = slotsList[i];
                gridSlot.SetCoords(bounds.OneToBiDimensionalIterator(i));
                slots.Add(gridSlot);
            }
        }

        /// <summary>
        /// Stops every blur reel from looping and returns each slot to its starting symbol at its
        /// rest position, with the prize display cleared through the ZRGridSlot cast.
        /// </summary>
        private void StopReel()
        {
            foreach (ZR_Reel reel in bf_Reels)
            {
                reel.SetLoopStatus(false);
            }

            for (var i = 0; i < slots.Count; i++)
            {
                slots[i].SetSymbol(startingSymbols[i]);
                slots[i].SlotSymbol.transform.localPosition = Vector3.zero;
                (slots[i] as ZRGridSlot).ShowPrize(0, false);
            }
        }

        /// <summary>
        /// Lets the base class finish first, then announces that the reveal is over.
        /// </summary>
        protected override void EndReveal()
        {
            base.EndReveal();
            InvokeRevealFinishedEvent();
        }

        /// <summary>
        /// Public entry that starts Reveal_Routine; in ReadingData mode that covers only the
        /// hide-and-spin half.
        /// </summary>
        public void RevealRoutine() => StartCoroutine(Reveal_Routine());

        /// <summary>
        /// When the controller is reading data, the base reveal is skipped and only the reveal-in
        /// half runs, on the symbols already in currentData.
        /// </summary>
        protected override void PlayReveal()
        {
            if ((Singleton<AbstractGameController>.Instance as ZRGameController).SelectedInputMode ==
                InputMode.ReadingData)
            {
                StartCoroutine(RevealEndRoutineForServer());
                return;
            }

            base.PlayReveal();
        }

        /// <summary>
        /// Mirrors the second half of Reveal_Routine but may first swap bonus symbols; substitution
        /// is skipped while the network manager reports its default status. SetSymbols runs before
        /// the BeforeRevealIn hook, so the hook runs with the new symbols already in the slots.
        /// </summary>
        protected IEnumerator RevealEndRoutineForServer()
        {
            if (com.telbeno.cabinet.Cabinet.network.networkManager.currentStatus !=
                default(com.telbeno.common.network.NetworkManager.NetworkStatus)) SubstituteBonusSymbols();
        
            SetSymbols(currentData.symbols);
            
            yield return BeforeRevealInRoutine?.Invoke();

            yield return RevealIn_Routine();

            // The spin sound started in Reveal_Routine stops only after every symbol has appeared.
            Singleton<SoundManager>.Instance.StopSource(m_AudioPool);
            yield return AfterRevealInRoutine?.Invoke();

            yield return _Core._Scripts.Utility.WaitForSecondsCustom.Get(
                AbstractGameController.GetFloatSetting("Grid", "RevealEndDelay"));
            EndReveal();
        }

        /// <summary>
        /// Reels are shown or hidden up front according to canSpin. In ReadingData mode the routine
        /// ends after reveal-out with any reels still looping; RevealEndRoutineForServer, started
        /// from PlayReveal, later stops them and reveals the result.
        /// </summary>
        protected override IEnumerator Reveal_Routine()
        {
            foreach (ZR_Reel reel in bf_Reels)
            {
                reel.gameObject.SetActive(canSpin);
            }
            
            yield return BeforeRevealOutRoutine?.Invoke();
            m_AudioPool = Singleton<SoundManager>.Instance.PlayTimeline(m_ReelSpinSFX);

            yield return RevealOut_Routine();

            if ((Singleton<AbstractGameController>.Instance as ZRGameController).SelectedInputMode !=
                InputMode.ReadingData)
            {
                SetSymbols(currentData.symbols);
                yield return BeforeRevealInRoutine?.Invoke();

                yield return RevealIn_Routine();

                Singleton<SoundManager>.Instance.StopSource(m_AudioPool);
                yield return AfterRevealInRoutine?.Invoke();

                yield return _Core._Scripts.Utility.WaitForSecondsCustom.Get(
                    AbstractGameController.GetFloatSetting("Grid", "RevealEndDelay"));
                EndReveal();
            }
        }

        /// <summary>
        /// Replaces bonus symbols in currentData.symbols outside the first column with random
        /// substitutes, only on non-bonus rounds that have a ticket. With prizes it always
        /// substitutes; without prizes, only when a random draw exceeds substitutionFrequency.
        /// Substitutes that already appear in the first column are excluded, so a replacement never
        /// matches a kept first-column symbol.
        /// </summary>
        private void SubstituteBonusSymbols()
        {
            ZRGameController controller = Singleton<AbstractGameController>.InstanceAs<ZRGameController>();
            
            void ExecuteSubstitution()
            {
               
                // Symbols of the first column to preserve
                SymbolType[] firstColumnSymbols = new SymbolType[]
                {
                    currentData.symbols[firstColumnIndices[0]],
                    currentData.symbols[firstColumnIndices[1]],
                    currentData.symbols[firstColumnIndices[2]]
                };
                
                // Find valid substitute symbols
                var validSubstituteSymbols = substituteSymbols.FindAll(x => !x.In(firstColumnSymbols));

                // Apply substitution
                for (int i = 0; i < currentData.symbols.Length; i++)
                {
                    // i.In(firstColumnIndices) leaves indices 0, 5 and 10 alone; for example, a
                    // bonus symbol at 7 is replaced while one at 5 is kept.
                    if (currentData.symbols[i].In(controller.BonusSymbols) && !i.In(firstColumnIndices))
                    {
                        currentData.symbols[i] = validSubstituteSymbols[UnityEngine.Random.Range(0, validSubstituteSymbols.Count)];
                    }
                }
            }

            var ticket = (currentData as ZRGridData).currentTicket;
            if (!currentData.IsBonus && ticket != null)
            {
                if (ticket.play.prizes != null)
                {
                    ExecuteSubstitution();
                }
                else
                {
                    if (Random.Range(0f, 1f) > substitutionFrequency)
                    {
                        ExecuteSubstitution();
                    }
                }
            }
        }

         /// <summary>
         /// Rewrites the given array in place before filling the slots, so when it is passed
         /// currentData.symbols the stored data changes too. A null array leaves the slots
         /// untouched.
         /// </summary>
         public override void SetSymbols(SymbolType[] symbols)
        {
             if (symbols == null)
             {
                 return;
             }
            for (int i = 0; i < symbols.Length; i++)
            {
                // SuperCoinBonus is shown as CoinBonus, and this runs before the bonus counts
                // below, so it counts toward the three CoinBonus targets.
                if (symbols[i] == SymbolType.SuperCoinBonus)
                {
                    symbols[i] = SymbolType.CoinBonus;
                }
            }

            // Bonus rounds 2 and 3 must show exactly three of their target symbol; other bonus
            // indices pass through unchanged.
            if (currentData != null && currentData.IsBonus)
            {
                // Total slots
                int totalSlots = symbols.Length;

                // All indices
                List<int> allIndices = Enumerable.Range(0, totalSlots).ToList();

                // Actual first column indices
                List<int> actualFirstColumnIndices =
                    firstColumnIndices.Where(idx => idx >= 0 && idx < totalSlots).ToList();

                // Non-first column indices
                List<int> nonFirstColumnIndices = allIndices.Except(actualFirstColumnIndices).ToList();

                // Define methods for target handling
                void RemoveExcessTargets(SymbolType fromSymbol, int count)
                {
                    // Prefer non-first-column indices of fromSymbol to randomize
                    List<int> indices = allIndices.Where(i => symbols[i] == fromSymbol)
                        .Except(actualFirstColumnIndices)
                        .ToList();

                    // If not enough, fallback to any
                    if (indices.Count < count)
                    {
                        // Falls back to every matching index, first column included, when too few
                        // lie outside it; for example, removing 2 with only 1 match outside column
                        // 0 makes all matches eligible.
                        indices = allIndices.Where(i => symbols[i] == fromSymbol).ToList();
                    }

                    // Remove count random targets
                    for (int i = 0; i < count && indices.Count > 0; i++)
                    {
                        // Each pick removes its index from the candidates, so no slot is changed
                        // twice, and the loop stops early if the candidates run out.
                        int randIndex = UnityEngine.Random.Range(0, indices.Count);
                        int idx = indices[randIndex];
                        indices.RemoveAt(randIndex);
                        // A removed target becomes a random entry from substituteSymbols.
                        symbols[idx] = substituteSymbols[UnityEngine.Random.Range(0, substituteSymbols.Count)];
                    }
                }

                // Overwrites random slots not already holding toSymbol, preferring columns 1 to 4
                // and falling back to any such slot when too few qualify.
                void AddMissingTargets(SymbolType toSymbol, int count)
                {
                    // Prefer non-first-column indices that are NOT toSymbol to randomize
                    List<int> indices = nonFirstColumnIndices.Where(i => symbols[i] != toSymbol).ToList();

                    // If not enough, fallback to any that are not toSymbol
                    if (indices.Count < count)
                    {
                        indices = allIndices.Where(i => symbols[i] != toSymbol).ToList();
                    }

                    // Add count random targets
                    for (int i = 0; i < count && indices.Count > 0; i++)
                    {
                        int randIndex = UnityEngine.Random.Range(0, indices.Count);
                        int idx = indices[randIndex];
                        indices.RemoveAt(randIndex);
                        symbols[idx] = toSymbol;
                    }
                }

                // For example, bonusIndex 2 with one CoinBonus calls AddMissingTargets(CoinBonus,
                // 2), with five it calls RemoveExcessTargets(CoinBonus, 2), and with exactly three
                // nothing changes.
                if (currentData.bonusIndex == 2)
                {
                    int currentStarCount = symbols.Count(s => s == SymbolType.CoinBonus);
                    if (currentStarCount < 3)
                    {
                        AddMissingTargets(SymbolType.CoinBonus, 3 - currentStarCount);
                    }
                    else if (currentStarCount > 3)
                    {
                        RemoveExcessTargets(SymbolType.CoinBonus, currentStarCount - 3);
                    }
                }
                else if (currentData.bonusIndex == 3)
                {
                    int currentBoltCount = symbols.Count(s => s == SymbolType.LightningSymbol);
                    if (currentBoltCount < 3)
                    {
                        AddMissingTargets(SymbolType.LightningSymbol, 3 - currentBoltCount);
                    }
                    else if (currentBoltCount > 3)
                    {
                        RemoveExcessTargets(SymbolType.LightningSymbol, currentBoltCount - 3);
                    }
                }
            }


            // Fills slots in order up to the shorter of the slot list and the array; any extra
            // slots keep their previous symbol.
            for (int i = 0; i < Slots.Count; i++)
            {
                if (i > symbols.Length - 1)
                {
                    break;
                }

                (Slots[i] as ZRGridSlotBase).SetSymbol(symbols[i]);
            }
        }

        /// <summary>
        /// Compares (x, y) against each stored Vector2 by exact equality.
        /// </summary>
        protected bool IsInSkipList(int x, int y)
        {
            for (int i = 0; i < skipValues.Count; i++)
            {
                if (skipValues[i] == new Vector2(x, y))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Plays an optional bonus transition, then handles each step in turn. With canSpin it
        /// waits reelDelay and stops that step's reel, then assigns the reveal-in behaviour to each
        /// slot's symbol and calls Appear. The column interval follows every step except the last,
        /// and the routine finishes only when no slot is still appearing.
        /// </summary>
        protected virtual IEnumerator RevealIn_Routine()
        {
            InvokeRevealSymbolsInStartedEvent();
            
            if (currentData != null && currentData.IsBonus)
            {
                string bonusName = (currentData as ZRGridData)?.bonusName;
                int bonusIndex = (currentData as ZRGridData)?.bonusIndex ?? -1;

                // Either the bonus name or its index selects the transition, and ThunderStrike is
                // checked first.
                if (bonusName == "ThunderStrike" || bonusIndex == 2)
                {
                    // Show and play ThunderStrike excitement
                    if (excitementAnimationofThunderStrike != null)
                    {
                        m_ExcitementSfx?.Play();
                        excitementAnimationofThunderStrike.gameObject.SetActive(true);
                        excitementAnimationofThunderStrike.AnimationState.SetAnimation(0, "blue_transition", false);
                        // Waits the full length of the Spine clip just set on track 0, then hides
                        // the animation object.
                        yield return new WaitForSeconds(excitementAnimationofThunderStrike.AnimationState.GetCurrent(0).Animation.Duration);
                        excitementAnimationofThunderStrike.gameObject.SetActive(false);
                    }
                }
                else if (bonusName == "LightningStrike" || bonusIndex == 3)
                {
                    // Show and play LightningStrike excitement
                    if (excitementAnimationofLightningStrike != null)
                    {
                        m_ExcitementSfx?.Play();
                        excitementAnimationofLightningStrike.gameObject.SetActive(true);
                        excitementAnimationofLightningStrike.AnimationState.SetAnimation(0, "gold_transition", false);
                        yield return new WaitForSeconds(excitementAnimationofLightningStrike.AnimationState.GetCurrent(0).Animation.Duration);
                        excitementAnimationofLightningStrike.gameObject.SetActive(false);
                    }
                }
            }

            int revealSteps = defaultRevealSlotSteps.Length;
            int revealStep = 0;

            while (revealStep < revealSteps)
            {
                int[] currentStep = defaultRevealSlotSteps[revealStep];
                if (canSpin)
                {
                    yield return new WaitForSeconds(reelDelay);
                    bf_Reels[revealStep].SetLoopStatus(false);
                }
                
                for (int i = 0; i < currentStep.Length; i++)
                {
                    int id = currentStep[i];
                    GRIDSLOT gridSlot = slots[id] as GRIDSLOT;

                    // The behaviour is set on the symbol just before Appear, which reads it to
                    // choose its animation; GetSlotAnimationInBehaviour lets subclasses vary it.
                    gridSlot.GetSlotSymbol<ZRGridSlotSymbolBase>().revealInAnimationBehaviour =
                        GetSlotAnimationInBehaviour();
                    gridSlot.Appear();
                     // Landing sounds play per slot as it appears, so several matching symbols in
                     // one step play the sound several times.
                     if (gridSlot.Symbol == SymbolType.CoinBonus)
                     {
                         m_LightningLandSFX?.Play();
                     }
                     else if (gridSlot.Symbol == SymbolType.LightningSymbol)
                     {
                         m_BonusSymbolLandSFX?.Play();
                     }
                }
                 

                OnRevealInStep(revealStep, currentStep);

                // By default WaitForRevealStep is false for the last step, so with five steps the
                // interval is waited after steps 0 to 3 only.
                if (WaitForRevealStep(revealStep, defaultRevealSlotSteps))
                {
                    yield return _Core._Scripts.Utility.WaitForSecondsCustom.Get(GetRevealInColumnInterval());
                }

                revealStep++;
            }
             
             // Appear only starts the animations; this waits until every slot has cleared
             // isAppearing.
             yield return waitSymbolsAppearing;

             if (this.currentData.IsBonus)
             {
                 // When the bonus index equals the controller's TotalBonus the thunder strike
                 // sound plays; any other bonus plays the lightning fury sound.
                 if (currentData.bonusIndex == Singleton<AbstractGameController>.InstanceAs<ZRGameController>().TotalBonus)
                 {
                     m_thunderStrikeSFX?.Play();

                 }
                 else
                 {
                     m_LightningFurySFX?.Play();
                 }
             }

            InvokeRevealSymbolsInEndedEvent();
        }

        /// <summary>
        /// Read from the Grid settings on every step, so a changed setting applies from the next
        /// step.
        /// </summary>
        protected virtual float GetRevealInColumnInterval()
        {
            return AbstractGameController.GetFloatSetting("Grid", "RevealInColumnInterval");
        }

        /// <summary>
        /// Returns true for every step but the last; override it to wait after the final step as
        /// well or to skip waits.
        /// </summary>
        protected virtual bool WaitForRevealStep(int currentStep, int[][] revealSteps)
        {
            return currentStep != revealSteps.Length - 1;
        }

        /// <summary>
        /// Starts hiding every step in the same frame with no delay between them, starting each
        /// step's reel as its slots hide. Only then does it wait until no slot is hiding, plus the
        /// RevealOutEndDelay setting.
        /// </summary>
        protected virtual IEnumerator RevealOut_Routine()
        {
            InvokeRevealSymbolsOutStartedEvent();


            int revealSteps = defaultRevealSlotSteps.Length;
            for (int i = 0; i < revealSteps; i++)
            {
                int[] currentStep = defaultRevealSlotSteps[i];
                for (int j = 0; j < currentStep.Length; j++)
                {
                    int id = currentStep[j];
                    GRIDSLOT gridSlot = slots[id] as GRIDSLOT;

                    gridSlot.GetSlotSymbol<ZRGridSlotSymbolBase>().revealOutAnimationBehaviour =
                        revealOutAnimationBehaviour;
                    gridSlot.Hide();
                }

                if (canSpin)
                {
                    bf_Reels[i].SetLoopStatus(true);
                    bf_Reels[i].StartSpining(spinSpeed, startDelay);
                }

                OnRevealOutStep(i, currentStep);
            }

            yield return waitSymbolsHiding;
            yield return _Core._Scripts.Utility.WaitForSecondsCustom.Get(
                AbstractGameController.GetFloatSetting("Grid", "RevealOutEndDelay"));
            InvokeRevealSymbolsOutEndedEvent();
        
        
        }
        

        /// <summary>
        /// Subclasses call this to raise OnRevealAppearStepStarted, since an event can only be
        /// invoked from its declaring class.
        /// </summary>
        protected void InvokeOnStepRevealStarted(int step)
        {
            OnRevealAppearStepStarted?.Invoke(step);
        }

        /// <summary>
        /// Called once a step's slots have started appearing; it is empty here so subclasses can
        /// add per-step effects.
        /// </summary>
        protected virtual void OnRevealInStep(int stepsIndex, int[] steps)
        {
        }

        protected virtual void OnRevealOutStep(int stepsIndex, int[] steps)
        {
        }

        protected virtual SlotSymbolAnimationBehaviour GetSlotAnimationInBehaviour()
        {
            return revealInAnimationBehaviour;
        }
    }
}
