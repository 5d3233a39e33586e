/*
 * Flies dust from several start points to one target. A pooled dust object is attached at each
 * position, then a FlyEffect moves them all and passes each one to a callback. That callback
 * detaches the dust, returns it to the pool and calls onReachTarget. The caller therefore hears
 * once per item passed back, not once per effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DustFlyEffect : BaseEffect
{
    private Vector3 m_Target;
    private System.Action m_onReachTarget;
    private Vector3[] m_Positions;

    [Tooltip("Система частиц")] public RectTransform m_dustPrefab;

    [Tooltip("Эффект полёта частиц")]
    public FlyEffect m_flyEffect;

    #region INTERFACE_METHODS

    protected override void OnPlay(Action effectFinished)
    {
        RectTransform[] transforms = new RectTransform[m_Positions.Length];
        // Keyed by the dust rect so the callback can find the attacher to detach. A rect missing
        // from the map is still returned to the pool.
        var attachers = new Dictionary<RectTransform, Attacher>();

        for (int i = 0; i < m_Positions.Length; i++)
        {
            RectTransform dust = MonoSingleton<PrefabPoolManager>.Instance
                .GetFree(m_dustPrefab.gameObject).GetComponent<RectTransform>();
            Attacher attacher = AttachManager.Attach(dust, m_Positions[i], _manager.m_effectsTopRoot);
            transforms[i] = dust;
            attachers.Add(dust, attacher);
        }

        this.GetEffect<FlyEffect>(m_flyEffect.name)
            .Configuration(r =>
            {
                if (attachers.ContainsKey(r))
                {
                    Attacher a = attachers[r];
                    a.Detach();
                }

                MonoSingleton<PrefabPoolManager>.Instance.RemoveInstance(r.gameObject);
                if (m_onReachTarget != null)
                {
                    m_onReachTarget();
                }
            }, m_Target, transforms)
            .Play(null, effectFinished);
    }

    public DustFlyEffect Configuration(Action onReachTarget, Vector3 target, params Vector3[] positions)
    {
        m_Target = target;
        m_Positions = positions;
        m_onReachTarget = onReachTarget;

        return this;
    }

    #endregion
}
