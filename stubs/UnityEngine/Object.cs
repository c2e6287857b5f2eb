// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Transform, Behaviour, MonoBehaviour). Not Unity: a plain replacement written from the game's
// calls. Missing scene parts are created blank on first use, as README.md describes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = x is null || x.destroyed, yNull = y is null || y.destroyed;
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original is GameObject go) return (T)(Object)Engine.CloneTree(go, parent);
            if (original is Component c)
            {
                var map = new Dictionary<Object, Object>();
                Engine.CloneTree(c.gameObject, parent, map);
                return (T)map[c];
            }
            var copy = (T)original.MemberwiseClone();
            copy.destroyed = false;
            return copy;
        }

        public static void Destroy(Object obj) { if (!(obj is null)) Engine.pendingDestroy.Add(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Unity only accepts a root object, or a component on one, and warns otherwise. This
            // stub instead keeps the whole hierarchy that the target belongs to.
            if (go != null) go.transform.Root().gameObject.keepOnLoad = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            return Engine.AllObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool isAsset;
        internal bool keepOnLoad;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.roots.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfFlag; } }

        public bool activeInHierarchy
        {
            get { return !destroyed && !isAsset && activeSelfFlag && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            activeSelfFlag = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb) Engine.behaviours.Add(mb);
            Engine.Refresh(this);
            return c;
        }

        internal T Existing<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T GetComponent<T>()
        {
            T found = Existing<T>();
            // Unity's GetComponent gives null when the object has no such component. This stub
            // adds a new one of that type and returns it.
            return found != null ? found : (T)(object)AddComponent(typeof(T));
        }

        public T GetComponentInChildren<T>()
        {
            // Unity's GetComponentInChildren skips inactive objects and gives null when nothing
            // matches. This stub also searches inactive objects and, with no match, adds the
            // component to this object through GetComponent.
            T found = transform.Descendants().Select(t => t.gameObject.Existing<T>()).FirstOrDefault(c => c != null);
            return found != null ? found : GetComponent<T>();
        }

        /// <summary>As in Unity, components on inactive objects are left out unless asked for.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return transform.Descendants().Where(t => includeInactive || t.gameObject.activeInHierarchy).SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
        }

        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            // Unity's GameObject.Find gives null when no active object has that name. Here the
            // root is matched whether active or not, a missing root is created blank, and missing
            // parts further along the path are created by Transform.Find.
            GameObject root = Engine.roots.FirstOrDefault(g => !g.destroyed && g.name == parts[0]) ?? new GameObject(parts[0]);
            return parts.Length == 1 ? root : root.transform.Find(string.Join("/", parts.Skip(1))).gameObject;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

        /// <summary>Called on the copy that Instantiate makes, to drop state that Unity does not copy.</summary>
        internal virtual void OnCloned() { }
    }

    public class Transform : Component, IEnumerable
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// These are two independent values: setting one never changes the other, and neither
        /// follows the parent. In Unity, position is the world position derived from localPosition
        /// and the parent chain.
        /// </summary>
        public Vector3 position { get; set; }
        public Vector3 localPosition { get; set; }
        public int childCount { get { return children.Count; } }
        public Transform parent { get { return parentTransform; } set { SetParent(value); } }

        /// <summary>Past the last child, blank children are made up to index <paramref name="index"/>.</summary>
        public Transform GetChild(int index)
        {
            while (children.Count <= index) new GameObject(children.Count.ToString()).transform.SetParent(this);
            // Unity throws for an index past the last child instead of creating children.
            return children[index];
        }

        /// <summary>Finds a descendant by path, making the missing parts blank.</summary>
        public Transform Find(string n)
        {
            // Unity's Transform.Find returns null when a part of the path is missing.
            Transform t = this;
            foreach (string part in n.Split('/'))
                t = t.children.FirstOrDefault(c => c.name == part) ?? MakeChild(t, part);
            return t;
        }

        private static Transform MakeChild(Transform parent, string name)
        {
            var child = new GameObject(name).transform;
            child.SetParent(parent);
            return child;
        }

        public void SetParent(Transform p)
        {
            if (parentTransform is null) Engine.roots.Remove(gameObject);
            else parentTransform.children.Remove(this);
            parentTransform = p;
            if (p is null) Engine.roots.Add(gameObject);
            else p.children.Add(this);
            Engine.Refresh(gameObject);
        }

        internal Transform Root() { return parentTransform is null ? this : parentTransform.Root(); }

        internal IEnumerable<Transform> Descendants()
        {
            yield return this;
            foreach (Transform child in children.ToList())
                foreach (Transform t in child.Descendants()) yield return t;
        }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    /// <summary>
    /// Unity's RectTransform derives from Transform; this one is a plain Component with no parent,
    /// children or position of its own.
    /// </summary>
    public class RectTransform : Component { }

    public class Behaviour : Component
    {
        private bool enabledFlag = true;
        internal bool awoken, onEnabled, started;

        public bool enabled
        {
            get { return enabledFlag; }
            set { enabledFlag = value; Engine.Refresh(gameObject); }
        }

        internal override void OnCloned() { awoken = onEnabled = started = false; }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            co.Step();
            if (!co.done) Engine.coroutines.Add(co);
            return co;
        }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }
    /// <summary>
    /// Unity resumes a routine that yields this later in the same frame. In this stub it resumes on
    /// the next frame.
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A running coroutine: stepped by the frame loop until its routine ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour owner;
        private readonly IEnumerator routine;
        internal bool done;
        private float resumeAt;
        private int steppedFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal bool Alive { get { return !done && owner != null && owner.gameObject.activeInHierarchy; } }
        internal bool Due { get { return steppedFrame < Engine.frameCount && Time.time >= resumeAt; } }

        internal void Step()
        {
            steppedFrame = Engine.frameCount;
            try
            {
                done = !routine.MoveNext();
            }
            catch (Exception e)
            {
                done = true;
                Engine.Report(e);
                return;
            }
            // Only WaitForSeconds delays the next step. Any other yielded value, a Coroutine
            // included, resumes on the next frame, whereas Unity waits for a yielded coroutine to
            // finish.
            resumeAt = !done && routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
        }
    }

    /// <summary>
    /// The engine's loop and scene list. Not part of Unity's API: the host (the example program, or
    /// a test) runs frames and builds scenes through it.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        internal static int frameCount;
        private static string pendingScene;

        /// <summary>Builds the scene of the given name; set by the host.</summary>
        public static Action<string> SceneBuilder;

        /// <summary>Set by Application.Quit: the host ends its frame loop.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Root objects of the scene, in creation order.</summary>
        public static IReadOnlyList<GameObject> Roots { get { return roots.Where(r => !r.destroyed).ToList(); } }

        /// <summary>Delivers a key release for the next frame's Input.GetKeyUp.</summary>
        public static void PressKey(KeyCode key) { keysUp.Add(key); }

        /// <summary>Clears the scene, time and every pending action, as a fresh start of the player.</summary>
        public static void Reset()
        {
            roots.Clear(); behaviours.Clear(); coroutines.Clear(); pendingDestroy.Clear(); keysUp.Clear();
            frameCount = 0; pendingScene = null; QuitRequested = false; SceneBuilder = null;
            Time.time = 0f; Time.deltaTime = 0f;
        }

        /// <summary>Runs one frame of <paramref name="deltaTime"/> seconds.</summary>
        public static void Frame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (MonoBehaviour b in Live())
                if (!b.started) { b.started = true; Send(b, "Start"); }
            foreach (MonoBehaviour b in Live())
                if (b.started) Send(b, "Update");
            foreach (Coroutine co in coroutines.ToList())
                if (co.Alive && co.Due) co.Step();
            coroutines.RemoveAll(co => !co.Alive);
            keysUp.Clear();
            DestroyPending();
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                foreach (GameObject root in roots.Where(r => !r.keepOnLoad).ToList()) DestroyNow(root);
                SceneBuilder?.Invoke(scene);
            }
        }

        internal static void LoadScene(string name) { pendingScene = name; }

        private static List<MonoBehaviour> Live()
        {
            behaviours.RemoveAll(b => b.destroyed);
            return behaviours.Where(b => b.enabled && b.gameObject.activeInHierarchy).ToList();
        }

        private static void DestroyPending()
        {
            List<Object> list = pendingDestroy.ToList();
            pendingDestroy.Clear();
            foreach (Object o in list)
            {
                if (o.destroyed) continue;
                if (o is GameObject go) DestroyNow(go);
                else if (o is Component c)
                {
                    c.gameObject.components.Remove(c);
                    Kill(c);
                }
                else o.destroyed = true;
            }
        }

        private static void DestroyNow(GameObject go)
        {
            foreach (Transform t in go.transform.Descendants().ToList())
            {
                foreach (Component c in t.gameObject.components.ToList()) Kill(c);
                t.gameObject.destroyed = true;
            }
            if (go.transform.parent is null) roots.Remove(go);
            else go.transform.parent.children.Remove(go.transform);
        }

        private static void Kill(Component c)
        {
            if (c is Behaviour b && b.onEnabled) { b.onEnabled = false; Send(b, "OnDisable"); }
            if (c is Behaviour a && a.awoken) Send(a, "OnDestroy");
            c.destroyed = true;
        }

        /// <summary>Calls Awake, OnEnable and OnDisable on the subtree after its active state may have changed.</summary>
        internal static void Refresh(GameObject go)
        {
            foreach (Transform t in go.transform.Descendants())
            {
                bool active = t.gameObject.activeInHierarchy;
                foreach (Behaviour b in t.gameObject.components.OfType<Behaviour>().ToList())
                {
                    if (b.destroyed) continue;
                    if (active && !b.awoken) { b.awoken = true; Send(b, "Awake"); }
                    bool on = active && b.enabled && !b.destroyed;
                    if (on && !b.onEnabled) { b.onEnabled = true; Send(b, "OnEnable"); }
                    else if (!on && b.onEnabled) { b.onEnabled = false; Send(b, "OnDisable"); }
                }
            }
        }

        internal static GameObject CloneTree(GameObject source, Transform parent)
        {
            return CloneTree(source, parent, new Dictionary<Object, Object>());
        }

        internal static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = CopyObject(source, map);
            copy.name = source.name + "(Clone)";
            foreach (Component c in map.Values.OfType<Component>())
                foreach (FieldInfo f in Fields(c.GetType()))
                    if (f.GetValue(c) is Object v && map.TryGetValue(v, out Object mapped)) f.SetValue(c, mapped);
            copy.transform.SetParent(parent);
            return copy;
        }

        private static GameObject CopyObject(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { activeSelfFlag = source.activeSelfFlag };
            copy.isAsset = true; // no messages until the whole copy is in place
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var cc = (Component)Clone(c);
                cc.gameObject = copy;
                cc.OnCloned();
                copy.components.Add(cc);
                if (cc is MonoBehaviour mb) behaviours.Add(mb);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children.ToList())
                CopyObject(child.gameObject, map).transform.SetParent(copy.transform);
            copy.isAsset = false;
            return copy;
        }

        private static object Clone(object o)
        {
            return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
        }

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            return roots.Where(r => !r.destroyed).ToList().SelectMany(r => r.transform.Descendants()).Select(t => t.gameObject);
        }

        /// <summary>Calls a message method found by name, whatever its access; an exception is printed.</summary>
        public static void Send(object target, string message, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), message, args.Length);
            if (m == null) return;
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        public static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
                if (m != null) return m;
            }
            return null;
        }

        /// <summary>Prints an exception as Unity's console does; the frame goes on.</summary>
        public static void Report(Exception e)
        {
            string where = (e.StackTrace ?? "").Split('\n').FirstOrDefault()?.Trim();
            Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + (string.IsNullOrEmpty(where) ? "" : " (" + where + ")"));
        }
    }
}
