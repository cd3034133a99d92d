// Stand-in host (no engine counterpart): runs frames, lifecycle messages, scene placeholders, taps, keys, pause, reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Drives a player loop over every registered object. Each Frame starts new ticking behaviours,
    /// runs Update, steps coroutines, ticks animators and steps coroutines again. It then drains
    /// pendingDestroy in a loop, so destroys requested during OnDestroy are handled in the same
    /// frame. Components added between BeginScene and EndScene wait in sceneNew, so their
    /// placeholders, nested up to four levels, exist before any of them gets Awake. Lifecycle
    /// methods are found by reflection and cached per type and name without the argument count, so
    /// the first lookup for a type fixes which overload is used. Unlike Unity, Tap and Drag send
    /// mouse messages to a target that has no Collider2D, and destroying a Transform is ignored
    /// silently, where Unity logs an error.
    /// </summary>
    public static class Host
    {
        const int MaxPlaceholderDepth = 4;
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> pendingDestroy = new List<Object>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Component> sceneNew;  // set between BeginScene and EndScene
        internal static double now;
        internal static int frame;
        static HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        static string dataPath;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, bool> ticks = new Dictionary<Type, bool>();
        static List<Behaviour> ticking = new List<Behaviour>();

        public static Action<string> Log { get; set; } = Console.WriteLine;
        public static List<string> Notifications { get; } = new List<string>();
        public static bool QuitRequested { get; internal set; }

        public static string DataPath
        {
            get
            {
                if (dataPath == null) dataPath = Path.Combine(Path.GetTempPath(), "GameData");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set
            {
                dataPath = value;
                PlayerPrefs.cache = null;
            }
        }

        public static IEnumerable<GameObject> AllObjects
        {
            get { return objects.ToArray(); }
        }

        public static void BeginScene()
        {
            sceneNew = new List<Component>();
        }

        // Placeholders (recursively for the new children), then Awake, then OnEnable, in creation order.
        public static void EndScene()
        {
            List<Component> list = sceneNew;
            var depths = new Dictionary<Component, int>();
            for (int i = 0; i < list.Count; i++)
            {
                depths.TryGetValue(list[i], out int depth);
                if (!list[i].destroyed && depth < MaxPlaceholderDepth) Fill(list[i], depth + 1, depths);
            }
            sceneNew = null;
            foreach (Component c in list)
                if (!c.awoken && !c.destroyed && c.go.activeInHierarchy)
                {
                    c.awoken = true;
                    Call(c, "Awake");
                }
            foreach (Component c in list)
                if (c is Behaviour b && b.enabled && c.awoken && !c.enableCalled && !c.destroyed && c.go.activeInHierarchy)
                {
                    c.enableCalled = true;
                    Call(c, "OnEnable");
                }
        }

        public static void Frame(float dt)
        {
            frame++;
            now += dt;
            Time.deltaTime = dt;
            Input.keys = pendingKeys;
            pendingKeys = new HashSet<KeyCode>();
            Behaviour[] behaviours = ticking.ToArray();
            foreach (Behaviour b in behaviours)
                if (!b.started && !(b is Animator) && Running(b))
                {
                    b.started = true;
                    Call(b, "Start");
                }
            foreach (Behaviour b in behaviours)
                if (b.started && !(b is Animator) && Running(b)) Call(b, "Update");
            foreach (Coroutine co in coroutines.ToArray()) co.Step(false);
            foreach (Behaviour b in behaviours)
                if (b is Animator a && Running(a)) a.Tick(dt);
            foreach (Coroutine co in coroutines.ToArray()) co.Step(true);
            coroutines.RemoveAll(co => co.done);
            while (pendingDestroy.Count > 0)
            {
                Object[] list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
            ticking.RemoveAll(b => b.destroyed);
            Input.keys.Clear();
        }

        // One touch at worldPoint's screen position: OnMouseDown then OnMouseUp on the target's components, then OnPointerClick on its UI handlers.
        public static void Tap(GameObject target, Vector3 worldPoint)
        {
            if (!Hittable(target)) return;
            Vector2 at = ToScreen(worldPoint);
            SetTouches(at, TouchPhase.Began, 1);
            Send(target, "OnMouseDown");
            SetTouches(at, TouchPhase.Ended, 1);
            Send(target, "OnMouseUp");
            foreach (Component c in target.components.ToArray())
                if (c is IPointerClickHandler && c.awoken && !c.destroyed) Call(c, "OnPointerClick", new PointerEventData(EventSystem.current));
            Input.touchList = new Touch[0];
        }

        public static void Drag(GameObject target, Vector3 fromWorld, Vector3 toWorld, int fingers)
        {
            if (!Hittable(target)) return;
            SetTouches(ToScreen(fromWorld), TouchPhase.Began, 1);
            Send(target, "OnMouseDown");
            SetTouches(ToScreen(toWorld), TouchPhase.Moved, fingers);
            Send(target, "OnMouseDrag");
            SetTouches(ToScreen(toWorld), TouchPhase.Ended, 1);
            Send(target, "OnMouseUp");
            Input.touchList = new Touch[0];
        }

        public static void Key(KeyCode key)
        {
            pendingKeys.Add(key);
        }

        public static void Pause(bool paused)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c.awoken) Call(c, "OnApplicationPause", paused);
        }

        // Destroys every object (no messages) and clears every static; DataPath and Log are kept.
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            ticking.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            sceneNew = null;
            now = 0;
            frame = 0;
            Time.deltaTime = 0;
            pendingKeys.Clear();
            Input.keys.Clear();
            Input.touchList = new Touch[0];
            Input.mousePosition = Vector3.zero;
            Notifications.Clear();
            QuitRequested = false;
            EventSystem.current = null;
            Camera.cached = null;
            PlayerPrefs.cache = null;
            Social.ResetServices();
            Resources.cache.Clear();
        }

        // Behaviours with Start or Update, and animators, in creation order: what Frame runs.
        static void Track(Component c)
        {
            Type type = c.GetType();
            if (!ticks.TryGetValue(type, out bool t))
                ticks[type] = t = c is Animator || c is Behaviour && (Method(type, "Start", 0) != null || Method(type, "Update", 0) != null);
            if (t) ticking.Add((Behaviour)c);
        }

        static bool Running(Behaviour b)
        {
            return !b.destroyed && b.awoken && b.enabled && b.go.activeInHierarchy;
        }

        static bool Hittable(GameObject go)
        {
            if (!go || !go.activeInHierarchy) return false;
            Collider2D col = go.GetComponent<Collider2D>();
            return col == null || col.enabled;
        }

        static Vector2 ToScreen(Vector3 world)
        {
            Camera cam = Camera.main;
            return cam != null ? cam.WorldToScreenPoint(world) : world;
        }

        static void SetTouches(Vector2 at, TouchPhase phase, int fingers)
        {
            var touches = new Touch[fingers];
            for (int i = 0; i < fingers; i++)
                touches[i] = new Touch { fingerId = i, position = at + new Vector2(i * 100f, 0f), phase = phase };
            Input.touchList = touches;
            Input.mousePosition = at;
        }

        static void Send(GameObject go, string message)
        {
            foreach (Component c in go.components.ToArray())
                if (c.awoken && !c.destroyed) Call(c, message);
        }

        // Runs a lifecycle message found by reflection (private and inherited too); exceptions are logged.
        internal static bool Call(Component c, string name, params object[] args)
        {
            MethodInfo m = Method(c.GetType(), name, args.Length);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(c, args);
                if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Log("Exception in " + c.GetType().Name + "." + name + ": " + e.InnerException);
            }
            return true;
        }

        static MethodInfo Method(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Declared))
                    if (m.Name == name && m.GetParameters().Length == argc)
                    {
                        found = m;
                        break;
                    }
            methods[(type, name)] = found;
            return found;
        }

        internal static void Added(Component c)
        {
            Track(c);
            if (sceneNew != null)
            {
                sceneNew.Add(c);
                return;
            }
            if (c.go.activeInHierarchy) Wake(c);
        }

        // Awake once, then OnEnable if enabled and still active.
        static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.enableCalled && !c.destroyed && c.go.activeInHierarchy)
            {
                c.enableCalled = true;
                Call(c, "OnEnable");
            }
        }

        static void Disable(Component c)
        {
            if (c.enableCalled)
            {
                c.enableCalled = false;
                Call(c, "OnDisable");
            }
        }

        // A new copy from Instantiate: registered, then woken if active.
        internal static void Register(GameObject go)
        {
            Enroll(go);
            Activate(go);
        }

        static void Enroll(GameObject go)
        {
            objects.Add(go);
            foreach (Component c in go.components) Track(c);
            if (sceneNew != null) sceneNew.AddRange(go.components);
            foreach (Transform child in go.transform.children) Enroll(child.gameObject);
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool active = go.activeInHierarchy;
            if (active && !was) Activate(go);
            else if (!active && was) Deactivate(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.enabled && b.awoken && !b.enableCalled && sceneNew == null && b.go.activeInHierarchy)
            {
                b.enableCalled = true;
                Call(b, "OnEnable");
            }
            else if (!b.enabled)
                Disable(b);
        }

        static void Activate(GameObject go)
        {
            if (sceneNew != null || go.destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!c.destroyed) Wake(c);
            }
            foreach (Transform child in go.transform.children.ToArray()) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Disable(c);
                if (c is MonoBehaviour mb) StopCoroutines(mb);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == (object)mb) co.done = true;
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                Kill(go);
                go.transform.Attach(null);
                objects.RemoveAll(g => g.destroyed);
            }
            else if (o is Component c)
            {
                if (c is Transform) return;
                Disable(c);
                if (c.awoken) Call(c, "OnDestroy");
                c.destroyed = true;
                c.go.components.Remove(c);
                if (c is MonoBehaviour mb) StopCoroutines(mb);
            }
            else
                o.destroyed = true;
        }

        static void Kill(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                Disable(c);
            foreach (Transform child in go.transform.children.ToArray()) Kill(child.gameObject);
            foreach (Component c in go.components.ToArray())
            {
                if (c.awoken) Call(c, "OnDestroy");
                c.destroyed = true;
                if (c is MonoBehaviour mb) StopCoroutines(mb);
            }
            go.destroyed = true;
        }

        internal static IEnumerable<T> Find<T>(bool includeInactive) where T : Object
        {
            for (int i = 0; i < objects.Count; i++)
            {
                GameObject go = objects[i];
                if (go.destroyed || !includeInactive && !go.activeInHierarchy) continue;
                if (go is T g) yield return g;
                for (int j = 0; j < go.components.Count; j++)
                    if (go.components[j] is T t) yield return t;
            }
        }

        // Null serialized fields of a scene component get a child object, a blank asset or an empty list.
        static void Fill(Component c, int depth, Dictionary<Component, int> depths)
        {
            for (Type t = c.GetType(); t.Assembly != typeof(Host).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.GetValue(c) != null) continue;
                    Type ft = f.FieldType;
                    object value = null;
                    if (ft == typeof(GameObject))
                        value = Child(c, f.Name);
                    else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)
                    {
                        GameObject child = Child(c, f.Name);
                        Component comp = ft.IsAssignableFrom(typeof(RectTransform)) ? child.transform : child.AddComponent(ft);
                        depths[comp] = depth;
                        value = comp;
                    }
                    else if (ft == typeof(Sprite) || ft == typeof(AudioClip) || ft == typeof(Material) || ft == typeof(TextAsset))
                    {
                        var asset = (Object)Activator.CreateInstance(ft);
                        asset.name = f.Name;
                        value = asset;
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) || typeof(UnityEventBase).IsAssignableFrom(ft) && !ft.IsAbstract)
                        value = Activator.CreateInstance(ft);
                    if (value != null) f.SetValue(c, value);
                }
        }

        static GameObject Child(Component owner, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(owner.transform, false);
            return go;
        }
    }
}
