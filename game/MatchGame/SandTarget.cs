/*
 * Sand goal: sets type Sand, the required count and its description key, and loads the sand target
 * prefab from Resources.
 */
using UnityEngine;

namespace MatchGame {
    public class SandTarget : TargetBase
    {
        public SandTarget(int quantity) : base(quantity)
        {
            m_type = Type.Sand;
            m_quantity = new SecureInt(quantity);
            m_descriptionSmall = "match3.targets.descriptions.sand.small";

            targetPref = Resources.Load<GameObject>("TargetPref/TargetSand");
        }
    }
}
