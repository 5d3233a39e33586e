/*
 * Spawns pooled image layers at a set point under a parent and animates each one with alpha,
 * material, scale and rotation actions for a fixed time, then returns it to the pool.
 * ImageSettings holds one layer's prefab, timing and action settings. OnPlay runs every layer and
 * gives the finish callback to exactly one of them. ExecuteImageSettings resolves a layer's timing
 * and start delay, and ShowImage owns the spawned instance from attachment to release, using the
 * parent and position stored by Configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

[Serializable]
public class ImageSettings
{
	[Tooltip("Префаб с изображением")]
	public Image m_imagePrefab;
	private BaseEffectActionSettings[] m_baseEffectActionSettings;
	[Tooltip("Будет ли переопределены для каждого экшена задержка и продолжительность")]
	public bool m_overrideDuration;
	[Tooltip("Задержка перед показом экшена")]
	public float m_Delay;
	[Tooltip("Продолжительность экшена")]
	public float m_Duration;
	[Tooltip("Будет ли данный набор экшенов завершающим")]
	public bool m_callBack;
	[Tooltip("Настройки изменения прозрачности")]
	public CurveAlphaEffectActionSettings m_alphaSettings;
	[Tooltip("Настройки изменения свойств материала")]
	public CurveMaterialPropertyEffectActionSettings m_materialSettings;
	[Tooltip("Настройки изменения размера")]
	public CurveScaleEffectActionSettings m_scaleSettings;
	[Tooltip("Настройки вращения")]
	public CurveRotateEffectActionSettings m_rotateSettings;

	public float MaxFullDuration
	{
		get
		{
			// With override on, the layer lasts its own delay plus its duration, for example 0.2 +
			// 0.8 = 1.0, whatever the individual actions are set to.
			if( m_overrideDuration )
				return m_Delay + m_Duration;

			// Otherwise the result is the longest FullDuration among all four actions, disabled
			// ones included.
			return Settings.Max( s => s.FullDuration );
		}
	}

	public BaseEffectActionSettings[] Settings
	{
		get
		{
			// The array is built once and cached, so it keeps referring to the same four settings
			// objects.
			if( m_baseEffectActionSettings == null )
				m_baseEffectActionSettings = new BaseEffectActionSettings[] { m_alphaSettings, m_scaleSettings, m_materialSettings, m_rotateSettings };

			return m_baseEffectActionSettings;
		}
	}
}

public class ShowImageEffect : BaseEffect {
	private Vector3 m_Position;
	private RectTransform m_Parent;

	public ImageSettings[] m_imageSettings;

	public ShowImageEffect Configuration( Vector3 position, RectTransform parent )
	{
		m_Parent = parent;
		m_Position = position;

		return this;
	}

	protected override void OnPlay( Action effectFinished )
	{
		int maxIndex = 0;

		// The strict > keeps the first layer on ties: durations 1.0, 2.5 and 2.5 pick index 1.
		for( int i = 0; i < m_imageSettings.Length; i++ )
		{
			if( m_imageSettings[i].MaxFullDuration > m_imageSettings[maxIndex].MaxFullDuration )
				maxIndex = i;
		}
		
		// A layer with m_callBack set takes the place of the longest layer, and if several are
		// flagged the last one wins. With an empty array no layer runs and effectFinished is never
		// called.
		for( int i = 0; i < m_imageSettings.Length; i++ )
		{
			if( m_imageSettings[i].m_callBack )
				maxIndex = i;
		}

		for( int i = 0; i < m_imageSettings.Length; i++ )
		{
			ExecuteImageSettings( m_imageSettings[i], i == maxIndex ? effectFinished : null );
		}
	}

	/// <summary>
	/// Layers with m_overrideDuration apply the shared timing; a layer without it is shown with
	/// each action's own timing.
	/// </summary>
	protected void ExecuteImageSettings( ImageSettings imageSettings, Action onCompleted )
	{
		if( imageSettings.m_overrideDuration )
		{
			// Each action's delay is zeroed so the layer's delay is applied once, by the SetDelay
			// below, rather than per action. These writes change the serialized settings.
			for( int i = 0; i < imageSettings.Settings.Length; i++ )
			{
				imageSettings.Settings[i].m_Delay = 0;
				imageSettings.Settings[i].m_Duration = imageSettings.m_Duration;
			}
			
			// The image's lifetime is computed after the overrides, so it reflects the shared
			// duration.
			float duration = imageSettings.Settings.Max( ea =>  ea.FullDuration );

			if ( imageSettings.m_Delay > 0 )
			{
				CoroutineManager.Instance.SetDelay( imageSettings.m_Delay, () => ShowImage(imageSettings.m_imagePrefab, duration, imageSettings.m_alphaSettings, imageSettings.m_materialSettings, imageSettings.m_scaleSettings, imageSettings.m_rotateSettings, onCompleted) );
			}
			else
			{
				ShowImage(imageSettings.m_imagePrefab, duration, imageSettings.m_alphaSettings, imageSettings.m_materialSettings, imageSettings.m_scaleSettings, imageSettings.m_rotateSettings, onCompleted);
			}
		}
		else
		{
			ShowImage(imageSettings.m_imagePrefab, imageSettings.MaxFullDuration, imageSettings.m_alphaSettings, imageSettings.m_materialSettings, imageSettings.m_scaleSettings, imageSettings.m_rotateSettings, onCompleted);
		}
	}

	protected void ShowImage(Image imagePrefab, float duration, CurveAlphaEffectActionSettings m_alphaSettings, CurveMaterialPropertyEffectActionSettings m_materialSettings, CurveScaleEffectActionSettings m_scaleSettings, CurveRotateEffectActionSettings m_rotateSettings, Action onComplete)
	{
		Image image = PrefabPoolManager.Instance.GetFree( imagePrefab );

		RectTransform imageRectTransform = image.rectTransform;

		// Writes the parent's z into the stored position, so each spawned image sits at the
		// parent's depth.
		m_Position.z = m_Parent.transform.position.z;

		Attacher attach = AttachManager.Attach( imageRectTransform, m_Position, m_Parent, true );

		List<BaseEffectAction> effectActions = new List<BaseEffectAction>();

		m_alphaSettings.Items = image.SingleItemAsEnumerable().ToArray();
		var action = GetAction<CurveAlphaEffectAction>();
		// The actions are played without completion callbacks; the timer below, not the actions,
		// ends the layer.
		action.Play(m_alphaSettings);
		effectActions.Add(action);
		
		m_materialSettings.Items = image.SingleItemAsEnumerable().ToArray();
		var action2 = GetAction<CurveMaterialPropertyEffectAction>();
		action2.Play(m_materialSettings);
		effectActions.Add(action2);
		
		m_scaleSettings.Items = imageRectTransform.SingleItemAsEnumerable().ToArray();
		var action3 = GetAction<CurveScaleEffectAction>();
		action3.Play(m_scaleSettings);
		effectActions.Add(action3);
		
		m_rotateSettings.Items = imageRectTransform.SingleItemAsEnumerable().ToArray();
		var action4 = GetAction<CurveRotateEffectAction>();
		action4.Play(m_rotateSettings);
		effectActions.Add(action4);

		// After duration seconds every action is stopped at once, and the image is detached and
		// returned to the pool. Only then is onComplete called.
		CoroutineManager.Instance.SetDelay( duration, () =>
		{
			foreach (BaseEffectAction effectAction in effectActions)
			{
				effectAction.Stop(EStopMode.Immediate);
			}
			
			attach.Detach();

			PrefabPoolManager.Instance.RemoveInstance( image );

			if (onComplete != null)
				onComplete();
		});
	}
}
