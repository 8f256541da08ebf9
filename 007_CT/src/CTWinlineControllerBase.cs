/*
 * Coordinates all CT winlines as a group. When the wins are shown, every winning slot is focused
 * and triggered, and outside a bonus trigger the total prize is shown while prizeDirector plays.
 * The intro counts as running until shortly before that timeline ends, and afterwards the other
 * slots are refocused and moved back to the default layer. After the winlines are built, a frame
 * is kept only for the first winline that uses a slot, so no slot shows two frames. Pausing hides
 * every frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using _Core._Scripts.Utility;

namespace CT
{
    public abstract class CTWinlineControllerBase<GRIDSLOT, GRIDSLOTSYMBOL> : AbstractWinlinesController<CTWinlineModuleBase<GRIDSLOT, GRIDSLOTSYMBOL>, GRIDSLOT, CT_WinlineControllerData> 
        where GRIDSLOT : CT_GridSlotBase
        where GRIDSLOTSYMBOL : CT_GridSlotSymbolBase
    {
        [SerializeField] protected PlayableDirector prizeDirector;
        [SerializeField] protected TMP_Text prizeText;

        protected WaitWhile waitPrizeDirector;

        /// <summary>
        /// Slots that already have a visible frame. It is cleared and refilled on each build.
        /// </summary>
        private List<CT_GridSlotBase> framesSlotList = new List<CT_GridSlotBase>();

        protected const string defaultLayer = "Default";

        protected override void Awake()
        {
            base.Awake();
            
            waitPrizeDirector = new WaitWhile(() => prizeDirector.state == PlayState.Playing);
            prizeText.gameObject.SetActive(false);
        }
        
        protected override void OnShowWinlines()
        {
            base.OnShowWinlines();

            for (int i = 0; i < AllWinlineSlots.Count; i++)
            {
                AllWinlineSlots[i].SetFocused(true);
                AllWinlineSlots[i].TriggerAnimation();
            }

            // During a bonus trigger the prize text stays hidden and the prize timeline does not
            // play.
            if (Data.bonusTriggering)
            {
                prizeText.gameObject.SetActive(false);
            }
            else
            {
                prizeText.gameObject.SetActive(true);
        
                prizeText.text = PulltabsUtility.FormatCash(TotalPrize);
        
                prizeDirector.Play();
            }
        }

        protected override IEnumerator BeforeShowIntroWinlinesRoutine()
        {
            for (int i = 0; i < NonWinlineSlots.Count; i++)
            {
                NonWinlineSlots[i].SetFocused(false, true);
            }

            yield break;
        }

        protected override bool IntroIsRunning()
        {
            // A bonus trigger has no prize timeline, so the base check decides.
            if (Data.bonusTriggering)
            {
                return base.IntroIsRunning();
            }

            // The intro counts as done 0.2 s before the prize timeline ends. With a 2.0 s duration
            // it runs while time is at most 1.8.
            return prizeDirector.time <= prizeDirector.duration - 0.2;
        }

        protected override IEnumerator AfterShowIntroWinlinesRoutine()
        {
            // The other slots are focused again and moved back to the Default layer once the intro
            // is over.
            for (int i = 0; i < NonWinlineSlots.Count; i++)
            {
                NonWinlineSlots[i].SetFocused(true, true);
                NonWinlineSlots[i].SetLayer(defaultLayer);
            }

            prizeText.gameObject.SetActive(false);

            yield return null;
        }

        protected override IEnumerator SingleWinlineLoopRoutine(CTWinlineModuleBase<GRIDSLOT, GRIDSLOTSYMBOL> winlineModule)
        {
            yield return base.SingleWinlineLoopRoutine(winlineModule);
        }

        protected override IEnumerator BeforeLoopRoutine()
        {
            // A fixed half-second pause before the winline loop begins.
            yield return WaitForSecondsCustom.Get(0.5f);
        }

        protected override void OnEndWinlinesStarted()
        {
            base.OnEndWinlinesStarted();

            for (int i = 0; i < AllWinlineSlots.Count; i++)
            {
                AllWinlineSlots[i].SetFocused(true);
            }
        }

        protected override void OnEndWinlinesFinished()
        {
            base.OnEndWinlinesFinished();

            for (int i = 0; i < AllWinlineSlots.Count; i++)
            {
                AllWinlineSlots[i].SetFocused(true);
            }
        }

        protected override void OnWinlinesBuilded()
        {
            base.OnWinlinesBuilded();

            framesSlotList.Clear();

            for (int i = 0; i < Winlines.Count; i++)
            {
                // Frames are indexed like each winline's slots, so every winline needs at least as
                // many frames as winning slots.
                List<CT_FrameGridSlotBehaviour> slotFrames = Winlines[i].slotFrames;

                for (int j = 0; j < Winlines[i].WinlineSlots.Count; j++)
                {
                    CT_FrameGridSlotBehaviour slotFrame = slotFrames[j];

                    // A slot shared by several winlines keeps only the frame of the first winline
                    // in Winlines. Every later frame for it is deactivated.
                    if (framesSlotList.Contains(slotFrame.slotRef))
                    {
                        slotFrame.gameObject.SetActive(false);
                    }
                    else
                    {
                        framesSlotList.Add(slotFrame.slotRef);
                    }
                }
            }
        }

        protected override IEnumerator PauseWinlinesRoutine(bool animated)
        {
            // Every winline's frames are hidden at once; the animated argument is not read.
            foreach (var winlineModule in Winlines)
            {
                winlineModule.slotFrames.ForEach(slotFrame => slotFrame.SetVisible(false));
            }
            
            yield break;
        }
    }
}
