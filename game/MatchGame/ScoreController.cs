/*
 * Keeps the level score in a SecureInt and reports changes to the UI. Counting is switched on or
 * off by the tutorial controller in Init.
 */
using UnityEngine;

namespace MatchGame
{
    public class ScoreController : MonoBehaviour
    {
        private SecureInt m_points;
        private bool m_isNeedCalculatePoint;

        public int Points
        {
            get => m_points.GetValue();
            // Assigning adds value to the total rather than replacing it. With 10 points, Points =
            // 5 sends 10 and 15 to the UI and stores 15. While counting is off, the assignment is
            // ignored.
            set
            {
                if (m_isNeedCalculatePoint)
                {
                    UiController.Instance.UpdatePoints(m_points.GetValue(), m_points.GetValue() + value);
                    m_points = new SecureInt(m_points.GetValue() + value);
                }
            }
        }

        public void Init()
        {
            m_isNeedCalculatePoint = GameControllerBase.TutorialController.IsCalculatePoints();
            m_points = new SecureInt(0);
            Points = m_points.GetValue();
        }

        public void Clear()
        {
            m_points = new SecureInt(0);
            // Counting stays off until the next Init.
            m_isNeedCalculatePoint = false;
        }
    }
}
