// Stand-in for MasterAudio's PersistentAudioSettings (DarkTonic.MasterAudio): keeps the volumes set.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public static class PersistentAudioSettings
    {
        public static float? MusicVolume { get; set; }
        public static float? MixerVolume { get; set; }

        static PersistentAudioSettings()
        {
            EngineHost.Resetting += () => { MusicVolume = null; MixerVolume = null; };
        }
    }
}
