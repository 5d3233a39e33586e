/*
 * A typed action runs a time-driven Procedure from its settings. Play optionally waits a delay
 * through CoroutineManager, then OnPlay starts RunCoroutine, which drives t between 0 and 1 each
 * frame. When the coroutine ends, OnStop halts it and reports to the parent effect through
 * SubActionFinished, and onCompleted fires only if the action was not stopped. The stop flag and
 * stop mode from the base class are read by the delayed start and inside the loop.
 */
using System;
using System.Collections;
using UnityEngine;
public class BaseEffectAction<T> : BaseEffectAction where T : BaseEffectActionSettings
{
	protected T Settings;
	private BaseEffect m_parentEffect;

	public void Play(float delayDuration, T settings, Action onCompleted = null, Action<float> onProgress = null, BaseEffect parentEffect = null)
	{
		Settings = settings;
		m_parentEffect = parentEffect;
		// Disabled settings return without onCompleted and without notifying the parent, so a
		// parent that registered this action keeps it in its list.
		if (settings.m_Enabled == false)
			return;
		if (delayDuration <= 0)
			OnPlay(settings, onCompleted, onProgress);
		else
		{
			// Clearing the flag keeps an earlier Stop from cancelling this run; a Stop during the
			// delay makes the delayed callback run OnStop instead of starting.
			m_isStop = false;
			m_Coroutine = MonoSingleton<CoroutineManager>.Instance.SetDelay(delayDuration, () => { if (m_isStop) OnStop(); else OnPlay(settings, onCompleted, onProgress); });
		}
	}
	public void Play(T settings, Action onCompleted = null, Action<float> onProgress = null, BaseEffect parentEffect = null)
	{
		Play(settings.m_Delay, settings, onCompleted, onProgress, parentEffect);
	}
	public virtual bool Check(T settings)
	{
		return true;
	}
	protected override void OnStop()
	{
		base.OnStop();
		if (m_parentEffect != null)
			m_parentEffect.SubActionFinished(this);
	}
	protected virtual void OnPlay(T settings, Action onCompleted, Action<float> onProgress = null)
	{
		// A failed Check reports completion to the caller but never calls OnStop, so the parent is
		// not notified.
		if (!Check(settings))
		{
			if (onCompleted != null)
				onCompleted();
			return;
		}
		// Any coroutine still running is halted first, so a new Play replaces the old run.
		if (m_Coroutine != null)
			MonoSingleton<CoroutineManager>.Instance.StopCoroutine(m_Coroutine);
		m_isStop = false;
		m_Coroutine = MonoSingleton<CoroutineManager>.Instance.SetCoroutine(settings.Key, RunCoroutine(settings, (t) =>
		{
			Procedure(settings, t);
			onProgress?.Invoke(t);
		}, () =>
		{
			// OnStop runs first, so the parent hears of every end, while the caller's onCompleted
			// is skipped after a Stop.
			OnStop();
			if (m_isStop == false && onCompleted != null)
				onCompleted();
		}));
	}

	protected virtual void Procedure(T settings, float t)
	{

	}
	protected IEnumerator RunCoroutine(T settings, Action<float> onProgress, Action onComplete)
	{
		int loopCount = 0;
		do
		{
			// Positive and PinPong start at 0 and move toward 1, while the other directions start
			// at 1. Ping-pong flips the direction on odd passes: PinPong goes 0→1, then 1→0, then
			// 0→1.
			bool isPinPong = (settings.m_runDirection == ERunDirection.PinPong || settings.m_runDirection == ERunDirection.ReversePinPong);
			bool fromStart = (settings.m_runDirection == ERunDirection.Positive || settings.m_runDirection == ERunDirection.PinPong);

			if (isPinPong && (loopCount % 2 > 0))
				fromStart = !fromStart;

			float tFrom = fromStart ? 0f : 1f;
			float tEnd = fromStart ? 1f : 0f;
			float t = tFrom;
			while ((fromStart && t<tEnd) || (!fromStart && t > tEnd))
			{
				// Immediate and ForceStart cut the pass short; any other mode lets the current
				// pass reach its end.
				if (m_isStop && (m_stopMode == EStopMode.Immediate || m_stopMode == EStopMode.ForceStart))
					break;
				onProgress?.Invoke(t);
				Procedure(settings, t);
				// Example: with a Duration of 2 s and 0.02 s frames, t moves 0.01 per frame, so
				// one pass takes 100 frames. A Duration of 0 makes dt infinite, so the pass ends
				// after one frame.
				float dt = (Time.deltaTime / settings.m_Duration) * (fromStart ? 1f : -1f);
				t += dt;
				yield return null;
			}
			if (m_isStop)
			{
				// Immediate leaves the last applied value; other modes apply tEnd, and ForceStart
				// later resets in OnStop.
				if (m_stopMode == EStopMode.Immediate)
					break;//Просто вырываюсь отсюда
				else
				{
					Procedure(settings, tEnd);//Выставляем конечное значение до отключения
					break;
				}
			}
			Procedure(settings, tEnd);//Выставляем конечное значение, если завершилось без принудилки
			loopCount++;
		} while (settings.m_runMode != ERunMode.Once);
		onComplete();
	}
}
