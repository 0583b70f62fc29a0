// Stand-in for the MasterAudio sound manager (DarkTonic.MasterAudio): a device, so each sound is only logged.
using System.Collections;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class PlaySoundResult
    {
        public bool SoundPlayed;
    }

    public static class MasterAudio
    {
        static bool Log(string what, string sType, Transform t, float volume)
        {
            float v = volume * (PersistentAudioSettings.MixerVolume ?? 1f);
            Debug.Log("MasterAudio: " + what + " \"" + sType + "\"" + (t != null ? " on " + t.name : "") + " volume " + v.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
            return true;
        }

        public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
            => new PlaySoundResult { SoundPlayed = Log("play", sType, null, volumePercentage) };

        public static bool PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
            => Log("play", sType, null, volumePercentage);

        public static IEnumerator PlaySoundAndWaitUntilFinished(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
        {
            Log("play and wait", sType, null, volumePercentage);
            yield return null;
        }

        public static bool PlaySound3DAtVector3AndForget(string sType, Vector3 sourcePosition, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
            => Log("play at " + sourcePosition, sType, null, volumePercentage);

        public static PlaySoundResult PlaySound3DAtTransform(string sType, Transform sourceTrans = null, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
            => new PlaySoundResult { SoundPlayed = Log("play", sType, sourceTrans, volumePercentage) };

        public static bool PlaySound3DAtTransformAndForget(string sType, Transform sourceTrans = null, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
            => Log("play", sType, sourceTrans, volumePercentage);

        public static PlaySoundResult PlaySound3DFollowTransform(string sType, Transform sourceTrans = null, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
            => new PlaySoundResult { SoundPlayed = Log("play following", sType, sourceTrans, volumePercentage) };

        public static bool PlaySound3DFollowTransformAndForget(string sType, Transform sourceTrans = null, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
            => Log("play following", sType, sourceTrans, volumePercentage);

        public static void StopAllSoundsOfTransform(Transform sourceTrans)
            => Debug.Log("MasterAudio: stop all sounds" + (sourceTrans != null ? " on " + sourceTrans.name : ""));

        public static void StopSoundGroupOfTransform(Transform sourceTrans, string sType)
            => Debug.Log("MasterAudio: stop \"" + sType + "\"" + (sourceTrans != null ? " on " + sourceTrans.name : ""));

        public static void FadeOutSoundGroupOfTransform(Transform sourceTrans, string sType, float fadeTime)
            => Debug.Log("MasterAudio: fade out \"" + sType + "\"" + (sourceTrans != null ? " on " + sourceTrans.name : "") + " over " + fadeTime + " s");
    }
}
