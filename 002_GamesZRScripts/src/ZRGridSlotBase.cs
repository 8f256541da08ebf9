/*
 * Grid slot that adds sorting-order handling, a focus-change event and darkening to the sprite
 * slot base. SetCoords sets the slot's base sorting order, and the offset and reset methods build
 * on it.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace Games.ZR._Scripts
{
    public class ZRGridSlotBase : SpriteAbstractGridSlot
    {
        private int defaultSortingOrder;

        /// <summary>
        /// Clears all four state flags, so the grid's WaitWhile checks never hold on this slot,
        /// then shows the symbol at once in full color.
        /// </summary>
        public override void AppearRaw()
        {
            isAppearing = false;
            isTriggering = false;
            isHiding = false;
            isExpecting = false;

            SlotSymbol?.AppearRaw();
            SlotSymbol.color = Color.white;
        }

        public event Action<ZRGridSlotBase, bool> OnSetFocusedEvent;

        public override void SetFocused(bool value, bool useTransition = true)
        {
            base.SetFocused(value, useTransition);
            OnSetFocusedEvent?.Invoke(this, value);
        }

        public override void SetCoords(Vector2Int id)
        {
            base.SetCoords(id);
            // Sum of column and row, e.g. (4, 2) gives 6, so slots further right and lower draw
            // above earlier ones.
            defaultSortingOrder = id.x + id.y;
            SlotSymbol.SetSortingOrder(defaultSortingOrder);
        }

        public void ResetSortingOrder()
        {
            SlotSymbol.SetSortingOrder(defaultSortingOrder);
        }

        public void OffsetSortingOrder(int offsetAmount)
        {
            SlotSymbol.SetSortingOrder(defaultSortingOrder + offsetAmount);
        }

        public void Darken(bool darken = true, bool tweenColor = false)
        {
            Color color = darken ? darkenColor : Color.white;

            if (tweenColor)
            {
                var tweenValue = SlotSymbol.color;
            
                // Tweens toward the target color over one second.
                DOTween.To(() => tweenValue, y => tweenValue = y, color, 1f)
                    .OnUpdate(() => SlotSymbol.color = new Color(tweenValue.r, tweenValue.r, tweenValue.r, 1f));
            }
            else
            {
                SlotSymbol.color = color;
            }
        }
    }
}
