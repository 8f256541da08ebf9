/*
 * Drives one grid cell of this game on top of XR_GridSlotBase: it holds the cell's prize and its
 * TextMeshPro label, a jackpot type and tint states for collector and HnR views, and forwards
 * expectation, idle-breaker and collect calls to an XR_GridSlotSymbol. The scale captured in Awake
 * is what ResetAnimation and the soaring-wilds scale-back return to after AppearRaw shrinks an
 * H_Zeppelin cell.
 */
using System.Collections;
using _Core._Scripts.Utility;
using DG.Tweening;
using JazzDev.Easing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace XR
{
    public class XR_GridSlot : XR_GridSlotBase
    {
        [SerializeField] private TextMeshPro prizeValue;
        public int SlotPrize => prize;
        public SymbolType JackpotType => jackpotType;
        public Vector3 PrizeTextPosition => prizeValue.transform.position;

        [Header("Expectation Soaring Wilds")]
        [SerializeField]
        private float expectationAppearScale = 0.75f;

        [SerializeField]
        private float soaringWildsExpectAnimEndDelay = 0.8f;

        [SerializeField]
        private float soaringWildsExpectRowDelayMultiplier = 0.2f;

        private Vector3 defaultGridSlotScale;
        private int prize = 0;
        private SymbolType jackpotType = SymbolType.Empty;

        protected override void Awake()
        {
            base.Awake();
            defaultGridSlotScale = transform.localScale;
        }

        public void SetJackpot(SymbolType type)
        {
            jackpotType = type;
        }

        public override void Appear(bool immediate = false)
        {
            base.Appear(immediate);

            this.SlotSymbol.renderEnabled = true;
        }

        public override void AppearRaw()
        {
            base.AppearRaw();
            this.SlotSymbol.renderEnabled = true;

            // Only H_Zeppelin cells shrink, to expectationAppearScale, 0.75 by default.
            if (this.Symbol == SymbolType.H_Zeppelin)
            {
                transform.localScale = Vector3.one * this.expectationAppearScale;
            }
        }

        public void SetSlotColor(Color darkenedColorInCollector)
        {
            this.SpriteRenderer.color = darkenedColorInCollector;
        }

        /// <summary>
        /// Whitens the cell only for a positive value; 0 hides the label and keeps the current
        /// tint.
        /// </summary>
        public void HighlightSlot(int value)
        {
            ShowPrize(value, false);
            if (value > 0)
                SetSlotColor(Color.white);
        }

        /// <summary>
        /// prize is stored even when the label is hidden, so SlotPrize reports it regardless of
        /// forceHide; spaces in the formatted cash become line breaks so the amount stacks.
        /// </summary>
        public void ShowPrize(int value, bool forceHide = false)
        {
            prize = value;
            if (Symbol == SymbolType.H_Bonus1 || Symbol == SymbolType.H_Bonus3 || Symbol == SymbolType.H_Bonus4)
            {
                if (prizeValue != null)
                {
                    if (!forceHide && value > 0)
                    {
                        prizeValue.gameObject.SetActive(true);
                        prizeValue.text = Alrito.PullTabsCommon.PulltabsUtility.FormatCash(value, false).Replace(" ", "\n");
                    }
                    else
                    {
                        // Hiding a bonus symbol's label also clears its text; the other branch
                        // only deactivates the label and keeps its old text.
                        prizeValue.gameObject.SetActive(false);
                        prizeValue.text = string.Empty;
                    }
                }
            }
            else
            {
                if (prizeValue != null)
                {
                    if (!forceHide && value > 0)
                    {
                        prizeValue.gameObject.SetActive(true);
                        prizeValue.text = (Alrito.PullTabsCommon.PulltabsUtility.FormatCash(value, false)).Replace(" ", "\n");
                    }
                    else
                    {
                        prizeValue.gameObject.SetActive(false);
                    }
                }
            }
        }

        public override void SetSortingOrder(int sortingOrder)
        {
            base.SetSortingOrder(sortingOrder);
            // Keeps the label two sorting steps above the slot so it draws over the symbol;
            // prizeValue must be assigned, as there is no null check.
            prizeValue.sortingOrder = sortingOrder + 2;
        }

        #region HNR
        public void AppearForHnR(bool setDark)
        {
            Appear();
            // Hidden HnR cells are always darkened, shown ones only when setDark is true.
            SetSlotColor(setDark ? darkenColor : Color.white);
        }

        public void HideForHnR()
        {
            Hide();
            SetSlotColor(darkenColor);
        }
        #endregion

        public void FadeOut(float time)
        {
            // Color is a struct, so the tween animates a local copy's alpha and writes it back to
            // the renderer on every update, reaching 0 after time seconds.
            Color color = this.SpriteRenderer.color;
            DOTween.To(() => color.a, 
                x => color.a = x,
                0, 
                time)
            .OnUpdate(() => this.SpriteRenderer.color = color)
            .SetEase(Ease.InOutCubic);
        }

        private IEnumerator StartFadeOut()
        {
            // Lowers alpha by deltaTime each frame and clamps at 0 so the loop ends; from full
            // alpha this takes about one second.
            while(this.SpriteRenderer.color.a > 0)
            {
                Color tempColor = this.SpriteRenderer.color;
                tempColor.a -= Time.deltaTime;
                if (tempColor.a < 0)
                    tempColor.a = 0;

                this.SpriteRenderer.color = tempColor;
                yield return null;
            }
        }

        public override void Expect()
        {
            base.Expect();
            SetFocused(true);
        }

        public void StopExpect()
        {
            GetSlotSymbol<XR_GridSlotSymbol>().StopExpect();
            SetFocused(true);
        }

        public void PlayIdleBreaker()
        {
            var symbol = this.GetSlotSymbol<XR_GridSlotSymbol>();
            symbol.ResetAnimation();
            symbol.PlayIdleBreaker(0);
        }

        public void StopIdleBreaker()
        {
            this.GetSlotSymbol<XR_GridSlotSymbol>().SetIdleAnimation();
        }

        public bool SymbolHasIdleAnimationBreaker()
        {
            return this.GetSlotSymbol<XR_GridSlotSymbol>().HasIdleBreakerAnimation();
        }

        /// <summary>
        /// The cast yields null for a symbol that is not an XR_GridSlotSymbol, and then nothing
        /// happens.
        /// </summary>
        public virtual void Collect()
        {
            (this.SlotSymbol as XR_GridSlotSymbol)?.Collect();
        }

        public override void ResetAnimation()
        {
            base.ResetAnimation();
            transform.localScale = defaultGridSlotScale;
        }

        public void StopSoaringWildExpectationScale()
        {
            StartCoroutine(StopScaleAnimation());

            IEnumerator StopScaleAnimation()
            {
                // Lower rows wait longer: with the defaults the unscaled delay is 0.8 plus 0.2 per
                // row, e.g. 1.2 seconds for row 2, before a 0.25 second linear scale back to the
                // default.
                yield return WaitForSecondsCustom.Get(soaringWildsExpectAnimEndDelay + GetCoords().y * soaringWildsExpectRowDelayMultiplier, unscaledTime: true);
                transform.ScaleTo(this, AnimRoutineConfigVector3.Get(default(Vector3), default(Vector3), 0.25f, default(EAnimTimeType), 0, false, 1f), defaultGridSlotScale, Interpolator.Get(EaseStyle.Linear));
            }
        }

        public override void SetFocused(bool value, bool useTransition = true)
        {
            base.SetFocused(value, useTransition);
            // The prize label follows focus: white when focused, darkenColor otherwise.
            prizeValue.color = value ? Color.white : darkenColor;
        }

        /// <summary>
        /// Returns whether SpriteRenderer is present, not the renderer itself.
        /// </summary>
        public bool GetSpriteRenderer()
        {
            return SpriteRenderer != null;
        }
    }
}
