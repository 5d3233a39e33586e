/*
 * Teleports the lily, and the element riding on it, to a new local position. The element's elastic
 * movement is halted first. Both objects are then scaled from one to zero over 0.15 seconds, moved
 * to the destination while invisible, and scaled back up over 0.15 seconds, with the element's
 * elastic movement restarted at the destination. The show tween's completion notifies the task
 * manager. Both tween keys include the task ID, so portal tasks running at the same time do not
 * cancel each other.
 */
using DigitalRuby.Tween;
using UnityEngine;

namespace MatchGame
{
    public class PortalTransporterTask : TaskBase
    {
        readonly GameObject _lily;
        readonly GameElementBaseView _element;
        readonly Vector3 _position;

        public PortalTransporterTask(GameObject lily, GameElementBaseView element, Vector2 position)
        {
            _lily = lily;
            _element = element;
            _position = position;
        }

        public override void Run()
        {
            if(m_taskOnPause)
                return;

            if (_element != null)
                _element.StopElasticMove(true);

            HideElement();
        }

        private void HideElement()
        {
            _lily.Tween($"PortalTransporterHide_{ID}", Vector2.one, Vector2.zero, 0.15f, TweenScaleFunctions.Linear, t =>
                {
                    _lily.transform.localScale = t.CurrentValue;

                    if(_element != null)
                        _element.transform.localScale = t.CurrentValue;
                },
                t =>
                {
                    ShowElement();
                });
        }

        private void ShowElement()
        {
            // The jump happens at scale zero, so the move itself is never visible.
            _lily.transform.localPosition = _position;

            if (_element != null)
            {
                _element.transform.localPosition = _position;
                _element.StartElasticMove();
            }

            // This tween's completion is the only point where Run's path reports the task as done.
            _lily.Tween($"PortalTransporterShow_{ID}", Vector2.zero, Vector2.one, 0.15f, TweenScaleFunctions.Linear, t =>
                {
                    _lily.transform.localScale = t.CurrentValue;

                    if(_element != null)
                        _element.transform.localScale = t.CurrentValue;
                },
                t =>
                {
                    GameControllerBase.TaskManager.NotifyForCompletedTask(this);
                });
        }

        public override void ForceStop()
        {
            // Finishing both tweens in turn and then forcing the end state leaves the objects at
            // the target position whichever phase was running. The hide goes first, since
            // finishing it starts the show.
            TweenFactory.RemoveTweenKey($"PortalTransporterHide_{ID}", TweenStopBehavior.Complete);
            TweenFactory.RemoveTweenKey($"PortalTransporterShow_{ID}", TweenStopBehavior.Complete);

            _lily.transform.localPosition = _position;

            if (_element != null)
            {
                _element.transform.localPosition = _position;
                _element.StartElasticMove();
            }
            
            GameControllerBase.TaskManager.NotifyForCompletedTask(this);
        }
    }
}
