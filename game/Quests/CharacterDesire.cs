/*
 * Runs one character desire through its timer and building count, keeping its state in the shared
 * description so it can be saved. StartTimer stores real start and end times, and ProceedTimer
 * recomputes the remaining time from them. UpdateDesire counts that time down by half a second per
 * call while the state is OnTimer, and hands the desire to the desires manager when it runs out.
 */
using System;
using UnityEngine;


namespace Quests
{
	[Serializable]
	public class CharacterDesire
	{
		public enum CharacterDesireState
		{
			Closed,
			OnTimer,
			Queued,
			Active,
			Satisfied,
			Rewarded,
			Missed,
			Canceled,
		}

		public CharacterDesireDescription m_Description;
		public float m_TimeoutLeft;

		public CharacterDesire(CharacterDesireDescription descr)
		{
			m_Description = descr;
			// Paused seconds are subtracted from the countdown through this subscription.
			Singleton<Game.Main>.Instance.synchronizer.OnTimersSynchronize += SyncTimer;
		}

		public void UpdateDesire()
		{
			if (m_Description.m_State == CharacterDesireState.OnTimer)
			{
				UpdateTimer();
				if (m_TimeoutLeft <= 0)
					StopTimer();
			}
		}

		void UpdateTimer()
		{
			m_TimeoutLeft -= 0.5f;
		}

		public void StartTimer()
		{
			m_Description.m_TimerStartTime = Game.State.current.RealTime;
			m_Description.m_TimerEndTime = m_Description.m_TimerStartTime + m_Description.m_Timeout;
			m_TimeoutLeft = m_Description.m_Timeout;
			m_Description.m_State = CharacterDesireState.OnTimer;
		}

		public void ProceedTimer()
		{
			m_TimeoutLeft = (float)(m_Description.m_TimerEndTime - Game.State.current.RealTime);
		}

		void StopTimer()
		{
			Singleton<GameQuestsSingleton>.Instance.CharacterDesiresManager.PushDesire(this);
		}

		void SyncTimer(double secondsInPause)
		{
			m_TimeoutLeft -= (float)secondsInPause;
		}

		/// <summary>
		/// Counts one built building for an Active desire and marks it Satisfied when the count
		/// reaches the target exactly; for example, a target of 2 starting from 0 needs two calls.
		/// Returns true whenever the state is Satisfied, even if it was not Active.
		/// </summary>
		public bool CheckSatisfaction()
		{
			if (m_Description.m_State == CharacterDesireState.Active)
			{
				m_Description.m_BuildingsCreatedCount++;
				if (m_Description.m_BuildingsCreatedCount == m_Description.m_BuildingsToCreateCount)
				{
					m_Description.m_State = CharacterDesireState.Satisfied;
				}
			}
			else
			{
				Debug.LogError("Checked unactive desire for some reason");
			}

			return m_Description.m_State == CharacterDesireState.Satisfied;
		}
	}
}
