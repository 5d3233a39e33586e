/*
 * Updates a carpet after its cell is hit, using the state and level read from the carpet model at
 * construction. An Active state plays the level-change effect and redraws the carpet image for the
 * captured level. A Kill state plays the effect, updates target progress under a key generated
 * from the level, and destroys the carpet. Both branches complete by notifying the task manager
 * and then raising OnTaskCompleted, and Run plays the level-down sound afterwards.
 */
using UnityEngine;

namespace MatchGame
{
    // Таска отвечающая за очистку ковра, за смену его визуального представления на экране
    public class KillCarpetTask : TaskBase
    {
        private CarpetView m_carpetView;
        private CarpetModel.CarpetLevels m_carpetLevel;
        private CarpetModel.CarpetStates m_carpetState;

        public KillCarpetTask(CarpetView carpetView, CellView.KillEnemyParams killParams)
        {
            m_carpetView = carpetView;
            m_carpetState = m_carpetView.m_CarpetModel.State;
            m_carpetLevel = m_carpetView.m_CarpetModel.Level;
            DebugParams = m_carpetLevel.ToString() + " | " + m_carpetState.ToString();
        }

        public override void Run()
        {
            if (m_taskOnPause)
                return;

            // A view destroyed before the task ran compares equal to null in Unity. The task then
            // finishes at once and notifies the task manager.
            if (m_carpetView == null)
            {
                TaskCompleted();
                return;
            }

            // Any other state takes neither branch, so Run only plays the sound and the task is
            // not completed here.
            switch (m_carpetState)
            {
                case CarpetModel.CarpetStates.Active:
                    PlayChangeAnimation();
                    break;
                case CarpetModel.CarpetStates.Kill:
                    PlayKillAnimation();
                    break;
            }

            Adapters.SoundsAdapter.PlaySound("CarpetLevelDown");
        }

        public override void ForceStop()
        {
        }

        private void PlayChangeAnimation()
        {
            GameControllerBase.EffectController.CreateEffect(m_carpetView.transform.position, m_carpetLevel, m_carpetState);
            m_carpetView.SetImage(m_carpetLevel);
            TaskCompleted();
        }

        private void PlayKillAnimation()
        {
            if (m_carpetView == null)
            {
                TaskCompleted();
                return;
            }

            GameControllerBase.EffectController.CreateEffect(m_carpetView.transform.position, m_carpetLevel, m_carpetState);

            var key = GameFieldControllerStatsKeyGenerator.GenerateKey(m_carpetLevel);
            // Logic targets are updated before view targets with the same level-derived key, and
            // both happen before the carpet object is destroyed.
            GameControllerBase.TargetController.UpdateLogicStateTargets(key);
            GameControllerBase.TargetController.UpdateViewStateTargets(key);

            Object.Destroy(m_carpetView.gameObject);

            TaskCompleted();
        }

        private void TaskCompleted()
        {
            GameControllerBase.TaskManager.NotifyForCompletedTask(this);

            if (OnTaskCompleted != null)
                OnTaskCompleted();
        }
    }
}
