/*
 * Game-specific winline controller. When winlines end, it stops the winline coroutine and jumps
 * the prize timeline to its end. Each single winline loop gets a short trailing pause. After the
 * intro winlines, it waits for the prize timeline unless a bonus is triggering.
 */
using System.Collections;
using _Core._Scripts.Utility;
using UnityEngine;
using UnityEngine.Playables;

namespace CT
{
    public sealed class CTWinlineController : CTWinlineControllerBase<CT_GridSlotBase, CT_GridSlotSymbol>
    {
        [Header("Animation Timing")]
        [SerializeField] private float singleWinlineLoopEndDelay = 0.15f;
        protected override void OnEndWinlinesStarted()
        {
            base.OnEndWinlinesStarted();
            
            //Hande prize sequence 
            coroutineHandler.StopCoroutine(showWinlinesCoroutine);
            // Setting time to duration and evaluating before Stop applies the timeline's final
            // frame, so the prize presentation ends in its finished state rather than
            // mid-animation.
            if (prizeDirector.state == PlayState.Playing)
            {
                prizeDirector.time = prizeDirector.duration;
                prizeDirector.Evaluate();
                prizeDirector.Stop();
            }
        }

        protected override IEnumerator SingleWinlineLoopRoutine(CTWinlineModuleBase<CT_GridSlotBase, CT_GridSlotSymbol> winlineModule)
        {
            yield return base.SingleWinlineLoopRoutine(winlineModule);
            yield return WaitForSecondsCustom.Get(singleWinlineLoopEndDelay);
        }

        protected override IEnumerator BeforeShowIntroWinlinesRoutine()
        {
            yield return base.BeforeShowIntroWinlinesRoutine();
        }

        protected override IEnumerator AfterShowIntroWinlinesRoutine()
        {
            yield return base.AfterShowIntroWinlinesRoutine();
            if (!Data.bonusTriggering)
            {
                yield return waitPrizeDirector;
            }
        }
    }

}
