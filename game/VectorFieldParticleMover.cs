/*
 * Every frame, copies the live particles into a buffer, sets each particle's velocity from
 * VectorField, and writes them back. This overrides any velocity the particle system gave them.
 */
using UnityEngine;

public class VectorFieldParticleMover : MonoBehaviour
{
    public ParticleSystem Particles;
    public VectorFieldComponent VectorField;
    public ParticleSystem.Particle[] ParticlesBuffer;

    void Awake()
    {
        // The buffer length caps how many particles GetParticles copies. It is sized once here, so
        // a later increase in maxParticles is not picked up.
        ParticlesBuffer = new ParticleSystem.Particle[Particles.main.maxParticles];

        if (Particles != null)
        {
            UpdateParticles(Particles);
        }
    }

    public void Update()
    {
        if (Particles != null)
        {
            UpdateParticles(Particles);
        }
    }

    public void UpdateParticles(ParticleSystem ps)
    {
        int numParticlesAlive = Particles.GetParticles(ParticlesBuffer);

        for (int i = 0; i < numParticlesAlive; i++)
        {
            Vector3 pos = ParticlesBuffer[i].position;

            var vec = VectorField.GetVector(pos);

            // Outside the field's Radius the vector is null, and the velocity is set to zero, so
            // those particles stop.
            ParticlesBuffer[i].velocity = vec.HasValue ? vec.Value : Vector3.zero;
        }

        if (ParticlesBuffer != null)
        {
            // Passing numParticlesAlive writes back only the filled part of the buffer.
            Particles.SetParticles(ParticlesBuffer, numParticlesAlive);
        }
    }
}
