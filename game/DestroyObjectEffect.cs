/*
 * Destroys a set of UI elements. Each target gets a pooled particle system at its centre and, if
 * configured, an aura, while one ImageEffect plays the destruction on all targets. That
 * ImageEffect's completion finishes this effect. Configure sets the targets and must be called
 * before playing.
 */
using System;
using UnityEngine;

public class DestroyObjectEffect : BaseEffect
{
    [Header("Частицы")] [Tooltip("Система частиц при уничтожении объекта"), SerializeField]
    public ParticleSystem m_destroyParticles;

    [Tooltip("Задержка перед появлением системы частиц"), SerializeField]
    private float m_delayDestroy;

    [Header("Изображение"), Tooltip("Эффект ауры при уничтожении элемента")]
    public ShowImageEffect m_auraEffect;

    [Header("Элементы"), Tooltip("Эффект уничтожения элементов")]
    public ImageEffect m_destoyEffect;

    #region PARAMEETRS

    private RectTransform[] m_targets;

    #endregion

    #region INTERFACE_METHODS

    protected override void OnPlay(Action effectFinished)
    {
        // With no targets there is nothing to play, so the caller is told at once that the effect
        // is over.
        if (m_targets.Length == 0)
        {
            effectFinished();
            return;
        }
        ParticleSystem[] particles = new ParticleSystem[m_targets.Length];
        for (int i = 0; i < m_targets.Length; i++)
        {
            particles[i] = MonoSingleton<PrefabPoolManager>.Instance.GetFree(m_destroyParticles.gameObject)
                .GetComponent<ParticleSystem>();
            ParticleSystem ps = particles[i];
            // ps is declared inside the loop, so each removal callback captures its own system and
            // returns that one to the pool once the attach lifetime has passed.
            float lifetime = ps.main.startLifetime.constantMax;

            AttachManager.Attach(particles[i].transform,
                m_targets[i].CenterPosition(),
                _manager.m_effectsTopRoot, m_delayDestroy, lifetime,
                () => { MonoSingleton<PrefabPoolManager>.Instance.RemoveInstance(ps.gameObject); });

            if (m_auraEffect != null)
            {
                this.GetEffect<ShowImageEffect>(m_auraEffect.name)
                    .Configuration(m_targets[i].position, _manager.m_effectsTopRoot)
                    .Play();
            }
        }

        ImageEffect destroyEffect = this.GetEffect<ImageEffect>(m_destoyEffect.name)
            .Configurate(m_targets);
        // The destroy effect takes over the progress threshold and callback, so progress is
        // reported through it rather than through this effect.
        destroyEffect.ProgressDelay = ProgressDelay;
        destroyEffect.OnProgressAction = OnProgressAction;
        destroyEffect.Play(null, effectFinished);
    }

    public DestroyObjectEffect Configure(params RectTransform[] targets)
    {
        m_targets = targets;

        return this;
    }

    #endregion
}
