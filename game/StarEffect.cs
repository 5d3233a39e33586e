/*
 * Plays a bonus-destruction sequence. It shows an optional pooled explosion animation at the bonus
 * and hides the bonus. After m_explosionDelay it starts image effects, a shock wave over field
 * cells, and particles flying from the bonus to each target. Configuration must supply the bonus,
 * epicentre cell, targets and callbacks before Play. The wave reports per-cell strength through
 * onWave, and each target is passed to onDestroy once its particle lands. effectFinished is handed
 * to the bonus animation, to the explosion effect and to the last particle landing.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class StarEffect : BaseEffect {
	private RectTransform[] m_Targets;
	private RectTransform m_Bonus;
	private Action<RectTransform> m_onDestroy;
	private Action<int, int, float, bool> m_onWave;
	private int m_targetX;
	private int m_targetY;

	[Header( "Звезда" )]
	[Tooltip( "Изменения изображения фишки перед её уничтожением" )]
	public CurveMaterialPropertyEffectActionSettings m_materialPropertySettings;
	[Tooltip( "Анимация эффекта уничтожения бонуса" )]
	public RectTransform m_bonusExplosion;
	[Tooltip("Продолжительность анимации разрушения бонуса")]
	public float m_bonusExplosionDuration;
	[Tooltip( "Задержка перед тем как спрятать оригинальный элемент" )]
	public float m_hideDelay;

	[Header( "Взрыв" )]
	[Tooltip( "Задержка перед взрывом" )]
	public float m_explosionDelay;
	[Tooltip("Взрывная волная")]
	public ShowImageEffect m_explosionEffect;
	[Tooltip("Волна искажений")]
	public ShowImageEffect m_displacementEffect;
	[Tooltip("Взрывная волна по элементов")]
	public WaveEffectActionSettings m_shockWaveSettings;
	[Tooltip("Максимальный радиус искажения")]
	public float m_Radius;
	[Tooltip( "Зависимость силы волны от эпицентра" )]
	public AnimationCurve m_wavePowerFunction;

	[Header( "Частицы" )]
	[Tooltip("Эффект полёта частиц")]
	public FlyEffect m_flyEffect;
	[Tooltip("Частицы, летящие к цели")]
	public RectTransform m_particlesPrefab;

	/// <summary>
	/// Returns the effect without using either argument.
	/// </summary>
	public StarEffect WaveConfiguration( int fieldWidth, int fieldHeight)
	{
		return this;
	} 

	public StarEffect Configuration( RectTransform bonus, int targetX, int targetY, Action<RectTransform> onDestroy, Action<int, int, float, bool> onWave, params RectTransform[] targets )
	{
		m_targetX = targetX;
		m_targetY = targetY;

		m_Targets = targets;
		m_Bonus = bonus;
		m_onDestroy = onDestroy;
		m_onWave = onWave;

		return this;
	}

	protected override void OnPlay( Action effectFinished )
	{
		if (m_bonusExplosion!=null)
		{
			var anim = PrefabPoolManager.Instance.GetFree( m_bonusExplosion.gameObject ).GetComponent<RectTransform>();
			// The instance is attached at the bonus centre under the top effects root for
			// m_bonusExplosionDuration. After that it goes back to the pool and effectFinished is
			// invoked.
			AttachManager.Attach( anim, m_Bonus.CenterPosition(), _manager.m_effectsTopRoot, 0, m_bonusExplosionDuration, () =>
			{
				PrefabPoolManager.Instance.RemoveInstance( anim.gameObject );
				if (effectFinished != null)
					effectFinished();
			}, true );
			m_materialPropertySettings.Items = anim.GetComponentsInChildren<Image>();
			GetAction<CurveMaterialPropertyEffectAction>().Play(m_materialPropertySettings);			
		}

		// Hiding the bonus by zero scale leaves its position unchanged, so the explosion step
		// below still reads it.
		CoroutineManager.Instance.SetDelay( m_hideDelay, () =>
		{
			m_Bonus.localScale = Vector3.zero;
		} );

		CoroutineManager.Instance.SetDelay( m_explosionDelay, () =>
		{
			if ( m_displacementEffect != null )
			{
				_manager.GetEffect<ShowImageEffect>(m_displacementEffect.name)
					.Configuration(m_Bonus.position, _manager.m_effectsFieldRoot)
					.Play(null, null);
			}

			_manager.GetEffect<ShowImageEffect>( m_explosionEffect.name )
				.Configuration( m_Bonus.position, _manager.m_effectsTopRoot )
				.Play(null, effectFinished );

			m_shockWaveSettings.CenterX = m_targetX;
			m_shockWaveSettings.CenterY = m_targetY;
			m_shockWaveSettings.OnWaveItem = ( x, y, isExplosion ) =>
			{
				// This is the normalised closeness to the epicentre. With m_Radius 3 and a cell at
				// offset (1,1), the value is (3 - 1.414) / 3 ≈ 0.53, and cells beyond the radius
				// give negative values before the curve maps them.
				float distanceCoef = ( m_Radius - Vector2.Distance( new Vector2( m_targetX, m_targetY ), new Vector2( x, y ) ) ) / m_Radius;
				if ( m_onWave != null )
					m_onWave( x, y, m_wavePowerFunction.Evaluate(distanceCoef), isExplosion );
			};
			GetAction<WaveEffectAction>().Play( m_shockWaveSettings );

			// This count is shared by every particle callback; the landing that brings it to zero
			// vibrates the device and calls effectFinished. With no targets, this path never
			// finishes.
			int count = m_Targets.Length;

			foreach( var target in m_Targets )
			{
				var ps = PrefabPoolManager.Instance.GetFree( m_particlesPrefab.gameObject ).GetComponent<RectTransform>();
				AttachManager.Attach( ps, m_Bonus.CenterPosition(), _manager.m_effectsTopRoot, true );

				_manager.GetEffect<FlyEffect>( m_flyEffect.name ).Configuration( null, target.position, new RectTransform[] { ps } )
					.Play( null, () =>
					{
						count--;
						// Each particle returns to the pool on landing, before its target is
						// reported to onDestroy.
						PrefabPoolManager.Instance.RemoveInstance( ps.gameObject );
						if ( m_onDestroy != null )
							m_onDestroy( target );

						if ( count <= 0 )
						{
							Adapters.DeviceAdapter.Vibrate();
							if ( effectFinished != null )
								effectFinished();
						}
					} );
			}
		} );
	}
}
