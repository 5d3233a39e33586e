/*
 * Resource codes whose tens digit picks the family (1 Metal, 2 Mushroom, 3 Water, 4 Stone) and
 * whose units digit is the numbered variant; zero has no name.
 */
namespace Game
{
	public enum ResourceType
	{
		Metal1 = 11,
		Metal2 = 12,
		Metal3 = 13,
		Metal4 = 14,
		Metal5 = 15,
		Metal6 = 16,
		Mushroom1 = 21,
		Mushroom2 = 22,
		Mushroom3 = 23,
		Mushroom4 = 24,
		Mushroom5 = 25,
		Mushroom6 = 26,
		Water1 = 31,
		Water2 = 32,
		Water3 = 33,
		Water4 = 34,
		Water5 = 35,
		Water6 = 36,
		Stone1 = 41,
		Stone2 = 42,
		Stone3 = 43,
		Stone4 = 44,
		Stone5 = 45,
		Stone6 = 46
	}
}
