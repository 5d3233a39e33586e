/*
 * Explosion effect kinds: four sizes, two line directions, four gun directions and a gift.
 */
namespace MatchGame
{
	public enum ExplosionEffectType
	{
		Small, 
		Medium, 
		Big,
		ExtraBig, 
		
		Horizontal,
		Vertical,

		GunRight,
		GunLeft,
		GunTop,
		GunBottom,
		
		Gift
	}
}
