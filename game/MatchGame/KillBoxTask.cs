/*
 * Damages a box element as a task, using the state and level captured at construction. An Active
 * box plays a change effect that then updates the box image. A Kill box runs a hook, destroys the
 * box and plays the kill effect. Both paths report completion when their effect ends.
 */
using UnityEngine;

namespace MatchGame
{
    public class KillBoxTask : KillGameElementTask
    {
        GameElementBoxView _gameElementBoxView;

        BoxModel.BoxStates m_boxState;
        BoxModel.BoxLevels m_boxLevel;

        GameElementBoxView.BoxComponentsColor _componentsColor;

        /// <summary>
        /// This optional hook runs only on the kill path, before the box object is destroyed.
        /// </summary>
        public System.Action ActionOnKillTaskRun { get; set; }

        public KillBoxTask(GameElementBoxView gameElementBoxView, GameElementBoxView.BoxComponentsColor _components)
        {
            _gameElementBoxView = gameElementBoxView;
            _componentsColor = _components;

            m_boxState = _gameElementBoxView.Model.State;
            m_boxLevel = _gameElementBoxView.Model.Level;
            // The debug label holds the level, then the state, joined by " | ".
            DebugParams = m_boxLevel.ToString() + " | " + m_boxState.ToString();
        }

        public override void Run()
        {
            if (m_taskOnPause == true)
            {
                return;
            }

            // A destroyed view completes the task immediately, and the sound below is not reached.
            if (_gameElementBoxView == null)
            {
                m_taskCompleted = true;
                if (OnTaskCompleted != null)
                    OnTaskCompleted();
                GameControllerBase.TaskManager.NotifyForCompletedTask(this);
                return;
            }

            // Only Active and Kill start an effect. For any other state only the sound plays, and
            // no completion is reported from here.
            switch (m_boxState)
            {
                case BoxModel.BoxStates.Active:
                {
                    PlayChangeAnimation();
                    break;
                }
                case BoxModel.BoxStates.Kill:
                {
                    PlayKillAnimation();
                    break;
                }
            }
            
            Adapters.SoundsAdapter.PlaySound("BoxLevelDown");
        }

        public override void ForceStop()
        {
            // Only reports completion; no effect is stopped.
            GameControllerBase.TaskManager.NotifyForCompletedTask(this);
        }

        private void PlayKillAnimation()
        {
            if (ActionOnKillTaskRun != null)
                ActionOnKillTaskRun();

            // Unity defers Destroy to the end of the frame, so the box's transform is still
            // readable on the next line.
            UnityEngine.Object.Destroy(_gameElementBoxView.gameObject);

            EffectView effectView = GameControllerBase.EffectController.CreateEffect(_gameElementBoxView.gameObject.transform.position, m_boxState, m_boxLevel, _componentsColor);
            
            effectView.OnEffectComplete += delegate
            {
                m_taskCompleted = true;
                if (OnTaskCompleted != null)
                    OnTaskCompleted();
                GameControllerBase.TaskManager.NotifyForCompletedTask(this);
            };
        }

        private void PlayChangeAnimation()
        {
            EffectView effectView = GameControllerBase.EffectController.CreateEffect(_gameElementBoxView.gameObject.transform.position, m_boxState, m_boxLevel, _componentsColor);

            effectView.OnEffectComplete += delegate
            {
                m_taskCompleted = true;
                // The image uses the level captured at construction. It is skipped if the box was
                // destroyed while the effect played, but the completion flag is set either way.
                if (_gameElementBoxView != null)
                    _gameElementBoxView.SetImage(m_boxLevel);
                if (OnTaskCompleted != null)
                    OnTaskCompleted();
                GameControllerBase.TaskManager.NotifyForCompletedTask(this);
            };
        }
    }
}
