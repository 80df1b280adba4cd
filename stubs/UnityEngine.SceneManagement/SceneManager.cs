// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are builders registered by the
// host (EngineHost.RegisterScene); loading one destroys the scene's objects (not DontDestroyOnLoad
// ones, not prefabs) and runs the builder with Awake/OnEnable deferred, then by execution order.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal readonly int handleValue;
        internal Scene(int handle) { handleValue = handle; }
        public string name => SceneManager.NameOf(handleValue);

        public GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            foreach (var go in EngineHost.allObjects)
                if (!go.destroyed && go.transform.parent == null && !go.prefabFlag && go.sceneHandle == handleValue) list.Add(go);
            return list.ToArray();
        }
    }

    public static class SceneManager
    {
        internal const int DontDestroyHandle = -1;
        internal static int activeHandle = 1;
        static int nextHandle = 2;
        static string activeName = "";
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static int pendingIndex = -1;
        static bool loading;

        internal static void Register(string name, Action build)
        {
            int i = scenes.FindIndex(s => s.name == name);
            if (i >= 0) scenes[i] = (name, build); else scenes.Add((name, build));
        }

        internal static string NameOf(int handle) => handle == activeHandle ? activeName : null;

        public static Scene GetActiveScene() => new Scene(activeHandle);

        public static void LoadScene(string sceneName)
        {
            // Only an exact registered name is matched; Unity's LoadScene also accepts the scene's
            // path.
            int i = scenes.FindIndex(s => s.name == sceneName);
            if (i < 0) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: it is not registered."); return; }
            LoadScene(i);
        }

        // Performed at the end of the current frame, or at once outside a frame.
        public static void LoadScene(int sceneBuildIndex)
        {
            // Build indexes here are positions in registration order (a re-registered name keeps
            // its place), not Unity's Build Settings list.
            if (sceneBuildIndex < 0 || sceneBuildIndex >= scenes.Count)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded: it is not registered.");
                return;
            }
            pendingIndex = sceneBuildIndex;
            if (!EngineHost.inStep && !loading) RunPendingLoad();
        }

        internal static void RunPendingLoad()
        {
            if (loading) return;
            loading = true;
            try { LoadPending(); }
            finally { loading = false; }
        }

        static void LoadPending()
        {
            while (pendingIndex >= 0)
            {
                int index = pendingIndex;
                pendingIndex = -1;
                foreach (var go in EngineHost.allObjects.ToArray())
                    if (!go.destroyed && go.transform.parent == null && !go.prefabFlag && go.sceneHandle != DontDestroyHandle)
                        EngineHost.DestroyNow(go);
                activeHandle = nextHandle++;
                activeName = scenes[index].name;
                EngineHost.RunDeferred(scenes[index].build);
            }
        }

        internal static void Reset()
        {
            scenes.Clear();
            pendingIndex = -1;
            loading = false;
            activeHandle = 1;
            nextHandle = 2;
            activeName = "";
        }
    }
}
