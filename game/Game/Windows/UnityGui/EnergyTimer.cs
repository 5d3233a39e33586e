/*
 * Singleton that, roughly once per m_updateTime seconds of scaled game time, pushes the current
 * seconds-until-zero from the energy state to every subscribed observer, provided that state
 * exists. Observers join and leave through Subscribe and Unsubscribe.
 */
using System.Collections.Generic;
using Game;
using Map;
using UnityEngine;

namespace Game.Windows.UnityGui
{
	/// <summary>
	/// Обновление времени регенирации комбинаций
	/// Пропадает если энергия востановлена полностью.
	/// А также в общем таймере энергии если он есть.
	/// </summary>
	public class EnergyTimer : Singleton<EnergyTimer>, ITimerObserver
	{
		private float m_count;
		[SerializeField] private int m_updateTime = 1;
		List<ITimerObserverSubject> subjects = new List<ITimerObserverSubject>();

		void Update()
		{
			m_count += Time.deltaTime;
			if (m_count > m_updateTime)
			{
				Notify();
				// Resetting to zero drops any overshoot, so each tick starts a fresh interval.
				m_count = 0;
			}
		}

		// Methods

		public void Subscribe(ITimerObserverSubject subject)
		{
			// Duplicates are not checked here; callers use IsSubscribed first.
			subjects.Add(subject);
		}

		public bool Unsubscribe(ITimerObserverSubject subject)
		{
			return subjects.Remove(subject);
		}

		public void Notify()
		{
			if (State.current == null || State.current.energyState == null)
				return;
			for (var i = 0; i < subjects.Count; i++)
			{
				subjects[i].UpdateTimer(State.current.energyState.TimeLeftToZero());
			}
		}
		
		/// <summary>
		/// Pushes the value to one subscriber only, returning false when it is not registered.
		/// </summary>
		public bool Notify(ITimerObserverSubject subject)
		{
			if (!IsSubscribed(subject)) 
				return false;
			subjects.Find(x => x == subject).UpdateTimer(State.current.energyState.TimeLeftToZero());
			return true;
		}

		public bool IsSubscribed(ITimerObserverSubject subject)
		{
			return subjects.Contains(subject);
		}
	}
}
