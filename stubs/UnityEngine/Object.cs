// Stand-in for the game engine, not the engine: objects, components and the frames that drive
// them. It holds only what the scripts call, and the host calls (marked) of the example and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        internal virtual bool IsAlive() => !destroyed;

        public static implicit operator bool(Object o) => o != null && o.IsAlive();

        /// <summary>
        /// Only sets a flag: the object tests false at once, gets no OnDestroy, and is dropped from
        /// the object list at frame end, while Unity keeps it until after the current Update loop.
        /// Destroying a component leaves it alive, since a component's life is its object's.
        /// </summary>
        public static void Destroy(Object obj) => obj.destroyed = true;

        public static T Instantiate<T>(T original) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = GameObject.Copy(original as GameObject, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            // The copy is always active and its Awake runs here; Unity's copy keeps the original's
            // active state.
            copy.SetActive(true);
            return copy as T;
        }

        // Fields are copied, and references into the copied hierarchy point at the copies.
        static void CopyFields(Object source, Object copy, Dictionary<Object, Object> map)
        {
            for (Type type = source.GetType(); type != typeof(Component); type = type.BaseType)
            {
                if (type == typeof(MonoBehaviour))
                {
                    continue;
                }
                // All fields, private ones too, are copied, arrays one level deep; Unity copies
                // only serialized fields.
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(source);
                    if (value is Array array)
                    {
                        array = (Array)array.Clone();
                        for (int i = 0; i < array.Length; i++)
                        {
                            array.SetValue(Mapped(array.GetValue(i), map), i);
                        }
                        value = array;
                    }
                    field.SetValue(copy, Mapped(value, map));
                }
            }
        }

        static object Mapped(object value, Dictionary<Object, Object> map) => value is Object o && map.TryGetValue(o, out Object copy) ? copy : value;

        // Host: the components of type T on active objects, in the order they were made.
        public static T[] FindObjectsOfType<T>() where T : Object => GameObject.all.Where(g => g.activeInHierarchy && g.IsAlive()).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public int layer;
        public Transform transform;

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            all.Add(this);
        }

        internal override bool IsAlive() => !destroyed && (transform.parent == null || transform.parent.gameObject.IsAlive());

        public void SetActive(bool value)
        {
            activeSelf = value;
            Wake();
        }

        // Awake runs when a component's object is first active.
        void Wake()
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component component in components.ToArray())
            {
                if (!component.awake)
                {
                    component.awake = true;
                    // Only Awake is sent; OnEnable and OnDisable, which Unity sends as objects
                    // turn on and off, never are.
                    Host.Send(component, "Awake");
                }
            }
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.Wake();
            }
        }

        // Host: scene building.
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            Wake();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        internal IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Tree()));

        internal static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.activeSelf = parent != null && source.activeSelf;
            copy.transform.SetParent(parent);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.up = source.transform.up;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                var made = (Component)Activator.CreateInstance(component.GetType());
                made.gameObject = copy;
                copy.components.Add(made);
                map[component] = made;
            }
            foreach (Transform child in source.transform.children)
            {
                Copy(child.gameObject, copy.transform, map);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        internal bool awake;
        internal bool started;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        internal override bool IsAlive() => gameObject.IsAlive();

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        /// <summary>
        /// Inactive objects are searched too; Unity's default skips them.
        /// </summary>
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => gameObject.Tree().SelectMany(g => g.components.OfType<T>()).ToArray();

        public T GetComponentInParent<T>() => GetComponent<T>() != null || transform.parent == null ? GetComponent<T>() : transform.parent.GetComponentInParent<T>();

        public bool CompareTag(string tag) => gameObject.tag == tag;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        List<(Stack<IEnumerator> stack, int frame)> routines = new List<(Stack<IEnumerator>, int)>();

        // Runs at once to its first wait; a yielded IEnumerator runs nested, anything else waits
        // until the next frame.
        public void StartCoroutine(IEnumerator routine)
        {
            var stack = new Stack<IEnumerator>();
            stack.Push(routine);
            if (Step(stack))
            {
                routines.Add((stack, Host.frame));
            }
        }

        static bool Step(Stack<IEnumerator> stack)
        {
            while (stack.Count > 0)
            {
                if (!stack.Peek().MoveNext())
                {
                    stack.Pop();
                }
                else if (stack.Peek().Current is IEnumerator inner)
                {
                    stack.Push(inner);
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        // Counts scaled time.
        public void Invoke(string methodName, float time) => StartCoroutine(After(methodName, time));

        IEnumerator After(string methodName, float time)
        {
            for (float left = time; left > 0; left -= Time.deltaTime)
            {
                yield return null;
            }
            Host.Send(this, methodName);
        }

        internal void Tick()
        {
            foreach ((Stack<IEnumerator> stack, int frame) routine in routines.ToArray())
            {
                if (routine.frame < Host.frame && !Step(routine.stack))
                {
                    routines.Remove(routine);
                }
            }
        }
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 up = new Vector3(0, 1, 0);

        public Transform parent { get; private set; }

        public Vector3 position
        {
            // Only offsets add up: parent rotation and scale are ignored, unlike Unity.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        // Host: keeps the local position.
        public void SetParent(Transform newParent)
        {
            // Unity's one-argument SetParent keeps the world position instead.
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    // Host: runs the frames.
    public static class Host
    {
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static float physicsTime;
        internal static int frame;

        // Messages are found by name, public or not.
        internal static void Send(Component component, string message, object argument = null)
        {
            Type type = component.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                method = messages[(type, message)] = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            // Exceptions from a script leave the frame; Unity logs them and carries on.
            method?.Invoke(component, BindingFlags.DoNotWrapExceptions, null, argument == null ? null : new[] { argument }, null);
        }

        internal static void SendMessage(GameObject target, string message, object argument)
        {
            foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().ToArray())
            {
                Send(behaviour, message, argument);
            }
        }

        static MonoBehaviour[] Running() => Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled).ToArray();

        public static void Frame(float dt)
        {
            frame++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.unscaledTime += dt;
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour behaviour in Running().Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }

            float frameTime = Time.deltaTime;
            physicsTime += frameTime;
            Time.deltaTime = Time.fixedDeltaTime;
            while (physicsTime >= Time.fixedDeltaTime - 0.0001f)
            {
                physicsTime -= Time.fixedDeltaTime;
                foreach (MonoBehaviour behaviour in Running())
                {
                    Send(behaviour, "FixedUpdate");
                }
                Physics2D.Contacts();
            }
            Time.deltaTime = frameTime;

            foreach (MonoBehaviour behaviour in Running())
            {
                if (behaviour)
                {
                    Send(behaviour, "Update");
                    // Coroutines advance only here, so they pause while the behaviour is disabled
                    // or its object is inactive; in Unity, disabling leaves them running and
                    // deactivating stops them.
                    behaviour.Tick();
                }
            }
            Camera.main?.Look();
            GameObject.all.RemoveAll(g => !g.IsAlive());
        }
    }
}
