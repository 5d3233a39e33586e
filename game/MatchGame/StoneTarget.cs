/*
 * Stone goal: sets type Stone, the required count and the stone description key, and loads the
 * TargetStone prefab from Resources.
 */
using UnityEngine;

namespace MatchGame {
    public class StoneTarget : TargetBase
    {
        public StoneTarget(int quantity) : base(quantity)
        {
            m_type = Type.Stone;
            m_quantity = new SecureInt(quantity);
            m_descriptionSmall = "match3.targets.descriptions.stone.small";

            targetPref = Resources.Load<GameObject>("TargetPref/TargetStone");
        }
    }
}
