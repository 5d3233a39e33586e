using UnityEngine;
using UnityEngine.UI;

using Task = MatchGame.KillCarpetTask;

namespace MatchGame
{
    /// <summary>
    /// Вид ковра
    /// </summary>
    public class CarpetView : MonoBehaviour
    {
        /// <summary>
        /// Модель ковра
        /// </summary>
        public CarpetModel m_CarpetModel;
        /// <summary>
        /// Изображение уровня ковра
        /// </summary>
        public Image m_LevelImage;
        /// <summary>
        /// Все изображения уровней ковра
        /// </summary>
        public Sprite[] m_AllLevelsImages;
        /// <summary>
        /// Идентификатор задачи разрушения ковра
        /// </summary>
        private int m_TaskID;
        /// <summary>
        /// Ключ статистики плиток
        /// </summary>
        private string m_keyForStatistic;
        /// <summary>
        /// Ссылка на задачу разрушения ковра
        /// </summary>
        private Task m_KillCarpetTask;
        
        /// <summary>
        /// Ссылка на задачу разрушения ковра
        /// </summary>
        public Task KillTask
        {
            get
            {
                return m_KillCarpetTask;
            }
        }

        /// <summary>
        /// При создании вида ковра, установить изображение ковра
        /// </summary>
        protected virtual void Start()
        {
            SetImage(m_CarpetModel.Level);
        }

        /// <summary>
        /// Установить изображения ковра
        /// </summary>
        /// <param name="level">Уровень ковра</param>
        public void SetImage(CarpetModel.CarpetLevels level)
        {
            // Level 1..3 selects sprite index 0..2; None is clamped to Level1, so
            // m_AllLevelsImages needs at least 3 sprites.
            m_LevelImage.sprite = m_AllLevelsImages[Mathf.Clamp((int)level, (int)CarpetModel.MinLevel, (int)CarpetModel.MaxLevel) - 1];
        }

        /// <summary>
        /// Пробуем уничтожить ковер
        /// </summary>
        /// <param name="killEnemyParams">Параметры для уничтожения ковра</param>
        /// <returns>Получилось ли уничтожить ковер</returns>
        public bool TryKill(CellView.KillEnemyParams killEnemyParams)
        {
            // Removes the statistics entry for the old level before the downgrade and records a
            // destruction.
            m_keyForStatistic = string.Empty;
            // A task from an earlier hit is removed first, so at most one kill task per carpet
            // stays queued.
            if (m_TaskID != 0) GameControllerBase.TaskManager.RemoveTask(m_TaskID);

            if (m_CarpetModel.State != CarpetModel.CarpetStates.Kill)
            {
                m_keyForStatistic = GameFieldControllerStatsKeyGenerator.GenerateKey(m_CarpetModel.Level);
                GameControllerBase.GameFieldController.Stats.DeleteFromStatistic(m_keyForStatistic, false);
                GameControllerBase.GameFieldController.Stats.AddDestroyStat(m_keyForStatistic);
            }
            m_CarpetModel.DowngradeCarpetLevel();
            // If the carpet survives, the new level is counted again under its own statistics key.
            if (m_CarpetModel.State != CarpetModel.CarpetStates.Kill)
            {
                m_keyForStatistic = GameFieldControllerStatsKeyGenerator.GenerateKey(m_CarpetModel.Level);
                GameControllerBase.GameFieldController.Stats.AddToStatistic(m_keyForStatistic);
            }

            // A task is created even when the carpet survives, so the view can play the
            // level-down.
            m_KillCarpetTask = new Task(this, killEnemyParams);
            m_TaskID = m_KillCarpetTask.ID;
            GameControllerBase.TaskManager.AddTask(m_KillCarpetTask, false);
            // When a visual state is given, the task is paused and played later with that state
            // rather than right away.
            if (killEnemyParams.VisualState != null)
            {
                m_KillCarpetTask.Suspend();
                killEnemyParams.VisualState.Tasks.Add(m_KillCarpetTask);
            }

            // True only when the carpet fell below Level1; the caller then drops its reference.
            return m_CarpetModel.State == CarpetModel.CarpetStates.Kill;
        }
    }
}
