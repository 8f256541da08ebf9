/*
 * A grid slot holding a sprite symbol. It derives a default sorting order from its coordinates so
 * winline code can raise and restore it, raises an event on every focus change, and tints its
 * symbol grey or white.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace CT
{
    public class CT_GridSlotBase : SpriteAbstractGridSlot
    {
        /// <summary>
        /// Set in SetCoords as x + y. For example, coords (2,1) give 3, so OffsetSortingOrder(2)
        /// draws at 5. It stays 0 until SetCoords runs.
        /// </summary>
        private int defaultSortingOrder;

        public event Action<CT_GridSlotBase, bool> OnSetFocusedEvent;
        
        /// <summary>
        /// Clears all four state flags and shows the symbol at once in white, with no reveal
        /// animation. A slot without a symbol only gets its flags cleared.
        /// </summary>
        public override void AppearRaw()
        {
            isAppearing = false;
            isTriggering = false;
            isHiding = false;
            isExpecting = false;
            
            if(SlotSymbol != null)
            {
                SlotSymbol.AppearRaw();
                SlotSymbol.color = Color.white;
            }
        }

        public override void SetFocused(bool value, bool useTransition = true)
        {
            base.SetFocused(value, useTransition);
            // The event fires after the base call with the requested value, even when focus does
            // not change.
            OnSetFocusedEvent?.Invoke(this, value);
        }

        public override void SetCoords(Vector2Int id)
        {
            base.SetCoords(id);
            defaultSortingOrder = id.x + id.y;
            SlotSymbol.SetSortingOrder(defaultSortingOrder);
        }

        public void ResetSortingOrder()
        {
            SlotSymbol.SetSortingOrder(defaultSortingOrder);
        }

        /// <summary>
        /// Offsets are taken from the default order, not added up, so calling this with 2 twice
        /// still gives default + 2.
        /// </summary>
        public void OffsetSortingOrder(int offsetAmount)
        {
            SlotSymbol.SetSortingOrder(defaultSortingOrder + offsetAmount);
        }

        public void Darken(bool darken = true, bool tweenColor = true)
        {
            // The tween runs for 1 second. Only the red channel is applied, to all three channels
            // with alpha 1, so the symbol is always tinted grey. Without arguments it darkens with
            // the tween.
            Color targetColor = darken ? darkenColor : Color.white;
            if (tweenColor)
            {
                Color curColor = SlotSymbol.color;
                // The tween animates a local copy of the current colour, so the symbol changes
                // only through UpdateColor on each update.
                DOTween.To(() => curColor, (y) => curColor = y, targetColor, 1)
                    .OnUpdate(() => { UpdateColor(curColor.r); });
            }
            else
            {
                SlotSymbol.color = targetColor;
            }
        }

        public void SetColorWhite()
        {
            SlotSymbol.color = Color.white;
        }

        public void SetMaskInteraction(SpriteMaskInteraction interaction)
        {
            ((SpriteSlotSymbolBase)SlotSymbol).ToggleMaskInteractions(interaction);
        }

        /// <summary>
        /// While its column plays the expanded symbol, the slot's own symbol is not drawn.
        /// </summary>
        public void SetExpandingSymbolState(bool state)
        {
            SlotSymbol.renderEnabled = !state;
        }

        private void UpdateColor(float val)
        {
            Color col = SlotSymbol.color;
            // Any previous alpha is replaced by 1.
            col = new Color(val, val, val, 1);
            SlotSymbol.color = col;
        }
    }
}
