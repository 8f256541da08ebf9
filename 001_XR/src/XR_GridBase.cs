/*
 * Runs the five-column spin and reveal of a slot grid. On a spin, each column's symbols start
 * hiding and the blur reel behind that column starts looping. New symbols are then set, and column
 * by column the reel stops looping, the symbols appear and a stop sound plays. In server input
 * mode the spin-out ends after hiding, and PlayReveal lands the symbols through a separate routine
 * that does not call EndReveal. Four WaitWhile objects built in Start poll the appearing,
 * triggering, hiding and expecting flags of all slots. Optional callbacks let other code yield its
 * own coroutines before and after each phase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JazzDev.Pool;
using Spine.Unity;
using UnityEngine;
using _Core._Scripts.Utility;

namespace XR
{
    public class XR_GridBase<GRIDSLOT> : AbstractGrid where GRIDSLOT : XR_GridSlotBase
    {
        /// <summary>
        /// The list order sets each slot's coordinates: AssembleSlots turns index i into a 2D
        /// position within bounds.
        /// </summary>
        [field: SerializeField] public List<GRIDSLOT> slotsList { get; protected set; } = new List<GRIDSLOT>();
        [SerializeField] protected XR_RevealInSlotAnimationBehaviour revealInAnimationBehaviour;
        [SerializeField] protected XR_RevealOutSlotAnimationBehaviour revealOutAnimationBehaviour;

        [Header("Blur Reel Settings")]
        [SerializeField] protected XR_Reel[] CT_Reels;

        [SerializeField] protected float spinSpeed;
        [SerializeField] protected float startDelay = 0.2f;
        [SerializeField] protected float reelDelay;

        [SerializeField] private List<SymbolType> expectationSymbols;
        [SerializeField] private List<SymbolType> removedSymbolsForScatterExpectations;
        /// <summary>
        /// The step index also picks the CT_Reels entry and the stop sound at that index. Both
        /// arrays therefore need at least as many entries as there are steps.
        /// </summary>
        protected virtual int[][] defaultRevealSlotSteps { get; } = new[] // first level is for each reel which contains the steps. 2nd level is the iteration of each step.
        {
            new[] { 0, 5, 10 },
            new[] { 1, 6, 11 },
            new[] { 2, 7, 12 },
            new[] { 3, 8, 13 },
            new[] { 4, 9, 14 },
        };
        /// <summary>
        /// Each WaitWhile checks every slot on each frame it is yielded. It finishes only once no
        /// slot reports its flag, so an empty slots list passes at once.
        /// </summary>
        protected WaitWhile waitSymbolsAppearing;
        protected WaitWhile waitSymbolsTriggering;
        protected WaitWhile waitSymbolsHiding;
        protected WaitWhile waitSymbolsExpecting;

        public event Action<int> OnColumnRevealInEnded;
        public event Action<int> OnColumnRevealInBegin;
        public event Action<int> OnRevealAppearStepStarted;

        /// <summary>
        /// When a hook is null, ?.Invoke yields null, and a coroutine treats that as a one-frame
        /// wait rather than skipping it.
        /// </summary>
        public Func<IEnumerator> BeforeRevealInRoutine;
        public Func<IEnumerator> AfterRevealInRoutine;
        public Func<IEnumerator> BeforeRevealOutRoutine;
        
        #region Symbol audio

        [field:Header("SFX")]
        [field:HideInInspector]
        public AudioPoolObject m_AudioPool;
        [SerializeField] public CustomAudioClip m_reelSpinSFX;
        /// <summary>
        /// Read by reveal step index, one entry per column; a null entry is skipped, but a short
        /// list is not.
        /// </summary>
        [SerializeField] protected List<CustomAudioClip> m_reelStopCustomAudioClipSFX;
        

        #endregion
        #region baseGameHNRExcitement
         /// <summary>
         /// Three Spine excitement sets, chosen in RevealIn_Routine by bonusIndex. Index 1 uses the
         /// first set, 2 the third set and 3 the second set.
         /// </summary>
         [Header("Base Game Excitment")]
        [SerializeField] protected SkeletonAnimation baseGameHNRExcitement_Spine;
        [SerializeField] protected Spine.Unity.AnimationReferenceAsset baseGameHNRExcitement_AnimRef;
        [SerializeField] protected CustomAudioClip baseGameHNRExcitement_SFX;

        
        [SerializeField] protected SkeletonAnimation baseGameHNRExcitement_Spine2;
        [SerializeField] protected Spine.Unity.AnimationReferenceAsset baseGameHNRExcitement_AnimRef2;
        [SerializeField] protected CustomAudioClip baseGameHNRExcitement_SFX2;
        
        [SerializeField] protected SkeletonAnimation baseGameHNRExcitement_Spine3;
        [SerializeField] protected Spine.Unity.AnimationReferenceAsset baseGameHNRExcitement_AnimRef3;
        [SerializeField] protected CustomAudioClip baseGameHNRExcitement_SFX3;

        #endregion

        public override List<SymbolType> ExpectationSymbols => expectationSymbols;
        public override List<SymbolType> RemovedSymbolsForScatterExpectations => removedSymbolsForScatterExpectations;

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

            // Column events come from the row-0 slot of each column, so each column reports its
            // begin and end once, carrying its x coordinate.
            void onSymbolColumnRevealInEnded(AbstractGridSlot slot) => OnColumnRevealInEnded?.Invoke(slot.GetCoords().x);
            void onSymbolColumnRevealInBegin(AbstractGridSlot slot) => OnColumnRevealInBegin?.Invoke(slot.GetCoords().x);

            // Only columns 0 to 4 are wired, matching the five reveal steps.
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
            
            // The event is reached through the type, so it is static. OnDestroy removes the
            // handler so a destroyed grid is no longer called.
            XRGameController.OnServerTicketFail += StopReel;
        }
        
        private  void OnDestroy()
        {
            XRGameController.OnServerTicketFail -= StopReel;
        }

        /// <summary>
        /// Only clears the loop flag on every reel. It does not land symbols or raise any reveal
        /// event.
        /// </summary>
        private void StopReel()
        {
            for (int i = 0; i < CT_Reels.Length; i++)
            {
               CT_Reels[i].SetLoopStatus(false);
            }
        }

        /// <summary>
        /// In server mode the symbols land through RevealEndRoutineForServer and the base reveal
        /// flow is skipped.
        /// </summary>
        protected override void PlayReveal()
        {
            XRGameController controller = (Singleton<AbstractGameController>.Instance as XRGameController);

            if (controller.SelectedInputMode == InputMode.Server)
            {
                StartCoroutine(RevealEndRoutineForServer());
                return;
            }

            base.PlayReveal();
        }

        /// <summary>
        /// Lets subclasses reach the base reveal directly, bypassing the server-mode branch above.
        /// </summary>
        protected void PlayRevealAbstarct()
        {
            base.PlayReveal();
        }
        

        /// <summary>
        /// Repeats the reveal-in half of Reveal_Routine but never calls EndReveal, so
        /// RevealFinished is not raised from here.
        /// </summary>
        protected IEnumerator RevealEndRoutineForServer()
        {
            SetSymbols(currentData.symbols);

            yield return BeforeRevealInRoutine?.Invoke();
            yield return RevealIn_Routine();
            // Stops the spin sound stored by Reveal_Routine. This relies on Reveal_Routine having
            // run first in the same spin.
            Singleton<SoundManager>.Instance.StopSource((m_AudioPool));

            yield return AfterRevealInRoutine?.Invoke();
            yield return WaitForSecondsCustom.Get(AbstractGameController.GetFloatSetting("Grid", "RevealEndDelay"));
        }

        protected override void AssembleSlots()
        {
            for (int i = 0; i < slotsList.Count; i++)
            {
                GRIDSLOT slot = slotsList[i];
                // SetCoords on XR_GridSlotBase also fixes the slot's default sorting order from
                // these coordinates.
                slot.SetCoords(GridExtensions.OneToBiDimensionalIterator(bounds, i));
                slots.Add(slot);
            }
        }
        
        protected override void EndReveal()
        {
            base.EndReveal();
            // The finished event is raised only after the base end-of-reveal work has run.
            InvokeRevealFinishedEvent();
        }

        public void RevealRoutine()
        {
            StartCoroutine(Reveal_Routine());
        }
        
        protected override IEnumerator Reveal_Routine()
        {
            // The order is: pre-hook, start the spin sound, hide all columns and start their
            // reels, then land the symbols.
            yield return BeforeRevealOutRoutine?.Invoke();
            m_AudioPool = Singleton<SoundManager>.Instance.PlayTimeline(m_reelSpinSFX);
            yield return RevealOut_Routine();
            
            XRGameController controller = (Singleton<AbstractGameController>.Instance as XRGameController);

            // In server mode the reels keep looping here until RevealEndRoutineForServer lands
            // them. With null data nothing lands and EndReveal is never called, so the reels stay
            // looping.
            if (controller.SelectedInputMode != InputMode.Server && currentData != null)
            {
                SetSymbols(currentData.symbols);

                yield return BeforeRevealInRoutine?.Invoke();
                yield return RevealIn_Routine();
                Singleton<SoundManager>.Instance.StopSource((m_AudioPool));
                
                yield return AfterRevealInRoutine?.Invoke();
                yield return WaitForSecondsCustom.Get(AbstractGameController.GetFloatSetting("Grid", "RevealEndDelay"));
            
                EndReveal();
            }
        }


        /// <summary>
        /// Fills slots in order and stops at the shorter of the two sizes. For example, with 15
        /// slots and 12 symbols, slots 12 to 14 keep their current symbols; extra symbols are
        /// ignored.
        /// </summary>
        public override void SetSymbols(SymbolType[] symbols)
        {
            for (int i = 0; i < Slots.Count; i++)
            {
                if (i > symbols.Length - 1)
                {
                    break;
                }
                (Slots[i] as XR_GridSlotBase).SetSymbol(symbols[i]);
            }
        }

        /// <summary>
        /// When the data is a bonus with index 1 to 3, plays a three-second excitement animation
        /// and sound first, then lands the columns one by one.
        /// </summary>
        protected virtual IEnumerator RevealIn_Routine()
        {
            if (currentData != null)
            {
                // Only the first set is used without null checks on its Spine component. Any other
                // bonusIndex plays no excitement.
                if (currentData.IsBonus && currentData.bonusIndex==1)
                {
                    baseGameHNRExcitement_Spine.AnimationState.SetAnimation(0, baseGameHNRExcitement_AnimRef, false);
                    
                    baseGameHNRExcitement_SFX?.Play();
                    
                    yield return new WaitForSeconds(3f);
                    
                    // Clears track 0 after the fixed three seconds, whether or not the animation
                    // has finished.
                    baseGameHNRExcitement_Spine.AnimationState.SetEmptyAnimations(0);
                }
                else if (currentData.IsBonus && currentData.bonusIndex==2)
                {
                    baseGameHNRExcitement_Spine3?.AnimationState.SetAnimation(0, baseGameHNRExcitement_AnimRef3, false);
                    
                    baseGameHNRExcitement_SFX3?.Play();
                    
                    yield return new WaitForSeconds(3f);
                    
                    baseGameHNRExcitement_Spine3?.AnimationState.SetEmptyAnimations(0);
                   
                    
                }
                else if (currentData.IsBonus && currentData.bonusIndex==3)
                {
                    baseGameHNRExcitement_Spine2?.AnimationState.SetAnimation(0, baseGameHNRExcitement_AnimRef2, false);
                    
                    baseGameHNRExcitement_SFX2?.Play();
                    
                    yield return new WaitForSeconds(3f);
                    
                    baseGameHNRExcitement_Spine2?.AnimationState.SetEmptyAnimations(0);
                   
                }
                
                
            }

            InvokeRevealSymbolsInStartedEvent();

            int revealSteps = defaultRevealSlotSteps.Length;
            int revealStep = 0;

            // Each step stops that column's reel looping and waits reelDelay. It then assigns the
            // in behaviour to each symbol and starts its appear, plays the stop sound, waits the
            // column interval and finally turns the masks off.
            while (revealStep < revealSteps)
            {
                int[] currentStep = defaultRevealSlotSteps[revealStep];
                CT_Reels[revealStep].SetLoopStatus(false);
                yield return new WaitForSeconds(reelDelay);
                for (var i = 0; i < currentStep.Length; i++)
                {
                    int index = currentStep[i];
                    XR_GridSlotBase sl = slots[index] as GRIDSLOT;
                    // This must come before Appear, because the symbol's Appear reads
                    // revealInAnimationBehaviour to get its animation.
                    sl.GetSlotSymbol<XR_GridSlotSymbolBase>().revealInAnimationBehaviour = GetSlotAnimationInBehaviour();
                    sl.Appear();
                    
                }
                // Subclasses hear about each column as soon as its appear animations have started,
                // not when they end.
                OnRevealInStep(revealStep, currentStep);
                
                m_reelStopCustomAudioClipSFX[revealStep]?.Play();
                
                // This wait spaces the columns apart; the next column's reel does not stop until
                // it ends.
                yield return WaitForSecondsCustom.Get((GetRevealInColumnInterval()));

                for (var i = 0; i < currentStep.Length; i++)
                {
                    int index = currentStep[i];
                    (slots[index] as GRIDSLOT).GetSlotSymbol<XR_GridSlotSymbol>().SetSpriteMask(false);
                }
                
                revealStep++;
            }

            // Waits until no slot is still appearing before raising the ended event.
            yield return waitSymbolsAppearing;
            InvokeRevealSymbolsInEndedEvent();
        }
        
        protected virtual float GetRevealInColumnInterval()
        {
            return AbstractGameController.GetFloatSetting("Grid", "RevealInColumnInterval");
        }

        /// <summary>
        /// Returns true for every step except the last; with five steps, step 4 returns false.
        /// </summary>
        protected virtual bool WaitForRevealStep(int currentStep, int[][] revealSteps)
        {
            return currentStep != revealSteps.Length - 1;
        }
        
        /// <summary>
        /// Hides every column within the same frame, with no wait between steps. Each reel starts
        /// looping right after its column's symbols begin hiding.
        /// </summary>
        protected virtual IEnumerator RevealOut_Routine()
        {
            int revealSteps = defaultRevealSlotSteps.Length;
            InvokeRevealSymbolsOutStartedEvent();
            for (var revealStep = 0; revealStep < revealSteps; revealStep++)
            {
                int[] currentStep = defaultRevealSlotSteps[revealStep];
                for (var i = 0; i < currentStep.Length; i++)
                {
                    
                    int index = currentStep[i];
                    XR_GridSlotBase sl = slots[index] as GRIDSLOT;
                    // The out behaviour must be set before Hide, which reads it to get the out
                    // animation.
                    sl.GetSlotSymbol<XR_GridSlotSymbolBase>().revealOutAnimationBehaviour = revealOutAnimationBehaviour;
                    sl.Hide();
                }
                CT_Reels[revealStep].SetLoopStatus( true);
                CT_Reels[revealStep]?.StartSpining(spinSpeed, startDelay);
                OnRevealOutStep(revealStep, currentStep);
            }

            // Waits for all hide animations to finish, then for the configured out delay, before
            // raising the ended event.
            yield return waitSymbolsHiding;
            yield return WaitForSecondsCustom.Get(AbstractGameController.GetFloatSetting("Grid", "RevealOutEndDelay"));
            InvokeRevealSymbolsOutEndedEvent();
        }

        /// <summary>
        /// Raises OnRevealAppearStepStarted for subclasses; nothing in this class calls it.
        /// </summary>
        protected void InvokeOnStepRevealStarted(int step) => OnRevealAppearStepStarted?.Invoke(step);

        /// <summary>
        /// Hooks called once per column with the step index and its slot indices, after that
        /// column's symbols start appearing or hiding.
        /// </summary>
        protected virtual void OnRevealInStep(int stepsIndex, int[] steps) {}
        protected virtual void OnRevealOutStep(int stepsIndex, int[] steps) {}

        /// <summary>
        /// Subclasses can override this to change the in animation per spin. RevealIn_Routine
        /// assigns the result to each symbol just before it appears.
        /// </summary>
        protected virtual SlotSymbolAnimationBehaviour GetSlotAnimationInBehaviour()
        {
            return revealInAnimationBehaviour;
        }
    }
}
