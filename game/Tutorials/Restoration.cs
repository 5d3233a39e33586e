/*
 * Runs the restoration step of the tutorial chain. After the cloud transition, it hides the HUD,
 * silences talks, desires and darkness touches, and swaps the decorations store button into the
 * puzzle button's slot before a Councillor message. If the broken willow tree exists and the
 * player has enough game currency for its first upgrade, the camera zooms to it and
 * RestoreBrokenDecoration guides the player through selecting it and pressing the upgrade button.
 * That loop coordinates with watcher coroutines through the shared m_RestorationButtonClicked and
 * m_BuildingUnselected flags. Complete then starts the Prestige tutorial unless it was already
 * played, in which case it restores the HUD and flags itself.
 */
using Game;
using Game.Windows.UnityGui;
using Map;
using static Tween;
using UnityEngine;
using Tutorials;
using System.Collections;
using UnityEngine.UI;
using Map.Minions;
using Quests;
using static Tutorial;

namespace Tutorials
{
    public class Restoration : Base
    {
        #region Constructors (1) 

        public Restoration()
        {
        }

        #endregion Constructors 

        #region Fields (7) 

        private const string m_BrokenSwingName = "d_swing_arc_broken";
        private const string m_BrokenTreeName = "d_tree_willow_broken";
        /// <summary>
        /// This is the opacity the mask and fade images animate to when the selection prompt
        /// appears. It is also the alpha their colours are reset to after they hide.
        /// </summary>
        private const float m_MaskAlpha = 0.5882353f;

        /// <summary>
        /// These flags are set by watcher coroutines and read by the RestoreBrokenDecoration loop.
        /// Each is cleared again once consumed, so later waits start fresh.
        /// </summary>
        private bool m_RestorationButtonClicked;
        private bool m_BuildingUnselected;
        /// <summary>
        /// Only set after a restoration click. Complete uses it to decide whether to show the coins
        /// button before handing over to Prestige.
        /// </summary>
        private bool m_SomethingRestored;
        private MapObject m_BrokenTree;

        #endregion Fields 

        #region Properties (1) 

        public MapObject DriedTree
        {
            get { return m_BrokenTree; }
        }

        #endregion Properties 

        #region Methods (8) 

        protected override IEnumerator Run()
        {
            var cloudsTransition = Game.Main.Instance.synchronizer.cloudsTransition;
            while (cloudsTransition.AreMoving)
                yield return null;

            CharacterPhrasesManager.Instance.DontShowTalks = true;
            DarknessPartTouch.CanActivate = false;
            yield return StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(false));
            GameQuestsSingleton.Instance.CharacterDesiresManager.MuteDesires();


            // The HUD stays blocked through this tutorial. When Prestige follows, Complete leaves
            // it blocked and Prestige's Run releases it.
            map.m_HUD.ForceBlockHud = true;
            var puzzleButton = ((Button) map.m_HUD.m_PuzzleButton.AttachedButton).image;
            var decorationsButton = map.m_HUD.m_BuildingsStoreButton.AttachedButton;
            var decorationsButtonImage = decorationsButton.image;
            var decorationButtonRT = decorationsButton.GetComponent<RectTransform>();
            // The decorations button takes the puzzle button's place and the puzzle button moves
            // up by its own height. For example, a puzzle button at y 100 with height 80 leaves
            // decorations at 100 and puzzle at 180.
            decorationsButtonImage.rectTransform.localPosition = puzzleButton.rectTransform.localPosition;
            var puzzleButtonTargetPosition = puzzleButton.rectTransform.localPosition + new Vector3(0, puzzleButton.rectTransform.sizeDelta.y);
            puzzleButton.rectTransform.localPosition = puzzleButtonTargetPosition;
            decorationsButtonImage.gameObject.SetActive(true);

            tutorial.message.Show(CitizenName.Councillor, "tutorial_restoration_1", 0.75f, -550);
            yield return StartCoroutine(WaitForTap(tutorial.message.m_MessageAppearTime));
            tutorial.message.Hide();

            m_BrokenTree = map.MapObjectsController.FindExistingObject(m_BrokenTreeName);
            // Gets the cost of the tree's first possible upgrade, or 0 when the tree is missing.
            // That 0 never matters, because the null check below already rules the missing case
            // out.
            int upgradePrice2 = (m_BrokenTree != null)
                ? GameMapObjectsConfig.Instance.GetCost(m_BrokenTree.possibleUpgrades[0], 1).Currency.Cost.Val
                : 0;

            // Example: an upgrade costing 50 with 40 in game currency gives false, so the zoom and
            // guided restore are skipped and Run ends after the first message.
            var tryToRestoreSecondDecoration = m_BrokenTree != null
                                               && Game.State.current.GameCurrency.Val >= upgradePrice2;

            if (tryToRestoreSecondDecoration)
            {
                MapObject decorationToZoom = null;

                if (tryToRestoreSecondDecoration)
                {
                    decorationToZoom = m_BrokenTree;
                }

                // Aims at the tree's cell offset by half a cell, so a tree at (10, 4) targets
                // (10.5, 3.5). Scrolling stays locked until the restore finishes, and touches are
                // locked for the one-second camera move.
                var zoomPosition = map.Cell2WorldPosition(decorationToZoom.x + 0.5f, decorationToZoom.y - 0.5f);
                map.mapPanZoom.ZoomTo(2.8f, zoomPosition, 0.7f, 0f);
                map.mapPanZoom.LockScroll();
                TouchLocker.Lock();
                yield return new WaitForSeconds(1f);
                TouchLocker.Unlock();

                tutorial.message.Show(CitizenName.Councillor, "tutorial_restoration_2", 0.75f, -550);
                yield return StartCoroutine(WaitForTap(tutorial.message.m_MessageAppearTime));

                tutorial.message.Show(CitizenName.Councillor, "tutorial_restoration_3", 0.75f, -550);
                yield return StartCoroutine(WaitForTap(tutorial.message.m_MessageAppearTime));
                tutorial.message.Hide();

                if (tryToRestoreSecondDecoration)
                {
                    yield return StartCoroutine(RestoreBrokenDecoration(m_BrokenTree));
                }

                map.mapPanZoom.UnlockScroll();
            }

            yield return null;
        }

        IEnumerator RestoreBrokenDecoration(MapObject decoration)
        {
            // Repeats until the restore signal arrives. Each pass handles one selection state:
            // nothing selected, the tree selected, or some other object selected.
            while (!m_RestorationButtonClicked)
            {
                bool driedTreeSelected = false;
                UICamera uiCamera = Main.Instance.camera3D.gameObject.GetComponent<UICamera>();
                if (map.MapObjectsController.selectedObject == null)
                {
                    // Nothing is selected, so this points at the tree, ignores drags and fades the
                    // masks in from zero until a BuildingSelected signal comes.
                    var helperArrow = (Map.MapObjectHUD.Informer) decoration.CreateHUD("HelperArrow");
                    helperArrow.ShowArrow(TutorialArrow.Side.Top);
                    uiCamera.ignoreDrag = true;

                    tutorial.maskFade.gameObject.SetActive(true);
                    tutorial.mask.gameObject.SetActive(true);
                    tutorial.mask.rectTransform.localScale = new Vector3(0.9f, 1.1f, 1f);

                    var fadeColor = tutorial.maskFade.color;
                    fadeColor.a = 0;
                    tutorial.maskFade.color = fadeColor;
                    tutorial.mask.color = fadeColor;

                    TweenUUI.ImageOpacity(tutorial.maskFade, 0.2f, 0f).To(m_MaskAlpha).Tags("MaskFadeAlphaIn").Start();
                    TweenUUI.ImageOpacity(tutorial.mask, 0.2f, 0f).To(m_MaskAlpha).Tags("MaskAlphaIn").Start();

                    yield return WaitForSignal(Signal.BuildingSelected);
                    decoration.RemoveHUD("HelperArrow");

                    // Stop is called on both images and their alpha set to m_MaskAlpha, so the
                    // fade-out starts from the full value even if the fade-in was cut short. The
                    // OnFinal callbacks deactivate the images and restore colour and scale for the
                    // next showing.
                    tutorial.maskFade.Stop();
                    tutorial.mask.Stop();

                    fadeColor = tutorial.maskFade.color;
                    fadeColor.a = m_MaskAlpha;
                    tutorial.maskFade.color = fadeColor;
                    tutorial.mask.color = fadeColor;

                    TweenUUI.ImageOpacity(tutorial.maskFade, 0.2f, 0f).To(0).Tags("MaskFadeAlphaOut")
                        .OnFinal(() =>
                        {
                            tutorial.maskFade.gameObject.SetActive(false);
                            tutorial.maskFade.color = fadeColor;
                        })
                        .Start();

                    TweenUUI.ImageOpacity(tutorial.mask, 0.2f, 0f).To(0).Tags("MaskAlphaOut")
                        .OnFinal(() =>
                        {
                            tutorial.mask.gameObject.SetActive(false);
                            tutorial.mask.color = fadeColor;
                            tutorial.mask.rectTransform.localScale = Vector3.one;
                        })
                        .Start();

                    uiCamera.ignoreDrag = false;
                }

                // This runs after the selection step too, so selecting a different object falls
                // through to the else branch below.
                driedTreeSelected = map.MapObjectsController.selectedObject == decoration;

                if (driedTreeSelected)
                {
                    uiCamera.ignoreDrag = true;
                    yield return new WaitForSeconds(0.1f);
                    tutorial.arrow.Highlight(map.m_HUD.GetFirstUpgradeButton().AttachedButton.image,
                        TutorialArrow.Side.Top, 0, 60);
                    // Two watchers race: a Restorate signal sets m_RestorationButtonClicked, and
                    // the selection becoming null sets m_BuildingUnselected. The loop below polls
                    // both flags each frame.
                    var restorationWatcher = StartCoroutine(WaitForRestoration());
                    var unselectionWatcher = StartCoroutine(WaitForBuildingUnselection());
                    while (!m_RestorationButtonClicked && !m_BuildingUnselected)
                    {
                        yield return null;
                    }

                    if (m_RestorationButtonClicked)
                    {
                        m_SomethingRestored = true;
                        tutorial.arrow.Hide();
                        // The watchers are stopped through the handles returned when they were
                        // started.
                        StopCoroutine(unselectionWatcher);
                        // The restoration watcher has already finished by setting its flag. The
                        // two-second pause runs before the outer loop ends.
                        yield return new WaitForSeconds(2f);
                    }
                    else if (m_BuildingUnselected)
                    {
                        // The arrow is hidden only if the tree is no longer the selection.
                        driedTreeSelected = map.MapObjectsController.selectedObject == decoration;
                        if (!driedTreeSelected)
                        {
                            tutorial.arrow.Hide();
                        }
                        StopCoroutine(restorationWatcher);
                        StopCoroutine(unselectionWatcher);
                        // Clearing the flag lets the next pass of the outer loop wait on a fresh
                        // unselection.
                        m_BuildingUnselected = false;
                    }

                    uiCamera.ignoreDrag = false;
                }
                else
                {
                    // Another object is selected, so this waits until nothing is selected, then
                    // loops back to prompt for the tree again.
                    StartCoroutine(WaitForBuildingUnselection());
                    while (!m_BuildingUnselected)
                    {
                        yield return null;
                    }
                    StopCoroutine("WaitForBuildingUnselection");
                    m_BuildingUnselected = false;
                }
            }

            // Reset so a later call would wait for a new restore signal.
            m_RestorationButtonClicked = false;
        }

        protected override void Complete()
        {
            // Both paths start Prestige, whose Run releases the HUD block. Only when the tree was
            // restored is the coins button made visible, with its buttons disabled.
            if (!Tutorial.IsTutorialPlayed(Type.Prestige))
            {
                if (m_SomethingRestored)
                {
                    var CoinsButton = map.m_HUD.m_CoinsButton.transform.parent.gameObject;

                    CoinsButton.SetActive(true);

                    map.m_HUD.m_CoinsButton.AttachedButton.enabled = false;
                    map.m_HUD.m_CoinsPlusButton.AttachedButton.enabled = false;

                    StartTutorialPrestige();
                }
                else
                {
                    StartTutorialPrestige();
                }
            }
            else
            {
                // Prestige was already played, so this undoes everything Run switched off, since
                // no further tutorial is started here.
                map.m_HUD.ForceBlockHud = false;
                StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(true));
                GameQuestsSingleton.Instance.CharacterDesiresManager.UnmuteDesires();
                CharacterPhrasesManager.Instance.DontShowTalks = false;
                DarknessPartTouch.CanActivate = true;
            }
        }

        private void StartTutorialPrestige()
        {
            Tutorial.StartTutorial(Type.Prestige);
        }

        private IEnumerator WaitForDialogEnd()
        {
            var cutSceneManager = CutSceneManager.Instance;
            while (cutSceneManager.IsDialogPlaying)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }

        IEnumerator WaitForRestoration()
        {
            yield return WaitForSignal(Signal.Restorate);
            m_RestorationButtonClicked = true;
        }

        IEnumerator WaitForBuildingUnselection()
        {
            // Polls the selection each frame rather than waiting on a signal, so any path that
            // clears the selection counts.
            while (map.MapObjectsController.selectedObject != null)
            {
                yield return null;
            }
            m_BuildingUnselected = true;
        }

        IEnumerator WaitForUnselection()
        {
            yield return WaitForSignal(Signal.BuildingUnselected);
            m_BuildingUnselected = true;
        }

        #endregion Methods 
    }
}
