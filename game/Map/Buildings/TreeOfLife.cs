/*
 * Keeps a timed level boost on this building. ExtendWorkingTime raises a level when the previous
 * window has run out and pushes the end time forward. Save and Load keep the window in the saved
 * map table, and UpdateBuilding counts the remaining time down every half second, lowering the
 * level once it is gone. Paused time is subtracted through the timers sync event, and the bonus
 * entry for the current level is published to the global state on load and save.
 */
using UnityEngine;
using System.Collections;


using System;

using Map;

namespace Map.Buildings
{
	public class TreeOfLife : Base
	{
		/// <summary>
		/// Indexed by the current level, so it needs an entry for every level the building can
		/// reach.
		/// </summary>
		public TreeItemInfo[] m_BonusesForLevels;

		private double m_WorkStartTime;
		private double m_WorkEndTime;

		/// <summary>
		/// Seconds left in the window; this can go negative after a load or a long pause, which
		/// UpdateBuilding treats as expired.
		/// </summary>
		private float m_TimeLeftWorking;

		private MapObject m_Building;

		[Serializable]
		public class TreeItemInfo
		{
			public SafeFloat m_ResourcesBonus;
			public SafeInt m_CoinsDailyBonus;
			public SafeInt m_SolarDailyBonus;
			public SafeFloat m_UpgradeTimeBonus;
		}

		public float TimeLeftWorking { get { return m_TimeLeftWorking; } }

		private MapObject Building
		{
			get
			{
				if (m_Building == null)
					m_Building = gameObject.GetComponent<MapObject>();

				return m_Building;
			}
		}

		public TreeItemInfo CurrentBonusesForLevel { get { return m_BonusesForLevels[Building.currentLevel.level]; } }

		private void Load()
		{
			var hash = Game.State.current.Map;
			var treeData = hash["b_treeOfLife"] as Hashtable;
			if (treeData != null)
			{
				m_WorkStartTime = (double)treeData["work_start"];
				m_WorkEndTime = (double)treeData["work_end"];
			}

			// Zero times mean no window was ever started, which leaves the time left at 0.
			if (m_WorkStartTime != 0 && m_WorkEndTime != 0)
				m_TimeLeftWorking = (float)(m_WorkEndTime - Game.State.current.RealTime);

			Game.State.current.IsTreeAvailable = false;
			Game.State.current.CurrentTreeBonus = CurrentBonusesForLevel;
		}

		private void Save()
		{
			var hash = Game.State.current.Map;
			var treeData = hash["b_treeOfLife"] as Hashtable;
			if(treeData != null)
			{
				treeData["work_start"] = m_WorkStartTime;
				treeData["work_end"] = m_WorkEndTime;
			}
			else
			{
				treeData = new Hashtable { { "work_start", m_WorkStartTime }, { "work_end", m_WorkEndTime } };
			}

			hash["b_treeOfLife"] = treeData;
			Game.State.current.CurrentTreeBonus = CurrentBonusesForLevel;
		}

		protected override void Start()
		{
			Load();
			// Each tick subtracts 0.5 seconds, matching the repeat interval.
			InvokeRepeating("UpdateBuilding", 1.0f, 0.5f);
			Singleton<Game.Main>.Instance.synchronizer.OnTimersSynchronize += SyncTimer;
		}

		protected virtual void UpdateBuilding()
		{
			if (m_TimeLeftWorking > 0)
				m_TimeLeftWorking -= 0.5f;

			// While the time is up, each tick drops one more level until level 0 is reached.
			if(m_TimeLeftWorking <= 0 && Building.currentLevel.level > 0 )
			{
				Building.upgrade.SetActiveLevel(Building.currentLevel.level - 1, false, false);
				Game.State.current.IsTreeActive = false;
			}
		}

		private void SyncTimer(double secondsInPause)
		{
			m_TimeLeftWorking -= (float)secondsInPause;
		}

		public void ExtendWorkingTime(double additionalTime)
		{
			if(additionalTime > 0)
			{
				// A window that has already ended restarts at the current time and buys back one
				// level; an active window is simply lengthened. For example, with the end at 100,
				// now at 120 and 30 added, the window becomes 120 to 150 with 30 seconds left.
				if(m_WorkEndTime < Game.State.current.RealTime)
				{
					m_WorkStartTime = Game.State.current.RealTime;
					m_WorkEndTime = m_WorkStartTime;
					Building.upgrade.Upgrade(false);
				}

				m_WorkEndTime += additionalTime;
				m_TimeLeftWorking = (float)(m_WorkEndTime - Game.State.current.RealTime);
				Game.State.current.IsTreeActive = true;
				Save();
			}
		}
	}
}
