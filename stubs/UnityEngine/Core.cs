// A plain stand-in for the Unity engine: objects, components, and the frame loop that the host
// (the example) drives one step at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        // dying: destroyed at the end of this frame; destroyed: gone, and equal to null.
        internal bool dying, destroyed;

        public static bool operator ==(Object a, Object b) =>
            a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);

        // Copies the object that holds original, with its components, into the scene.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // Unlike Unity, the copy is always active, keeps a plain Transform and has no
            // children. Its components are made by MemberwiseClone, so reference fields such as
            // lists or arrays are shared with the source rather than copied.
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = new GameObject(source.name + "(Clone)") { tag = source.tag };
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                Component clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
                Engine.Awake(clone);
            }
            return original is GameObject ? (T)(Object)copy : (T)(Object)copy.components[source.components.IndexOf((Component)(Object)original)];
        }

        public static T FindObjectOfType<T>() where T : Object =>
            Engine.objects.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        public bool activeSelf { get; private set; } = true;
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool inScene;

        public GameObject(string name) : this(name, true)
        {
        }

        // A prefab is kept out of the scene: it gets no messages and no collisions.
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            this.inScene = inScene;
            transform = new Transform { gameObject = this };
            if (inScene)
                Engine.objects.Add(this);
        }

        /// <summary>
        /// This only flips the flag. Unity also sends OnEnable or OnDisable and stops the object's
        /// coroutines, while here coroutines keep running on an inactive object.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public bool CompareTag(string value) => tag == value;
        /// <summary>
        /// Transforms are never put in components, so GetComponent&lt;Transform&gt;() gives null
        /// here, whereas Unity returns the transform.
        /// </summary>
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            if (c is Transform t)
            {
                // A RectTransform takes the place of the plain Transform.
                t.position = transform.position;
                transform = t;
                return c;
            }
            components.Add(c);
            if (inScene)
                Engine.Awake(c);
            return c;
        }

        public static GameObject FindGameObjectWithTag(string tag) =>
            Engine.objects.FirstOrDefault(o => o.activeSelf && o.tag == tag);
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
    }

    public enum Space
    {
        World,
        Self
    }

    // No hierarchy here: local and world values are the same.
    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        public Quaternion localRotation
        {
            get => rotation;
            set => rotation = value;
        }

        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 forward => rotation * Vector3.forward;

        public void Rotate(Vector3 axis, float angle, Space relativeTo) =>
            rotation = relativeTo == Space.World ? Quaternion.AngleAxis(angle, axis) * rotation : rotation * Quaternion.AngleAxis(angle, axis);
    }

    public class RectTransform : Transform
    {
    }

    public class WaitForSecondsRealtime
    {
        public float waitTime;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    /// <summary>
    /// The engine's part that the host calls: the scene's objects, prefabs and one frame at a time.
    /// </summary>
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static List<Component> building;
        internal static bool inFrame;

        class Routine
        {
            public MonoBehaviour owner;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public float wakeAt;
        }

        public static GameObject Prefab(string name) => new GameObject(name, false);

        public static void Step(float dt)
        {
            inFrame = true;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            // Scripts made by another's Start also start before the physics step.
            List<MonoBehaviour> fresh;
            while ((fresh = Live().Where(b => !b.started).ToList()).Count > 0)
            {
                foreach (MonoBehaviour b in fresh)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            if (Time.timeScale > 0f)
            {
                // FixedUpdate runs exactly once per frame with that frame's deltaTime. Unity
                // instead uses a fixed timestep, which can run zero or several times in a frame.
                Live().ForEach(b => Send(b, "FixedUpdate"));
                foreach (Rigidbody rb in Active<Rigidbody>())
                    rb.transform.position += rb.velocity * Time.deltaTime;
                Triggers();
            }
            List<Routine> running = routines.ToList();
            Live().ForEach(b => Send(b, "Update"));
            foreach (Routine r in running.Where(r => Time.unscaledTime >= r.wakeAt))
            {
                if (r.owner == null || !Advance(r))
                    routines.Remove(r);
            }
            foreach (var call in invokes.Where(i => i.due <= Time.time).ToList())
            {
                invokes.Remove(call);
                if (call.owner != null)
                    Send(call.owner, call.method);
            }
            foreach (var d in destroys.Where(d => d.due <= Time.time).ToList())
            {
                destroys.Remove(d);
                Kill(d.obj);
            }
            Input.EndFrame();
            inFrame = false;
            if (SceneManager.pending is int index)
            {
                SceneManager.pending = null;
                Load(index);
            }
        }

        // Drops the scene's objects, builds the scene at index, then wakes what it holds.
        internal static void Load(int index)
        {
            if (index < 0 || index >= SceneManager.scenes.Count)
            {
                Debug.LogError("Scene " + index + " is not registered");
                return;
            }
            objects.ToList().ForEach(Kill);
            routines.Clear();
            invokes.Clear();
            destroys.Clear();
            touching.Clear();
            SceneManager.active = new Scene { name = SceneManager.scenes[index].name, buildIndex = index };
            building = new List<Component>();
            SceneManager.scenes[index].build();
            List<Component> built = building;
            building = null;
            built.ForEach(Awake);
        }

        internal static void Awake(Component c)
        {
            if (building != null)
                building.Add(c);
            else if (c is MonoBehaviour b)
                Send(b, "Awake");
        }

        internal static void Destroy(Object obj, float t)
        {
            if (t <= 0f)
                obj.dying = true;
            destroys.Add((obj, Time.time + t));
        }

        static void Kill(Object obj)
        {
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                objects.Remove(go);
                go.components.ForEach(c => c.destroyed = true);
            }
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Routine r = new Routine { owner = owner };
            r.stack.Push(routine);
            if (Advance(r))
                routines.Add(r);
        }

        // Runs the routine to its next yield; false once it has ended.
        static bool Advance(Routine r)
        {
            while (r.stack.Count > 0)
            {
                IEnumerator top = r.stack.Peek();
                if (!top.MoveNext())
                {
                    r.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    r.stack.Push(nested);
                    continue;
                }
                if (top.Current is WaitForSecondsRealtime wait)
                    r.wakeAt = Time.unscaledTime + wait.waitTime;
                return true;
            }
            return false;
        }

        static List<T> Active<T>() =>
            objects.Where(o => o.activeSelf && !o.dying).SelectMany(o => o.components).OfType<T>().ToList();

        static List<MonoBehaviour> Live() => Active<MonoBehaviour>().Where(b => b.enabled && !b.dying).ToList();

        // OnTriggerEnter goes to both sides when two boxes, one a trigger, begin to overlap.
        static void Triggers()
        {
            List<Collider> cols = Active<Collider>();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
            {
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if ((a.isTrigger || b.isTrigger) && Overlap(a.transform, b.transform) && now.Add((a, b)) && !touching.Contains((a, b)))
                    {
                        a.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(m => Send(m, "OnTriggerEnter", b));
                        b.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(m => Send(m, "OnTriggerEnter", a));
                    }
                }
            }
            touching = now;
        }

        /// <summary>
        /// Each collider is treated as an axis-aligned box of its localScale centred at its
        /// position, ignoring rotation and collider shape. Unity uses the real collider geometry,
        /// needs a Rigidbody on one side of the pair and also sends Stay and Exit messages, none of
        /// which this stub does.
        /// </summary>
        static bool Overlap(Transform a, Transform b)
        {
            Vector3 d = a.position - b.position, s = a.localScale, t = b.localScale;
            return 2f * MathF.Abs(d.x) <= MathF.Abs(s.x) + MathF.Abs(t.x)
                && 2f * MathF.Abs(d.y) <= MathF.Abs(s.y) + MathF.Abs(t.y)
                && 2f * MathF.Abs(d.z) <= MathF.Abs(s.z) + MathF.Abs(t.z);
        }

        // Calls a message method by name when the behaviour has one and is still live; an
        // exception is logged and the frame goes on, as in the engine.
        static void Send(MonoBehaviour b, string name, params object[] args)
        {
            // Awake is skipped for a disabled behaviour too, while Unity calls Awake on the
            // disabled scripts of an active object.
            if (b.dying || !b.enabled || !b.gameObject.activeSelf)
                return;
            Type type = b.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo m))
                methods[(type, name)] = m = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                m?.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }
}
