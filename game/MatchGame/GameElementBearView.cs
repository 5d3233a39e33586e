/*
 * Shows a bear element that, when it counts toward an open level target, flies to that target on
 * death instead of keeping the plain kill task. Pooling hooks keep the BearsController in sync: a
 * released bear gets its grid position written into the model and is registered, and an acquired
 * one is unregistered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MatchGame
{
    public class GameElementBearView : GameElementBaseView
    {
        private string m_animKeyNew;

        /// <summary> Уничтожить элемент и его визуальное отображение со смещением  </summary>
        public override void Kill(CellView.KillEnemyParams killParams)
        {
            // base.Kill records statistics and queues a plain kill task first. The code below only
            // swaps that task when a matching target is still open.
            base.Kill(killParams);

            TargetController.TargetType t;
            if (IsBearElementInTargets(out t))
            {
                if (t != TargetController.TargetType.TargetNone)
                {
                    // Once the target is logically complete, the bear keeps the plain kill task
                    // and does not fly.
                    if (GameControllerBase.TargetController.IsLogicStateTargetCompleted(t))
                    {
                        return;
                    }

                    var target = GameControllerBase.TargetController.GetTargetTransform(t);
                    GameControllerBase.TaskManager.RemoveTask(m_killGameElementTask.ID);
                    m_killGameElementTask =
                        new KillGameElementTask((RectTransform)target, this, killParams, GetGameElementStatisticKey(),
                            KillGameElementTaskType.FlyToTargetBear);
                    GameControllerBase.TaskManager.AddTask(m_killGameElementTask);
                }
            }
        }

        /// <summary> Находится ли данный элемент в таргетах уровня </summary>
        public bool IsBearElementInTargets(out TargetController.TargetType targetType)
        {
            Array targetTypes = Enum.GetValues(typeof(TargetController.TargetType));
            foreach (TargetController.TargetType target in targetTypes)
            {
                TargetBase targetBase = GameControllerBase.TargetController.GetTarget(target);
                GameElementBear bear = m_ElementModel as GameElementBear;
                if (bear != null && targetBase != null)
                {
                    // Target and element types are matched by enum name, so a target counts only
                    // if its type is spelled exactly like the bear's ElementType value.
                    if (bear.GetElementType().ToString() == targetBase.TargetType.ToString())
                    {
                        targetType = target;
                        return true;
                    }
                }
            }
            targetType = TargetController.TargetType.TargetNone;
            return false;
        }

        public override void OnObjectAcquired()
        {
            GameControllerBase.BearsController.Remove(this);
        }

        public override void OnObjectReleased(int row, int column)
        {
            // This is a direct cast, so releasing a view whose model is not a GameElementBear
            // throws InvalidCastException.
            GameElementBear model = (GameElementBear)m_ElementModel;
            model.m_Row = row;
            model.m_Column = column;
            GameControllerBase.BearsController.Add(this);
        }
    }
}
