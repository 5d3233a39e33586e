/*
 * Achievement levels ordered from None, which is zero and the default, through Three.
 */
namespace Game.Windows.UnityGui.Achievements
{
	public enum AchievementLevel
	{
		None,
		First,
		Second,
		Three
	}
}
