/*
 * Tweens an object's local position from where it currently is to a target over 0.1 seconds,
 * linearly, and notifies the task manager when it arrives. The key is cleared once the tween is
 * done.
 */
using DigitalRuby.Tween;
using UnityEngine;

namespace MatchGame
{

public class MoveObjectTask : TaskBase
{
	private readonly GameObject m_go;
	private readonly Vector2 m_to;

	private string m_tweenName;

	public MoveObjectTask(GameObject go, Vector2 to)
	{
		m_go = go;
		m_to = to;
		m_tweenName = string.Format("MoveObject_{0}", ID);
	}

	public override void Run()
	{
		Debug.Log(string.Format("Task with id:{0} started", ID));
	    var from = (Vector2)m_go.transform.localPosition;

	    m_go.gameObject.Tween(m_tweenName, from, m_to, 0.1f, TweenScaleFunctions.Linear, t =>
	    {
	        m_go.gameObject.transform.localPosition = t.CurrentValue;
	    }, t =>
	    {
	        // Clearing the key makes a later ForceStop a no-op. Removing the tween with Complete
	        // behaviour also ends up here.
	        m_tweenName = null;
	        GameControllerBase.TaskManager.NotifyForCompletedTask(this);
		});
	}

	public override void ForceStop()
	{
		if(string.IsNullOrEmpty(m_tweenName))
			return;

		TweenFactory.RemoveTweenKey(m_tweenName, TweenStopBehavior.Complete);
		m_tweenName = null;
	}
}

}
