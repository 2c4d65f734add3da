// Part of the stand-in for the engine API: GameObject (components, activity, tags, lookups, prefab templates).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal readonly Transform tr;
        internal bool activeSelfFlag = true, isTemplate, keepOnLoad;
        internal Action<GameObject> prefabBuild;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isTemplate = Engine.templateDepth > 0;
            if (!isTemplate) Engine.objects.Add(this);
            tr = new Transform();
            Attach(tr);
            foreach (var t in components) AddComponent(t);
        }

        // Stand-in extension: a template that lives in no scene; Instantiate runs build on a fresh object.
        public static GameObject CreatePrefab(string name, Action<GameObject> build)
        {
            GameObject t;
            Engine.templateDepth++;
            try { t = new GameObject(name); build?.Invoke(t); }
            finally { Engine.templateDepth--; }
            t.prefabBuild = build ?? (_ => { });
            Resources.prefabs[name] = t;
            return t;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            comps.Add(c);
            if (!isTemplate) Engine.components.Add(c);
        }

        public Transform transform => tr;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && (tr.parentT == null || tr.parentT.go.activeInHierarchy);
        [Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
        public bool active { get => activeInHierarchy; set => SetActive(value); }
        public GameObject gameObject => this;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            activeSelfFlag = value;
            Engine.Refresh(this);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
            {
                Debug.LogError($"AddComponent: cannot add {type} to '{name}'");
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var r in rc.types)
                    if (r != null && !r.IsAbstract && GetComponent(r) == null) AddComponent(r);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Engine.Refresh(new[] { c });
            return c;
        }

        public Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>()
        {
            foreach (var c in comps) if (c is T t) return t;
            return default;
        }
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
            => Engine.Tree(this).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.comps.OfType<T>()).ToArray();
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = tr; t != null; t = t.parentT)
                if (includeInactive || t.go.activeInHierarchy)
                    foreach (var c in t.go.comps) if (c is T r) return r;
            return default;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            if (!Engine.Send(this, methodName, value, true) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        // ---- lookups (active objects only) ----
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains('/'))
            {
                var parts = name.TrimStart('/').Split('/', 2);
                foreach (var g in Engine.objects)
                    if (!g.destroyed && g.tr.parentT == null && g.name == parts[0])
                    {
                        var t = parts.Length > 1 ? g.tr.Find(parts[1]) : g.tr;
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return Engine.objects.FirstOrDefault(g => !g.destroyed && g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        /// <summary>
        /// Unity throws when the tag is not defined in the tag manager; this stub has no tag list,
        /// so an unknown tag simply matches nothing and gives an empty array.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
            => Engine.objects.Where(g => !g.destroyed && g.tag == tag && g.activeInHierarchy).ToArray();

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            Engine.deferDepth++;
            try
            {
                go.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Default-Material" };
                // Unity's CreatePrimitive also adds a MeshFilter holding the primitive's mesh and
                // gives Capsule and Cylinder a CapsuleCollider and Plane and Quad a MeshCollider;
                // this stub adds no MeshFilter, gives Capsule, Cylinder and Cube a default
                // BoxCollider, and gives Plane and Quad a BoxCollider flattened to size (10, 0,
                // 10) or (1, 1, 0).
                if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
                else if (type == PrimitiveType.Plane) go.AddComponent<BoxCollider>().size = new Vector3(10, 0, 10);
                else if (type == PrimitiveType.Quad) go.AddComponent<BoxCollider>().size = new Vector3(1, 1, 0);
                else go.AddComponent<BoxCollider>();
            }
            finally { Engine.EndDefer(); }
            return go;
        }
    }
}
