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
        }

        // Like the engine's modules, a copy of this struct still writes to its particle system.
        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal VelocityOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve x { get => ps.velX; set => ps.velX = value; }
            public MinMaxCurve y { get => ps.velY; set => ps.velY = value; }
        }

        public float startSize = 1f, startSpeed = 5f, startRotation, startLifetime = 5f, emissionRate = 10f, duration = 5f;
        public bool loop = true, playOnAwake = true;
        MinMaxCurve velX, velY;
        bool played, playing; float started;

        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);

        // Playing while its object is active: from activation when playOnAwake, or from Play();
        // a system that does not loop ends after its duration and the last particles' lifetime.
        public bool isPlaying
        {
            get
            {
                if (!gameObject.activeInHierarchy || !(played ? playing : playOnAwake)) return false;
                return loop || !played || Time.time - started < duration + startLifetime;
            }
        }
        public void Play(bool withChildren = true) => Each(withChildren, p => { p.played = p.playing = true; p.started = Time.time; });
        public void Stop(bool withChildren = true) => Each(withChildren, p => { p.played = true; p.playing = false; });
        void Each(bool withChildren, System.Action<ParticleSystem> f)
        {
            if (!withChildren) { f(this); return; }
            foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) f(p);
        }
    }
}
