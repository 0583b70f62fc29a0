// Stand-in for the native plugins' entry point (VoxelBusters.NativePlugins.NPBinding).
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public static class NPBinding
    {
        public static Billing Billing { get; } = new Billing();
        public static GameServices GameServices { get; private set; } = new GameServices();

        static NPBinding()
        {
            EngineHost.Resetting += () => GameServices = new GameServices();
        }
    }
}
