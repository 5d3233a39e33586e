/*
 * Shows the active location desire's progress as "completed/total" text and swaps in a check mark
 * when the two counts match. It refreshes when enabled, then at most once every _waitTime seconds
 * while quests report both the HUD and the map as loaded. When the counts have not changed since
 * the last refresh, it leaves the UI alone.
 */
using Quests;
using UnityEngine;
using UnityEngine.UI;

namespace uGui.HUD
{
    public class ToDoListButton : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("To do list progress text")]
        private Text _progressButton;

        [SerializeField]
        [Tooltip("To do list progress text")]
        private Image _checkMark;

        private float _currentTime;
        [SerializeField]
        [Tooltip("Update text speed")]
        private float _waitTime = 3f;
        /// <summary>
        /// Starting at -1, which no array Length can equal, makes the first refresh that finds a
        /// desire always update the UI.
        /// </summary>
        private int _lastCompleteCount = -1;
        private int _lastAllCount = -1;

        private void OnEnable()
        {
            InnerUpdate();
        }

        private void Update()
        {
            if (!GameQuestsSingleton.Instance.QuestsManager.IsHUDLoaded || !GameQuestsSingleton.Instance.QuestsManager.IsMapLoaded)
                return;

            // The timer is reset to zero rather than reduced by _waitTime, so any overshoot is
            // dropped; with a 3 second wait and 0.5 second frames, the refresh comes on the sixth
            // frame.
            _currentTime += Time.deltaTime;

            if (_currentTime < _waitTime)
                return;

            _currentTime = 0f;

            InnerUpdate();
        }

        private void InnerUpdate()
        {
            var locationDesire = GameQuestsSingleton.Instance.CharacterLocationDesiresManager.ActiveDesire;
            // With no desire or no description, the display and the cached counts stay as they
            // were.
            if (locationDesire == null || locationDesire.m_Description == null)
                return;
           
            var completeCount = locationDesire.m_Description.GetCompletedGroupsCount();
            var allCount = locationDesire.m_Description.m_PossibleBuildings.Length;
            if (completeCount == _lastCompleteCount && _lastAllCount == allCount)
                return;

            _lastCompleteCount = completeCount;
            _lastAllCount = allCount;
            // For example, 4/4 shows the check mark and 2/4 shows the text; 0/0 also counts as
            // complete.
            if (_lastCompleteCount == _lastAllCount)
            {
                _checkMark.gameObject.SetActive(true);
                _progressButton.gameObject.SetActive(false);
            }
            else
            {
                _checkMark.gameObject.SetActive(false);
                _progressButton.gameObject.SetActive(true);
            }

            // The text is set even while it is hidden, so it is already current when a later count
            // brings it back.
            _progressButton.text = _lastCompleteCount + "/" + _lastAllCount;
        }
    }
}
