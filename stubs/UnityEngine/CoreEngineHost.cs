// Stand-in for the engine's player itself (UnityEngine): what the host and the tests drive (scenes, prefabs, frames, input).
using System;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static event Action Resetting;
        public static bool QuitRequested => EngineCore.quit;

        public static void RegisterScene(int index, Action build) => EngineCore.scenes[index] = build;
        public static GameObject CreatePrefab(string name) => new GameObject(name) { asset = true };
        public static void RegisterPrefab(string path, Object asset) => Resources.registered[path] = asset;
        public static void LoadScene(int index) { EngineCore.pendingScene = -1; EngineCore.LoadScene(index); }
        public static void Frame() => EngineCore.Frame();
        public static void Run(float seconds)
        {
            for (int n = (int)Math.Ceiling(seconds / EngineCore.FrameStep - 1e-4); n > 0; n--) EngineCore.Frame();
        }
        public static void KeyDown(KeyCode key) => Input.pendingKeys.Add(key);
        public static void MouseButtonDown(int button) => Input.pendingKeys.Add(KeyCode.Mouse0 + button);

        public static void Reset()
        {
            EngineCore.Reset();
            SceneManagement.SceneManager.ClearHandlers();
            Resources.Clear();
            Input.Clear();
            PlayerPrefs.Load();
            Resetting?.Invoke();
        }
    }
}
