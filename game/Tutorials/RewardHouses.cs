/*
 * Guides the player to collect the dust prize from the town hall. After hiding the town UI and
 * waiting for the clouds, the guided part runs only if the town hall's PrizeBuilding is ready to
 * drop; otherwise the UI is simply switched back on. The guided part locks touch, hides the HUD
 * buttons and the quest citizen's popup, then steps through three councillor messages. Between
 * messages it zooms to the town hall, clicks its informer in code, and marks the dust prize for
 * the tutorial. It then unlocks touch, reveals the dust indicator, and waits for
 * DustRewardCollected. Finally it restores the UI, the popup and the HUD buttons, and Complete
 * starts ThirdQuestNew.
 */
namespace Tutorials
{
	using UnityEngine;
	using System.Collections;
	using Game;
	using Game.Windows.UnityGui;
	using Map;
	using Map.Buildings;
	using Map.Minions;
	using Map.MapObjectHUD;
	using Map.Prizes;
	using Quests;

	public class RewardHouses : Base
	{
		protected override int TutorialAnalyticsId
		{
			get { return 130; }
		}

		protected override IEnumerator Run()
		{
			map.TownUISwitcher.SwitchUI(false, false, false);
			CloudsTransition clouds = Singleton<Main>.Instance.synchronizer.cloudsTransition;
			// This is read before waiting. If the clouds are already still on entry, the run
			// counts as launched from the previous tutorial and gets an extra 0.3-second pause
			// before the HUD fades.
			bool launchedFromPreviousTutorial = !clouds.AreMoving;
			while(clouds.AreMoving)
			{
				yield return null;
			}
			
			MapObject townHall = map.MapObjectsController.FindExistingObject("b_townHall");
			PrizeBuilding townhallAsGarden = townHall.GetComponent<PrizeBuilding>();
			if (townhallAsGarden.IsReadyToDrop)
			{
				SpecialCitizensController specialCitizensController = Singleton<SpecialCitizensController>.Instance;
				GameQuestsManager questsManager = Singleton<GameQuestsSingleton>.Instance.QuestsManager;
				var _citizen = specialCitizensController.GetCitizen(questsManager.CurrentQuest.InitCharacter);
				_citizen.PopupQuestTouchInstance.Hide();

				// Touch stays locked from here until the Unlock just before the third message,
				// after the dust has dropped.
				TouchLocker.Lock(-1);

				if (launchedFromPreviousTutorial)
				{
					yield return new WaitForSeconds(0.3f);
				}

				yield return StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(false));

				SendPassedStepToAnalytics(10);
				tutorial.message.Show(CitizenName.Councillor, "Tutorial/tutorial_step_130.10", 0.75f, -550f, true, string.Empty);

				yield return StartCoroutine(WaitForTap (tutorial.message.m_MessageAppearTime));
				// The zoom target is offset by 4 cells in x and y from the town hall's cell.
				Vector2 zoomPosition = map.Cell2WorldPosition(townHall.x + 4, townHall.y + 4);
				map.mapPanZoom.ZoomTo(6f, zoomPosition, 1f);

				townhallAsGarden.ShowInformer();
				townHall.hudsTransform.gameObject.SetActive(true);

				// The garden informer HUD may not exist; the arrow is shown only when it is found.
				Informer gardenInformer = (Informer)townHall.GetHUD("InformerGarden");
				if(gardenInformer != null)
				{
					gardenInformer.ShowArrow(TutorialArrow.Side.Left);
				}

				SendPassedStepToAnalytics(20);
				tutorial.message.Show(CitizenName.Councillor, "Tutorial/tutorial_step_130.20", 0.75f, -550f, true, string.Empty);
				
				yield return StartCoroutine(WaitForTap (tutorial.message.m_MessageAppearTime));
				// Clicking the informer in code triggers the drop. DropPrize then finds the prize
				// with identifier "dust" and, if it is a Dust, makes it tutorial-only with no
				// auto-collect delay and an arrow. Its return value is not used.
				townHall.building.OnInformerClicked();
				DropPrize<global::Map.Prizes.Dust>("dust");
				zoomPosition = map.Cell2WorldPosition(townHall.x, townHall.y);
				map.mapPanZoom.ZoomTo(6f, zoomPosition, 1f);
				yield return new WaitForSeconds(1);

				SendPassedStepToAnalytics(30);
				// Touch is unlocked here so the player can tap the dropped dust; the tutorial does
				// not continue until DustRewardCollected arrives.
				TouchLocker.Unlock();
				tutorial.message.Show(CitizenName.Councillor, "Tutorial/tutorial_step_130.30", 0.75f, -550f, true, string.Empty);
				GameObject dustIndicatorGO = map.m_HUD.m_DustButton.transform.parent.gameObject;
				
				yield return StartCoroutine(RevealNewHudElement(dustIndicatorGO.GetComponent<RectTransform>(),TutorialArrow.Side.Left, () => dustIndicatorGO.SetActive(true)));
				yield return WaitForSignal(Tutorial.Signal.DustRewardCollected);
				tutorial.message.Hide();
				yield return new WaitForSeconds(1);

				map.TownUISwitcher.SwitchUI(true, true, true);
				_citizen.PopupQuestTouchInstance.Show();
				// Once the indicator is hidden, the callback disables the dust button's attached
				// button.
				yield return StartCoroutine(HideHudElement(dustIndicatorGO.GetComponent<RectTransform>(),TutorialArrow.Side.Left, () => map.m_HUD.m_DustButton.AttachedButton.enabled = false));
				yield return StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(true));
			}
			else
			{
				map.TownUISwitcher.SwitchUI(true, true, true);
			}
		}

		/// <summary>
		/// Returns the first prize with a matching identifier, cast as T. It returns null if no
		/// prize matches or the match is not a T, and in that case nothing is changed.
		/// </summary>
		private T DropPrize<T>(string identifier) where T : global::Map.Prizes.Base
		{
			T prize = map.prizes.prizes.Find(p => p.identifier == identifier) as T;
			if (prize != null)
			{
				prize.autoCollectTime = 0;
				prize.m_IsTutorial = true;
				prize.ShowArrow();
				return prize;
			}

			return null;
		}

		protected override void Complete()
		{
			Tutorial.StartTutorial(Tutorial.Type.ThirdQuestNew);
		}
	}
}
