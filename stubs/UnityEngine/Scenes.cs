// Stand-in of the Unity engine (see README.md): UnityEngine.SceneManagement. A scene's root objects
// come from the start, which registers a builder for each scene name (Runtime.SceneBuilders).
using System;
using System.Linq;
using UnityEngine.Host;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name => data?.name;
        public bool isLoaded => data != null && data.isLoaded;
        public int handle => data?.handle ?? 0;
        public override bool Equals(object o) => o is Scene s && s.data == data;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        internal static void RaiseSceneLoaded(Scene s, LoadSceneMode m) { sceneLoaded?.Invoke(s, m); }

        static SceneManager() { Runtime.ResetHooks += () => { sceneLoaded = null; sceneUnloaded = null; }; }

        public static Scene GetSceneByName(string name) { return new Scene(Runtime.scenes.FirstOrDefault(s => s.name == name)); }
        public static bool SetActiveScene(Scene scene) { Runtime.SetActive(scene.data); return scene.isLoaded; }
        public static Scene CreateScene(string sceneName) { return new Scene(Runtime.CreateScene(sceneName)); }

        /// <summary>As in the player, the load happens at the start of the next frame.</summary>
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Runtime.QueueLoad(sceneName, mode, null); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(NameOf(sceneBuildIndex), mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Runtime.QueueLoad(sceneName, mode, op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        /// <summary>
        /// Unloads at once and raises sceneUnloaded before returning an operation that is already
        /// complete, whereas Unity unloads over later frames and raises the event then.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            if (scene.data != null && scene.isLoaded)
            {
                Runtime.UnloadNow(scene.data);
                sceneUnloaded?.Invoke(scene);
            }
            op.Complete();
            return op;
        }

        /// <summary>
        /// An index outside the build list becomes the name "#" followed by the index, where Unity
        /// logs an error instead.
        /// </summary>
        static string NameOf(int index) { return index >= 0 && index < Runtime.BuildScenes.Count ? Runtime.BuildScenes[index] : "#" + index; }
    }
}
