/*
 * Picks which onboarding tutorial to start when the town loads. It first marks tutorials as
 * complete for players who should skip them. Then, if no tutorial is running, it starts the first
 * unplayed one in a fixed order. Some later steps also require a given current quest or puzzle
 * state. In alien mode it stops before starting anything.
 */
using Quests;

namespace Tutorials
{
    public static class TutorialOnTownLoadLauncher
    {
        public static void TryToLaunchTutorials()
        {
            // The same quest manager instance is read by every check below.
            GameQuestsManager qm = Singleton<GameQuestsSingleton>.Instance.QuestsManager;

            //if player mot finshed tutorials, check this case
            if (qm.IsMainGameComplete || qm.CurrentPuzzle.ID != "loc00")
            {
                // A player who has finished the main game, or whose puzzle is not loc00, skips all
                // tutorials unless FirstQuestNew was already played.
                if (!Tutorial.IsTutorialPlayed(Tutorial.Type.FirstQuestNew))
                {
                    Tutorial.CompleteAllTutorials();
                }
            }


            // When quest loc00q01 starts with the Goddess and MapIntro is unplayed, these eight
            // are marked complete, so the chain below begins its search at EnterName.
            if (qm.Config.GetQuestById("loc00q01").InitCharacter == CitizenName.Goddess && !Tutorial.IsTutorialPlayed(Tutorial.Type.MapIntro))
            {
                Tutorial.CompleteSomeTutorials(new[]
                {
                    Tutorial.Type.MapIntro,
                    Tutorial.Type.MapFlashback,
                    Tutorial.Type.FirstQuestNew,
                    Tutorial.Type.Puzzle,
                    Tutorial.Type.SecondQuestNew, 
                    Tutorial.Type.ThirdQuestNew,
                    Tutorial.Type.FourthQuest,
                    Tutorial.Type.PuzzleCompleted
                });
            }

            // HACK: in alien mode tutorial has unexpected flow so just check main tutorial playing state and do nothing if it in progress,
            if (Game.State.current.isAlien)
                return;

            // Starts at most one tutorial per call, the first unplayed one in this order. For
            // example, with MapIntro and MapFlashback played and FirstQuestNew not, only
            // FirstQuestNew starts.
            if (!Tutorial.IsTutorialActive())
            {
                if (!Tutorial.IsTutorialPlayed(Tutorial.Type.MapIntro))
                {
                    Tutorial.StartTutorial(Tutorial.Type.MapIntro);
                }
                else if (!Tutorial.IsTutorialPlayed(Tutorial.Type.MapFlashback))
                {
                    Tutorial.StartTutorial(Tutorial.Type.MapFlashback);
                }
                else if (!Tutorial.IsTutorialPlayed(Tutorial.Type.FirstQuestNew))
                {
                    Tutorial.StartTutorial(Tutorial.Type.FirstQuestNew);
                }
                else if (!Tutorial.IsTutorialPlayed(Tutorial.Type.Puzzle))
                {
                    Tutorial.StartTutorial(Tutorial.Type.Puzzle);
                }
                else if (!Tutorial.IsTutorialPlayed(Tutorial.Type.SecondQuestNew))
                {
                    Tutorial.StartTutorial(Tutorial.Type.SecondQuestNew);
                }
                else if (!Tutorial.IsTutorialPlayed(Tutorial.Type.ThirdQuestNew))
                {
                    Tutorial.StartTutorial(Tutorial.Type.ThirdQuestNew);
                }
                else if (!Tutorial.IsTutorialPlayed(Tutorial.Type.EnterName)
                         && qm.CurrentQuest != null
                         && qm.CurrentQuest.ID == "loc00q04" && qm.CurrentQuest.State > QuestState.Started)
                {
                    Tutorial.StartTutorial(Tutorial.Type.EnterName);
                }
                else if (!Tutorial.IsTutorialPlayed(Tutorial.Type.PuzzleCompleted) && qm.CurrentState == PuzzleState.NeedDigging)
                {
                    Tutorial.StartTutorial(Tutorial.Type.PuzzleCompleted);
                }
                else if (!Tutorial.IsTutorialPlayed(Tutorial.Type.RestoreAllDecoration) 
                    && qm.CurrentQuest != null
                    && qm.CurrentQuest.ID == "loc01q00")
                {
                    Tutorial.StartTutorial(Tutorial.Type.RestoreAllDecoration);
                }
                else if (!Tutorial.IsTutorialPlayed(Tutorial.Type.ToDoList) 
                    && qm.CurrentQuest != null
                    && qm.CurrentQuest.ID == "loc01q02")
                {
                    Tutorial.StartTutorial(Tutorial.Type.ToDoList);
                }
                else if (!Tutorial.IsTutorialPlayed(Tutorial.Type.Decoration) 
                    && qm.CurrentQuest != null
                    && qm.CurrentQuest.ID == "loc01q04")
                {
                    Tutorial.StartTutorial(Tutorial.Type.Decoration);
                }
            }
        }
    }
}
