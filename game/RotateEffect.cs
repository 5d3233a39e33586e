/*
 * Plays one curve rotation action on the rects passed to Configuration, and hands effectFinished
 * to that action as its completion callback.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class RotateEffect : BaseEffect {
	[Tooltip("Настройки вращения")]
	[FormerlySerializedAs( "rotateSettings" )]
	public CurveRotateEffectActionSettings m_rotateSettings;

	public RotateEffect Configuration( params RectTransform[] targets )
	{
		m_rotateSettings.Items = targets;
		return this;
	}

	protected override void OnPlay( Action effectFinished )
	{
		GetAction<CurveRotateEffectAction>().Play( m_rotateSettings, effectFinished );
	}
}
