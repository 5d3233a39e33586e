/*
 * Plays a hammer strike on one field cell. A pooled hammer object is shown at the target, and
 * after m_fallDelay an explosion image, an optional displacement image and a shock wave spreading
 * from the target cell begin. Configuration must run first to store the target and the per-cell
 * callback. Completion is reported after m_upDelay, a timer started together with the fall delay
 * and independent of it and of the wave.
 */
using System;
using UnityEngine;

public class HammerEffect : BaseEffect
{
  [Header("Молот"), Tooltip("Продолжительность анимации молота. По истечению объект будет спрятан")]
  public float m_hammerDuration;
  [Tooltip("Время после удара молота до его подъёма. По истечению вызовет событие завершения эффекта")]
  public float m_upDelay;

  [Tooltip("Объект содержащий анимацию удара молотом")]
  public RectTransform m_hammerPrefab;

  [Header("Взрывная волна"), Header("Задержка перед анимацией взрыва и распространением взрывной волны после запуска анимации удара молота")]
  public float m_fallDelay;

  [Tooltip("Эффект вспышек от взрыва после удара молота.")]
  public ShowImageEffect m_fallExplosionEffect;

  [Tooltip("Эффект искажения взрывной волны после удара молота.")]
  public ShowImageEffect m_fallDisplacementEffect;

  [Tooltip("Настройки прохождения взрывной волны по элементам игрового поля")]
  public WaveEffectActionSettings m_shockWaveSettings;

  [Tooltip("Радиус в пределах которого указано отноешние силы волны от её удалённости от эпицентра")]
  public float m_Radius;

  [Tooltip("Функция зависимости силы взрывной волны от её удалённоси от эпицентра")]
  public AnimationCurve m_wavePowerFunction;

  

  /// <summary>
  /// Target cell coordinates, used as the wave center and to measure each cell's distance from it.
  /// </summary>
  private int m_targetX;
  private int m_targetY;
  private RectTransform m_Target;
  /// <summary>
  /// Called for each cell the wave reaches, with x, y, the power given by m_wavePowerFunction and
  /// the explosion flag.
  /// </summary>
  private Action<int, int, float, bool> m_onWave;

  public HammerEffect WaveConfiguration(int fieldWidth, int fieldHeight)
  {

    return this;
  }

  public HammerEffect Configuration(RectTransform target, int targetX, int targetY, Action<int, int, float, bool> onWave)
  {


    m_targetX = targetX;
    m_targetY = targetY;
    m_Target = target;
    m_onWave = onWave;

    return this;
  }

  protected override void OnPlay(Action effectFinished)
  {
    var hammer = MonoSingleton<PrefabPoolManager>.Instance.GetFree(m_hammerPrefab.gameObject).GetComponent<RectTransform>();
    // Attaches the hammer at the target's world position under the move root, passing
    // m_hammerDuration and a callback that returns it to the pool.
    AttachManager.Attach(hammer,   m_Target.position, _manager.m_effectsMoveRoot, 0.0f, m_hammerDuration, () =>
    {
      MonoSingleton<PrefabPoolManager>.Instance.RemoveInstance(hammer.gameObject);
    }, true);

    MonoSingleton<CoroutineManager>.Instance.SetDelay(m_fallDelay, () =>
    {

      this.GetEffect<ShowImageEffect>(m_fallExplosionEffect.name).Configuration(m_Target.position, _manager.m_effectsTopRoot).Play();

      if( m_fallDisplacementEffect!= null)
      {
        this.GetEffect<ShowImageEffect>(m_fallDisplacementEffect.name).Configuration(m_Target.position,  _manager.m_effectsFieldRoot).Play();
      }


      m_shockWaveSettings.CenterX = m_targetX;
      m_shockWaveSettings.CenterY = m_targetY;
      m_shockWaveSettings.OnWaveItem = (x, y, isExplosion) =>
      {
        // Falls linearly from 1 at the center to 0 at distance m_Radius and turns negative beyond
        // it before the curve maps it; with Radius 3, center (2,2) and cell (3,2) it is (3-1)/3 ≈
        // 0.67.
        var effectivnes = ((m_Radius - Vector2.Distance(new Vector2(m_targetX, m_targetY), new Vector2(x, y))) / m_Radius);
        m_onWave(x, y, m_wavePowerFunction.Evaluate(effectivnes), isExplosion);
      };
      this.GetAction<WaveEffectAction>().Play(m_shockWaveSettings);
    });

    // Both delays count from OnPlay, so effectFinished can come before or after the wave,
    // depending on m_upDelay against m_fallDelay.
    MonoSingleton<CoroutineManager>.Instance.SetDelay(m_upDelay, () =>
    {
      if (effectFinished != null)
      {
        effectFinished();
      }
    });
  }
}
