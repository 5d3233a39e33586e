/*
 * Balloon goal: sets the target type, the required quantity and a description key, and loads the
 * balloon target prefab from Resources.
 */
using UnityEngine;

namespace MatchGame {
    public class BalloonTarget : TargetBase
    {
        public BalloonTarget(int quantity) : base(quantity)
        {
            m_type = Type.Balloon;
            m_quantity = new SecureInt(quantity);
            m_descriptionSmall = "match3.targets.descriptions.balloon.small";

            targetPref = Resources.Load<GameObject>("TargetPref/TargetBalloon");
        }
    }
}
