/*
 * Grid slot view for this game. It shows either a prize amount or an "x" multiplier in a text mesh
 * over the symbol, and switches the slot between darkened and white for the hold-and-respin style
 * rounds. It raises the slot's sorting order and frees it from its mask while a trigger plays,
 * then restores both. It also scales the wild expectation symbol down on appear and back to the
 * scale captured in Awake after a row-staggered delay.
 */
using System.Collections;
using DG.Tweening;
using _Core._Scripts.Utility;
using QuavoVia.Easing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Color = UnityEngine.Color;

namespace Games.ZR._Scripts
{
    public class ZRGridSlot : ZRGridSlotBase
    {
        [SerializeField] private TextMeshPro prizeValue;
        /// <summary>
        /// Font size cap for prize text. Multiplier text can raise it to 20.
        /// </summary>
        private const int        DefaultMaxSize = 7;
        /// <summary>
        /// Captured in Awake and used as the target for every scale reset.
        /// </summary>
        private Vector3          defaultGridSlotScale;
        private int              prize;
        public  TextMeshPro      PrizeValueText       => prizeValue;
        public  int              SlotPrize            => prize;
        public  Transform        PrizeTextTRansform   => prizeValue.transform;
        public  SpriteRenderer   BGMask;
        /// <summary>
        /// Saved in OnTriggerBegins and restored in OnTriggerEnds, so those two are expected to run
        /// as a pair.
        /// </summary>
        private int              defaultSortingOrder;
        #region Expectation Soaring Wilds

        [Header("Expectation Soaring Wilds")]
        [SerializeField]
        private float expectationAppearScale = 0.75f;
        [SerializeField]
        private float soaringWildsExpectAnimEndDelay = 0.8f;
        [SerializeField]
        private float soaringWildsExpectRowDelayMultiplier = 0.2f;

        /// <summary>
        /// Waits the end delay plus a per-row step, then eases back to the default scale. With the
        /// defaults, a slot in row 2 waits 0.8 + 2*0.2 = 1.2 s, so lower rows settle later.
        /// </summary>
        private IEnumerator DelayedSwExpectScaleReset()
        {
            yield return WaitForSecondsCustom.Get(soaringWildsExpectAnimEndDelay + GetCoords().y*soaringWildsExpectRowDelayMultiplier);
            transform.ScaleTo(this, AnimRoutineConfigVector3.Get(),
                                     defaultGridSlotScale,
                                     Interpolator.Get(EaseStyle.CubicOut),
                                     onComplete: null,
                                     onStep: null);
        }
        #endregion
        protected override void Awake()
        {
            base.Awake();
            defaultGridSlotScale = transform.localScale;
        }

        public override void Appear(bool immediate = false)
        {
            base.Appear(immediate);
            SlotSymbol.renderEnabled = true;
        }
        public void SetToDefaultPosition()
        {
            slotSymbol.transform.localPosition = Vector2.zero;
        }
        
        public void SetPrize(int value)
        {
            prize = value;
        }
        
        public override void AppearRaw()
        {
            base.AppearRaw();
            SlotSymbol.renderEnabled = true;
            if (Symbol == SymbolType.ZR_WildExpectation)
            {
                // The scale is absolute, not relative to the default scale, and stays until
                // ResetAnimation or the delayed reset restores it.
                transform.localScale = Vector3.one * expectationAppearScale;
            }
        }
        
        public void SetSlotColor(Color darkenedColorInCollector)
        {
            SpriteRenderer.color  = darkenedColorInCollector;
        }
        
        /// <summary>
        /// Hides the text for values of 0 or less. Only a positive value turns the slot white;
        /// otherwise its colour is left as it was.
        /// </summary>
        public void HighlightSlot(int value,bool isMultiplierFeature = false)
        {
            prizeValue.enabled = value > 0;
            ShowPrize(value,isMultiplierFeature);
            if(value>0)
                SetSlotColor(Color.white);
        }
        
        public void SetMaskInteraction(SpriteMaskInteraction interaction)
        {
            if (SpriteRenderer != null)
            {
                SpriteRenderer.maskInteraction = interaction;
            }
        }
        
        public void ShowPrize(int value,bool isMultiplierFeature=false)
        {
            prize = value;
            if (value > 0)
            {
                prizeValue.gameObject.SetActive(true);
                prizeValue.fontSizeMax = DefaultMaxSize;
                // Breaks the formatted cash string at its spaces so each part sits on its own line
                // inside the slot.
                prizeValue.text        = PulltabsUtility.FormatCash(value, false).Replace(" ", "\n");
                SetPrizeColor(false);
            }
            else
            {
                prizeValue.gameObject.SetActive(false);
            }
        }
        
        public override void SetSortingOrder(int sortingOrder)
        {
            base.SetSortingOrder(sortingOrder);
            if (prizeValue != null)
            {
                // Keeps the prize text two orders above the slot so it draws over the symbol.
                prizeValue.sortingOrder = sortingOrder + 2;
            }
        }
        
        public void AppearForHnR(bool setDark)
        {
            Appear();
            SetSlotColor(setDark ? darkenColor : Color.white);
        }
        
        public void HideForHnR()
        {
            Hide();
            SetSlotColor(darkenColor);
        }

        public override void Expect()
        {
            base.Expect();
            this.SetFocused(true, true);
        }

        public void StopExpect()
        {
            GetSlotSymbol<ZRGridSlotSymbol>().StopExpect();
            this.SetFocused(true, true);
        }
        
        public void PlayIdleBreaker()
        {
            var symbol = GetSlotSymbol<ZRGridSlotSymbol>();
            symbol.ResetAnimation();
            if(symbol.gameObject.active)
                symbol.PlayIdleBreaker(0);
        }

        public void PlayUpgrade(SymbolType type)
        {
            var symbol = GetSlotSymbol<ZRGridSlotSymbol>();
            symbol.ResetAnimation();
            symbol.PlayUpgrade(type);
        }
        
        public bool SymbolHasIdleAnimationBreaker()
        {
            return GetSlotSymbol<ZRGridSlotSymbol>().HasIdleBreakerAnimation();
        }
        
        public override void ResetAnimation()
        {
            base.ResetAnimation();
            transform.localScale = defaultGridSlotScale;
        }
        
        public void StopSoaringWildExpectationScale()
        {
            StartCoroutine(DelayedSwExpectScaleReset());
        }

        /// <summary>
        /// Values of 0 or less hide the text and darken its colour, but the text is still set, so
        /// "x0" is ready if the object is shown again.
        /// </summary>
        public void SetMultiplierValue(int value,bool canSetMax=false)
        {
            if (prizeValue == null) return;
            prizeValue.gameObject.SetActive(value > 0);
            prizeValue.enabled = value > 0;
            if (canSetMax)
            {
                prizeValue.fontSizeMax = 20;
            }
            else
            {
                prizeValue.fontSizeMax = DefaultMaxSize;
            }
            SetPrizeColor(value <= 0);
            prizeValue.text    = ("x"+ value.ToString());
        }

        public void SetPrizeColor(bool darken)
        {
            prizeValue.color = darken ? darkenColor : Color.white;
        }

        /// <summary>
        /// The text pops over 0.8 s in total: it is set to (1,1.1), waits 0.2 s, grows to (1.5,1.6)
        /// in 0.3 s, then returns to (1,1.1) in 0.3 s.
        /// </summary>
        public void PrizeTextTriggerAnimation()
        {
            prizeValue.enabled=true;
            PrizeTextTRansform.transform.localScale = new Vector3(1, 1.1f, 1);
            PrizeTextTRansform.transform.DOScale(new Vector3(1.5f, 1.6f, 1f), 0.3f).SetDelay(0.2f).OnComplete(() =>
            {
                PrizeTextTRansform.transform.DOScale(new Vector3(1, 1.1f, 1), 0.3f);
            });
        }

        protected override void OnTriggerBegins()
        {
            // Records the renderer's order before raising it, so OnTriggerEnds can restore it.
            defaultSortingOrder = SpriteRenderer.sortingOrder;
            if(Symbol!=SymbolType.ZR_WildExpectation)
                SetSortingOrder(202 + GetCoords().y);
            SetMaskInteraction(SpriteMaskInteraction.None);
        }
        
        protected override void OnTriggerEnds()
        {
            SetSortingOrder(defaultSortingOrder);
            SetMaskInteraction(SpriteMaskInteraction.VisibleInsideMask);
        }
    }
}
