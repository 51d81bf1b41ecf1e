// Stand-in for the Unity engine: ParticleSystem and its modules keep what is set on them and simulate nothing.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        const float ParticleLifetime = 5f;
        internal int m_MaxParticles = 1000;
        internal MinMaxGradient m_StartColor = new MinMaxGradient(Color.white), m_ColorOverLifetime = new MinMaxGradient(Color.white);
        bool m_Playing;
        float m_AliveUntil = float.NegativeInfinity;

        public void Play() { Play(true); }
        public void Play(bool withChildren) { ForEach(withChildren, p => p.m_Playing = true); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { ForEach(withChildren, p => p.m_Playing = false); }
        /// <summary>Playing, or emitted particles not yet past their lifetime (5 s).</summary>
        public bool IsAlive(bool withChildren)
        {
            bool alive = false;
            ForEach(withChildren, p => alive |= p.m_Playing || Time.time < p.m_AliveUntil);
            return alive;
        }
        /// <summary>
        /// emitParams is ignored and no particle is created. A positive count only keeps IsAlive
        /// true for a fixed five seconds. Unity creates count particles that live for the system's
        /// start lifetime.
        /// </summary>
        public void Emit(EmitParams emitParams, int count) { if (count > 0) m_AliveUntil = Time.time + ParticleLifetime; }
        /// <summary>Nothing is simulated: no live particles to read.</summary>
        public int GetParticles(Particle[] particles) { return 0; }

        void ForEach(bool withChildren, Action<ParticleSystem> action)
        {
            if (!withChildren || gameObject == null) { action(this); return; }
            foreach (var p in gameObject.GetComponentsInChildren<ParticleSystem>(true)) action(p);
        }

        public MainModule main { get { return new MainModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }

        /// <summary>Like the engine's: a view onto the system, so setting through a copy changes the system.</summary>
        public struct MainModule
        {
            readonly ParticleSystem m_Owner;
            internal MainModule(ParticleSystem owner) { m_Owner = owner; }
            public int maxParticles { get { return m_Owner.m_MaxParticles; } set { m_Owner.m_MaxParticles = value; } }
            public MinMaxGradient startColor { get { return m_Owner.m_StartColor; } set { m_Owner.m_StartColor = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem m_Owner;
            internal ColorOverLifetimeModule(ParticleSystem owner) { m_Owner = owner; }
            public MinMaxGradient color { get { return m_Owner.m_ColorOverLifetime; } set { m_Owner.m_ColorOverLifetime = value; } }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public MinMaxGradient(Color color) : this() { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct EmitParams { }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public float remainingLifetime { get; set; }
        }
    }
}
