// Stand-in for the engine's animation (UnityEngine): Animation, AnimationClip, AnimationState, Animator; state only, timed in game time.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length;
    }

    public class AnimationState
    {
        public AnimationClip clip;
        public string name;
        public float speed = 1f;
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        List<AnimationState> states = new List<AnimationState>();
        string playing; float started;

        public AnimationState this[string name]
        {
            get
            {
                foreach (var s in states) if (s.name == name) return s;
                if (clip == null || clip.name != name) return null;
                var st = new AnimationState { clip = clip, name = name };
                states.Add(st);
                return st;
            }
        }
        public bool Play() => clip != null && Play(clip.name);
        public bool Play(string name)
        {
            if (this[name] == null) return false;
            playing = name; started = Time.time;
            return true;
        }
        public void Stop() => playing = null;
        // A clip plays for its length, scaled by its speed, in game time.
        public bool isPlaying
        {
            // No wrap mode exists here, so a looping clip stops counting as playing after one
            // length, whereas Unity keeps reporting a looping clip as playing.
            get
            {
                var s = playing == null ? null : this[playing];
                return s != null && s.clip != null && s.speed != 0f && (Time.time - started) * System.Math.Abs(s.speed) < s.clip.length;
            }
        }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
    }
}
