/*
 * Diamond goal: sets type Diamond, the required count and its small-description key, and loads the
 * diamond target prefab from Resources.
 */
using UnityEngine;

namespace MatchGame {
    public class DiamondTarget : TargetBase
    {
        public DiamondTarget(int quantity) : base(quantity)
        {
            m_type = Type.Diamond;
            m_quantity = new SecureInt(quantity);
            m_descriptionSmall = "match3.targets.descriptions.diamond.small";

            targetPref = Resources.Load<GameObject>("TargetPref/TargetDiamond");
        }
    }
}
