// Part of the stand-in for the engine API: scenes registered in code, loaded at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(int buildIndex, string name) { this.buildIndex = buildIndex; this.name = name; }
        public int buildIndex { get; }
        public string name { get; }
        public override string ToString() => $"{name} ({buildIndex})";
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        static Scene active = new Scene(-1, null);
        static int? pending;

        // Stand-in extension: registers a scene; build creates its objects when it is loaded.
        public static void AddScene(int buildIndex, string name, Action build) => scenes[buildIndex] = (name, build);

        public static Scene GetActiveScene() => active;
        public static Scene GetSceneAt(int index)
        {
            // Only index 0 is valid because a single scene is loaded at a time, unlike Unity's
            // additive scenes.
            if (index != 0) throw new ArgumentException("Invalid scene index " + index);
            return active;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            if (!scenes.ContainsKey(sceneBuildIndex))
            {
                Debug.LogError($"Scene with build index {sceneBuildIndex} couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pending = sceneBuildIndex;
        }
        public static void LoadScene(string sceneName)
        {
            foreach (var kv in scenes.OrderBy(k => k.Key))
                if (kv.Value.name == sceneName) { pending = kv.Key; return; }
            Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
        }

        internal static void LoadPending()
        {
            if (pending == null) return;
            int index = pending.Value;
            pending = null;
            var (name, build) = scenes[index];
            active = new Scene(index, name);
            Engine.LoadScene(build);
        }

        internal static void Clear()
        {
            scenes.Clear();
            pending = null;
            active = new Scene(-1, null);
        }
    }
}
