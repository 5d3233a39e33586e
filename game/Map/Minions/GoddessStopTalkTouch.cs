/*
 * Touch catcher shown while the goddess talks: a click silences her, while drag, press and scroll
 * pass through to the map's pan-zoom.
 */
using UnityEngine;

namespace Map.Minions
{
	public class GoddessStopTalkTouch : MonoBehaviour
	{
        private GoddessTalk m_TalkingGoddess;

        public void OnClick() {
            this.m_TalkingGoddess.ShutUp();
        }

        public void OnDrag() {
            Map.Instance.mapPanZoom.OnDrag();
        }

        public void OnPress(bool down) {
            Map.Instance.mapPanZoom.OnPress(down);
        }

        public void OnScroll(float delta) {
            Map.Instance.mapPanZoom.OnScroll(delta);
        }

        /// <summary>
        /// Must run before OnClick, which uses the goddess stored here. Also moves the catcher to
        /// the world origin.
        /// </summary>
        public void SetTalkingGoddess(GoddessTalk talkingCharacter) {
            this.m_TalkingGoddess = talkingCharacter;

            this.transform.position = Vector3.zero;
        }
	}
}
