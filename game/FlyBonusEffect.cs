/*
 * Animates a bonus item as it lifts off, flies to a target and lands with an explosion and a shock
 * wave on the grid. Play runs several chains at once: a burst after m_explosionDelay, and a
 * scale-up followed by the flight. The flight then splits into a landing chain (burst, scale,
 * wave, onLanding) and a rotation chain. The rotation chain spins the item during the flight, adds
 * an inertia spin, restores the item's original parent and only then reports completion.
 * Configuration must run first, because it captures the item and its parent.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Эффект взлёта бонуса.
/// </summary>
public class FlyBonusEffect : BaseEffect
{
    private RectTransform m_Item;
    private Transform m_itemParent;
    private int m_targetX;
    private int m_targetY;
    private Vector3 m_Target;

    private Action m_onLanding;
    private Action<int, int, float, bool> m_onWave;

    [Header("Взлёт"), Tooltip("Задержка перед эффектом взрыва после взлёта")]
    public float m_explosionDelay;
    [Tooltip("Эффект вспышек от взрыва после взлёта")]
    public ShowImageEffect m_startExplosionEffect;
    [Tooltip("Эффект искажения взрывной волны после взлёта")]
    public ShowImageEffect m_startDisplacementEffect;
    [Tooltip("Частицы для взрыва при взлёте")]
    public ParticleSystem m_startParticlesPrefab;
    [Tooltip("Изменение размера элемента при взлёте")]
    public CurveScaleEffectActionSettings m_startScaleSettings;

    [Header("Полёт"), Tooltip("Эффект полёта элемента")]
    public FlyEffect m_bonusFlyEffect;
    [Tooltip("Настройки вращения элемента при полёте")]
    public CurveRotateEffectActionSettings m_bonusFlyRotateSettings;

    [Header("Посадка"), Tooltip("Эффект вспышек от взрыва после приземления")]
    public ShowImageEffect m_endExplosionEffect;
    [Tooltip("Эффект искажения взрывной волны после приземления")]
    public ShowImageEffect m_endDisplacementEffect;
    [Tooltip("Частицы для взрыва после приземлении")]
    public ParticleSystem m_endParticlesPrefab;
    [Tooltip("Настройки изменения размера элемента после приземления")]
    public CurveScaleEffectActionSettings m_endScaleSettings;
    [Tooltip("Настройки вращения элемента после приземления. Создание инерции вращения")]
    public CurveRotateEffectActionSettings m_bonusRotateSettings;

    [Header("Взрывная волна"), Tooltip("Настройки прохождения взрывной волны по элементам игрового поля")]
    public WaveEffectActionSettings m_shockWaveSettings;
    [Tooltip("Радиус в пределах которого указано отноешние силы волны от её удалённости от эпицентра")]
    public float m_Radius;
    [Tooltip("Функция зависимости силы взрывной волны от её удалённоси от эпицентра")]
    public AnimationCurve m_wavePowerFunction;

    public FlyBonusEffect WaveConfiguration(int fieldWidth, int fieldHeight)
    {
        return this;
    }

    /// <summary>
    /// The parent is captured here and restored at the end of the effect. target is a world
    /// position for the flight, while targetX and targetY are the wave centre on the grid.
    /// </summary>
    public FlyBonusEffect Configuration(RectTransform item, Vector3 target, int targetX, int targetY, Action onLanding, Action<int, int, float, bool> onWave)
    {
        m_targetX = targetX;
        m_targetY = targetY;
        m_Item = item;
        m_Target = target;
        m_itemParent = m_Item.parent;
        m_onLanding = onLanding;
        m_onWave = onWave;

        return this;
    }

    protected override void OnPlay(Action effectFinished)
    {
        // The take-off burst is delayed, but the start scale below begins at once, so the burst
        // and the move to the top root happen part-way through the scale if the delay is shorter
        // than the scale.
        CoroutineManager.Instance.SetDelay(m_explosionDelay, () => 
        {
            if (m_startDisplacementEffect != null)
                _manager.GetEffect<ShowImageEffect>(m_startDisplacementEffect.name).Configuration(m_Item.position, _manager.m_effectsFieldRoot).Play();
            if (m_startExplosionEffect != null)
                _manager.GetEffect<ShowImageEffect>(m_startExplosionEffect.name).Configuration(m_Item.position, _manager.m_effectsTopRoot).Play();

            var ps = MonoSingleton<PrefabPoolManager>.Instance.GetFree(m_startParticlesPrefab.gameObject).GetComponent<ParticleSystem>();
            var psAttacher = AttachManager.Attach(ps.transform, m_Item.CenterPosition(), _manager.m_effectsTopRoot);
            // The pooled particle object is detached and returned after the longest start lifetime
            // of its particles.
            var time = ps.main.startLifetime.constantMax;
            CoroutineManager.Instance.SetDelay(time, () => 
            {
                psAttacher.Detach();
                MonoSingleton<PrefabPoolManager>.Instance.RemoveInstance(ps.gameObject);
            });


            var parent = m_Item.parent;
            // Reparenting to the top root draws the item above the field; moving it to the last
            // sibling is deferred by 0.01 seconds.
            m_Item.SetParent(_manager.m_effectsTopRoot);
            CoroutineManager.Instance.SetDelay(0.01f, () =>
            {
                m_Item.SetAsLastSibling();
            });
        });

        m_startScaleSettings.Items = m_Item.SingleItemAsEnumerable().ToArray();
        GetAction<CurveScaleEffectAction>().Play(m_startScaleSettings, () =>
        {
            // The flight moves only this item to m_Target; its landing callback starts the arrival
            // chain.
            var bonusFlyEffect = _manager.GetEffect<FlyEffect>(m_bonusFlyEffect.name).Configuration(null, m_Target, new[] { m_Item });
            bonusFlyEffect.Play(null, () =>
            {
                // The landing visuals are placed at the item's position once the flight ends.
                if (m_endDisplacementEffect != null)
                    _manager.GetEffect<ShowImageEffect>(m_endDisplacementEffect.name).Configuration(m_Item.position, _manager.m_effectsFieldRoot).Play();
                if (m_endExplosionEffect != null)
                    _manager.GetEffect<ShowImageEffect>(m_endExplosionEffect.name).Configuration(m_Item.position, _manager.m_effectsTopRoot).Play(null, () =>
                    {
                    });

                var ps = MonoSingleton<PrefabPoolManager>.Instance.GetFree(m_endParticlesPrefab.gameObject).GetComponent<ParticleSystem>();
                var psAttacher = AttachManager.Attach(ps.transform, m_Item.CenterPosition(), _manager.m_effectsTopRoot);
                var time = ps.main.startLifetime.constantMax;
                CoroutineManager.Instance.SetDelay(time, () =>
                {
                    psAttacher.Detach();
                    MonoSingleton<PrefabPoolManager>.Instance.RemoveInstance(ps.gameObject);
                });

                m_endScaleSettings.Items = m_Item.SingleItemAsEnumerable().ToArray();
                GetAction<CurveScaleEffectAction>().Play(m_endScaleSettings);

                // The wave strength uses the same formula as the explosion: with m_Radius 4 and a
                // cell 2 away, the curve is evaluated at (4-2)/4 = 0.5.
                m_shockWaveSettings.CenterX = m_targetX;
                m_shockWaveSettings.CenterY = m_targetY;
                m_shockWaveSettings.OnWaveItem = (x, y, isExplosion) =>
                {
                    var currentRadius = Vector2.Distance(new Vector2(m_targetX, m_targetY), new Vector2(x, y));
                    var powerRatio = (m_Radius - currentRadius) / m_Radius;
                    var powerPercent = m_wavePowerFunction.Evaluate(powerRatio);
                    m_onWave(x, y, powerPercent, isExplosion);
                };
                // The wave and the end scale are not awaited; onLanding is called right after they
                // start.
                GetAction<WaveEffectAction>().Play(m_shockWaveSettings);

                if (m_onLanding != null)
                    m_onLanding();
            });

            // Setting the rotation duration to the first flight duration makes the item spin for
            // as long as it flies.
            m_bonusFlyRotateSettings.Items = m_Item.SingleItemAsEnumerable().ToArray();
            m_bonusFlyRotateSettings.m_Duration = bonusFlyEffect.Duration[0];
            GetAction<CurveRotateEffectAction>().Play(m_bonusFlyRotateSettings, () =>
            {
                // Completion depends on this rotation chain and not on the landing chain: the item
                // is moved to the move root for the inertia spin, then back to the parent captured
                // in Configuration, and only then is effectFinished called.
                m_Item.SetParent(_manager.m_effectsMoveRoot);
                m_bonusRotateSettings.Items = m_Item.SingleItemAsEnumerable().ToArray();
                GetAction<CurveRotateEffectAction>().Play(m_bonusRotateSettings, () =>
                {
                    m_Item.SetParent(m_itemParent);
                    if (effectFinished != null)
                        effectFinished();
                });
            });
        });
    }
}
