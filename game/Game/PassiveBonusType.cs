/*
 * Passive bonus kinds; entries from value 7 on are retired but kept, so the seven live members
 * hold values 0 to 6.
 */
namespace Game
{
	public enum PassiveBonusType
	{
		StepPlus,
		ScoreMultiply,
		LessGrounds,
		TimePlus,
		Mining,
		NegativeElementsScore,
		Glow6X,
		__OBSOLETE_LevelUp2,
		__OBSOLETE_ComboStepBonus,
		__OBSOLETE_LessLocks,
		__OBSOLETE_LessClouds,
		__OBSOLETE_LessChains,
		__OBSOLETE_LessBombs,
		__OBSOLETE_TopCombo2Metal,
		__OBSOLETE_TopCombo2Water,
		__OBSOLETE_TopCombo2Stone,
		__OBSOLETE_TopCombo2Mushroom
	}
}
