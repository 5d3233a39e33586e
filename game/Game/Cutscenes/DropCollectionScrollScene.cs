/*
 * Delivers a collection item in one of two ways. One drops a collection-reward prize on a map cell
 * after squeezing the reward window. The other reveals the item through a puzzle animation and a
 * grab window, then opens the collections window at the item's page. That direct flow polls every
 * frame for window state, and only after the windows close does it reward the puzzle quest and
 * call the prize-complete action.
 */
using System;
using System.Collections;
using uGui;
using UnityEngine;
namespace Game.Cutscenes
{
	public class DropCollectionScrollScene : AbstractRewardScene
	{
		public static void Run(string collectionItemId, int scrollPositionX, int scrollPositionY, Action callback, Action prizeComplete)
		{
			Singleton<Map.Map>.Instance.StartCoroutine(SqueezeRewardWindowAndDoMagic(collectionItemId, scrollPositionX, scrollPositionY, callback, prizeComplete));
		}
		public static void Run(string collectionItemId, Action prizeComplete)
		{
			Singleton<Map.Map>.Instance.StartCoroutine(StartCollectionAnimationWithWindow(collectionItemId, prizeComplete));
		}
		private static IEnumerator StartCollectionAnimationWithWindow(string collectionItemId, Action prizeComplete)
		{
			Map.Map map = Singleton<Map.Map>.Instance;
			Quests.GameQuestsSingleton.Instance.GameCollectionsManager.RevealNewCollectionItem(collectionItemId);
			yield return Quests.GameQuestsSingleton.Instance.QuestsManager.QuestObjectsController.PuzzleAnimation((Vector2)map.m_HUD.transform.position, delegate
			{
			}
			);
			WindowAnimationController collectionWindowFsm = DialogsManager.GetWindowFSMUnityUI("CollectionGrabWindow", string.Empty);
			CollectionGrabWindow collectionWindow = collectionWindowFsm.GetComponent<CollectionGrabWindow>();
			Action onTapContinue = delegate
			{
				collectionWindowFsm.Hide(false, true);
			};
			collectionWindow.Init(collectionItemId, onTapContinue);
			collectionWindowFsm.Show(0.43f);
			// Waits until the grab window, hidden by its continue tap, and any other window are
			// closed.
			while (DialogsManager.IsAnyWindowActive())
			{
				yield return null;
			}
			WindowAnimationController collectionsWindowAc = DialogsManager.GetWindowFSMUnityUI("CollectionsWindow", string.Empty);
			Map.CollectionsWindow collectionsWindow = DialogsManager.GetWindowReference<Map.CollectionsWindow>("CollectionsWindow");
			collectionsWindow.Init();
			bool isShowed = false;
			// Set when the show animation ends, so the page is opened only on a fully shown
			// window.
			collectionsWindowAc.OnEndShowWindow = delegate
			{
				isShowed = true;
			};
			collectionsWindowAc.Show(0.43f);
			// Windows stay locked while the page opens and the four-second item effect plays.
			WindowsLocker.Lock();
			while (!isShowed)
			{
				yield return null;
			}
			// OpenPageWithItem returns how many seconds to wait.
			yield return new WaitForSeconds(collectionsWindow.OpenPageWithItem(collectionItemId));
			collectionsWindow.PlayEffectOnItem(collectionItemId);
			yield return new WaitForSeconds(4f);
			WindowsLocker.Unlock();
			// Quest rewarding waits until all windows are closed and the collections window is no
			// longer starting a build reward.
			while (DialogsManager.IsAnyWindowActive() || collectionsWindow.IsStartBuildReward)
			{
				yield return null;
			}
			Quests.GameQuestsSingleton.Instance.QuestsManager.OnPuzzleQuestRewarded();
			map.m_HUD.UpdateUndoneQuestsCount();
			if (prizeComplete != null)
			{
				prizeComplete();
			}
			yield break;
		}
		private static IEnumerator SqueezeRewardWindowAndDoMagic(string collectionItemId, int scrollPositionX, int scrollPositionY, Action callback, Action Prizecomplete)
		{
			Map.Map map = Singleton<Map.Map>.Instance;
			Vector3 rewardPosition = map.Cell2WorldPosition(scrollPositionX, scrollPositionY);
			// Fixed depth of -2 for the dropped reward.
			rewardPosition.z = -2f;
			yield return map.StartCoroutine(SqueezeRewardWindow(rewardPosition));
			Map.Prizes.CollectionReward reward = map.prizes.Create(rewardPosition, "collectionreward") as Map.Prizes.CollectionReward;
			reward.CollectionItemId = collectionItemId;
			// Callback and prize-complete run right after the prize is created, without waiting
			// for it to be collected.
			if (callback != null)
			{
				callback();
			}
			if (Prizecomplete != null)
			{
				Prizecomplete();
			}
			yield break;
		}
	}
}
