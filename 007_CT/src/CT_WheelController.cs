/*
 * Spins one bonus wheel to the segment matching the bonus controller's current prize, then runs
 * that segment's win presentation. SetWheelSegment first fills the segments from prize strings.
 * RotateWheel then picks the stop segment, stores its 1-based number in lastSegmentNum, tweens
 * this transform and plays the segment's win animation. MoveText, SetChildActiveState and
 * GetWinningSegmentPrizeTextTransform look the winner up through that stored number, so they only
 * find a segment after RotateWheel has chosen one. OnEnable and OnSkip put the sorting orders back
 * to the saved defaults.
 */
using System.Collections;
using System.Linq;
using DG.Tweening;
using QuavoVia.Pool;
using UnityEngine;

namespace CT {
    public class CT_WheelController : MonoBehaviour {
        [Header("General")]
        [SerializeField]
        private CT_WheelBonusController bonusController;

        [SerializeField]
        private CT_WheelSegment[] wheelSegments;

        [SerializeField]
        private WheelType wheelType;

        public WheelType WheelType => wheelType;

        [Header("Misc")]
        [SerializeField]
        private SpriteRenderer wheelSpriteRenderer;

        [SerializeField]
        private SpriteRenderer pointerSpriteRenderer;
        
        [SerializeField]
        private GameObject overlayGO;

        [Header("Spin Settings")]
        [SerializeField]
        private int fullRotations = 3;

        [SerializeField]
        private float spinDuration = 2f;

        [SerializeField]
        private Ease spinEase = Ease.OutCubic;

        private Tween spinTween;
        private bool isSpinning;
        /// <summary>
        /// Holds the 1-based segment number chosen by the last RotateWheel, and is reset to -1 on
        /// enable.
        /// </summary>
        private int lastSegmentNum = -1;
        private int defaultWheelSortingOrder;
        private int defaultPointerSortingOrder;
        private AudioPoolObject m_AudioPool;
        private const string MULTIPLIER = "Multiplier_";

        private const float WHEEL_SPIN_OFFSET = 0.25f;
        private const int SORTING_ORDER_OFFSET = 2;


        /// <summary>
        /// Saves the authored sorting orders before any spin raises them, so OnEnable and OnSkip
        /// can restore them.
        /// </summary>
        private void Awake() {
            if (wheelSpriteRenderer != null) {
                defaultWheelSortingOrder = wheelSpriteRenderer.sortingOrder;
            }

            if (pointerSpriteRenderer != null) {
                pointerSpriteRenderer.enabled = true;
                defaultPointerSortingOrder = pointerSpriteRenderer.sortingOrder;
            }
        }

        /// <summary>
        /// Resets spin state and sorting orders so a re-enabled wheel starts as if unspun.
        /// </summary>
        private void OnEnable() {
            isSpinning = false;
            lastSegmentNum = -1;

            if (wheelSpriteRenderer != null) {
                wheelSpriteRenderer.sortingOrder = defaultWheelSortingOrder;
            }

            if (pointerSpriteRenderer != null) {
                pointerSpriteRenderer.enabled = true;
                pointerSpriteRenderer.sortingOrder = defaultPointerSortingOrder;
            }
        }

        /// <summary>
        /// Segment i takes prizeKinds[i % wheelSegments.Length]. Strings are turned into ints by
        /// GetPrizeValue. A JACKPOTS wheel changes no segment here and keeps its authored data.
        /// </summary>
        public void SetWheelSegment(string[] prizeKinds) {
            for (int i = 0; i < wheelSegments.Length; i++) {
                var segment = wheelSegments[i];
                var prize = prizeKinds[i % wheelSegments.Length];
                switch (wheelType) {
                    case WheelType.CASH_VALUES:
                        segment.SetSegmentDataForCashValueWheel(GetPrizeValue(prize));
                        break;
                    case WheelType.MULTIPLIERS:
                        segment.SetSegmentDataForMultiplierWheel(GetPrizeValue(prize));
                        break;
                }
            }
        }

        /// <summary>
        /// Coroutine that finishes only after the tween, the win animation and one end-of-frame
        /// wait. Callers that yield on it see the overlay, pointer and sorting order already in
        /// their post-win state.
        /// </summary>
        public IEnumerator RotateWheel() {
            var segment = GetSegmentToStopAt();

            int segmentNum = segment.Segment - 1;

            // Stored before the check below, so later lookups use this segment even when the spin
            // is aborted.
            lastSegmentNum = segment.Segment;

            if (segmentNum < 0) {
                Debug.LogError("[CT_WheelBonus] Unable to fetch segment number.");
                yield break;
            }

            // Stops a tween left from an earlier spin before starting a new one.
            if (spinTween != null && spinTween.IsActive()) { 
                spinTween.Kill(); 
                spinTween = null;
            }
            
            // If a spin is still flagged as running, the whole spin and win sequence is skipped.
            if (isSpinning == false) {

                this.m_AudioPool = Singleton<SoundManager>.Instance.PlayTimeline(bonusController.WheelSpinAudioClip);
                
                isSpinning = true;

                // Worked example with 8 segments, stop segment 3 and fullRotations 3: segmentAngle
                // is 45, stopAngle is -90, and totalRotation is 1080 - 90 = 990, so the target z
                // angle is -990.
                float maxAngle = 360;
                float segmentAngle = maxAngle / wheelSegments.Length;
                float stopAngle = -(segmentAngle * segmentNum);
                float totalRotation = maxAngle * fullRotations + stopAngle;

                Vector3 eulerRotation = Vector3.back * totalRotation;

                // FastBeyond360 keeps the extra full turns instead of taking the shortest path to
                // the final angle.
                spinTween = transform.DORotate(eulerRotation, spinDuration, RotateMode.FastBeyond360)
                    .SetEase(spinEase)
                    .OnComplete(() => {
                        // Runs when the tween ends normally and also when OnSkip forces it to
                        // complete. It swaps the looping spin sound for the stop sound and clears
                        // the spin flags.
                        Singleton<SoundManager>.Instance.StopSource(m_AudioPool);
                        bonusController.WheelStopAudioClip?.Play();
                        isSpinning = false;
                        spinTween = null;
                    });

                yield return spinTween.WaitForCompletion();

                // Wheel and pointer are raised by SORTING_ORDER_OFFSET before the overlay is
                // shown. OnSkip and OnEnable undo this.
                wheelSpriteRenderer.sortingOrder += SORTING_ORDER_OFFSET;
                pointerSpriteRenderer.sortingOrder += SORTING_ORDER_OFFSET;

                SetOverlayActiveState(true);

                if (bonusController.CurrentPrizeKind != PrizeKind.Exit) {
                    bonusController.WheelWinAudioClip?.Play();
                } else {
                    bonusController.WheelPooperAudioClip?.Play();
                }

                yield return segment.PlayWinAnim();


                // On an Exit prize the overlay stays on after the win animation.
                if (bonusController.CurrentPrizeKind != PrizeKind.Exit) {
                    SetOverlayActiveState(false);
                }

                // Pointer stays hidden until SetChildActiveState(true) or SetPointerState(true)
                // shows it again.
                pointerSpriteRenderer.enabled = false;

                yield return new WaitForEndOfFrame();
            }
        }

        public IEnumerator MoveText(Transform targetTranform, float moveDuration) {
            var segment = GetWheelSgement(lastSegmentNum);

            if (segment == null) {
                yield break;
            }

            yield return segment.MoveText(targetTranform, moveDuration);
        }

        /// <summary>
        /// Toggles the winning segment's text and sprite. On enable, the pointer's current sorting
        /// order becomes the new default that OnSkip later restores.
        /// </summary>
        public void SetChildActiveState(bool enable) {
            var segment = GetWheelSgement(lastSegmentNum);

            if (segment != null) {
                segment.SetChildActiveState(enable);

                if (enable && pointerSpriteRenderer != null) {
                    defaultPointerSortingOrder = pointerSpriteRenderer.sortingOrder;
                    pointerSpriteRenderer.enabled = true;
                }
            } else {
                Debug.LogError(
                    "[CT_WheelController] Unable to fetch wheel segment to show multiplied value");
            }
        }

        public void SetSegmentStaticAnim() {
            foreach (var segment in wheelSegments) {
                segment.SetStaticAnimation();
            }
        }

        /// <summary>
        /// DOTween's Complete jumps to the end and fires OnComplete, so the sound and flags end up
        /// as after a normal stop. Overlay, sorting orders and every segment's layers are then
        /// reset.
        /// </summary>
        public void OnSkip() {
            if (spinTween != null && spinTween.IsActive()) {
                if(this.m_AudioPool != null) {
                    Singleton<SoundManager>.Instance.StopSource(this.m_AudioPool);
                }
                
                spinTween.Complete();
                isSpinning = false;
            }

            overlayGO.SetActive(false);

            wheelSpriteRenderer.sortingOrder = defaultWheelSortingOrder;
            pointerSpriteRenderer.sortingOrder = defaultPointerSortingOrder;

            foreach (var segment in wheelSegments) {
                segment.SetDefaultOrderInLayer();
            }
        }

        public void SetOverlayActiveState(bool enable) {
            if (overlayGO != null) {
                overlayGO.SetActive(enable);
            }
        }

        public Transform GetWinningSegmentPrizeTextTransform() {
            var segment = GetWheelSgement(lastSegmentNum);

            if (segment == null) {
                return null;
            }
            
            return segment.GetPrizeTextTransform();
        }

        /// <summary>
        /// Example: "250" gives FormatCash(250), "12.7" is floored to 12 before formatting, and
        /// text that parses as neither number gives an empty string.
        /// </summary>
        private string GetPrize(string prize) {
            int numPrize;

            if (int.TryParse(prize, out numPrize))
                return PulltabsUtility.FormatCash(numPrize);
            float floatPrize;

            if (float.TryParse(prize, out floatPrize)) {
                numPrize = Mathf.FloorToInt(floatPrize);
                return PulltabsUtility.FormatCash(numPrize);
            }

            return string.Empty;
        }

        /// <summary>
        /// Example: "12" gives 12 and "Multiplier_5" gives 5. Anything else, including
        /// "Multiplier_x", gives 0, which a multiplier wheel turns into an Exit segment.
        /// </summary>
        private int GetPrizeValue(string prize) {
            int val;

            if (int.TryParse(prize, out val)) {
                return val;
            }

            if (prize.StartsWith(MULTIPLIER, System.StringComparison.Ordinal)) {
                int prefixLength = MULTIPLIER.Length;
                string valPart = prize.Substring(prefixLength, prize.Length - prefixLength);
                if (int.TryParse(valPart, out val)) {
                    return val;
                }
            }

            return 0;
        }

        /// <summary>
        /// First choice is a CASH_WIN or Multiplier segment whose kind and value both match the
        /// bonus controller. Next is the first segment of the same kind, as used for Exit or
        /// jackpot kinds. Last is element 0.
        /// </summary>
        private CT_WheelSegment GetSegmentToStopAt() {
            foreach (var segment in wheelSegments) {
                if (segment.PrizeKind == bonusController.CurrentPrizeKind) {
                    if ((segment.PrizeKind == PrizeKind.CASH_WIN) &&
                         segment.SegmentValue == bonusController.CurrentPrizeValue) {
                        return segment;
                    }

                    if ((segment.PrizeKind == PrizeKind.Multiplier) && 
                         segment.SegmentValue == bonusController.CurrentPrizeValue) {
                        return segment;
                    }
                }
            }

            var prizeSegment = wheelSegments.FirstOrDefault(x => x.PrizeKind == bonusController.CurrentPrizeKind);

            if (prizeSegment != null) {
                return prizeSegment;
            }

            return wheelSegments[0];
        }

        /// <summary>
        /// Matches on each segment's serialized 1-based number, not on its array index. It returns
        /// null when nothing matches, for example with -1.
        /// </summary>
        private CT_WheelSegment GetWheelSgement(int segmentNum) {
            return wheelSegments.FirstOrDefault(w => (w.Segment == segmentNum));
        }

        public void SetPointerState(bool enable) {
            if (pointerSpriteRenderer != null) {
                pointerSpriteRenderer.enabled = enable;
            }
        }
    }
}
