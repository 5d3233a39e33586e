/*
 * Launches a star effect from the bonus object, at the given start column and row, toward every
 * target cell. The effect calls back once per target. After the last callback, the completion
 * callback runs for each cell, the list is cleared and the task manager is notified. ForceStop
 * stops the star effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MatchGame
{
    public class MoveSmallStarTask : TaskBase
    {
        private readonly GameObject _bonusObject;
        private readonly int _startPosX;
        private readonly int _startPosY;
        private readonly List<CellView> _targetCells;
        private readonly Action<CellView> _onTaskComplete;

        private StarEffect _starEffect;

        public MoveSmallStarTask(GameObject bonusObject, int startPosX, int startPosY, List<CellView> targets, Action<CellView> onCompleted)
        {
            _bonusObject = bonusObject;
            _startPosX = startPosX;
            _startPosY = startPosY;
            _targetCells = targets;
            _onTaskComplete = onCompleted;
        }

        public override void Run()
        {
            int countTargetCells = _targetCells.Count;
            
            // Target rects keep the order of _targetCells. A cell whose transform is not a
            // RectTransform makes this cast throw.
            RectTransform[] targetTransforms = new RectTransform[countTargetCells];
            for (int i = 0; i < countTargetCells; i++)
            {
                targetTransforms[i] = (RectTransform)_targetCells[i].transform;
            }

            Action<RectTransform> onStarComplete = (r) =>
            {
                // With two cells, the first callback leaves 1 and returns, and the second reaches
                // 0 and finishes the task.
                countTargetCells --;

                if(countTargetCells > 0)
                    return;

                foreach (CellView cell in _targetCells)
                {
                    if(_onTaskComplete != null)
                        _onTaskComplete(cell);
                }
                // This clears the very list the caller passed in, since the constructor stores the
                // reference and does not copy it.
                _targetCells.Clear();

                GameControllerBase.TaskManager.NotifyForCompletedTask(this);
            };

            RectTransform rectTransform = (RectTransform)_bonusObject.transform;

            _starEffect = GameControllerBase.EffectManager.GetEffect<StarEffect>(null);
            _starEffect.Configuration(rectTransform, _startPosX, _startPosY, onStarComplete, null, targetTransforms).Play();
                
        }


        public override void ForceStop()
        {
            if(_starEffect != null)
                _starEffect.Stop(EStopMode.ForceStart, null);
        }
    }
}
