/*
 * Holds one wheel slice's Inspector-set label, colour and reward amount. It also holds the runtime
 * values LuckyWheel fills in: the spawned SegmentSetup, the 1-based Index, the placement Angle and
 * the Weight.
 */
using System;
using UnityEngine;

namespace XR
{
    [Serializable]
    public class WheelSegment
    {
        [field: SerializeField]
        public string Label { get; set; }

        [field: SerializeField]
        public SegmentSetup SelectedSegment { get; set; }

        [field: SerializeField]
        public WHEEL_SEGMENT_COLOUR SegmentColor { get; set; }

        [field: SerializeField, Tooltip("Reward amount")]
        public int Amount { get; set; }

        public int Index { get; set; }
        public float Angle { get; set; }
        public double Weight { get; set; }
    }
}
