// Part of the stand-in for the engine API: Debug, Application, PlayerPrefs, Resources, attributes, Camera, render and animation state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, Text(message));
        public static void Log(object message, Object context) => Log(message);
        /// <summary>
        /// Unity passes the bare message to logMessageReceived, but here the "LogError: " prefix is
        /// part of the line that listeners receive.
        /// </summary>
        public static void LogError(object message) => Write(LogType.Error, "LogError: " + Text(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception)
        {
            var at = exception.TargetSite == null ? "" : $" (at {exception.TargetSite.DeclaringType?.Name}.{exception.TargetSite.Name})";
            // Listeners get an added "Exception: " prefix, an "(at Type.Method)" suffix and
            // newlines turned into spaces, whereas Unity's condition is the exception type name
            // and message.
            Write(LogType.Exception, $"Exception: {exception.GetType().Name}: {exception.Message}{at}".Replace('\n', ' '));
        }
        public static void LogException(Exception exception, Object context) => LogException(exception);
        static string Text(object m) => m == null ? "Null" : m.ToString();
        static void Write(LogType type, string line)
        {
            Console.Out.WriteLine(line);
            Application.Raise(line, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event Action quitting;
        // Stand-in extension: set by Quit so the frame loop can end.
        public static bool isQuitRequested { get; internal set; }
        /// <summary>
        /// Always true here, even where Unity would report false outside Play mode.
        /// </summary>
        public static bool isPlaying => true;

        public static void Quit()
        {
            if (isQuitRequested) return;
            isQuitRequested = true;
            quitting?.Invoke();
        }
        /// <summary>
        /// Only prints the URL; unlike Unity, nothing is opened.
        /// </summary>
        public static void OpenURL(string url) => Console.Out.WriteLine("OpenURL " + url);
        /// <summary>
        /// The stack trace argument is always empty here, while Unity passes a trace.
        /// </summary>
        internal static void Raise(string line, LogType type) => logMessageReceived?.Invoke(line, "", type);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this in-memory dictionary and are lost when the process ends, unlike
        /// Unity, which persists them to disk.
        /// </summary>
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        public static Object Load(string path) => Load<Object>(path);
        public static T Load<T>(string path) where T : Object
        {
            if (!prefabs.TryGetValue(path, out var t)) return null;
            if (t is T r) return r;
            return typeof(Component).IsAssignableFrom(typeof(T)) ? (T)(Object)t.GetComponent(typeof(T)) : null;
        }
    }

    // ---- attributes the scripts carry ----
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public readonly float height;
        public SpaceAttribute() { height = 8; }
        public SpaceAttribute(float height) { this.height = height; }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;
        public RequireComponent(Type requiredComponent) { types = new[] { requiredComponent }; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { types = new[] { requiredComponent, requiredComponent2 }; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
        { types = new[] { requiredComponent, requiredComponent2, requiredComponent3 }; }
    }

    // ---- camera ----
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float aspect => (float)Screen.width / Screen.height;

        // First enabled camera tagged MainCamera on an active object, in creation order.
        public static Camera main
        {
            get
            {
                foreach (var c in Engine.components)
                    if (c is Camera cam && !cam.destroyed && cam.m_enabled && cam.go.activeInHierarchy && cam.go.CompareTag("MainCamera")) return cam;
                return null;
            }
        }

        float TanHalf => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        public Ray ScreenPointToRay(Vector3 pos)
        {
            var d = new Vector3((2 * pos.x / Screen.width - 1) * TanHalf * aspect, (2 * pos.y / Screen.height - 1) * TanHalf, 1);
            var rot = transform.rotation;
            return new Ray(transform.position + rot * (d * nearClipPlane), rot * d);
        }
        // z is the depth in front of the camera (negative behind it).
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var z = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
            return new Vector3((l.x / (z * TanHalf * aspect) + 1) * Screen.width / 2, (l.y / (z * TanHalf) + 1) * Screen.height / 2, l.z);
        }
    }

    // ---- rendering placeholders ----
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Material() { }
        public Material(Material source) { name = source.name; colors = new Dictionary<string, Color>(source.colors); }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.white;
    }

    public class Renderer : Component
    {
        Material shared;
        [NonSerialized] bool instanced;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get => shared; set { shared = value; instanced = false; } }
        // Reading material gives this renderer its own copy, as the engine does.
        public Material material
        {
            get
            {
                if (!instanced) { shared = shared == null ? new Material() : new Material(shared) { name = shared.name + " (Instance)" }; instanced = true; }
                return shared;
            }
            set { shared = value; instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Play(bool withChildren) => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Stop(bool withChildren) => isPlaying = false;
    }

    // ---- animation state ----
    public sealed class Animation : Behaviour
    {
        [NonSerialized] readonly HashSet<string> playing = new HashSet<string>();
        public bool isPlaying => playing.Count > 0;
        public bool Play(string animation)
        {
            playing.Clear();
            playing.Add(animation);
            // Always returns true, even for a name with no clip, where Unity returns false.
            return true;
        }
        public void Stop(string name) => playing.Remove(name);
        public void Stop() => playing.Clear();
    }

    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        /// <summary>
        /// An unknown parameter silently reads false, and SetBool creates it; Unity warns that the
        /// parameter does not exist.
        /// </summary>
        public bool GetBool(int id) => bools.TryGetValue(id, out var v) && v;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public void SetBool(int id, bool value) => bools[id] = value;
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        // FNV-1a over the UTF-16 code units: the same name always gives the same id.
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (var ch in name ?? "") { h ^= ch; h *= 16777619; }
            return unchecked((int)h);
        }
    }
}
