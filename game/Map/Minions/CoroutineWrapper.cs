/*
 * Runs a coroutine on the Map component and reports through IsRunning whether it is still going.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Map.Minions
{
	public class CoroutineWrapper
	{
		public bool IsRunning { get { return m_IsRunning; } }

		private Map m_Map;
		private IEnumerator m_CoroutineAction;
		private Coroutine m_Coroutine;
		private bool m_IsRunning;

		public CoroutineWrapper(Map map, IEnumerator coroutine)
		{
			m_Map = map;
			m_CoroutineAction = coroutine;
		}

		public void Execute()
		{
			m_Map.StartCoroutine(InternalExecute());
		}

		private IEnumerator InternalExecute()
		{
			// The outer routine runs up to its yield inside Execute, so IsRunning is already true
			// when Execute returns and turns false once the inner coroutine finishes.
			m_IsRunning = true;
			m_Coroutine = m_Map.StartCoroutine(m_CoroutineAction);
			yield return m_Coroutine;
			m_IsRunning = false;
		}
	}
}
