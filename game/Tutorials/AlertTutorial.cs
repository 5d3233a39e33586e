/*
 * Points at the quests button with a councillor message that states how many levels of the current
 * quest remain, and hides it after three seconds. Two early paths share forceHide with Run. A
 * QuestMatchGame signal or the first window that opens hides the message and arrow itself, so Run
 * then skips its own hide and the extra second. Complete removes the window handler and clears the
 * infinity flag that Run set.
 */
using System.Collections;

using Quests;
using Game.Windows.UnityGui;

using UnityEngine;

using Loc = I2.Loc.LocalizationManager;

namespace Tutorials
{
    /// <summary>
    /// AlertTutorial class
    /// </summary>
    public class AlertTutorial : Base
    {
        bool forceHide;

        protected override IEnumerator Run()
        {
            forceHide = false;
            StartCoroutine(WaitForPlayButtonClick());
            DialogsManager.onSomeWindowOpened += SomeWindowOpened;
            Tutorial._isActiveInfinityTutorial = true;
            var questsManager = GameQuestsSingleton.Instance.QuestsManager;
            // With 5 levels and 2 done, 3 goes into the term's placeholder.
            string localize = string.Format(Loc.GetTermTranslation("hud_allert_star"), (questsManager.CurrentQuest.Levels.Count - questsManager.CurrentQuest.DoneLevelsCount));
            tutorial.arrow.Highlight(map.m_HUD.m_QuestsButton.AttachedButton.image, TutorialArrow.Side.Left, -30, 0);
            tutorial.message.Show(CitizenName.Councillor, localize, 0.75f, -500f, false);
            yield return new WaitForSeconds(3);
            if (!forceHide)
            {
                tutorial.message.Hide();
                tutorial.arrow.Hide();
                yield return new WaitForSeconds(1f);
            }
        }

        IEnumerator WaitForPlayButtonClick()
        {
            yield return WaitForSignal(Tutorial.Signal.QuestMatchGame);
            tutorial.message.Hide();
            tutorial.arrow.Hide();
            forceHide = true;
        }

        void SomeWindowOpened(string windowName)
        {
            // Unsubscribes at once, so only the first window that opens triggers a hide.
            DialogsManager.onSomeWindowOpened -= SomeWindowOpened;
            tutorial.message.Hide();
            tutorial.arrow.Hide();
            forceHide = true;
        }

        protected override void Complete()
        {
            // Removing a handler that is no longer attached does nothing, so this is harmless
            // after SomeWindowOpened has already run.
            DialogsManager.onSomeWindowOpened -= SomeWindowOpened;
            Tutorial._isActiveInfinityTutorial = false;
        }
    }
}
