using System;
using System.Collections;

// Rewards for watching an ad (the "default-Adssettings" config, read by GameAdsConfig): each item
// names its reward by ID, pays count of one currency and shows a sprite.
public class AdsSettigns
{
    [Serializable]
    public class Item
    {
        public string ID;
        public string SpriteID;
        public Game.Currency.CurrencyType CurrencyType;
        public SafeInt countS;

        // Keys must match ToHashtable; every key is required. The currency is its name or number.
        public void SetHashtable(Hashtable ht)
        {
            ID = ht["id"].ToString();
            SpriteID = ht["sprite"].ToString();
            string currency = ht["currency"].ToString();
            int number;
            CurrencyType = int.TryParse(currency, out number)
                ? (Game.Currency.CurrencyType)number
                : (Game.Currency.CurrencyType)Enum.Parse(typeof(Game.Currency.CurrencyType), currency, true);
            countS = new SafeInt(int.Parse(ht["count"].ToString()));
        }

        public Hashtable ToHashtable()
        {
            return new Hashtable
            {
                ["id"] = ID,
                ["sprite"] = SpriteID,
                ["currency"] = CurrencyType.ToString(),
                ["count"] = countS.Val,
            };
        }
    }
}
