/*
 * Active bonus kinds; retired kinds stay in place with an __OBSOLETE_ prefix so that live members
 * keep their implicit numeric values.
 */
namespace Game
{
	public enum BonusType
	{
		__OBSOLETE_LevelUpMetal,
		__OBSOLETE_LevelUpMushroom,
		__OBSOLETE_LevelUpStone,
		__OBSOLETE_LevelUpWater,
		__OBSOLETE_GenesisMetal,
		__OBSOLETE_GenesisMushroom,
		__OBSOLETE_GenesisStone,
		__OBSOLETE_GenesisWater,
		__OBSOLETE_CollectionMetal,
		__OBSOLETE_CollectionMushroom,
		__OBSOLETE_CollectionStone,
		__OBSOLETE_CollectionWater,
		__OBSOLETE_CollectionMetalTop,
		__OBSOLETE_CollectionMushroomTop,
		__OBSOLETE_CollectionStoneTop,
		__OBSOLETE_CollectionWaterTop,
		/// <summary>
		/// The sixteen retired entries above take values 0 to 15, so ScoreX2Step2 is 16 and
		/// LevelUpAll is 33; removing any entry shifts every later value.
		/// </summary>
		ScoreX2Step2,
		ScoreX3Step3,
		ScoreX5Step3,
		__OBSOLETE_LevelByStep,
		__OBSOLETE_BombCollect,
		__OBSOLETE_RemoveElement,
		__OBSOLETE_RemoveBomb,
		RemoveCloud,
		__OBSOLETE_RemoveGround,
		__OBSOLETE_RemoveLock,
		__OBSOLETE_RemoveChain,
		RemoveAllObstacles,
		__OBSOLETE_StepPlus5,
		__OBSOLETE_StepPlus3,
		StepPlus1,
		__OBSOLETE_Dynamite,
		BombCross,
		LevelUpAll
	}
}
