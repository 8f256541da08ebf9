// Stands in for the Unity engine: clamping, absolute values, sorting layers and sprite masks, text assets and copying an object (Instantiate), for the shared game framework.
using System;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Mathf
    {
        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static int Abs(int value)
        {
            return Math.Abs(value);
        }
    }

    public partial class Renderer
    {
        public string sortingLayerName { get; set; } = "Default";
    }

    public enum SpriteMaskInteraction
    {
        None,
        VisibleInsideMask,
        VisibleOutsideMask,
    }

    public partial class SpriteRenderer
    {
        public SpriteMaskInteraction maskInteraction { get; set; }
    }

    public class TextAsset : Object
    {
        public string text { get; }

        public TextAsset(string text)
        {
            this.text = text;
        }
    }

    public partial class Object
    {
        /// <summary>
        /// A copy of a component's game object (with its children) under parent, its components
        /// holding the original's serialized field values (public or [SerializeField]); the copy's Awake runs after the values are set, and
        /// the copy of the given component is returned.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Component
        {
            GameObject copy = Copy(original.gameObject, parent, out Component copied, original);
            return (T)copied;
        }

        private static GameObject Copy(GameObject original, Transform parent, out Component copyOfWanted, Component wanted)
        {
            copyOfWanted = null;
            var copy = new GameObject(original.name + "(Clone)");
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.SetParent(parent);
            foreach (Component component in original.components.ToArray())
            {
                if (component is Transform) continue;
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                for (Type type = component.GetType(); type != null && type.Assembly != typeof(Object).Assembly; type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!field.IsInitOnly && !field.IsNotSerialized && (field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
                            field.SetValue(clone, field.GetValue(component));
                clone.gameObject = copy;
                clone.name = copy.name;
                copy.components.Add(clone);
                if (component == wanted)
                    copyOfWanted = clone;
            }
            foreach (Transform child in original.transform.children.ToArray())
                Copy(child.gameObject, copy.transform, out _, null);
            foreach (Component component in copy.components.ToArray())
                if (component is MonoBehaviour behaviour)
                    Engine.Register(behaviour);
            return copy;
        }
    }
}
