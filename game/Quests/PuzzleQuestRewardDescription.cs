/*
 * Describes a puzzle quest reward and stores it as one flat Hashtable. The building's keys go in
 * alongside the reward's zoom, pinch, type, cleaning flags and a list of clean-territory
 * positions. SetHashtable reads the building keys first, through BuildingInfo, and then each
 * optional reward key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Quests
{
    public class PuzzleQuestRewardDescription
    {
        /// <summary>
        /// The explicit numbers are the integers that ToHashtable writes under "type", so changing
        /// them changes how saved data reads back.
        /// </summary>
        public enum RewardType
        {
            Building = 0,
            Decoration = 1,
            Collection = 2,
            Location = 3,
            Custom = 4
        }

        public BuildingDescription BuildingInfo = new BuildingDescription();
        public Vector2 ZoomPosition = Vector2.zero;

        public List<Vector2> CleanTerritoryPositions = new List<Vector2>();
        public float PinchZoom = 1f;
        public string CollectionItemId = string.Empty;
        public int Location = -1;
        public bool IsCleanTerritory = false;
        public bool DoFillCleanedCells = false;
        public RewardType Type = RewardType.Building;

        public Hashtable ToHashtable()
        {
            // Reward keys are written into the building's table, so the two sets of names share
            // one key space and must not collide.
            var ht = BuildingInfo.ToHashtable();

            ht["collection"] = CollectionItemId;
            ht["location"] = Location;
            ht["zoomX"] = ZoomPosition.x;
            ht["zoomY"] = ZoomPosition.y;
            ht["pinch"] = PinchZoom;
            ht["type"] = (int) Type;
            ht["isclean"] = IsCleanTerritory;
            ht["fillCleanedCells"] = DoFillCleanedCells;

            // Each position becomes a small table with "ct_x" and "ct_y", kept in list order.
            ArrayList positions = new ArrayList();

            foreach (var ct in CleanTerritoryPositions)
            {
                positions.Add(new Hashtable() {
                    {"ct_x", ct.x},
                    {"ct_y", ct.y}
                });
            }

            ht["ctpositions"] = positions;

            return ht;
        }

        /// <summary>
        /// Because BuildingInfo is read first, a table with no "id" key throws before any reward
        /// key is read.
        /// </summary>
        public void SetHashtable(Hashtable ht)
        {
            BuildingInfo.SetHashtable(ht);

            if (ht.ContainsKey("collection"))
            {
                CollectionItemId = ht["collection"].ToString();
            }
            if (ht.ContainsKey("location"))
            {
                Location = int.Parse(ht["location"].ToString());
            }
            if (ht.ContainsKey("zoomX"))
            {
                ZoomPosition.x = float.Parse(ht["zoomX"].ToString());
            }
            if (ht.ContainsKey("zoomY"))
            {
                ZoomPosition.y = float.Parse(ht["zoomY"].ToString());
            }
            if (ht.ContainsKey("pinch"))
            {
                PinchZoom = float.Parse(ht["pinch"].ToString());
            }
            if (ht.ContainsKey("type"))
            {
                // Any integer casts without error, so a value outside 0 to 4 gives an unnamed
                // RewardType.
                Type = (RewardType) int.Parse(ht["type"].ToString());
            }
			if (ht.ContainsKey("ctpositions"))
			{
				var positions = ht.Get<ArrayList>("ctpositions", new ArrayList());

				foreach (Hashtable ctpos in positions)
				{
					// Unlike the other keys, the coordinates are unboxed straight to float rather
					// than parsed from text, so they must be stored as boxed floats. Positions are
					// appended to whatever the list already holds.
					CleanTerritoryPositions.Add(new Vector2((float)ctpos["ct_x"], (float)ctpos["ct_y"]));
				}
			}
			if (ht.ContainsKey("isclean"))
			{
				IsCleanTerritory = bool.Parse(ht["isclean"].ToString());
			}
			if (ht.ContainsKey("fillCleanedCells"))
			{
				DoFillCleanedCells = bool.Parse(ht["fillCleanedCells"].ToString());
			}
		}

		/// <summary>
		/// Summarises the building ID and level with the collection item and location.
		/// </summary>
		public override string ToString()
        {
            return string.Format("{0} lvl: {1}, collection: {2}, location: {3}",
                this.BuildingInfo.Id, this.BuildingInfo.Level,
                this.CollectionItemId, this.Location);
        }
    }
}
