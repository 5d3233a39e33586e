using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Система керорая содержит в себе основные партиклы и 
/// другие партиклы (эффекты), которые являются детьми.
/// </summary>
public class AnimationParticleSystem : MonoBehaviour
{
    /// <summary>
    /// Отсновные системы частиц
    /// </summary>
    [SerializeField]
    [Tooltip("Отсновные системы частиц")]
    private ParticleSystem[] m_mainParticleSystems;



    /// <summary>
    /// Колбэк при окончании анимации.
    /// </summary>
    public Action m_onEnded;

    /// <summary>
    /// Кол-во активных партиклов.
    /// </summary>
    private int m_playingCount;



    /// <summary>
    /// Запуск всех партиклов.
    /// </summary>
    /// <param name="onEnded">Колбэк при закончании последнего из партиклов</param>
    public void Play(Action onEnded)
    {
        m_onEnded = onEnded;
        // Each timer decrements this counter, and the callback fires when it reaches zero.
        m_playingCount = m_mainParticleSystems.Length;
        
        for (int i = 0; i < m_mainParticleSystems.Length; i++)
            StopParticle(i);
    }

    /// <summary>
    /// Ждём по таймеру окончания частицы.
    /// </summary>
    /// <param name="num"></param>
    public void StopParticle(int num)
    {
        // Only starts a timer for the given system. Its playback is not touched.
        StartCoroutine(WaitRoutine(m_mainParticleSystems[num]));
    }
    protected IEnumerator WaitRoutine(ParticleSystem ps)
    {
        // Waits the maximum start lifetime. A range of 0.2 to 0.8 waits 0.8 seconds.
        var lifeTime = ps.main.startLifetime.constantMax;
        
        yield return new WaitForSeconds(lifeTime);
        
        Ended();
    }

    /// <summary>
    /// Снижаем счётчик активных партиклов.
    /// Если долша кончиться анимация вызывам у колбэка
    /// </summary>
    protected void Ended()
    {
        m_playingCount--;

        // The callback fires on the call that brings the count to zero or below.
        if (m_playingCount > 0)
            return;

        if (m_onEnded != null)
            m_onEnded();
    }
}
