/*
 * Plays one local move action on the given rects toward a target, with the serialized move power
 * scaled on each configuration.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class MoveLocalEffect : BaseEffect {
	[Tooltip("Настройки смещения элементов")]
	public CurveMoveLocalEffectActionSettings m_moveSettings;

	public MoveLocalEffect Configuration( Vector3 target, float power, params RectTransform[] items )
	{
		m_moveSettings.Items = items;
		m_moveSettings.Target = target;
		// This multiplies the stored value, so successive calls compound: power 2 followed by
		// power 0.5 leaves the original value.
		m_moveSettings.m_movePower *= power;

		return this;
	}

	public MoveLocalEffect Configuration( Vector3 target, params RectTransform[] items )
	{
		return Configuration( target, 1f, items );
	}

	protected override void OnPlay( Action effectFinished )
	{
		GetAction<CurveMoveLocalEffectAction>().Play( m_moveSettings, effectFinished );
	}
}
