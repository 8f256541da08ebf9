/*
 * Shows a collector symbol's progress as a Spine chest that climbs levels as coins arrive, with
 * zap animations from the collecting cell. The INSTANT_RICHES type skips the chest and instead
 * raises column indicators in sorting order. CollectSlot starts the chest feedback at once and
 * schedules the slot's own Collect on timers that Update drives. The chest reports each finished
 * animation through OnAnimComplete, which becomes EvtCollectFinished, followed by
 * OnCollectFinished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using _Core;
using _Core._Scripts;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.VFX;
using _Core._Scripts.Utility;

public class XR_CollectorVisualController : MonoBehaviour
{
    [SerializeField] private GameObject[] columnIndicators;

    /// <summary>
    /// Sorting orders saved in Start and indexed like columnIndicators, so CollectSlot can raise a
    /// column by one and ResetColumnIndicators can restore it.
    /// </summary>
    private int[] originalSortingOrders;

    [SerializeField] private SymbolType collectorSymbolType;
    public SymbolType CollectorSymbolType
    {
        get { return collectorSymbolType; }
    }

    /// <summary>
    /// animIndex is the chest's current level. It indexes the transition, win and idle animation
    /// lists and the audio lists in step, so each list needs an entry for every level index
    /// reached.
    /// </summary>
    [Serializable]
    public class ChestLevelData
    {
        public SkeletonAnimation chestSkeleton;
        public SkeletonAnimation zapSkeleton;
        [SerializeField] private List<AnimationReferenceAsset> LevelTransitionAnimations;
        [SerializeField] private List<AnimationReferenceAsset> WinAnimations;
        [SerializeField] private List<AnimationReferenceAsset> IdleAnimations;
        [SerializeField] private List<AnimationReferenceAsset> triggerAnimation;
        /// <summary>
        /// Maps a grid coordinate to the zap animation played from it; coordinates with no entry
        /// play no zap.
        /// </summary>
        [SerializeField] private List<ZapCoordPair> Zaps;
        [SerializeField] private List<CustomAudioClip> CollectorLevelUpCustomAudioClips;
        [SerializeField] private CustomAudioClip zapSFX;
        [SerializeField] private List<CustomAudioClip> fillUpCustomAudioClip;
        [SerializeField] private float m_zapInterval;

        private int animIndex;

        public int ChestFillIndex
        {
            get { return animIndex; }
        }

        public Action<Vector2Int> OnAnimComplete;

        private const float START_DELAY_MAX = 1.5f;

        [Serializable]
        private struct ZapCoordPair
        {
            public Vector2Int Coord;
            public AnimationReferenceAsset zapAnim;
        }

        public void ResetAnim()
        {
            animIndex = 0;
            PlayIdle();
        }

        public void FillChest()
        {
            // Plays the first trigger animation once, on track 0.
            chestSkeleton.AnimationState.SetAnimation(0, triggerAnimation[0], false);
        }

        public IEnumerator PlayLevelUpAnimation(Vector2Int coord)
        {
            // Moves up one level. When the game's current bonusIndex is 2, the chest jumps
            // straight to its last level instead.
            animIndex++;

            if (Singleton<AbstractGameController>.InstanceAs<XR.XRGameController>().currentData.bonusIndex == 2)
            {
                animIndex = LevelTransitionAnimations.Count - 1;
            }

            // At or past the end, the index is clamped and the win animation plays instead. With
            // three transitions, index 3 is set back to 2 and PlayWinAnimation runs.
            if (animIndex >= LevelTransitionAnimations.Count)
            {
                animIndex = LevelTransitionAnimations.Count - 1;
                yield return PlayWinAnimation(coord);
                yield break;
            }

            // The zap plays first, and the chest waits for it to complete before its own animation
            // starts.
            if (GetZapAnim(coord))
            {
                zapSkeleton.ClearState();
                zapSkeleton.AnimationState.SetAnimation(0, GetZapAnim(coord), false);
                yield return new WaitForSpineAnimationComplete(zapSkeleton.AnimationState.GetCurrent(0));
                zapSFX.Play();
            }

            CollectorLevelUpCustomAudioClips[animIndex]?.Play();
            chestSkeleton.AnimationState.SetAnimation(0, LevelTransitionAnimations[animIndex], false);
            // Queued after the transition so that the chest loops the new level's idle once the
            // transition ends.
            chestSkeleton.AnimationState.AddAnimation(0, IdleAnimations[animIndex], true, 0);

            // OnAnimComplete comes after a fixed one-second wait, not after the length of the
            // animation.
            yield return YieldInstructionUtility.RequestWaitForSeconds(1f);
            OnAnimComplete?.Invoke(coord);
        }

        public void PlayIdleLevel(int level)
        {
            // Jumps to a level with no transition; level must be a valid index into
            // IdleAnimations.
            animIndex = level;
            chestSkeleton.AnimationState.ClearTracks();
            chestSkeleton.AnimationState.SetAnimation(0, IdleAnimations[animIndex], true);
        }

        public IEnumerator PlayWinAnimation(Vector2Int coord)
        {
            if (GetZapAnim(coord))
            {
                zapSkeleton.ClearState();
                zapSkeleton.AnimationState.SetAnimation(0, GetZapAnim(coord), false);
                yield return new WaitForSpineAnimationComplete(zapSkeleton.AnimationState.GetCurrent(0));
                zapSFX.Play();
            }

            // Uses the current level without changing it, so repeated wins keep the chest at the
            // same level.
            chestSkeleton.AnimationState.ClearTracks();
            chestSkeleton.AnimationState.SetAnimation(0, WinAnimations[animIndex], false);
            fillUpCustomAudioClip[animIndex].Play();
            chestSkeleton.AnimationState.AddAnimation(0, IdleAnimations[animIndex], true, 0);

            yield return YieldInstructionUtility.RequestWaitForSeconds(1f);
            OnAnimComplete?.Invoke(coord);
        }

        public void PlayIdle()
        {
            chestSkeleton.AnimationState.SetAnimation(0, IdleAnimations[animIndex], true);
        }

        private AnimationReferenceAsset GetZapAnim(Vector2Int coord)
        {
            AnimationReferenceAsset animation = null;

            // Scans the whole list, so the last match wins when a coordinate appears twice;
            // returns null when nothing matches.
            foreach (var data in Zaps)
            {
                if (coord == data.Coord)
                {
                    animation = data.zapAnim;
                }
            }

            return animation;
        }
    }

    [Serializable]
    public struct CollectorVisualConfig
    {
        public CanvasGroup CanvasGroup;
        public PlayableDirector Director;
        public VisualEffect triggerVfx;
    }

    [SerializeField] private ChestLevelData chestLevelData;
    public ChestLevelData ChestData
    {
        get { return chestLevelData; }
    }

    public event Action EvtStateUpdated;

    public event Action<Vector2Int> EvtCollectFinished;

    [SerializeField] private CustomAudioClip m_InstantRichesCoinShowerAudio;
    [SerializeField] private string lightColor;

    float vfxTriggerDelay = 0.75f;
    float vfxEndDelay = 3;
    [SerializeField]
    float collectDelaySeconds;

    //EventTimers
    private TimedEvents collectEvents = new TimedEvents();

    private int availableCollectorIndex;

    [SerializeField, Header("SFX")] private CustomAudioClip coinMovementCustomAudioClip;
    [SerializeField] private CustomAudioClip coinLandCustomAudioClip;

    public Action OnCollectFinished;

    private void Start()
    {
        // The cabinet light controller comes from the game layout singleton and is used later by
        // CollectRoutine.
        cabinetLightController = ((AbstractGameLayout)Singleton<AbstractGameLayout>.InstanceAs<GameLayout>()).cabinetLightController;

        if (columnIndicators != null)
        {
            originalSortingOrders = new int[columnIndicators.Length];
            for (int i = 0; i < columnIndicators.Length; i++)
            {
                // Null entries, and entries without a SpriteRenderer, keep a saved order of 0.
                SpriteRenderer sr = columnIndicators[i] != null ? columnIndicators[i].GetComponent<SpriteRenderer>() : null;
                if (sr != null)
                {
                    originalSortingOrders[i] = sr.sortingOrder;
                }
            }
        }
    }

    private void Update()
    {
        collectEvents.ProcessEvents();
    }

    public void FillChest()
    {
        // The INSTANT_RICHES type skips both the chest and the coin-shower sound.
        if (collectorSymbolType == SymbolType.INSTANT_RICHES)
        {
            return;
        }

        chestLevelData.FillChest();
        Singleton<SoundManager>.Instance.PlaySingle(m_InstantRichesCoinShowerAudio);
    }

    /// <summary>
    /// Coins needed per level; coinIdx counts toward it and returns to 0 on each level-up.
    /// </summary>
    private int CoinsToNextLevel = 2;
    private int coinIdx = 0;
    private static readonly com.telbeno.common.log.ILog log = com.telbeno.common.log.LoggerFactory.getLogger(typeof(XR_CollectorVisualController));
    private CabinetLightController cabinetLightController;

    public void CollectSlot(XR.XR_GridSlot slot, Vector2Int coordinate, int coinIndex)
    {
        if (collectorSymbolType == SymbolType.INSTANT_RICHES)
        {
            int column = coordinate.x;

            // Raises the collected column's indicator one above its saved order. Columns past the
            // end of the array are skipped.
            if (columnIndicators != null && columnIndicators.Length > column && columnIndicators[column] != null)
            {
                SpriteRenderer columnIndicatorSprite = columnIndicators[column].GetComponent<SpriteRenderer>();
                if (columnIndicatorSprite != null)
                {
                    columnIndicatorSprite.sortingOrder = originalSortingOrders[column] + 1;
                }
            }

            EvtStateUpdated?.Invoke();
            return;
        }

        var symbol = slot.SlotSymbol;
        // The chest feedback starts now, while the slot's own Collect waits on its timer.
        StartCoroutine(CollectRoutine(slot, coordinate));
        // The delay grows with coin index. A collectDelaySeconds of 0.25 and an index of 3 give
        // 0.75 seconds, and the key is unique per cell.
        collectEvents.AddTimedEvent($"Slot_Collect_{coordinate}", collectDelaySeconds * coinIndex, slot.Collect, false);
    }

    private IEnumerator CollectRoutine(XR.XR_GridSlot slot, Vector2Int coordinates)
    {
        if (collectorSymbolType == SymbolType.INSTANT_RICHES)
        {
            yield break;
        }

        coinMovementCustomAudioClip?.Play();
        // Each collect also plays a lighting sequence in lightColor.
        cabinetLightController.PlaySequence(lightColor, "BaseGame_Idle", 2.5f);
        yield return StartCoroutine(UpdateCollectorFeedback(coordinates));
        EvtStateUpdated?.Invoke();
    }

    private IEnumerator UpdateCollectorFeedback(Vector2Int coordinates)
    {
        if (collectorSymbolType == SymbolType.INSTANT_RICHES)
        {
            yield break;
        }

        // Replaced on every collect, so only the latest handler receives the chest's completion.
        chestLevelData.OnAnimComplete = (a) =>
        {
            
            EvtCollectFinished?.Invoke(a);
            coinLandCustomAudioClip?.Play();
        };
        coinIdx += 1;

        // With CoinsToNextLevel at 2, coins alternate: the first plays a win, and the second plays
        // a level-up and resets the count.
        if (coinIdx >= CoinsToNextLevel)
        {
            coinIdx = 0;
            yield return StartCoroutine(chestLevelData.PlayLevelUpAnimation(coordinates));
        }
        else
        {
            yield return StartCoroutine(chestLevelData.PlayWinAnimation(coordinates));
        }
        // Raised after the chest routine, and so after the EvtCollectFinished raised from
        // OnAnimComplete.
        OnCollectFinished?.Invoke();
    }

    /// <summary>
    /// Returns the chest to level 0 idle. OnCollectFinished fires for both collector types.
    /// </summary>
    public void ResetChest()
    {
        if (collectorSymbolType == SymbolType.INSTANT_RICHES)
        {
            OnCollectFinished?.Invoke();
            return;
        }

        chestLevelData.ResetAnim();
        OnCollectFinished?.Invoke();
    }

    public void ResetColumnIndicators()
    {
        // Undoes the column raise from CollectSlot; does nothing before Start has saved the
        // orders.
        if (columnIndicators != null && originalSortingOrders != null)
        {
            for (int i = 0; i < columnIndicators.Length; i++)
            {
                if (columnIndicators[i] != null)
                {
                    SpriteRenderer sr = columnIndicators[i].GetComponent<SpriteRenderer>();
                    if (sr != null)
                    {
                        sr.sortingOrder = originalSortingOrders[i];
                    }
                }
            }
        }
    }

    public void ForceState(int collectCount)
    {
        EvtStateUpdated?.Invoke();
    }

    /// <summary>
    /// Shows the idle animation for the given chest level without a transition.
    /// </summary>
    public void UpdateCollectorState(int chestLevel)
    {
        if (collectorSymbolType == SymbolType.INSTANT_RICHES)
        {
            return;
        }

        chestLevelData.PlayIdleLevel(chestLevel);
    }
}
