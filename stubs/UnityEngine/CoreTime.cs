// Stand-in for the engine's Time (UnityEngine): game time in fixed 0.02 s frames, never the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        public static float time => (float)(EngineCore.inFixed ? EngineCore.fixedTime : EngineCore.time);
        public static float deltaTime => EngineCore.inFixed ? EngineCore.fixedDeltaTime : (float)EngineCore.dt;
        public static float fixedDeltaTime { get => EngineCore.fixedDeltaTime; set => EngineCore.fixedDeltaTime = value; }
        public static float timeScale { get => EngineCore.timeScale; set => EngineCore.timeScale = value < 0 ? 0 : value; }
    }
}
