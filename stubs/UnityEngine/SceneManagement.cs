// Stand-in for UnityEngine.SceneManagement; not the real engine. A scene is what the host registered
// for its name with Host.RegisterScene; loading it happens at the start of the next frame.
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene _active;
        private static string _pending;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => _active;

        public static void LoadScene(string sceneName)
        {
            if (sceneName != null && Host.scenes.ContainsKey(sceneName)) _pending = sceneName;
            else Debug.Log("Scene '" + sceneName + "' couldn't be loaded: it is not registered.");
        }

        // Unloads what is not kept, builds the scene, then raises sceneLoaded.
        internal static void LoadPending()
        {
            if (_pending == null) return;
            string name = _pending;
            _pending = null;
            foreach (GameObject go in Host.objects.Where(g => g.transform.parent == null && !g.prefab && !g.keep).ToArray())
                Host.DestroyNow(go);
            _active = new Scene { name = name };
            Host.Build(Host.scenes[name]);
            sceneLoaded?.Invoke(_active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            _active = default;
            _pending = null;
            sceneLoaded = null;
        }
    }
}
