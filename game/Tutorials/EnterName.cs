/*
 * Fires the NameEntered signal at once and finishes, and its completion starts the PuzzleCompleted
 * tutorial. It also holds private helpers for waiting on a dialogue and for playing the goddess
 * appear effect.
 */
using System.Collections;
using UnityEngine;
using Map;
using Game.Windows.UnityGui;

namespace Tutorials
{
    public class EnterName : Base
    {
        protected override int TutorialAnalyticsId { get { return 2; } }

        protected override IEnumerator Run()
        {
            Tutorial.Trigger(Tutorial.Signal.NameEntered);
            yield return null;
        }

        protected override void Complete()
        {
            Tutorial.StartTutorial(Tutorial.Type.PuzzleCompleted);
        }

        private IEnumerator WaitForDialogEnd()
        {
            CutSceneManager cutSceneManager = Singleton<CutSceneManager>.Instance;
            
            while(cutSceneManager.IsDialogPlaying)
                yield return new WaitForSeconds(0.1f);
        }

        private void PlayGoddessAppearEffect(MapObject goddess)
        {
            GameObject appearEffect = Instantiate(map.m_GoddessAppearEffect) as GameObject;
            appearEffect.transform.SetParent(map.m_HUD.transform.parent);
            appearEffect.transform.localScale = Vector3.one;
            // Centres the effect on the goddess's cell by adding half a cell, then converts it to
            // canvas coordinates under the HUD's parent; the effect is destroyed after 5 seconds.
            appearEffect.transform.position = map.FromTownToCanvas(map.Cell2WorldPosition(goddess.x + 0.5f, goddess.y + 0.5f));
            appearEffect.SetActive(true);
            
            Tween.Delay(5, () =>
                {
                    Destroy(appearEffect);
                }).Start();
        }
    }
}
