/*
 * A reel column that grows in up to three stages. Extend runs the buffalo run, the reel's level-up
 * animation and a delayed mask stretch, then records the new height in m_Grid. ResetColumn plays
 * the level-down animation and returns the column to its unextended look. ExtendStatic jumps
 * straight to a saved stage with no animation. extendIdx is the stage index shared by all three,
 * and extendGeneration lets ResetColumn stop an Extend that is still waiting.
 */
namespace Games.ZR._Scripts
{
    using System.Collections;
    using _Core._Scripts.Utility;
    using DG.Tweening;
    using Spine;
    using Spine.Unity;
    using UnityEngine;

    public class ZRExtendingColumn : MonoBehaviour
    {
        [SerializeField] private Transform maskParent;
        [SerializeField] private float    columnMaskExtendOffset;

        [SerializeField] private SkeletonAnimation     m_reelSkeleton;
        [SerializeField] private AnimationReferenceAsset[] m_reelStaticAnimation;
        [SerializeField] private AnimationReferenceAsset[] m_reelLevelUpAnimation;
        [SerializeField] private AnimationReferenceAsset[] m_reelLevelDownAnimation;
        [SerializeField] private AnimationReferenceAsset m_reelStatic;

        [SerializeField] private SkeletonAnimation     m_BuffaloSkeleton;
        [SerializeField] private AnimationReferenceAsset m_BuffaloRun;
        [SerializeField] private Vector3                 m_BuffaloSkeletonPosition;

        [SerializeField] private CustomAudioClip m_BuffaloRunSfx;

        [SerializeField] private float[] m_TimingConfigDelay;

        [SerializeField] private int      m_ColumnIndex;
        [SerializeField] private ZRGrid   m_Grid;

        /// <summary>
        /// Mask stretch tween started by ExtendMask; it is killed by ResetColumn and ExtendStatic.
        /// </summary>
        private Tweener     tweener;
        private int     extendIdx;
        /// <summary>
        /// Incremented by ResetColumn only. Extend compares it after its wait to detect a reset
        /// that happened in between.
        /// </summary>
        private int     extendGeneration;

        private const    int   MAX_EXTEND_COUNT = 3;
        private const    float c_RelevantDelay  = 1f;

        public void Setup()
        {
            this.extendIdx = 0;
        }

        public void SetStatic()
        {
            m_reelSkeleton.state.SetAnimation(0, this.m_reelStatic, false);
        }

        public IEnumerator Extend()
        {
            // Captures the generation before the wait. If a reset happens during the wait, the
            // check after it ends this run before it touches the reel, the index or the grid
            // height.
            var generation = this.extendGeneration;
            m_BuffaloSkeleton.transform.localPosition = this.m_BuffaloSkeletonPosition;
            m_BuffaloSkeleton.ClearState();
            m_BuffaloRunSfx.Play();

            m_BuffaloSkeleton.state.AddEmptyAnimation(0, 0, 0);
            m_BuffaloSkeleton.state.SetAnimation(0, this.m_BuffaloRun, false);
            m_reelSkeleton.state.SetAnimation(0, this.m_reelLevelUpAnimation[extendIdx], false);
            // The mask starts stretching before the buffalo run ends, by the timing delay of this
            // stage. For example, a 2 s run with a 0.6 s delay calls ExtendMask at 1.4 s.
            this.Invoke(nameof(this.ExtendMask), this.m_BuffaloRun.Animation.Duration - m_TimingConfigDelay[extendIdx]);

            yield return WaitForSecondsCustom.Get(this.m_reelLevelUpAnimation[extendIdx].Animation.Duration);

            if (generation != this.extendGeneration)
            {
                yield break;
            }

            m_reelSkeleton.state.AddEmptyAnimation(0, 0, 0);
            m_reelSkeleton.state.SetAnimation(0, this.m_reelStaticAnimation[extendIdx], true);
            m_BuffaloSkeleton.ClearState();
            extendIdx++;
            // The index stops at 2, the last stage. A further Extend replays stage 2 instead of
            // indexing past the arrays.
            if (extendIdx >= MAX_EXTEND_COUNT)
            {
                extendIdx = 2;
            }

            m_Grid.IncrementColumnHeight(m_ColumnIndex);

            // Track 0 now holds the looping static animation set above. The wait ends when Spine
            // first reports it complete.
            yield return new WaitForSpineAnimationComplete(this.m_reelSkeleton.state.GetCurrent(0));
        }

        /// <summary>
        /// Tweens the mask's y scale from its current value up by columnMaskExtendOffset over half
        /// of the stage's timing delay. The x scale is kept on every update.
        /// </summary>
        private void ExtendMask()
        {
            var valueMask = this.maskParent.localScale.y;
            var r         = valueMask + this.columnMaskExtendOffset;
            tweener = DOTween.To(() => valueMask, x => valueMask = x, r, m_TimingConfigDelay[extendIdx] * 0.5f).OnUpdate(() => { this.maskParent.localScale = new Vector2(this.maskParent.localScale.x, valueMask); });
        }

        public IEnumerator ResetColumn()
        {
            this.StopCoroutine(this.Extend());
            this.extendGeneration++;
            // Drops a pending ExtendMask that Extend scheduled, so the mask is not stretched after
            // it has been reset to one.
            this.CancelInvoke(nameof(this.ExtendMask));
            tweener?.Kill();
            this.m_BuffaloSkeleton.ClearState();

            this.m_reelSkeleton.state.ClearTrack(0);

            if (this.extendIdx >= 0)
            {
                this.m_reelSkeleton.state.SetAnimation(0, this.m_reelLevelDownAnimation[this.extendIdx], false);
            }

            this.maskParent.localScale = Vector2.one;

            // The wait is the level-down length plus one second. It is skipped when extendIdx is
            // -1, that is, when the column was already reset.
            if (this.extendIdx >= 0)
            {
                yield return WaitForSecondsCustom.Get(this.m_reelLevelDownAnimation[this.extendIdx].Animation.Duration + c_RelevantDelay);
            }

            // Marks the column as unextended. ResetColumn and ExtendStatic read -1 this way, and
            // Setup sets the index back to 0.
            this.extendIdx = -1;

            this.m_BuffaloSkeleton.ClearState();
            this.m_reelSkeleton.ClearState();
            this.m_reelSkeleton.state.SetAnimation(0, this.m_reelStatic, false);
        }

        public void ExtendStatic(int rowIndex)
        {
            // CancelInvoke with no name cancels every pending Invoke on this component, including
            // ExtendMask.
            this.CancelInvoke();
            tweener?.Kill();
            extendIdx = rowIndex;

            this.m_reelSkeleton.state.ClearTrack(0);
            m_BuffaloSkeleton.ClearState();

            // Stage -1 only clears the reel and buffalo tracks and leaves the mask scale as it is.
            if (rowIndex == -1)
            {
                return;
            }

            m_reelSkeleton.ClearState();
            this.m_reelSkeleton.state.SetAnimation(0, this.m_reelStaticAnimation[rowIndex], false);
            // The y scale is offset times (stage + 1) plus c_RelevantDelay. For example, an offset
            // of 0.5 at stage 1 gives 0.5 × 2 + 1 = 2.
            var y = (this.columnMaskExtendOffset * (rowIndex + 1)) + c_RelevantDelay;
            this.maskParent.localScale = new Vector2(this.maskParent.localScale.x, y);
        }
    }
}
