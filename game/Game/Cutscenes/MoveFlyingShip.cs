/*
 * Gives the current quest's reward building through CreateBuildingScene. Once that building is
 * created, it fills the footprint of the existing flying ship balloon with "unavailableCell"
 * objects. The balloon's cell and size are read before the scene starts, so the blocked area
 * reflects the balloon at call time.
 */
using System;
using UnityEngine;
using Core;
using Map.Buildings;
using Map;
using Map.Minions;
using Quests;
namespace Game.Cutscenes
{
    public class MoveFlyingShip : MonoBehaviour
    {
        public const              string   id       = "b_flyingShip_balloon";
        private const             string   building = "b_flyingShip_balloon";
        public static void Run(Action callback, Action Prizecomplete)
        {
            var quest = GameQuestsSingleton.Instance.QuestsManager.CurrentQuest;

            // Координаты цели
            var map = Map.Map.Instance;
            var mapObject = map.MapObjectsController.FindExistingObject(building);
            int startCellX = mapObject.x;
            int startCellY = mapObject.y;
            var buildingLength = mapObject.columns;
            var buildingHeight = mapObject.rows;
            // The loop covers columns by rows from the balloon's corner. For example, a balloon at
            // (10, 4) with 3 columns and 2 rows blocks cells x 10..12 by y 4..5.
            Action buildingCreated = () =>
            {
                var unavailableCell = map.MapObjectsController.FindObject("unavailableCell");
                for(int i = 0; i < buildingHeight; i++)
                {
                    for(int j = 0; j < buildingLength; j++)
                    {
                        map.MapObjectsController.AddObject(unavailableCell, startCellX + j, startCellY + i);
                    }
                }
            };
            // Cleaned-territory positions are passed only when the reward asks for territory
            // cleaning; otherwise null is passed.
            CreateBuildingScene.Run(quest.Reward.BuildingInfo, quest.Reward.IsCleanTerritory ? quest.Reward.CleanTerritoryPositions : null, 
                quest.Reward.DoFillCleanedCells, callback, buildingCreated, Prizecomplete);
        }
    }
}
