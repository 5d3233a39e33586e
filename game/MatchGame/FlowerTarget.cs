/*
 * Flower goal: sets type Flower, the required count and its small-description key, and loads the
 * flower target prefab from Resources.
 */
using UnityEngine;

namespace MatchGame
{
    public class FlowerTarget : TargetBase
    {
        public FlowerTarget(int quantity) : base(quantity)
        {
            m_type = Type.Flower;
            m_quantity = new SecureInt(quantity);
            m_descriptionSmall = "match3.targets.descriptions.flower.small";

            targetPref = Resources.Load<GameObject>("TargetPref/TargetFlower");
        }
    }
}
