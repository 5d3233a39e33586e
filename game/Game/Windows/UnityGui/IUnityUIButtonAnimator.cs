/*
 * Show and hide contract for animated buttons; Hide's default of false is bound at each call made
 * through this interface type.
 */
namespace Game.Windows.UnityGui
{
	public interface IUnityUIButtonAnimator
	{
		void Show();

		void Hide(bool destroy = false);
	}
}
