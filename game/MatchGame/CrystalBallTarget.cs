/*
 * Crystal ball goal: sets type CrystalBall, the required count and its description key, and loads
 * the TargetCrystalball prefab from Resources.
 */
using UnityEngine;

namespace MatchGame {
    public class CrystalBallTarget : TargetBase
    {
        public CrystalBallTarget(int quantity) : base(quantity)
        {
            m_type = Type.CrystalBall;
            m_quantity = new SecureInt(quantity);
            m_descriptionSmall = "match3.targets.descriptions.crystalballTarget.small";

            targetPref = Resources.Load<GameObject>("TargetPref/TargetCrystalball");
        }
    }
}
