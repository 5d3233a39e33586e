/*
 * Serializable settings for one game event: its id, the event it depends on, the starting quest,
 * start and end values, a character number, levels, a reward, window texts and minion dialog
 * lines. Each property wraps a private serialized field. Several getters fill in a default on
 * first read, so callers get an object or an empty array instead of null.
 */
using System;
using UnityEngine;

namespace Game
{
    [Serializable]
    public class GameEventModel
    {
        [SerializeField] private string _eventId;
        [SerializeField] private string _dependencyEvent;
        [SerializeField] private string _startQuestId;
        [SerializeField] private int _startDate;
        [SerializeField] private int _endDate;
        [SerializeField] private int _character;

        [SerializeField] private EventLevel[] _eventLevels;
        [SerializeField] private EventReward _eventReward;
        [SerializeField] private EventWindowLocalization _eventWindowLocalization;
        [SerializeField] private EventMinionDialog[] _eventDialog;

        public string StartQuestId
        {
            get { return _startQuestId; }
            set { _startQuestId = value; }
        }

        public int StartDate
        {
            get { return _startDate; }
            set { _startDate = value; }
        }

        public int EndDate
        {
            get { return _endDate; }
            set { _endDate = value; }
        }

        public string DependencyEvent
        {
            get { return _dependencyEvent; }
            set { _dependencyEvent = value; }
        }

        /// <summary>
        /// Reading a null or empty id generates a new GUID and stores it, so this instance returns
        /// that same id from then on.
        /// </summary>
        public string EventId
        {
            get
            {
                if (string.IsNullOrEmpty(_eventId))
                {
                    _eventId = Guid.NewGuid().ToString();
                }

                return _eventId;
            }
            set { _eventId = value; }
        }

        /// <summary>
        /// Unlike EventDialog, this getter supplies no default and can return null.
        /// </summary>
        public EventLevel[] EventLevels
        {
            get { return _eventLevels; }
            set { _eventLevels = value; }
        }

        public EventReward EventReward
        {
            get
            {
                // Creates and keeps an empty reward on first read when none is set.
                return _eventReward ?? (_eventReward = new EventReward());
            }
            set { _eventReward = value; }
        }

        public EventWindowLocalization EventWindowLocalization
        {
            get
            {
                if (_eventWindowLocalization == null)
                {
                    _eventWindowLocalization = new EventWindowLocalization();
                }
                return _eventWindowLocalization;
            }
            set { _eventWindowLocalization = value; }
        }

        public int Character
        {
            get { return _character; }
            set { _character = value; }
        }

        /// <summary>
        /// Always returns an array; a missing one becomes, and stays, an empty array.
        /// </summary>
        public EventMinionDialog[] EventDialog
        {
            get
            {
                if (_eventDialog == null)
                {
                    _eventDialog = new EventMinionDialog[0];
                }
                return _eventDialog;
            }
            set { _eventDialog = value; }
        }
    }

    [Serializable]
    public class EventLevel
    {
        [SerializeField] string _levelName;

        /// <summary>
        /// Returns an empty string for a null or empty stored name.
        /// </summary>
        public string LevelName
        {
            get
            {
                if (string.IsNullOrEmpty(_levelName)) { return string.Empty; }
                return _levelName;
            }
            set { _levelName = value; }
        }
    }
}
