/*
 * Shows a pearl bank that sends one pearl per hit to the pearl bank target and is removed once it
 * has none left. Init casts the model and hides surplus pearl objects. TryKill does nothing and
 * answers false unless a PearlBankTarget exists and is not yet completed. Otherwise it lowers the
 * model's logic count, records a FlyPearl destroy statistic, spawns an inactive pearl at the
 * bank's position and queues a FlyPearlTask toward the target. When TryKill answers true, Kill
 * clears the cell.
 */
using System;
using UnityEngine;

namespace MatchGame
{
    public class GameElementPearlBankView : GameElementBaseView
    {
        [Tooltip("Prefab to create the object of flight pearls")]
        [SerializeField]
        private GameObject _pearlPrefab;
        [Tooltip("Animator for play fly pearl")]
        [SerializeField]
        private Animator _animatorPearlBank;
        [Tooltip("Pearl objects in bank")]
        [SerializeField] 
        private GameObject[] _pearlObjects;

        public GameElementPearlBank PearlBankModel { get; private set; }

        public void Init()
        {
            PearlBankModel = (GameElementPearlBank) ElementModel;

            UpdateViewPearlsCount();
        }

        public override void Touch(TouchController.TouchParams touchParams)
        {
            var cellInfo = new CellView.KillEnemyParams();
            cellInfo.Row = touchParams.Row;
            cellInfo.Column = touchParams.Column;

            if (TryKill(cellInfo))
            {
                Kill(cellInfo);
            }
        }

        public override bool TryKill(CellView.KillEnemyParams killEnemyParams)
        {
            TargetController.TargetType colorElementType;
            if (!IsPearlElementInTargets(out colorElementType))
            {
                return false;
            }

            if (colorElementType == TargetController.TargetType.TargetNone)
            {
                return false;
            }

            // Once the target is complete, further hits change nothing.
            if (GameControllerBase.TargetController.IsLogicStateTargetCompleted(colorElementType))
            {
                return false;
            }

            PearlBankModel.DownGradeLogicCount();

            // Statistic destroy
            GameControllerBase.GameFieldController.Stats.AddDestroyStat("FlyPearl");

            UnityEngine.Transform endFlyTransform = GameControllerBase.TargetController.GetTargetTransform(colorElementType);
            // The pearl is created under the bank's parent with the bank's local position, so it
            // starts where the bank is drawn.
            var flyPearl = UnityEngine.Object.Instantiate(_pearlPrefab, transform.parent.transform);
            flyPearl.transform.localPosition = transform.localPosition;
            flyPearl.SetActive(false);
            
            var flyPearlTask =
                new FlyPearlTask(
                    this,
                    _animatorPearlBank,
                    (RectTransform) endFlyTransform,
                    (RectTransform) flyPearl.transform,
                    GetGameElementStatisticKey());
            
            GameControllerBase.TaskManager.AddTask(flyPearlTask, false);
            // As in the stone view, a visual state gets the task suspended in its list instead of
            // letting it run at once.
            if (killEnemyParams.VisualState != null)
            {
                flyPearlTask.Suspend();
                killEnemyParams.VisualState.Tasks.Add(flyPearlTask);
            }

            // Returns true only when LogicPearlCount reads 0 after the downgrade, which is what
            // sends Touch on to Kill.
            return PearlBankModel.LogicPearlCount == 0;
        }

        public override void Kill(CellView.KillEnemyParams killEnemyParams)
        {
            base.Kill(killEnemyParams);
            
            // The cell is cleared after base.Kill, using the row and column carried in the params.
            var cell = GameControllerBase.GameFieldController.GetCellView(killEnemyParams.Row, killEnemyParams.Column);
            cell.ElementView = null;
        }

        /// <summary>
        /// Picks the first TargetType, in enum order, whose target is a PearlBankTarget.
        /// </summary>
        private static bool IsPearlElementInTargets(out TargetController.TargetType colorElementTargetType)
        {
            var targets = Enum.GetValues(typeof(TargetController.TargetType));
            foreach (TargetController.TargetType type in targets)
            {
                var target = GameControllerBase.TargetController.GetTarget(type);
                var colorTarget = (target as PearlBankTarget);
                if (colorTarget == null)
                {
                    continue;
                }
                
                colorElementTargetType = type;
                return true;
            }

            colorElementTargetType = TargetController.TargetType.TargetNone;
            return false;
        }
        
        public void UpdateViewPearlsCount()
        {
            // A count above 10 leaves every pearl object as it is. Otherwise the objects from the
            // last index down to ViewPearlCount are hidden; for example, with 6 objects and a
            // count of 4, indices 5 and 4 go inactive. Nothing is shown again here.
            if (PearlBankModel.ViewPearlCount > 10)
            {
                return;
            }
            for (int i = _pearlObjects.Length - 1; i >= PearlBankModel.ViewPearlCount; i--)
            {
                _pearlObjects[i].SetActive(false);
            }
        }
    }
}
