/*
 * Lamp grades, ordered from the start grade through the third.
 */
namespace MatchGame
{
	public enum LampGrades
	{
		StartGrade,
		
		FirstGrade,
		
		SecondGrade,

		ThirdGrade
	}
}
