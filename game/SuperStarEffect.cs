/*
 * Plays the joining of two bonus pieces into one star burst. The two bonuses slide together under
 * a stretched image, then a merge glow, image blend and particle burst follow. An explosion then
 * shows aura, displacement and twist particles while waves run across the grid from the target
 * cell and star rays fly apart. WaveConfiguration and Configuration must be called before playing,
 * since the destroy-wave settings and the bonus, cell and callback fields come only from them.
 * Each stage starts from the completion callback of the one before, and pooled objects are handed
 * back from their own completion callbacks.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
    
[Serializable]
public class SuperStarEffect : BaseEffect
{
    [Header("Объединение бонусов")]
    [Tooltip("Изображение при объединении бонусов")]
    public Image m_stretchImage;
    [Tooltip("Настройки изменения прозрачности изображения")]
    public CurveAlphaEffectActionSettings m_stretchImageAlphaSettings;
    [Tooltip("Настройки зименения размера изображения")]
    public CurveSizeEffectActionSettings m_streatchImageSizeSettings;
    [Tooltip("Настройки перемещения бонусов к центральной позиции")]
    public CurveMoveEffectActionSettings m_bonusMoveSettings;
    [Header("Эффекты после объединения")]
    [Tooltip("Свечение после объединения")]
    public ShowImageEffect m_bonusAfterMergeShowImageEffect;
    [Tooltip("Взрыв частиц после объединения")]
    public ParticleSystem m_bonusAfterMergeParticles;
    [Tooltip("Эффект изменения изображения бонуса")]
    public ImageEffect m_bonusAfterMergeEffect;

    [Header("Разлёт лучей")]
    [Tooltip("Бонус из составных частей")]
    public RectTransform m_compositeStar;
    [Tooltip("Общее количество частей")]
    public int m_partsCount = 6;
    [Tooltip("Количество частей для полёта")]
    public int m_flyPartsCount = 5;
    [Tooltip("Дистанция полёта лучей")]
    public float m_flyDistance;
    [Tooltip("Эффект полёта для лучей")]
    public FlyEffect m_rayFlyEffect;
    [Tooltip("Изменения размера лучей во вермя полёта")]
    public CurveScaleEffectActionSettings m_rayScaleSettings;
    [Tooltip("Изменения направления вращения во время полёта")]
    public CurveRotateEffectActionSettings m_rayRotationSettings;

    [Header("Взрыв")]
    [Space(10)]
    [Tooltip("Эффект ореола")]
    public ShowImageEffect m_explosionAuraEffect;
    [Tooltip("Эффект искажения от взрывной волны")]
    public ShowImageEffect m_displacementEffect;
    [Space(10)]
    [Tooltip("Настройки прохождения взрывной волны по элементам игрового поля")]
    public WaveEffectActionSettings m_displacementWaveSettings;
    [Tooltip("Функция зависимости силы взрывной волны от её удалённоси от эпицентра")]
    public AnimationCurve m_displacementWavePowerFunction;
    [Space(10)]
    public float m_destroyWaveDelay;
    public float m_destroyWaveDuration = 1f;
    /// <summary>
    /// Built only by WaveConfiguration; it stays null until then, so DestroyWave depends on that
    /// call having run.
    /// </summary>
    private WaveEffectActionSettings m_destroyWaveSettings;

    [Header("Завихрения")]
    [Space(10)]
    [Tooltip("Набор объектов содержащих анимацию полёта частиц от эпицентра взрыва к его краям")]
    public AnimationParticleSystem[] m_twistParticles;
    [Tooltip("Общее количество указанных завихрений")]
    [SerializeField]
    public int m_twistCount;
    [Tooltip("Начальный угол поворота завихрений")]
    [SerializeField]
    private int m_twistStartAngle;


    private RectTransform m_firstBonus;
    private RectTransform m_secondBonus;

    /// <summary>
    /// Midpoint of the two bonuses' world positions, fixed when Configuration runs; every stage
    /// places its visuals here.
    /// </summary>
    private Vector3 m_centerPosition;

    /// <summary>
    /// Grid cell of the explosion, used as the centre of both waves and of their distance falloff.
    /// </summary>
    private int m_targetX;
    private int m_targetY;

    /// <summary>
    /// Field callbacks: displacement gets (x, y, power, isExplosion) per cell, destroy gets the
    /// same with power 0, and m_onBonusDestroy runs once as the explosion starts.
    /// </summary>
    private Action<int, int, float, bool> m_onDisplacementWave;
    private Action<int, int, float, bool> m_onDestroyWave;
    private Action m_onBonusDestroy;

    /// <summary>
    /// Sizes the destroy wave from the field diagonal plus 5%, so it covers the field from any
    /// centre cell; for an 8x10 field, sqrt(164) ≈ 12.81 and times 1.05 ≈ 13.45 serves as both the
    /// filter's destroy radius and the radial end radius.
    /// </summary>
    public SuperStarEffect WaveConfiguration(int fieldWidth, int fieldHeight)
    {
        float r = Mathf.Sqrt(fieldHeight * fieldHeight + fieldWidth * fieldWidth) * 1.05f;
        m_destroyWaveSettings = new WaveEffectActionSettings();
        m_destroyWaveSettings.m_waveFilter.m_DestroyR = r;
        m_destroyWaveSettings.m_radialToolSettings.m_endRadius = r;
        m_destroyWaveSettings.m_radialToolSettings.m_duration = m_destroyWaveDuration;

        return this;
    }

    public SuperStarEffect Configuration(RectTransform firstBonus, RectTransform secondBonus, int targetX, int targetY, Action onBonusDestroy, 
        Action<int, int, float, bool> onDisplacementWave, Action<int, int, float, bool> onDestroyWave)
    {
        m_firstBonus = firstBonus;
        m_secondBonus = secondBonus;

        m_centerPosition = (m_firstBonus.position + m_secondBonus.position) / 2f;

        m_targetX = targetX;
        m_targetY = targetY;

        m_onBonusDestroy = onBonusDestroy;
        m_onDisplacementWave = onDisplacementWave;
        m_onDestroyWave = onDestroyWave;

        return this;
    }

    /// <summary>
    /// Order of stages: merge, then after-merge, then the explosion visuals, displacement wave,
    /// bonus-destroy callback and ray burst all at once, with the destroy wave started
    /// m_destroyWaveDelay seconds later through the coroutine manager.
    /// </summary>
    protected override void OnPlay(Action effectFinished)
    {
        // 1. Объединение двух бонусов
        Merge(() =>
        {
            AfterMerge(() =>
            {
                ShowExplosion();
                ExposionWave();
                MonoSingleton<CoroutineManager>.Instance.SetDelay(m_destroyWaveDelay, DestroyWave);
                m_onBonusDestroy.Invoke();

                ExplosionStar(effectFinished);
            });
        });
    }


    /// <summary>
    /// Moves both bonuses to the centre under the move root while a pooled stretch image spanning
    /// them grows and fades; onCompleted is tied to the move, not to the stretch image.
    /// </summary>
    protected void Merge(Action onCompleted)
    {
        RectTransform bonusLocalRoot = _manager.m_effectsMoveRoot;
        m_bonusMoveSettings.Items = new RectTransform[] { m_firstBonus, m_secondBonus };
        m_bonusMoveSettings.MoveRoot = bonusLocalRoot;
        m_bonusMoveSettings.TargetPosition = m_centerPosition;
        GetAction<CurveMoveEffectAction>().Play(m_bonusMoveSettings, onCompleted);

        Image stretchImage = MonoSingleton<PrefabPoolManager>.Instance.GetFree(m_stretchImage);
        Attacher stretchImageAttacher = AttachManager.Attach(stretchImage.transform, m_centerPosition, _manager.m_effectsMoveRoot, true);

        // Distance between the bonus centres in move-root space; adding the image's own width lets
        // it cover both bonuses, e.g. centres 100 apart with a 40-wide image give 140.
        Vector2 dirVector = m_firstBonus.CenterPositionRelativeTo(bonusLocalRoot) - m_secondBonus.CenterPositionRelativeTo(bonusLocalRoot);
        float targetWidth = dirVector.magnitude + stretchImage.rectTransform.rect.width;

        // LookAt keeps the image facing forward with its up axis pointing at the first bonus;
        // subtracting 90° in z turns that alignment onto the width axis that the size action
        // stretches.
        stretchImage.transform.LookAt(stretchImage.transform.position + Vector3.forward, m_firstBonus.position - stretchImage.transform.position);

        Vector3 stretchRotation = stretchImage.transform.localRotation.eulerAngles;
        stretchRotation.z -= 90f;
        stretchImage.transform.localRotation = Quaternion.Euler(stretchRotation);

        m_streatchImageSizeSettings.Item = stretchImage.rectTransform;
        m_streatchImageSizeSettings.Width = targetWidth;
        GetAction<CurveSizeEffectAction>().Play(m_streatchImageSizeSettings);

        m_stretchImageAlphaSettings.Items = stretchImage.SingleItemAsEnumerable().ToArray();
        GetAction<CurveAlphaEffectAction>().Play(m_stretchImageAlphaSettings, () =>
        {
            stretchImageAttacher.Detach();
            // Rotation is reset before the image goes back to the pool so its next user starts
            // unrotated.
            stretchImageAttacher.AttachedItem.localRotation = Quaternion.identity;
            MonoSingleton<PrefabPoolManager>.Instance.RemoveInstance(stretchImage);
        });
    }

    /// <summary>
    /// Reparents both bonuses to the move root, then starts the merge glow, the bonus image blend
    /// and a particle burst; only the image blend's completion calls OnCompleted.
    /// </summary>
    protected void AfterMerge(Action OnCompleted)
    {
        m_firstBonus.SetParent(_manager.m_effectsMoveRoot);
        m_secondBonus.SetParent(_manager.m_effectsMoveRoot);

        // эффект подсвечивания из иден
        GetEffect<ShowImageEffect>(m_bonusAfterMergeShowImageEffect.name)
            .Configuration(m_centerPosition, _manager.m_effectsTopRoot)
            .Play();

        // эффект плавного изменения бонуса
        GetEffect<ImageEffect>(m_bonusAfterMergeEffect.name)
            .Configurate(m_firstBonus, m_secondBonus)
            .Play(null, OnCompleted);

        // частицы лучей из центра взрыва
        ParticleSystem particles = MonoSingleton<PrefabPoolManager>.Instance
            .GetFree(m_bonusAfterMergeParticles.gameObject)
            .GetComponent<ParticleSystem>();

        // The particles stay attached until the last one can have died: emission duration plus the
        // longest start lifetime, e.g. 1 s + 0.5 s = 1.5 s, after which they return to the pool.
        float particlesDuration = particles.main.duration + particles.main.startLifetime.constantMax;
        AttachManager.Attach(particles.transform, m_centerPosition, _manager.m_effectsTopRoot, 0, particlesDuration, () =>
        {
            MonoSingleton<PrefabPoolManager>.Instance.RemoveInstance(particles.gameObject);
        }, true);
    }

    protected void ShowExplosion()
    {
        GetEffect<ShowImageEffect>(m_explosionAuraEffect.name)
            .Configuration(m_centerPosition, _manager.m_effectsTopRoot)
            .Play();

        // The displacement image is optional; the aura and the twists play either way.
        if (m_displacementEffect != null)
        {
            GetEffect<ShowImageEffect>(m_displacementEffect.name)
                .Configuration(m_centerPosition, _manager.m_effectsFieldRoot)
                .Play();
        }

        ShowTwists(m_centerPosition);
    }

    protected void ExplosionStar(Action onCompleted)
    {
        // Breaks a pooled composite star into its child parts: the first m_flyPartsCount fly
        // outward while scaling and rotating, and the rest scale in place for as long as the
        // longest flight.
        RectTransform compositeBonus = MonoSingleton<PrefabPoolManager>.Instance
                .GetFree(m_compositeStar.gameObject)
                .GetComponent<RectTransform>();
        compositeBonus.localScale = m_firstBonus.localScale;
        Attacher compositeStarAttacher = AttachManager.Attach(compositeBonus, m_centerPosition, _manager.m_effectsMoveRoot, true);

        Transform[] parts =
            compositeBonus.GetChilds().ToArray();
        Transform[] partsForFlyng =
            parts.Take(m_flyPartsCount).ToArray();
        Transform[] partsForScaling =
            parts.Skip(m_flyPartsCount).ToArray();
        // Sibling indices are saved first because reparenting a returned ray makes it the last
        // child; the original order is restored once every ray is back.
        int[] partsSibling =
            parts.Select(p => p.GetSiblingIndex()).ToArray();

        // Rays end on a circle of radius m_flyDistance around the centre, spaced evenly from
        // straight up: 5 flying parts give a 72° step, so angles 0, 72, 144, 216 and 288.
        Vector2 vector2 = Vector2.up * m_flyDistance;
        float stepAngle = 360f / m_flyPartsCount;
        // Counts rays still in flight; the last arrival performs the cleanup.
        int flyItemsCount = m_flyPartsCount;
        float maxFlyng = 0f;
        var otherScaleAction = GetAction<CurveScaleEffectAction>();
        for (int i = 0; i < m_flyPartsCount; i++)
        {
            Vector3 flyPosition = Quaternion.Euler(0, 0, stepAngle * i) * vector2;
            // The composite star needs at least m_flyPartsCount children, or this index goes out
            // of range.
            RectTransform p = partsForFlyng[i].GetComponent<RectTransform>();
            Vector2 startPosition = p.anchoredPosition;
            Vector2 targetPosition = m_centerPosition.CenterPositionRelativeTo(_manager.m_effectsMoveRoot) + (Vector2)flyPosition;
            Vector3 worldTargetPosition = targetPosition.WorldPositionRelativeTo(_manager.m_effectsMoveRoot);

            CurveScaleEffectAction scaleAction = GetAction<CurveScaleEffectAction>();
            CurveRotateEffectAction rotationAction = GetAction<CurveRotateEffectAction>();
            FlyEffect fe = GetEffect<FlyEffect>(m_rayFlyEffect.name)
                .Configuration(r =>
                {
                    // On arrival, this ray's own scale and rotation stop, and it goes back into
                    // the star at its starting anchored position.
                    scaleAction.Stop(EStopMode.Immediate);
                    rotationAction.Stop(EStopMode.Immediate);

                    r.SetParent(compositeBonus);
                    r.anchoredPosition = startPosition;
                    flyItemsCount--;
                    if (flyItemsCount <= 0)
                    {
                        // Last ray home: the in-place scale stops, every part gets back its order,
                        // unit scale and zero rotation, and the star is detached and returned to
                        // the pool.
                        otherScaleAction.Stop(EStopMode.Immediate);
                        for (int j = 0; j < parts.Length; j++)
                        {
                            parts[j].SetSiblingIndex(partsSibling[j]);
                            parts[j].localScale = Vector3.one;
                            parts[j].rotation = Quaternion.identity;
                        }
                        compositeStarAttacher.Detach();
                        MonoSingleton<PrefabPoolManager>.Instance.RemoveInstance(compositeBonus.gameObject);
                    }
                }, worldTargetPosition, p);

            // This ray's flight time also drives its scale and rotation, and the longest flight
            // sets how long the non-flying parts scale.
            float duration = fe.Duration[0];
            if (maxFlyng < duration)
            {
                maxFlyng = duration;
            }

            // Settings are copied per ray so each action gets its own Items and duration rather
            // than sharing the inspector instance.
            var scaleSettings = m_rayScaleSettings.GetCopy();
            scaleSettings.Items = p.SingleItemAsEnumerable().ToArray();
            scaleSettings.m_Duration = duration;
            scaleAction.Play(scaleSettings);

            var rotationSettings = m_rayRotationSettings.GetCopy();
            rotationSettings.Items = p.SingleItemAsEnumerable().ToArray();
            rotationSettings.m_Duration = duration;
            rotationAction.Play(rotationSettings);

            fe.Play(null, () => { });
        }

        var otherSettings = m_rayScaleSettings.GetCopy();
        otherSettings.Items = partsForScaling.Select(p => p.GetComponent<RectTransform>()).ToArray();
        otherSettings.m_Duration = maxFlyng;
        otherScaleAction.Play(otherSettings);
    }

    protected void ExposionWave()
    {
        // Centres the displacement wave on the target cell; the radius is read once here, and each
        // reached cell gets a power from the falloff curve.
        m_displacementWaveSettings.CenterX = m_targetX;
        m_displacementWaveSettings.CenterY = m_targetY;
        float radius = m_displacementWaveSettings.m_waveFilter.m_DisplaceR;
        m_displacementWaveSettings.OnWaveItem = (x, y, isExplosion) =>
        {
            float v = radius;
            float d = Vector2.Distance(new Vector2(m_targetX, m_targetY), new Vector2(x, y));
            // Linear falloff from the centre: with radius 4, a cell 1 away gives 0.75 and the
            // centre gives 1; only the upper bound is capped, so cells beyond the radius pass
            // negative values to the curve.
            float a = (v - d) / v;
            a = Mathf.Min(1, a);
            m_onDisplacementWave(x, y, m_displacementWavePowerFunction.Evaluate(a), isExplosion);
        };
        GetAction<WaveEffectAction>().Play(m_displacementWaveSettings);
    }

    protected void DestroyWave()
    {
        // Uses the settings built by WaveConfiguration and reports each reached cell with power 0.
        m_destroyWaveSettings.CenterX = m_targetX;
        m_destroyWaveSettings.CenterY = m_targetY;
        
        float radius = m_destroyWaveSettings.m_waveFilter.m_DisplaceR;
        m_destroyWaveSettings.OnWaveItem = (x, y, isExplosion) =>
        {
            float v = radius;
            float d = Vector2.Distance(new Vector2(m_targetX, m_targetY), new Vector2(x, y));
            float a = (v - d) / v;
            a = Mathf.Min(1, a);
            m_onDestroyWave(x, y, 0, isExplosion);
        };

        GetAction<WaveEffectAction>().Play(m_destroyWaveSettings);
    }

    private void ShowTwists(Vector3 position)
    {
        int i = 0;
        // Spawns twist particles at the given position, turned evenly around the circle from
        // m_twistStartAngle; each returns itself to the pool when its animation ends.
        if (m_twistParticles != null && m_twistParticles.Length > 0)
        {
            // 6 twists give a 60° step; with m_twistCount at 0 the loop does not run.
            float stepAngle = 360f / m_twistCount;
            for (int j = 0; j < m_twistCount; j++)
            {
                // Prefabs are taken round-robin: 6 twists from 4 prefabs use indices 0, 1, 2, 3,
                // 0, 1.
                AnimationParticleSystem twistParticle = m_twistParticles[i]; i++;
                if (i >= m_twistParticles.Length) i = 0;

                AnimationParticleSystem tp = MonoSingleton<PrefabPoolManager>.Instance.GetFree(twistParticle);
                AttachManager.Attach(tp.GetComponent<RectTransform>(), position, _manager.m_effectsTopRoot, true);

                tp.transform.localRotation = Quaternion.Euler(0, 0, m_twistStartAngle + j * stepAngle);
                tp.Play(() =>
                {
                    MonoSingleton<PrefabPoolManager>.Instance.RemoveInstance(tp);
                });
            }
        }
    }
}
