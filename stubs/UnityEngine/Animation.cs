// Stand-in for the engine's animation (UnityEngine): Animation, AnimationClip, AnimationState, Animator; state only, timed in game time.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object
    {
        public float length, frameRate = 60f;
        public WrapMode wrapMode;
    }

    public class AnimationState
    {
        public AnimationClip clip;
        public string name;
        public float speed = 1f, time, weight;
        public bool enabled;
        public WrapMode wrapMode;
        internal float started;
        public float length => clip != null ? clip.length : 0f;
        public float normalizedTime => length > 0f ? time / length : 0f;
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        readonly List<AnimationState> states = new List<AnimationState>();
        AnimationState playing;

        public AnimationState this[string name] => State(name, null);
        AnimationState State(string name, AnimationClip c)
        {
            foreach (var s in states) if (s.name == name) return s;
            if (c == null && clip != null && clip.name == name) c = clip;
            if (c == null) return null;
            var st = new AnimationState { clip = c, name = name, wrapMode = c.wrapMode };
            states.Add(st);
            return st;
        }
        public void AddClip(AnimationClip c, string name) => State(name, c);
        public bool Play() => clip != null && Play(clip.name);
        public bool Play(string name)
        {
            var s = this[name];
            if (s == null) return false;
            if (playing != null) playing.enabled = false;
            playing = s; s.enabled = true; s.time = 0f; s.started = Time.time;
            return true;
        }
        public void Stop() { if (playing != null) playing.enabled = false; playing = null; }
        public void Stop(string name) { if (playing != null && playing.name == name) Stop(); }
        // A clip plays for its length (scaled by speed) in game time; a looping one until stopped.
        public bool IsPlaying(string name) => isPlaying && playing.name == name;
        public bool isPlaying
        {
            get
            {
                if (playing == null) return false;
                var w = playing.wrapMode != WrapMode.Default ? playing.wrapMode : wrapMode;
                if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return true;
                float sp = System.Math.Abs(playing.speed);
                return sp > 0f && (Time.time - playing.started) * sp < playing.length;
            }
        }
        public IEnumerator GetEnumerator() => states.GetEnumerator();
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        public bool applyRootMotion;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public string currentState;
        public void SetTrigger(string n) => parameters[n] = true;
        public void ResetTrigger(string n) => parameters.Remove(n);
        public void SetBool(string n, bool v) => parameters[n] = v;
        public bool GetBool(string n) => parameters.TryGetValue(n, out var v) && v is bool b && b;
        public void SetFloat(string n, float v) => parameters[n] = v;
        public float GetFloat(string n) => parameters.TryGetValue(n, out var v) && v is float f ? f : 0f;
        public void SetInteger(string n, int v) => parameters[n] = v;
        public int GetInteger(string n) => parameters.TryGetValue(n, out var v) && v is int i ? i : 0;
        public void Play(string state) => currentState = state;
    }
}
