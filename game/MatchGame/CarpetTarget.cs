/*
 * Carpet goal: sets type Carpet, the required count and its small-description key, and loads the
 * carpet target prefab from Resources.
 */
using UnityEngine;

namespace MatchGame {
    public class CarpetTarget : TargetBase
    {
        public CarpetTarget(int quantity) : base(quantity)
        {
            m_type = Type.Carpet;
            m_quantity = new SecureInt(quantity);
            m_descriptionSmall = "match3.targets.descriptions.carpet.small";

            targetPref = Resources.Load<GameObject>("TargetPref/TargetCarpet");
        }
    }
}
