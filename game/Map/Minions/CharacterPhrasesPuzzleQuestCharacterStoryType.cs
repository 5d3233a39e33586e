/*
 * Occasions for a character phrase: a click, welcomes graded by how long the player was away,
 * something to build, and a lost or won match-three game.
 */
namespace Map.Minions
{
	public enum CharacterPhrasesPuzzleQuestCharacterStoryType
	{
		ByClick,
		WelcomeStandard,
		WelcomeFrom2To5Days,
		WelcomeFrom6DaysToMonth,
		WelcomeFromMonthTo2Months,
		WelcomeFrom2Months,
		SomethingToBuild,
		LostMatch3,
		WonMatch3
	}
}
