/*
 * Animates several game elements merging into a new super element. Run collapses the super element
 * and aims a CreateSuperChip effect at it from the merged elements. It reports completion at the
 * effect's progress point. The merged elements are destroyed only when the effect fully ends.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MatchGame
{
    public class CreateSuperCellTask : KillGameElementTask
    {
        private CreateSuperChip m_createSuperChipEffect;

        private List<GameElementBaseView> m_gameElements;
        private GameElementBaseView m_superElement;

        public CreateSuperCellTask(List<GameElementBaseView> gameElements, GameElementBaseView superElement)
        {
            m_gameElements = gameElements;
            m_superElement = superElement;
            DebugParams = superElement.ToString();
        }

        public override void Run()
        {
            var superElement = m_superElement.gameObject.transform as RectTransform;
            // Zero times any factor is zero, so the super element starts fully collapsed.
            superElement.localScale = Vector3.zero * 0.01f;

            m_superElement.StopElasticMove(true);

            m_createSuperChipEffect = GameControllerBase.EffectManager.GetEffect<CreateSuperChip>();
            var gameElements = new RectTransform[m_gameElements.Count];
            for (int i = 0; i < gameElements.Length; i++)
            {
                gameElements[i] = m_gameElements[i].transform as RectTransform;
            }
            m_createSuperChipEffect.Configurations(superElement.position, superElement, gameElements);
            
            // Each participant is marked here and unmarked in the Play completion below, so the
            // marks span the whole effect.
            m_superElement.AddPlayEffect();
            foreach (var gameElement in m_gameElements)
            {
                gameElement.AddPlayEffect();
            }

            m_createSuperChipEffect.ProgressDelay = 0.08f;
            // Fires after the 0.08 progress delay. Elastic movement resumes, and the task manager
            // is notified before OnTaskCompleted is raised, while the effect is still playing.
            m_createSuperChipEffect.OnProgressAction += () =>
            { 
                m_superElement.StartElasticMove();
                GameControllerBase.TaskManager.NotifyForCompletedTask(this);
                if (OnTaskCompleted != null)
                    OnTaskCompleted();
            };
            
            m_createSuperChipEffect.Play(null, () => 
            {
                m_superElement.RemovePlayEffect();
                foreach (var gameElement in m_gameElements)
                {
                    gameElement.RemovePlayEffect();
                    // Each merged element is destroyed only after its play mark is removed.
                    gameElement.DestroyGameObject();
                }
            });
            
            Adapters.SoundsAdapter.PlaySound("CreateSuperCellSound");
        }

        public override void ForceStop()
        {
            if(m_createSuperChipEffect != null)
                m_createSuperChipEffect.Stop(EStopMode.Immediate);
            GameControllerBase.TaskManager.NotifyForCompletedTask(this);
        }
    }
}
