/*
 * Multilevel stone goal. It shares the stone description key and the TargetStone prefab with the
 * plain stone goal and differs only in type.
 */
using UnityEngine;

namespace MatchGame {
    public class MultiStoneTarget : TargetBase
    {
        public MultiStoneTarget(int quantity) : base(quantity)
        {
            m_type = Type.MultilevelStone;
            m_quantity = new SecureInt(quantity);
            m_descriptionSmall = "match3.targets.descriptions.stone.small";

            targetPref = Resources.Load<GameObject>("TargetPref/TargetStone");
        }
    }
}
