/*
 * Bear goal: records the target type, the required count and a small-description key, then loads
 * its prefab from Resources.
 */
using UnityEngine;
namespace MatchGame {

    public class BearTarget : TargetBase
    {
        public BearTarget(int quantity) : base(quantity)
        {
            m_type = Type.Bear;
            m_quantity = new SecureInt(quantity);
            m_descriptionSmall = "match3.targets.descriptions.bear.small";

            targetPref = Resources.Load<GameObject>("TargetPref/TargetBear");
        }
    }
}
