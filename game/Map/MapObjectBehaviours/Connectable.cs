/*
 * Decides whether a map object is reachable by road from the player house and turns changes in
 * that state into prestige gains or losses. CheckGeneralConnection finds the connection and passes
 * it to HandleConnectionResult, which compares it with the result stored from the previous call
 * and then calls RewardConnection or UnrewardDisconnection. Those two change prestige using
 * ComputePrestigeReward or the level's full prestige. m_WasConnectedOnLastUpdate and
 * lastConnectedLevel persist between calls, so each map object needs its own instance, and the
 * stored state only moves when the check runs again.
 */
using UnityEngine;
using Quests;
using Map.Prizes;
using Game;
using Map.MapObjectBehaviours;

namespace Map.MapObjectBehaviours
{
    public class Connectable : Base
    {
        /// <summary>
        /// Result of the previous check; IsConnected reads it, and the next check compares against
        /// it to detect a change.
        /// </summary>
        private bool m_WasConnectedOnLastUpdate;
        /// <summary>
        /// Level at which prestige was last paid; -1 means nothing is held, so the next connection
        /// pays the level's full prestige.
        /// </summary>
        private int lastConnectedLevel = -1;

        public Connectable(Map map, MapObject mapObject) : base(map, mapObject) { }

        public bool IsConnected => m_WasConnectedOnLastUpdate;

        /// <summary>
        /// placedBefore goes to the controller and to the reward; false makes a gain appear as a
        /// delayed prize instead of a direct prestige increase.
        /// </summary>
        public bool CheckGeneralConnection(bool placedBefore)
        {
            bool isConnected = false;
            bool isPlayerHouse = mapObject.identifier == "b_playerHouse";

            if (isPlayerHouse)
            {
                // The player house needs exactly one entry in roadConnections; the cell at its
                // position plus the first roadConnects offset must hold a road object, and no path
                // search is done.
                if (mapObject.roadConnections.Length == 1)
                {

                    var x = mapObject.x + mapObject.roadConnects[0].x;
                    var y = mapObject.y + mapObject.roadConnects[0].y;
                    var cell = map.MapCellsController.GetCell(x, y);
                    isConnected = cell.m_MapObject != null && cell.m_MapObject.road;
                }
                else
                {
                    Debug.Log("Player House doesn't have weird road connections!");
                }
            }
            else
            {
                var playerHouse = map.MapObjectsController.FindExistingObject("b_playerHouse");
                // Without a player house at level 1 or higher, this returns before
                // HandleConnectionResult, so stored state and prestige stay unchanged.
                if (playerHouse == null || playerHouse.currentLevel.level < 1) return false;
                
                // Path target is the cell at the house's first road offset, e.g. house at (10,4)
                // with offset (0,-1) gives (10,3).
                var xMain = playerHouse.x + playerHouse.roadConnects[0].x;
                var yMain = playerHouse.y + playerHouse.roadConnects[0].y;

                // Each offset is tried in turn and the loop stops at the first that reaches the
                // target; with no offsets isConnected stays false.
                foreach (var roadConnection in mapObject.roadConnects)
                {
                    var xPoint = mapObject.x + roadConnection.x;
                    var yPoint = mapObject.y + roadConnection.y;
                    isConnected = CheckSingleConnection(xPoint, yPoint, xMain, yMain, placedBefore);
                    if (isConnected) break;
                }
            }
            HandleConnectionResult(isConnected, placedBefore, isPlayerHouse);
            return isConnected;
        }

        private bool CheckSingleConnection(int xPoint, int yPoint, int xMain, int yMain, bool placedBefore)
        {
            bool isConnected = false;

            // Objects with connectionFromEitherSide ignore xPoint and yPoint and scan their whole
            // border, so the same scan repeats for each offset until one succeeds.
            if(mapObject.connectionFromEitherSide)
            {
                isConnected = CheckConnectionFromEitherSide(xMain, yMain);
            }
            else
            {
                // The connection point must itself be road-walkable; && skips the path search when
                // it is not.
                isConnected = map.m_PathRoadFinder.IsRoadConnectable(
                    xPoint, yPoint) && map.m_PathRoadFinder.HasPath(
                    xPoint, yPoint, xMain, yMain);
            }
            return isConnected;
        }

        // Scans every road cell bordering the building's bounding rectangle
        private bool CheckConnectionFromEitherSide(int xMain, int yMain)
        {
            bool isConnected = false;
            // Example: a building at (5,5) with 2 columns and 3 rows gives maxX 6 and maxY 7, so
            // columns 4 and 7 are scanned over rows 5 to 7, and rows 4 and 8 over columns 5 to 6;
            // the four corner cells are never checked.
            int minX = mapObject.x;
            int minY = mapObject.y;
            int maxX = mapObject.x + mapObject.columns - 1;
            int maxY = mapObject.y + mapObject.rows - 1;

            // Vertical left and right sides
            int leftX = minX - 1;
            int rightX = maxX + 1;

            // Loop through the full vertical lengths of the building
            for (int y = minY; y <= maxY; ++y)
            {
                // 2.1. Left column check
                var cellToCheck = map.MapCellsController.GetCell(leftX, y);
                // A border cell counts only if it holds a road and HasPath reaches the player
                // house target from it.
                isConnected = cellToCheck.m_MapObject != null && cellToCheck.m_MapObject.road && 
                    map.m_PathRoadFinder.HasPath(leftX, y, xMain, yMain);
                if (isConnected) {
                    break;
                }

                // 2.2. Right column check
                cellToCheck = map.MapCellsController.GetCell(rightX, y);
                isConnected = cellToCheck.m_MapObject != null && cellToCheck.m_MapObject.road && 
                    map.m_PathRoadFinder.HasPath(rightX, y, xMain, yMain);
                if (isConnected) {
                    break;
                }
            }

            // Horizontal top and bottom sides
            if (!isConnected)
            {
                // Top and bottom rows are scanned only when no side column connected.
                int topY = minY - 1;
                int botY = maxY + 1;

                // Loop through the horizontal lengths of the building
                for (int x = minX; x <= maxX; ++x)
                {
                    // 2.3. Top row check
                    var cellToCheck = map.MapCellsController.GetCell(x, topY);
                    isConnected = cellToCheck.m_MapObject != null && cellToCheck.m_MapObject.road && 
                        map.m_PathRoadFinder.HasPath(x, topY, xMain, yMain);
                    if (isConnected) {
                        break;
                    }

                    // 2.4. Bottom row check
                    cellToCheck = map.MapCellsController.GetCell(x, botY);
                    isConnected = cellToCheck.m_MapObject != null && cellToCheck.m_MapObject.road && 
                        map.m_PathRoadFinder.HasPath(x, botY, xMain, yMain);
                    if (isConnected) {
                        break;
                    }
                }
            }

            return isConnected;
        }

        private void HandleConnectionResult(bool isConnected, bool placedBefore, bool isPlayerHouse)
        {
            // The controller is told on every call, whether or not the state changed.
            map.MapObjectsController.UpdateBuildingsConnected(mapObject.UniqueIdentifier, isConnected, placedBefore);
            if (isConnected)
            {
                // Pays when newly connected, or when still connected but at a level other than the
                // one last paid, e.g. after an upgrade.
                if (!m_WasConnectedOnLastUpdate || lastConnectedLevel != mapObject.currentLevel.level)
                {
                    Debug.Log("Building " + mapObject.identifier + " was not connected to Alchemist's House, but now it is!");
                    // Roads and the player house never earn prestige for connecting.
                    if (!mapObject.road && !isPlayerHouse) RewardConnection(placedBefore);
                }
            }
            else if (m_WasConnectedOnLastUpdate && !isPlayerHouse)
            {
                // Случай, когда строение стало неподключенным, но ранее оно было подключено
                Debug.Log("Building " + mapObject.identifier + " was connected to Alchemist's House, but now it's not!");
                UnrewardDisconnection();
            }
            // Stored last so the next call compares against this result.
            m_WasConnectedOnLastUpdate = isConnected;
        }

        private void RewardConnection(bool wasPlacedBefore)
        {
            int prestige = ComputePrestigeReward();
            // In alien state prestige is left untouched, yet lastConnectedLevel is still updated
            // below.
            if (!State.current.isAlien)
            {
                if (prestige > 0)
                {
                    // A check if placed a new product
                    if (!wasPlacedBefore)
                    {
                        // A fresh placement shows a prize after a 0.1 second delay instead of
                        // adding prestige at once.
                        Tween.Delay(0.1f, () => CreatePrestigePrize(prestige)).Start();
                    }
                    else State.current.Prestige += prestige;
                }
                else if (prestige < 0)
                {
                    // Remove prestige
                    State.current.Prestige += prestige;
                }
            }
            // Update level after prize
            lastConnectedLevel = mapObject.currentLevel.level;
        }


        private void UnrewardDisconnection()
        {
            // Removes the full prestige of the current level (none for decorations) and resets the
            // level so the next connection pays in full.
            int prestige = mapObject.isDecoration ? 0 : mapObject.currentLevel.cost.prestige.Val;
            lastConnectedLevel = -1;

            if (!State.current.isAlien && prestige > 0)
            {
                State.current.Prestige -= prestige;
                // Ranks are rechecked because prestige has just fallen.
                Singleton<Quests.GameQuestsSingleton>.Instance.PrestigeRanksManager.CheckRank(false);
            }
        }

        /// <summary>
        /// Prestige owed for the current level relative to lastConnectedLevel. Example: level 1
        /// worth 10, level 2 worth 25, last paid at 1, now at 2 gives 25 - 10 = 15. Going from 2
        /// down to 1 gives 10 - 25 = -15. The same level gives 0, and decorations always give 0.
        /// </summary>
        private int ComputePrestigeReward()
        {
            int prestige = 0;
            if (!mapObject.isDecoration)
            {
                if (lastConnectedLevel == -1)
                {
                    prestige = mapObject.currentLevel.cost.prestige.Val;
                }
                else if (lastConnectedLevel < mapObject.currentLevel.level)
                {
                    prestige = mapObject.currentLevel.cost.prestige.Val - mapObject.GetLevel(mapObject.currentLevel.level - 1).cost.prestige.Val;
                }
                else if (mapObject.currentLevel.level < lastConnectedLevel)
                {
                    prestige = mapObject.currentLevel.cost.prestige.Val - mapObject.GetLevel(lastConnectedLevel).cost.prestige.Val;
                }
            }
            else
            {
                prestige = 0;
            }
            return prestige;
        }
        private void CreatePrestigePrize(int prestige)
        {
            // Autocollect is set on the Prestige type itself, so it applies to all prestige
            // prizes; the prize collects itself after the HUD's coin delay.
            var prize = map.prizes.Create(mapObject, "prestige", false) as Prestige;
            if (prize != null) prize.SetCount(prestige); // setup count
            Prestige.Autocollect = true;
            if (prize != null) prize.SetupAutocollect(map.m_HUD.m_CoinsDelayBeforeAutocollect);
        }
    }
}
