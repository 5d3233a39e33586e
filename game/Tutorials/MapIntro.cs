/*
 * Runs the opening map tutorial. With touch locked and the HUD buttons fading out, it waits for
 * the clouds to stop and plays one councillor dialog. It then brings the clouds in and, once they
 * have finished moving in, loads the town flashback arrangement. Complete starts MapFlashback and
 * sends the clouds out; MapFlashback's Run begins by waiting for the clouds to stop moving.
 */
using Game;
using Game.Windows.UnityGui;
using Map;
using Quests;
using System.Collections;
using UnityEngine;

namespace Tutorials
{
    public class MapIntro : Base
    {
        protected override int TutorialAnalyticsId
        {
            get
            {
                return 20;
            }
        }

        protected override IEnumerator Run()
        {
            // Touch is locked before the HUD fade and stays locked until the single dialog has
            // ended.
            TouchLocker.Lock();
            StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(false));
            StartCoroutine(WaitAndHidePopup());
            CloudsTransition clouds = Singleton<Main>.Instance.synchronizer.cloudsTransition;
            while (clouds.AreMoving)
            {
                yield return null;
            }

            DialogDescription dialogDescr = new DialogDescription
            {
                Dialog = new System.Collections.Generic.List<DialogMessage>
                {
                    new DialogMessage(CitizenName.Councillor,
                                        "Tutorial/tutorial_step_20.10",
                                        DialogMessage.MessageEmotion.Narrative)
                }
            };
            SendPassedStepToAnalytics(10);
            CutSceneManager cutScene = Singleton<CutSceneManager>.Instance;
            cutScene.PlayDialog(DialogType.Tutorial, dialogDescr, false);
            yield return map.StartCoroutine(WaitForDialogEnd());
            TouchLocker.Unlock();

            // CloudsIn is started here, and the loop below waits for it to finish before the
            // flashback loads.
            Singleton<Main>.Instance.synchronizer.cloudsTransition.CloudsIn(null);

            while (clouds.AreMovingIn)
            {
                yield return null;
            }

            // LoadTownFlashback runs only after AreMovingIn turns false.
            map.MapArrangementActionsController.LoadTownFlashback();
        }

        private IEnumerator WaitAndHidePopup()
        {
            // Waits 1.2 seconds, then hides the quest popup on the current quest's init building.
            yield return new WaitForSeconds(1.2f);
            PuzzleQuest currentQuest = Singleton<GameQuestsSingleton>.Instance.QuestsManager.CurrentQuest;
            MapObject building = map.MapObjectsController.FindExistingObject(currentQuest.InitBuilding);
            var mapObjectQuest = building.GetComponent<MapObjectQuest>();
            mapObjectQuest.PopupQuestTouchInstance.Hide();
        }

        private IEnumerator WaitForDialogEnd()
        {
            CutSceneManager cutScene = Singleton<CutSceneManager>.Instance;
            while (cutScene.IsDialogPlaying)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }

        protected override void Complete()
        {
            // Starts MapFlashback before sending the clouds out.
            Tutorial.StartTutorial(Tutorial.Type.MapFlashback);
            Singleton<Main>.Instance.synchronizer.cloudsTransition.CloudsOut(null);
        }
    }
}
