/*
 * Runs quest loc00q00 as a fixed sequence. HUD buttons are switched off. Each TownPart plays the
 * quest-start dialog and then launches the first playable match-3 level directly. Run repeats this
 * until a match-3 ends with a completed game, then waits for the quest to complete. Complete
 * chains the second-quest tutorial.
 */
using System;
using System.Collections;
using Game;
using Quests;
using Map.Minions;
using Game.Windows.UnityGui;
using UnityEngine;
using static Tutorial;


namespace Tutorials
{
    /// <summary>
    /// Class for FirstQuest tutorial
    /// </summary>
    public class FirstQuest : Base
    {
        /// <summary>
        /// Static, so a recorded win carries into later runs of this tutorial.
        /// </summary>
        static bool wonM3 = false;

        protected override IEnumerator Run()
        {
            var questManager = Singleton<GameQuestsSingleton>.Instance.QuestsManager;
            var firstQuest = questManager.CurrentPuzzle.GetQuest("loc00q00");

            if (firstQuest.State != QuestState.Finished)
            {
                wonM3 |= firstQuest.Levels[0].IsDone;
                StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(false));

                while (wonM3 == false)
                {
                    yield return StartCoroutine(TownPart());

                    yield return WaitForSignal(Signal.PuzzleQuit);
                    while (GameQuestsSingleton.Instance.QuestsManager.M3State != Match3State.Match3Finished)
                    {
                        yield return new WaitForSeconds(0.1f);
                    }
                    // Any completed game counts as the win; an empty list sends the player through
                    // TownPart again.
                    wonM3 = GameQuestsSingleton.LevelResult.CompletedGames.Length > 0;
                }

                yield return WaitForSignal(Signal.QuestCompleted);
            }
        }

        protected override void Complete()
        {
            // Hands over to the second-quest tutorial.
            Tutorial.StartTutorial(Tutorial.Type.SecondQuest);
        }

        /// <summary>
        /// Tutorial part in town. Corrutine should be ended when user went to mach-3
        /// </summary>
        /// <returns></returns>
        IEnumerator TownPart()
        {
            var questManager = Singleton<GameQuestsSingleton>.Instance.QuestsManager;
            var firstQuest = questManager.CurrentQuest;

            // Locked here and released below, once both transitions have settled.
            TouchLocker.Lock();

            var cloudsTransition = Main.Instance.synchronizer.cloudsTransition;
            var caseTransition = Main.Instance.synchronizer.caseTransition;

            while (cloudsTransition.AreMovingIn == true)
            {
                yield return null;
            }

            // Hidden as soon as the clouds finish moving in. The level is started from code below,
            // not from the quests window.
            map.m_HUD.m_QuestsButton.gameObject.SetActive(false);

            while (cloudsTransition.AreMoving || caseTransition.State != CaseTransition.CaseState.Hidden)
            {
                yield return null;
            }
            TouchLocker.Unlock(false);
            // Closes open windows before the quest-start dialog plays.
            Adapters.DialogAdapter.HideAllWindows();

            //Showing quest dialog
            yield return StartCoroutine(SpecialCitizensController.Instance.TutorialQuestStart(firstQuest));

            //Select first level and show match3
            questManager.StartFirstPossibleMatch3Level();
        }
    }
}
