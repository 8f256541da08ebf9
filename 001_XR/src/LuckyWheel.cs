/*
 * Builds a prize wheel from the wheelPieces array, spins it with DOTween to a slice chosen by the
 * caller, and drives Spine intro and outro clips on its parts. On Start, segments are cloned from
 * a resized template and spread at equal angles with divider lines, then each gets a 1-based
 * index. A spin-start handler is also registered that fades out the previously won slice.
 * SpinWheel turns the wheel circle several full turns plus the target slice's offset. On
 * completion it clears the spinning flag, raises the end callback and plays the won slice's intro.
 */
using DG.Tweening;
using Spine;
using Spine.Unity;
using TMPro;
using UnityEngine;
using System;

namespace XR
{
    /// <summary>
    /// Groups the per-part clip sets so WheelIntroAnimation and WheelOutroAnimation can pick
    /// matching clips for all five Spine parts of the wheel.
    /// </summary>
    [Serializable]
    public class AllWheelSpineClipReference
    {
        public ReferenceAnimation outerSpineReference;
        public ReferenceAnimation wheelSpineReference;
        public ReferenceAnimation borderDotsSpineReference;
        public ReferenceAnimation tickerSpineReference;
        public ReferenceAnimation centerFlowerSpineReference;
    }

    /// <summary>
    /// The intro and outro asset names are passed to Spine's SetAnimation; the background part's
    /// intro duration also sets how long segments stay hidden.
    /// </summary>
    [Serializable]
    public class ReferenceAnimation
    {
        public AnimationReferenceAsset introAnim;
        public AnimationReferenceAsset idleAnim;
        public AnimationReferenceAsset outroAnim;
    }

    public class LuckyWheel : MonoBehaviour
    {
        /// <summary>
        /// Single-subscriber callbacks: the OnWheelSpin setters replace rather than add, so a later
        /// OnWheelSpinStart call drops the outro handler that Start installs.
        /// </summary>
        Action OnSpinWheelStartEvent;
        Action<WheelSegment> OnSpinWheelEndEvent;

        [Header("Ease")]
        [SerializeField] private Ease m_spinEase = Ease.OutBounce;

        [Header("References :")]
        [SerializeField] private GameObject m_linePrefab;
        [SerializeField] private Transform m_linesParent;
        [Space]
        [SerializeField] private Transform m_luckyWheelTransform;
        [SerializeField] private Transform m_wheelCircle;
        [SerializeField] private SegmentSetup m_wheelSegmentPrefab;
        [SerializeField] private Transform m_wheelSegmentParent;
        [SerializeField] private Collider2D m_TickerCollider2D;

        [Space]
        [Header("Spine Animation GameObject References : ")]
        [SerializeField] private SkeletonAnimation m_outerBorderSpine;
        [SerializeField] private SkeletonAnimation m_wheelBackgroundSpine;
        [SerializeField] private SkeletonAnimation m_borderDotsSpine;
        [SerializeField] private SkeletonAnimation m_tickerSpine;
        [SerializeField] private SkeletonAnimation m_centerFlowerSpine;

        [Space]
        [SerializeField] private AllWheelSpineClipReference m_allWheelSpineClipReference;
        [Space]
        [Header("Audios")]
        [SerializeField] private AudioSource m_AudioSource;
        [SerializeField] private AudioClip m_TickAudioClip;
        [SerializeField, Range(0f, 1f)] private float m_Volume = 0.5f;
        [SerializeField, Range(-3f, 3f)] private float m_Pitch = 1f;
        [Space]
        [Header("Picker wheel settings :")]
        [Range(1, 20)] public int m_SpinDuration = 8;
        [SerializeField, Range(1f, 3f)] private float m_wheelSize = 1f;
        [SerializeField] private int m_numberOfWheelRotations;
        

        [Space]
        [Header("Picker wheel pieces :")]
        public WheelSegment[] wheelPieces;

        /// <summary>
        /// Segment rect sizes used for the largest wheel (16 pieces, min size) and the smallest (2
        /// pieces, max size); GenerateLuckyWheel interpolates between them by piece count.
        /// </summary>
        Vector2 m_SegmentMinSize = new Vector2(81f, 146f);
        Vector2 m_SegmentMaxSize = new Vector2(144f, 213f);

        public bool IsSpinning { get { return m_isSpinning; } }

        System.Random m_Random = new System.Random();

        bool m_isSpinning = false;

        const int c_SEGMENTS_MIN = 2;
        const int c_SEGMENTS_MAX = 16;

        /// <summary>
        /// Derived in InitializeLuckyWheel from the piece count, e.g. 8 pieces give 45, 22.5 and
        /// 16.875 degrees.
        /// </summary>
        float m_pieceAngle;
        float m_halfPieceAngle;
        float m_halfPieceAngleWithPaddings;
        private double m_AccumulatedWeight;

        private WheelSegment currentSegment;
        private void Start()
        {
            InitializeLuckyWheel();

            // Before each new spin, fades out the slice won last time; on the first spin
            // currentSegment is still null and nothing happens.
            OnWheelSpinStart(() => 
            {
                currentSegment?.SelectedSegment.OutroSelectedSegment();
            });
        }
        
        private void InitializeLuckyWheel()
        {
            // Angles must be set before GenerateLuckyWheel, because CreateSegment places slices
            // and divider lines with them.
            m_pieceAngle = 360f / wheelPieces.Length;
            m_halfPieceAngle = m_pieceAngle / 2f;
            m_halfPieceAngleWithPaddings = m_halfPieceAngle - (m_halfPieceAngle / 4f);

            GenerateLuckyWheel();
            CalculateWeightsAndIndices();

            AudioSetup();
        }

        

        private void AudioSetup()
        {
            m_AudioSource.clip = m_TickAudioClip;
            m_AudioSource.volume = m_Volume;
            m_AudioSource.pitch = m_Pitch;
        }

        public void WheelIntroAnimation()
        {
            m_outerBorderSpine.AnimationState.SetAnimation(0, m_allWheelSpineClipReference.outerSpineReference.introAnim.name, false);
            m_wheelBackgroundSpine.AnimationState.SetAnimation(0, m_allWheelSpineClipReference.wheelSpineReference.introAnim.name, false);
            m_borderDotsSpine.AnimationState.SetAnimation(0, m_allWheelSpineClipReference.borderDotsSpineReference.introAnim.name, false);
            m_tickerSpine.AnimationState.SetAnimation(0, m_allWheelSpineClipReference.tickerSpineReference.introAnim.name, false);
            m_centerFlowerSpine.AnimationState.SetAnimation(0, m_allWheelSpineClipReference.centerFlowerSpineReference.introAnim.name, false);

            // Wait for wheel intro animation to play once
            Invoke(nameof(ShowWheelSegments), m_allWheelSpineClipReference.wheelSpineReference.introAnim.Animation.Duration);
        }
        
        private void ShowWheelSegments() 
        {
            // Flips visibility rather than setting it, so intro and outro must alternate: two
            // intros in a row would hide the segments again.
            m_wheelSegmentParent.gameObject.SetActive(!m_wheelSegmentParent.gameObject.activeInHierarchy);
        }

        public void WheelOutroAnimation()
        {
            // The won slice starts its outro alongside the wheel parts, before the segment parent
            // is toggled.
            currentSegment?.SelectedSegment.OutroSelectedSegment();
            m_outerBorderSpine.AnimationState.SetAnimation(0, m_allWheelSpineClipReference.outerSpineReference.outroAnim.name, false);
            m_wheelBackgroundSpine.AnimationState.SetAnimation(0, m_allWheelSpineClipReference.wheelSpineReference.outroAnim.name, false);
            m_borderDotsSpine.AnimationState.SetAnimation(0, m_allWheelSpineClipReference.borderDotsSpineReference.outroAnim.name, false);
            m_tickerSpine.AnimationState.SetAnimation(0, m_allWheelSpineClipReference.tickerSpineReference.outroAnim.name, false);
            m_centerFlowerSpine.AnimationState.SetAnimation(0, m_allWheelSpineClipReference.centerFlowerSpineReference.outroAnim.name, false);

            ShowWheelSegments();
        }

       

        /// <summary>
        /// Generate Lucky Wheel using blank prefabs
        /// </summary>
        private void GenerateLuckyWheel()
        {
            // Replaces the prefab reference with a scene copy that is resized once; every
            // CreateSegment clone is made from this copy and so inherits its size, and the copy
            // itself is destroyed afterwards.
            m_wheelSegmentPrefab = InstantiatePiece();

            var rectTransform = m_wheelSegmentPrefab.GetChildParent();

            // InverseLerp clamps to 0..1, so 2 pieces get the max 144x213, 16 or more get 81x146,
            // and 9 pieces land halfway at 112.5x179.5.
            var size = Mathf.Lerp(m_SegmentMinSize.x, m_SegmentMaxSize.x, 1 - Mathf.InverseLerp(c_SEGMENTS_MIN, c_SEGMENTS_MAX, wheelPieces.Length));
            var sizeY = Mathf.Lerp(m_SegmentMinSize.y, m_SegmentMaxSize.y, 1 - Mathf.InverseLerp(c_SEGMENTS_MIN, c_SEGMENTS_MAX, wheelPieces.Length));

            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sizeY);

            for (int i = 0; i < wheelPieces.Length; i++)
            {
                CreateSegment(i);
            }

            Destroy(m_wheelSegmentPrefab.gameObject);
        }

        private void CreateSegment(int index)
        {
            WheelSegment segment = wheelPieces[index];
            
            SegmentSetup instSegment = InstantiatePiece();
            instSegment.SetSegment(segment.SegmentColor, segment.Label, segment.Amount);
            // Linking the spawned view back to the data lets the spin completion and the
            // spin-start handler animate the won slice.
            segment.SelectedSegment = instSegment;

            // Lines
            var line = Instantiate(m_linePrefab, m_linesParent.position, Quaternion.identity, m_linesParent);
            // Offsetting by half a piece puts the divider on the border between this slice and the
            // next, e.g. 22.5 degrees for slice 0 of 8.
            line.transform.RotateAround(m_wheelSegmentParent.position, Vector3.back, (m_pieceAngle * index + m_halfPieceAngle));

            segment.Angle = m_pieceAngle * index;
            // Slice i sits i piece-angles from slice 0, the same amount SpinWheel later undoes to
            // bring it back to slice 0's starting spot.
            instSegment.transform.RotateAround(m_wheelSegmentParent.position, Vector3.back, (m_pieceAngle * index));
        }

        private SegmentSetup InstantiatePiece()
        {
            return Instantiate(m_wheelSegmentPrefab, m_wheelSegmentParent.position, Quaternion.identity, m_wheelSegmentParent);
        }

        public void SpinWheel(int index)
        {
            // The ticker collider stays enabled while the wheel turns and is switched off in
            // OnComplete.
            m_TickerCollider2D.enabled = true;

            // Calls while a spin is running do nothing further, so a second request cannot
            // retarget the wheel mid-rotation.
            if (!m_isSpinning)
            {
                m_isSpinning = true;

                OnSpinWheelStartEvent?.Invoke();

                // Adjust index to match wheel segments from top to clockwise
                index -= 1;

                // After the shift, index is 0-based, so callers pass the 1-based Index set in
                // CalculateWeightsAndIndices, from 1 to wheelPieces.Length.
                var segment = wheelPieces[index];

                currentSegment = segment;

                // Negates the angle CreateSegment rotated this slice by, so the wheel stops with
                // the slice where slice 0 began.
                var angle = -(m_pieceAngle * index);

                // With 8 pieces, 5 rotations and a requested index of 3 (2 after the shift), angle
                // is -90 and the target is 1710 degrees. A random offset within plus or minus
                // 11.25 then varies the rest point while keeping it inside the slice's middle
                // half.
                var targetAngle = 360f * m_numberOfWheelRotations + angle;
                var randomOffset = UnityEngine.Random.Range(-m_pieceAngle * 0.25f, m_pieceAngle * 0.25f);

                targetAngle += randomOffset;

                Vector3 rotateTarget = Vector3.back * targetAngle;

                // FastBeyond360 makes DOTween rotate through the whole value, full turns included,
                // instead of taking the shortest path.
                m_wheelCircle
                .DORotate(rotateTarget, m_SpinDuration, RotateMode.FastBeyond360)
                .SetEase(m_spinEase)
                .OnComplete(() =>
                {
                    m_TickerCollider2D.enabled = false;

                    m_isSpinning = false;

                    // The end callback runs before the won slice's intro animation starts.
                    OnSpinWheelEndEvent?.Invoke(segment);

                    segment.SelectedSegment.IntroSelectedSegment();
                });
            }
        }

        public void OnWheelSpinStart(Action action)
        {
            OnSpinWheelStartEvent = action;
        }

        public void OnWheelSpinStop(Action<WheelSegment> action)
        {
            OnSpinWheelEndEvent = action;
        }



        /// <summary>
        /// Returns the first piece whose Weight is at least a random value scaled by
        /// m_AccumulatedWeight, or 0 if none qualifies.
        /// </summary>
        private int GetRandomSegmentIndex()
        {
            double r = m_Random.NextDouble() * m_AccumulatedWeight;

            for (int i = 0; i < wheelPieces.Length; i++)
                if (wheelPieces[i].Weight >= r)
                    return i;

            return 0;
        }

        /// <summary>
        /// Gives each piece the 1-based Index that SpinWheel expects, and copies
        /// m_AccumulatedWeight into its Weight.
        /// </summary>
        private void CalculateWeightsAndIndices()
        {
            for (int i = 0; i < wheelPieces.Length; i++)
            {
                var segment = wheelPieces[i];
                segment.Weight = m_AccumulatedWeight;
                segment.Index = i + 1;
            }
        }
        // Update Editor Changes
        private void OnValidate()
        {
            // OnValidate runs in the editor when Inspector values change, so m_wheelSize previews
            // live; z stays at 1.
            if (m_luckyWheelTransform != null)
            {
                m_luckyWheelTransform.localScale = new Vector3(m_wheelSize, m_wheelSize, 1f);
            }
        }
    }
}
