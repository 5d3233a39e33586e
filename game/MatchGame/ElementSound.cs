/*
 * Contract for an element that can play its music.
 */
namespace MatchGame
{
	public interface ElementSound
	{
		void PlayMusic();
	}
}
