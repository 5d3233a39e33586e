/*
 * Touch target for a talking citizen: a click silences the character given through
 * SetTalkingCharacter, and drag, press and scroll input goes to the map's pan-zoom so the map can
 * still be moved.
 */
using Map.UnityGui;
using UnityEngine;

namespace Map.Minions
{
    public class StopTalkTouch : MonoBehaviour
    {
        private ScenarioCitizenTalk m_TalkingCharacter;

        public void OnClick()
        {
            m_TalkingCharacter.ShutUp();
        }
        public void OnDrag()
        {
            Singleton<Map>.Instance.mapPanZoom.OnDrag();
        }
        public void OnPress(bool down)
        {
            Singleton<Map>.Instance.mapPanZoom.OnPress(down);
        }
        public void OnScroll(float delta)
        {
            Singleton<Map>.Instance.mapPanZoom.OnScroll(delta);
        }

        /// <summary>
        /// Must be called before OnClick, which uses the stored character.
        /// </summary>
        public void SetTalkingCharacter(ScenarioCitizenTalk talkingCharacter)
        {
            m_TalkingCharacter = talkingCharacter;
            transform.position = Vector3.zero;
        }
    }
}
