/*
 * Gives other code a target transform for prizes and an effect root, which falls back to the prize
 * target when no separate effect position is assigned.
 */
using UnityEngine;

public class PrizeTarget : MonoBehaviour
{
    [SerializeField] private Transform prizeTarget;
    [SerializeField] private Transform EffectPos;

    public Transform GetPrizeTarget()
    {
        return prizeTarget;
    }

    public Transform GetEffectRoot()
    {
        if (EffectPos == null)
            return prizeTarget;
        return EffectPos;
    }
}
