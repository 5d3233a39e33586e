/*
 * Moves an element through a pair of portals in two short slides. The constructor records the
 * element, its parent and the portal views at both cells. Run reparents the element under one
 * portal's root and slides it 76 units vertically. Show then reparents it under the other portal,
 * places it 76 units off that root's origin, slides it back to the origin and finally restores the
 * original parent. The tween key comes from the element's instance ID, and ForceStop removes
 * whichever slide holds it.
 */
using DigitalRuby.Tween;
using UnityEngine;

namespace MatchGame
{
    public class TeleportObjectTask : TaskBase
    {
        private GameElementBaseView m_from;
        private PortalsController.TeleportDirection m_teleportDirection;
        private string m_animKey;
        private Transform m_objectTransform;
        private PortalView m_fromPortalView;
        private PortalView m_toPortalView;

        public TeleportObjectTask(PortalsController.TeleportDirection direction, CellView elementFrom, CellView elementTo)
        {
            m_teleportDirection = direction;
            m_from = elementFrom.ElementView;

            // This is the element's original parent, restored at the end of Show so the element
            // returns to its place in the field.
            m_objectTransform = m_from.transform.parent;
            
            var fromElementFromRow = elementFrom.CellModel.m_row;
            var fromElementFromCol = elementFrom.CellModel.m_column;
            var fromElementToRow = elementTo.CellModel.m_row;
            var fromElementToCol = elementTo.CellModel.m_column;
            
            m_fromPortalView = GameControllerBase.PortalsController.GetPortal(fromElementFromRow, fromElementFromCol);
            // A missing portal is logged here and the task is still built.
            if (m_fromPortalView == null)
            {
                Debug.LogError("TeleportObjectTask: m_fromPortalView is NULL");
            }

            m_toPortalView = GameControllerBase.PortalsController.GetPortal(fromElementToRow, fromElementToCol);
            if (m_toPortalView == null)
            {
                Debug.LogError("TeleportObjectTask: m_toPortalView is NULL");
            }
        }

        public override void Run()
        {
            // For FromInToOut the first slide happens under the destination portal and the second
            // under the source; other directions reverse this.
            if (m_teleportDirection == PortalsController.TeleportDirection.FromInToOut)
            {
                m_from.transform.SetParent(m_toPortalView.m_gameObjectRoot.transform);
            }
            else
            {
                m_from.transform.SetParent(m_fromPortalView.m_gameObjectRoot.transform);
            }

            m_animKey = string.Format("teleportObject_{0}", m_from.GetInstanceID());
            
            Vector3 start = m_from.gameObject.transform.localPosition;
            Vector3 end = m_from.gameObject.transform.localPosition;

            // Example for FromInToOut: an element at local y 10 slides to y -66 in 0.029 seconds,
            // while for FromOutToIn it slides to y 86. Any other direction leaves end equal to
            // start, so the tween only waits.
            if (m_teleportDirection == PortalsController.TeleportDirection.FromInToOut)
            {
                end.y -= 76f;
            }
            else if (m_teleportDirection == PortalsController.TeleportDirection.FromOutToIn)
            {
                end.y += 76f;
            }

            m_from.SwitchMovePreset("teleportIn");

            m_from.gameObject.Tween(m_animKey, start, end, 0.029f, TweenScaleFunctions.Linear,
                (t) =>
                {
                    m_from.transform.localPosition = t.CurrentValue;
                },
                (t) =>
                {
                    Show();
                }
            );
        }

        public override void ForceStop()
        {
            if (!string.IsNullOrEmpty(m_animKey))
            {
                TweenFactory.RemoveTweenKey(m_animKey, TweenStopBehavior.Complete);
                m_animKey = null;
            }
        }

        private void Show()
        {
            m_from.StopElasticMove(true);
            
            if (m_teleportDirection == PortalsController.TeleportDirection.FromInToOut)
            {
                m_from.transform.SetParent(m_fromPortalView.m_gameObjectRoot.transform);
            }
            else
            {
                m_from.transform.SetParent(m_toPortalView.m_gameObjectRoot.transform);
            }

            m_animKey = string.Format("teleportObject_{0}", m_from.GetInstanceID());
            
            // Assigning Vector2.zero gives a Vector3 with z 0, the portal root's origin.
            Vector3 start = Vector2.zero;
            Vector3 end = start;

            // Example for FromOutToIn: the element appears at y -76 and slides up to y 0.
            if (m_teleportDirection == PortalsController.TeleportDirection.FromInToOut)
            {
                start.y += 76f;
            }
            else if (m_teleportDirection == PortalsController.TeleportDirection.FromOutToIn)
            {
                start.y -= 76f;
            }

            m_from.gameObject.transform.localPosition = start;

            m_from.StartElasticMove();
            m_from.SwitchMovePreset("teleportOut");

            m_from.gameObject.Tween(m_animKey, start, end, 0.029f, TweenScaleFunctions.Linear,
                (t) =>
                {
                    m_from.gameObject.transform.localPosition = t.CurrentValue;
                },
                (t) =>
                {
                    // Saving the world position and writing it back after reparenting keeps the
                    // element where it landed on screen.
                    Vector3 objectPosition = m_from.transform.position;
                    m_from.transform.SetParent(m_objectTransform);
                    m_from.transform.position = objectPosition;

                    m_from.SwitchMovePreset("default");
                    
                    GameControllerBase.TaskManager.NotifyForCompletedTask(this);
                }
            );
        }
    }
}
