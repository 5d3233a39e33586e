/*
 * Sends one pearl from a pearl bank to a target. Run completes the task and updates the target's
 * logic state at once. It then fires the bank's animation, lowers the bank's pearl count and flies
 * the pearl to the target. The target's view state updates when the flight ends.
 */
using System;
using UnityEngine;

namespace MatchGame
{
    public class FlyPearlTask : TaskBase
    {
        private FlyEffect _currentEffect;
        private readonly string _key;
        private readonly RectTransform _element;
        private readonly RectTransform _target;
        private readonly Animator _animatorPearlBank;
        private readonly GameElementPearlBankView _bankView;

        public FlyPearlTask(GameElementPearlBankView bankView, Animator animatorPearlBank, RectTransform target, RectTransform element, string key)
        {
            _bankView = bankView;
            _key = key;
            _element = element;
            _target = target;
            _animatorPearlBank = animatorPearlBank;
        }

        public override void Run()
        {
            if (m_taskOnPause == true)
            {
                return;
            }
            
            // Completion is flagged and reported before any animation, so everything below runs
            // after the task has finished.
            m_taskCompleted = true;
            GameControllerBase.TaskManager.NotifyForCompletedTask(this);
            
            GameControllerBase.TargetController.UpdateLogicStateTargets(_key);
            _element.gameObject.SetActive(true);

            // The bank's Animator controller must define this trigger for the animation to play.
            _animatorPearlBank.SetTrigger("FlyPearl");
            // The model count is lowered first, then the view is refreshed from it.
            _bankView.PearlBankModel.DownGradeViewCount();
            _bankView.UpdateViewPearlsCount();
            
            _currentEffect = GameControllerBase.EffectManager.GetEffect<FlyEffect>("FlyEffect-Pearl");
            _currentEffect.Configuration(targetRectTransform =>
            {
                GameControllerBase.EffectManager.GetEffect<ImageEffect>("ImageEffect-Element Receive")
                    .Configurate(new[] {targetRectTransform}).Play(null, () =>
                    {
                        // The pearl element is destroyed after the receive effect on the target
                        // finishes.
                        UnityEngine.Object.Destroy(_element.gameObject);
                    });
            }, _target.position, _element);

            _currentEffect.Play(null, () =>
            {
                GameControllerBase.TargetController.UpdateViewStateTargets(_key);
                
                Adapters.SoundsAdapter.PlaySound("FlyToTargetSound");
            });
            
            Adapters.SoundsAdapter.PlaySound("pearlTouch");
            
            // OnTaskCompleted is raised last, after the sounds and the flight have started.
            if(OnTaskCompleted != null)
                OnTaskCompleted();
        }

        public override void ForceStop()
        {
            if (_currentEffect != null)
                _currentEffect.Stop(EStopMode.ForceStart);
        }
    }
}
