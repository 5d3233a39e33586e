/*
 * Citizen identifiers, most with implicit values.
 */
namespace Quests
{
	public enum CitizenName
	{
		Bernardo,
		WarehouseKeeper,
		SapphireMaster,
		DanyTheHelper,
		RubyMaster,
		Creature,
		Scientist,
		GoldMaster,
		EmeraldMaster,
		Astrologer,
		/// <summary>
		/// The explicit 11 skips value 10; None then lands at 20, so the zero default is Bernardo,
		/// not None.
		/// </summary>
		Collector = 11,
		GirlAssistant,
		Councillor,
		Goddess,
		Miller,
		Warlock,
		Architect,
		Librarian,
		Fisher,
		None,
		Sculptor,
		MarketManager,
		Jeweler,
		Inventor,
		Fish,
		WaterMaster,
		Rector,
		Professor,
		Watchmaker,
		Beekeeper,
		Gardener,
		GreenWalker1,
		GreenWalker2,
		GreenWalker3
	}
}
