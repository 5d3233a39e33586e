/*
 * Plays a super element's explosion as a task. The constructor resolves an effect name from the
 * explosion type and registers the task in a static list. Run starts the explosion effect, whose
 * cell callback plays the visual states of destroyed cells. Its completion callback reports the
 * task done once this task's list of shaken elements is empty. The static list lets callers ask
 * whether an element is shaking under any blow-up task.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace MatchGame
{
    public class BlowUpSuperCellTask : KillGameElementTask
    {
        private string m_explosionEffectName;
        private ExplosionEffect m_explosionEffect;

        private SuperElementBaseView m_superElement;
        private RectTransform m_superElementRect;
        private CellView.KillEnemyParams m_superElementKillParams;
        /// <summary>
        /// Shared by all instances, and each task built through the parameterised constructor is
        /// appended here. IsElementUnderDestroyShakeEffect searches this list.
        /// </summary>
        private static List<BlowUpSuperCellTask> m_blowUpTasks = new List<BlowUpSuperCellTask>();
        /// <summary>
        /// Holds the elements currently shaking under this task; completion waits until the list is
        /// empty.
        /// </summary>
        private List<RectTransform> m_shakedElements = new List<RectTransform>();

        private Vector2[] cellEffect;

        public BlowUpSuperCellTask(SuperElementBaseView supeElement, CellView.KillEnemyParams killParams, ExplosionEffectType effectType, List<Vector2> cellEffectPos)
        {
            // The name is resolved first, so an unknown effect type throws before the task is
            // added to the static list.
            m_explosionEffectName = GetExplosionEffectName(effectType);
            m_superElement = supeElement;
            m_superElementRect = supeElement.GetComponent<RectTransform>();
            m_superElementKillParams = killParams;
            DebugParams = m_superElement.ToString();
            cellEffect = cellEffectPos.ToArray();
            // Добавляем в список
            m_blowUpTasks.Add(this);
        }

        /// <summary>
        /// The parameterless constructor leaves every field at its default and does not register
        /// the task. Tasks built this way are never searched by IsElementUnderDestroyShakeEffect.
        /// </summary>
        public BlowUpSuperCellTask() { }

        public static bool IsElementUnderDestroyShakeEffect(RectTransform element)
        {
            // Returns true if any registered task still lists the element as shaking, including
            // one left by an earlier blow-up that has not finished.
            return m_blowUpTasks.Exists(task => task.m_shakedElements.Contains(element));
        }

        public override void Run()
        {
            // A paused task returns without starting anything and must be run again to play.
            if (m_taskOnPause == true)
            {
                return;
            }
            
            if(OnTaskStart != null)
                OnTaskStart();

            PlayExplosionEffect();
        }

        public override void ForceStop()
        {
            if(m_explosionEffect != null)
                m_explosionEffect.Stop(EStopMode.Immediate);
            GameControllerBase.TaskManager.NotifyForCompletedTask(this);
        }

        private void PlayExplosionEffect()
        {
            if (string.IsNullOrEmpty(m_explosionEffectName))
                throw new Exception("Название эффекта взрыва супер-фишки отсутствует.");

            m_explosionEffect = GameControllerBase.EffectManager.GetEffect<ExplosionEffect>(m_explosionEffectName);

            // Cell callback from the explosion. Non-destroying hits and the power value are
            // ignored. For a destroyed cell it runs the cell's visual tasks, then plays its visual
            // states only if at least one is queued.
            void DustFly(int row, int column, float power, bool isDestroy)
            {
                if (!isDestroy)
                    return;

                CellView cell = GameControllerBase.GameFieldController.GetCellView(row, column);
                
                if (cell != null)
                    cell.TasksInVisual();
                
                if (cell != null && cell.VisualStates.Count > 0)
                    cell.PlayVisualStates(true);
            }
            
            int superRow = m_superElementKillParams.Row;
            int superColumn = m_superElementKillParams.Column;

            m_explosionEffect
                .Configuration(m_superElementRect, superRow, superColumn, DustFly, cellEffect)
                .Play(null, () =>
                {
                    // Gun elements skip the vibration; every other element type vibrates once when
                    // the explosion completes.
                    if (m_superElement.ElementModel.GetElementType() != GameElementBase.ElementType.Gun)
                    {
                        Adapters.DeviceAdapter.Vibrate();
                    }
                    
                    // With no element still shaking, the task sets its flag, raises
                    // OnTaskCompleted, then notifies the task manager, in that order.
                    if (m_shakedElements.Count == 0)
                    {
                        m_taskCompleted = true;
                        if(OnTaskCompleted != null)
                            OnTaskCompleted();
                        GameControllerBase.TaskManager.NotifyForCompletedTask(this);
                    }
                });
        }

        private void PlayExplosionShakeEffect(float power, RectTransform element, Action OnShakeComplete = null)
        {
            // An element already shaking under any task is skipped, so shakes never stack on it
            // and it is never listed twice.
            if(IsElementUnderDestroyShakeEffect(element))
                return;

            m_shakedElements.Add(element);
            // The shake starts from the super element's position. On completion the element leaves
            // the list before the optional callback runs.
            GameControllerBase.EffectManager.GetEffect<MoveLocalEffect>("MoveLocalEffect-WaveDeform")
                .Configuration(m_superElementRect.position, power, element)
                .Play(null, () => 
                {
                    if(m_shakedElements.Contains(element))
                        m_shakedElements.Remove(element);
                    if(OnShakeComplete != null)
                        OnShakeComplete();
                });
        }

        private void NotifyTaskManagerForCompletedTask()
        {
            if (m_shakedElements.Count == 0)
                GameControllerBase.TaskManager.NotifyForCompletedTask(this);
        }

        private string GetExplosionEffectName(ExplosionEffectType effectType)
        {
            switch (effectType)
            {
                case ExplosionEffectType.Small:    return "ExplosionEffect-Small";
                case ExplosionEffectType.Medium:   return "ExplosionEffect-Medium";
                case ExplosionEffectType.Big:      return "ExplosionEffect-Big";
                case ExplosionEffectType.ExtraBig: return "ExplosionEffect-ExtraBig";
                case ExplosionEffectType.Horizontal: return "ExplosionEffect-Horizontal";
                case ExplosionEffectType.Vertical: return "ExplosionEffect-Vertical";
                case ExplosionEffectType.GunRight: return "ExplosionGunEffect-Right";
                case ExplosionEffectType.GunTop: return "ExplosionGunEffect-Top";
                case ExplosionEffectType.GunLeft: return "ExplosionGunEffect-Left";
                case ExplosionEffectType.GunBottom: return "ExplosionGunEffect-Bottom";
                case ExplosionEffectType.Gift: return "ExplosionEffect-Gift";
                // Any other type throws, which aborts the constructor.
                default: throw new NotImplementedException("Неверный тип таска на взрыв супер-фишки.");
            }
        }
    }
}
