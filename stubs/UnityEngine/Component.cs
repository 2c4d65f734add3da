// Part of the stand-in for the engine API: Component, Behaviour, MonoBehaviour, coroutines and timed invokes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        [NonSerialized] internal int createdFrame = Engine.frame;

        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public override string name { get => go?.name; set { if (go != null) go.name = value; } }
        public string tag { get => go?.tag; set => go.tag = value; }
        public bool CompareTag(string tag) => go.CompareTag(tag);

        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);
        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        public bool enabled
        {
            get => m_enabled;
            set { if (m_enabled == value) return; m_enabled = value; Engine.Refresh(new Component[] { this }); }
        }
        public bool isActiveAndEnabled => m_enabled && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, live, started;
        [NonSerialized] internal readonly List<Coroutine> routines = new List<Coroutine>();


        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (go == null || !go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            routines.RemoveAll(c => c.done);
            var co = new Coroutine(this, routine);
            routines.Add(co);
            Engine.routines.Add(co);
            co.Step();
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in routines) if (c.root == routine) c.done = true;
        }
        public void StopAllCoroutines()
        {
            foreach (var c in routines) c.done = true;
            routines.Clear();
        }

        public void Invoke(string methodName, float time) => Schedule(methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            // A repeat rate of 0 is refused here with a logged error, while in the engine a rate
            // of 0 is accepted and acts like a single Invoke, and other rates up to 0.00001 throw
            // a UnityException instead of only logging.
            if (repeatRate <= 0.00001f) { Debug.LogError("Invoke repeat rate has to be larger than 0.00001F"); return; }
            Schedule(methodName, time, repeatRate);
        }
        void Schedule(string methodName, float time, float rate)
        {
            var m = Engine.FindMethod(GetType(), methodName, 0);
            if (m == null) { Debug.LogError($"Trying to Invoke method: {GetType().Name}.{methodName} couldn't be called."); return; }
            Engine.invokes.Add(new Engine.Invocation { owner = this, name = methodName, at = Engine.now + Math.Max(0f, time), rate = rate });
        }
        public void CancelInvoke()
        {
            foreach (var i in Engine.invokes) if (ReferenceEquals(i.owner, this)) i.cancelled = true;
        }
        public void CancelInvoke(string methodName)
        {
            foreach (var i in Engine.invokes) if (ReferenceEquals(i.owner, this) && i.name == methodName) i.cancelled = true;
        }
        public bool IsInvoking(string methodName)
            => Engine.invokes.Exists(i => ReferenceEquals(i.owner, this) && !i.cancelled && i.name == methodName);
        public bool IsInvoking() => Engine.invokes.Exists(i => ReferenceEquals(i.owner, this) && !i.cancelled);

        internal void Kill()
        {
            StopAllCoroutines();
            CancelInvoke();
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        double until;
        int afterFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; root = routine; stack.Push(routine); }

        internal bool Ready => Engine.frame >= afterFrame && wait switch
        {
            WaitForSeconds _ => Engine.now + 1e-6 >= until,
            Coroutine c => c.done,
            _ => true,
        };

        // Runs the routine up to its next yield (nested IEnumerators run inline).
        internal void Step()
        {
            while (stack.Count > 0 && !done)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return; }
                if (!more) { stack.Pop(); continue; }
                wait = top.Current;
                if (wait is IEnumerator inner) { stack.Push(inner); continue; }
                afterFrame = Engine.frame + 1;
                if (wait is WaitForSeconds w) until = Engine.now + w.seconds;
                return;
            }
            done = true;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Engine.Call(so, "Awake");
            Engine.Call(so, "OnEnable");
            return so;
        }
    }
}
