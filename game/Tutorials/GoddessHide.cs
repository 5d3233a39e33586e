/*
 * Plays a goddess scene once the cloud transition stops. If a goddess object exists, HUD buttons
 * are switched off and two goddess messages play, each waiting for a tap. The camera then zooms to
 * the object, its sprites fade out and it is upgraded. Finally the HUD is unblocked and its
 * buttons switched back on. Without a goddess object the method only waits for the clouds.
 */
using System;
using System.Collections;
using Map;

using Game;
using Quests;

using UnityEngine;

namespace Tutorials
{
    /// <summary>
    /// Class for Goddess Hide tutorial
    /// </summary>
    public class GoddessHide : Base
    {
        protected override int TutorialAnalyticsId
        {
            get { return 4; }
        }

        /// <summary>
        /// Opens goddess shelter level 4 with animation to get Altar of Wishes at level 5
        /// </summary>
        /// <returns></returns>
        protected override IEnumerator Run()
        {
            var cloudsTransition = Main.Instance.synchronizer.cloudsTransition;

            // Waits for the clouds in either direction before the scene starts.
            while (cloudsTransition.AreMoving == true)
            {
                yield return null;
            }

            MapObject goddess = map.MapObjectsController.FindExistingObject("goddess");
            if (goddess != null)
            {
                yield return StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(false));

                tutorial.message.Show(CitizenName.Goddess, "tutorial_goddess_1", 0.75f, -550f, true, String.Empty);
                yield return WaitForTap(tutorial.message.m_MessageAppearTime);

                tutorial.message.Show(CitizenName.Goddess, "tutorial_goddess_2", 0.75f, -550f, true, String.Empty);
                yield return WaitForTap(tutorial.message.m_MessageAppearTime);

                tutorial.message.Hide();                

                // The point aimed at is the cell offset by (2, 2) from the object's x and y.
                map.mapPanZoom.ZoomTo(0.4f, map.Cell2WorldPosition(goddess.x + 2, goddess.y + 2), 2f);
                yield return new WaitForSeconds(2.3f);

                Tween.Value(1.3f, 0f)
                    .From(1f)
                    .To(0f)
                    .OnUpdate((v) =>
                    {
                        // Every sprite of the object's current level gets a white tint whose alpha
                        // runs from 1 down to 0.
                        foreach (tk2dBaseSprite sprite in goddess.currentLevel.sprites)
                        {
                            sprite.color = new Color(1f, 1f, 1f, v);
                        }
                    })
                    .OnComplete(() =>
                    {
                        // The upgrade runs only in the completion callback, after the fade ends.
                        goddess.upgrade.Upgrade(false);
                    })
                    .Start();

                // A fixed wait rather than waiting on the tween's completion callback.
                yield return new WaitForSeconds(2.3f);

                // Unblocks the HUD before switching its buttons back on.
                map.m_HUD.ForceBlockHud = false;
                yield return map.StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(true));
            }
        }
    }
}
