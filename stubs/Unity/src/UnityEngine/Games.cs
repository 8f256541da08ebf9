// Stands in for the Unity engine: what the slot games call on it beyond the terminal's needs (rotation, maths, cameras, lines, materials, particles, canvases, attributes); nothing is drawn, the values are kept.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Transform
    {
        /// <summary>
        /// Euler angles in degrees; a parent's angles add to its children's.
        /// </summary>
        public Vector3 localEulerAngles { get; set; }

        public Vector3 eulerAngles
        {
            get => parent == null ? localEulerAngles : parent.eulerAngles + localEulerAngles;
            set => localEulerAngles = parent == null ? value : value - parent.eulerAngles;
        }

        /// <summary>
        /// Turns the position about the axis through point by angle degrees, and the angles with it.
        /// </summary>
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            float length = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            Vector3 k = axis * (1f / length), v = position - point;
            float rad = angle * (float)Math.PI / 180f, cos = (float)Math.Cos(rad), sin = (float)Math.Sin(rad);
            float dot = k.x * v.x + k.y * v.y + k.z * v.z;
            var cross = new Vector3(k.y * v.z - k.z * v.y, k.z * v.x - k.x * v.z, k.x * v.y - k.y * v.x);
            position = point + v * cos + cross * sin + k * (dot * (1f - cos));
            // The angles grow by the unit axis times the angle, component by component, whereas
            // Unity composes the turn with the current rotation.
            eulerAngles += k * angle;
        }
    }

    [Serializable]
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        /// <summary>
        /// The rotation as Euler angles in degrees (z, then x, then y, as the engine applies them).
        /// </summary>
        public Vector3 eulerAngles
        {
            get
            {
                const float deg = 180f / (float)Math.PI;
                float sinX = Math.Max(-1f, Math.Min(1f, 2f * (w * x - y * z)));
                // Angles come out from -90 to 90 for x and from -180 to 180 for y and z, while
                // Unity gives each from 0 to 360.
                return new Vector3((float)Math.Asin(sinX) * deg,
                    (float)Math.Atan2(2f * (w * y + x * z), 1f - 2f * (x * x + y * y)) * deg,
                    (float)Math.Atan2(2f * (w * z + x * y), 1f - 2f * (x * x + z * z)) * deg);
            }
        }
    }

    public partial struct Vector3
    {
        public static Vector3 back => new Vector3(0f, 0f, -1f);
    }

    public partial struct Vector2
    {
        public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;

        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);

        public override bool Equals(object other) => other is Vector2 v && v == this;

        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2);
    }

    public static partial class Mathf
    {
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);

        public static int FloorToInt(float f) => (int)Math.Floor(f);

        /// <summary>
        /// Rounds to the nearest int, a half to the even one.
        /// </summary>
        public static int RoundToInt(float f) => (int)Math.Round(f);

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        public static float InverseLerp(float a, float b, float value) => a != b ? Clamp01((value - a) / (b - a)) : 0f;

        /// <summary>
        /// Goes from 0 up to length and back as t grows.
        /// </summary>
        public static float PingPong(float t, float length)
        {
            float r = t - (float)Math.Floor(t / (length * 2f)) * length * 2f;
            return length - Math.Abs(r - length);
        }

        public static int Min(params int[] values) => values.Length == 0 ? 0 : values.Min();
    }

    public static partial class Random
    {
        /// <summary>
        /// A float from min to max, both included.
        /// </summary>
        public static float Range(float min, float max) => min + (max - min) * value;

        public static float value
        {
            get
            {
                // NextDouble stays below 1, so value never reaches 1 and Range never returns max,
                // unlike Unity, where both ends can come out.
                lock (random)
                    return (float)random.NextDouble();
            }
        }
    }

    public static partial class Debug
    {
        public static void LogWarning(object message)
        {
            Console.WriteLine(message);
        }
    }

    /// <summary>
    /// The stand-in has no time scale and loads no levels: every clock runs with Time.time.
    /// </summary>
    public static partial class Time
    {
        public static float smoothDeltaTime => deltaTime;

        public static float unscaledDeltaTime => deltaTime;

        public static float timeSinceLevelLoad => time;
    }

    public sealed partial class GameObject
    {
        public int layer { get; set; }

        public bool active
        {
            get => activeInHierarchy;
            set => SetActive(value);
        }

        public Component[] GetComponents(Type type)
        {
            return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
        }
    }

    public partial class Component
    {
        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }
    }

    public partial class MonoBehaviour
    {
        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public partial class Object
    {
        /// <summary>
        /// A copy of a game object, or of a component's game object, under parent at the given
        /// position and rotation.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            Component copied = null;
            GameObject copy = original is GameObject gameObject ? Copy(gameObject, parent, out _, null) : Copy(((Component)(Object)original).gameObject, parent, out copied, (Component)(Object)original);
            copy.transform.position = position;
            copy.transform.eulerAngles = rotation.eulerAngles;
            return (T)(object)copied ?? (T)(object)copy;
        }
    }

    /// <summary>
    /// No animator controller runs: the state played is kept, lasts no time and has no clips of
    /// its own; triggers and bools are kept.
    /// </summary>
    public partial class Animator
    {
        private readonly HashSet<int> triggers = new HashSet<int>();
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        private int stateHash;

        public float speed { get; set; } = 1f;

        public void Play(string stateName, int layer = -1) => Play(StringToHash(stateName), layer);

        public void Play(int stateNameHash, int layer = -1)
        {
            stateHash = stateNameHash;
        }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        public void SetTrigger(int id) => triggers.Add(id);

        public void ResetTrigger(int id) => triggers.Remove(id);

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);

        public void SetBool(int id, bool value) => bools[id] = value;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(stateHash);

        /// <summary>
        /// Always one new clip of length 0, where Unity gives the clips of the current state,
        /// possibly none.
        /// </summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new[] { new AnimatorClipInfo(new AnimationClip()) };

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) => new AnimatorTransitionInfo();

        /// <summary>No controller runs, so an update takes no transition.</summary>
        public void Update(float deltaTime)
        {
        }

        public bool IsInTransition(int layerIndex) => false;

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(0);
    }

    public struct AnimatorStateInfo
    {
        private readonly int hash;

        internal AnimatorStateInfo(int hash)
        {
            this.hash = hash;
        }

        public float length => 0f;

        public bool IsName(string name) => Animator.StringToHash(name) == hash;
    }

    public struct AnimatorTransitionInfo
    {
        public float duration => 0f;
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public struct AnimatorClipInfo
    {
        internal AnimatorClipInfo(AnimationClip clip)
        {
            this.clip = clip;
        }

        public AnimationClip clip { get; }
    }

    public partial class AudioSource
    {
        public float pitch { get; set; } = 1f;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }

        public string menuName { get; set; }

        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }

    public partial class RequireComponent
    {
        public RequireComponent(Type type, Type type2)
        {
            m_Type0 = type;
            m_Type1 = type2;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    [Serializable]
    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteMask : Renderer
    {
    }

    public class Camera : Behaviour
    {
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[0];

        public bool useWorldSpace { get; set; } = true;

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }
    }

    public static class Shader
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>
        /// The id of a property name, the same for the same name during the run.
        /// </summary>
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id))
                    ids[name] = id = ids.Count + 1;
                return id;
            }
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, object> values;

        public Material()
        {
            values = new Dictionary<int, object>();
        }

        public Material(Material source)
        {
            name = source.name;
            values = new Dictionary<int, object>(source.values);
        }

        public void SetInt(string name, int value) => values[Shader.PropertyToID(name)] = value;

        public void SetFloat(string name, float value) => values[Shader.PropertyToID(name)] = value;

        public float GetFloat(string name) => values.TryGetValue(Shader.PropertyToID(name), out object value) && value is float f ? f : 0f;

        public void SetVector(int nameID, Vector4 value) => values[nameID] = value;
    }

    public partial class Renderer
    {
        private Material ownMaterial;

        public bool forceRenderingOff { get; set; }

        /// <summary>
        /// The material asset the renderer draws with: a blank one where the art is missing.
        /// </summary>
        public Material sharedMaterial { get; set; } = new Material();

        /// <summary>
        /// The renderer's own copy of its shared material, made on first use.
        /// </summary>
        public Material material
        {
            get => ownMaterial ?? (ownMaterial = new Material(sharedMaterial));
            // Setting replaces only the renderer's own copy and leaves sharedMaterial as it was,
            // unlike Unity, where the assigned material is then also what sharedMaterial returns.
            set => ownMaterial = value;
        }
    }

    public partial class ParticleSystem
    {
        /// <summary>
        /// Play and Stop do nothing here, as no particles exist, while in Unity they start and stop
        /// the system's emission.
        /// </summary>
        public void Play()
        {
        }

        public void Stop()
        {
        }
    }

    public partial class RectTransform
    {
        public enum Axis
        {
            Horizontal,
            Vertical,
        }

        private Vector2 size;

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            // Only the kept size changes and nothing else on the transform follows, whereas Unity
            // resizes the rect along that axis.
            if (axis == Axis.Horizontal) this.size.x = size; else this.size.y = size;
        }
    }

    public class CanvasRenderer : Component
    {
        private float alpha = 1f;

        public void SetAlpha(float alpha) => this.alpha = alpha;
    }
}

namespace UnityEngine.Assertions
{
    internal class NamespaceHolder
    {
    }
}

namespace UnityEngine.Assertions.Must
{
    internal class NamespaceHolder
    {
    }
}
