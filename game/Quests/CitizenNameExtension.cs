/*
 * Returns citizen names in the fixed order this class gives for the plot.
 */
namespace Quests
{
    public static class CitizenNameExtension
    {
        public static CitizenName[] GetCitizenNamesInPlotOrder()
        {
            // A fresh array is built on every call, so callers may reorder or overwrite it freely;
            // the blank lines split the 23 names into groups of 9, 10 and 4, which the array
            // itself does not record.
            return new[]
            {
                CitizenName.Goddess,
                CitizenName.Councillor,
                CitizenName.GirlAssistant,
                CitizenName.Bernardo,
                CitizenName.Librarian,
                CitizenName.DanyTheHelper,
                CitizenName.Miller,
                CitizenName.WarehouseKeeper,
                CitizenName.Scientist,

                CitizenName.Collector,
                CitizenName.EmeraldMaster,
                CitizenName.Sculptor,
                CitizenName.GoldMaster,
                CitizenName.MarketManager,
                CitizenName.Jeweler,
                CitizenName.Architect,
                CitizenName.Fisher,
                CitizenName.Inventor,
                CitizenName.Fish,

                CitizenName.WaterMaster,
                CitizenName.Rector,
                CitizenName.Professor,
                CitizenName.Watchmaker
            };
        }
    }
}
