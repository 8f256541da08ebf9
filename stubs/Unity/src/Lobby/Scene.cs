// Stands in for the engine's scene files: the terminal's scene is built from its root script, as the engine would load it with every reference set.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Scene
    {
        private static readonly Dictionary<string, Func<Component>> build = new Dictionary<string, Func<Component>>();

        /// <summary>
        /// Adds a scene to the build under its name: SceneManager loads it by that name with load,
        /// which gives the scene's root.
        /// </summary>
        public static void Register(string name, Func<Component> load)
        {
            build[name] = load;
        }

        internal static Component LoadByName(string name)
        {
            return build.TryGetValue(name, out Func<Component> load) ? load() : null;
        }

        /// <summary>
        /// Loads a scene whose root object holds a T. Each serialized field (public or
        /// [SerializeField]) of a script in it that is left empty and holds a component or a game
        /// object gets one of its own, a child of the field's object, filled the same way; a script
        /// type met again in another script gets the one made first, as scene objects point at one
        /// another, while texts, images, buttons, canvas groups, bare game objects and a script's
        /// second field of one type (a bar's buttons) are each their own; a script's required
        /// components come with it. All fields are set before any Awake runs (the root's own values
        /// and the objects it places by setUp); the objects whose script startsInactive names are
        /// loaded inactive. A field of a type that one of placed derives from gets that one (the
        /// scene's concrete script); a canvas renders through a camera.
        /// </summary>
        public static T Load<T>(Action<T> setUp = null, Func<Type, bool> startsInactive = null, params Type[] placed) where T : Component
        {
            var shared = new Dictionary<Type, Component>();
            var created = new List<Component>();
            var root = (T)Create(typeof(T), null, shared, created, startsInactive);
            adding = parent => type => Create(type, parent, shared, created, startsInactive);
            setUp?.Invoke(root);
            adding = null;
            for (int i = 0; i < created.Count; i++)
                Fill(created[i], shared, created, startsInactive, placed);
            foreach (Component component in created)
                if (component is MonoBehaviour behaviour)
                    Engine.Register(behaviour);
            return root;
        }

        private static Func<Transform, Func<Type, Component>> adding;

        /// <summary>
        /// An object of the scene that the root's setUp places where the scene file holds it (a
        /// grid's slots, a game's bonuses): a child of parent, filled and woken with the others.
        /// </summary>
        public static T Add<T>(Component parent) where T : Component
        {
            return (T)adding(parent.transform)(typeof(T));
        }

        /// <summary>
        /// Gives a serialized field (or a serialized property's field) of a script, or of a
        /// serializable class a script holds, the value the scene file holds for it (an array of
        /// the scene's objects).
        /// </summary>
        public static void Set(object script, string field, object value)
        {
            const BindingFlags declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type type = script.GetType(); type != null; type = type.BaseType)
                (type.GetField(field, declared) ?? type.GetField("<" + field + ">k__BackingField", declared))?.SetValue(script, value);
        }

        /// <summary>
        /// What the engine gives a serialized field the scene leaves empty: an empty text, array or
        /// list, a new asset, or a serializable class with its defaults, its own empty fields
        /// given the same way (ten deep, as the engine stops).
        /// </summary>
        private static object Empty(Type type, int depth = 0)
        {
            if (type == typeof(string))
                return "";
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Activator.CreateInstance(type);
            if (!type.IsAbstract && (typeof(ScriptableObject).IsAssignableFrom(type) || (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(type)))
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object value = Activator.CreateInstance(type, true);
                if (depth < 10 && !typeof(Object).IsAssignableFrom(type))
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (!field.IsInitOnly && !field.IsNotSerialized && (field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && field.GetValue(value) == null && !typeof(Object).IsAssignableFrom(field.FieldType))
                            field.SetValue(value, Empty(field.FieldType, depth + 1));
                return value;
            }
            return null;
        }

        private static bool IsWidget(Type type)
        {
            return typeof(UI.Graphic).IsAssignableFrom(type) || typeof(UI.Selectable).IsAssignableFrom(type) || typeof(Transform).IsAssignableFrom(type) || type == typeof(CanvasGroup);
        }

        private static Component Create(Type type, Transform parent, Dictionary<Type, Component> shared, List<Component> created, Func<Type, bool> startsInactive)
        {
            var gameObject = new GameObject(type.Name);
            gameObject.transform.SetParent(parent);
            if (startsInactive != null && startsInactive(type))
                gameObject.activeSelf = false;
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = gameObject;
            component.name = gameObject.name;
            gameObject.components.Add(component);
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type other in new[] { required.m_Type0, required.m_Type1 })
                    if (other != null && gameObject.GetComponent(other) == null)
                        gameObject.AddComponent(other);
            if (component is Canvas canvas)
                canvas.worldCamera = gameObject.AddComponent<Camera>();
            if (!IsWidget(type) && !shared.ContainsKey(type))
                shared[type] = component;
            created.Add(component);
            return component;
        }

        private static void Fill(Component component, Dictionary<Type, Component> shared, List<Component> created, Func<Type, bool> startsInactive, Type[] placed)
        {
            var own = new HashSet<Type>();
            for (Type type = component.GetType(); type != null && type.Assembly != typeof(Object).Assembly; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsNotSerialized || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
                        continue;
                    if (field.GetValue(component) != null)
                        continue;
                    if (field.FieldType == typeof(GameObject))
                    {
                        var child = new GameObject(field.Name);
                        child.transform.SetParent(component.transform);
                        field.SetValue(component, child);
                    }
                    else if (typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.ContainsGenericParameters
                        && (!field.FieldType.IsAbstract || placed.Any(field.FieldType.IsAssignableFrom)))
                    {
                        Type script = placed.FirstOrDefault(field.FieldType.IsAssignableFrom) ?? field.FieldType;
                        field.SetValue(component, own.Add(script) && shared.TryGetValue(script, out Component existing)
                            ? existing
                            : Create(script, component.transform, shared, created, startsInactive));
                    }
                    else
                    {
                        field.SetValue(component, Empty(field.FieldType));
                    }
                }
            }
        }
    }
}
