/*
 * Teaches dragging a map object. After the clouds settle, it waits until the object named by
 * m_tree exists, hides the HUD buttons, shows two councillor messages and zooms onto the object
 * with a helper arrow. It then waits for that object to be both selected and carried, repositions
 * the arrow, and waits for the object to actually move. Finally it removes the arrow, waits for
 * the drop and shows the HUD again.
 */
using System.Collections;
using UnityEngine;
using Map;
using Map.MapObjectHUD;

namespace Tutorials
{
    public class DragObject : Base
    {
        const string m_tree = "d_tree_thin";

        bool _select = false;

        protected override int TutorialAnalyticsId { get { return 15; } }

        protected override IEnumerator Run()
        {
            Game.CloudsTransition cloudsTransition = Game.Main.Instance.synchronizer.cloudsTransition;
            while (cloudsTransition.AreMoving)
            {
                yield return null;
            }

            MapObject _moveMapObject = map.MapObjectsController.FindExistingObject(m_tree);
            // Polled every frame until the map objects controller can find an object with that
            // name.
            while (_moveMapObject == null)
            {
                yield return null;
                _moveMapObject = map.MapObjectsController.FindExistingObject(m_tree);
            }
            yield return StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(false));
            yield return new WaitForSeconds(0.5f);
            tutorial.message.Show(Quests.CitizenName.Councillor, "Tutorial/tutorial_step_110.10", 0.75f, -550f, true, string.Empty);
            yield return StartCoroutine(WaitForTap(tutorial.message.m_MessageAppearTime));

            tutorial.message.Show(Quests.CitizenName.Councillor, "Tutorial/tutorial_step_110.20", 0.75f, -550f, true, string.Empty);
            // The cell coordinates are offset by +0.5 in x and −0.5 in y before conversion. For
            // example, an object at cell (10, 20) is zoomed to the world point of (10.5, 19.5).
            UnityEngine.Vector2 zoomPosition = map.Cell2WorldPosition(_moveMapObject.x + 0.5f, _moveMapObject.y - 0.5f);

            map.mapPanZoom.ZoomTo(3.8f, zoomPosition, 0.7f, 0f);

            Informer helperArrow = null;
            // The arrow is created here only when nothing is selected; otherwise it is created
            // after the object is picked up.
            if (map.MapObjectsController.selectedObject == null)
            {
                helperArrow = (Informer)_moveMapObject.CreateHUD("HelperArrow");
                helperArrow.ShowArrow(TutorialArrow.Side.Top, 0f, 0.25f);
            }

            yield return StartCoroutine(WaitForTap(tutorial.message.m_MessageAppearTime));

            yield return StartCoroutine(RemoveArrow(_moveMapObject));
            tutorial.message.Hide();
            // The arrow is read back instead of reusing the local, because the first arrow exists
            // only if nothing was selected. Either way it ends up at local origin with a new
            // offset.
            helperArrow = (Informer)_moveMapObject.GetHUD("HelperArrow");
            if (helperArrow == null)
                helperArrow = (Informer)_moveMapObject.CreateHUD("HelperArrow");
            helperArrow.transform.localPosition = UnityEngine.Vector3.zero;
            helperArrow.ShowArrow(TutorialArrow.Side.Top, -1.02f, -2.48f);

            // WaitMove returns only when the carried object reports it is moving, so the arrow
            // stays until the drag has actually started.
            yield return StartCoroutine(WaitMove());

            _moveMapObject.RemoveHUD("HelperArrow");
            yield return StartCoroutine(WaitDrop());
            yield return StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(true));
        }

        IEnumerator RemoveArrow(MapObject mapObject)
        {
            // Both conditions must hold at once: the object must be both the selected object and
            // the moving object. Selecting or carrying any other object keeps the loop waiting.
            while (map.MapObjectsController.selectedObject != mapObject || map.MapObjectsController.movingObject != mapObject)
            {
                yield return new WaitForEndOfFrame();
            }
        }


        /// <summary>
        /// Polls every 0.2 s until no object is being carried.
        /// </summary>
        IEnumerator WaitDrop()
        {
            while (map.MapObjectsController.movingObject != null)
            {
                yield return new WaitForSeconds(0.2f);
            }
        }

        IEnumerator WaitMove()
        {
            // If the object is dropped before it moves, keep waiting until it is picked up and moving.
            while (map.MapObjectsController.movingObject == null || !map.MapObjectsController.movingObject.move.Moving())
            {
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
