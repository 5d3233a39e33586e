
/*
 * Data passed into a match-three game and the results that come back from it, carrying the quest
 * type and event id through both.
 */
namespace MatchGame
{
	public struct LoadMatch3Game
	{
		public string LevelPath;
		public int Number;
		/// <summary>
		/// One level for each element color, matching the six colors in ColorElements.
		/// </summary>
		public int m_BlueElementLevel;
		public int m_GreenElementLevel;
		public int m_RedElementLevel;
		public int m_YellowElementLevel;
		public int m_BlackElementLevel;
		public int m_WhiteElementLevel;
		
		public QuestType QuestType;
		public string EventId;
		public int LevelIndex;
		public int Stars;
		public bool ShowExitToTownButton;
		public bool ShowPlayNextLevelButton;
	}

	public struct Match3Result
	{
		public int UsedLives;

		public QuestType QuestType;
		public string EventId;
		/// <summary>
		/// Array fields are null in a new struct, not empty.
		/// </summary>
		public LevelResult[] FailedGames;
		public LevelResult[] CompletedGames;
	}
}
