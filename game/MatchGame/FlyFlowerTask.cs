/*
 * Destroys a flower element and flies a token to a target. Run updates the target's logic state at
 * once, shows the top petal and waits 0.4 seconds on a timer tween. The task then completes while
 * a fly effect carries the token to the target. There a receive effect plays and the target's view
 * state updates.
 */
using System;
using DigitalRuby.Tween;
using UnityEngine;

namespace MatchGame
{
    public class FlyFlowerTask : KillGameElementTask
    {
        private FlyEffect _currentEffect;
        private readonly string _key;
        private readonly RectTransform _flyElement;
        private readonly RectTransform _target;
        private readonly GameElementFlowerView _flowerView;

        private string _tweenName;

        public FlyFlowerTask(GameElementFlowerView flowerView, RectTransform target, RectTransform flyElement, string key)
        {
            _key = key;
            _flyElement = flyElement;
            _target = target;
            _flowerView = flowerView;
            _tweenName = $"KillFlower_{ID}";
        }

        public override void Run()
        {
            if (m_taskOnPause == true)
            {
                return;
            }

            // A destroyed flower view completes the task immediately, with no sound and no target
            // update.
            if (_flowerView == null)
            {
                TaskComplete();
                return;
            }
            
            Adapters.SoundsAdapter.PlaySound("Destroy Flower");
            
            // The logic state updates before any animation; the matching view update waits until
            // the flight ends.
            GameControllerBase.TargetController.UpdateLogicStateTargets(_key);
            _flowerView.Current.TopPetal.SetActive(true);

            _flowerView.gameObject
                .Tween(_tweenName, Vector3.zero, Vector3.zero, 0.4f, TweenScaleFunctions.CubicEaseInOut,
                    t => { },
                    t => { OnFinishKillAnimation(); });
        }

        private void OnFinishKillAnimation()
        {
            _flyElement.gameObject.SetActive(true);
            // Completion is reported before the flight starts, so the fly and receive effects
            // outlive the task.
            TaskComplete();
            _currentEffect = GameControllerBase.EffectManager.GetEffect<FlyEffect>("FlyEffect-Flower");
            _currentEffect.Configuration(targetRectTransform =>
            {
                GameControllerBase.EffectManager.GetEffect<ImageEffect>("ImageEffect-Element Receive")
                    .Configurate(new[] {targetRectTransform}).Play(null, () =>
                    {
                        // The flying element is destroyed only after the receive effect on the
                        // target finishes.
                        UnityEngine.Object.Destroy(_flyElement.gameObject);
                    });
            }, _target.position, _flyElement);

            _currentEffect.Play(null, () =>
            {
                GameControllerBase.TargetController.UpdateViewStateTargets(_key);
                Adapters.SoundsAdapter.PlaySound("FlyToTargetSound");
            });

            // The flower is destroyed right after the flight is launched, not when the token
            // lands.
            UnityEngine.Object.Destroy(_flowerView.gameObject);
        }

        private void TaskComplete()
        {
            m_taskCompleted = true;
            GameControllerBase.TaskManager.NotifyForCompletedTask(this);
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
