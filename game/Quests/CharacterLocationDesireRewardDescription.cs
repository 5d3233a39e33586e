/*
 * Holds the reward contents of a character location desire as counts, with a prize place for each
 * reward, and converts them three ways. ToHashtable writes every field under a string key and
 * SetHashtable reads the same keys back. GetChestRewards copies the values into a
 * ChestRewardSettings. Both hashtable methods spell out the key names, so renaming a key in one
 * must be matched in the other.
 */
namespace Quests
{
    using System.Collections;
    using Game.Windows.UnityGui;

    /// <summary>
    /// Being a struct, every assignment copies all fields, so calling SetHashtable on a copy, such
    /// as one returned by a property getter, leaves the original unchanged.
    /// </summary>
    public struct CharacterLocationDesireRewardDescription : IRewards
    {
        /// <summary>
        /// Each count field pairs with a *PrizePlace property, and each of the two gets its own
        /// key, e.g. PremiumCurrencyCount goes under "coins" and PremiumCurrencyPrizePlace under
        /// "coinsPlace".
        /// </summary>
        public int PremiumCurrencyCount;
        public int GameCurrencyCount;
        public int PrestigeCount;
        public int IntroFirstBonusCount;
        public int IntroSecondBonusCount;
        public int IntroThirdBonusCount;
        public int InMatchBonusCount;
        /// <summary>
        /// Zero means no unlimited-lives reward, and GetChestRewards then leaves all lives fields
        /// of the settings untouched.
        /// </summary>
        public int UnlimitedLifesTime;
        /// <summary>
        /// Kept as a string rather than a count; GetChestRewards passes it on as the chest's Builds
        /// value.
        /// </summary>
        public string Decoration;
        public string ChestTitle;
        public int DecorationPrizePlace { get; set; }
        public int PrestigePrizePlace { get; set; }
        public int LifesPrizePlace { get; set; }
        public int InMatchBonusPrizePlace { get; set; }
        public int IntroThirdBonusPrizePlace { get; set; }
        public int IntroSecondBonusPrizePlace { get; set; }
        public int IntroFirstBonusPrizePlace { get; set; }
        public int GameCurrencyPrizePlace { get; set; }
        public int PremiumCurrencyPrizePlace { get; set; }

        /// <summary>
        /// Puts every field into a new table, zero counts and null strings included, so the result
        /// always holds all nineteen keys.
        /// </summary>
        public Hashtable ToHashtable()
        {
            return new Hashtable {
                {"coins", PremiumCurrencyCount},
                {"coinsPlace", PremiumCurrencyPrizePlace},
                {"dust", GameCurrencyCount},
                {"dustPlace", GameCurrencyPrizePlace},
                {"prestige", PrestigeCount},
                {"prestigePlace", PrestigePrizePlace},
                {"infLifesTime", UnlimitedLifesTime},
                {"infLifesTimePlace", LifesPrizePlace},
                {"IntroThirdBonusCount", IntroThirdBonusCount},
                {"IntroThirdBonusPlace", IntroThirdBonusPrizePlace},
                {"IntroFirstBonusCount", IntroFirstBonusCount},
                {"IntroFirstBonusPlace", IntroFirstBonusPrizePlace},
                {"IntroSecondBonusCount", IntroSecondBonusCount},
                {"IntroSecondBonusPlace", IntroSecondBonusPrizePlace},
                {"InMatchBonusCount", InMatchBonusCount},
                {"InMatchBonusPlace", InMatchBonusPrizePlace},
                {"decoration", Decoration},
                {"decorationPlace", DecorationPrizePlace},
                {"ChestTitle",ChestTitle}
            };
        }

        /// <summary>
        /// Changes only the fields whose keys are present, so a partial table leaves the rest at
        /// their current values. Each value is turned into text and then parsed, so boxed ints and
        /// numeric strings are both accepted. Text that is not an integer makes int.Parse throw
        /// FormatException, and a null value under any key but ChestTitle throws when ToString is
        /// called on it.
        /// </summary>
        public void SetHashtable(Hashtable ht)
        {
            if (ht.ContainsKey("coins"))
            {
                // Example: 25 or "25" under "coins" both give PremiumCurrencyCount = 25, while
                // "25.0" throws.
                this.PremiumCurrencyCount = int.Parse(ht["coins"].ToString());
            }
            if (ht.ContainsKey("coinsPlace"))
            {
                this.PremiumCurrencyPrizePlace = int.Parse(ht["coinsPlace"].ToString());
            }
            if (ht.ContainsKey("dust"))
            {
                this.GameCurrencyCount = int.Parse(ht["dust"].ToString());
            }
            if (ht.ContainsKey("dustPlace"))
            {
                this.GameCurrencyPrizePlace = int.Parse(ht["dustPlace"].ToString());
            }
            if (ht.ContainsKey("prestige"))
            {
                this.PrestigeCount = int.Parse(ht["prestige"].ToString());
            }
            if (ht.ContainsKey("prestigePlace"))
            {
                this.PrestigePrizePlace = int.Parse(ht["prestigePlace"].ToString());
            }
            if (ht.ContainsKey("infLifesTime"))
            {
                this.UnlimitedLifesTime = int.Parse(ht["infLifesTime"].ToString());
            }
            if (ht.ContainsKey("infLifesTimePlace"))
            {
                this.LifesPrizePlace = int.Parse(ht["infLifesTimePlace"].ToString());
            }
            if (ht.ContainsKey("IntroFirstBonusCount"))
            {
                this.IntroFirstBonusCount = int.Parse(ht["IntroFirstBonusCount"].ToString());
            }
            if (ht.ContainsKey("IntroFirstBonusPlace"))
            {
                this.IntroFirstBonusPrizePlace = int.Parse(ht["IntroFirstBonusPlace"].ToString());
            }
            if (ht.ContainsKey("IntroSecondBonusCount"))
            {
                this.IntroSecondBonusCount = int.Parse(ht["IntroSecondBonusCount"].ToString());
            }
            if (ht.ContainsKey("IntroSecondBonusPlace"))
            {
                this.IntroSecondBonusPrizePlace = int.Parse(ht["IntroSecondBonusPlace"].ToString());
            }
            if (ht.ContainsKey("IntroThirdBonusCount"))
            {
                this.IntroThirdBonusCount = int.Parse(ht["IntroThirdBonusCount"].ToString());
            }
            if (ht.ContainsKey("IntroThirdBonusPlace"))
            {
                this.IntroThirdBonusPrizePlace = int.Parse(ht["IntroThirdBonusPlace"].ToString());
            }
            if (ht.ContainsKey("InMatchBonusCount"))
            {
                this.InMatchBonusCount = int.Parse(ht["InMatchBonusCount"].ToString());
            }
            if (ht.ContainsKey("InMatchBonusPlace"))
            {
                this.InMatchBonusPrizePlace = int.Parse(ht["InMatchBonusPlace"].ToString());
            }
            if (ht.ContainsKey("decoration"))
            {
                this.Decoration = ht["decoration"].ToString();
            }
            if (ht.ContainsKey("decorationPlace"))
            {
                this.DecorationPrizePlace = int.Parse(ht["decorationPlace"].ToString());
            }
            // Only ChestTitle is checked for null, and a null value becomes an empty string
            // instead of throwing.
            if (ht.ContainsKey("ChestTitle"))
            {
                if (ht["ChestTitle"] != null)
                {
                    this.ChestTitle = ht["ChestTitle"].ToString();
                }
                else
                {
                    this.ChestTitle = string.Empty;
                }
            }
        }

        /// <summary>
        /// Copies each count and its place into a new settings object; Decoration and its place go
        /// to Builds and ScrollPrizePlace.
        /// </summary>
        public ChestRewardSettings GetChestRewards()
        {
            var chestSettings = new ChestRewardSettings();
            chestSettings.Title = this.ChestTitle;
            chestSettings.PremiumCurrencyCount = this.PremiumCurrencyCount;
            chestSettings.PremiumCurrencyPrizePlace = this.PremiumCurrencyPrizePlace;
            chestSettings.GameCurrencyCount = this.GameCurrencyCount;
            chestSettings.GameCurrencyPrizePlace = this.GameCurrencyPrizePlace;
            chestSettings.Prestige = this.PrestigeCount;
            chestSettings.PrestigePrizePlace = this.PrestigePrizePlace;
            chestSettings.IntroFirstBonusCount = this.IntroFirstBonusCount;
            chestSettings.IntroFirstBonusPrizePlace = this.IntroFirstBonusPrizePlace;
            chestSettings.IntroSecondBonusCount = this.IntroSecondBonusCount;
            chestSettings.IntroSecondBonusPrizePlace = this.IntroSecondBonusPrizePlace;
            chestSettings.IntroThirdBonusCount = this.IntroThirdBonusCount;
            chestSettings.IntroThirdBonusPrizePlace = this.IntroThirdBonusPrizePlace;
            chestSettings.InMatchBonusCount = this.InMatchBonusCount;
            chestSettings.InMatchBonusPrizePlace = this.InMatchBonusPrizePlace;
            chestSettings.Builds = this.Decoration;
            chestSettings.ScrollPrizePlace = this.DecorationPrizePlace;

            // With no unlimited-lives time the settings are returned without lives fields.
            // Otherwise LifesCount is set to -1 along with the time and place, e.g.
            // UnlimitedLifesTime 30 gives LifesCount -1 and UnlimitedLifesTime 30.
            if (this.UnlimitedLifesTime == 0) return chestSettings;
            chestSettings.LifesCount = -1;
            chestSettings.UnlimitedLifesTime = this.UnlimitedLifesTime;
            chestSettings.LifesPrizePlace = this.LifesPrizePlace;
            return chestSettings;
        }
    }
}
