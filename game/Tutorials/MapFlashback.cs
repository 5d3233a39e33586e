/*
 * Runs the map flashback tutorial. It hides the HUD buttons and the quest popup, then waits for
 * the cloud transition to stop. If no object named "b_townHall_broken" exists yet, it plays the
 * warlock's arrival in DialogWithWarlock, then the dark transition in DarkCaseAnimation, which
 * loads the town destruction and closes locations. It then plays a three-message councillor cut
 * scene; the first message carries a zoom to darkness part 20's camera point. Touch is locked
 * during the animated stretches and unlocked before each dialog waits for its end. Complete sends
 * the clouds out and starts the FirstQuestNew tutorial.
 */
using Game;
using Game.Windows.UnityGui;
using Map;
using static Map.MapPanZoom;
using Map.Minions;
using Quests;
using System.Collections;
using UnityEngine;

namespace Tutorials
{
    public class MapFlashback : Base
    {
        protected override int TutorialAnalyticsId
        {
            get
            {
                // Same id as MapIntro's override. The step numbers sent here (20, 30, 40, 50)
                // follow the step 10 that MapIntro sends.
                return 20;
            }
        }

        protected override IEnumerator Run()
        {
            // Neither coroutine is awaited, so the HUD fade and the delayed popup hide run
            // alongside the cloud wait below.
            StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(false));
            StartCoroutine(WaitAndHidePopup());
            CloudsTransition clouds = Singleton<Main>.Instance.synchronizer.cloudsTransition;
            // Polls every frame, so no dialog or animation below starts until the clouds have
            // stopped.
            while (clouds.AreMoving)
            {
                yield return null;
            }

            // When an object with this name already exists, both the warlock scene and the dark
            // transition are skipped, and the run goes straight to the closing dialog.
            MapObject brokenTownHall = map.MapObjectsController.FindExistingObject("b_townHall_broken");
            if (brokenTownHall == null)
            {
                yield return StartCoroutine(DialogWithWarlock());

                // Touch stays locked for the whole dark animation: 4.25 + 4.25 + 7 × 0.3 = 10.6
                // seconds of waits.
                TouchLocker.Lock();
                yield return StartCoroutine(DarkCaseAnimation());
                TouchLocker.Unlock();
            }

            // Darkness part 20 supplies the camera point for the zoom attached to the first
            // message: level 5, over a duration of 1.
            DarknessPart startLocation = map.LocationsManager.GetDarknessPart(20);
            MapPanZoomDescription zoomDescr = new MapPanZoomDescription();
            zoomDescr.m_Duration = 1f;
            zoomDescr.m_PositionX = startLocation.m_CameraPointX;
            zoomDescr.m_PositionY = startLocation.m_CameraPointY;
            zoomDescr.m_Zoom = 5;
            DialogDescription dialogDescr = new DialogDescription
            {
                Dialog = new System.Collections.Generic.List<DialogMessage>
                    {
                        new DialogMessage(CitizenName.Councillor,
                                          "Tutorial/tutorial_step_20.50",
                                          DialogMessage.MessageEmotion.Narrative,
                                          true,
                                          zoomDescr),
                        new DialogMessage(CitizenName.Councillor,
                                          "Tutorial/tutorial_step_20.60",
                                          DialogMessage.MessageEmotion.Narrative,
                                          true),
                        new DialogMessage(CitizenName.Councillor,
                                          "Tutorial/tutorial_step_20.70",
                                          DialogMessage.MessageEmotion.Narrative,
                                          true)
                    }
            };
            CutSceneManager cutScene = Singleton<CutSceneManager>.Instance;
            SendPassedStepToAnalytics(50);
            cutScene.PlayDialog(DialogType.CutScene, dialogDescr, false);
            // WaitForDialogEnd is run on the map's coroutine runner and polls IsDialogPlaying
            // every 0.1 seconds.
            yield return map.StartCoroutine(WaitForDialogEnd());

            // Runs only after the whole three-message dialog has ended, and moves the camera to
            // level 5 on cell (49, 73).
            map.mapPanZoom.ZoomTo(5,
                                   map.Cell2WorldPosition(49, 73),
                                   1,
                                   0);
        }

        /// <summary>
        /// Plays the councillor's first line, then locks touch for the warlock's entrance. The
        /// entrance is an appear effect, quieter SFX, the warlock fading in at nav cell (138, 82)
        /// and walking to (133, 82). Touch is then unlocked for a two-message dialog, and the
        /// camera zooms to level 9 on cell (50, 50) while touch is locked again for 2.5 seconds.
        /// The SFX volume set to 0.1 here is restored to 1 only at the end of DarkCaseAnimation,
        /// which Run calls right after this method.
        /// </summary>
        private IEnumerator DialogWithWarlock()
        {
            DialogDescription dialogDescr = new DialogDescription
            {
                Dialog = new System.Collections.Generic.List<DialogMessage>
                    {
                        new DialogMessage(CitizenName.Councillor, "Tutorial/tutorial_step_20.20", DialogMessage.MessageEmotion.Narrative)
                    }
            };
            SendPassedStepToAnalytics(20);
            CutSceneManager cutScene = Singleton<CutSceneManager>.Instance;
            cutScene.PlayDialog(DialogType.CutScene, dialogDescr, false);
            yield return map.StartCoroutine(WaitForDialogEnd());

            // Unlocked at the 0.3-second wait after the walk tween starts, before the next dialog.
            TouchLocker.Lock();

            PlayWarlockAppearEffect();

            Singleton<SoundController>.Instance.SwitchSoundEnvironmentToTownDestroy();

            SoundManager.SetVolumeSFX(0.1f);
            SoundManager.PlaySFX("antagonist",
                                 false,
                                 0f,
                                 4f);

            // Half a second passes between the appear effect and the warlock's creation.
            yield return new WaitForSeconds(0.5f);

            // The warlock is made invisible (alpha 0) and force-stopped, so its own move logic is
            // halted while the tweens below set its alpha and position.
            ScenarioCitizen warlock = Singleton<SpecialCitizensController>.Instance.CreateCitizen(CitizenName.Warlock,
                                          138,
                                          82);
            warlock.Model.Sprite.SetAlpha(0);
            warlock.gameObject.SetActive(true);
            warlock.MoveLogic.ForceStop();
            Vector2 pos = MapMinionNavigation.NavCell2WorldPosition(138f, 82f);
            warlock.transform.localPosition = pos + warlock.Model.DeltaPosition;

            // With order 685, z becomes -685 / 1000 = -0.685.
            int order = 685;

            var p = warlock.transform.localPosition;
            p.z = -order / 1000f;
            warlock.transform.localPosition = p;

            warlock.Model.UpdateDirection(MinionMoveModel.MinionDirection.SouthEast);

            // Fades the sprite alpha from 0 to 1 by writing each tween value into SetAlpha.
            Tween.Value(1f, 0f)
                 .From(0f)
                 .To(1f)
                 .OnUpdate(delegate (float f)
                 {
                     warlock.Model.Sprite.SetAlpha(f);
                 }).Start();

            // The target is on the same nav row, 82, five cells from the start at 138.
            var toWorldPosition = MapMinionNavigation.NavCell2WorldPosition(133, 82);
            Vector2 toPosition = toWorldPosition + warlock.Model.DeltaPosition;
            Vector3 fromPosition = warlock.transform.localPosition;

            SendPassedStepToAnalytics(30);

            // Each update sets the Travel state and lerps x and y by progress f. The current z is
            // kept, because Vector2.Lerp drops the -0.685 depth set above. Completion sets the
            // Sleep state.
            Tween.Value(4, 1)
                 .From(0)
                 .To(1)
                 .OnUpdate(delegate (float f)
                 {
                     warlock.Model.State = MinionMoveModel.MoveState.Travel;
                     Vector2 interpolatedPosition = Vector2.Lerp(fromPosition, toPosition, f);

                     var oldZ = warlock.transform.localPosition.z;
                     warlock.transform.localPosition = new Vector3(interpolatedPosition.x, interpolatedPosition.y, oldZ);
                 })
                 .OnComplete(delegate ()
                 {
                     warlock.Model.State = MinionMoveModel.MoveState.Sleep;
                 })
                 .Target(warlock)
                 .Tags("MinionGoToGoddessMain")
                 .Start();

            // The walk tween is not awaited; after 0.3 seconds, touch is unlocked and the next
            // dialog starts.
            yield return new WaitForSeconds(0.3f);

            TouchLocker.Unlock();

            dialogDescr = new DialogDescription()
            {
                Dialog = new System.Collections.Generic.List<DialogMessage>
                    {
                        new DialogMessage(CitizenName.Councillor, "Tutorial/tutorial_step_20.30", DialogMessage.MessageEmotion.Narrative, true),
                        new DialogMessage(CitizenName.Warlock, "Tutorial/tutorial_step_20.40", DialogMessage.MessageEmotion.Narrative, true)
                    }
            };
            SendPassedStepToAnalytics(40);
            cutScene = Singleton<CutSceneManager>.Instance;
            cutScene.PlayDialog(DialogType.CutScene, dialogDescr, false);
            yield return map.StartCoroutine(WaitForDialogEnd());

            // Touch stays locked for the 2.5-second wait that follows this zoom.
            TouchLocker.Lock();
            map.mapPanZoom.ZoomTo(9,
                                   map.Cell2WorldPosition(50, 50),
                                   2,
                                   0);

            yield return new WaitForSeconds(2.5f);
            TouchLocker.Unlock();
        }

        /// <summary>
        /// Instantiates the dark transition prefab under the case transition and loads the town
        /// destruction at the 4.25-second mark. It destroys the prefab and restores SFX volume to 1
        /// at 8.5 seconds. It then closes the current location seven times, 0.3 seconds apart, each
        /// time with an evil_spread sound.
        /// </summary>
        private IEnumerator DarkCaseAnimation()
        {
            SoundManager.PlaySFX("purple_haze",
                                 false,
                                 0f,
                                 4f);

            Transform darkCase = NGUIUtils.Instantiate<Transform>(Singleton<Main>.Instance.synchronizer.caseTransition.transform,
                                                       "Prefabs/DarkCaseTransition");

            yield return new WaitForSeconds(4.25f);
            // The destruction loads while the dark transition prefab is on screen, halfway through
            // its 8.5-second life.
            map.MapArrangementActionsController.LoadTownDestruction();

            yield return new WaitForSeconds(4.25f);
            GameObject.Destroy(darkCase.gameObject);
            SoundManager.SetVolumeSFX(1f);

            // Each call closes whichever location is current at that moment; the same pair of
            // calls repeats seven times in total.
            Singleton<GameQuestsSingleton>.Instance.GameLocationsManager.CloseCurrentLocation();
            SoundManager.PlaySFX("evil_spread");
            yield return new WaitForSeconds(0.3f);
            Singleton<GameQuestsSingleton>.Instance.GameLocationsManager.CloseCurrentLocation();
            SoundManager.PlaySFX("evil_spread");
            yield return new WaitForSeconds(0.3f);
            Singleton<GameQuestsSingleton>.Instance.GameLocationsManager.CloseCurrentLocation();
            SoundManager.PlaySFX("evil_spread");
            yield return new WaitForSeconds(0.3f);
            Singleton<GameQuestsSingleton>.Instance.GameLocationsManager.CloseCurrentLocation();
            SoundManager.PlaySFX("evil_spread");
            yield return new WaitForSeconds(0.3f);
            Singleton<GameQuestsSingleton>.Instance.GameLocationsManager.CloseCurrentLocation();
            SoundManager.PlaySFX("evil_spread");
            yield return new WaitForSeconds(0.3f);
            Singleton<GameQuestsSingleton>.Instance.GameLocationsManager.CloseCurrentLocation();
            SoundManager.PlaySFX("evil_spread");
            yield return new WaitForSeconds(0.3f);
            Singleton<GameQuestsSingleton>.Instance.GameLocationsManager.CloseCurrentLocation();
            SoundManager.PlaySFX("evil_spread");
            // Minion navigation is re-initialised only after the seventh location close.
            Singleton<MapMinionNavigation>.Instance.Init();
            yield return new WaitForSeconds(0.3f);
        }

        /// <summary>
        /// Places the warlock appear effect under the HUD's parent at the canvas point converted
        /// from cell (41, 69). The 1.3 scale is set on the root and on every ParticleSystem child,
        /// including inactive ones. A Tween.Delay of 5 destroys the instance.
        /// </summary>
        private void PlayWarlockAppearEffect()
        {
            float scale = 1.3f;
            GameObject appearEffect = GameObject.Instantiate(map.m_WarlockAppearEffect);
            appearEffect.transform.SetParent(map.m_HUD.transform.parent);
            appearEffect.transform.localScale = Vector3.one * scale;
            appearEffect.transform.position = map.FromTownToCanvas(map.Cell2WorldPosition(41, 69));

            foreach (ParticleSystem child in appearEffect.GetComponentsInChildren<ParticleSystem>(true))
            {
                child.transform.localScale = Vector3.one * scale;
            }
            appearEffect.SetActive(true);
            Tween.Delay(5, delegate ()
            {
                GameObject.Destroy(appearEffect);
            }).Start();
        }

        /// <summary>
        /// After 0.3 seconds, looks up the current quest's init building and hides its quest popup;
        /// if no such object exists, nothing happens.
        /// </summary>
        private IEnumerator WaitAndHidePopup()
        {
            yield return new WaitForSeconds(0.3f);
            PuzzleQuest currentQuest = Singleton<GameQuestsSingleton>.Instance.QuestsManager.CurrentQuest;
            MapObject building = map.MapObjectsController.FindExistingObject(currentQuest.InitBuilding);
            if (building != null)
            {
                var mapObjectQuest = building.GetComponent<MapObjectQuest>();
                mapObjectQuest.PopupQuestTouchInstance.Hide();
            }
        }

        /// <summary>
        /// Polls IsDialogPlaying every 0.1 seconds and finishes on the first check that finds no
        /// dialog playing.
        /// </summary>
        private IEnumerator WaitForDialogEnd()
        {
            CutSceneManager cutScene = Singleton<CutSceneManager>.Instance;
            while (cutScene.IsDialogPlaying)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// Sends the clouds out, then chains to the FirstQuestNew tutorial.
        /// </summary>
        protected override void Complete()
        {
            Singleton<Main>.Instance.synchronizer.cloudsTransition.CloudsOut(null);
            Tutorial.StartTutorial(Tutorial.Type.FirstQuestNew);
        }
    }
}
