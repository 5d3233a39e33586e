using System;
using System.Collections;
using UnityEngine;

namespace MatchGame
{
    /// <summary>
    /// Chain view: placed halfway between its two cells by the factory, turned along the line that
    /// joins them. A hit lowers the level (TryKill); at the last level the blocker controller calls
    /// Kill, which queues the break task.
    /// </summary>
    public class ChainView : MonoBehaviour
    {
        public enum ChainDirectionType
        {
            Horizontal,
            HorizontalRightSkew,
            HorizontalLeftSkew,
            Vertical
        }

        [Tooltip("One object per level, index 0 is Level1; only the current level's is shown")]
        [SerializeField] private GameObject[] m_levels;

        [SerializeField] private float m_shakeDuration = 0.3f;

        [SerializeField] private float m_shakeAmplitude = 6f;

        private KillChainTask m_killChainTask;
        private Coroutine m_shake;
        private Vector3 m_restPosition;

        public ChainModel ChainModel { get; private set; }

        public void Initialize(ChainModel chainModel)
        {
            if (chainModel == null)
                throw new NullReferenceException("Model chain can't be null.");

            ChainModel = chainModel;
            transform.localRotation = Quaternion.Euler(0f, 0f, GetAngle(GetDirection()));
            ShowLevel(chainModel.Level);
        }

        /// <summary>
        /// Rows grow upwards, columns to the right: a chain whose cells climb to the right is a
        /// right skew, one that falls to the right is a left skew.
        /// </summary>
        public ChainDirectionType GetDirection()
        {
            int rows = ChainModel.SecondElementRow - ChainModel.FirstElementRow;
            int columns = ChainModel.SecondElementColumn - ChainModel.FirstElementColumn;

            if (rows == 0)
                return ChainDirectionType.Horizontal;
            if (columns == 0)
                return ChainDirectionType.Vertical;
            return rows * columns > 0 ? ChainDirectionType.HorizontalRightSkew : ChainDirectionType.HorizontalLeftSkew;
        }

        /// <summary>
        /// Takes one level off. The field statistics move from the old level's key to the new one;
        /// true when the chain has no level left and must be killed.
        /// </summary>
        public bool TryKill(CellView.KillEnemyParams killEnemyParams)
        {
            if (ChainModel.Level == ChainModel.ChainLevels.None)
                return true;

            var stats = GameControllerBase.GameFieldController.Stats;
            string key = GameFieldControllerStatsKeyGenerator.GenerateKey(ChainModel.Level);
            stats.DeleteFromStatistic(key, false);
            stats.AddDestroyStat(key);

            ChainModel.DropDownLevel();

            if (ChainModel.Level == ChainModel.ChainLevels.None)
                return true;

            stats.AddToStatistic(GameFieldControllerStatsKeyGenerator.GenerateKey(ChainModel.Level));
            ShowLevel(ChainModel.Level);
            PlayShakeAnimation();
            return false;
        }

        /// <summary>
        /// Queues the break task; with a visual state it waits paused until the cell plays that
        /// state.
        /// </summary>
        public void Kill(CellView.KillEnemyParams killEnemyParams)
        {
            if (m_killChainTask != null)
                return;

            m_killChainTask = new KillChainTask(this, killEnemyParams);
            GameControllerBase.TaskManager.AddTask(m_killChainTask, false);

            if (killEnemyParams.VisualState != null)
            {
                m_killChainTask.Suspend();
                killEnemyParams.VisualState.Tasks.Add(m_killChainTask);
            }
        }

        /// <summary>
        /// A short side-to-side shake across the chain, back to the rest position at the end.
        /// </summary>
        public void PlayShakeAnimation()
        {
            if (m_shake != null)
            {
                StopCoroutine(m_shake);
                transform.localPosition = m_restPosition;
            }
            else
            {
                m_restPosition = transform.localPosition;
            }

            if (!gameObject.activeInHierarchy)
            {
                m_shake = null;
                return;
            }

            m_shake = StartCoroutine(Shake());
        }

        private IEnumerator Shake()
        {
            Vector3 across = transform.localRotation * Vector3.up;
            float time = 0f;
            while (time < m_shakeDuration)
            {
                float fade = 1f - time / m_shakeDuration;
                float offset = Mathf.Sin(time / m_shakeDuration * Mathf.PI * 6f) * m_shakeAmplitude * fade;
                transform.localPosition = m_restPosition + across * offset;
                yield return null;
                time += Time.deltaTime;
            }

            transform.localPosition = m_restPosition;
            m_shake = null;
        }

        private void ShowLevel(ChainModel.ChainLevels level)
        {
            if (m_levels == null)
                return;

            for (int i = 0; i < m_levels.Length; i++)
            {
                if (m_levels[i] != null)
                    m_levels[i].SetActive(i == (int)level - 1);
            }
        }

        private static float GetAngle(ChainDirectionType direction)
        {
            switch (direction)
            {
                case ChainDirectionType.Vertical:
                    return 90f;
                case ChainDirectionType.HorizontalRightSkew:
                    return 45f;
                case ChainDirectionType.HorizontalLeftSkew:
                    return -45f;
                default:
                    return 0f;
            }
        }
    }
}
