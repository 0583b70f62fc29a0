// Stand-in for the engine's scene management (UnityEngine.SceneManagement) and Application (UnityEngine).
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
        /// <summary>
        /// Built from the build index, while Unity returns the scene asset's own name.
        /// </summary>
        public string name => "Scene" + buildIndex;
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static void LoadScene(int sceneBuildIndex) => EngineCore.pendingScene = sceneBuildIndex;
        internal static void ClearHandlers() => sceneLoaded = null;
        internal static void RaiseLoaded(int index)
        {
            var h = sceneLoaded;
            if (h == null) return;
            foreach (Action<Scene, LoadSceneMode> d in h.GetInvocationList())
            {
                try { d(new Scene { buildIndex = index }, LoadSceneMode.Single); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }
    }
}

namespace UnityEngine
{
    public static class Application
    {
        public static int loadedLevel => EngineCore.activeScene;
        public static void LoadLevel(int index) => SceneManagement.SceneManager.LoadScene(index);
        public static void Quit()
        {
            if (EngineCore.quit) return;
            EngineCore.quit = true;
            foreach (var mb in EngineCore.behaviours.ToArray()) if (!mb.destroyed && mb.gameObject.Live) EngineCore.Call(mb, "OnApplicationQuit");
        }
    }
}
