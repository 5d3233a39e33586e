/*
 * Tutorial step, reported as analytics id 8, that shows the watermill. After the clouds stop it
 * locks touch, hides the HUD buttons and zooms onto the watermill. It then unlocks touch, shows
 * the Miller's message until tapped, and brings the HUD buttons back.
 */
using Quests;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Tutorials
{
	public class Watermill : Base
	{
		protected override int TutorialAnalyticsId
		{
			get
			{
				return 8;
			}
		}

		protected override IEnumerator Run()
		{
			var clouds = Game.Main.Instance.synchronizer.cloudsTransition;
			while (clouds.AreMoving)
				yield return null;

			TouchLocker.Lock();
			// Not awaited, so the buttons hide while the zoom runs.
			StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(false));
			Map.MapObject watermill = map.MapObjectsController.FindExistingObject("b_waterMill");
			Vector2 zoomPosition = map.Cell2WorldPosition(watermill.x + 4, watermill.y + 4);
			const float zoomLevel = 4.5f;
			const float disableTouchDelay = 1f;
			map.mapPanZoom.ZoomTo(zoomLevel, zoomPosition, disableTouchDelay, 0f);
			yield return new WaitForSeconds(1f);
			TouchLocker.Unlock();
			tutorial.message.Show(CitizenName.Miller, "tutorial_watermill_1", 0.75f, -550f);
			yield return StartCoroutine(WaitForTap(tutorial.message.m_MessageAppearTime));
			tutorial.message.Hide();
			yield return StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(true));
		}
	}
}
