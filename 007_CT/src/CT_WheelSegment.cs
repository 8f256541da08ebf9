/*
 * One slice of a bonus wheel: a prize text or a sprite, plus a Spine animation, with its kind,
 * 1-based number and value read by the wheel controller. Set methods fill the text and value, and
 * on a multiplier wheel they also change the segment's PrizeKind at runtime. PlayWinAnim raises
 * the segment's sorting orders and plays the win loop. MoveText can then fly the prize text to a
 * target and put it back. Sorting orders and text position saved in Awake are what
 * SetDefaultOrderInLayer and MoveText restore.
 */
using System.Collections;
using DG.Tweening;
using Spine;
using Spine.Unity;
using TMPro;
using UnityEngine;

namespace CT {
    public class CT_WheelSegment : MonoBehaviour {
        [Header("General")]
        [SerializeField]
        private SpriteRenderer spriteRenderer;
        
        [SerializeField]
        private TextMeshPro prizeText;
        
        [Header("Spine Animation")]
        [SerializeField]
        private MeshRenderer meshRenderer;
        
        [SerializeField]
        private SkeletonAnimation spineAnim;
        
        [SpineAnimation]
        [SerializeField]
        private string staticAnim;

        [SpineAnimation]
        [SerializeField]
        private string winAnim;
        
        [Header("DON'T CHANGE")]
        [SerializeField]
        private PrizeKind prizeKind;

        [SerializeField]
        private int segment;

        /// <summary>
        /// Serialized but overwritten by SetSegmentDataForMultiplierWheel, and the wheel controller
        /// reads it when choosing where to stop.
        /// </summary>
        public PrizeKind PrizeKind => prizeKind;

        public int Segment => segment;

        public int SegmentValue { get; private set; }

        private Vector3 defaultPrizeTextPos;
        private int spineDefaultSortingOrder;
        private int textDefaultSortingOrder;
        private int spriteDefaultSortingOrder;

        private const int SORTING_ORDER_OFFSET = 2;
        private const string MULTIPLIER = "X";


        /// <summary>
        /// Captures sorting orders and the text's local position before any win or move changes
        /// them.
        /// </summary>
        private void Awake() {
            if (meshRenderer != null) {
                spineDefaultSortingOrder = meshRenderer.sortingOrder;
            }

            if (prizeText != null) {
                textDefaultSortingOrder = prizeText.sortingOrder;
                defaultPrizeTextPos = prizeText.rectTransform.localPosition;
            }

            if (spriteRenderer != null) {
                spriteDefaultSortingOrder = spriteRenderer.sortingOrder;
            }
        }

        /// <summary>
        /// Re-enabling the GameObject shows text and sprite again and restores default sorting
        /// orders.
        /// </summary>
        private void OnEnable() {
            SetChildActiveState(true);
        }

        /// <summary>
        /// The animation is set only when another one is playing, so an already running static loop
        /// is not restarted.
        /// </summary>
        public void SetStaticAnimation() {
            if(spineAnim.AnimationState != null) {
                if (spineAnim.AnimationState.GetCurrent(0).Animation.Name != staticAnim) {
                    spineAnim.AnimationState?.SetAnimation(0, staticAnim, true);
                }
            }
        }

        /// <summary>
        /// Only CASH_WIN segments show the formatted value, but every segment stores it, and the
        /// controller compares it when choosing a stop.
        /// </summary>
        public void SetSegmentDataForCashValueWheel(int value) {
            if (prizeKind == PrizeKind.CASH_WIN) {
                prizeText.text = PulltabsUtility.FormatCash(value);
            }

            SegmentValue = value;
        }

        /// <summary>
        /// A value of 0 shows the sprite, hides the text and makes the segment Exit. For example, 3
        /// hides the sprite, shows "3X" and makes it Multiplier.
        /// </summary>
        public void SetSegmentDataForMultiplierWheel(int value) {
            spriteRenderer.enabled = value == 0;
            spriteRenderer.gameObject.SetActive(value == 0);
            prizeText.enabled = value != 0;
            prizeText.gameObject.SetActive(value != 0);

            if (value > 0) {
                prizeText.text = value + MULTIPLIER;
                prizeKind = PrizeKind.Multiplier;
            } else {
                prizeKind = PrizeKind.Exit;
            }

            SegmentValue = value;
        }

        /// <summary>
        /// The win animation loops, so the wait ends after its first cycle while it keeps playing.
        /// </summary>
        public IEnumerator PlayWinAnim() {
           
            spineAnim.state.SetAnimation(0, winAnim, true);
            SetWinningOrderInLayer();

            yield return new WaitForSpineAnimationComplete(spineAnim.state.GetCurrent(0));
        }

        public IEnumerator MoveText(Transform targetTransform, float moveDuration) {
            // Raised by 10 so the moving text draws above the rest. SetChildActiveState(true)
            // below brings it back to the saved default.
            prizeText.sortingOrder += 10;
            
            var tween = prizeText.transform.DOMove(targetTransform.position, moveDuration);
            yield return tween.WaitForCompletion();

            prizeText.enabled = false;

            // For example, moveDuration 1 gives a 1 second flight, then 0.5 seconds with the text
            // hidden before it reappears at its original spot.
            yield return new WaitForSeconds(moveDuration / 2);

            SetChildActiveState(true);
            prizeText.rectTransform.localPosition = defaultPrizeTextPos;
        }

        /// <summary>
        /// Disabling only hides text and sprite. Enabling also resets all three sorting orders.
        /// </summary>
        public void SetChildActiveState(bool enable) {
            if (prizeText != null) {
                prizeText.enabled = enable;
            }

            if (spriteRenderer != null) {
                spriteRenderer.enabled = enable;
            }

            if (enable) {
                SetDefaultOrderInLayer();
            }
        }

        public void SetDefaultOrderInLayer() {
            if (meshRenderer != null) {
                meshRenderer.sortingOrder = spineDefaultSortingOrder;
            }

            if (prizeText != null) {
                prizeText.sortingOrder = textDefaultSortingOrder;
            }

            if (spriteRenderer != null) {
                spriteRenderer.sortingOrder = spriteDefaultSortingOrder;
            }
        }

        /// <summary>
        /// Falls back to the segment's own transform when no text is assigned, so callers get a
        /// non-null target.
        /// </summary>
        public Transform GetPrizeTextTransform() {
            if (prizeText == null) {
                return transform;
            }
            
            return prizeText.transform;
        }

        /// <summary>
        /// Adds SORTING_ORDER_OFFSET on each call without checking the current value, so repeated
        /// wins keep stacking until SetDefaultOrderInLayer runs.
        /// </summary>
        private void SetWinningOrderInLayer() {
            if (meshRenderer != null) {
                meshRenderer.sortingOrder += SORTING_ORDER_OFFSET;
            }

            if (prizeText != null) {
                prizeText.sortingOrder += SORTING_ORDER_OFFSET;
            }

            if (spriteRenderer != null) {
                spriteRenderer.sortingOrder += SORTING_ORDER_OFFSET;
            }
        }
    }
}
