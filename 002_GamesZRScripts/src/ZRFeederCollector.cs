/*
 * Singleton that tracks a collected count for each feeder symbol, saved through the persistence
 * manager, which keys each value by input mode. Start loads each count and subscribes to input
 * mode changes, load screen fades and game ready, and OnDisable removes those same handlers. Grid
 * slots are queued with AddSlotToCollect, and CollectSlot plays their trigger animations and
 * empties the queue. LevelUpBGVideo raises a feeder's count, saves it and plays the level-up spine
 * animation and sounds, and the static reset methods zero a feeder by its list position.
 */
using Spine.Unity;
using UnityEngine;
using JazzDev.Pool;

namespace Games.ZR._Scripts
{
    public class ZRFeederCollector : Singleton<ZRFeederCollector>
    {
        [SerializeField]
        private System.Collections.Generic.List<FeederData> m_FeederData = new System.Collections.Generic.List<FeederData>();

        [SerializeField]
        private ZRPersistenceManager m_PersistenceManager;

        [SerializeField]
        private SkeletonAnimation m_AnticipationSkeleton;

        [SerializeField]
        private int m_RainBGIndex;

        [SerializeField]
        private int m_SnowBGIndex = 1;

        [SerializeField]
        private int m_SunBGIndex = 2;

        /// <summary>
        /// Raised counts are clamped so they stay at most MaxFeederCount - 1, which is 4.
        /// </summary>
        private const int MaxFeederCount = 5;

        private const float HALF_MULTIPLIER = 0.5f;

        private const int BONUS_INDEX_DEFAULT = 10;

        private static readonly WaitForSeconds m_WaitForAnticipationDuration = new WaitForSeconds(0.8f);

        private readonly System.Collections.Generic.List<SlotData> m_CurrentSlotsToCollect = new System.Collections.Generic.List<SlotData>();

        [SerializeField]
        private float m_DelayForAnticipationTimingAdjustment = 0.2f;

        public bool IsExecutingCollect { get; internal set; }

        //To access Game Controller
        private static AbstractGameController GameController => Singleton<AbstractGameController>.Instance;

        #region PUBLIC FUNCTIONS

        // Start is called before the first frame update
        void Start()
        {
            for (int i = 0; i < m_FeederData.Count; ++i)
            {
                var feederData = m_FeederData[i];
                // Counts are read under the input mode the persistence manager holds at this
                // point; HandleInputUpdate reloads them after a mode change.
                feederData.CollectedCount = m_PersistenceManager.GetCollector(feederData.SlotSymbol);
            }

            GameController.OnInputModeChangedEvent += HandleInputUpdate;
            SceneLoader.OnLoadScreenFadeStartEvent += UpdateCollectionStates;
            GameController.OnGameReadyEvent += UpdateCollectionStates;
        }

        private void OnDisable()
        {
            GameController.OnInputModeChangedEvent -= HandleInputUpdate;
            SceneLoader.OnLoadScreenFadeStartEvent -= UpdateCollectionStates;
            GameController.OnGameReadyEvent -= UpdateCollectionStates;
        }

        public void HandleInputUpdate(InputMode input)
        {
            // The mode must be passed on before the counts are reread, since the persistence key
            // includes it; in the other order the previous mode's counts would load.
            m_PersistenceManager.HandleInputUpdate(input);
            UpdateCollectionStates();
            for (int i = 0; i < m_FeederData.Count; ++i)
            {
                var feederData = m_FeederData[i];
                feederData.CollectedCount = m_PersistenceManager.GetCollector(feederData.SlotSymbol);
            }
        }

        public void AddSlotToCollect(int slotIndex, ZRGridSlot slot)
        {
            var currentAwaitingSlot = new SlotData
            {
                SlotIndex = slotIndex, GridSlot = slot
            };

            m_CurrentSlotsToCollect.Add(currentAwaitingSlot);
        }

        public System.Collections.IEnumerator CollectSlot(int bonusIndex)
        {
            // Maps bonusIndex onto SymbolType by an offset of 10, so bonusIndex 2 gives the symbol
            // whose value is 12.
            var bonusSym = (SymbolType)(BONUS_INDEX_DEFAULT + bonusIndex);
            var currentSymbolCount = m_CurrentSlotsToCollect.FindAll(x => x.GridSlot.Symbol == bonusSym).Count;

            foreach (var slotData in m_CurrentSlotsToCollect)
            {
                // For each queued slot, the cabinet lights are set to the collection sequence, the
                // slot's trigger animation starts and the lights are set back to idle, all in the
                // same frame.
                Singleton<AbstractGameLayout>.Instance.cabinetLightController.Play("Item Collection");
                slotData.GridSlot.TriggerAnimation();
                Singleton<AbstractGameLayout>.Instance.cabinetLightController.Play("BaseGame_Idle");
            }

            // The queue is emptied on every call, so slots must be added again before the next
            // collection; the routine ends in its first step without waiting.
            m_CurrentSlotsToCollect.Clear();
            yield break;
        }

        #endregion

        #region PRIVATE FUNCTIONS

        void UpdateCollectionStates()
        {
            m_FeederData.ForEach(x =>
            {
                int collectCount = m_PersistenceManager.GetCollector(x.SlotSymbol);
            });
        }

        /// <summary>
        /// Scales the background gameobject to a given value
        /// </summary>
        /// <param name="videoPlayer">Background transform</param>
        /// <param name="clipSize">Size</param>
        /// <param name="isLoop">Is Loop Video</param>
        private static void PlayBGVideo(Transform videoPlayer, float clipSize, bool isLoop = false)
        {
            // Sets the x and y scale to clipSize and z to 0, as the two-argument Vector3
            // constructor does.
            videoPlayer.localScale = new Vector3(clipSize, clipSize);
        }

        private System.Collections.IEnumerator LevelUpBGVideo(FeederData feederData, bool isCurrentBonus)
        {
            var bgData = feederData.BackgroundVideoData;

            // Increment then clamp: a count of 3 becomes 4, and a count of 4 goes to 5 and back to
            // 4.
            ++feederData.CollectedCount;
            if (feederData.CollectedCount >= MaxFeederCount)
            {
                feederData.CollectedCount = MaxFeederCount - 1;
            }

            m_PersistenceManager.SaveCollector(feederData.SlotSymbol, feederData.CollectedCount);

            m_AnticipationSkeleton.state.AddEmptyAnimation(0, 0.0f, 0.0f);
            AudioPoolObject audioPool = null;

            if (bgData.ambientAudioSfx != null)
            {
                // The ambient sound's pool object is kept so it can be stopped once the animation
                // ends.
                audioPool = Singleton<SoundManager>.Instance.PlayTimeline(bgData.ambientAudioSfx, EAudioType.SFX);
            }

            m_AnticipationSkeleton.state.SetAnimation(0, bgData.SpineAnimation, false);
            bgData.buffaloLevelUpgradeSfx.Play();
            // The animation is split into two waits around its midpoint, shifted earlier by the
            // adjustment: with a 2 s animation and 0.2 s, the running sound starts at 0.8 s and
            // the state clears at 2.0 s.
            yield return _Core._Scripts.Utility.WaitForSecondsCustom.Get(bgData.SpineAnimation.Animation.Duration * HALF_MULTIPLIER - m_DelayForAnticipationTimingAdjustment);
            // The running sound for the new level plays only if the count is a valid index into
            // both LoopClipsSize and runningSfxs.
            if (feederData.CollectedCount < bgData.LoopClipsSize.Length && feederData.CollectedCount < bgData.runningSfxs.Length)
            {
                bgData.runningSfxs[feederData.CollectedCount].Play();
            }
            yield return _Core._Scripts.Utility.WaitForSecondsCustom.Get(bgData.SpineAnimation.Animation.Duration * HALF_MULTIPLIER + m_DelayForAnticipationTimingAdjustment);
            if (audioPool != null)
            {
                Singleton<SoundManager>.Instance.StopSource(audioPool);
            }
            m_AnticipationSkeleton.ClearState();
        }

        #endregion

        #region STATIC FUNCTIONS

        public static void ResetSunBGVideoLevel()
        {
            // Each reset passes a fixed position in m_FeederData to ResetBGVideoLevel.
            ResetBGVideoLevel(1);
        }

        public static void ResetSnowBGVideoLevel()
        {
            ResetBGVideoLevel(2);
        }

        public static void ResetRainBGVideoLevel()
        {
            ResetBGVideoLevel(0);
        }

        private static void ResetBGVideoLevel(int index)
        {
            // Works through the singleton instance, so it needs a live collector and a list with
            // at least index + 1 entries; the zeroed count is saved under the current input mode.
            var collector = Singleton<ZRFeederCollector>.Instance.m_FeederData[index];
            collector.CollectedCount = 0;
            Singleton<ZRFeederCollector>.Instance.m_PersistenceManager.SaveCollector(collector.SlotSymbol, collector.CollectedCount);
        }

        #endregion

        #region INTERNAL CLASSES

        [System.Serializable]
        public class FeederData
        {
            public SymbolType SlotSymbol;
            public Spine.Unity.AnimationReferenceAsset[] Zaps;
            /// <summary>
            /// Loaded from and saved through the persistence manager; LevelUpBGVideo keeps it at or
            /// below 4 when raising it.
            /// </summary>
            public int CollectedCount;
            public CustomAudioClip SymbolTriggerSfx;
            public ZRBackgroundVideoData BackgroundVideoData;
            public CustomAudioClip ZapSfx;

            public override string ToString()
            {
                return $"SlotSymbol: {SlotSymbol}, CollectedCount: {CollectedCount}";
            }
        }

        [System.Serializable]
        public class ZRBackgroundVideoData
        {
            public Transform VideoPlayer;
            public float[] LoopClipsSize; // To be played after the trigger animation
            public float TriggerAnimationClipSize; // the animation to be played when the bonus symbol is triggered
            public CustomAudioClip[] runningSfxs;
            public AnimationReferenceAsset SpineAnimation;
            public CustomAudioClip ambientAudioSfx;
            public CustomAudioClip buffaloLevelUpgradeSfx;
        }

        /// <summary>
        /// Queue entry that AddSlotToCollect builds from a slot index and its grid slot.
        /// </summary>
        internal protected class SlotData
        {
            public int SlotIndex { get; set; }

            public ZRGridSlot GridSlot { get; set; }

            public int BonusIndex { get; set; }

            public override string ToString()
            {
                return $"slotIndex: {SlotIndex}, symbolGameObject: {GridSlot.name} symbolType: {GridSlot.Symbol}";
            }
        }

        #endregion
    }
}
