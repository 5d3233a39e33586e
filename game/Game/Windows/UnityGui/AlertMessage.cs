/*
 * Shows short text alerts spawned from a prefab under a given parent and keeps the live ones in a
 * shared static list. CreateAlert loads the prefab on first use, trims the list, spawns the alert
 * and schedules its text to fade out after GameConfig.AlertDelay. DeleteAlert stops an alert's
 * tweens before destroying it, and DeleteAllAlerts runs it over the whole list and then empties
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Hashtable = System.Collections.Hashtable;

namespace Game.Windows.UnityGui
{
	/// <summary>
	/// Отобразить информационное сообщение
	/// </summary>
	public class AlertMessage : MonoBehaviour
	{
		
		//**************************************************************************************************
		// Public section
		//**************************************************************************************************
		[Tooltip("Текст алерта")]
		public Text m_text;

		public static AlertMessage CreateAlert(string text, GameObject root, float posX = 0f, float posY = 0f, bool clearOldAlerts = false)
		{ 
			if (m_alertPredab == null)
			{
				GameObject pr = UnityEngine.Resources.Load<GameObject>("Prefabs/AlertPrefab");
				m_alertPredab = pr.GetComponent<AlertMessage>();
			}
			// Если требуется скрыть старые алерты
			if (clearOldAlerts)
			{
				// Walks backwards so RemoveAt does not shift the entries still to be visited.
				for (int i = m_alerts.Count - 1; i >= 0; i--)
				{ 
					Tween.Stop("alert-tween");
					DeleteAlert(m_alerts[i]);
					m_alerts.RemoveAt(i);
				}
			}
			// Keeps at most three alerts: with three already present the oldest, at index 0, is
			// destroyed first, so adding a fourth leaves three.
			if (m_alerts.Count >= 3)
			{
				Tween.Stop("alert-tween");
				DeleteAlert(m_alerts[0]);
				m_alerts.RemoveAt(0);
			}
			var alert = NGUIUtils.Instantiate(root.transform, m_alertPredab, new Vector3(posX, posY));
			alert.m_text.text = text;

			m_alerts.Add(alert);

			Tween.Delay(GameConfig.AlertDelay, delegate()
			{
				// Если алерт уже успели удалить
				if (alert == null) return;
			
				// Fades only the text alpha from 1 to 0; nothing here removes the faded alert,
				// which leaves through the cap, clearOldAlerts or DeleteAllAlerts.
				Tween.Value(1f, 0f).From(1f).To(0f).OnUpdate(delegate(float f) { 
					Color color = alert.m_text.color;
					color.a = f;
					alert.m_text.color = color;
				}).Tags("alert-tween-text-opacity").Target(alert).Start();
			}).Target(alert).Tags("alert-tween-text-move").Start();
			return alert;
		}

		private static void DeleteAlert(AlertMessage alert)
		{
			// A destroyed Unity object compares equal to null, so an alert already destroyed
			// elsewhere is skipped.
			if (alert == null) return;
			Tween.Stop(alert);
			Destroy(alert.gameObject);
		}


		public static void DeleteAllAlerts()
		{
			if (m_alerts == null || m_alerts.Count <= 0) return;
			Tween.Stop("alert-tween-text-move");
			Tween.Stop("alert-tween-text-opacity");
			foreach (var alert in m_alerts)
				DeleteAlert(alert);
			m_alerts.Clear();
		}
		
		//**************************************************************************************************
		// Prefabs
		//**************************************************************************************************
		private static AlertMessage m_alertPredab = null;
		
		//**************************************************************************************************
		// Global objects
		//**************************************************************************************************
		
		private static List<AlertMessage> m_alerts  = new List<AlertMessage>();
	}
}
