/*
 * Weight goal: sets type Weight, the required count and its description key, and loads the weight
 * target prefab from Resources.
 */
using UnityEngine;

namespace MatchGame {
    public class WeightTarget : TargetBase
    {
        public WeightTarget(int quantity) : base(quantity)
        {
            m_type = Type.Weight;
            m_quantity = new SecureInt(quantity);
            m_descriptionSmall = "match3.targets.descriptions.weight.small";

            targetPref = Resources.Load<GameObject>("TargetPref/TargetWeight");
        }
    }
}
