/*
 * Moves a set of rects in three chained phases: a local start move, a main move and a local stop
 * move. Each phase is started from the completion callback of the one before. The optional
 * callbacks fire between phases, and effectFinished fires only after the stop phase.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MoveEffect : BaseEffect {
	public CurveMoveLocalEffectActionSettings m_startMoveSettings;
	public CurveMoveEffectActionSettings m_moveSettings;
	public CurveMoveLocalEffectActionSettings m_stopMoveSettings;

	public Action m_onStartComplete;
	public Action m_onMoveComplete;

	public MoveEffect Configuration( RectTransform[] objects, Action onStartComplete = null, Action onMoveComplete = null)
	{
		// All three phases share one array, so they move the same rects.
		m_startMoveSettings.Items = objects;
		m_moveSettings.Items = objects;
		m_stopMoveSettings.Items = objects;
		m_onStartComplete = onStartComplete;
		m_onMoveComplete = onMoveComplete;

		return this;
	}

	protected override void OnPlay( Action effectFinished )
	{
		GetAction<CurveMoveLocalEffectAction>().Play(m_startMoveSettings, () =>
		{
			if ( m_onStartComplete != null )
				m_onStartComplete();

			GetAction<CurveMoveEffectAction>().Play( m_moveSettings, () =>
			{
				if ( m_onMoveComplete != null )
					m_onMoveComplete();

				GetAction<CurveMoveLocalEffectAction>().Play( m_stopMoveSettings, effectFinished );
			});
		});
	}
}
