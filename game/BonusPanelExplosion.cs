/*
 * Plays the burst shown when points are earned. The given images run a material-property glow
 * curve while a pooled particle object is attached at the given position on the effects top root.
 * The effect's completion is tied to the glow action, not to the particles. Configuration supplies
 * the position and images and must be called before playing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// эффект появления заработанных очков
/// </summary>
public class BonusPanelExplosion : BaseEffect
{
    [Tooltip("Задержка перед взрывом")]
    public float m_explosionDelay;

    [Tooltip("Частицы, появляющиеся при взрыве")]
    public RectTransform m_explosionParticles;

    [Tooltip("Настройки изменения насыщенности взрываемых элементов")]
    public CurveMaterialPropertyEffectActionSettings m_glowMaterialPropertySettings;

    private Vector3 m_Position;
    private Image[] m_Images;

    #region INTERFACE_METHODS

    protected override void OnPlay(Action effectFinished)
    {
        m_glowMaterialPropertySettings.Items = m_Images;

        GetAction<CurveMaterialPropertyEffectAction>().Play(m_glowMaterialPropertySettings, effectFinished);

        RectTransform particlesRect = MonoSingleton<PrefabPoolManager>.Instance.GetFree(
            m_explosionParticles.gameObject).GetComponent<RectTransform>();

        AttachManager.Attach(particlesRect, m_Position, _manager.m_effectsTopRoot);

        ParticleSystem ps = particlesRect.GetComponentInChildren<ParticleSystem>();

        // Time the particles stay, for example a start lifetime of up to 1.5 s plus a 2 s system
        // duration gives 3.5 s. The next attach gets this value together with the delay and a
        // callback that returns the object to the pool.
        float lifeTime = ps.main.startLifetime.constantMax + ps.main.duration;

        AttachManager.Attach(particlesRect, m_Position, _manager.m_effectsTopRoot, m_explosionDelay, lifeTime, () =>
        {
            MonoSingleton<PrefabPoolManager>.Instance.RemoveInstance(particlesRect.gameObject);
        });
    }

    public BonusPanelExplosion Configuration(Vector3 position, Image[] images)
    {
        m_Position = position;
        m_Images = images;

        return this;
    }

    #endregion
}
