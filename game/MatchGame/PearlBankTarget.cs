/*
 * Pearl bank goal: sets type PearlBank, the required count and its description key, and loads the
 * TargetPearlBank prefab from Resources.
 */
using UnityEngine;

namespace MatchGame
{
    public class PearlBankTarget : TargetBase
    {
        public PearlBankTarget(int quantity) : base(quantity)
        {
            m_type = Type.PearlBank;
            m_quantity = new SecureInt(quantity);
            m_descriptionSmall = "match3.targets.descriptions.pearlBankTarget.small";

            targetPref = Resources.Load<GameObject>("TargetPref/TargetPearlBank");
        }
    }
}
