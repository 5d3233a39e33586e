/*
 * Guides the player through restoring a broken wooden statue. Run waits for transitions, windows,
 * HUD movement and cutscene dialogs to settle, then finds the current location's objects with
 * identifier "d_statue_wood_broken". Part runs only if there are at least two and the player's
 * currency covers the first statue's upgrade cost. Part locks character desires, hides and blocks
 * the HUD, and zooms and locks scrolling on the first statue. It then loops, prompting the player
 * to select the statue and press its upgrade button, until the Restorate signal sets
 * m_RestorationButtonClicked. Afterwards it briefly reveals the top panel, zooms away, undoes
 * every lock, and brings the HUD buttons back.
 */
namespace Tutorials
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using Game;
	using Game.Windows.UnityGui;
	using Map;
	using Map.MapObjectHUD;
	using Map.Minions;
	using Quests;

	public class ToDoList : Base
	{
		protected override int TutorialAnalyticsId
		{
			get { return 135; }
		}

		bool m_RestorationButtonClicked;
		List<MapObject> _mapObjects;
		bool find = true;

		protected override IEnumerator Run()
		{
			CloudsTransition cloudsTransition = Singleton<Main>.Instance.synchronizer.cloudsTransition;
			CaseTransition caseTransition = Singleton<Main>.Instance.synchronizer.caseTransition;
			// The map must also be active in the hierarchy before the tutorial continues.
			while (cloudsTransition.AreMoving || 
					caseTransition.IsRunning || 
					!map.gameObject.activeInHierarchy) {
				yield return null;
			}

			while (DialogsManager.IsAnyWindowActive() || map.m_HUD.IsHudMoving || !map.m_HUD.IsHudShown) {
				yield return null;
			}

			CutSceneManager cutSceneManager = Singleton<CutSceneManager>.Instance;
			while(cutSceneManager.IsDialogPlaying)
			{
				yield return null;
			}

			GameLocationsManager locationsManager = Singleton<GameQuestsSingleton>.Instance.GameLocationsManager;
			_mapObjects = map.MapObjectsController.mapObjects.FindAll(m => { return m.m_LocationId == locationsManager.CurrentLocationId && m.identifier == "d_statue_wood_broken"; });

			// The currency cost that GetCost returns for the first statue's first upgrade, or 0
			// when no statue is found. For example, a cost of 50 with 40 currency means Part does
			// not run.
			int upgradePrice = (_mapObjects.Count > 0 && _mapObjects[0] != null)? GameMapObjectsConfig.Instance.GetCost(_mapObjects[0].possibleUpgrades[0], 1).Currency.Cost.Val:0;
			bool tryToRestoreSecondDecoration = _mapObjects.Count > 0 && _mapObjects[0] != null && (Game.State.current.GameCurrency.Val >= upgradePrice);
			
			// At least two statues are required, even though only the first is used.
			if(_mapObjects.Count > 1 && tryToRestoreSecondDecoration)
			{
				yield return StartCoroutine(Part());
			}
		}

		IEnumerator Part()
		{
			Singleton<GameQuestsSingleton>.Instance.CharacterHelpDesiresManager.ApplySpecialLock();

			yield return StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(false));
			map.m_HUD.ForceBlockHud = true;

			SendPassedStepToAnalytics(1);

			Vector2 zoomPosition = map.Cell2WorldPosition(_mapObjects[0].x + 0.5f, _mapObjects[0].y - 0.5f);
			map.mapPanZoom.ZoomTo(2.8f, zoomPosition, 2f);
			map.mapPanZoom.LockScroll();

			// Runs alongside the loop below; its flag ends both this loop and
			// RestoreBrokenDecoration's loop.
			StartCoroutine(WaitForRestoration());

			bool driedTreeSelected = false;
			while(!m_RestorationButtonClicked)
			{
				var uiCamera = Singleton<Main>.Instance.camera3D.gameObject.GetComponent<UICamera>();
				// With nothing selected, a helper arrow is placed over the statue and dragging is
				// ignored until some building is selected.
				if(map.MapObjectsController.selectedObject == null)
				{
					Informer helperArrow = (Informer)_mapObjects[0].CreateHUD("HelperArrow");
					helperArrow.ShowArrow(TutorialArrow.Side.Top);
					uiCamera.ignoreDrag = true;

					this.tutorial.message.Show(CitizenName.Councillor, "Tutorial/tutorial_step_130.10", 0.75f, -550f, true, string.Empty);
					yield return WaitForSignal(Tutorial.Signal.BuildingSelected);
					_mapObjects[0].RemoveHUD("HelperArrow");
					
					uiCamera.ignoreDrag = false;
				}

				// If a different object was selected, it is unselected in the else branch and the
				// loop prompts again.
				driedTreeSelected = map.MapObjectsController.selectedObject == _mapObjects[0];

				if(driedTreeSelected)
				{
					uiCamera.ignoreDrag = true;

					SendPassedStepToAnalytics(2);
					// Points the arrow at the first upgrade button in the HUD.
					this.tutorial.arrow.Highlight(map.m_HUD.GetFirstUpgradeButton().AttachedButton.image, TutorialArrow.Side.Left, -30, 0);
					tutorial.message.Show(CitizenName.Councillor, "Tutorial/tutorial_step_130.20", 0.55f, -550f, true, string.Empty);

					yield return StartCoroutine(RestoreBrokenDecoration(_mapObjects[0]));

					SendPassedStepToAnalytics(3);
					// The top panel is revealed with the life, dust, quest-stars and coins
					// elements hidden, so only the rest shows. The second callback restores those
					// elements when the panel is hidden again.
					yield return map.StartCoroutine(RevealNewHudElement((RectTransform)map.m_HUD.m_TopPanelController.transform, TutorialArrow.Side.TopRoot,
					                                            () => 
					{
						map.m_HUD.m_LifeAreaButton.gameObject.SetActive(false);
						map.m_HUD.m_DustAreaButton.gameObject.SetActive(false);
						map.m_HUD.m_QuestStarsButton.transform.parent.gameObject.SetActive(false);
						map.m_HUD.m_CoinsButton.transform.parent.gameObject.SetActive(false);
					}));

					tutorial.message.Hide();
					// Waits for the coins indicator animation time before hiding the panel again.
					yield return new WaitForSeconds(map.m_HUD.m_CoinsIndicatorAnimationTime);

					yield return map.StartCoroutine(HideHudElement((RectTransform)map.m_HUD.m_TopPanelController.transform, TutorialArrow.Side.TopRoot, null, 
					                                      () => 
					{
						map.m_HUD.m_LifeAreaButton.gameObject.SetActive(true);
						map.m_HUD.m_DustAreaButton.gameObject.SetActive(true);
						map.m_HUD.m_QuestStarsButton.transform.parent.gameObject.SetActive(true);
						map.m_HUD.m_CoinsButton.transform.parent.gameObject.SetActive(true);
					}));
				}
				else if(map.MapObjectsController.selectedObject != null)
				{
					map.MapObjectsController.selectedObject.select.UnSelect();
				}

				// Dragging is re-enabled at the end of every pass.
				uiCamera.ignoreDrag = false;
			}
			
			float towerPinch = 3.37f;
			Vector3 towerZoom = new Vector3(-17.2F, -6.5F);
			Singleton<Map>.Instance.mapPanZoom.ZoomTo(towerPinch, towerZoom, 0.5f);
			StopCoroutine("WaitForBuildingUnselection");
			
			// The scroll lock, HUD block and special lock set at the start of Part are released
			// here, in reverse order.
			map.mapPanZoom.UnlockScroll();
			map.m_HUD.ForceBlockHud = false;
			Singleton<GameQuestsSingleton>.Instance.CharacterHelpDesiresManager.UnapplySpecialLock();

			yield return StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(true));
		}

		/// <summary>
		/// After 0.1 seconds this turns off touch and mouse input on the UI camera, waits 0.3
		/// seconds, then waits for the restoration flag. It then hides the arrow and message and
		/// restores input after 2 seconds. Because the inner loop waits for the flag, the outer
		/// loop makes at most one pass.
		/// </summary>
		IEnumerator RestoreBrokenDecoration(MapObject decoration)
		{
			while(!m_RestorationButtonClicked)
			{
				var uiCamera = Singleton<Main>.Instance.camera3D.gameObject.GetComponent<UICamera>();

				yield return new WaitForSeconds (0.1f);
				uiCamera.ignoreDrag = false;
				uiCamera.useTouch = false;
				uiCamera.useMouse = false;
				uiCamera.ignoreDrag = true;
				
				yield return new WaitForSeconds (0.3f);
				
				while (!m_RestorationButtonClicked) {
					yield return null;
				}
				if (m_RestorationButtonClicked) {
					tutorial.arrow.Hide();
					tutorial.message.Hide();
					yield return new WaitForSeconds (2);
					uiCamera.useTouch=true;
					uiCamera.useMouse = true;
					uiCamera.ignoreDrag = false;
				}
			}
		}

		/// <summary>
		/// Sets the flag that ends Part's loop when the Restorate signal arrives.
		/// </summary>
		IEnumerator WaitForRestoration ()
		{
			yield return WaitForSignal(Tutorial.Signal.Restorate);
			m_RestorationButtonClicked = true;
		}
	}
}
