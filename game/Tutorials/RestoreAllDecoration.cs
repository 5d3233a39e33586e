/*
 * Restores every broken decoration in the current location at once as a tutorial step. Run picks
 * the current location's map objects in the "MapObjectsBroken" collection that have an upgrade and
 * are not appearing. The restoration sequence runs only if at least one such object exists and
 * this instance has not restored yet. The sequence waits for the clouds, hides the HUD, shows a
 * councillor message, zooms the camera, swaps each object for its first upgrade through a
 * cutscene, and shows a closing message. Whether or not the sequence runs, the town UI is switched
 * back on. Complete then starts the NewLocationStart tutorial.
 */
namespace Tutorials
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using Game;
	using Game.Cutscenes;
	using Map;
	using Map.Buildings;
	using Quests;

	public class RestoreAllDecoration : Base
	{
		protected override int TutorialAnalyticsId
		{
			get { return 100; }
		}

		/// <summary>
		/// Set once Restore has handed the pairs to the cutscene, so a later Run on the same
		/// instance skips the sequence.
		/// </summary>
		bool isRestore;

		protected override IEnumerator Run()
		{
			GameLocationsManager locationsManager = Singleton<GameQuestsSingleton>.Instance.GameLocationsManager;

			// The possibleUpgrades length check matters because Restore reads possibleUpgrades[0]
			// for every object in this list.
			List<MapObject> _mapObjects = map.MapObjectsController.mapObjects.FindAll(
				m => {
					return m.m_LocationId == locationsManager.CurrentLocationId && m.GetCollectionID() == "MapObjectsBroken" 
						&& m.possibleUpgrades.Length > 0 && !m.isAppearing;
				});

			if (_mapObjects.Count > 0 && !isRestore)
			{
				yield return StartCoroutine(RestorationArrangements(_mapObjects));
			}

			map.TownUISwitcher.SwitchUI(true, true, true);
		}

		private IEnumerator RestorationArrangements(List<MapObject> _mapObjects)
		{
			CloudsTransition clouds = Singleton<Main>.Instance.synchronizer.cloudsTransition;
			// The sequence starts only after the cloud transition has stopped moving, followed by
			// a further one-second pause.
			while(clouds.AreMoving)
			{
				yield return null;
			}

			yield return new WaitForSeconds(1.0f);

			yield return StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(false));
			map.TownUISwitcher.SwitchUI(false, true, false);

			SendPassedStepToAnalytics(10);
			yield return StartCoroutine(ShowFirstMessage());

			// The zoom is not awaited: its 2-second move overlaps the start of Restore.
			MoveCamera();
			SendPassedStepToAnalytics(20);

			yield return StartCoroutine(Restore(_mapObjects));

			SendPassedStepToAnalytics(30);
			yield return StartCoroutine(ShowLastMessage());
		}

		private IEnumerator ShowFirstMessage ()
		{
			tutorial.message.Show(CitizenName.Councillor, "Tutorial/tutorial_step_100.10", 0.75f, -550f, true, "leaderboard_leaderboard");
			yield return StartCoroutine(WaitForTap (tutorial.message.m_MessageAppearTime));
			tutorial.message.Hide();
		}

		private IEnumerator ShowLastMessage ()
		{
			tutorial.message.Show(CitizenName.Councillor, "Tutorial/tutorial_step_100.30", 0.75f, -550f, true, string.Empty);
			yield return StartCoroutine(WaitForTap (tutorial.message.m_MessageAppearTime));
			tutorial.message.Hide();
		}

		void MoveCamera ()
		{
			Vector2 townhallPos = map.Cell2WorldPosition(41f, 68f);
			float zoomValue = 5f;
			float overrideTime = 2.0f;
			map.mapPanZoom.ZoomTo(zoomValue, townhallPos, overrideTime);
		}

		private IEnumerator Restore (List<MapObject> _mapObjects)
		{
			List<MapObject> _oldObject = new List<MapObject>();
			List<MapObject> _newObject = new List<MapObject>();
			foreach (var m_map in _mapObjects) 
			{
				m_map.select.UnSelect ();
				// An object whose first upgrade cannot be found is left out of both lists, so
				// index i of _newObject always replaces index i of _oldObject.
				MapObject mapObj = this.map.MapObjectsController.FindObject (m_map.possibleUpgrades [0]);
				if (mapObj != null) 
				{
					_oldObject.Add (m_map);
					_newObject.Add (mapObj);
				}
			}

			CutsceneCaller.Restore (_newObject, _oldObject);
			isRestore = true;
			// This waits a fixed 3 seconds rather than for the cutscene to end.
			yield return new WaitForSeconds(3);
		}

		protected override void Complete()
		{
			Tutorial.StartTutorial(Tutorial.Type.NewLocationStart);
		}
		
	}
}
