// Stand-in for the Unity engine: ParticleSystem and the modules the game sets; it keeps settings and particles handed to it and simulates nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the settings the game reads and writes through module structs that point back at the
    /// system's fields, and holds particles handed to SetParticles. Play state times out against
    /// Time.time, and nothing is emitted or moved.
    /// </summary>
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }

    public class ParticleSystem : Component
    {
        Particle[] m_particles = new Particle[0];
        bool m_playing;
        float m_playStart;
        // Its settings, which a copy made by Instantiate takes (as every m_serialized field of the engine's).
        internal float m_serializedDuration = 5f, m_serializedSimulationSpeed = 1f;
        internal bool m_serializedLoop = true, m_serializedPrewarm, m_serializedEmissionEnabled = true;
        internal int m_serializedMaxParticles = 1000;
        internal MinMaxCurve m_serializedStartLifetime = 5f, m_serializedStartSize = 1f, m_serializedStartRotation = 0f, m_serializedStartSpeed = 5f;
        internal MinMaxGradient m_serializedStartColor = Color.white;
        internal List<Sprite> m_serializedSheetSprites = new List<Sprite>();

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public TextureSheetAnimationModule textureSheetAnimation { get { return new TextureSheetAnimationModule(this); } }

        // A looping system plays until stopped; otherwise it is alive for its duration plus its particles' lifetime.
        public bool isPlaying
        {
            get
            {
                if (!m_playing) return false;
                if (!m_serializedLoop && Time.time - m_playStart >= m_serializedDuration + m_serializedStartLifetime.constantMax) m_playing = false;
                return m_playing;
            }
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { ForEach(withChildren, ps => { if (!ps.isPlaying) { ps.m_playing = true; ps.m_playStart = Time.time; } }); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { ForEach(withChildren, ps => ps.m_playing = false); }
        public void Pause() { Pause(true); }
        /// <summary>
        /// Pause works like Stop here, so a later Play restarts the duration clock, where Unity
        /// resumes from the paused time.
        /// </summary>
        public void Pause(bool withChildren) { ForEach(withChildren, ps => ps.m_playing = false); }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { ForEach(withChildren, ps => ps.m_particles = new Particle[0]); }

        void ForEach(bool withChildren, Action<ParticleSystem> a)
        {
            if (!withChildren || gameObject == null) { a(this); return; }
            foreach (ParticleSystem ps in gameObject.GetComponentsInChildren<ParticleSystem>(true)) a(ps);
        }

        /// <summary>
        /// Returns only particles given to SetParticles, since nothing is emitted, unlike Unity,
        /// which returns the live simulated ones.
        /// </summary>
        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, m_particles.Length);
            Array.Copy(m_particles, particles, n);
            return n;
        }
        public void SetParticles(Particle[] particles) { SetParticles(particles, particles.Length); }
        public void SetParticles(Particle[] particles, int size)
        {
            int n = Math.Min(Math.Min(size, particles.Length), m_serializedMaxParticles);
            m_particles = new Particle[Math.Max(0, n)];
            Array.Copy(particles, m_particles, m_particles.Length);
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startSize { get; set; }
            public float startLifetime { get; set; }
            public Color32 startColor { get; set; }
        }

        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float constant { get { return constantMax; } set { constantMax = value; constantMin = value; mode = ParticleSystemCurveMode.Constant; } }
            public MinMaxCurve(float constant) : this() { this.constant = constant; }
            public MinMaxCurve(float min, float max) : this() { constantMin = min; constantMax = max; mode = ParticleSystemCurveMode.TwoConstants; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MinMaxGradient
        {
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Color color { get { return colorMax; } set { colorMax = value; colorMin = value; } }
            public MinMaxGradient(Color color) : this() { this.color = color; }
            public MinMaxGradient(Color min, Color max) : this() { colorMin = min; colorMax = max; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct MainModule
        {
            readonly ParticleSystem m_ps;
            internal MainModule(ParticleSystem ps) { m_ps = ps; }
            public float duration { get { return m_ps.m_serializedDuration; } set { m_ps.m_serializedDuration = value; } }
            public bool loop { get { return m_ps.m_serializedLoop; } set { m_ps.m_serializedLoop = value; } }
            public bool prewarm { get { return m_ps.m_serializedPrewarm; } set { m_ps.m_serializedPrewarm = value; } }
            public int maxParticles { get { return m_ps.m_serializedMaxParticles; } set { m_ps.m_serializedMaxParticles = value; } }
            public MinMaxGradient startColor { get { return m_ps.m_serializedStartColor; } set { m_ps.m_serializedStartColor = value; } }
            public MinMaxCurve startLifetime { get { return m_ps.m_serializedStartLifetime; } set { m_ps.m_serializedStartLifetime = value; } }
            public MinMaxCurve startRotation { get { return m_ps.m_serializedStartRotation; } set { m_ps.m_serializedStartRotation = value; } }
            public MinMaxCurve startSize { get { return m_ps.m_serializedStartSize; } set { m_ps.m_serializedStartSize = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_ps;
            internal EmissionModule(ParticleSystem ps) { m_ps = ps; }
            public bool enabled { get { return m_ps.m_serializedEmissionEnabled; } set { m_ps.m_serializedEmissionEnabled = value; } }
        }

        public struct TextureSheetAnimationModule
        {
            readonly ParticleSystem m_ps;
            internal TextureSheetAnimationModule(ParticleSystem ps) { m_ps = ps; }
            public Sprite GetSprite(int index) { return m_ps.m_serializedSheetSprites[index]; }
            public void SetSprite(int index, Sprite sprite)
            {
                if (index < 0 || index >= m_ps.m_serializedSheetSprites.Count) throw new ArgumentOutOfRangeException(nameof(index));
                m_ps.m_serializedSheetSprites[index] = sprite;
            }
        }
    }
}
