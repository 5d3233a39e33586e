/*
 * Runs after the fourth quest of the first puzzle. It waits until the clouds stop and quest
 * loc00q03 is finished. If no coin prize is on the map, it shows a councillor message, waits for a
 * tap and drops a 200-coin prize at a fixed cell. On completion it starts the FifthQuest tutorial.
 */
using System.Collections;
using UnityEngine;
using Game;
using Quests;
using Map;

namespace Tutorials
{
    public class Coins : Base
    {
        protected override int TutorialAnalyticsId { get { return 1; } }

        protected override IEnumerator Run()
        {
            CloudsTransition cloudsTransition = Singleton<Game.Main>.Instance.synchronizer.cloudsTransition;
            
            GameQuestsManager questManager = Singleton<GameQuestsSingleton>.Instance.QuestsManager;
            
            PuzzleQuest fourthQuest = questManager.CurrentPuzzle.GetQuest ("loc00q03");
            
            // Polls every 0.1 s of scaled time; both conditions must clear.
            while(cloudsTransition.AreMoving || fourthQuest.State != QuestState.Finished)
                yield return new WaitForSeconds (0.1f);

            // The coin step is skipped when a "coins" prize already exists on the map.
            if (!map.prizes.prizes.Find (prize => prize.identifier == "coins"))
            {
                tutorial.message.Show (CitizenName.Councillor, "tutorial_coins_1", 0.75f, -550);
                // The delay equals the message appear time, so taps only count once the message is
                // fully shown.
                yield return StartCoroutine (WaitForTap (tutorial.message.m_MessageAppearTime));
                tutorial.message.Hide ();

                yield return StartCoroutine (DropCoin());
            }
        }

        protected override void Complete()
        {
            Tutorial.StartTutorial(Tutorial.Type.FifthQuest);
        }

        private IEnumerator DropCoin()
        {
            Vector2 coinFinalCellsPosition = new Vector2(42, 87);
            Vector2 coinFinalPosition = map.Cell2WorldPosition (coinFinalCellsPosition.x, coinFinalCellsPosition.y);
            
            Map.Prizes.Coins coin = map.prizes.CreateAndDropFromSky (coinFinalPosition, "coins") as Map.Prizes.Coins;
            // The icon starts fully transparent.
            coin.icon.color = new Color (coin.icon.color.r, coin.icon.color.g, coin.icon.color.b, 0);
            coin.SetCount (200);
            coin.autoCollectTime = -1;

            // Touches are locked for 0.3 s while the coin starts falling.
            TouchLocker.Lock (-1);
            yield return new WaitForSeconds (0.3f);
            TouchLocker.Unlock (false);
        }
    }
}
