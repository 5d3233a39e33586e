/*
 * Dialog categories; None is zero, so an unset DialogType field reads as None.
 */
namespace Game.Windows.UnityGui
{
	public enum DialogType
	{
		None,
		PlayLine,
		Console,
		Event,
		Tutorial,
		CutScene,
		Finisher
	}
}
