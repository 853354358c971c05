// Plain stand-in for the Unity engine (UnityEngine): legacy ParticleEmitter and Particle (plain data, nothing drawn). No part of the game.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Particle
    {
        public Vector3 position;
        public float energy;        // seconds left
        public Color color;
    }

    // While emit is on it spawns particles at its position (the engine's defaults: 50 a second,
    // 3 seconds of energy); every frame they age, and go at energy 0.
    public class ParticleEmitter : Component
    {
        const float Rate = 50f, Energy = 3f;

        readonly List<Particle> mParticles = new List<Particle>();
        float mDue;     // particles owed to the rate, fractions included

        public bool emit { get; set; } = true;

        public int particleCount => mParticles.Count;

        // A copy; writing it back replaces the particles.
        public Particle[] particles {
            get { return mParticles.ToArray(); }
            set {
                mParticles.Clear();
                if (value != null) mParticles.AddRange(value);
            }
        }

        internal override void EngineFrame(float dt, float unscaledDt)
        {
            for (int i = mParticles.Count - 1; i >= 0; i--) {
                Particle p = mParticles[i];
                p.energy -= dt;
                if (p.energy <= 0f) { mParticles.RemoveAt(i); continue; }
                mParticles[i] = p;
            }
            if (!emit) { mDue = 0f; return; }
            mDue += Rate * dt;
            for (; mDue >= 1f; mDue -= 1f)
                mParticles.Add(new Particle { position = transform.position, energy = Energy, color = Color.white });
        }

        internal override void EngineCopyFrom(Component source, System.Func<Object, Object> remap)
        {
            emit = ((ParticleEmitter)source).emit;
        }
    }
}
