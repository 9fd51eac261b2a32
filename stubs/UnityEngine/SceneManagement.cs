// Stand-in for the Unity engine: SceneManager. A scene is the host's code that creates its root objects (EngineHost.RegisterScene).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal Scene(int handle) { this.handle = handle; }

        public int handle { get; }

        public string name => SceneManager.s_loaded.TryGetValue(handle, out var s) ? s.name : null;

        public int buildIndex => SceneManager.s_loaded.TryGetValue(handle, out var s) ? s.index : -1;

        public bool isLoaded => SceneManager.s_loaded.ContainsKey(handle);

        public bool IsValid() => isLoaded;

        /// <summary>
        /// An unloaded or invalid scene gives an empty array in this stub, unlike Unity, which
        /// throws an ArgumentException.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return Engine.s_objects.Where(go => go.transform.parent == null && go.m_scene == h).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, (int index, Action create)> s_registered = new Dictionary<string, (int, Action)>();
        internal static readonly Dictionary<int, (string name, int index)> s_loaded = new Dictionary<int, (string, int)>();
        private static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> s_pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        private static int s_nextHandle;
        private static int s_active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static event UnityAction<Scene> sceneUnloaded;

        public static int sceneCount => s_loaded.Count;

        public static int sceneCountInBuildSettings => s_registered.Count;

        public static Scene GetActiveScene() => new Scene(s_active);

        // Loading happens at the start of the next frame, as in Unity.
        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);

        public static void LoadScene(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(sceneBuildIndex, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            string name = s_registered.FirstOrDefault(p => p.Value.index == sceneBuildIndex).Key;
            if (name == null)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been registered.");
                return null;
            }
            return LoadSceneAsync(name, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            string name = Resolve(sceneName);
            if (name == null)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered.");
                return null;
            }
            var op = new AsyncOperation();
            s_pending.Add((name, mode, op));
            return op;
        }

        // A scene is found by its name, or by the file name of a path such as "Assets/Scenes/Home.unity".
        internal static string Resolve(string sceneName)
        {
            if (sceneName == null) return null;
            if (s_registered.ContainsKey(sceneName)) return sceneName;
            string bare = System.IO.Path.GetFileNameWithoutExtension(sceneName);
            return s_registered.ContainsKey(bare) ? bare : null;
        }

        internal static void RunPendingLoads()
        {
            while (s_pending.Count > 0)
            {
                var (name, mode, op) = s_pending[0];
                s_pending.RemoveAt(0);
                LoadNow(name, mode);
                Engine.Guard(op.SetDone);
            }
        }

        // Single mode destroys every root object outside DontDestroyOnLoad, then the scene's code creates its roots.
        internal static Scene LoadNow(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in Engine.s_objects.Where(g => g.transform.parent == null && g.m_scene != Engine.DontDestroyScene).ToList())
                    Engine.DestroyNow(go);
                foreach (int h in s_loaded.Keys.ToList())
                {
                    s_loaded.Remove(h);
                    Engine.Guard(() => sceneUnloaded?.Invoke(new Scene(h)));
                }
            }
            var (index, create) = s_registered[name];
            int handle = ++s_nextHandle;
            s_loaded[handle] = (name, index);
            if (mode == LoadSceneMode.Single || s_active == 0) s_active = handle;
            int previous = Engine.CurrentScene;
            Engine.CurrentScene = handle;
            var scene = new Scene(handle);
            try { Engine.Build(create); }
            finally { Engine.CurrentScene = mode == LoadSceneMode.Single ? handle : previous; }
            Engine.Guard(() => sceneLoaded?.Invoke(scene, mode));
            return scene;
        }

        internal static void ResetAll()
        {
            s_registered.Clear();
            s_loaded.Clear();
            s_pending.Clear();
            s_active = 0;
            Engine.CurrentScene = 0;
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }
}
