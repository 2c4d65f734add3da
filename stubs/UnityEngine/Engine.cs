// Part of the stand-in for the engine API: the frame loop, life cycle calls by reflection, registries, Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Time moves by a fixed 0.02 seconds per Frame, so deltaTime and fixedDeltaTime are always
        /// equal and time is the frame count times 0.02. In the engine, deltaTime is measured from
        /// real frame times.
        /// </summary>
        public static float deltaTime => Engine.Step;
        public static float fixedDeltaTime => Engine.Step;
        public static float time => (float)Engine.now;
    }

    // Stand-in extension: drives frames (Frame) and clears all global state (Reset).
    public static class Engine
    {
        internal const float Step = 0.02f;
        internal static int frame;
        internal static double now;
        internal static int deferDepth, templateDepth;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<(Object obj, double at)> doomed = new List<(Object, double)>();
        static readonly List<Component> pendingSync = new List<Component>();
        static GameObject hovered;

        internal sealed class Invocation
        {
            public MonoBehaviour owner;
            public string name;
            public double at, rate;
            public bool cancelled;
        }

        public static void Frame()
        {
            frame++;
            now = frame * (double)Step;
            Input.BeginFrame();
            foreach (var b in Behaviours())
                if (b.live && !b.started && b.createdFrame < frame) { b.started = true; Call(b, "Start"); }
            // Physics steps once per frame and no script gets a FixedUpdate message, unlike the
            // engine, which calls FixedUpdate on enabled scripts at each physics step.
            Physics.Simulate();
            MouseEvents();
            foreach (var b in Behaviours()) if (b.live && b.started) Call(b, "Update");
            RunTimers();
            var agents = components.OfType<NavMeshAgent>().ToArray();
            foreach (var a in agents) a.Move();
            NavMeshAgent.Separate(agents);
            foreach (var b in Behaviours()) if (b.live && b.started) Call(b, "LateUpdate");
            DestroyDue();
            SceneManager.LoadPending();
            Input.EndFrame();
        }

        public static void Reset()
        {
            foreach (var go in objects.ToArray()) if (go.transform.parentT == null) DestroyNow(go);
            objects.Clear(); components.Clear(); routines.Clear(); invokes.Clear(); doomed.Clear(); pendingSync.Clear();
            deferDepth = templateDepth = 0;
            frame = 0; now = 0; hovered = null;
            Resources.prefabs.Clear();
            SceneManager.Clear();
            Input.Clear();
            PlayerPrefs.DeleteAll();
            Physics.Clear();
            Cursor.current = null;
            EventSystem.current = null;
            Application.isQuitRequested = false;
        }

        static MonoBehaviour[] Behaviours() => components.OfType<MonoBehaviour>().ToArray();

        internal static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            foreach (var c in root.tr.children.ToArray())
                foreach (var g in Tree(c.go)) yield return g;
        }

        // ---- life cycle ----
        internal static void Refresh(GameObject root) => Refresh(Tree(root).SelectMany(g => g.comps).ToArray());
        internal static void Refresh(IEnumerable<Component> comps)
        {
            if (deferDepth > 0) pendingSync.AddRange(comps);
            else Sync(comps);
        }
        internal static void EndDefer()
        {
            if (--deferDepth > 0) return;
            var list = pendingSync.ToArray();
            pendingSync.Clear();
            Sync(list);
        }
        // Awake when first active in hierarchy, then OnEnable/OnDisable as the enabled state changes.
        static void Sync(IEnumerable<Component> comps)
        {
            foreach (var b in comps.OfType<MonoBehaviour>().Distinct().OrderBy(c => c.id).ToArray())
            {
                if (b.destroyed || b.go == null || b.go.isTemplate) continue;
                if (!b.awoken && b.go.activeInHierarchy)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                    if (b.destroyed) continue;
                }
                bool active = b.go.activeInHierarchy, want = b.awoken && active && b.m_enabled;
                if (want && !b.live) { b.live = true; Call(b, "OnEnable"); }
                else if (!want && b.live) { b.live = false; Call(b, "OnDisable"); }
                if (!active) b.StopAllCoroutines();
            }
        }

        // ---- reflection messages ----
        static readonly Dictionary<(Type, string, int), (MethodInfo, int)> cache = new Dictionary<(Type, string, int), (MethodInfo, int)>();
        internal static MethodInfo FindMethod(Type type, string name, int paramCount) => Lookup(type, name, paramCount).Item1;
        static (MethodInfo, int) Lookup(Type type, string name, int paramCount)
        {
            if (cache.TryGetValue((type, name, paramCount), out var hit)) return hit;
            MethodInfo m = null;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && !x.IsGenericMethodDefinition).ToArray();
                m = paramCount == 0 ? ms.FirstOrDefault(x => x.GetParameters().Length == 0)
                    : ms.FirstOrDefault(x => x.GetParameters().Length == 1) ?? ms.FirstOrDefault(x => x.GetParameters().Length == 0);
            }
            return cache[(type, name, paramCount)] = (m, m?.GetParameters().Length ?? 0);
        }

        // Calls a message method of any access level; exceptions are logged. False when there is no such method.
        internal static bool Call(object target, string name, object arg = null, bool withArg = false)
        {
            var (m, n) = Lookup(target.GetType(), name, withArg ? 1 : 0);
            if (m == null) return false;
            try
            {
                var r = m.Invoke(target, n == 0 ? null : new[] { arg });
                // Any message method that returns an IEnumerator is started as a coroutine here.
                // The engine does this only for some messages such as Start, and not for Update.
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        // Sends a message to every script on the object (disabled ones too, as the engine does).
        internal static bool Send(GameObject go, string name, object arg = null, bool withArg = false)
        {
            bool any = false;
            foreach (var b in go.comps.OfType<MonoBehaviour>().ToArray())
                if (!b.destroyed) any |= Call(b, name, arg, withArg || arg != null);
            return any;
        }

        // ---- frame steps ----
        static void MouseEvents()
        {
            GameObject over = null;
            var cam = Camera.main;
            if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out var hit, float.PositiveInfinity, Physics.DefaultRaycastLayers))
                over = hit.collider.gameObject;
            if (!ReferenceEquals(over, hovered))
            {
                if (hovered != null) Send(hovered, "OnMouseExit");
                hovered = over;
                if (over != null) Send(over, "OnMouseEnter");
            }
            if (hovered != null) Send(hovered, "OnMouseOver");
            // Only enter, over, exit and down are sent. The engine also sends OnMouseDrag,
            // OnMouseUp and OnMouseUpAsButton, which no script gets here.
            if (hovered != null && Input.GetMouseButtonDown(0)) Send(hovered, "OnMouseDown");
        }

        static void RunTimers()
        {
            foreach (var c in routines.ToArray())
                if (!c.done && !c.owner.destroyed && c.Ready) c.Step();
            routines.RemoveAll(c => c.done || c.owner.destroyed);
            foreach (var i in invokes.ToArray())
            {
                if (i.cancelled || i.owner.destroyed || now + 1e-6 < i.at) continue;
                if (i.rate > 0) i.at += i.rate; else i.cancelled = true;
                Call(i.owner, i.name);
            }
            invokes.RemoveAll(i => i.cancelled || i.owner.destroyed);
        }

        static void DestroyDue()
        {
            for (int round = 0; round < 100; round++)
            {
                var due = doomed.Where(d => d.at <= now + 1e-6).ToList();
                if (due.Count == 0) break;
                doomed.RemoveAll(d => d.at <= now + 1e-6);
                foreach (var d in due) if (!d.obj.destroyed) DestroyNow(d.obj);
            }
            Compact();
        }

        internal static void Compact()
        {
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                var tree = Tree(go).ToArray();
                var scripts = tree.SelectMany(g => g.comps).OfType<MonoBehaviour>().ToArray();
                foreach (var b in scripts) if (b.live && !b.destroyed) { b.live = false; Call(b, "OnDisable"); }
                foreach (var b in scripts) if (b.awoken && !b.destroyed) Call(b, "OnDestroy");
                foreach (var g in tree)
                {
                    g.destroyed = true;
                    foreach (var c in g.comps) { c.destroyed = true; (c as MonoBehaviour)?.Kill(); }
                }
                go.tr.parentT?.children.Remove(go.tr);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    if (b.live) { b.live = false; Call(b, "OnDisable"); }
                    if (b.awoken) Call(b, "OnDestroy");
                    b.Kill();
                }
                c.destroyed = true;
                c.go?.comps.Remove(c);
            }
            else obj.destroyed = true;
        }

        // Destroys every scene object not kept by DontDestroyOnLoad, then builds the scene with life cycle deferred.
        internal static void LoadScene(Action build)
        {
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.tr.parentT == null && !go.keepOnLoad) DestroyNow(go);
            doomed.RemoveAll(d => d.obj.destroyed);
            Compact();
            hovered = null;
            deferDepth++;
            try { build?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { EndDefer(); }
        }
    }
}
