/*
 * Routes cutscene requests to the scene classes, passing the shared static prize-complete action
 * to every target except the building swap and restore. The string overload maps three fixed scene
 * ids to their own scenes and sends any other id, null included, to build-by-id. Reward
 * descriptions go to the building scene, with clean positions only when the reward cleans
 * territory.
 */
using System;
using System.Collections.Generic;
using Quests;
namespace Game.Cutscenes
{
	public static class CutsceneCaller
	{
		/// <summary>
		/// Read at each call, so a scene gets whatever action is assigned at that moment; the
		/// scenes shown here check it for null before invoking it.
		/// </summary>
		public static Action Prizecomplete;

		public static void Run(string id, Action callback = null)
		{
			if (id != null)
			{
				if (id == "s01")
				{
					BuildSphereScene.Run(callback, Prizecomplete);
					return;
				}
				if (id == "s02")
				{
					ReplaceSphereCutscene.Run(callback, Prizecomplete);
					return;
				}
				if (id == "s03")
				{
					RemoveStatueClouds.Run(callback, Prizecomplete);
					return;
				}
			}
			CreateBuildingScene.Run(id, callback, Prizecomplete);
		}
		public static void Run(PuzzleQuestRewardDescription reward, Action callback)
		{
			// The quest reward's single callback runs as the middle callback, and no final
			// callback is passed.
			CreateBuildingScene.Run(reward.BuildingInfo, reward.IsCleanTerritory ? reward.CleanTerritoryPositions : null, reward.DoFillCleanedCells, callback, null, Prizecomplete);
		}
		public static void Run(PuzzleRewardDescription reward, Action middleCallback, Action finalCallback)
		{
			CreateBuildingScene.Run(reward.BuildingInfo, reward.IsCleanTerritory ? reward.CleanTerritoryPositions : null, reward.DoFillCleanedCells, middleCallback, finalCallback, Prizecomplete);
		}
		public static void Run(CollectionCompositeItemDescription reward, Action middleCallback, Action finalCallback)
		{
			// Composite collection rewards never fill cleaned cells.
			CreateBuildingScene.Run(reward.BuildingReward, reward.IsCleanTerritory ? reward.CleanTerritoryPositions : null, false, middleCallback, finalCallback, Prizecomplete);
		}
		public static void Run(string collectionItemId, int scrollPositionX, int scrollPositionY, Action callback)
		{
			DropCollectionScrollScene.Run(collectionItemId, scrollPositionX, scrollPositionY, callback, Prizecomplete);
		}
		public static void RunDropCollection(string collectionItemId)
		{
			DropCollectionScrollScene.Run(collectionItemId, Prizecomplete);
		}
		public static void Run(BuildingDescription buildingDescription, int scrollAmount, int scrollPositionX, int scrollPositionY, Action callback)
		{
			DropDecorationScrollScene.Run(buildingDescription, scrollAmount, scrollPositionX, scrollPositionY, callback, Prizecomplete);
		}
		public static void Run(GameLocationsManager.LocationNumber locationId, Action callback)
		{
			OpenLocationScene.Run(locationId, callback, Prizecomplete);
		}
		public static void Run(Map.MapObject buildingPrefab, Map.MapObject buildingToReplace, Action middleCallback, Action finalCallback)
		{
			CreateBuildingScene.Run(buildingPrefab, buildingToReplace, middleCallback, finalCallback);
		}
		public static void Restore(List<Map.MapObject> buildingPrefabs, List<Map.MapObject> buildingToReplaces)
		{
			CreateBuildingScene.Restore(buildingPrefabs, buildingToReplaces);
		}
	}
}
