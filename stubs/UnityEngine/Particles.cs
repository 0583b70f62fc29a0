// Stand-in for the engine's ParticleSystem (UnityEngine): state only (playing, the values set); no particles are made.
namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constantMin, constantMax;
            public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
            public float constant { get => constantMax; set => constantMin = constantMax = value; }
            public static implicit operator MinMaxCurve(float f) => new MinMaxCurve(f);
        }

        // Like the engine's modules, a copy of this struct still writes to its particle system.
        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal VelocityOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.velEnabled; set => ps.velEnabled = value; }
            public MinMaxCurve x { get => ps.velX; set => ps.velX = value; }
            public MinMaxCurve y { get => ps.velY; set => ps.velY = value; }
            public MinMaxCurve z { get => ps.velZ; set => ps.velZ = value; }
        }

        public float startSize = 1f, startSpeed = 5f, startRotation, startLifetime = 5f, emissionRate = 10f, duration = 5f, playbackSpeed = 1f;
        public Color startColor = Color.white;
        public bool loop = true, playOnAwake = true;
        internal bool velEnabled; internal MinMaxCurve velX, velY, velZ;
        bool? playing; float started;

        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);

        // Playing while its object is active: from activation when playOnAwake, or from Play();
        // a system that does not loop ends after its duration and the last particles' lifetime.
        public bool isPlaying
        {
            get
            {
                if (!gameObject.activeInHierarchy || !(playing ?? playOnAwake)) return false;
                return loop || playing == null || Time.time - started < duration + startLifetime;
            }
        }
        public bool isStopped => !isPlaying;
        public bool IsAlive() => isPlaying;
        public bool IsAlive(bool withChildren)
        {
            if (isPlaying) return true;
            if (withChildren) foreach (var c in GetComponentsInChildren<ParticleSystem>()) if (c != this && c.isPlaying) return true;
            return false;
        }
        public void Play() => Play(true);
        public void Play(bool withChildren) => Each(withChildren, p => { p.playing = true; p.started = Time.time; });
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) => Each(withChildren, p => p.playing = false);
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) => Each(withChildren, p => p.playing = false);
        public void Clear() { }
        public void Clear(bool withChildren) { }
        void Each(bool withChildren, System.Action<ParticleSystem> f)
        {
            if (!withChildren) { f(this); return; }
            foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) f(p);
        }
    }

    public class ParticleSystemRenderer : Renderer { }
}
