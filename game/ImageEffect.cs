/*
 * Runs up to four curve-driven actions (alpha, material property, scale, rotation) in parallel on
 * a set of UI rects and the Images inside them, then reports once after all of the enabled actions
 * finish. Configurate must run before Play, because OnPlay reads both arrays that it fills. Two
 * counters track the enabled actions: OnComplete counts completions, and OnProgress counts each
 * action's first progress report at or past ProgressDelay.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class ImageEffect : BaseEffect {
	protected Image[] m_Images;
	protected RectTransform[] m_imagesRects;

	protected int m_effectsCount;
	protected int m_effectsProgressCount;

	protected Action m_effectFinished;

	protected BaseEffectActionSettings[] m_baseEffectActions;

	[Tooltip("Будет ли переопределены для каждого экшена задержка и продолжительность")]
	public bool m_overrideDelayDuration;
	[Tooltip("Задержка перед показом экшена")]
	public float m_Delay;
	[Tooltip("Продолжительность экшена")]
	public float m_Duration;
	[Tooltip("Настройки изменения прозрачности")]
	public CurveAlphaEffectActionSettings m_alphaSettings;
	[Tooltip("Настройки изменения свойств материала")]
	public CurveMaterialPropertyEffectActionSettings m_materialSettings;
	[Tooltip("Настройки изменения размера")]
	public CurveScaleEffectActionSettings m_scaleSettings;
	[Tooltip("Настройки вращения")]
	public CurveRotateEffectActionSettings m_rotateSettings;

	public ImageEffect Configurate( params RectTransform[] imagesRects )
	{
		m_imagesRects = imagesRects;

		// GetComponentsInChildren also returns each rect's own Image. The alpha and material
		// actions therefore act on whole hierarchies, while scale and rotation act on the rects
		// themselves.
		m_Images = imagesRects.SelectMany(r => r.GetComponentsInChildren<Image>()).ToArray();
			return this;
	}

	protected override void OnPlay( Action effectFinished )
	{
		m_effectFinished = effectFinished;

		m_baseEffectActions = new BaseEffectActionSettings[] { m_alphaSettings, m_scaleSettings, m_materialSettings, m_rotateSettings };

		// The shared delay and duration are written into the settings objects themselves, so the
		// settings stay changed after this play.
		if ( m_overrideDelayDuration )
		{
			for ( int i = 0; i < m_baseEffectActions.Length; i++ )
			{
				m_baseEffectActions[i].m_Delay = m_Delay;
				m_baseEffectActions[i].m_Duration = m_Duration;
			}
		}

		Image[] images = m_Images;

		m_effectsCount = 0;
		m_effectsProgressCount = 0;

		// Each counter is raised before this action's Play, so the action's own callbacks always
		// find a count that includes it.
		if ( m_alphaSettings.m_Enabled )
		{
			m_effectsCount++;
			m_effectsProgressCount++;
			m_alphaSettings.Items = images;
			var action = GetAction<CurveAlphaEffectAction>();
			// This flag is captured per action, so each action calls OnProgress at most once.
			bool reached = false;
			action.Play( m_alphaSettings, OnComplete, t => { if ( !reached && ProgressDelay <= t ) { reached = true; OnProgress( t ); } } );
		}
		if ( m_materialSettings.m_Enabled )
		{
			m_effectsCount++;
			m_effectsProgressCount++;
			m_materialSettings.Items = images;
			var action = GetAction<CurveMaterialPropertyEffectAction>();
			bool reached = false;
			action.Play( m_materialSettings, OnComplete, t => { if ( !reached && ProgressDelay <= t ) { reached = true; OnProgress( t ); } } );
		}
		if ( m_scaleSettings.m_Enabled )
		{
			m_effectsCount++;
			m_effectsProgressCount++;
			m_scaleSettings.Items = m_imagesRects;
			var action = GetAction<CurveScaleEffectAction>();
			bool reached = false;
			action.Play( m_scaleSettings, OnComplete, t => { if ( !reached && ProgressDelay <= t ) { reached = true; OnProgress( t ); } } );
		}
		if ( m_rotateSettings.m_Enabled )
		{
			m_effectsCount++;
			m_effectsProgressCount++;
			m_rotateSettings.Items = m_imagesRects;
			var action = GetAction<CurveRotateEffectAction>();
			bool reached = false;
			action.Play( m_rotateSettings, OnComplete, t => { if ( !reached && ProgressDelay <= t ) { reached = true; OnProgress( t ); } } );
		}
	}

	protected void OnComplete()
	{
		// Only the completion that brings the count to zero runs the callbacks. If
		// OnProgressAction is still set, it fires first, before the finish callback.
		m_effectsCount--;

		if ( m_effectsCount != 0 )
			return;

		if ( OnProgressAction != null )
			OnProgressAction();

		if ( m_effectFinished != null )
			m_effectFinished();
	}

	private void OnProgress( float t )
	{
		if ( ProgressDelay > t )
			return;

		m_effectsProgressCount--;

		// OnProgressAction is cleared after it fires, so the final completion in OnComplete does
		// not run it a second time.
		if ( m_effectsProgressCount == 0 && OnProgressAction != null )
		{
			OnProgressAction();
			OnProgressAction = null;
		}
	}
}
