/*
 * Plays an explosion on a game-field cell: aura and displacement images at the target, optional
 * fading images over a set of cells, a ring of twist particles, then a shock wave over the grid.
 * Configuration must be called before Play, because OnPlay reads the target, the grid coordinates,
 * the wave callback and the cell positions stored there. The wave reports each cell it reaches to
 * the onWave callback with a strength taken from m_wavePowerFunction. The effect reports that it
 * has finished only when the wave action completes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Эффект взрыва элемента игрового поля.
/// </summary>
public class ExplosionEffect : BaseEffect
{
    /// <summary>
    /// Static, so every ExplosionEffect instance shares this timestamp; it holds the Time.time of
    /// the last explosion that came more than m_deltaT seconds after the previous recorded one.
    /// </summary>
    private static float m_CurrentdeltaT = 0;
    [SerializeField, Tooltip("minimum time to vibration")]
    private float m_deltaT = 0.2f;
    private int m_targetX;
    private int m_targetY;
    private RectTransform m_Target;

    private Action<int, int, float, bool> m_onWave;

    [Header("Ореол"), Tooltip("Эффект вспышек от взрыва.")]
    public ShowImageEffect m_auraEffect;

    [Header("Искажение от волны"), Tooltip("Эффект искажения взрывной волны")]
    public ShowImageEffect m_displacementEffect;

    [Header("Волная по элементам"), Tooltip("Настройки прохождения взрывной волны по элементам игрового поля")]
    public WaveEffectActionSettings m_destroyWaveSettings;
    [Tooltip("Радиус в пределах которого указано отноешние силы волны от её удалённости от эпицентра")]
    public float m_Radius;
    [Tooltip("Функция зависимости силы взрывной волны от её удалённоси от эпицентра")]
    public AnimationCurve m_wavePowerFunction;

    [Header("Завихрения"), Tooltip("Набор объектов содержащих анимацию полёта частиц от эпицентра взрыва к его краям")]
    public AnimationParticleSystem[] m_twistParticles;
    [Tooltip("Общее количество указанных завихрений"), SerializeField]
    private int m_twistCount;
    [Tooltip("Начальный угол поворота завихрений"), SerializeField]
    private int m_twistStartAngle;

    private Vector2[] cellsEffect;

    [Header("эффекты для ячеек")]
    [Tooltip("Настройки изменения прозрачности")]
    public CurveAlphaEffectActionSettings m_CellAlpha;
    [Tooltip("эффект для ячейки при взрыве")]
    public Image m_cellsExplosionEffect;

    public ExplosionEffect WaveConfiguration(int fieldWidth, int fieldHeight)
    {
        return this;
    }

    /// <summary>
    /// m_Target supplies the world position for the visuals, while targetX and targetY are grid
    /// coordinates used as the wave centre. _cellsEffect holds local positions inside the explosion
    /// area; null skips the cell images.
    /// </summary>
    public ExplosionEffect Configuration(RectTransform target, int targetX, int targetY, Action<int, int, float, bool> onWave, Vector2[] _cellsEffect)
    {
        m_targetX = targetX;
        m_targetY = targetY;
        m_Target = target;
        m_onWave = onWave;
        cellsEffect = _cellsEffect;

        return this;
    }

    protected override void OnPlay(Action effectFinished)
    {
        if(m_auraEffect != null)
            GetEffect<ShowImageEffect>(m_auraEffect.name).Configuration(m_Target.position, _manager.m_effectsTopRoot).Play();
        if (m_displacementEffect != null)
            GetEffect<ShowImageEffect>(m_displacementEffect.name).Configuration(m_Target.position, _manager.m_effectsFieldRoot).Play();
        if (cellsEffect != null && m_cellsExplosionEffect != null)
        {
            ShowCellsEffect(cellsEffect);
        }

        
        ShowTwists(m_Target.position);

        

        // Explosions arriving within m_deltaT of the recorded time leave it unchanged, so a burst
        // keeps the time of its first explosion.
        if (Time.time - m_CurrentdeltaT > m_deltaT)
        {
            m_CurrentdeltaT = Time.time;
        }


        m_destroyWaveSettings.CenterX = m_targetX;
        m_destroyWaveSettings.CenterY = m_targetY;
        // Strength falls off linearly with grid distance before going through the curve. For
        // example, with m_Radius 3, centre (2,2) and cell (3,2), the distance is 1, the ratio is
        // (3-1)/3 ≈ 0.67, and the curve is evaluated at 0.67. Cells farther away than the radius
        // give a negative ratio.
        m_destroyWaveSettings.OnWaveItem = (x, y, isExplosion) =>
        {
            var currentRadius = Vector2.Distance(new Vector2(m_targetX, m_targetY), new Vector2(x, y));
            var powerRatio = (m_Radius - currentRadius) / m_Radius;
            var powerPercent = m_wavePowerFunction.Evaluate(powerRatio);
            m_onWave(x, y, powerPercent, isExplosion);
        };
        // The aura, displacement, cell and twist visuals are not awaited; effectFinished fires
        // only after the wave action ends, which starts after m_Delay.
        GetAction<WaveEffectAction>().Play(m_destroyWaveSettings.m_Delay, m_destroyWaveSettings, () =>
        {
            if (effectFinished != null)
                effectFinished();
        });
    }

    /// <summary>
    /// Takes one pooled image per position, parents it to the explosion area at that local
    /// position, fades all of them with the alpha curve and returns them to the pool when the fade
    /// ends.
    /// </summary>
    private void ShowCellsEffect(Vector2[] vector2s)
    {
        Image[] effects = new Image[vector2s.Length];
        for(int i=0; i<vector2s.Length; i++)
        {
            // When the alpha settings are disabled this returns on the first iteration, before any
            // image is taken, so no cell images appear and no fade is played.
            if (!m_CellAlpha.m_Enabled)
                return;
            effects[i] = MonoSingleton<PrefabPoolManager>.Instance.GetFree(m_cellsExplosionEffect);
            effects[i].transform.SetParent(UiController.Instance.m_ExplosionArea.transform);
            effects[i].transform.localPosition = vector2s[i];
            effects[i].transform.localScale = Vector3.one;
            effects[i].gameObject.SetActive(true);
        }
        m_CellAlpha.Items = effects;

        // Cleanup reads m_CellAlpha.Items when the fade completes, not the local array.
        GetAction<CurveAlphaEffectAction>().Play(m_CellAlpha, () =>
        {
            for (int i = 0; i < m_CellAlpha.Items.Length; i++)
            {
                MonoSingleton<PrefabPoolManager>.Instance.RemoveInstance(m_CellAlpha.Items[i]);
            }
        });
    }

    /// <summary>
    /// Spawns m_twistCount pooled particle animations at the explosion point, spaced evenly around
    /// a circle and taken from m_twistParticles in round-robin order.
    /// </summary>
    private void ShowTwists(Vector3 position)
    {
        int currentIndex = 0;
        if (m_twistParticles != null && m_twistParticles.Length > 0)
        {
            // For example, with m_twistCount 6, a start angle of 30 and two sources, the rotations
            // are 30, 90, 150 and so on, and the sources alternate 0, 1, 0, 1. A count of 0 spawns
            // nothing.
            var rotate = 360f / m_twistCount;
            for (int i = 0; i < m_twistCount; i++)
            {
                var source = m_twistParticles[currentIndex];
                currentIndex++;
                if (currentIndex >= m_twistParticles.Length)
                    currentIndex = 0;
                var tp = MonoSingleton<PrefabPoolManager>.Instance.GetFree(source);
                AttachManager.Attach(tp.GetComponent<RectTransform>(), position, _manager.m_effectsTopRoot);
                tp.transform.localRotation = Quaternion.Euler(0, 0, m_twistStartAngle + i * rotate);
                // Each instance returns itself to the pool when its own animation ends.
                tp.Play(() => MonoSingleton<PrefabPoolManager>.Instance.RemoveInstance(tp));
            }
        }
    }
}
