/*
 * Configuration stores the targets and returns the effect for chaining, so it must run before
 * Play. OnPlay plays the target image effect on all targets and passes it effectFinished. For each
 * target it also attaches pooled visuals at the target's center under the top effects root. An
 * optional image plays its own effect. A particle system is released after its lifetime,
 * separately from effectFinished.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Эффект приёма.
/// </summary>
public class ReceiveEffect : BaseEffect
{
	/// <summary>
	/// Цели.
	/// </summary>
	private RectTransform[] m_Targets;
	
	/// <summary>
	/// Эффект изменения цели при пополнени
	/// </summary>
	[Tooltip("Эффект изменения цели при пополнени")]
	public ImageEffect m_targetReceiveEffect;
	
	/// <summary>
	/// Эффект приёма
	/// </summary>
	[Tooltip("Изображение при приёме бонуса")]
	public Image m_receiveImagePrefab;
	
	/// <summary>
	/// Эффект изменения изображения
	/// </summary>
	[Tooltip("Эффект изменения изображения")]
	public ImageEffect m_receiveImageEffect;
	
	/// <summary>
	/// Эффект приёма
	/// </summary>
	[Tooltip("Частицы при приёме бонуса")]
	public ParticleSystem m_receiveParticlesPrefab;

	/// <summary>
	/// Конфигурирование.
	/// </summary>
	/// <returns>The configuration.</returns>
	public ReceiveEffect Configuration (params RectTransform[] targets)
	{
		m_Targets = targets;
		
		return this;
	}
	
	/// <summary>
	/// При запуске.
	/// </summary>
	protected override void OnPlay (Action effectFinished)
	{
		// Перерисовка таргетов
		_manager.GetEffect<ImageEffect>(m_targetReceiveEffect.name)
				.Configurate(m_Targets)
				.Play(null, effectFinished);
	
		foreach(var target in m_Targets)
		{
			// Бонус
			if (m_receiveImagePrefab != null)
			{
				// The image is taken from the pool. The callback of its effect detaches it and
				// returns it to the pool.
				var image = MonoSingleton<PrefabPoolManager>.Instance.GetFree(m_receiveImagePrefab);
									
				var attachImage = AttachManager.Attach(image.transform,
													   target.CenterPosition(), 
													   _manager.m_effectsTopRoot,
													   true);
									
				_manager.GetEffect<ImageEffect>(m_receiveImageEffect.name)
											.Configurate(new RectTransform[] { image.rectTransform })
											.Play(null, () => {
												attachImage.Detach();
												MonoSingleton<PrefabPoolManager>.Instance.RemoveInstance(image);
											});
			}
			
			// The particle prefab is always used, unlike the optional image prefab.
			var ps = MonoSingleton<PrefabPoolManager>.Instance.GetFree(m_receiveParticlesPrefab.gameObject)
													  .GetComponent<ParticleSystem>();
								
			var psAttacher = AttachManager.Attach(ps.transform,
												  target.CenterPosition(),
												  _manager.m_effectsTopRoot,
												  true);
												  
			// The wait uses the largest start lifetime of the particles. Each particle system gets
			// its own delay under a random key.
			var total = ps.main.startLifetime.constantMax;

			MonoSingleton<CoroutineManager>.Instance
										   .SetDelay(total, () => {
												psAttacher.Detach();
												MonoSingleton<PrefabPoolManager>.Instance.RemoveInstance(ps.gameObject);
											});
		}
	}
}
