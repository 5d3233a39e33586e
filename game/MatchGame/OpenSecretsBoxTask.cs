/*
 * Opens a secrets box. Run, unless paused, plays a sound, fires the start callback and plays a
 * secret-box effect at the box view's current world position. When that effect completes, the box
 * game object is destroyed, the task manager is notified and OnTaskCompleted runs.
 */
using UnityEngine;

namespace MatchGame
{
    public class OpenSecretsBoxTask : KillGameElementTask
    {
        private readonly GameElementSecretsBoxView _secretsBoxView;

        public OpenSecretsBoxTask(GameElementSecretsBoxView view)
        {
            _secretsBoxView = view;
        }

        public override void Run()
        {
            if(m_taskOnPause)
                return;
            
            PlayOpenAnimation();
        }

        public override void ForceStop()
        {
            
        }

        private void PlayOpenAnimation()
        {
            Adapters.SoundsAdapter.PlaySound("secretsBox");

            if(OnTaskStart != null)
                OnTaskStart();
            
            var secretBoxEffect = GameControllerBase.EffectController.CreateSecretBoxEffect(_secretsBoxView.transform.position);
            secretBoxEffect.OnEffectComplete +=
                () =>
                {
                    // The box is removed only after the effect ends, so it stays on screen for the
                    // whole animation.
                    Object.Destroy(_secretsBoxView.gameObject);

                    GameControllerBase.TaskManager.NotifyForCompletedTask(this);

                    if(OnTaskCompleted != null)
                        OnTaskCompleted();
                };
        }
    }
}
