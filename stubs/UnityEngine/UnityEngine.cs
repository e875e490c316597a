// A plain stand-in for the Unity engine, not Unity rebuilt: only the members that the scripts, the example and the
// tests call, each doing the work that they rely on. Engine, at the end, is the stand-in's own, for the host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal virtual bool Gone => false;

        // a destroyed object compares equal to null
        static bool IsNull(Object o) => o is null || o.Gone;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Unlike Unity, the copy keeps the original's name without "(Clone)" and gets no Awake,
        /// and only public fields are carried over, not private [SerializeField] ones.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copies = new Dictionary<object, object>();
            GameObject copy = Copy(original, copies);
            // public fields not marked [NonSerialized] are copied, pointing into the copy where they pointed into the original
            foreach (var (from, to) in copies)
                if (to is Component component and not Transform)
                    foreach (FieldInfo field in to.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                        if (!field.IsDefined(typeof(NonSerializedAttribute)))
                        {
                            object value = field.GetValue(from);
                            field.SetValue(component, value != null && copies.TryGetValue(value, out object inCopy) ? inCopy : value);
                        }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        static GameObject Copy(GameObject original, Dictionary<object, object> copies)
        {
            var copy = new GameObject(original.name) { active = original.active };
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component component in original.components.Where(c => c is not Transform))
            {
                var fresh = (Component)Activator.CreateInstance(component.GetType());
                fresh.gameObject = copy;
                copy.components.Add(fresh);
                copies[component] = fresh;
            }
            foreach (Transform child in original.transform.children) Copy(child.gameObject, copies).transform.parent = copy.transform;
            return copy;
        }

        public static void Destroy(GameObject obj, float t = 0) => Engine.Destroy(obj, t);

        /// <summary>
        /// Objects destroyed earlier in this frame are already left out here, while Unity still
        /// returns them until the frame ends; GameObject.Find below does the same.
        /// </summary>
        public static T[] FindObjectsOfType<T>() => Engine.objects.Where(g => g.Live).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool active = true, dying, gone;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        internal override bool Gone => gone;
        internal bool Live => active && !dying && !gone && (transform.parent == null || transform.parent.gameObject.Live);

        /// <summary>
        /// Unity sends OnEnable or OnDisable here; this stub only sets the flag.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.Live);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal override bool Gone => gameObject.gone;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new();
        public Vector3 localPosition;
        public Vector3 localScale = new(1, 1, 1);
        public Quaternion rotation;

        public Transform parent
        {
            get => parentTransform;
            // Unity keeps the world position when the parent changes; this stub keeps
            // localPosition, so the world position moves with the new parent.
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            // Only the parent's position is added, whereas Unity also applies the parent's
            // rotation and scale.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        /// <summary>
        /// Unity's Translate moves along the object's own axes by default; here it always moves
        /// along world axes.
        /// </summary>
        public void Translate(Vector3 translation) => position += translation;
    }

    public class SpriteRenderer : Component
    {
        public bool enabled = true;
    }

    public class Camera : Component
    {
        /// <summary>
        /// Unity's Camera.main looks for an enabled camera tagged MainCamera; this stub takes the
        /// first camera it finds, whatever its tag.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault();

        // the stand-in's screen is the world's plane
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    // 2D physics, plain: overlaps in x and y, no rigidbodies, no pushing apart
    public class Collider2D : Component
    {
        public bool isTrigger;
        internal virtual Vector2 Half => default;
        internal virtual float Radius => 0;

        // each collider is a box grown by a radius: a box has no radius, a circle no box
        internal bool Overlaps(Collider2D other)
        {
            Vector3 d = transform.position - other.transform.position;
            float ex = MathF.Abs(d.x) - Half.x - other.Half.x, ey = MathF.Abs(d.y) - Half.y - other.Half.y, r = Radius + other.Radius;
            return ex < 0 && ey < 0 || MathF.Pow(MathF.Max(ex, 0), 2) + MathF.Pow(MathF.Max(ey, 0), 2) < r * r;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size;
        internal override Vector2 Half => new(size.x / 2, size.y / 2);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override float Radius => radius;
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
    }

    public record struct Vector2(float x, float y);

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
        public Vector3 normalized => Distance(this, default) > 1e-5f ? this * (1 / Distance(this, default)) : default;
    }

    // keeps the Euler angles it was given; nothing here turns by them
    public record struct Quaternion(float x, float y, float z)
    {
        public static Quaternion identity => default;
        public static Quaternion Euler(float x, float y, float z) => new(x, y, z);
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color green => new(0, 1, 0, 1);
        public static Color red => new(1, 0, 0, 1);
    }

    public static class Mathf
    {
        public const float Rad2Deg = 180 / MathF.PI;
        public const float Infinity = float.PositiveInfinity;
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; internal set; }
    }

    public static class Random
    {
        static readonly System.Random random = new();
        public static int Range(int min, int max) => random.Next(min, max);
        public static float Range(float min, float max) => min + random.Next(1_000_001) / 1e6f * (max - min);
    }

    public static class Input
    {
        internal static bool rightDown;
        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Only button 1 can read as down; buttons 0 and 2 always give false here.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 1 && rightDown;
    }

    // The stand-in's own, not Unity's: what the host calls to load and run scenes.
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new();
        static readonly List<GameObject> dying = new();
        static readonly Dictionary<GameObject, float> timers = new();
        static HashSet<(Collider2D, Collider2D)> touching = new();

        // the stand-in's own: builds a scene by its name
        public static readonly Dictionary<string, Action> Scenes = new();

        // the stand-in's own: the active scene's name
        public static string SceneName { get; private set; }

        // the stand-in's own: a prefab is kept out of the scene, while its copies are in it
        public static void Prefab(GameObject prefab)
        {
            objects.Remove(prefab);
            foreach (Transform child in prefab.transform.children) Prefab(child.gameObject);
        }

        // the stand-in's own: the right mouse button is down at that point in the next frame
        public static void PressRight(Vector3 point)
        {
            Input.mousePosition = point;
            Input.rightDown = true;
        }

        // the stand-in's own: one frame of the given seconds
        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            List<GameObject> scene = objects.ToList();
            Run(scene, "Start", b => !b.started && (b.started = true));
            Physics();
            Run(scene, "Update", b => b.started);
            foreach (GameObject g in timers.Keys.ToList())
                if ((timers[g] -= Time.deltaTime) <= 0)
                {
                    timers.Remove(g);
                    Destroy(g, 0);
                }
            while (dying.Count > 0)
            {
                Kill(dying[0]);
                dying.RemoveAt(0);
            }
            Input.rightDown = false;
        }

        // loading a scene drops the old scene's objects without a message
        internal static void Load(string name)
        {
            // The new scene is built at once here, while Unity finishes a LoadScene in the next
            // frame.
            foreach (GameObject g in objects) g.gone = true;
            objects.Clear();
            dying.Clear();
            timers.Clear();
            touching.Clear();
            SceneName = name;
            Scenes.GetValueOrDefault(name)?.Invoke();
        }

        internal static void Destroy(GameObject g, float t)
        {
            if (t > 0) timers[g] = t;
            else if (!g.dying && !g.gone)
            {
                g.dying = true;
                dying.Add(g);
            }
        }

        static void Kill(GameObject g)
        {
            foreach (Transform child in g.transform.children) Kill(child.gameObject);
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>()) Call(b, "OnDestroy", null);
            g.gone = true;
            objects.Remove(g);
        }

        static void Run(List<GameObject> scene, string message, Func<MonoBehaviour, bool> when)
        {
            foreach (GameObject g in scene)
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>())
                    if (g.Live && when(b)) Call(b, message, null);
        }

        // pairs that begin to overlap send Enter to both sides, trigger pairs that stop send Exit
        static void Physics()
        {
            // Unity sends these only when one of the pair has a Rigidbody2D, and it also sends
            // OnCollisionExit2D; this stub needs no rigidbody and sends no collision exit.
            List<Collider2D> colliders = objects.Where(g => g.Live).SelectMany(g => g.components.OfType<Collider2D>()).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                    if (colliders[i].gameObject != colliders[j].gameObject && colliders[i].Overlaps(colliders[j])) now.Add((colliders[i], colliders[j]));
            foreach (var (a, b) in now.Where(p => !touching.Contains(p)))
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Send(a, "OnTriggerEnter2D", b, b);
                    Send(b, "OnTriggerEnter2D", a, a);
                }
                else
                {
                    Send(a, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject }, b);
                    Send(b, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject }, a);
                }
            }
            foreach (var (a, b) in touching.Where(p => !now.Contains(p) && (p.Item1.isTrigger || p.Item2.isTrigger)))
            {
                Send(a, "OnTriggerExit2D", b, b);
                Send(b, "OnTriggerExit2D", a, a);
            }
            touching = now;
        }

        // an object destroyed in this frame sends and gets nothing
        static void Send(Collider2D to, string message, object arg, Collider2D from)
        {
            foreach (MonoBehaviour b in to.gameObject.components.OfType<MonoBehaviour>())
                if (to.gameObject.Live && from.gameObject.Live) Call(b, message, arg);
        }

        static void Call(MonoBehaviour b, string message, object arg)
        {
            MethodInfo m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // An exception from a message leaves Frame, whereas Unity logs it and goes on with the
            // other scripts.
            m?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
        }
    }
}
