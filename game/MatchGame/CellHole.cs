using DG.Tweening;
using UnityEngine;

namespace MatchGame
{
    /// <summary>
    /// Скриптовая дырка под камни
    /// </summary>
    public class CellHole : CellBase
    {
        public CellHole()
        {
            // Without this the cell would report None and IsHole would be false.
            m_type = CellBase.CellType.Hole;
        }
    }
}
