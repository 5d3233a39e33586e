/*
 * Contract for a map object that hosts a quest popup, with touch activation that takes a
 * completion flag and counts of done and total levels.
 */
using UnityEngine;
using Map.Minions;

namespace Quests
{
	public interface IQuestObject
	{
		PopupQuestTouch PopupQuestTouchInstance { get; }
		
		Transform ObjectTransform { get; }
		
		void SetupQuestCallback();
		
		void PrepareQuestTouchActivation(System.Action callback, bool isQuestComplete, int doneLevels, int totalLevels);
		
		void SetPopupQuestLayer(int layer);
		
		Vector2 GetCellPosition();
	}
}
