/*
 * Gift goal: sets type Gift, the required count and its description key, and loads the gift target
 * prefab from Resources.
 */
using UnityEngine;

namespace MatchGame {
    public class GiftTarget : TargetBase
    {
        public GiftTarget(int quantity) : base(quantity)
        {
            m_type = Type.Gift;
            m_quantity = new SecureInt(quantity);
            m_descriptionSmall = "match3.targets.descriptions.Gift.small";

            targetPref = Resources.Load<GameObject>("TargetPref/TargetGift");
        }
    }
}
