/*
 * Winline presentation for this game. Showing the lines lights the cabinet and, unless a bonus is
 * triggering, plays the prize director with the total prize. The intro unfocuses slots outside the
 * winlines and refocuses them when it ends. The ending refocuses all winline slots. Once the
 * winlines are built, only one frame per slot stays active, and pausing hides every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using TMPro;
using _Core._Scripts.Utility;

namespace Games.ZR._Scripts
{
    public abstract class ZRWinlineControllerBase<GRIDSLOT,GRIDSLOTSYMBOL> : AbstractWinlinesController<ZRWinlineModuleBase<GRIDSLOT,GRIDSLOTSYMBOL>, GRIDSLOT, ZRWinlineControllerData>
                                          where GRIDSLOT : ZRGridSlotBase
                                          where GRIDSLOTSYMBOL : ZRGridSlotSymbolBase
    {
        [SerializeField]
        protected PlayableDirector prizeDirector;
        [SerializeField]
        protected TMP_Text prizeText;

        protected WaitWhile waitPrizeDirector;

        protected const string backgroundLayer = "Background";
        protected const string defaultLayer = "Default";

        private readonly List<ZRGridSlotBase> framesSlotList = new();

        protected override void Awake()
        {
            base.Awake();
            // Built once in Awake; it holds for as long as the prize director is playing.
            waitPrizeDirector = new WaitWhile(() => prizeDirector.state == PlayState.Playing);
            if (prizeText != null)
            {
                // The prize text stays hidden until OnShowWinlines shows a win.
                prizeText.gameObject.SetActive(false);
            }
        }

        #region WINLINE_SHOW
        protected override void OnShowWinlines()
        {
            Singleton<AbstractGameLayout>.Instance.cabinetLightController.Play("Line_Win");
            base.OnShowWinlines();

            // Wins that trigger a bonus show no prize counter, and the director does not play.
            if (Data.bonusTriggering)
            {
                prizeText.gameObject.SetActive(false);
                return;
            }
            prizeText.gameObject.SetActive(true);
            prizeText.text = PulltabsUtility.FormatCash(TotalPrize);
            prizeDirector.Play();
        }

        protected override IEnumerator BeforeShowIntroWinlinesRoutine()
        {
            for (int i = 0; i < NonWinlineSlots.Count; i++)
            {
                // Pairs with AfterShowIntroWinlinesRoutine, which passes true to the same slots.
                // Changing one of these calls means changing the other.
                NonWinlineSlots[i].SetFocused(false,true);
            }
            yield break;
        }

        protected override bool IntroIsRunning()
        {
            if (Data.bonusTriggering)
            {
                return base.IntroIsRunning();
            }
            // Outside bonuses, the intro counts as running until 0.2 s before the prize director
            // ends. For example, a 2.0 s director counts as running while its time is 1.8 s or
            // less.
            return prizeDirector.time <= prizeDirector.duration - 0.2;
        }
        #endregion

        #region WINE_LINE_HIDE
        protected override IEnumerator AfterShowIntroWinlinesRoutine()
        {
            for (int i = 0; i < NonWinlineSlots.Count; i++)
            {
                NonWinlineSlots[i].SetFocused(true,true);
            }
            prizeText.gameObject.SetActive(false);
            yield return null;
        }
        #endregion

        #region WINLINE_LOOP
        protected override IEnumerator SingleWinlineLoopRoutine(ZRWinlineModuleBase<GRIDSLOT,GRIDSLOTSYMBOL> winlineModule)
        {
            yield return base.SingleWinlineLoopRoutine(winlineModule);
        }
        #endregion

        #region WINLINE_TRIGGERED
        protected override IEnumerator BeforeLoopRoutine()
        {
            // A fixed half-second pause before the winline loop starts.
            yield return WaitForSecondsCustom.Get(0.5f);
        }
        #endregion

        #region ~WINLINES AFTER ALL
        protected override void OnEndWinlinesStarted()
        {
            base.OnEndWinlinesStarted();
            // Winline slots are refocused both when the ending starts and when it finishes.
            for(int i = 0; i < AllWinlineSlots.Count; i++)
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
        #endregion

        protected override void OnWinlinesBuilded()
        {
            base.OnWinlinesBuilded();

            // Rebuilt on each build, so slots from an earlier result are not counted.
            framesSlotList.Clear();

            for (int i = 0; i < Winlines.Count; i++)
            {
                var frames = Winlines[i].slotFrames;
                for (int j = 0; j < Winlines[i].WinlineSlots.Count; j++)
                {
                    // Assumes slotFrames has at least as many entries as WinlineSlots, matched by
                    // index.
                    var eachFrame = frames[j];
                    if (framesSlotList.Contains(eachFrame.slotRef))
                    {
                        eachFrame.gameObject.SetActive(false);
                    }
                    else
                    {
                        framesSlotList.Add(eachFrame.slotRef);
                    }
                }
            }
        }

        /// <summary>
        /// Hides every frame at once, whether or not animated is true.
        /// </summary>
        protected override IEnumerator PauseWinlinesRoutine(bool animated)
        {
            foreach (var alpha in Winlines)
            {
                alpha.slotFrames.ForEach((ZRFrameGridSlotBehaviour slotFrame) =>
                {
                    slotFrame.SetVisible(false);
                });
            }
            yield break;
        }
    }
}
