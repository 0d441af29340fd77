// Stand-in for the Unity engine (UnityEngine), written for this project: holds values, draws nothing. Objects, hierarchy and the frame host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    // Marks engine bookkeeping that Instantiate sets fresh instead of copying.
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class FreshAttribute : Attribute
    {
    }

    public class Object
    {
        internal bool destroyed;
        string objName = "";

        public string name
        {
            get { return this is Component c && !ReferenceEquals(c.go, null) ? c.go.name : objName; }
            set
            {
                if (this is Component c && !ReferenceEquals(c.go, null))
                {
                    c.go.name = value;
                }
                else
                {
                    objName = value;
                }
            }
        }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (IsNull(a) && IsNull(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && destroyed);
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject root = original as GameObject ?? (original as Component)?.go;
            if (IsNull(root))
            {
                throw new ArgumentException("Instantiate needs a live GameObject or Component");
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(root, null, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component c)
                {
                    CopyFields(c, (Component)pair.Value, map);
                }
            }
            copy.name = root.name + "(Clone)";
            copy.transform.localPosition = root.transform.position;
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.active = src.active;
            map[src] = go;
            map[src.transform] = go.transform;
            if (!ReferenceEquals(parent, null))
            {
                go.transform.SetParent(parent);
            }
            foreach (var c in src.comps.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(n);
                map[c] = n;
            }
            foreach (var child in src.transform.children.ToArray())
            {
                CopyTree(child.go, go.transform, map);
            }
            return go;
        }

        /// <summary>
        /// Every instance field declared below Component is copied, private ones included, except
        /// those marked Fresh; Unity's Instantiate copies only serialized fields and leaves the
        /// rest at their defaults.
        /// </summary>
        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(flags))
                {
                    if (!f.IsDefined(typeof(FreshAttribute), false))
                    {
                        f.SetValue(dst, Remap(f.GetValue(src), map));
                    }
                }
            }
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v is Object)
            {
                return map.TryGetValue(v, out object m) ? m : v;
            }
            if (v is Events.UnityEvent e)
            {
                return e.Copy();
            }
            if (v is Array a && a.Rank == 1)
            {
                var n = (Array)a.Clone();
                if (!a.GetType().GetElementType().IsValueType)
                {
                    for (int i = 0; i < n.Length; i++)
                    {
                        n.SetValue(Remap(a.GetValue(i), map), i);
                    }
                }
                return n;
            }
            if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in list)
                {
                    n.Add(Remap(x, map));
                }
                return n;
            }
            return v;
        }

        /// <summary>
        /// Destruction takes effect at once here: the object reads as null, and a GameObject leaves
        /// Host.Objects in the same call, while Unity waits until the end of the current frame.
        /// Destroying a Transform is silently ignored.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.Kill();
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    return;
                }
                c.go.comps.Remove(c);
                c.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }
    }

    public class GameObject : Object
    {
        internal List<Component> comps = new List<Component>();
        internal bool active = true;
        Transform tr;

        public GameObject(string name) : this(name, Type.EmptyTypes)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Host.objects.Add(this);
            tr = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(tr);
            foreach (var t in components)
            {
                if (!typeof(Transform).IsAssignableFrom(t))
                {
                    AddComponent(t);
                }
            }
        }

        public Transform transform => tr;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (ReferenceEquals(tr.parentT, null) || tr.parentT.go.activeInHierarchy);
        /// <summary>
        /// Only the flag changes; Unity would also send OnEnable or OnDisable to the object's
        /// behaviours, and this stub sends neither.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public T GetComponent<T>()
        {
            foreach (var c in comps)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type t)
        {
            if (typeof(Transform).IsAssignableFrom(t))
            {
                if (t == typeof(RectTransform))
                {
                    MakeRect();
                }
                return tr;
            }
            if (typeof(UI.Graphic).IsAssignableFrom(t) || typeof(UI.Selectable).IsAssignableFrom(t) || typeof(Canvas).IsAssignableFrom(t))
            {
                MakeRect();
            }
            var c = (Component)Activator.CreateInstance(t, true);
            Attach(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            comps.Add(c);
            Host.Register(c);
        }

        void MakeRect()
        {
            if (tr is RectTransform)
            {
                return;
            }
            var old = tr;
            var rt = new RectTransform { go = this, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
            rt.parentT = old.parentT;
            if (!ReferenceEquals(old.parentT, null))
            {
                var siblings = old.parentT.children;
                siblings[siblings.IndexOf(old)] = rt;
            }
            rt.children = old.children;
            foreach (var child in rt.children)
            {
                child.parentT = rt;
            }
            comps[0] = rt;
            tr = rt;
            old.destroyed = true;
        }

        internal void Kill()
        {
            tr.SetParent(null);
            destroyed = true;
            foreach (var c in comps)
            {
                c.destroyed = true;
            }
            Host.objects.Remove(this);
            foreach (var child in tr.children.ToArray())
            {
                child.go.Kill();
            }
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public T GetComponent<T>() => go.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain flag: Unity sends OnEnable and OnDisable when it changes and this stub does not;
        /// Host.Frame just skips disabled behaviours.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [Fresh] internal bool started;
    }

    public class Transform : Component, IEnumerable
    {
        [Fresh] internal Transform parentT;
        [Fresh] internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>
        /// Rotation is treated as local, with no parent rotation combined, unlike Unity's world
        /// rotation.
        /// </summary>
        public Quaternion rotation { get => localRotation; set => localRotation = value; }
        public Transform parent { get => parentT; set => SetParent(value); }
        public int childCount => children.Count;

        /// <summary>
        /// World position is the sum of local positions up the parent chain; parent rotation and
        /// scale are ignored, whereas Unity applies the full parent transform.
        /// </summary>
        public Vector3 position
        {
            get => ReferenceEquals(parentT, null) ? localPosition : parentT.position + localPosition;
            set => localPosition = ReferenceEquals(parentT, null) ? value : value - parentT.position;
        }

        public void SetParent(Transform p)
        {
            if (!ReferenceEquals(parentT, null))
            {
                parentT.children.Remove(this);
            }
            parentT = p;
            if (!ReferenceEquals(p, null))
            {
                p.children.Add(this);
            }
        }

        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
    }

    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static readonly Dictionary<Type, MethodInfo[]> hooks = new Dictionary<Type, MethodInfo[]>();

        public static IReadOnlyList<GameObject> Objects => objects.ToArray();

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour b)
            {
                behaviours.Add(b);
            }
            else if (c is Rigidbody r)
            {
                bodies.Add(r);
            }
        }

        public static void Frame()
        {
            // Each frame advances time by a fixed 1/60 s, so Time.deltaTime never reflects real
            // elapsed time as it does in Unity.
            float dt = 1f / 60f;
            Time.deltaTime = dt;
            Time.time += dt;
            behaviours.RemoveAll(b => b.destroyed);
            MonoBehaviour[] snapshot = behaviours.ToArray();
            foreach (var b in snapshot)
            {
                if (!b.started && Runs(b))
                {
                    b.started = true;
                    Call(b, 0);
                }
            }
            foreach (var b in snapshot)
            {
                if (b.started && Runs(b))
                {
                    Call(b, 1);
                }
            }
            // Bodies move by simple Euler steps of velocity and gravity with no collisions, unlike
            // Unity's physics.
            bodies.RemoveAll(r => r.destroyed);
            foreach (var r in bodies.ToArray())
            {
                if (!r.destroyed && !r.isKinematic && r.go.activeInHierarchy)
                {
                    if (r.useGravity)
                    {
                        r.velocity += Physics.gravity * dt;
                    }
                    r.transform.position += r.velocity * dt;
                }
            }
            Input.down = Input.up = false;
        }

        static bool Runs(MonoBehaviour b) => !b.destroyed && b.enabled && b.go.activeInHierarchy;

        static void Call(MonoBehaviour b, int which)
        {
            Type t = b.GetType();
            if (!hooks.TryGetValue(t, out MethodInfo[] m))
            {
                // Only parameterless Start and Update are looked up and called; Awake, OnEnable,
                // LateUpdate, FixedUpdate, OnDestroy and other Unity messages are never sent.
                hooks[t] = m = new[] { Hook(t, "Start"), Hook(t, "Update") };
            }
            m[which]?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        static MethodInfo Hook(Type t, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (; t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }

        public static void Boot(Assembly game)
        {
            const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var t in game.GetTypes())
            {
                foreach (var m in t.GetMethods(flags))
                {
                    if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false))
                    {
                        m.Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null);
                    }
                }
            }
        }

        public static void Reset()
        {
            foreach (var go in objects)
            {
                go.destroyed = true;
                foreach (var c in go.comps)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            behaviours.Clear();
            bodies.Clear();
            PlayerPrefs.DeleteAll();
            Input.held = Input.down = Input.up = false;
            Input.mousePosition = Vector3.zero;
            Input.multiTouchEnabled = true;
            Time.time = 0;
            Time.deltaTime = 1f / 60f;
            Social.Clear();
            RenderSettings.fogColor = Color.gray;
            DG.Tweening.DOTween.Clear();
        }

        public static bool Click(string name)
        {
            foreach (var go in objects.ToArray())
            {
                if (go.destroyed || go.name != name || !go.activeInHierarchy)
                {
                    continue;
                }
                var button = go.comps.OfType<UI.Button>().FirstOrDefault(b => b.enabled);
                if (button == null)
                {
                    continue;
                }
                button.OnPointerDown(new PointerEventData());
                if (button && button.enabled && go.activeInHierarchy)
                {
                    button.OnPointerClick(new PointerEventData());
                }
                return true;
            }
            return false;
        }

        public static void TouchDown(float x)
        {
            TouchMove(x);
            Input.held = Input.down = true;
        }

        public static void TouchMove(float x) => Input.mousePosition = new Vector3(x * Screen.width, Screen.height / 2f, 0);

        public static void TouchUp()
        {
            Input.held = false;
            Input.up = true;
        }

        public static void Log(string line) => Console.WriteLine(line);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float time { get; internal set; }
    }

    public static class Input
    {
        internal static bool held, down, up;

        public static Vector3 mousePosition { get; internal set; }
        public static bool multiTouchEnabled { get; set; } = true;

        /// <summary>
        /// Only button 0 ever reads as pressed here, set by the Host touch calls; Unity tracks the
        /// other buttons too.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed portrait size of 1080 by 1920; Unity reports the actual screen.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    /// <summary>
    /// Values live only in memory for this process and are cleared by Host.Reset; Unity's
    /// PlayerPrefs keep them in storage between runs.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static void SetInt(string key, int value) => values[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void DeleteAll() => values.Clear();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
    }
}
