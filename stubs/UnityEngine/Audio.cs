// Stand-in for the engine's audio (UnityEngine): AudioSource and AudioClip hold state only; nothing is heard.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        bool playing; float started;
        // A clip plays for its length in game time, a looping one until stopped.
        public bool isPlaying => playing && (loop || (clip != null && Time.time - started < clip.length));
        public void Play() { playing = true; started = Time.time; }
        public void Stop() { playing = false; }
        public void PlayOneShot(AudioClip c) { }
    }
}
