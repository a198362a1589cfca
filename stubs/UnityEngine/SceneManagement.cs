// Part of the stand-in for the Unity engine: UnityEngine.SceneManagement (scenes are built by registered actions; stand-in extra: RegisterScene).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData { public string name; public bool loaded = true; public int handle; }

    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly SceneData d;
        internal Scene(SceneData d) { this.d = d; }
        public string name => d?.name;
        public bool isLoaded => d != null && d.loaded;
        public bool IsValid() => d != null;
        public GameObject[] GetRootGameObjects()
        {
            var self = d;
            return Engine.objects.Where(go => go.rt.parentT == null && go.scene0 == self).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) => a.d == b.d;
        public static bool operator !=(Scene a, Scene b) => a.d != b.d;
        public override bool Equals(object o) => o is Scene s && s.d == d;
        public override int GetHashCode() => d?.handle ?? 0;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builds = new Dictionary<string, Action>();
        static readonly List<SceneData> scenes = new List<SceneData>();
        static readonly List<KeyValuePair<string, LoadSceneMode>> pending = new List<KeyValuePair<string, LoadSceneMode>>();
        static SceneData active, building;
        static int handles;
        internal static SceneData DontDestroy = new SceneData { name = "DontDestroyOnLoad" };

        // The scene new objects go to: the one being built, else the active one.
        internal static SceneData Current => building ?? active ?? (active = New("Untitled"));
        static SceneData New(string name) { var s = new SceneData { name = name, handle = ++handles }; scenes.Add(s); return s; }


        // Stand-in extra: what LoadScene(name) builds; unregistered names start empty.
        public static void RegisterScene(string name, Action build) => builds[name] = build;

        public static Scene GetActiveScene() => new Scene(Current);
        public static Scene GetSceneByName(string name) => new Scene(scenes.FirstOrDefault(s => s.name == name));
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || scene.d == DontDestroy) return false;
            active = scene.d;
            return true;
        }

        // Takes effect at the start of the next frame.
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        /// <summary>
        /// An unregistered name still loads, as an empty scene. Unity logs an error for a scene
        /// missing from the build settings and loads nothing.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => pending.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        /// <summary>
        /// Unloads at once, even the only loaded scene. Unity unloads over later frames and refuses
        /// to unload the last loaded scene.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded) return null;
            foreach (var go in scene.GetRootGameObjects()) Object.Destroy(go);
            Unload(scene.d);
            return new AsyncOperation();
        }
        static void Unload(SceneData s)
        {
            s.loaded = false;
            scenes.Remove(s);
            if (active == s) active = scenes.FirstOrDefault();
        }

        internal static void ApplyPending()
        {
            var todo = pending.ToArray();
            pending.Clear();
            foreach (var p in todo)
            {
                if (p.Value == LoadSceneMode.Single)
                {
                    foreach (var go in Engine.objects.ToArray())
                        if (go.rt.parentT == null && go.scene0 != DontDestroy) Engine.DestroyNow(go);
                    foreach (var s in scenes.ToArray()) Unload(s);
                }
                var sd = New(p.Key);
                if (p.Value == LoadSceneMode.Single || active == null) active = sd;
                building = sd;
                try { if (builds.TryGetValue(p.Key, out var b)) b(); }
                finally { building = null; }
            }
        }

        internal static void Reset()
        {
            scenes.Clear(); pending.Clear(); builds.Clear(); active = building = null;
            DontDestroy = new SceneData { name = "DontDestroyOnLoad" };
        }
    }
}
