/*
 * Light star goal: sets type LightStar, the required quantity and its description key, and loads
 * the TargetLightstar prefab from Resources.
 */
using UnityEngine;

namespace MatchGame {
    public class LightStarTarget: TargetBase
    {
        public LightStarTarget(int quantity) : base(quantity)
        {
            m_type = Type.LightStar;
            m_quantity = new SecureInt(quantity);
            m_descriptionSmall = "match3.targets.descriptions.lightstar.small";

            targetPref = Resources.Load<GameObject>("TargetPref/TargetLightstar");
        }
    }
}
