// Stands in for the Unity engine: what the lobby and terminal screens call on it (active objects, finding objects, inspector attributes, input, displays, textures).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public sealed partial class GameObject
    {
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
                AddComponent(type);
        }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Switching calls OnEnable or OnDisable on the scripts of the object and of its active
        /// children, when their parent is active; an inactive object's scripts get no Start or Update.
        /// </summary>
        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool parentActive = transform.parent == null || transform.parent.gameObject.activeInHierarchy;
            activeSelf = value;
            if (parentActive)
                SendActivation(value ? "OnEnable" : "OnDisable");
        }

        private void SendActivation(string message)
        {
            foreach (Component component in components.ToArray())
                if (component is MonoBehaviour behaviour && behaviour.enabled && !behaviour.destroyed)
                    behaviour.SendMessageToSelf(message);
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.activeSelf)
                    child.gameObject.SendActivation(message);
        }
    }

    public partial class Object
    {
        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null) && !obj.destroyed;

        /// <summary>
        /// As the engine compares its objects: a destroyed object equals null (a singleton left by
        /// a destroyed scene gives way to the next one).
        /// </summary>
        public static bool operator ==(Object x, Object y) => !x || !y ? !x && !y : ReferenceEquals(x, y);

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// The delay is ignored and the object is destroyed at once, unlike Unity, which destroys
        /// it after delay seconds.
        /// </summary>
        public static void Destroy(Object obj, float delay)
        {
            Destroy(obj);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Searches only the components on objects that hold a live, active behaviour from the
            // engine's list, while Unity searches every active loaded object.
            return Engine.Behaviours.SelectMany(b => b.gameObject.components).OfType<T>().Where(o => !o.destroyed).Distinct().ToArray();
        }

        /// <summary>
        /// A copy: of a component's object, of a game object, or of an asset (its fields copied).
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is Component component)
                return (T)(Object)Copy(component.gameObject, null, out Component copied, component).GetComponent(component.GetType());
            if (original is GameObject gameObject)
                return (T)(Object)Instantiate(gameObject, null);
            // A shallow copy: the clone's reference fields share the original's lists, arrays and
            // objects, which Unity's copy would hold apart.
            var clone = (T)original.MemberwiseClone();
            clone.destroyed = false;
            return clone;
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            return Copy(original, parent, out _, null);
        }
    }

    public static partial class Engine
    {
        internal static IEnumerable<MonoBehaviour> Behaviours
        {
            get
            {
                lock (frameLock)
                    return behaviours.Where(b => !b.destroyed && b.gameObject.activeInHierarchy).ToArray();
            }
        }
    }

    public partial class MonoBehaviour
    {
        /// <summary>
        /// Calls the method of that name after the given seconds, on the stand-in's clock.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            invokedMethods.Add(StartCoroutine(InvokeLater(methodName, time)), methodName);
        }

        /// <summary>The method each pending Invoke calls; a finished one drops out with its coroutine.</summary>
        private readonly ConditionalWeakTable<Coroutine, string> invokedMethods = new ConditionalWeakTable<Coroutine, string>();

        private IEnumerator InvokeLater(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            SendMessageToSelf(methodName);
        }

        public void CancelInvoke() => CancelInvoke(null);

        /// <summary>Stops the pending Invokes of that method, or all of them when it is null.</summary>
        public void CancelInvoke(string methodName)
        {
            lock (coroutines)
                foreach (Coroutine coroutine in coroutines.ToArray())
                    if (invokedMethods.TryGetValue(coroutine, out string invoked) && (methodName == null || invoked == methodName))
                        StopCoroutine(coroutine);
        }
    }

    public partial class Transform : IEnumerable
    {
        /// <summary>
        /// The children, in order.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }

    public static partial class Time
    {
        public static float timeScale { get; set; } = 1f;

        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public static partial class Mathf
    {
        public static float Floor(float f) => (float)Math.Floor(f);

        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    }

    /// <summary>
    /// Waits the given seconds of real time from the first time it is yielded; reused, it waits again.
    /// </summary>
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float seconds;
        private DateTime? until;

        public WaitForSecondsRealtime(float seconds)
        {
            this.seconds = seconds;
        }

        public override bool keepWaiting
        {
            get
            {
                if (until == null)
                    until = DateTime.UtcNow.AddSeconds(seconds);
                if (DateTime.UtcNow < until)
                    return true;
                until = null;
                return false;
            }
        }
    }

    public class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    public class HideInInspector : Attribute { }

    public class SpaceAttribute : PropertyAttribute
    {
        public SpaceAttribute() { }
        public SpaceAttribute(float height) { }
    }

    public class TextAreaAttribute : PropertyAttribute
    {
        public TextAreaAttribute() { }
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    public class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public partial class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;

        public RequireComponent(Type type) { m_Type0 = type; }
    }

    public class ExecuteInEditMode : Attribute { }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        R = 114,
    }

    /// <summary>
    /// No keyboard, mouse or joystick is read: nothing is ever pressed.
    /// </summary>
    public static class Input
    {
        public static bool multiTouchEnabled { get; set; }

        public static bool GetKeyDown(string name) => false;

        public static bool GetKeyDown(KeyCode key) => false;

        public static bool GetMouseButtonDown(int button) => false;

        public static bool GetMouseButtonUp(int button) => false;
    }

    public partial class Display
    {
        public bool active { get; private set; }

        public void Activate()
        {
            active = true;
        }

        public void Activate(int width, int height, int refreshRate)
        {
            active = true;
        }

        public void SetParams(int width, int height, int x, int y)
        {
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    public static class Resources
    {
        /// <summary>
        /// Frees nothing and hands back an operation that is already done, where Unity unloads the
        /// assets nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone => true;
    }

    public static class Caching
    {
        /// <summary>
        /// Deletes nothing and reports success, where Unity empties its cache of downloaded asset
        /// bundles.
        /// </summary>
        public static bool ClearCache() => true;
    }

    public static partial class Application
    {
        /// <summary>
        /// Always true here, while Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;

        /// <summary>
        /// Points to a StreamingAssets folder under persistentDataPath, where Unity points into the
        /// application's own data folder.
        /// </summary>
        public static string streamingAssetsPath => System.IO.Path.Combine(persistentDataPath, "StreamingAssets");
    }

    public partial struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0f, 0f);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);

        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);

        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);

        public static Vector2 LerpUnclamped(Vector2 a, Vector2 b, float t) => a + (b - a) * t;

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public partial struct Color
    {
        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color green => new Color(0f, 1f, 0f, 1f);
        public static Color blue => new Color(0f, 0f, 1f, 1f);
        public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f, 1f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Color grey => gray;
        public static Color cyan => new Color(0f, 1f, 1f, 1f);
        public static Color magenta => new Color(1f, 0f, 1f, 1f);
        public static Color operator *(Color x, Color y) => new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a);

        public static Color operator +(Color x, Color y) => new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
        public static Color operator -(Color x, Color y) => new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a);
        public static Color operator *(Color x, float d) => new Color(x.r * d, x.g * d, x.b * d, x.a * d);

        public static void RGBToHSV(Color rgb, out float h, out float s, out float v)
        {
            float max = Math.Max(rgb.r, Math.Max(rgb.g, rgb.b)), min = Math.Min(rgb.r, Math.Min(rgb.g, rgb.b)), d = max - min;
            v = max;
            s = max == 0f ? 0f : d / max;
            if (d == 0f) h = 0f;
            else if (max == rgb.r) h = ((rgb.g - rgb.b) / d + 6f) % 6f / 6f;
            else if (max == rgb.g) h = ((rgb.b - rgb.r) / d + 2f) / 6f;
            else h = ((rgb.r - rgb.g) / d + 4f) / 6f;
        }

        public static Color HSVToRGB(float h, float s, float v)
        {
            float c = v * s, hh = h * 6f, x = c * (1f - Math.Abs(hh % 2f - 1f)), m = v - c;
            float r = 0, g = 0, b = 0;
            if (hh < 1) { r = c; g = x; } else if (hh < 2) { r = x; g = c; } else if (hh < 3) { g = c; b = x; }
            else if (hh < 4) { g = x; b = c; } else if (hh < 5) { r = x; b = c; } else { r = c; b = x; }
            return new Color(r + m, g + m, b + m, 1f);
        }
    }

    public class Texture2D : Object
    {
        private Color32[] pixels;

        public int width { get; }

        public int height { get; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        public void SetPixels32(Color32[] colors)
        {
            // Keeps the given array itself with no size check, where Unity copies the colors into
            // the texture; GetPixels32 then returns that same array.
            pixels = colors;
        }

        public Color32[] GetPixels32() => pixels;

        public void Apply()
        {
        }
    }

    public partial class Sprite
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The rect and pivot are ignored and the sprite keeps only its texture, where Unity
            // cuts the sprite from that rect.
            return new Sprite { texture = texture };
        }
    }

    public partial class RectTransform : Transform
    {
        /// <summary>
        /// Read and written as the local position, with no anchors or pivot taken into account, and
        /// a set puts z to 0; Unity measures it from the anchors and keeps z.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = value;
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public partial class ParticleSystem : Component
    {
        public ShapeModule shape { get; } = new ShapeModule();

        public class ShapeModule
        {
            public SkinnedMeshRenderer skinnedMeshRenderer { get; set; }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }
}

namespace UnityEngine.Networking { internal class NamespaceHolder { } }
namespace UnityEngine.Rendering { internal class NamespaceHolder { } }
namespace UnityEngine.Serialization { internal class NamespaceHolder { } }
namespace DG.Tweening { internal class NamespaceHolder { } }
namespace NaughtyAttributes { internal class NamespaceHolder { } }
