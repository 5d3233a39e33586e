/*
 * Each effect is a ScriptableObject that keeps lists of the actions and child effects it created,
 * and reports to its parent once both lists are empty. GetAction, GetEffect and GetNewEffect add
 * children to these lists. Children remove themselves through SubActionFinished or
 * SubEffectFinished, and every removal checks again whether the effect is finished. Initialize
 * must run before Play or any factory method, because it creates both lists and stores the
 * manager. Stop passes its mode to every child, and Play's completion callback destroys the
 * effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// База для эффекта с подачей сигнала о завершении
/// </summary>
public abstract class BaseEffect : ScriptableObject, IEffect
{
	private BaseEffect m_parentEffect;
	/// <summary>
	/// Callback handed to Stop; CheckEffectFinish invokes it once the effect is finished, then
	/// clears it so it fires only once.
	/// </summary>
	private Action	   m_onFroceStop;
	private EStopMode  m_stopMode;

	protected EffectsManager _manager
	{
		get;
		private set;
	}
	/// <summary>
	/// Список действий эффекта
	/// </summary>
	protected List<BaseEffectAction> _actions
	{
		get;
		set;
	}
	/// <summary>
	/// Список эффектов эффекта
	/// </summary>
	protected List<BaseEffect> _subEffects
	{
		get;
		set;
	}
	/// <summary>
	/// Задержка перед вызовом прогресса
	/// </summary>
	public float ProgressDelay
	{
		get;
		set;
	}
	/// <summary>
	/// Действие прогресса (только для длительных эффектов)
	/// </summary>
	public Action OnProgressAction
    {
		get;
		set;
    }
	/// <summary>
	/// Иничиализация эффекта
	/// </summary>
	public virtual void Initialize(EffectsManager manager)
	{
		_manager = manager;
		_actions = new List<BaseEffectAction>();
		_subEffects = new List<BaseEffect>();
	}
	/// <summary>
	/// Воспроизвести эффект
	/// </summary>
	public void Play(BaseEffect parentEffect = null, Action onPlayCompleted = null)
	{
		// Kept so CheckEffectFinish can remove this effect from the parent's child list when it
		// finishes.
		m_parentEffect = parentEffect;
		//Запуск выполнения эффекта, с обработкой очищения
		OnPlay(() => 
		{
			// The caller's callback and the parent notification run before Destroy, so both still
			// see a live object.
			onPlayCompleted?.Invoke();
			CheckEffectFinish();
			Destroy(this);
		});
	}
	/// <summary>
	/// An effect with no registered children counts as finished at once, so Stop or Play completion
	/// on it runs the finish path immediately.
	/// </summary>
	public bool IsFinished => _subEffects.Count == 0 && _actions.Count == 0;

	public AType GetAction<AType>() where AType : BaseEffectAction, new()
	{
		AType action = new AType();

		action.Initialize(_manager);
		_actions.Add(action);

		return action;
	}
	/// <summary>
	/// The child is only registered here, so call its Play with this effect as parent; without a
	/// parent it never removes itself, and IsFinished stays false.
	/// </summary>
	public AType GetEffect<AType>(string prefabName = null) where AType : BaseEffect, new()
	{
		AType effect = _manager.GetEffect<AType>(prefabName);

		_subEffects.Add(effect);
		
		return effect;
	}
	public AType GetNewEffect<AType>() where AType : BaseEffect, new()
	{
		AType effect = _manager.GetEffectNew<AType>();
		_subEffects.Add(effect);
		return effect;
	}
	/// <summary>
	/// Actions end synchronously only in StopCoroutine mode; in the other modes they leave the list
	/// later, when their coroutine exits, and the final check covers an effect that has no children
	/// left.
	/// </summary>
	public virtual void Stop(EStopMode stopMode = EStopMode.Immediate, Action onFroceStop = null)
	{
		m_stopMode = stopMode;
		m_onFroceStop = onFroceStop;
		for (int i = 0; i < _actions.Count; i++)
		{
			_actions[i].Stop(stopMode);
		}
		for (int i = 0; i < _subEffects.Count; i++)
		{
			_subEffects[i].Stop(stopMode);
		}

		CheckEffectFinish();
	}
	protected virtual void ResetToStartState( )
    {
		Debug.LogError("Not implement");
	}
	/// <summary>
	/// Действие после завершения отыгрывания эффекта
	/// </summary>
	protected abstract void OnPlay(Action effectFinished);

	/// <summary>
	/// Сигнал, что дочерний эффект завершен
	/// </summary>
	public void SubEffectFinished(BaseEffect subEffect)
	{
		// An unknown child is logged but the finish check still runs.
		if (_subEffects.Contains(subEffect))
			_subEffects.Remove(subEffect);
		else
			Debug.LogError(string.Format("Effect({0}) do not have this effect - {1}", this.name, subEffect.name));

		CheckEffectFinish();
	}
	public void SubActionFinished(BaseEffectAction subAction)
	{
		if (_actions.Contains(subAction))
			_actions.Remove(subAction);
		else
			Debug.LogError(string.Format("Effect({0}) do not have this action - {1}", this.name, subAction.GetType()));

		CheckEffectFinish();
	}

	private void CheckEffectFinish()
	{
		if (IsFinished)
		{
			// ForceStart resets to the start state before callbacks run; the base
			// ResetToStartState only logs an error.
			if (m_stopMode == EStopMode.ForceStart)
				ResetToStartState();
			m_onFroceStop?.Invoke();
			m_onFroceStop = null;
			if (m_parentEffect != null)
				m_parentEffect.SubEffectFinished(this);
		}
	}
}
