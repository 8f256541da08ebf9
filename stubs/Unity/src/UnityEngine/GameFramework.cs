// Stands in for the Unity engine: clamping, absolute values, sorting layers and sprite masks, text assets and copying an object (Instantiate), for the shared game framework.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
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
            var copies = new Dictionary<Object, Object>();
            var behaviours = new List<MonoBehaviour>();
            GameObject copy = Copy(original, parent, copies, behaviours);
            // As in the engine, a copied reference to an object of the original's hierarchy points at
            // its copy, and a copied list or array is the copy's own.
            foreach (Component clone in copies.Values.OfType<Component>())
                foreach (FieldInfo field in SerializedFields(clone.GetType()))
                    field.SetValue(clone, CopyOf(field.GetValue(clone), copies));
            copyOfWanted = wanted == null ? null : (Component)copies[wanted];
            foreach (MonoBehaviour behaviour in behaviours)
                Engine.Register(behaviour);
            return copy;
        }

        private static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> copies, List<MonoBehaviour> behaviours)
        {
            var copy = new GameObject(original.name + "(Clone)");
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.SetParent(parent);
            foreach (Component component in original.components.ToArray())
            {
                if (component is Transform) continue;
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                foreach (FieldInfo field in SerializedFields(component.GetType()))
                    field.SetValue(clone, field.GetValue(component));
                clone.gameObject = copy;
                clone.name = copy.name;
                copy.components.Add(clone);
                copies[component] = clone;
            }
            foreach (Transform child in original.transform.children.ToArray())
                Copy(child.gameObject, copy.transform, copies, behaviours);
            behaviours.AddRange(copy.components.OfType<MonoBehaviour>());
            return copy;
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (; type != null && type.Assembly != typeof(Object).Assembly; type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!field.IsInitOnly && !field.IsNotSerialized && (field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
                        yield return field;
        }

        private static object CopyOf(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object original)
                return copies.TryGetValue(original, out Object copy) ? copy : original;
            if (!(value is IList list))
                return value;
            IList own = value is Array array ? (IList)array.Clone() : (IList)Activator.CreateInstance(value.GetType());
            for (int i = 0; i < list.Count; i++)
                if (own is Array) own[i] = CopyOf(list[i], copies);
                else own.Add(CopyOf(list[i], copies));
            return own;
        }
    }
}
