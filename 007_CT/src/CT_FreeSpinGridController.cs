/*
 * Runs the free-spin bonus grid as a CT_Grid. Reveal_Routine hides the symbols and spins the reels
 * in RevealOut_Routine, sets the new symbols, and lands them in RevealIn_Routine between the
 * grid's before and after hooks. When the free-spin controller reports a respin, both stages start
 * at reveal step 2, so steps 0 and 1 keep their symbols while the rest spin, under an anticipation
 * animator, with non-special symbols darkened. Coroutines run from outside play the extra-spin
 * highlight and turn the third reel into wilds, and SetGridToSpecificSpin jumps the slots straight
 * to a stored play, cutting off a running reveal.
 */
using System.Collections;
using System.Collections.Generic;
using _Core._Scripts.Utility;
using DG.Tweening;
using UnityEngine;

namespace CT
{
    public class CT_FreeSpinGridController : CT_Grid
    {
        [Header("General")]
        [SerializeField] private CT_FreeSpinController freeSpinController;
        /// <summary>
        /// Shown and enabled only during a respin, through SetGridAnticipationStatus; may be left
        /// unassigned.
        /// </summary>
        [SerializeField] private Animator gridAnticipation;
        
        [Header("Grid GOs")]
        [SerializeField] private GameObject slotParentGO;
        [SerializeField] private GameObject reelGO;
        
        [Header("Time Configs")]
        [SerializeField] private float stackWildStartDelay;
        [SerializeField] private float spinDurationOnReSpin;
        [SerializeField] private float shakeDuration;
        [SerializeField] private float waitForTigerToHitReel;
        [SerializeField] private float tigerHitReelAnimDuration;
        [SerializeField] private float waitForExtraSpinAnimtionToComplete;
        [SerializeField] private float waitForGridToRevealOnReSpin;
        
        [Header("Audio")]
        [SerializeField] private CustomAudioClip extraSpinWinAudioClip;
        [SerializeField] private CustomAudioClip reSpinAudioClip;
        [SerializeField] private CustomAudioClip specialSymbolLandAudioClip;

        protected override void Start()
        {
            // The anticipation overlay is hidden before base initialisation runs.
            SetGridAnticipationStatus(false);
            
            base.Start();
        }

        /// <summary>
        /// Passes the free-spin flag to every reel so each one can choose its blur sprites.
        /// </summary>
        public void SetBlurSprites(bool isFreeSpin)
        {
            foreach (CT_Reel reel in CT_Reels)
            {
                reel.SetBlurSprites(isFreeSpin);
            }
        }
        
        /// <summary>
        /// Puts the slots straight onto play dataIndex of the free-play data. If a reveal is still
        /// running and this is not the first play, the reels stop looping, the spin audio stops,
        /// the respin overlay is hidden, and the reveal coroutine is stopped and ended, so it
        /// cannot later overwrite the symbols. The play's symbols follow slotsList order and need
        /// at least as many entries.
        /// </summary>
        public void SetGridToSpecificSpin(CT_FreeplaysData data, int dataIndex)
        {
            if (data == null)
            {
                Debug.LogError("[CT_FreeBonus] Freeplay data is null for FreeSpin feature.");

                return;
            }

            if (revealRoutine != null && dataIndex != 0)
            {
                if (CT_Reels is { Length: > 0 })
                {
                    foreach (CT_Reel reel in CT_Reels)
                    {
                        reel.SetLoopStatus(false);
                    }
                }

                Singleton<SoundManager>.Instance.StopSource(m_AudioPool);

                if (IsReSpin())
                {
                    SetGridAnticipationStatus(false);
                }
                
                StopCoroutine(revealRoutine);

                EndReveal();
            }
            
            var playData = data.plays[dataIndex];

            for (var i = 0; i < slotsList.Count; i++)
            {
                var slot = slotsList[i] as CT_GridSlot;
                slot.ResetAnimation();
                slot.SetSymbol(playData.symbols[i]);
                slot.ShowPrize(0);
            }
        }

        /// <summary>
        /// Lights every slot holding the given symbol and darkens the rest while the tiger roars;
        /// after waitForExtraSpinAnimtionToComplete seconds the lit slots reset, the others
        /// undarken and the tiger returns to idle.
        /// </summary>
        public IEnumerator HandleExtraSpin(SymbolType type)
        {
            extraSpinWinAudioClip?.Play();
            
            foreach (var slot in slotsList)
            {
                if (slot.Symbol == type)
                {
                    slot.TriggerAnimation();
                }
                else
                {
                    slot.Darken();
                }
            }
            
            CharacterAnimationManager.SetTigerAnimOnLoop(TigerAnimationState.ROAR);
            
            yield return new WaitForSeconds(waitForExtraSpinAnimtionToComplete);
            
            foreach (var slot in slotsList)
            {
                if (slot.Symbol == type)
                {
                    slot.ResetAnimation();
                }
                else
                {
                    slot.Darken(false);
                }
            }
            
            CharacterAnimationManager.SetTigerAnimOnLoop(TigerAnimationState.IDLE);
        }
        
        /// <summary>
        /// The third reel's slots are whitened; after stackWildStartDelay the tiger plays its hit,
        /// and waitForTigerToHitReel later the grid shakes and those slots become WILD in the same
        /// frame. The coroutine ends tigerHitReelAnimDuration after that, with the tiger idle.
        /// </summary>
        public IEnumerator StartStackingWild()
        {
            for (var i = 0; i < freeSpinController.ThirdReelSlotIndex.Length; i++)
            {
                var index = freeSpinController.ThirdReelSlotIndex[i];
                (slotsList[index] as CT_GridSlot).SetColorWhite();
            }

            yield return new WaitForSeconds(stackWildStartDelay);

            CharacterAnimationManager.SetTigerAnimOnLoop(TigerAnimationState.HIT);
            
            yield return new WaitForSeconds(waitForTigerToHitReel);

            // DOTween shake with strength 1, vibrato 10, randomness 90, no snapping and fade-out
            // over shakeDuration; the coroutine does not wait for it.
            slotParentGO.transform.DOShakePosition(shakeDuration, 1, 10, 90, false, true);
            reelGO.transform.DOShakePosition(shakeDuration, 1, 10, 90, false, true);
            
            for (var i = 0; i < freeSpinController.ThirdReelSlotIndex.Length; i++)
            {
                var index = freeSpinController.ThirdReelSlotIndex[i];
                (slotsList[index] as CT_GridSlot).SetSymbol(SymbolType.WILD);
            }

            yield return new WaitForSeconds(tigerHitReelAnimDuration);
            
            CharacterAnimationManager.SetTigerAnimOnLoop(TigerAnimationState.IDLE);
        }

        /// <summary>
        /// When currentData is null the routine stops after the reveal out, without setting symbols
        /// or calling EndReveal.
        /// </summary>
        protected override IEnumerator Reveal_Routine()
        {
            yield return BeforeRevealOutRoutine?.Invoke();

            yield return RevealOut_Routine();

            if (currentData != null)
            {
                SetSymbols(currentData.symbols);

                yield return BeforeRevealInRoutine?.Invoke();

                yield return RevealIn_Routine();

                yield return AfterRevealInRoutine?.Invoke();

                float revealEndDelay = AbstractGameController.GetFloatSetting("Grid", "RevealEndDelay");

                yield return WaitForSecondsCustom.Get(revealEndDelay, true);
                
                EndReveal();
            }
        }

        protected override IEnumerator RevealOut_Routine()
        {
            m_AudioPool = Singleton<SoundManager>.Instance.PlayTimeline(m_ReelSpinSFX, EAudioType.SFX);
            freeSpinController.FadeBGM(TARGET_LOW_VOLUME);
            
            InvokeRevealSymbolsOutStartedEvent();
            
            // A respin starts at step 2, so the slots of steps 0 and 1 stay visible and their
            // reels do not spin; with five steps, for example, a respin spins reels 2, 3 and 4.
            var isReSpin = IsReSpin();
            var revealSteps = defaultRevealSlotSteps.Length;
            var startStep = isReSpin ? 2 : 0;
            
            if (isReSpin)
            {
                SetGridAnticipationStatus(true);
                // Before anything spins, the anticipation overlay and respin audio start and every
                // slot without the special symbol is darkened.
                SetSlotsDarkOnReSpin();
            }

            for (var revealStep = startStep; revealStep < revealSteps; revealStep++)
            {
                var currentStep = defaultRevealSlotSteps[revealStep];
                for (var slotStep = 0; slotStep < currentStep.Length; slotStep++)
                {
                    var slotIndex = currentStep[slotStep];
                    var slot = slotsList[slotIndex] as CT_GridSlot;
                    slot.GetSlotSymbol<CT_GridSlotSymbolBase>().revealOutAnimationBehaviour = revealOutAnimationBehaviour;
                    slot.ResetSortingOrder();
                    slot.Hide();
                }

                // Reels are indexed by reveal step, so a non-empty CT_Reels needs at least one
                // entry per step.
                if (CT_Reels is { Length: > 0 })
                {
                    CT_Reels[revealStep].SetLoopStatus(true);
                    CT_Reels[revealStep].StartSpining(spinSpeed, startDelay);
                }

                OnRevealOutStep(revealStep, currentStep);
            }

            // Waits for the hide animations and then the configured delay before reporting that
            // the symbols are out.
            yield return waitSymbolsHiding;
            
            float revealOutEndDelat = AbstractGameController.GetFloatSetting("Grid", "RevealOutEndDelay");
            
            yield return WaitForSecondsCustom.Get(revealOutEndDelat, true);
            
            InvokeRevealSymbolsOutEndedEvent();
        }

        protected override IEnumerator RevealIn_Routine()
        {
            InvokeRevealSymbolsInStartedEvent();
            
            var isReSpin = IsReSpin();
            var revealSteps = defaultRevealSlotSteps.Length;
            var startStep = 0;
            var specialSlotsInWinlines = new List<int>();

            // A respin lands all remaining steps at once: after spinDurationOnReSpin every reel
            // stops looping together, with no per-column wait.
            if (isReSpin)
            {
                startStep = 2;
                
                // Collected before landing so that special symbols on a winline stay lit and
                // silent.
                specialSlotsInWinlines = GetSpecialSlotsInWinlines();
                yield return new WaitForSeconds(spinDurationOnReSpin);

                if (CT_Reels is { Length: > 0 })
                {
                    foreach (CT_Reel reel in CT_Reels)
                    {
                        reel.SetLoopStatus(false);
                    }
                }

                // Holds each landed slot once, so OnRevealInStep receives all of them in a single
                // call.
                var revealedSlots = new List<int>();
                
                for (var revealStep = startStep; revealStep < revealSteps; revealStep++)
                {
                    var currentStep = defaultRevealSlotSteps[revealStep];
                    foreach (var slotIndex in currentStep)
                    {
                        if (!revealedSlots.Contains(slotIndex))
                        {
                            revealedSlots.Add(slotIndex);
                        }
                        
                        var slot = slotsList[slotIndex] as CT_GridSlot;
                        slot.GetSlotSymbol<CT_GridSlotSymbolBase>().revealInAnimationBehaviour = revealInAnimationBehaviour;
                        slot.ShowPrize(0);
                        slot.Appear(false);
                
                        if (slot.Symbol == SymbolType.WILD)
                        {
                            PlaySymbolLandingAudioClip(slot.Symbol);
                        }
                        
                        // Non-special slots are darkened; a special symbol on no winline plays its
                        // landing audio and is darkened too, while one on a winline keeps its
                        // normal look.
                        if (slot.Symbol != freeSpinController.SpecialSymbol)
                        {
                            slot.Darken();
                        }
                        else
                        {
                            if (specialSlotsInWinlines == null || !specialSlotsInWinlines.Contains(slotIndex))
                            {
                                specialSymbolLandAudioClip?.Play();
                                slot.Darken();
                            }
                        }
                    }
                    
                    // The clip name carries the step number, for example CT_reel_stop_3 for step
                    // 3.
                    Singleton<SoundManager>.Instance.PlaySingle($"CT_reel_stop_{revealStep}");
                }
                
                // Reported once, under the first respin step, with every slot landed in the
                // respin.
                OnRevealInStep(startStep, revealedSlots.ToArray());

                yield return waitSymbolsAppearing;
                
                Singleton<SoundManager>.Instance.StopSource(m_AudioPool);
                
                // The landed respin grid is held for waitForGridToRevealOnReSpin seconds before
                // the overlay hides and the music returns to full volume.
                yield return new WaitForSeconds(waitForGridToRevealOnReSpin);
                
                SetGridAnticipationStatus(false);
                
                freeSpinController.FadeBGM(1f);
                
                InvokeRevealSymbolsInEndedEvent();
                
                yield break;
            }
            
            // Normal spin: one reel stops per step, with an optional reelDelay before its slots
            // appear and the column interval after each step.
            for (var revealStep = startStep; revealStep < revealSteps; revealStep++)
            {
                var currentStep =  defaultRevealSlotSteps[revealStep];

                if (CT_Reels is { Length: > 0 })
                {
                    CT_Reels[revealStep].SetLoopStatus(false);
                }
                
                if (reelDelay > 0f)
                {
                    yield return new WaitForSeconds(reelDelay);
                }

                for (var slotStep = 0; slotStep < currentStep.Length; slotStep++)
                {
                    var slotIndex = currentStep[slotStep];
                    var slot = slotsList[slotIndex] as CT_GridSlot;
                    slot.GetSlotSymbol<CT_GridSlotSymbolBase>().revealInAnimationBehaviour = revealInAnimationBehaviour;
                    slot.ShowPrize(value: 0);
                    slot.Appear(false);
                    
                    if (slot.Symbol == freeSpinController.SpecialSymbol)
                    {
                        specialSymbolLandAudioClip?.Play();
                    }
                }

                OnRevealInStep(revealStep, currentStep);
                
                yield return WaitForSecondsCustom.Get(GetRevealInColumnInterval(), true);
            }

            yield return waitSymbolsAppearing;
            
            Singleton<SoundManager>.Instance.StopSource(m_AudioPool);

            freeSpinController.FadeBGM(1f);
            
            InvokeRevealSymbolsInEndedEvent();
        }

        /// <summary>
        /// Gathers the slot indexes on current winlines whose symbol in the current data is the
        /// special symbol. Negative indexes, indexes past the symbols array and a missing symbols
        /// array are skipped, and a slot on two winlines is added twice. The result is never null
        /// and is empty when the data is not CT_GridData or has no winlines.
        /// </summary>
        private List<int> GetSpecialSlotsInWinlines()
        {
            List<int> specialSlotsInWinlines = null;
            specialSlotsInWinlines = new List<int>();

            var ctData = currentData as CT_GridData;
            if (ctData?.winlinesData != null)
            {
                foreach (var winlineData in ctData.winlinesData)
                {
                    if (winlineData.slotIndexes is { Count: > 0 })
                    {
                        foreach (var slotIndex in winlineData.slotIndexes)
                        {
                            if (slotIndex < 0)
                            {
                                continue;
                            }

                            // With symbols null the comparison against a null length is false, so
                            // the slot is skipped.
                            if (slotIndex < ctData.symbols?.Length &&
                                ctData.symbols[slotIndex] == freeSpinController.SpecialSymbol)
                            {
                                specialSlotsInWinlines.Add(slotIndex);
                            }
                        }
                    }
                }
            }

            return specialSlotsInWinlines;
        }

        /// <summary>
        /// Does nothing, not even the audio, when no animator is assigned; enabling also plays the
        /// respin clip.
        /// </summary>
        private void SetGridAnticipationStatus(bool enable)
        {
            if (gridAnticipation != null)
            {
                gridAnticipation.gameObject.SetActive(enable);
                gridAnticipation.enabled = enable;

                if (enable)
                {
                    reSpinAudioClip?.Play();       
                }
            }
        }

        private void SetSlotsDarkOnReSpin()
        {
            foreach (var slot in slotsList)
            {
                if (slot.Symbol != freeSpinController.SpecialSymbol)
                {
                    slot.Darken();
                }
            }
        }
        
        /// <summary>
        /// Read again on each call, so each reveal stage uses the flag as it is when that stage
        /// starts.
        /// </summary>
        private bool IsReSpin()
        {
            return freeSpinController.IsReSpin;
        }
    }
}
