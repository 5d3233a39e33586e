/*
 * Keeps a light star view and the element view it belongs to; Initialize sets both together.
 */
namespace MatchGame
{
    public class LightStarModel
    {
        private GameElementBaseView m_elementView;
        private LightStarView m_view;

        public void Initialize(LightStarView view, GameElementBaseView elementView)
        {
            m_view = view;
            m_elementView = elementView;
        }
    }
}
