/*
 * Adjusts shared winline timing for this game. Ending the winlines stops the show routine and, if
 * the prize timeline is still playing, jumps it to its last frame before stopping. Each
 * single-winline loop is followed by a configurable pause, and after the intro winlines the prize
 * timeline is waited on only when no bonus is triggering.
 */
using System.Collections;
using ScriptsSharedByGames;
using _Core._Scripts.Utility;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;

namespace Games.ZR._Scripts
{
    public sealed class ZRWinlineController : ZRWinlineControllerBase<ZRGridSlotBase, ZRGridSlotSymbol>
    {
        [Header("Animation Timing")] 
        [SerializeField] private float singleWinlineLoopEndDelay = 0.15f;

        protected override void OnEndWinlinesStarted()
        {
            base.OnEndWinlinesStarted();
            coroutineHandler.StopCoroutine(showWinlinesCoroutine);
            if (prizeDirector.state == PlayState.Playing)
            {
                // Setting time to the duration and evaluating applies the timeline's final state
                // before it stops, rather than leaving it mid-animation.
                prizeDirector.time = prizeDirector.duration;
                prizeDirector.Evaluate();
                prizeDirector.Stop();
            }
        }

        protected override IEnumerator SingleWinlineLoopRoutine(ZRWinlineModuleBase<ZRGridSlotBase, ZRGridSlotSymbol> winlineModule)
        {
            yield return base.SingleWinlineLoopRoutine(winlineModule);
            // Example: with the default 0.15, each winline in the loop holds 0.15 s longer after
            // the base routine ends.
            yield return WaitForSecondsCustom.Get(singleWinlineLoopEndDelay);
        }

        protected override IEnumerator BeforeShowIntroWinlinesRoutine()
        {
            yield return base.BeforeShowIntroWinlinesRoutine();
        }
        

        protected override IEnumerator AfterShowIntroWinlinesRoutine()
        {
            yield return base.AfterShowIntroWinlinesRoutine();
            // When a bonus is triggering, control moves on without waiting for the prize timeline.
            if (!Data.bonusTriggering)
                yield return waitPrizeDirector;
        }
        
    }
}
