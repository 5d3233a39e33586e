/*
 * Tracks the lamp elements placed on the field and applies level upgrades and sun flights to all
 * of them in one pass. AddLamp fills the lamp list and Clear empties it; the light-stars count is
 * only stored.
 */
using System.Collections.Generic;

namespace MatchGame
{
	public class LampsController : UnityEngine.MonoBehaviour
	{
		int m_lightStarsCount;
		
		List<GameElementLampView> m_cellsWithLamps = new List<GameElementLampView>();

		public int LightStarsCount
		{
			get { return m_lightStarsCount; }
		}

		public void SetLightStars(int starsCount)
		{
			m_lightStarsCount = starsCount;
		}

		public void Clear()
		{
			m_cellsWithLamps.Clear();
		}

		public bool IsNeedUpgradeLamp()
		{
			foreach (var lamp in m_cellsWithLamps) {

				if (lamp.IsNeedUpdate) {
					return true;
				}
			}
			return false;
		}
		
		public void UpgradeLampLevels()
		{
			foreach (var lamp in m_cellsWithLamps) {
				var coef = lamp.OverflowUpgrade;
				int levelUpgrade;
				// Caps the steps at the lamp's level count. For example, OverflowUpgrade 5 with 3
				// levels gives three TryKill calls, and zero or less gives none.
				if (coef > lamp.CountLevels) {
					levelUpgrade = lamp.CountLevels;
				} else {
					levelUpgrade = coef;
				}
				
				for (int i = 0; i < levelUpgrade; i++) {
					lamp.TryKill(default(CellView.KillEnemyParams));
				}
			}
		}

		public bool IsNeedFlySuns()
		{
			foreach (var lamp in m_cellsWithLamps) {
				if (lamp.IsNeedFlySuns) {
					return true;
				}
			}
			return false;
		}

		public void FlySuns()
		{
			foreach (var lamp in m_cellsWithLamps) {
				if (lamp.IsNeedFlySuns) {
					lamp.LightUpField(null);
				}

				foreach (var moveTask in lamp.MoveSunsToGameElementsTasks) {
					GameControllerBase.TaskManager.AddTask(moveTask, false);
				}
				lamp.ClearMoveSunsTasks();
				lamp.MoveIsStarted();
				
				// Checked again after the tasks are queued and the move is started, so it reads
				// the lamp's state at that point.
				if (lamp.IsNeedFlySuns) {
					lamp.TryKill(default(CellView.KillEnemyParams));
				}
			}
		}

		public void AddLamp(GameElementLampView lampView)
		{
			m_cellsWithLamps.Add(lampView);
		}
	}
}
