/*
 * Holds a reward building's settings and turns them into, and back from, a Hashtable. The keys are
 * lowercase except "m_dropScroll", and Position is split into two float keys.
 */
using System.Collections;
using UnityEngine;

namespace Quests
{
    public class BuildingDescription
    {
        public string Id = string.Empty;
        public int Level = 1;
        public bool m_dropScroll;
        public Vector2 Position = Vector2.zero;

        public bool IsUpgrade = false;

        public int Count = 0;
        public int PremiumCoinsCount = 0;

        public Hashtable ToHashtable()
        {
            var values = new Hashtable()
            {
                {"id", Id},
                {"level", Level},
                {"count", Count},
                {"positionX", Position.x},
                {"positionY", Position.y},
                {"isupgrade", IsUpgrade},
                {"m_dropScroll", m_dropScroll},
                {"premiumCoinsCount", PremiumCoinsCount},
            };

            return values;
        }

        /// <summary>
        /// "id" is required, because a missing key yields null and ToString then throws. Every
        /// other key is optional and leaves the current value unchanged. Values are parsed from
        /// their string form, so a number stored either boxed or as text reads back the same way.
        /// </summary>
        public void SetHashtable(Hashtable ht)
        {
            Id = ht["id"].ToString();
            if (ht.ContainsKey("level"))
            {
                Level = int.Parse(ht["level"].ToString());
            }
            if (ht.ContainsKey("m_dropScroll"))
            {
                m_dropScroll = bool.Parse(ht["m_dropScroll"].ToString());
            }
            if (ht.ContainsKey("positionX"))
            {
                Position.x = float.Parse(ht["positionX"].ToString());
            }
            if (ht.ContainsKey("positionY"))
            {
                Position.y = float.Parse(ht["positionY"].ToString());
            }
            if (ht.ContainsKey("count"))
            {
                Count = int.Parse(ht["count"].ToString());
            }
            if (ht.ContainsKey("isupgrade"))
            {
                IsUpgrade = bool.Parse(ht["isupgrade"].ToString());
            }
            if (ht.ContainsKey("premiumCoinsCount"))
            {
                PremiumCoinsCount = int.Parse(ht["premiumCoinsCount"].ToString());
            }
        }
    }
}
