/*
 * Plays a star-dust flight between the panel star and a field position, bouncing a receive effect
 * on the panel star. Completion is reported when the dust effect ends.
 */
using DigitalRuby.Tween;
using UnityEngine;

namespace MatchGame
{
    public class FlySmallStarToBonusStar : TaskBase
    {
        GameObject m_StarOnPanel;
        RectTransform m_startPosition;
        private string m_tweenName;
        
        public FlySmallStarToBonusStar(GameObject starOnPanel, RectTransform startPosition)
        {
            m_StarOnPanel = starOnPanel;
            m_tweenName = $"PlaceStarBonusOnField_{ID}";
            m_startPosition = startPosition;
        }

        public override void ForceStop()
        {
            if (!string.IsNullOrEmpty(m_tweenName))
                TweenFactory.RemoveTweenKey(m_tweenName, TweenStopBehavior.Complete);
        }

        public override void Run()
        {
            // A paused task returns without moving; Run must be called again.
            if (IsTaskOnPause)
                return;

            Move();
        }

        private void Move()
        {
            var effectsManager = GameControllerBase.EffectManager;
            
            var starOnPanelRect = m_StarOnPanel.transform as RectTransform;
            // This flag guards the dust callbacks: while a receive bounce plays, further callbacks
            // are ignored. It is cleared when that bounce completes, so a later callback can start
            // another.
            var receive = false;

            effectsManager.GetEffect<DustFlyEffect>("DustFlyEffect-StarDust")
                .Configuration(() =>
                {
                    if (!receive)
                    {
                        receive = true;
                        effectsManager.GetEffect<ReceiveEffect>("ReceiveEffect-Star")
                            .Configuration(new[] { starOnPanelRect }).Play(null, () =>
                            {
                                receive = false;
                            });
                    }
                }, starOnPanelRect.position, m_startPosition.position)
                .Play(null, () =>
                {
                    // OnTaskCompleted is raised before the task manager is notified.
                    if (OnTaskCompleted != null)
                        OnTaskCompleted();
                    GameControllerBase.TaskManager.NotifyForCompletedTask(this);
                });
        }
    }
}
