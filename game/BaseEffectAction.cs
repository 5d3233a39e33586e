/*
 * Base action holding the coroutine handle and stop state shared with the typed subclass. Stop
 * only sets flags, except in StopCoroutine mode, which ends the action right away.
 */
using System;
using UnityEngine;

public class BaseEffectAction
{
	public Coroutine m_Coroutine;
	protected bool m_isStop;
	protected EStopMode m_stopMode;
	protected EffectsManager m_Manager;

	[Obsolete]
	public void Initialize(EffectsManager manager)
	{
		m_Manager = manager;
		OnInitialize();
	}
	/// <summary>
	/// Оверрайт просессии иниты эффекта при создании. (Вызывается 1 раз при инстанцировании)
	/// </summary>
	protected virtual void OnInitialize()
	{
	}
	public void Stop(EStopMode mode = EStopMode.Immediate)
	{
		m_isStop = true;
		m_stopMode = mode;
		if (mode == EStopMode.StopCoroutine)
			OnStop();
	}
	public virtual void Reset()
    {
		Debug.Log("Base");
    }
	protected virtual void OnStop()
	{
		// ForceStart restores the start state through Reset before the coroutine is halted.
		if (m_stopMode == EStopMode.ForceStart)
        {
			Reset();
        }

		if (m_Coroutine != null)
			MonoSingleton<CoroutineManager>.Instance.StopCoroutine(m_Coroutine);
	}
}
