/*
 * Drives one wheel slice's view: SetSegment fills the label and reward text and records the
 * colour. That colour selects its intro, loop and outro Spine clips from m_SegmentDetailsList. A
 * win plays the intro, then switches to a looping clip after the intro's length. An outro plays
 * and then deactivates the Spine object after the outro's length.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Spine;
using Spine.Unity;
using System;

namespace XR
{
    /// <summary>
    /// One entry per colour; GetSegmentDetail uses the first entry whose colour matches the
    /// slice's.
    /// </summary>
    [Serializable]
    public class SegmentDetails
    {
        public WHEEL_SEGMENT_COLOUR WheelSegmentColour;
        public AnimationReferenceAsset WSC_LoopAnim;
        public AnimationReferenceAsset WSC_IntroAnim;
        public AnimationReferenceAsset WSC_OutroAnim;
    }
    public class SegmentSetup : MonoBehaviour
    {
        public void SetSegment(WHEEL_SEGMENT_COLOUR segmentColor, string label, float rewardValue)
        {
            m_SegmentColor = segmentColor;
            m_LabelTMP.text = label;
            // The reward is shown with a leading dollar sign, e.g. 25 becomes $25.
            m_RewardTMP.text = $"${rewardValue}";

            m_LabelTMP.font = m_LabelFont;
            m_RewardTMP.font = m_RewardFont;
        }

        public void IntroSelectedSegment()
        {
            // The Spine object is activated even when no clip set matches, so
            // OutroSelectedSegment's active check will pass later.
            m_SegmentSpine.gameObject.SetActive(true);
            var animRef = GetSegmentDetail();

            if(animRef == null) return;

            m_SegmentSpine.AnimationState.SetAnimation(0, animRef.WSC_IntroAnim.name, false);

            // The loop clip replaces the intro only after the intro's own duration has elapsed.
            Invoke(nameof(PopupSelectedSegment), animRef.WSC_IntroAnim.Animation.Duration);
        }
        public void PopupSelectedSegment()
        {
            var animRef = GetSegmentDetail();

            if(animRef == null) return;

            m_SegmentSpine.AnimationState.SetAnimation(0, animRef.WSC_LoopAnim.name, true);
        }

        public void OutroSelectedSegment()
        {
            // Returns early for slices that are not showing, so the spin-start handler can call
            // this on any previous winner without replaying an outro.
            if(!m_SegmentSpine.gameObject.activeInHierarchy) return;

            var animRef = GetSegmentDetail();

            if(animRef == null) return;

            m_SegmentSpine.AnimationState.SetAnimation(0, animRef.WSC_OutroAnim.name, false);

            Invoke(nameof(HideSegment), animRef.WSC_OutroAnim.Animation.Duration);
        }

        private void HideSegment()
        {
            m_SegmentSpine.gameObject.SetActive(false);
        }

        [SerializeField] private SkeletonAnimation m_SegmentSpine;
        [SerializeField] private RectTransform m_ChildParent;
        [SerializeField] private TextMeshPro m_LabelTMP;
        [SerializeField] private TextMeshPro m_RewardTMP;
        [SerializeField] private TMP_FontAsset m_LabelFont;
        [SerializeField] private TMP_FontAsset m_RewardFont;
        [SerializeField] private WHEEL_SEGMENT_COLOUR m_SegmentColor;
        [Space]
        [SerializeField] List<SegmentDetails> m_SegmentDetailsList;

        /// <summary>
        /// Linear search; returns null when the colour has no entry, which makes every animation
        /// method return early.
        /// </summary>
        private SegmentDetails GetSegmentDetail()
        {
            foreach(var SegmentDetail in m_SegmentDetailsList)
            {
                if(SegmentDetail.WheelSegmentColour == m_SegmentColor)
                {
                    return SegmentDetail;
                }
            }

            return null;
        }

        public RectTransform GetChildParent() { return m_ChildParent; }
    }
}
