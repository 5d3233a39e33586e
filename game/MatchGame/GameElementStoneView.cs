/*
 * Handles a stone element that can be removed by touch and that flies to its matching goal icon
 * when its type is a level target. Touch turns the touched cell into kill parameters and kills the
 * stone only when no blocker covers it and TryKill agrees. Kill first runs the base kill, then
 * replaces the base kill task with one aimed at the target's transform, unless that target is
 * already logically completed.
 */
using UnityEngine;

namespace MatchGame
{
    public class GameElementStoneView : GameElementBaseView
    {
        public override void Kill(CellView.KillEnemyParams killParams)
        {
            base.Kill(killParams);

            TargetController.TargetType stoneType;

            if (IsStoneElementInTargets(out stoneType) && stoneType != TargetController.TargetType.TargetNone)
            {
                // A completed target keeps the base kill task, so no more stones fly to its icon.
                if (GameControllerBase.TargetController.IsLogicStateTargetCompleted(stoneType))
                {
                    return;
                }

                Transform targetTransform = GameControllerBase.TargetController.GetTargetTransform(stoneType);
                // The task the base Kill queued is removed before the flying task replaces it, so
                // only one kill task runs per stone.
                GameControllerBase.TaskManager.RemoveTask(m_killGameElementTask.ID);

                // The target transform must be a RectTransform, or the cast throws.
                m_killGameElementTask = new KillGameElementTask((RectTransform)targetTransform, this, killParams, GetGameElementStatisticKey());
                GameControllerBase.TaskManager.AddTask(m_killGameElementTask, false);
            }
        }

        public bool IsStoneElementInTargets(out TargetController.TargetType stoneType)
        {
            // Every TargetType value is tried in enum order, TargetNone included; GetTarget may
            // return null for a type the level does not use.
            System.Array levels = System.Enum.GetValues(typeof(TargetController.TargetType));

            foreach (TargetController.TargetType type in levels)
            {
                TargetBase target = GameControllerBase.TargetController.GetTarget(type);
                GameElementStone stone = m_ElementModel as GameElementStone;

                if (stone != null && target != null)
                {
                    // The stone matches a target by comparing enum names as text, so its element
                    // type and the target type must share a name. The first match in enum order
                    // wins.
                    if (stone.GetElementType().ToString() == target.TargetType.ToString())
                    {
                        stoneType = type;
                        return true;
                    }
                }
            }

            stoneType = TargetController.TargetType.TargetNone;
            return false;
        }

        public override void Touch(TouchController.TouchParams touchParams)
        {
            CellView.KillEnemyParams killParams = new CellView.KillEnemyParams { Column = touchParams.Column, Row = touchParams.Row };
            CellView cell = GameControllerBase.GameFieldController.GetCellView(touchParams.Row, touchParams.Column);

            if (GameControllerBase.BlockerController.IsCellUnderBlocker(cell))
            {
                return;
            }

            if (TryKill(killParams))
            {
                // The cell is cleared before Kill so the field no longer sees the stone while its
                // kill task runs.
                cell.ElementView = null;
                Kill(killParams);
            }
        }
    }
}
