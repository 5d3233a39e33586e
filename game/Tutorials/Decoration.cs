/*
 * Guides the player through buying and placing a first decoration. Once transitions, windows and
 * dialogs are idle, it blocks map clicks, hides the town UI and HUD buttons, and moves the store
 * button onto the puzzle button's spot with an arrow. Inside the store it hides item 0, tops up
 * currency so item 1 is affordable and points at its buy button. After the store closes it waits
 * for an object to be carried and its build HUD to unblock. A side coroutine sets
 * isDecorationBuilded on the BuildingStarted signal, ending the outer loop. The HUD is then
 * restored, the top panel is briefly shown, and a two-line quest dialog starts.
 */
using System.Collections;
using UnityEngine;
using Map.MapObjectHUD;
using Game.Windows.UnityGui;
using Map.Minions;
using Quests;
using Map;
using DG.Tweening;

namespace Tutorials
{
	public class Decoration : Base {

	    /// <summary>
	    /// Fetched in Run's inner loop and read again by InternalStoreActions and Complete.
	    /// </summary>
	    private DecorationsWindow decorationsWindow;
	    private bool selectionOBject = false;
	    private UICamera uiCamera;
	    /// <summary>
	    /// The store item at index 1, the one the player is steered to buy. Index 0 is hidden
	    /// during the tutorial and reactivated in Complete.
	    /// </summary>
	    private DecorationItem item;
	    /// <summary>
	    /// Set only by WaitForDecorationDrop when BuildingStarted fires. Run's outer loop polls it
	    /// every 0.1 s.
	    /// </summary>
	    private bool isDecorationBuilded;

	    protected override int TutorialAnalyticsId { get { return 140; } }

        protected override IEnumerator Run()
	    {
	        var cloudsTransition = Game.Main.Instance.synchronizer.cloudsTransition;
            var caseTransition = Game.Main.Instance.synchronizer.caseTransition;

            while (cloudsTransition.AreMoving || caseTransition.IsRunning || !map.gameObject.activeInHierarchy)
            {
                yield return null;
            }

		    while (DialogsManager.IsAnyWindowActive() || map.m_HUD.IsHudMoving || !map.m_HUD.IsHudShown)
		    {
		        yield return null;
		    }

		    CutSceneManager cutSceneManager = Singleton<CutSceneManager>.Instance;

		    while (cutSceneManager.IsDialogPlaying)
		    {
		        yield return null;
		    }

		    SpecialCitizensController citizensController = Singleton<SpecialCitizensController>.Instance;
            GameQuestsManager questsManager = GameQuestsSingleton.Instance.QuestsManager;

            uiCamera = Game.Main.Instance.camera3D.gameObject.GetComponent<UICamera>();
            // Map clicks stay ignored until the store opens, are blocked again while the top panel
            // is shown, and are re-enabled at the very end.
            uiCamera.ignoreMapClick = true;
            map.TownUISwitcher.SwitchUI(false, false, false);

            yield return map.StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(false));
            yield return new WaitForSeconds(0.3f);

            UnityEngine.UI.Image puzzleButton = map.m_HUD.m_PuzzleButton.AttachedButton.image;
            UnityEngine.UI.Button decorationsButton = map.m_HUD.m_BuildingsStoreButton.AttachedButton;
            UnityEngine.UI.Image decorationsButtonImage = decorationsButton.image;
            RectTransform decorationButtonRt = decorationsButton.GetComponent<RectTransform>();
            // Saved so the store button can be put back at its own spot after being moved onto the
            // puzzle button's position.
            Vector3 oldPosition = decorationsButtonImage.rectTransform.localPosition;
            decorationsButtonImage.rectTransform.localPosition = puzzleButton.rectTransform.localPosition;


            isDecorationBuilded = false;
            // Started before the loop, so the BuildingStarted signal is caught whenever it
            // arrives, even in the middle of the store steps.
            StartCoroutine(WaitForDecorationDrop());

            while (!isDecorationBuilded)
            {

                // The whole store walkthrough repeats while no object is being carried, for
                // example when the store is closed without buying. Once an object is moving, only
                // the outer loop keeps polling for the build signal.
                while (map.MapObjectsController.movingObject == null)
                {


                    SendPassedStepToAnalytics(10);

                    tutorial.message.Show(Quests.CitizenName.Bernardo, "Tutorial/tutorial_step_140.10", 0.75f, -500f, true, string.Empty);

                    // The first callback activates the store button but keeps it disabled. The
                    // second callback re-enables it.
                    yield return StartCoroutine(RevealNewHudElement(decorationButtonRt, TutorialArrow.Side.Left, () =>
                    {
                        decorationsButtonImage.gameObject.SetActive(true);
	                    decorationsButton.enabled = false;
                    }, () => decorationsButton.enabled = true));


                    tutorial.arrow.Highlight(decorationsButtonImage, TutorialArrow.Side.Top, 0, 30);
                    // Every HUD button except the store button image is switched off, so the store
                    // is the only reachable action.
                    map.m_HUD.SwitchHUDButtons(false, new[] { decorationsButtonImage });

                    decorationsWindow = DialogsManager.GetWindowReference<DecorationsWindow>("DecorShopWindow");
                    DecorationItem roadItem = decorationsWindow.GetDecorationItem(0);
                    roadItem.gameObject.SetActive(false);
                    item = decorationsWindow.GetDecorationItem(1);

                    // Raises the balance to exactly the item cost. With 40 coins and a cost of
                    // 100, 60 is added and the balance ends at 100. Nothing is added when the
                    // balance already covers the cost.
                    if (Game.State.current.GameCurrency.Val < item.Description.Cost.Currency.Cost.Val)
                        Game.State.current.GameCurrency += item.Description.Cost.Currency.Cost.Val - Game.State.current.GameCurrency.Val;

                    yield return StartCoroutine(WaitForSignal(Tutorial.Signal.DecorationsStoreWindowOpened));

                    uiCamera.ignoreMapClick = false;

                    SendPassedStepToAnalytics(20);
                    tutorial.arrow.Hide();
                    // The button is hidden in parallel, and after a 0.1 s pause the store
                    // walkthrough goes on without waiting for the hide to finish.
                    StartCoroutine(HideHudElement(decorationsButtonImage.GetComponent<RectTransform>(), TutorialArrow.Side.Left, () => { decorationsButton.enabled = false; }));
                    yield return new WaitForSeconds(0.1f);


                    yield return StartCoroutine(InternalStoreActions());
                }

                yield return new WaitForSeconds(0.1f);
            }

            // ForceBlockHud was set during the store step and is lifted here. The top-panel reveal
            // that follows runs with map clicks blocked.
            uiCamera.ignoreMapClick = true;
            decorationsButtonImage.rectTransform.localPosition = oldPosition;
            map.m_HUD.ForceBlockHud = false;
            tutorial.message.Hide();

            // Only the panel frame is revealed. The life, dust, quest-star and coin groups are
            // deactivated first and turned back on in the hide callback below.
            yield return map.StartCoroutine(RevealNewHudElement((RectTransform)map.m_HUD.m_TopPanelController.transform, TutorialArrow.Side.TopRoot, () => {
                map.m_HUD.m_LifeAreaButton.gameObject.SetActive(false);
                map.m_HUD.m_DustAreaButton.gameObject.SetActive(false);

                map.m_HUD.m_QuestStarsButton.transform.parent.gameObject.SetActive(false);

                map.m_HUD.m_CoinsButton.transform.parent.gameObject.SetActive(false);
            }));

            // Waits the coin indicator animation time minus the autocollect delay before hiding
            // the panel. For example, 2.0 − 0.5 gives a 1.5 s wait.
            yield return new WaitForSeconds(map.m_HUD.m_CoinsIndicatorAnimationTime - map.m_HUD.m_CoinsDelayBeforeAutocollect);



            yield return map.StartCoroutine(HideHudElement((RectTransform)map.m_HUD.m_TopPanelController.transform, TutorialArrow.Side.TopRoot, null, () => {
                map.m_HUD.m_LifeAreaButton.gameObject.SetActive(true);
                map.m_HUD.m_DustAreaButton.gameObject.SetActive(true);

                map.m_HUD.m_QuestStarsButton.transform.parent.gameObject.SetActive(true);

                map.m_HUD.m_CoinsButton.transform.parent.gameObject.SetActive(true);
            }));


            // Started on the map object and not awaited, so Run returns while the dialog still
            // plays.
            map.StartCoroutine(PlayQuestStartDialog());
            uiCamera.ignoreMapClick = false;
        }

        /// <summary>
        /// Reactivates item 0, shows item info again and zooms the camera to a fixed map point over
        /// 0.5 s.
        /// </summary>
        protected override void Complete()
        {
			decorationsWindow.GetDecorationItem(0).gameObject.SetActive(true);
			decorationsWindow.HideInfo(true);

			float zoom = 4;
			Vector3 vector = new Vector3(-14.7f, -6.7f);

			Map.Map.Instance.mapPanZoom.ZoomTo(zoom, vector, 0.5f, 0f);
		}

		IEnumerator WaitForDecorationDrop()
		{
			yield return StartCoroutine(WaitForSignal(Tutorial.Signal.BuildingStarted));
			isDecorationBuilded = true;
		}

		IEnumerator InternalStoreActions()
		{
			// The scroll, other buttons and item info are switched off while the player is steered
			// to buy. The same calls with true at the end restore them.
			decorationsWindow.SwitchScroll(false);
			decorationsWindow.DisableButton(false);
			decorationsWindow.HideInfo(false);

			yield return new WaitForSeconds(0.5f);

			item.m_BuyButtonGreen.enabled = true;
			tutorial.message.Show(Quests.CitizenName.Bernardo, "Tutorial/tutorial_step_140.20", 0.75f, -300f, true, string.Empty);

			tutorial.arrow.Highlight(item.m_BuyButtonGreen.image, TutorialArrow.Side.Bottom, 0, -20);

			map.m_HUD.ForceBlockHud = true;
			// The HUD stays force-blocked while the tutorial waits for the store to close after
			// the purchase.
			yield return StartCoroutine(WaitForSignal(Tutorial.Signal.DecorationsStoreWindowClosed));

			tutorial.arrow.Hide();
			// After closing, FindOBject polls every 0.1 s until an object is being carried. Only
			// then is the moving object's Build HUD read.
			yield return StartCoroutine(FindOBject());

			SendPassedStepToAnalytics(30);
			MapObject buildDecoration = map.MapObjectsController.movingObject;
			Build buildingBuildButton = (Build)buildDecoration.GetHUD("Build");
			tutorial.message.Show(Quests.CitizenName.Bernardo, "Tutorial/tutorial_step_140.30", 0.75f, -550f, true, string.Empty);
			// CheckOBject waits until the Build HUD's disabled yes-button object is no longer
			// active in the hierarchy. Only then does the arrow point at the button.
			yield return StartCoroutine(CheckOBject(buildingBuildButton));

			buildingBuildButton.ShowArrow(TutorialArrow.Side.Top, 0f, 0f);

			decorationsWindow.HideInfo(true);
			decorationsWindow.DisableButton(true);
			decorationsWindow.SwitchScroll(true);
		}

		IEnumerator FindOBject()
		{
			while (map.MapObjectsController.movingObject == null)
			{
				yield return new WaitForSeconds(0.1f);
			}
		}

		IEnumerator CheckOBject(Build buildArrow)
		{
			while (buildArrow.disabledYesButton.activeInHierarchy)
			{
				yield return new WaitForSeconds(0.1f);
			}
		}

		IEnumerator PlayQuestStartDialog()
		{
			DialogDescription dialogDescr = new DialogDescription();

			// Both dialog lines use the same zoom values, each held in its own description object.
			Map.MapPanZoom.MapPanZoomDescription zoomDescrLine01 = new Map.MapPanZoom.MapPanZoomDescription();
			zoomDescrLine01.m_Duration = 2;
			zoomDescrLine01.m_PositionX = 14;
			zoomDescrLine01.m_PositionY = 55;
			zoomDescrLine01.m_Zoom = 4;

			Map.MapPanZoom.MapPanZoomDescription zoomDescrLine05 = new Map.MapPanZoom.MapPanZoomDescription();
			zoomDescrLine05.m_Duration = 2;
			zoomDescrLine05.m_PositionX = 14;
			zoomDescrLine05.m_PositionY = 55;
			zoomDescrLine05.m_Zoom = 4;

			dialogDescr.Dialog = new System.Collections.Generic.List<Quests.DialogMessage>()
        {
            new Quests.DialogMessage(Quests.CitizenName.Bernardo, "Quests/loc01q04line01", Quests.DialogMessage.MessageEmotion.Narrative, true, zoomDescrLine01, true),
						new Quests.DialogMessage(Quests.CitizenName.Councillor, "Quests/loc01q04line02", Quests.DialogMessage.MessageEmotion.Narrative, true, zoomDescrLine05, true)
        };

		CutSceneManager cutSceneManager = Singleton<CutSceneManager>.Instance;
		// Touch is unlocked before the dialog starts. The town UI and HUD buttons come back only
		// after the dialog ends.
		TouchLocker.Unlock(false);
		cutSceneManager.PlayDialog(Game.Windows.UnityGui.DialogType.Tutorial, dialogDescr);

		yield return map.StartCoroutine(WaitForDialogEnd());
		map.TownUISwitcher.SwitchUI(true, true, true);
		yield return map.StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(true));
	}

	IEnumerator WaitForDialogEnd()
	{
		Game.Windows.UnityGui.CutSceneManager cutSceneManager = Singleton<Game.Windows.UnityGui.CutSceneManager>.Instance;
		while (cutSceneManager.IsDialogPlaying)
		yield return new UnityEngine.WaitForSeconds(0.1f);
	}
	}
}
