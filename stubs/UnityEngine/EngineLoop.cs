// Stand-in for the Unity engine's player loop: the frame runner a host calls, with the scene's
// objects, script messages found by name, Invoke, coroutines, Instantiate and Destroy, a plain
// rigidbody step, and the printed screen (nothing renders; what a player would see is printed).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineLoop
    {
        class Invocation { public MonoBehaviour owner; public string method; public double due; }
        class Routine { public MonoBehaviour owner; public IEnumerator body; public string name; public double wake; public int frame; }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<(Object target, double due)> destroys = new List<(Object, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static double fixedTime;
        static int frame;
        static bool started;

        public static IEnumerable<GameObject> Objects => objects.Where(o => o.inScene && !o.destroyed);

        /// <summary>Unloads the scene: every object is destroyed at once and time starts again.</summary>
        public static void Reset()
        {
            // Objects are only flagged destroyed, and no OnDisable or OnDestroy is sent, while
            // Unity calls both when a scene unloads.
            foreach (var o in objects) { o.destroyed = true; o.components.ForEach(c => c.destroyed = true); }
            objects.Clear(); scripts.Clear(); invokes.Clear(); routines.Clear(); destroys.Clear(); Input.down.Clear(); Input.up.Clear();
            Time.time = 0f; fixedTime = 0; frame = 0; started = false;
        }

        /// <summary>Keeps the object out of the scene, as a prefab asset is: its scripts do not run.</summary>
        public static void MakePrefab(GameObject prefab) => Walk(prefab, o => o.inScene = false);

        public static void Press(KeyCode key) => Input.down.Add(key);
        public static void Release(KeyCode key) => Input.up.Add(key);

        /// <summary>Runs frames for that many seconds of game time, at least one.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / Time.deltaTime));
            for (int i = 0; i < frames; i++) RunFrame();
        }

        public static void RunFrame()
        {
            started = true;
            frame++;
            foreach (var s in Live()) if (!s.awoken && s.gameObject.activeInHierarchy) Awake(s);
            // A Start that returns IEnumerator is called, but its iterator is dropped, so its body
            // never runs; Unity runs such a Start as a coroutine.
            foreach (var s in Live()) if (!s.started && s.awoken && s.enabled && s.gameObject.activeInHierarchy) { s.started = true; Message(s, "Start"); }
            while (fixedTime + Time.fixedDeltaTime <= Time.time + Time.deltaTime + 1e-6)
            {
                fixedTime += Time.fixedDeltaTime;
                foreach (var o in Objects.Where(o => o.activeInHierarchy).ToList())
                    foreach (var body in o.components.OfType<Rigidbody>()) body.Step(Time.fixedDeltaTime);
                Send("FixedUpdate");
            }
            Send("Update");
            foreach (var call in invokes.Where(c => c.due <= Time.time + 1e-5).OrderBy(c => c.due).ToList())
            {
                invokes.Remove(call);
                if (!call.owner.destroyed) Message(call.owner, call.method);
            }
            foreach (var r in routines.Where(r => r.frame < frame && r.wake <= Time.time + 1e-5).ToList())
                if (routines.Remove(r) && !r.owner.destroyed) Resume(r);
            Send("LateUpdate");
            foreach (var d in destroys.Where(d => d.due <= Time.time + 1e-5).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.target);
            }
            Input.down.Clear();
            Input.up.Clear();
            Time.time += Time.deltaTime;
        }

        static List<MonoBehaviour> Live() => scripts.Where(s => !s.destroyed && s.gameObject.inScene).ToList();

        static void Send(string message)
        {
            foreach (var s in Live())
                if (s.started && s.enabled && s.gameObject.activeInHierarchy && !s.destroyed) Message(s, message);
        }

        static void Awake(MonoBehaviour s)
        {
            s.awoken = true;
            Message(s, "Awake");
        }

        /// <summary>Calls a script's method by name, private ones too, as Unity sends its messages.</summary>
        public static object Message(MonoBehaviour target, string name)
        {
            var key = (target.GetType(), name);
            if (!methods.TryGetValue(key, out var method))
            {
                for (Type t = target.GetType(); method == null && t != null; t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = method;
            }
            return method?.Invoke(target, null);
        }

        internal static void Register(GameObject o) => objects.Add(o);

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour s)
            {
                scripts.Add(s);
                if (started && c.gameObject.inScene && c.gameObject.activeInHierarchy) Awake(s);
            }
        }

        internal static void ActiveChanged(GameObject o, bool was)
        {
            bool now = o.activeInHierarchy;
            if (now == was || !o.inScene || !started) return;
            Screen((now ? "shown " : "hidden ") + Path(o.transform));
            if (now)
            {
                foreach (var view in Below<Behaviour>(o).Where(v => v is Text || v is Image))
                    Screen("  " + Path(view.transform) + ": " + ((view as Text)?.text ?? ((Image)view).sprite?.name));
                // Scripts on a newly shown object get Awake if they lack it, but never OnEnable,
                // which Unity sends on activation.
                foreach (var s in Below<MonoBehaviour>(o)) if (!s.awoken) Awake(s);
            }
            else
                foreach (var s in Below<MonoBehaviour>(o)) if (s.awoken) Message(s, "OnDisable");
        }

        static List<T> Below<T>(GameObject o) where T : Component
        {
            var found = new List<T>();
            Walk(o, g => { if (g.activeInHierarchy) found.AddRange(g.components.OfType<T>()); });
            return found;
        }

        static void Walk(GameObject o, Action<GameObject> action)
        {
            action(o);
            foreach (var child in o.transform.children.ToList()) Walk(child.gameObject, action);
        }

        public static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

        internal static void Screen(string line) => Console.WriteLine("[screen] " + line);

        internal static void AddInvoke(MonoBehaviour owner, string method, float time) =>
            invokes.Add(new Invocation { owner = owner, method = method, due = Time.time + time });

        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            invokes.RemoveAll(c => c.owner == owner && c.method == method);

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body, string name)
        {
            if (body != null) Resume(new Routine { owner = owner, body = body, name = name });
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator body, string name) =>
            routines.RemoveAll(r => r.owner == owner && (body != null ? r.body == body : r.name == name));

        static void Resume(Routine r)
        {
            if (!r.body.MoveNext()) return;
            r.frame = frame;
            r.wake = r.body.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
            routines.Add(r);
        }

        internal static void DestroyLater(Object target, float t) => destroys.Add((target, Time.time + t));

        static void DestroyNow(Object target)
        {
            if (target is Component c) { c.destroyed = true; c.gameObject.components.Remove(c); return; }
            if (!(target is GameObject o) || o.destroyed) return;
            if (o.activeInHierarchy)
            {
                if (o.inScene) Screen("destroyed " + Path(o.transform));
                foreach (var s in Below<MonoBehaviour>(o)) if (s.awoken && s.enabled) Message(s, "OnDisable");
            }
            o.transform.SetParent(null);
            // No OnDestroy message is sent to the destroyed scripts, unlike Unity.
            Walk(o, g => { g.destroyed = true; g.components.ForEach(k => k.destroyed = true); });
        }

        /// <summary>Copies an object with its children and components; field values are copied and
        /// references inside the copied hierarchy point at the copies. Awake runs on the copy.</summary>
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            copy.transform.SetParent(parent, false);
            if (started && copy.activeInHierarchy)
                foreach (var s in Below<MonoBehaviour>(copy)) if (!s.awoken) Awake(s);
            return copy;
        }

        static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { layer = original.layer };
            copy.active = original.active;
            // Local scale is not copied, while Unity's Instantiate copies it.
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var c in original.components.Where(c => !(c is Transform)))
            {
                var k = (Component)Activator.CreateInstance(c.GetType());
                k.gameObject = copy;
                copy.components.Add(k);
                if (k is MonoBehaviour s) scripts.Add(s);
                map[c] = k;
            }
            foreach (var child in original.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            // Every field is copied, private and unserialized ones too, and a list or other plain
            // object is shared by reference with the original. Unity's Instantiate copies only
            // serialized fields and gives the copy its own lists.
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Events.UnityEvent).IsAssignableFrom(f.FieldType) || f.DeclaringType == typeof(MonoBehaviour)) continue;
                    object value = f.GetValue(from);
                    if (value is Object o && map.TryGetValue(o, out var mapped)) value = mapped;
                    f.SetValue(to, value);
                }
        }
    }
}
