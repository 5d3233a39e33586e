/*
 * Holds one quest level's ID, star count, two button flags and done state, and can copy itself and
 * round-trip through a Hashtable.
 */
using System.Collections;

namespace Quests
{
	public class QuestLevel
	{
		string m_id;
		int m_stars;
		bool m_exitToTownButton;
		bool m_playNextLevelButton;
		bool m_isDone;

		public QuestLevel()
		{
			m_stars = 1;
			m_exitToTownButton = true;
			m_playNextLevelButton = true;
		}

		/// <summary>
		/// Leaves the other fields at their type defaults, which means 0 stars and both flags
		/// false, unlike the parameterless constructor.
		/// </summary>
		public QuestLevel(string id, bool isDone)
		{
			m_id = id;
			m_isDone = isDone;
		}

		public string ID
		{
			get{ return m_id;}
			set{ m_id = value;}
		}

		public int Stars
		{
			get{ return m_stars;}
			set{ m_stars = value;}
		}

		public bool ExitToTownButton
		{
			get{ return m_exitToTownButton;}
			set{ m_exitToTownButton = value;}
		}

		public bool PlayNextLevelButton
		{
			get{ return m_playNextLevelButton;}
			set{ m_playNextLevelButton = value;}
		}

		public bool IsDone
		{
			get{ return m_isDone;}
		}

		public void Complete()
		{
			m_isDone = true;
		}

		public void Drop()
		{
			m_isDone = false;
		}

		public QuestLevel Copy()
		{
			return new QuestLevel()
			{
				m_id = m_id,
				m_stars = m_stars,
				m_exitToTownButton = m_exitToTownButton,
				m_playNextLevelButton = m_playNextLevelButton,
				m_isDone = m_isDone,
			};
		}

		/// <summary>
		/// IsDone is not written, and SetHashtable leaves m_isDone unchanged, so the done state
		/// does not survive this round trip.
		/// </summary>
		public Hashtable ToHashtable()
		{
			return new Hashtable(2)
			{
				{"id", m_id},
				{"stars", m_stars},
				{"exitToTownButton", m_exitToTownButton},
				{"playNextLevelButton", m_playNextLevelButton},
			};
		}

		public void SetHashtable(Hashtable ht)
		{
			m_id = (string)ht["id"];
			if (ht["stars"] != null) { 
				// Parsing through ToString accepts both numbers and numeric strings, such as 3 or
				// "3"; missing keys fall back to the parameterless-constructor defaults.
				m_stars = int.Parse(ht["stars"].ToString());
			}
			else {
				// default value
				m_stars = 1;
			}

			if (ht["exitToTownButton"] != null) { 
				// bool.Parse accepts true or false in any letter case; any other text throws
				// FormatException.
				m_exitToTownButton = bool.Parse(ht["exitToTownButton"].ToString());
			}
			else {
				// default value
				m_exitToTownButton = true;
			}

			if (ht["playNextLevelButton"] != null) { 
				m_playNextLevelButton = bool.Parse(ht["playNextLevelButton"].ToString());
			}
			else {
				// default value
				m_playNextLevelButton = true;
			}
		}
	}
}
