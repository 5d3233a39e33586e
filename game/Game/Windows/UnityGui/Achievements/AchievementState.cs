/*
 * Whether an achievement is still in progress or complete; InProgress is the default.
 */
namespace Game.Windows.UnityGui.Achievements
{
	public enum AchievementState
	{
		InProgress,
		Complete
	}
}
