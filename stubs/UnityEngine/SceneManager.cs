// Stand-in for UnityEngine.SceneManagement (Scene, SceneManager) and UnityEngine.Resources, backed by the host's registrations.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        readonly int index, h;
        readonly string sceneName;
        internal Scene(int index, string name, int handle) { this.index = index; sceneName = name; h = handle; }
        public int buildIndex => index;
        public string name => sceneName;
        public int handle => h;
        public bool IsValid() => h != 0;
        /// <summary>
        /// Only the active scene counts as loaded in this stub, unlike Unity, where scenes loaded
        /// additively also report isLoaded.
        /// </summary>
        public bool isLoaded => h != 0 && h == Host.activeScene.h;
        public GameObject[] GetRootGameObjects() => isLoaded ? Host.SceneObjects().Where(g => g.tr.par == null && !g.IsKept).ToArray() : new GameObject[0];
        public static bool operator ==(Scene a, Scene b) => a.h == b.h;
        public static bool operator !=(Scene a, Scene b) => a.h != b.h;
        public bool Equals(Scene o) => h == o.h;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => h;
        public override string ToString() => sceneName;
    }

    public class SceneManager
    {
        public static event Action<Scene, Scene> activeSceneChanged;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static int sceneCountInBuildSettings => Host.scenes.Count;
        public static Scene GetActiveScene() => Host.activeScene;
        public static void LoadScene(int sceneBuildIndex) => Host.RequestLoad(sceneBuildIndex);
        public static void LoadScene(string sceneName) => Host.RequestLoad(sceneName);
        /// <summary>
        /// The mode argument is ignored here and in the string overload, so Additive behaves like
        /// Single in this stub, unlike Unity, which keeps the current scenes loaded in Additive
        /// mode.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(sceneBuildIndex);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(sceneName);
        internal static void Unloaded(Scene old) { if (old.IsValid()) Fire(() => sceneUnloaded?.Invoke(old)); }
        internal static void Loaded(Scene old, Scene now)
        {
            Fire(() => activeSceneChanged?.Invoke(old, now));
            Fire(() => sceneLoaded?.Invoke(now, LoadSceneMode.Single));
        }
        static void Fire(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }
        internal static void Reset() { activeSceneChanged = null; sceneLoaded = null; sceneUnloaded = null; }
    }
}

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null || !Host.resources.TryGetValue(path, out var asset) || !asset) return null;
            if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
            return null;
        }
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
    }
}
