/*
 * Holds fixed tuning numbers: the energy cost, step costs per purchase, the size of step and time
 * top-ups, the life cap and restore time, an alert delay and a cloud offset.
 */
using UnityEngine;

namespace Game
{
    public static class GameConfig //Kod: Değişebilecek değerler burada
    {
        public static readonly int m_oneRestoringEnergyCost = 18;
        /// <summary>
        /// A step costs more with each purchase: 18 for the first, 24 for the second, and 40 for
        /// the third and every later one.
        /// </summary>
        public static readonly int m_oneStepCostFirstPurchase = 18;
        public static readonly int m_oneStepCostSecondPurchase = 24;
        public static readonly int m_oneStepCostThirdAndFurtherPurchase = 40;
        public static readonly int m_additionStepsAmount = 5;
        public static readonly int m_additionSecondsAmount = 20;
        public static readonly int MaxLifeCount = 5;
        public static readonly int LifeRestoreTime = 1500;
        public static readonly float AlertDelay = .7f;

        public static readonly Vector2 CloudsOutOffsetPosition = new Vector2(0, 0);
    }
}
