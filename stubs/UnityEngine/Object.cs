// Part of the stand-in for the engine API: Object (identity, fake null, Instantiate, Destroy, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        [NonSerialized] internal int id = ++lastId;
        [NonSerialized] internal bool destroyed;
        string m_name = "";

        public virtual string name { get => m_name; set => m_name = value; }
        public int GetInstanceID() => id;
        public override string ToString() => $"{name} ({GetType().FullName})";
        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? ReferenceEquals(this, o) : other == null && destroyed;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            return xn || yn ? xn && yn : ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object o) => !IsNull(o);

        // ---- Instantiate ----
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
            => (T)Clone(original, parent, instantiateInWorldSpace, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Clone(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)Clone(original, parent, true, position, rotation);

        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // A shallow member copy, so lists and arrays are shared with the original, whereas
                // Unity copies the serialized data into the clone.
                var copy = (Object)original.MemberwiseClone();
                copy.id = ++lastId;
                copy.m_name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject go;
            Engine.deferDepth++;
            try
            {
                if (src.prefabBuild != null)
                {
                    go = new GameObject(src.name + "(Clone)");
                    src.prefabBuild(go);
                }
                else
                {
                    var pairs = new List<(Component, Component)>();
                    go = CloneTree(src, map, pairs);
                    go.name = src.name + "(Clone)";
                    foreach (var (s, n) in pairs) CopyFields(s, n, map);
                }
                if (parent != null) go.transform.SetParent(parent, worldStays);
                if (pos.HasValue) { go.transform.position = pos.Value; go.transform.rotation = rot.Value; }
            }
            finally { Engine.EndDefer(); }
            if (original is Component c)
                return map.TryGetValue(c, out var mc) ? mc : go.GetComponent(c.GetType());
            return go;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.activeSelfFlag = src.activeSelfFlag;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.comps.ToArray())
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var child in src.transform.children.ToArray())
                CloneTree(child.gameObject, map, pairs).transform.SetParent(go.transform, false);
            return go;
        }

        // Copies what the engine would serialize: public or [SerializeField] fields of scripts, all fields of engine
        // components; references into the copied hierarchy point at the copies.
        static void CopyFields(Component s, Component n, Dictionary<Object, Object> map)
        {
            if (s is Behaviour b) ((Behaviour)n).m_enabled = b.m_enabled;
            var engine = typeof(Object).Assembly;
            for (var t = s.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (t.Assembly != engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(n, Remap(f.GetValue(s), map));
                }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is UnityEventBase e) return e.Copy();
            // Only arrays of Object elements are remapped into the copied hierarchy; references
            // held in a List keep pointing at the originals, unlike Unity.
            if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
            {
                var r = (Array)a.Clone();
                for (int i = 0; i < r.Length; i++) r.SetValue(Remap(r.GetValue(i), map), i);
                return r;
            }
            // Lists and non-Object arrays are handed over by reference and so shared between
            // original and clone, while Unity gives the clone its own copies.
            return v;
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
            Engine.doomed.Add((obj, Engine.now + Math.Max(0f, t)));
        }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Unity warns and does nothing for an object that is not a root; here the object's
            // root is marked instead, with no warning.
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object => FindObjectOfType<T>(false);
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
            => (T)FindObjectOfType(typeof(T), includeInactive);
        public static Object FindObjectOfType(Type type, bool includeInactive = false)
            => Live(type, includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
            => Live(typeof(T), includeInactive).Cast<T>().ToArray();

        static IEnumerable<Object> Live(Type type, bool includeInactive)
        {
            IEnumerable<Object> all = typeof(GameObject).IsAssignableFrom(type) ? Engine.objects
                : typeof(Component).IsAssignableFrom(type) ? Engine.components : Engine.objects.Cast<Object>().Concat(Engine.components);
            foreach (var o in all)
            {
                if (o.destroyed || !type.IsInstanceOfType(o)) continue;
                var go = o as GameObject ?? ((Component)o).gameObject;
                if (includeInactive || go.activeInHierarchy) yield return o;
            }
        }
    }
}
