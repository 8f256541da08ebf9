/*
 * Adjusts base-game win line display. Each single winline loop ends with a configurable pause.
 * Ending the win lines also stops the line coroutine and moves a playing prize timeline to its
 * last frame. After the intro, the controller waits for the prize timeline unless the data flags a
 * bonus trigger.
 */
using System.Collections;
using System.Collections.Generic;
using _Core._Scripts.Utility;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Serialization;
using WaitForSecondsCustom = _Core._Scripts.Utility.WaitForSecondsCustom;

namespace XR
{
    public sealed class XRWinlineController : XRWinlineControllerBase<XR_GridSlotBase, XR_GridSlotSymbol>
    {
	    [Header("Animation Timing")] 
		[SerializeField] private float singleWinlineLoopEndDelay = .15f;

		protected override void OnEndWinlinesStarted()
        {
	        base.OnEndWinlinesStarted();
	        coroutineHandler.StopCoroutine(showWinlinesCoroutine);

	        if (prizeDirector.state == PlayState.Playing)
	        {
		        // Jumping to the duration and evaluating before Stop shows the timeline's final
		        // frame instead of cutting it mid-animation.
		        prizeDirector.time = prizeDirector.duration;
		        prizeDirector.Evaluate();
		        prizeDirector.Stop();
	        }
        }

        protected override IEnumerator SingleWinlineLoopRoutine(XRWinlineModuleBase<XR_GridSlotBase, XR_GridSlotSymbol> winlineModule)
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

            if(!Data.bonusTriggering){
	            yield return waitPrizeDirector;
            }
        }
    }
}
