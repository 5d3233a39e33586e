/*
 * Stores a scripted citizen meeting as a list of per-character actions and converts it to and from
 * a Hashtable. Each action records a character, whether it is teleported onto or removed from a
 * building prefab, the building id, a navigation path type, and start and final facing directions.
 * Enums are written as ints and read back by parsing the value's text.
 */
using Quests;
using System.Collections;
using System.Collections.Generic;

namespace Map.Minions
{
	public class CitizensMeetingDescription
	{
		public class CitizenMeetingActionDescription
		{
			public enum CitizenMeetingActionType
			{
				TeleportOnPrefab,
				RemoveFromPrefab
			}

			public CitizenName m_Character = CitizenName.None;
			public CitizenMeetingActionType m_Action;
			public string m_BuildingId = string.Empty;
			public MapObjectMeetingNavigationGrid.MeetingNavCellType m_PathType;
			public MinionMoveModel.MinionDirection m_StartDirection = MinionMoveModel.MinionDirection.South;
			public MinionMoveModel.MinionDirection m_FinalDirection = MinionMoveModel.MinionDirection.South;

			public void FromHashtable(Hashtable h)
			{
				// Every key must be present, since a missing key yields null and ToString then
				// throws. Values parse whether they are stored as numbers or as numeric strings,
				// such as 3 or "3".
				m_Character = (CitizenName)int.Parse(h["character"].ToString());
				m_Action = (CitizenMeetingActionType)int.Parse(h["action"].ToString());
				m_BuildingId = h["building"].ToString();
				m_PathType = (MapObjectMeetingNavigationGrid.MeetingNavCellType)int.Parse(h["path"].ToString());
				m_StartDirection = (MinionMoveModel.MinionDirection)int.Parse(h["startDirection"].ToString());
				m_FinalDirection = (MinionMoveModel.MinionDirection)int.Parse(h["finalDirection"].ToString());
			}

			public Hashtable ToHashtable()
			{
				Hashtable ret = new Hashtable()
				{
					{ "character", (int)m_Character },
					{ "action", (int)m_Action },
					{ "building", m_BuildingId },
					{ "path", (int)m_PathType },
					{ "startDirection", (int)m_StartDirection },
					{ "finalDirection", (int)m_FinalDirection }
				};

				return ret;
			}
		}

		public List<CitizenMeetingActionDescription> m_Actions = new List<CitizenMeetingActionDescription>();

		public void FromHashtable(Hashtable h)
		{
			// Clearing first makes a load replace the list rather than append to it; the actions
			// lookup is given an empty list as its fallback.
			m_Actions.Clear();
			var actions = h.Get<ArrayList>("actions", new ArrayList());
			for (int i = 0; i < actions.Count; ++i)
			{
				CitizenMeetingActionDescription description = new CitizenMeetingActionDescription();
				description.FromHashtable(actions[i] as Hashtable);

				m_Actions.Add(description);
			}
		}

		public Hashtable ToHashtable()
		{
			Hashtable ret = new Hashtable();
			ArrayList actions = new ArrayList();
			for (int i = 0; i < m_Actions.Count; ++i)
			{
				actions.Add(m_Actions[i].ToHashtable());
			}

			ret["actions"] = actions;
			return ret;
		}
	}
}
