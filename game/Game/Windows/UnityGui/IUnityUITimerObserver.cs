/*
 * Timer contracts: observers register and drop subjects and notify them, and each subject takes a
 * time in seconds through UpdateTimer.
 */
namespace Game.Windows.UnityGui
{
	public interface ITimerObserver
	{
		void Subscribe(ITimerObserverSubject subject);
		bool Unsubscribe(ITimerObserverSubject subject);
		void Notify();
	}

	public interface ITimerObserverSubject
	{
		void UpdateTimer(int seconds);
	}
}
