/*
 * Flies a bonus star onto a cell and then sets it spinning endlessly. While the star flies, the
 * fly effect reports wave hits by column and row, and each eligible element at those coordinates
 * gets a wave-deform shake. TaskEnd finishes the task only when the fly effect has ended and no
 * shake is still tracked. Both the fly's end and every shake's end call it, so whichever finishes
 * last triggers the notification and OnTaskCompleted. ForceStop stops the fly and every tracked
 * shake in ForceStart mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MatchGame
{
    public class PlaceStarBonusTask : TaskBase
    {
        private readonly RectTransform _starTransform;
        private readonly RectTransform _placeCellTransform;
        private readonly int _targetX;
        private readonly int _targetY;

        private readonly Action _onTaskHalfCompleted;
        private readonly Action _onStartFlyAction;
        
        private FlyBonusEffect _flyEffect;
        private readonly List<MoveLocalEffect> _shakeEffects;
        private readonly List<RectTransform> _shakedElements;

        public PlaceStarBonusTask(RectTransform starTransform, CellView placeCell, Action onHalfCompleted = null, Action onStartFlyAction = null)
        {
            _starTransform = starTransform;
            _placeCellTransform = (RectTransform)placeCell.transform;
            // The column of the target cell becomes the x coordinate and its row becomes y.
            _targetX = placeCell.CellModel.m_column;
            _targetY = placeCell.CellModel.m_row;

            _onTaskHalfCompleted = onHalfCompleted;
            _onStartFlyAction = onStartFlyAction;
            _shakeEffects = new List<MoveLocalEffect>();
            _shakedElements = new List<RectTransform>();
        }

        public override void Run()
        {
            if(m_taskOnPause)
                return;

            Adapters.SoundsAdapter.PlaySound("DestroyElementStar");

            if (_onStartFlyAction != null)
                _onStartFlyAction();
            
            FlyStar(() =>
            {
                // The field is cleared before TaskEnd so that TaskEnd sees the fly as finished.
                _flyEffect = null;
                // The spin effect is stored on the star view itself, so it keeps running after the
                // task ends.
                RotateStar();

				TaskEnd();
            });
        }

        private void FlyStar(Action onComplete)
        {
            _flyEffect = GameControllerBase.EffectManager.GetEffect<FlyBonusEffect>("FlyBonusEffect-Star");
            _flyEffect.Configuration((RectTransform)_starTransform.transform,
                    _placeCellTransform.position, _targetX, _targetY, _onTaskHalfCompleted,
                    (xx, yy, power,isDestroy) =>
                    {
                        // The hit reports x and y, and the lookup takes yy first, then xx.
                        CellView targetCell = GameControllerBase.GameFieldController.GetCellView(yy, xx);
                        // Missing cells, hole cells and empty cells are not shaken.
                        if(targetCell == null || targetCell.CellModel.IsHole() || targetCell.IsCellEmpty)
                            return;
                        
                        var targetCellImageRect = targetCell.ElementView.transform as RectTransform;

                        if(targetCellImageRect == null)
                            return;

                        // An element is skipped if this task already shakes it, if it is flagged
                        // as shaking elsewhere, or if its model refuses to be shaken.
                        if(_shakedElements.Contains(targetCellImageRect))
                            return;

                        if(targetCell.ElementView == null)
                            return;

                        if(targetCell.ElementView.IsShake)
                            return;

                        if(!targetCell.ElementView.ElementModel.CanBeShaken())
                            return;

                        // The flag is set before the shake plays, so repeat hits from the same
                        // wave ignore this element until its shake ends.
                        targetCell.ElementView.IsShake = true;
                        MoveLocalEffect shakeEffect = GameControllerBase.EffectManager.GetEffect<MoveLocalEffect>("MoveLocalEffect-WaveDeform");
                        // The shake is centred on the destination cell's position and takes the
                        // reported power as its strength.
                        shakeEffect.Configuration(_placeCellTransform.position, power, new[] { targetCellImageRect});
                        shakeEffect.Play(null, () =>
                        {
                            // When a shake ends, its tracking and flag are removed and TaskEnd
                            // runs again, in case this was the last pending effect.
                            _shakedElements.Remove(targetCellImageRect);
                            _shakeEffects.Remove(shakeEffect);
                            shakeEffect = null;
                            targetCell.ElementView.IsShake = false;
							TaskEnd();
                        });

                        // Tracking lets TaskEnd wait for this shake and lets ForceStop reach it.
                        _shakedElements.Add(targetCellImageRect);
                        _shakeEffects.Add(shakeEffect);
                    });
            _flyEffect.Play(null, onComplete);
        }

        private void RotateStar()
        {
            BonusStarElementView star = _starTransform.GetComponent<BonusStarElementView>();
            star.m_InfiniteRorateEffect = GameControllerBase.EffectManager.GetEffect<RotateEffect>("RotateEffect-Star")
                .Configuration(new[] {_starTransform});
            star.m_InfiniteRorateEffect.Play();
        }
        
        private void TaskEnd()
        {
			// For example, if the fly is done but two shakes are still running, this returns. When
			// the last shake ends, the count is 0 and _flyEffect is null, so the task completes.
			if (_shakeEffects == null || _shakeEffects.Count != 0)
				return;

			if (_flyEffect != null)
				return;

            GameControllerBase.TaskManager.NotifyForCompletedTask(this);
            if(OnTaskCompleted != null)
                OnTaskCompleted();
        }


        public override void ForceStop()
        {
            if(_flyEffect != null)
                _flyEffect.Stop(EStopMode.ForceStart, null);

            if (_shakeEffects != null)
                foreach (MoveLocalEffect effect in _shakeEffects)
                    effect.Stop(EStopMode.ForceStart, null);
        }
    }
}
