// Stands in for the Unity engine's UI package: buttons, texts, sliders, scroll views and grid layouts keep their values; nothing is drawn, a click is a call to onClick.Invoke.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        public string text { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        public Image image { get; set; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public float value { get; set; }
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition { get; set; } = 1f;
    }

    public class RectOffset
    {
        public int left { get; set; }
        public int top { get; set; }
    }

    public abstract class LayoutGroup : MonoBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();

        /// <summary>
        /// The children laid out: those with a RectTransform whose object is active.
        /// </summary>
        protected List<RectTransform> rectChildren
        {
            get
            {
                var list = new List<RectTransform>();
                foreach (Transform child in transform.children)
                    if (child.gameObject.activeInHierarchy && child.GetComponent<RectTransform>() is RectTransform rect)
                        list.Add(rect);
                return list;
            }
        }

        public virtual void SetLayoutHorizontal()
        {
        }

        public virtual void SetLayoutVertical()
        {
        }

        /// <summary>
        /// Places the child at pos along the axis (0 x, 1 y; y grows downwards as in the engine's UI).
        /// </summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            Vector3 p = rect.localPosition;
            if (axis == 0) p.x = pos; else p.y = -pos;
            rect.localPosition = p;
        }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        public enum Axis { Horizontal, Vertical }

        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);

        public Vector2 spacing { get; set; }

        public Constraint constraint { get; set; }

        public int constraintCount { get; set; } = 2;

        public Axis startAxis { get; set; }
    }
}
