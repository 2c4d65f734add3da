// The engine's part, shared helpers: what the editor does when a scene or prefab is put together
// (creating objects, adding components and setting their serialized fields, also private ones).
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    static class Build
    {
        public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        public static GameObject Child(GameObject parent, string name, float x = 0, float y = 0, float z = 0)
        {
            return Obj(name, parent.transform, x, y, z);
        }

        public static GameObject Tagged(string name, string tag, Transform parent = null, float x = 0, float y = 0, float z = 0)
        {
            var go = Obj(name, parent, x, y, z);
            go.tag = tag;
            return go;
        }

        /// Sets a serialized field as the inspector would, whatever its access level.
        public static void Set(object target, string field, object value)
        {
            var type = target.GetType();
            while (type != null)
            {
                var f = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null) { f.SetValue(target, value); return; }
                type = type.BaseType;
            }
            throw new ArgumentException(target.GetType().Name + " has no field " + field);
        }

        public static Text Label(GameObject parent, string name, string text)
        {
            var label = Child(parent, name).AddComponent<Text>();
            label.text = text;
            return label;
        }

        public static Button Button(GameObject parent, string name, UnityEngine.Events.UnityAction onClick)
        {
            var button = Child(parent, name).AddComponent<Button>();
            button.onClick.AddListener(onClick);
            return button;
        }

        public static BoxCollider Box(GameObject go, float sx, float sy, float sz, float cy = 0, bool trigger = false)
        {
            var box = go.AddComponent<BoxCollider>();
            box.size = new Vector3(sx, sy, sz);
            box.center = new Vector3(0, cy, 0);
            box.isTrigger = trigger;
            return box;
        }

        public static Rigidbody Kinematic(GameObject go)
        {
            var body = go.AddComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false;
            return body;
        }

        /// A placeholder for missing art: an empty child, inactive where the script switches it on.
        public static GameObject Art(GameObject parent, string name, bool active = false)
        {
            var go = Child(parent, name);
            go.SetActive(active);
            return go;
        }
    }
}
