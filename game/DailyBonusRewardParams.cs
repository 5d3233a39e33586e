/*
 * Hides the bubble image too, but only when the base Hide reports the reward as hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusRewardParams : RewardParams
{
    [SerializeField]
    protected Image m_Bubble;

    public override bool Hide(bool hideAmount)
    {
        var isHidden = base.Hide(hideAmount);

        if (isHidden)
            m_Bubble.enabled = false;

        return isHidden;
    }
}
