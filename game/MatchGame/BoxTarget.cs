/*
 * Box goal: stores type Box, the required count and a localization key, and loads the box target
 * prefab from Resources.
 */
using UnityEngine;

namespace MatchGame {
    public class BoxTarget : TargetBase
    {
        public BoxTarget(int quantity) : base(quantity)
        {
            m_type = Type.Box;
            m_quantity = new SecureInt(quantity);
            m_descriptionSmall = "match3.targets.descriptions.box.small";

            targetPref = Resources.Load<GameObject>("TargetPref/TargetBox");
        }
    }
}
