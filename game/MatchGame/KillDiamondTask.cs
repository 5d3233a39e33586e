/*
 * Lowers a diamond element by one step or, at Level4, removes it. Run sets the level background
 * from the level captured at construction and rejects None. It sends Level4 to the kill path and
 * every other level to the change effect and completion. When some target is a DiamondTarget, the
 * kill path counts it in target logic, flies the view to that target and destroys it after the
 * receive effect; otherwise the view is destroyed at once.
 */
using System;
using Adapters;
using UnityEngine;

namespace MatchGame
{
    /// <summary>
    /// Таска на уничтожение камня.
    /// </summary>
    public class KillDiamondTask : KillGameElementTask
    {
        private GameElementDiamondView _diamondView;
        private FlyEffect _flyEffect;

        private readonly GameElementDiamond.DiamondLevels _diamondLevel;

        private readonly string _statisticKey;

        public KillDiamondTask(GameElementDiamondView diamondView, string statisticKey)
        {
            _diamondView = diamondView;
            _statisticKey = statisticKey;

            // This is a snapshot: a diamond at Level4 when the task is built takes the kill path
            // even if its model changes before Run.
            _diamondLevel = diamondView.GameElementDiamond.Level;
        }

        public override void Run()
        {
            if (m_taskOnPause)
                return;

            if (_diamondView == null)
            {
                TaskCompeleted();
                return;
            }

            if (_diamondLevel == GameElementDiamond.DiamondLevels.None)
                throw new ArgumentOutOfRangeException();

            _diamondView.SetLevelBackground(_diamondLevel);

            if (_diamondLevel == GameElementDiamond.DiamondLevels.Level4)
                KillDiamondAnimation();
            else
                ChangeDiamondAnimation();

            SoundsAdapter.PlaySound("crystal");
        }

        public override void ForceStop()
        {
            TaskCompeleted();

            // Completion comes first; a fly effect that the kill path started is then stopped in
            // ForceStart mode.
            if (_flyEffect != null)
                _flyEffect.Stop(EStopMode.ForceStart);
        }

        /// <summary>
        /// Анимация смены камня.
        /// </summary>
        private void ChangeDiamondAnimation()
        {
            GameControllerBase.EffectController.CreateEffect(_diamondView, _diamondLevel);
            
            TaskCompeleted();
        }

        /// <summary>
        /// Анимация полного удаления камня.
        /// </summary>
        private void KillDiamondAnimation()
        {
            if (_diamondView == null)
                throw new NullReferenceException("KillDiamondTask: diamondView can't be null");

            TargetController.TargetType diamondElementTargetType;
            if (IsDimondElementInTargets(out diamondElementTargetType))
            {
                _diamondView.StopElasticMove(true);
                // Logic targets are updated now, but the view state for the same key is updated
                // only when the flight's Play callback runs.
                GameControllerBase.TargetController.UpdateLogicStateTargets(_statisticKey);
                GameControllerBase.TaskManager.NotifyForCompletedTask(this);
                _flyEffect = GameControllerBase.EffectManager.GetEffect<FlyEffect>("FlyEffect-Element");
                var targetTransform = GameControllerBase.TargetController.GetTargetTransform(diamondElementTargetType);

                _flyEffect.Configuration(targetRectTransform =>
                {
                    GameControllerBase.EffectManager.GetEffect<ImageEffect>("ImageEffect-Element Receive")
                        .Configurate(targetRectTransform)
                        .Play(null, () =>
                        {
                            // The diamond object outlives the flight and is destroyed only after
                            // the receive image effect ends; on this path _diamondView stays set.
                            GameObject.Destroy(_diamondView.gameObject);
                            SoundsAdapter.PlayFlyTargetSound("FlyToTargetSound");
                        });
                }, targetTransform.position, (RectTransform)_diamondView.gameObject.transform)
                    .Play(null, () => GameControllerBase.TargetController.UpdateViewStateTargets(_statisticKey));
            }
            else
            {
                GameControllerBase.EffectController.CreateEffect(_diamondView, _diamondLevel);
                _diamondView.ElementModel = null;
                GameObject.Destroy(_diamondView.gameObject);
                // After this, a repeated Run sees a null view and completes at once.
                _diamondView = null;
            }

            TaskCompeleted();
        }

        private static bool IsDimondElementInTargets(out TargetController.TargetType diamondElementTargetType)
        {
            // Enum.GetValues lists TargetType values in ascending numeric order, so the first type
            // whose target is a DiamondTarget is returned with true. If none is, the out value is
            // TargetNone and the result is false.
            var targetTypeValues = Enum.GetValues(typeof(TargetController.TargetType));

            foreach (TargetController.TargetType targetType in targetTypeValues)
            {
                var target = GameControllerBase.TargetController.GetTarget(targetType);
                
                if (!(target is DiamondTarget))
                    continue;

                diamondElementTargetType = targetType;
                
                return true;
            }
            diamondElementTargetType = TargetController.TargetType.TargetNone;
            return false;
        }

        /// <summary>
        /// Завершение таски.
        /// </summary>
        private void TaskCompeleted()
        {
            m_taskCompleted = true;
            if (OnTaskCompleted != null)
                OnTaskCompleted();
            GameControllerBase.TaskManager.NotifyForCompletedTask(this);
        }
    }
}
