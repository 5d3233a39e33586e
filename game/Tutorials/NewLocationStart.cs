/*
 * Plays the opening dialog of a new location. It waits for the clouds to stop and fades the HUD
 * buttons out, waiting for the fade to end, then plays a four-message dialog. The last message
 * carries a zoom to position (19, 52) at level 5. The current quest object's popup is hidden
 * during the dialog and shown again afterwards, and then the HUD buttons fade back in.
 */
using System.Collections;
using Game;
using Game.Windows.UnityGui;
using Quests;
using static Map.MapPanZoom;
using UnityEngine;

namespace Tutorials
{
    public class NewLocationStart : Base
    {
        protected override IEnumerator Run()
        {
            CloudsTransition clouds = Singleton<Main>.Instance.synchronizer.cloudsTransition;
            while (clouds.AreMoving)
            {
                yield return null;
            }
            // Unlike MapFlashback, this yields on the HUD fade, so the dialog starts only after
            // the buttons are hidden.
            yield return StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(false));

            DialogDescription dialogDescr = new DialogDescription();
            // The zoom position is set directly as (19, 52), not taken from a darkness part. It is
            // attached to the fourth message only.
            MapPanZoomDescription zoomDescr = new MapPanZoomDescription();
            zoomDescr.m_Duration = 1f;
            zoomDescr.m_PositionX = 19;
            zoomDescr.m_PositionY = 52;
            zoomDescr.m_Zoom = 5;
            dialogDescr.Dialog = new System.Collections.Generic.List<DialogMessage>
            {
                new DialogMessage(CitizenName.GirlAssistant,
                    "Quests/loc01q00line01",
                    DialogMessage.MessageEmotion.Narrative),
                new DialogMessage(CitizenName.Councillor,
                    "Quests/loc01q00line02",
                    DialogMessage.MessageEmotion.Narrative, true),
                new DialogMessage(CitizenName.GirlAssistant,
                    "Quests/loc01q00line03",
                    DialogMessage.MessageEmotion.Narrative, true),
                new DialogMessage(CitizenName.Councillor,
                    "Quests/loc01q00line04",
                    DialogMessage.MessageEmotion.Narrative, true, zoomDescr)
            };
            CutSceneManager cutScene = Singleton<CutSceneManager>.Instance;
            TouchLocker.Unlock();
            IQuestObject currentQuestObject = Singleton<GameQuestsSingleton>.Instance.QuestsManager.QuestObjectsController.GetCurrentQuestObject();
            currentQuestObject.PopupQuestTouchInstance.Hide();
            cutScene.PlayDialog(DialogType.Tutorial, dialogDescr, false);
            yield return map.StartCoroutine(WaitForDialogEnd());
            currentQuestObject.PopupQuestTouchInstance.Show();
            // The HUD buttons fade back in last, and Run waits for that fade before ending.
            yield return map.StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(true));
        }

        private IEnumerator WaitForDialogEnd()
        {
            CutSceneManager cutScene = Singleton<CutSceneManager>.Instance;
            while (cutScene.IsDialogPlaying)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
