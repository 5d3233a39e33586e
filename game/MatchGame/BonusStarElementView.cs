using UnityEngine;
using DG.Tweening;

namespace MatchGame
{
    /// <summary>
    /// Вид звезды в бонусе
    /// </summary>
    public class BonusStarElementView : GameElementBaseView
    {
        /// <summary>
        /// Локальный эффект вращения бесконечной
        /// </summary>
        [HideInInspector]
        public RotateEffect m_InfiniteRorateEffect;
    }
}
