/*
 * Places the lily and the optional element at the destination local position instantly, then
 * notifies the task manager. Run does this unless the task is paused, and ForceStop does it
 * unconditionally.
 */
using DigitalRuby.Tween;
using UnityEngine;

namespace MatchGame
{
    public class MoveTransporterTask : TaskBase
    {
        readonly GameObject _lily;
        readonly GameElementBaseView _element;
        readonly Vector3 _position;
        
        public MoveTransporterTask(GameObject lily, GameElementBaseView element, Vector2 position)
        {
            
            _lily = lily;
            _element = element;
            // Converting the Vector2 destination to the Vector3 field sets z to 0, so each
            // placement puts the local z at 0.
            _position = position;
        }

        public override void Run()
        {
            if(m_taskOnPause)
                return;

            _lily.transform.localPosition = _position;

            if(_element != null)
                _element.transform.localPosition = _position;
            
            GameControllerBase.TaskManager.NotifyForCompletedTask(this);
        }

        public override void ForceStop()
        {
            _lily.transform.localPosition = _position;

            if(_element != null)
                _element.transform.localPosition = _position;
            
            GameControllerBase.TaskManager.NotifyForCompletedTask(this);
        }
    }
}
