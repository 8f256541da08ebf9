/*
 * Runs a tiered big win celebration. It fades in an overlay, shows the Spine popup for the
 * starting level, counts the prize up and fades everything out. CelebrateCore_Routine sets the
 * order: GrowingWinStart, SetGrowingLevel, BeforeGrowingWinRollup, then GrowingWinEnd. The rollup
 * routine built by RollupAnimRoutine calls LevelWillChange whenever the counted prize crosses the
 * next bet-multiplier tier. While a level changes, the rollup speed is held at zero and
 * isLevelChanging stays set until the new popup's loop begins and the speed ramps back;
 * GrowingWinEnd waits on that flag. currentLevel and maxPrize are shared by all these routines.
 */
using System;
using System.Collections;
using DG.Tweening;
using JazzDev.Easing;
using JazzDev.Pool;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Rendering;
using UnityEngine.UI;
using _Core._Scripts.Utility;

namespace CT
{
    public class CT_GrowingWin : GrowingWinBase
    {
        [SerializeField] protected CustomAudioClip coinsLoopSfx;

        [Header("DE REFERENCES")]
        [SerializeField] private GrowingWinLevelSpineData[] levelData;

        [SerializeField] private CanvasGroup mainCanvasGroup;
        [SerializeField] private CanvasGroup skipButtonCanvasGroup;
        [SerializeField] private Transform popupRoot;
        [SerializeField] private Volume[] postEffects;
        
        protected AudioPoolObject coinsSfxTimeline;
        protected AudioPoolObject winSfxTimeline;
        
        private Coroutine rollupRampSpeedCoroutine;
        
        
        /// <summary>
        /// Win tiers as multiples of the current wager; prizes are compared against wager times
        /// each entry, so index i is level i.
        /// </summary>
        private readonly int[] BetMultiplierTiers = { 15, 60, 100 };
        
        
        /// <summary>
        /// Created once in Awake and reused by GrowingWinEnd; it keeps waiting while
        /// isLevelChanging is true.
        /// </summary>
        private WaitWhile waitWhileLevelChanging;
        private bool isLevelChanging;
        
        /// <summary>
        /// Highest paytable prize, read in GrowingWinStart; it is the upper end of the range for
        /// both the rollup duration and the text scale.
        /// </summary>
        protected int maxPrize;
        

        /// <summary>
        /// Invoked at the start of the end fade routine.
        /// </summary>
        public event Action OnGrowingWinEndFadeStarted;

        protected override void Awake()
        {
            base.Awake();
            
            // The overlay starts hidden and ignores input until GrowingWinStart fades it in.
            mainCanvasGroup.alpha = 0f;
            mainCanvasGroup.interactable = false;
            mainCanvasGroup.blocksRaycasts = false;

            waitWhileLevelChanging = new WaitWhile(() => isLevelChanging);

            foreach (var volume in postEffects)
            {
                volume.weight = 0f;
            }
        }

        protected override void Start()
        {
            base.Start();

            // Music loops for levels 0, 1 and 2, in that order.
            trackSequence = new SoundManager.TrackSequencePlayer(new CustomAudioClip[]
            {
                growingWinLvl1Loop,
                growingWinLv2Loop,
                growingWinLv3Loop
            });

            // Every level popup starts hidden; GrowingWinStart enables only the current one.
            for (int i = 0; i < levelData.Length; i++)
                levelData[i].SetEnable(false);
        }

        protected override void Skip()
        {
            base.Skip();
            
            // stop level changes
            isLevelChanging = false;
            
            // Lerp at t = 1 gives prize itself, so the text scale jumps to its final size; if
            // maxPrize is 0, InverseLerp returns 0. Clearing the flag above also releases
            // GrowingWinEnd's wait when a speed ramp was cut off.
            float prizeLerpTo = Mathf.Lerp(0, prize, 1f);

            OnRollupUpdate(1f, Mathf.InverseLerp(0f, maxPrize, prizeLerpTo));
        }

        protected override float skipButtonAlpha
        {
            get => skipButtonCanvasGroup.alpha;
            set => skipButtonCanvasGroup.alpha = value;
        }

        /// <summary>
        /// Replaces the running win timeline: level 0 plays bigWinSfx, 1 plays superWinSfx, and any
        /// other value, negative included, plays megaWinSfx.
        /// </summary>
        protected override void SetGrowingLevel(int level)
        {
            SoundManager.Instance.StopSource(winSfxTimeline);
            if (level == 0)
            {
                winSfxTimeline = SoundManager.Instance.PlayTimeline(bigWinSfx, EAudioType.Music);
            }
            else if (level == 1)
            {
                winSfxTimeline = SoundManager.Instance.PlayTimeline(superWinSfx, EAudioType.Music);
            }
            else
            {
                winSfxTimeline = SoundManager.Instance.PlayTimeline(megaWinSfx, EAudioType.Music);
            }
        }
      
        protected override IEnumerator CelebrateCore_Routine(int index, int prize)
        {
            // currentLevel is one less than index; it selects the popup in levelData and the sound
            // tier.
            currentLevel = index - 1;

            prizeText.text = prize.FormatCash();
            this.ToogleSkipButtonContext(false);

            yield return GrowingWinStart();

            SetGrowingLevel(currentLevel);
            yield return BeforeGrowingWinRollup();

            this.ToogleSkipButtonContext(false);
            
            // Stops the level timeline and fades the skip button out over 1 s without waiting for
            // it, so GrowingWinEnd starts at once.
            SoundManager.Instance.StopSource(winSfxTimeline);
            StartCoroutine(CoroutineUtility.FloatRoutine(
                AnimRoutineConfigFloat.Get(1f, 0f, 1f),
                Interpolator.Get(EaseStyle.EaseQuadOut),
                (result) =>
                {
                    skipButtonAlpha = result.value;
                }));
            
            yield return GrowingWinEnd();
        }

        protected override void OnRollupUpdate(float rollupNormalizedLerpTime, float relativePrizeLerpTime)
        {
            base.OnRollupUpdate(rollupNormalizedLerpTime, relativePrizeLerpTime);

            // Scale grows linearly from 1 with no prize to 1.3 at maxPrize, and PingPong adds a
            // wobble between 0 and 0.025. For example, relative 0.04 gives 1.012 plus
            // PingPong(0.04, 0.025) = 0.01, so 1.022.
            Vector3 minScale = Vector3.LerpUnclamped(Vector3.one, Vector3.one * 1.3f, relativePrizeLerpTime);
            
            prizeText.transform.localScale = minScale + Vector3.one * Mathf.PingPong(relativePrizeLerpTime, 0.025f);
        }

        /// <summary>
        /// The rollup is paused at speed 0 and the old popup plays its outro while staying active.
        /// 0.15 s in, the new level's popup starts; when its intro ends, the base handler runs and
        /// a 1 s ease-in ramp brings the speed back to 1, after which isLevelChanging clears.
        /// newLevel must be at least 1 because the previous level's data is read.
        /// </summary>
        protected override void LevelWillChange(int newLevel, AnimRoutine rollupAnimRoutine)
        {
            isLevelChanging = true;
            
            rollupCoroutineHandler.StopCoroutine(rollupRampSpeedCoroutine);
            
            // Shows the new tier's threshold while the count is paused; for example, level 1 with
            // wager 200 shows 60 × 200 = 12000, formatted.
            prizeText.text = (BetMultiplierTiers[newLevel] * AbstractGameController.Instance.CurrentWager).FormatCash();
                
            float startSpeed = 0f;
            rollupAnimRoutine.speed = startSpeed;
            rollupCoroutineHandler.StartCoroutine(
                levelData[newLevel - 1].EndPopup(
                    onEndPopupEnded: () =>
                    {
                        rollupCoroutineHandler.StartCoroutine(
                            levelData[newLevel].StartPopup(
                                onLoopAnimationStarted: () =>
                                {
                                    base.LevelWillChange(newLevel, rollupAnimRoutine);
                                    
                                    rollupRampSpeedCoroutine = rollupCoroutineHandler.StartCoroutine(
                                        CoroutineUtility.FloatRoutine
                                        (
                                            AnimRoutineConfigFloat.Get(startSpeed, 1f, 1f),
                                            Interpolator.Get(EaseStyle.EaseQuadIn),
                                            onUpdate: (onUpdate) =>
                                            {
                                                rollupAnimRoutine.speed = onUpdate.value;
                                            },
                                            onComplete: () =>
                                            {
                                                isLevelChanging = false;
                                            }
                                        )
                                    );
                                }));
                    }, setActive: false));
        }
        
        protected override IEnumerator GrowingWinStart()
        {
            var gameController = AbstractGameController.InstanceAs<CTGameController>();
            // Read before the rollup starts, because RollupAnimRoutine uses it for the duration
            // and the scale range.
            maxPrize = gameController.ServerData.GetCurrentPaytable().GetHighestPrizeValue();
            
            for (int i = 0; i < levelData.Length; i++)
                levelData[i].SetEnable(false);

            popupRoot.transform.localScale = Vector3.one;
            // Not yielded, so the popup intro plays while the overlay fades in.
            StartCoroutine(levelData[currentLevel].StartPopup());
            
            coinsSfxTimeline = SoundManager.Instance.PlayTimeline(coinsLoopSfx);
            
            prizeText.transform.localScale = Vector3.one;
            // During a bonus the prize text keeps its current alpha and is hidden after the fade.
            if (!IsBonusPlaying())
                prizeText.canvasRenderer.SetAlpha(1f);

            AbstractGameLayout.Instance.cabinetLightController.Play("GrowingWin");
        
            // Fades post-processing weight and overlay alpha together from 0 to 1 over 1 s.
            yield return CoroutineUtility.FloatRoutine(0f, 1f, 1f, EaseStyle.EaseQuadOut, (onUpdate) =>
            {
                var t = onUpdate.value;
                foreach (var volume in postEffects)
                    volume.weight = t;
                
                mainCanvasGroup.alpha = t;
            });

            // The overlay takes input only when no bonus is playing.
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
            StartCoroutine(CoroutineUtility.FloatRoutine(
                AnimRoutineConfigFloat.Get(0f, 1f, 0.25f), 
                Interpolator.Get(EaseStyle.EaseQuadOut),
                (result) =>
                {
                    skipButtonAlpha = result.value;
                }, 
                () =>
                {
                    skipButton.Disabled = false;
                }));

            this.ToogleSkipButtonContext(true);
            
            yield return base.BeforeGrowingWinRollup();
        }
        
        protected override IEnumerator GrowingWinEnd()
        {
            // Blocks until any level change finishes its speed ramp or Skip clears the flag, so
            // the popup state set below is final.
            yield return waitWhileLevelChanging;

            // Snaps the current level to its loop animation and hides every other level, which
            // also covers a skip that cut an intro or outro short.
            for (int i = 0; i < levelData.Length; i++)
            {
                if (i == currentLevel)
                    levelData[i].ForcePopupEndState();
                else
                    levelData[i].SetEnable(false);
            }

            SoundManager.Instance.StopSource(coinsSfxTimeline);
            
            // Holds the final popup for 3 s before its outro; setActive true hides the skeleton
            // once the outro ends.
            yield return WaitForSecondsCustom.Get(3f);
            StartCoroutine(levelData[currentLevel].EndPopup(setActive: true));
            if (!IsBonusPlaying())
            {
                prizeText.CrossFadeAlpha(0f, 0.25f, false);
            }
            skipButton.Disabled = true;
            
            yield return WaitForSecondsCustom.Get(0.5f);
            
            // Raised 0.5 s after the outro starts, just before the fade-out.
            OnGrowingWinEndFadeStarted?.Invoke();

            yield return CoroutineUtility.FloatRoutine(1f, 0f, 0.5f, EaseStyle.EaseQuadOut, (onUpdate) =>
            {
                var t = onUpdate.value;
                foreach (var volume in postEffects)
                    volume.weight = t;

                mainCanvasGroup.alpha = t;
            });
            
            // Input is turned off only after alpha reaches 0.
            mainCanvasGroup.interactable = false;
            mainCanvasGroup.blocksRaycasts = false;

            AbstractGameLayout.Instance.cabinetLightController.Play("BaseGame_Idle");
        }

        protected override IEnumerator AfterGrowingWinRollup()
        {
            // One-shot level sound, using the same level mapping as SetGrowingLevel.
            if (currentLevel == 0)
                bigWinSfx?.Play();
            else if (currentLevel == 1)
                superWinSfx?.Play();
            else
                megaWinSfx?.Play();
            
            yield break; 
        }

        /// <summary>
        /// Returns the highest tier the prize reaches, or -1 below the first; a prize equal to a
        /// threshold counts as reaching it. With wager 100, prize 7000 passes 1500 and 6000 but not
        /// 10000, giving 1.
        /// </summary>
        protected override int GetBigWinLevel(int prizeParam)
        {
            int level = -1;
            for (int i = 0; i < BetMultiplierTiers.Length; i++)
            {
                if (prizeParam < AbstractGameController.Instance.CurrentWager * BetMultiplierTiers[i])
                    break;
                
                level = i;
            }

            return level;
        }
        
        private bool IsBonusPlaying()
        {
            return CT_BonusBase.IsPlaying;
        }

        protected override AnimRoutine RollupAnimRoutine()
        {
            int wager = AbstractGameController.Instance.CurrentWager;
            float currentWager = wager / 100f;
            
            // Duration grows from minTime at the first tier to maxTime at maxPrize; all three
            // values are divided by 100, so the ratio is unchanged. With wager 100, maxPrize
            // 100000 and prize 5000: InverseLerp(15, 1000, 50) ≈ 0.036.
            float time = Mathf.Lerp(minTime, maxTime, Mathf.InverseLerp(BetMultiplierTiers[0] * currentWager, maxPrize / 100f, prize / 100f));

            int levels = BetMultiplierTiers.Length - 1;

            // Declared before assignment so the update callback can pass the routine itself to
            // LevelWillChange, which changes its speed.
            AnimRoutine animRoutine = null;

            animRoutine = CoroutineUtility.FloatRoutine(
                AnimRoutineConfigFloat.Get(0f, 1f, time),
                onUpdate: (onupdate) =>
                {
                    float normalizedTime = onupdate.value;
                    float prizeLerpTo = Mathf.Lerp(0, prize, normalizedTime);
                    float prizeCents = prizeLerpTo / 100f;

                    prizeText.text = ((int)prizeLerpTo).FormatCash();
                    
                    OnRollupUpdate(normalizedTime, Mathf.InverseLerp(0f, maxPrize, prizeLerpTo)); //El rango en el que se mueve SU LERPING DEL CONTEO!!! por que el texto es local scaleado.

                    // Dividing both sides by 100 leaves prize >= tier × wager; for example, with
                    // wager 100 at level 0 the step to level 1 happens when the count reaches
                    // 6000. At most one tier is stepped per update, and never past index 2.
                    if (currentLevel < levels && prizeCents >= BetMultiplierTiers[currentLevel + 1] * currentWager)
                    {
                        currentLevel++;
                        LevelWillChange(currentLevel, animRoutine);
                    }
                    
                    if (normalizedTime == 1f)
                    {
                        // Clears the base rollup handle once the count reaches its end.
                        rollupRoutine = null;
                    }
                }
            );

            return animRoutine;
        }
        
        
        [System.Serializable]
        private class GrowingWinLevelSpineData
        {
            [SerializeField]
            private Spine.Unity.SkeletonGraphic skeleton;
            [SerializeField]
            private Spine.Unity.AnimationReferenceAsset inAnimation;
            [SerializeField]
            private Spine.Unity.AnimationReferenceAsset loopAnimation;
            [SerializeField]
            private Spine.Unity.AnimationReferenceAsset outAnimation;
            [SerializeField] 
            private CustomAudioClip introSfx;
            [SerializeField] 
            private CustomAudioClip loopSfx;
            [SerializeField] 
            private CustomAudioClip outroSfx;
            
            /// <summary>
            /// Loop sound started by StartPopup and stopped by EndPopup.
            /// </summary>
            protected AudioPoolObject LoopAudio;
            
            /// <summary>
            /// Completion wait for the latest PlayAnimation entry; each PlayAnimation call replaces
            /// it.
            /// </summary>
            private Spine.Unity.WaitForSpineAnimationComplete waitForAnimation;
            
            private const float TARGET_LOW_VOLUME = .2f;

            public void SetEnable(bool value)
            {
                skeleton.gameObject.SetActive(value);
            }
            
            public IEnumerator StartPopup(Action onLoopAnimationStarted = null)
            {
                // Ducks the music track to 0.2 over 0.25 s while the popup shows; EndPopup
                // restores it to 1.
                SoundManager.Instance.SetTrackVolume(Mathf.Clamp01(TARGET_LOW_VOLUME), 0.25f);
                SetEnable(true);
                introSfx.Play();
                PlayAnimation(inAnimation, false);
                LoopAudio = SoundManager.Instance.PlayTimeline(loopSfx, EAudioType.Music);
                // The callback and the loop animation wait until the intro finishes.
                yield return waitForAnimation;
                onLoopAnimationStarted?.Invoke();
                PlayAnimation(loopAnimation, true);
            }
            
            public IEnumerator EndPopup(Action onEndPopupEnded = null, bool setActive = true)
            {
                SoundManager.Instance.StopSource(LoopAudio);
                outroSfx.Play();
                PlayAnimation(outAnimation, false);
                
                // The callback fires 0.15 s into the outro, so a following popup overlaps the
                // outro instead of starting after it.
                yield return WaitForSecondsCustom.Get(.15f);
                
                onEndPopupEnded?.Invoke();
                
                //Song volume
                yield return waitForAnimation;

                SoundManager.Instance.SetTrackVolume(Mathf.Clamp01(1f), 0.25f);
                // true hides the skeleton after the outro; false leaves it shown.
                if (setActive)
                    SetEnable(false);
            }

            public void ForcePopupEndState()
            {
                SetEnable(true);
                PlayAnimation(loopAnimation, true);
            }
            
            private void PlayAnimation(Spine.Animation asset, bool loop)
            {
                skeleton.AnimationState.SetAnimation(0, asset, loop);
                // Rebuilt for the new track 0 entry so that yields wait on this animation.
                waitForAnimation = new Spine.Unity.WaitForSpineAnimationComplete(skeleton.AnimationState.GetCurrent(0));
            }
        }
    }
}
