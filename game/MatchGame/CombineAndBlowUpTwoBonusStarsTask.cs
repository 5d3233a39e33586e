/*
 * Merges two bonus stars into a super-star wave. Run stops both stars' rotation and starts a
 * SuperStarEffect between them. For each cell the wave destroys, a dust-fly travels toward the
 * stars' midpoint before the cell's visual states play. A countdown of expected cell callbacks
 * decides when completion is reported.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MatchGame
{
    public class CombineAndBlowUpTwoBonusStarsTask : BlowUpSuperCellTask
    {
        BonusStarElementView m_fromStar;
        BonusStarElementView m_toStar;

        private RectTransform m_fromStarRectTransform;
        private RectTransform m_toStarRectTransform;

        private SuperStarEffect m_superStarEffect;

        /// <summary>
        /// Counts the cell callbacks still expected. It is decremented either at once for empty
        /// cells or when a cell's dust-fly action fires.
        /// </summary>
        private int m_objectsOnFieldsTotal;
        /// <summary>
        /// This integer is separate from the base class's private list of the same name, and
        /// nothing in this class changes it from zero.
        /// </summary>
        private int m_shakedElements;
        private Dictionary<RectTransform, BaseEffect> m_subEffects;

        public CombineAndBlowUpTwoBonusStarsTask(BonusStarElementView fromStar, BonusStarElementView toStar)
        {
            m_fromStar = fromStar;
            m_toStar = toStar;

            m_fromStarRectTransform = fromStar.GetComponent<Transform>() as RectTransform;
            m_toStarRectTransform = toStar.GetComponent<Transform>() as RectTransform;
        }

        public override void Run()
        {
            // остановка эффекта вращения лучей у звездочек
            if(m_fromStar.m_InfiniteRorateEffect != null)
                m_fromStar.m_InfiniteRorateEffect.Stop(EStopMode.Immediate);
            if(m_toStar.m_InfiniteRorateEffect != null)
                m_toStar.m_InfiniteRorateEffect.Stop(EStopMode.Immediate);

            var rcManager = GameControllerBase.RecycleController;

            // World-space midpoint of the two stars, which every dust-fly targets.
            Vector3 center = (m_fromStarRectTransform.position + m_toStarRectTransform.position) / 2;

            m_subEffects = new Dictionary<RectTransform, BaseEffect>();

            int tempMarginSheat = 2;
            // The countdown starts at 108 minus 2, which is 106.
            m_objectsOnFieldsTotal = 108 - tempMarginSheat;

            m_superStarEffect = GameControllerBase.EffectManager.GetEffect<SuperStarEffect>();
            m_superStarEffect.WaveConfiguration(12, 9)
                .Configuration(m_fromStarRectTransform, m_toStarRectTransform, 0, 0, 
                () => {
                    
                    UnityEngine.Object.Destroy(m_fromStarRectTransform.gameObject);
                    UnityEngine.Object.Destroy(m_toStarRectTransform.gameObject);
                },
                (row, column, power, isDestroy) => {},
                (row, column, power, isDestroy) =>
                {
                    // Checked before this cell is counted. Once the counter has reached zero,
                    // completion is scheduled after the wave's destroy duration.
                    if (m_shakedElements == 0 && m_objectsOnFieldsTotal == 0)
                    {
                        MonoSingleton<CoroutineManager>.Instance.SetDelay(m_superStarEffect.m_destroyWaveDuration,
                            () => GameControllerBase.TaskManager.NotifyForCompletedTask(this));
                    }
                    
                    RectTransform cellDestroyed = null;
                    CellView cell = GameControllerBase.GameFieldController.GetCellView(row, column);

                    if (cell != null)
                        cell.TasksInVisual();
                
                    // A missing cell, or one with no queued visual states, only decrements the
                    // counter; it plays no dust, vibration or sound.
                    if (cell == null || cell.VisualStates.Count == 0)
                    {
                        m_objectsOnFieldsTotal--;
                        return;
                    }
                    
                    cellDestroyed = cell.transform as RectTransform;

                    GameControllerBase.EffectManager.GetEffect<DustFlyEffect>("DustFlyEffect-StarRays").Configuration(new Action(() =>
                    {
                        // The cell's visual states play, and the counter drops, only when its
                        // dust-fly action fires.
                        m_objectsOnFieldsTotal--;
                        cell.PlayVisualStates(true);
                    }),
                        cellDestroyed.position, center)
                        .Play(null, () =>
                    {
                        // The check uses <=, so it still passes if the counter is driven below
                        // zero, for example to -1.
                        if (m_shakedElements == 0 && m_objectsOnFieldsTotal <= 0)
                        {
                            GameControllerBase.TaskManager.NotifyForCompletedTask(this);
                        }
                    });

                    Adapters.DeviceAdapter.Vibrate();
                    Adapters.SoundsAdapter.PlaySound("ExplosionTwoBonusStars");
                }).Play();
        }

        private void CustomDebug()
        {
            var tasksManager = GameControllerBase.TaskManager;
            var objectsOnField = m_objectsOnFieldsTotal;
            Debug.Log(objectsOnField);
            var recycleManager = GameControllerBase.RecycleController;
        }

        public override void ForceStop()
        {
            // Only stops the super-star effect; no completion is reported here.
            if(m_superStarEffect != null)
                m_superStarEffect.Stop(EStopMode.Immediate);
        }
    }
}
