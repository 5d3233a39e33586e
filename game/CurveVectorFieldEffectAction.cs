/*
 * Steers particles with a vector field over the effect's run. OnPlay moves the field to its centre
 * and completes at once when there are no particle systems; otherwise it allocates one particle
 * buffer per system, sized to that system's maximum particle count. Each step scales the field's
 * sign and radius by curves at t and reads every live particle. It sets each particle's velocity
 * from the field vector, weighted by a distance curve and divided by its start size, and writes
 * the particles back. OnStop zeroes the velocities of all live particles.
 */
using System.Linq;
using UnityEngine;

public class CurveVectorFieldEffectAction : BaseEffectAction<CurveVectorFieldEffectActionSettings>
{
    /// <summary>
    /// Holds one buffer per particle system, in the same order as ParticleSystems, reused on every
    /// step.
    /// </summary>
    ParticleSystem.Particle[][] psBuffs;

    public override bool Check(CurveVectorFieldEffectActionSettings settings)
    {
        return settings.ParticleSystems.Length > 0;
    }

    protected override void Procedure(CurveVectorFieldEffectActionSettings settings, float t)
    {
        float forceMultValue = settings.ForceCurve.Evaluate(t) * settings.ForvePower;
        float radiusMultValue = settings.RadiusCurve.Evaluate(t) * settings.RadiusPower;

        // Both values are written onto the field before sampling, so every particle in this step
        // sees the same sign and radius.
        settings.VectorField.Sign = forceMultValue;
        settings.VectorField.Radius = radiusMultValue;
        
        for (int psIdx = 0; psIdx < settings.ParticleSystems.Length; psIdx++)
        {
            ParticleSystem ps = settings.ParticleSystems[psIdx];
            int psParticlesCount = ps.GetParticles(psBuffs[psIdx]);

            for (int pIdx = 0; pIdx < psParticlesCount; pIdx++)
            {
                // Adding the system's transform position gives the point that is sampled in the
                // field.
                Vector3 particlePosition = ps.transform.position + psBuffs[psIdx][pIdx].position;
                Vector3? vector = settings.VectorField.GetVector(particlePosition);
                // Particles for which the field returns no vector keep their current velocity.
                if (vector.HasValue)
                {
                    Vector3 fieldOffset = settings.VectorFieldCenter - particlePosition;
                    // Distance is normalised by the field radius and clamped; for example, 3 units
                    // away with radius 6 gives 0.5.
                    float distance = Mathf.Clamp(fieldOffset.magnitude / settings.VectorField.Radius, 0, 1);
                    float forceFactorByDistance = settings.ForceCurveByDistance.Evaluate(distance) * settings.ForceByDistancePower;

                    // Dividing by start size makes larger particles slower; a particle of size 2
                    // gets half the velocity of one of size 1.
                    psBuffs[psIdx][pIdx].velocity = vector.Value * forceFactorByDistance * 1/psBuffs[psIdx][pIdx].startSize;
                }
            }

            if (psParticlesCount > 0)
                ps.SetParticles(psBuffs[psIdx], psParticlesCount);
        }
    }

    protected override void OnPlay(CurveVectorFieldEffectActionSettings settings, System.Action onCompleted, System.Action<float> onProgress = null)
    {
        settings.VectorField.transform.position = settings.VectorFieldCenter;

        // With no systems, the completion callback fires here and the base play is never started.
        if (settings.ParticleSystems.Length == 0)
        {
            onCompleted?.Invoke();
            return;
        }

        psBuffs = settings.ParticleSystems.Select(e => new ParticleSystem.Particle[e.main.maxParticles])
                                          .ToArray();
        base.OnPlay(settings, onCompleted, onProgress);
    }

    protected override void OnStop()
    {
        base.OnStop();
        for (int psIdx = 0; psIdx < Settings.ParticleSystems.Length; psIdx++)
        {
            ParticleSystem ps = Settings.ParticleSystems[psIdx];
            // The buffers from OnPlay are reused to read the live particles before their velocity
            // is cleared.
            int psParticlesCount = ps.GetParticles(psBuffs[psIdx]);
            for (int pIdx = 0; pIdx < psParticlesCount; pIdx++)
            {
                psBuffs[psIdx][pIdx].velocity = Vector3.zero;
            }

            if (psParticlesCount > 0)
                ps.SetParticles(psBuffs[psIdx], psParticlesCount);
        }
    }
}
