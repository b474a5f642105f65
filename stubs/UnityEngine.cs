// Plain stand-in for the Unity engine, written from the callers in src/: not the engine, only the
// members that src/, the start and the tests call, and the frame, message and contact rules that
// the scripts rest on (see ../shared/STANDIN.md). Engine.Frame is the host's part: one frame.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;  // Set once the object has left at the end of a frame

        // A destroyed object counts as null, as in the engine
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        static GameObject Owner(Object obj) => obj as GameObject ?? ((Component)obj).gameObject;

        // The object leaves at the end of the frame, with OnDestroy
        public static void Destroy(Object obj) => Owner(obj).doomed = true;

        public static void DontDestroyOnLoad(Object target) => Owner(target).kept = true;

        // Clones the original's object with its components and their field values
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject from = Owner(original), clone = new GameObject(from.name + "(Clone)") { tag = from.tag };
            clone.transform.position = position;
            T result = null;
            foreach (Component component in from.components)
            {
                var copy = (Component)component.MemberwiseClone();
                copy.gameObject = clone;
                copy.awoken = copy.started = false;
                clone.components.Add(copy);
                if (component == original) result = (T)(Object)copy;
            }
            clone.Wake();
            return result;
        }
    }

    public class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        public Transform transform;
        public bool activeSelf = true;
        internal bool inScene, doomed, kept;
        internal List<Component> components = new List<Component>();

        // A prefab (inScene false) is not in the scene and gets no messages
        public GameObject(string name, bool inScene = true)
        {
            this.name = name;
            this.inScene = inScene;
            transform = new Transform { gameObject = this };
            if (inScene) Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && inScene && !destroyed;

        /// <summary>
        /// Only Awake is sent here; Unity also sends OnEnable on activation and OnDisable on
        /// deactivation.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            Wake();
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Wake();
            return component;
        }

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);

        // Awake for each component that is active for the first time
        internal void Wake()
        {
            foreach (Component component in components.ToArray())
            {
                if (activeInHierarchy && !component.awoken)
                {
                    component.awoken = true;
                    component.Send("Awake");
                }
            }
        }

        internal void SendAll(string message, object argument)
        {
            foreach (Component component in components.ToArray())
            {
                if (activeInHierarchy) component.Send(message, argument);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool awoken, started;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        // Messages are the script's own methods, found by name, private ones too
        internal void Send(string message, object argument = null)
        {
            MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { argument });
        }
    }

    public class MonoBehaviour : Component { }

    public class Transform : Component
    {
        public Vector3 position;
    }

    public class Rigidbody2D : Component
    {
        /// <summary>
        /// Nothing reads velocity, so setting it never moves the body, unlike Unity's physics step.
        /// </summary>
        public Vector2 velocity;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        /// <summary>
        /// Moves at once, where Unity moves the body during the next physics step.
        /// </summary>
        public void MovePosition(Vector2 position) => this.position = position;
    }

    // A box of the given size around its object
    public class Collider2D : Component
    {
        public Vector2 size = new Vector2(1, 1);
        public bool isTrigger;
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public class Animator : Component
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;

        public bool GetBool(string name) => bools.GetValueOrDefault(name);
    }

    public class AudioSource : Component
    {
        public float volume = 1f;
        public bool isPlaying;

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0, 0);

        public float magnitude => (float)System.Math.Sqrt(x * x + y * y);

        public Vector2 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : zero;

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;

        // Unsigned angle in degrees
        public static float Angle(Vector2 from, Vector2 to)
        {
            float lengths = from.magnitude * to.magnitude;
            if (lengths < 1e-15f) return 0f;
            return (float)(System.Math.Acos(Mathf.Clamp((from.x * to.x + from.y * to.y) / lengths, -1f, 1f)) * 180 / System.Math.PI);
        }

        public override string ToString() => $"({x:0.00}, {y:0.00})";
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);

        public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float a;
    }

    public enum KeyCode { E, Escape, KeypadEnter }

    // The start sets the axes and the keys pressed down in this frame
    public static class Input
    {
        public static Dictionary<string, float> axes = new Dictionary<string, float>();
        public static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static float GetAxisRaw(string axisName) => axes.GetValueOrDefault(axisName);

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        /// <summary>
        /// A fixed 0.02 s per frame scaled by timeScale; Unity's deltaTime is the measured time of
        /// the last frame.
        /// </summary>
        public static float deltaTime => 0.02f * timeScale;
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

        public static float Clamp01(float value) => Clamp(value, 0f, 1f);

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = random.NextDouble() * 2 * System.Math.PI, radius = System.Math.Sqrt(random.NextDouble());
                return new Vector2((float)(radius * System.Math.Cos(angle)), (float)(radius * System.Math.Sin(angle)));
            }
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard output, where Unity writes to its log; LogWarning adds a "Warning: "
        /// prefix.
        /// </summary>
        public static void Log(object message) => System.Console.WriteLine(message);

        public static void LogWarning(object message) => System.Console.WriteLine("Warning: " + message);
    }

    public static class Application
    {
        public static bool quit;  // Read by the start, which then ends

        public static void Quit() => quit = true;
    }

    // The host's part of the engine: the scene's objects and the frame that drives them
    public static class Engine
    {
        public static List<GameObject> objects = new List<GameObject>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        // FixedUpdate and contacts (not at timeScale 0), Update, then what was destroyed leaves
        public static void Frame()
        {
            // Exactly one FixedUpdate per frame; Unity can run none or several depending on
            // elapsed time.
            if (Time.timeScale > 0)
            {
                Each("FixedUpdate");
                Contacts();
            }
            Each("Update");
            DestroyNow(o => o.doomed);
        }

        static void Each(string message)
        {
            foreach (GameObject o in objects.ToArray())
            {
                foreach (Component component in o.components.ToArray())
                {
                    if (!o.activeInHierarchy || !(component is MonoBehaviour)) continue;
                    if (!component.started)
                    {
                        component.started = true;
                        component.Send("Start");
                    }
                    component.Send(message);
                }
            }
        }

        // Overlapping boxes, one of them with a Rigidbody2D, get Enter2D, Stay2D and Exit2D
        static void Contacts()
        {
            var colliders = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider2D>()).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject != b.gameObject && (a.GetComponent<Rigidbody2D>() != null || b.GetComponent<Rigidbody2D>() != null)
                        && System.Math.Abs(a.transform.position.x - b.transform.position.x) < (a.size.x + b.size.x) / 2
                        && System.Math.Abs(a.transform.position.y - b.transform.position.y) < (a.size.y + b.size.y) / 2)
                    {
                        now.Add((a, b));
                    }
                }
            }
            foreach (var pair in now) Contact(pair, touching.Contains(pair) ? "Stay2D" : "Enter2D");
            foreach (var pair in touching.Except(now)) Contact(pair, "Exit2D");
            touching = now;
        }

        static void Contact((Collider2D a, Collider2D b) pair, string when)
        {
            bool trigger = pair.a.isTrigger || pair.b.isTrigger;
            pair.a.gameObject.SendAll((trigger ? "OnTrigger" : "OnCollision") + when, trigger ? pair.b : new Collision2D { gameObject = pair.b.gameObject });
            pair.b.gameObject.SendAll((trigger ? "OnTrigger" : "OnCollision") + when, trigger ? pair.a : new Collision2D { gameObject = pair.a.gameObject });
        }

        // Removes the matching objects now, each with OnDestroy
        public static void DestroyNow(System.Func<GameObject, bool> match)
        {
            foreach (GameObject o in objects.Where(match).ToList())
            {
                o.SendAll("OnDestroy", null);
                o.destroyed = true;
                o.components.ForEach(c => c.destroyed = true);
                objects.Remove(o);
            }
        }
    }
}
