/*
 * Runs the big, super and mega win celebration as a chain of coroutines. CelebrateCore_Routine
 * calls GrowingWinStart, SetGrowingLevel, BeforeGrowingWinRollup and GrowingWinEnd in order, while
 * RollupAnimRoutine counts the prize text up and raises the level when a wager-multiple tier is
 * crossed. Each level change goes through LevelWillChange, which pauses the rollup, swaps the
 * Spine popups held in levelData and ramps the speed back up. The shared isLevelChanging flag
 * makes GrowingWinEnd wait for that swap to finish. Post-processing volume weights and the main
 * canvas alpha fade in and out together, and while a bonus is playing the prize text is hidden and
 * canvas input stays off.
 */
using DG.Tweening;
using JazzDev.Easing;
using JazzDev.Pool;
using Spine;
using Spine.Unity;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using _Core._Scripts.Utility;

namespace XR
{
    public class XR_GrowingWin : GrowingWinBase
    {
        public event Action OnGrowingWinEndFadeStarted;

        [Header("DE REFERENCES")]
        [SerializeField]
        private GrowingWinLevelSpineData[] levelData;
        [SerializeField]
        private CanvasGroup mainCanvasGroup;
        [SerializeField]
        private CanvasGroup skipButtonCanvasGroup;
        [SerializeField]
        private Transform popupRoot;
        [SerializeField]
        protected CustomAudioClip coinsLoopSfx;
        [SerializeField]
        private Volume[] postEffects;

        [SerializeField]
        private SkeletonAnimation bgCharacterVideo;

        /// <summary>
        /// Win tiers as multiples of the current wager, with index 0 as the first growing-win level
        /// and 1 and 2 as the next. GetBigWinLevel, RollupAnimRoutine and LevelWillChange all index
        /// it by level.
        /// </summary>
        private int[] BetMultiplierTiers = {15, 60, 100};

        protected override void Skip() 
        {
            base.Skip();

            // Snap to prize
            isLevelChanging = false;
            // Lerp with t of 1 yields prize itself, so skipping snaps the scale update to the
            // final amount relative to maxPrize. Clearing isLevelChanging just before releases the
            // wait in GrowingWinEnd.
            var lerpTime = Mathf.Lerp(0, prize, 1);
            OnRollupUpdate(1, Mathf.InverseLerp(0, maxPrize, lerpTime));
        }

        protected override float skipButtonAlpha
        {
            get => skipButtonCanvasGroup.alpha;
            set => skipButtonCanvasGroup.alpha = value;
        }

        protected JazzDev.Pool.AudioPoolObject coinsSfxTimeline;
        protected JazzDev.Pool.AudioPoolObject winSfxTimeline;

        protected override void Awake()
        {
            base.Awake();

            mainCanvasGroup.alpha = 0;
            mainCanvasGroup.interactable = false;
            mainCanvasGroup.blocksRaycasts = false;
            
            // Created once and reused by GrowingWinEnd, it keeps waiting for as long as a level
            // transition started in LevelWillChange is in progress.
            waitWhileLevelChanging = new WaitWhile(() => isLevelChanging);

            // Set all Post-Fx layers off
            foreach (var volume in postEffects)
            {
                // Volumes start at zero weight, then GrowingWinStart fades them in and
                // GrowingWinEnd fades them back out, together with the main canvas alpha.
                volume.weight = 0;
            }
        }

        protected override void Start()
        {
            base.Start();

            trackSequence = new SoundManager.TrackSequencePlayer(new[] { growingWinLvl1Loop, growingWinLv2Loop, growingWinLv3Loop }, 0, false, SoundManager.ESequenceType.RANDOM);

            // Disable all growing win logos
            for (var i = 0; i < levelData.Length; i++)
            {
                levelData[i].SetEnable(false);
            }
        }

        private Coroutine rollupRampSpeedCoroutine;
        private WaitWhile waitWhileLevelChanging;
        private bool isLevelChanging;
        protected int maxPrize; // Highest pay amount in current paytable

        protected override void SetGrowingLevel(int level)
        {
            //Little workaround to properly stop the rollup up sfx. This is necessary in Edge when CelebrateCore breaks as it can't properly play and immediately stop the loop
            Singleton<SoundManager>.Instance.StopSource(winSfxTimeline);

            // Level 0 plays the big-win clip and 1 the super-win clip, while any other value,
            // including higher ones, plays the mega-win clip.
            if (level == 0)
            {
                winSfxTimeline = Singleton<SoundManager>.Instance.PlayTimeline(bigWinSfx, EAudioType.FX2D);
            }
            else if (level == 1)
            {
                winSfxTimeline = Singleton<SoundManager>.Instance.PlayTimeline(superWinSfx, EAudioType.FX2D);
            }
            else
            {
                winSfxTimeline = Singleton<SoundManager>.Instance.PlayTimeline(megaWinSfx, EAudioType.FX2D);
            }
        }

        protected override IEnumerator CelebrateCore_Routine(int index, int prize)
        {
            // Index is one-based here, so index 1 maps to level 0. currentLevel then indexes
            // levelData and selects the level sound.
            currentLevel = index - 1;
            prizeText.text = prize.FormatCash();
            ToogleSkipButtonContext(false);

            // GrowingWinStart has to run before the rollup, because it loads maxPrize, which
            // RollupAnimRoutine and OnRollupUpdate measure the prize against.
            yield return GrowingWinStart();


            SetGrowingLevel(currentLevel);

            yield return BeforeGrowingWinRollup();

            var coinsLoopTimeline = Singleton<SoundManager>.Instance.PlayTimeline(coinsLoop);
            Singleton<SoundManager>.Instance.StopSource(coinsLoopTimeline);

            ToogleSkipButtonContext(false);

            // The level sound started by SetGrowingLevel is stopped once the rollup stage is over.
            Singleton<SoundManager>.Instance.StopSource(winSfxTimeline);

            // Fades the skip button out over one second in parallel, while GrowingWinEnd proceeds.
            StartCoroutine(CoroutineUtility.FloatRoutine(AnimRoutineConfigFloat.Get(1, 0, 1), Interpolator.Get(EaseStyle.ExpoOut), onUpdate =>
            {
                skipButtonAlpha = onUpdate.value;
            }));

            yield return GrowingWinEnd();
        }

        protected override void OnRollupUpdate(float rollupNormalizedLerpTime, float relativePrizeLerpTime)
        {
            base.OnRollupUpdate(rollupNormalizedLerpTime, relativePrizeLerpTime);
            
            var defaultPrizeScale = Vector3.one;
            var targetPrizeScale = defaultPrizeScale * 1.3f;
            // Scale grows from 1 to 1.3 as the shown prize nears maxPrize, plus a ping-pong wobble
            // of up to 0.025. For example, at relativePrizeLerpTime 0.5 the lerp gives 1.15 and
            // PingPong(0.5, 0.025) gives 0, since 0.5 is a whole number of 0.05 cycles, so the
            // scale is 1.15 on every axis.
            var scaleWeight = Vector3.LerpUnclamped(defaultPrizeScale, targetPrizeScale, relativePrizeLerpTime);
            var pingPongBounceMagnitude = 0.025f;

            prizeText.transform.localScale = 
                scaleWeight 
                + Vector3.one
                * Mathf.PingPong(relativePrizeLerpTime, pingPongBounceMagnitude);
        }

        protected override void LevelWillChange(int newLevel, AnimRoutine rollupAnimRoutine)
        {
            // Stays true until the new level's speed ramp completes, and GrowingWinEnd waits on
            // this flag.
            isLevelChanging = true;

            // Cancels a speed ramp left over from an earlier level change, so two ramps never
            // write the rollup speed at once.
            rollupCoroutineHandler.StopCoroutine(rollupRampSpeedCoroutine);

            // The text jumps to the new tier's threshold while the rollup is paused. For example,
            // tier 1 with a wager of 100 shows 60 * 100 = 6000 formatted as cash.
            prizeText.text = (BetMultiplierTiers[newLevel] * Singleton<AbstractGameController>.Instance.CurrentWager).FormatCash();

            var startSpeed = 0f;
            // Speed 0 freezes the rollup routine until the popups have swapped.
            rollupAnimRoutine.speed = startSpeed;

            // Chains the popups: the previous level's outro starts, its callback fires after 0.15
            // s and the new level's intro plays, with false leaving the old skeleton enabled. Only
            // when the new intro completes is the base class told of the change and the speed
            // ramped from 0 to 1 over one second.
            rollupCoroutineHandler.StartCoroutine(levelData[newLevel - 1].EndPopup(() => 
                { 
                    rollupCoroutineHandler.StartCoroutine(levelData[newLevel].StartPopup(() =>
                        {
                            base.LevelWillChange(newLevel, rollupAnimRoutine);
                            rollupRampSpeedCoroutine = rollupCoroutineHandler.StartCoroutine(CoroutineUtility.FloatRoutine(AnimRoutineConfigFloat.Get(startSpeed, 1, 1), Interpolator.Get(EaseStyle.SineOut), onUpdate =>
                            {
                                rollupAnimRoutine.speed = onUpdate.value;
                            }, onComplete: () => 
                                {
                                    isLevelChanging = false;
                                }));
                        }));
                }, false));
        }

        private bool IsBonusPlaying()
        {
            return XR_BonusBase.IsPlaying;
        }

        protected override IEnumerator GrowingWinStart()
        {
            var xrController = Singleton<AbstractGameController>.InstanceAs<XRGameController>();
            // The paytable's highest prize becomes the upper end for rollup time and prize text
            // scaling.
            maxPrize = xrController.ServerData.GetCurrentPaytable().GetHighestPrizeValue();

            for (var i = 0; i < levelData.Length; i++)
            {
                levelData[i].SetEnable(false);
            }

            popupRoot.transform.localScale = UnityEngine.Vector3.one;

            // Not awaited, so the popup intro runs alongside the fade-in below.
            StartCoroutine(this.levelData[currentLevel].StartPopup());

            prizeText.transform.localScale = UnityEngine.Vector3.one;
            if (!IsBonusPlaying())
            {
                prizeText.canvasRenderer.SetAlpha(1);
            }

            Singleton<AbstractGameLayout>.Instance.cabinetLightController.Play("GrowingWin");

            // Transition all Post-Fx layers on
            yield return CoroutineUtility.FloatRoutine(0,1,1,EaseStyle.ExpoOut, (onUpdate) => {
                var newWeight = onUpdate.value;

                foreach (var volume in postEffects)
                {
                    volume.weight = newWeight;
                }

                mainCanvasGroup.alpha = newWeight;
            });

            // While a bonus is playing the celebration stays visual only, with no prize text and
            // no input through the canvas.
            if (IsBonusPlaying())
            {
                prizeText.gameObject.SetActive(false);
                mainCanvasGroup.interactable = false;
                mainCanvasGroup.blocksRaycasts = false;
            }
            else
            {
                prizeText.gameObject.SetActive(true);
                mainCanvasGroup.interactable = true;
                mainCanvasGroup.blocksRaycasts = true;
            }
        }

        protected override IEnumerator BeforeGrowingWinRollup()
        {
            // The skip button fades in over 0.25 s and is enabled only when that fade completes.
            StartCoroutine(CoroutineUtility.FloatRoutine(AnimRoutineConfigFloat.Get(0, 1, 0.25f), Interpolator.Get(EaseStyle.ExpoOut), onUpdate =>
            {
                skipButtonAlpha = onUpdate.value;
            },onComplete: () => skipButton.Disabled = false));

            ToogleSkipButtonContext(true);
            yield return base.BeforeGrowingWinRollup();
        }
      
        protected override IEnumerator GrowingWinEnd()
        {
            // A level transition still in progress must finish before the current level's popup is
            // forced into its loop.
            yield return waitWhileLevelChanging;

            for (var i = 0; i < levelData.Length; i++)
            {
                // The current level's popup is snapped to its loop animation, and every other
                // level's skeleton is hidden.
                if (i == currentLevel)
                {
                    levelData[i].ForcePopupEndState();
                }
                else
                {
                    levelData[i].SetEnable(false);
                }
            }

            // Holds the final celebration for 3 s, then plays the outro, and setActive true
            // disables the skeleton once the outro completes.
            yield return WaitForSecondsCustom.Get(3f);
            StartCoroutine(this.levelData[currentLevel].EndPopup(null, true));
            
            if (!IsBonusPlaying())
            {
                prizeText.CrossFadeAlpha(0, 0.25f, false);
            }

            skipButton.Disabled = true;
            yield return WaitForSecondsCustom.Get(0.5f);

            OnGrowingWinEndFadeStarted?.Invoke();
            // Post effects and the main canvas fade from 1 to 0 over 0.5 s, mirroring the fade-in
            // in GrowingWinStart.
            yield return CoroutineUtility.FloatRoutine(1, 0, 0.5f, EaseStyle.ExpoOut, onUpdate =>
            {
                var newWeight = onUpdate.value;

                foreach (var volume in postEffects)
                {
                    volume.weight = newWeight;
                }

                mainCanvasGroup.alpha = newWeight;
            });

            // The canvas is made non-interactive and the cabinet lights are returned to idle only
            // once no bonus is playing.
            yield return new WaitUntil(() => !IsBonusPlaying());

            mainCanvasGroup.interactable = false;
            mainCanvasGroup.blocksRaycasts = false;

            Singleton<AbstractGameLayout>.Instance.cabinetLightController.Play("BaseGame_Idle");
        }

        protected override IEnumerator AfterGrowingWinRollup()
        {
            // Uses the same level-to-sound mapping as SetGrowingLevel, but plays the clips
            // directly.
            if (currentLevel == 0)
            {
                bigWinSfx?.Play();
            }
            else  if (currentLevel == 1)
            {
                superWinSfx?.Play();
            }
            else
            {
                megaWinSfx?.Play();
            }

            yield break;
        }

        protected override int GetBigWinLevel(int prize)
        {
            // Walks the tiers upward and keeps the last one the prize reaches. With a wager of 100
            // the thresholds are 1500, 6000 and 10000, so a prize of 7000 passes the first two,
            // stops at the third and returns 1, while a prize under 1500 returns -1.
            int level = -1;

            for (int div = 0; div < BetMultiplierTiers.Length; div++)
            {
                var threshold = Singleton<AbstractGameController>.Instance.CurrentWager * BetMultiplierTiers[div];
                if (prize < threshold)
                {
                    break;
                }
                level = div;
            }

            return level;
        }

        protected override AnimRoutine RollupAnimRoutine()
        {
            // Wager and prizes are divided by 100 so they are compared in the same unit throughout
            // this routine.
            var currentWager = Singleton<AbstractGameController>.Instance.CurrentWager / 100f;
            // Rollup time scales from minTime at the first tier threshold to maxTime at maxPrize.
            // InverseLerp clamps, so prizes outside that range use the end values.
            var rollupTime = Mathf.Lerp(minTime, maxTime, Mathf.InverseLerp(BetMultiplierTiers[0] * currentWager, maxPrize / 100f, prize / 100f));
            // Highest level index, which is 2 with three tiers, so the tier lookup below never
            // reads past the array.
            var levels = BetMultiplierTiers.Length - 1;

            // Declared before assignment so the lambda can pass its own routine to
            // LevelWillChange.
            AnimRoutine animRoutine = null;
            animRoutine = CoroutineUtility.FloatRoutine(AnimRoutineConfigFloat.Get(0, 1, rollupTime), null, onUpdate =>
            {
                var lerpTime = onUpdate.value;
                var currentPrize = Mathf.Lerp(0, prize, lerpTime);
                var currentPrizeInCredits = currentPrize / 100f;

                prizeText.text = ((int)currentPrize).FormatCash();
                OnRollupUpdate(lerpTime, Mathf.InverseLerp(0, maxPrize, currentPrize));

                // Crossing the next tier raises the level by at most one per update. With a wager
                // of 100, currentWager is 1.0, so at level 0 the check turns true when
                // currentPrize reaches 6000, since 60.0 >= 60 * 1.0.
                if (currentLevel < levels && currentPrizeInCredits >= BetMultiplierTiers[currentLevel + 1] * currentWager)
                {
                    currentLevel++;
                    LevelWillChange(currentLevel, animRoutine);
                }

                if (lerpTime == 1)
                {
                    rollupRoutine = null;
                }
            });

            return animRoutine;
        }

        /// <summary>
        /// One growing-win level's Spine popup, made of a skeleton with intro, loop and outro
        /// animations and matching sounds. It keeps the loop sound handle so EndPopup can stop what
        /// StartPopup started.
        /// </summary>
        [Serializable]
        private class GrowingWinLevelSpineData
        {
            [SerializeField]
            private SkeletonAnimation skeleton;
            [SerializeField]
            private AnimationReferenceAsset inAnimation;
            [SerializeField]
            private AnimationReferenceAsset loopAnimation;
            [SerializeField]
            private AnimationReferenceAsset outAnimation;
            [SerializeField]
            private CustomAudioClip introSfx;
            [SerializeField]
            private CustomAudioClip loopSfx;
            [SerializeField]
            private CustomAudioClip outroSfx;

            protected AudioPoolObject LoopAudio;

            /// <summary>
            /// Completion wait for the track entry most recently set by PlayAnimation, replaced on
            /// each call.
            /// </summary>
            private WaitForSpineAnimationComplete waitForAnimation;

            public void SetEnable(bool value)
            {
                skeleton.gameObject.SetActive(value);
            }

            public IEnumerator StartPopup(Action onLoopAnimationStarted = null)
            {
                SetEnable(true);
                introSfx.Play();
                PlayAnimation(inAnimation, false);
                LoopAudio = Singleton<SoundManager>.Instance.PlayTimeline(loopSfx, EAudioType.FX2D);

                // Waits for the intro to complete, after which the callback runs just before the
                // loop animation is set.
                yield return waitForAnimation;
                onLoopAnimationStarted?.Invoke();
                PlayAnimation(loopAnimation, true);
            }

            public IEnumerator EndPopup(Action onEndPopupEnded = null, bool setActive = true)
            {
                Singleton<SoundManager>.Instance.StopSource(LoopAudio);
                outroSfx.Play();
                PlayAnimation(outAnimation, false);

                // Wait an initial delay
                yield return WaitForSecondsCustom.Get(0.15f);
                // The callback fires 0.15 s into the outro without waiting for it to finish, so a
                // following popup can overlap it.
                onEndPopupEnded?.Invoke();

                yield return waitForAnimation;
                // False keeps the skeleton enabled after the outro, which is how LevelWillChange
                // calls it.
                if (setActive)
                {
                    SetEnable(false);
                }
            }

            void PlayAnimation(Spine.Animation asset, bool loop)
            {
                skeleton.AnimationState.SetAnimation(0, asset, loop);
                waitForAnimation = new WaitForSpineAnimationComplete(skeleton.AnimationState.GetCurrent(0), false);
            }

            public void ForcePopupEndState()
            {
                // Jumps straight to the loop animation without the intro sound or loop audio.
                SetEnable(true);
                PlayAnimation(loopAnimation, true);
            }
        }
    }
}
