/*
 * Loads three string lists from prefs when constructed and writes each list back to its own key
 * whenever it changes. Each list has an add method, a lookup by exact string match, and a private
 * save method that turns the whole list into JSON, sets it in prefs and saves right away. Level
 * entries join the event identifier and level name into one string, and the single-level check,
 * the whole-event check and clearing all build that same form. The event and dialog lists hold
 * bare event identifiers.
 */
using System.Collections.Generic;
using System.Linq;

namespace Game
{
    /// <summary>
    /// Persists which event levels, events and event dialogs the player has finished, each as a
    /// JSON string list.
    /// </summary>
    public class GameEventsState
    {
        /// <summary>
        /// Each list is created once in the constructor and only changed after that, so the save
        /// methods always serialize the same instances these readonly fields hold.
        /// </summary>
        private readonly Prefs.Data _prefs;
        private readonly List<string> _completeEventLevels;
        private readonly List<string> _finishEvents;
        private readonly List<string> _finishEventDialogs;

        public GameEventsState(Prefs.Data prefs)
        {
            _prefs = prefs;

            var completeEventLevels = prefs.Get<string>("user_complete_event_levels", null);
            if (completeEventLevels == null)
            {
                _completeEventLevels = new List<string>();
                // First run: the empty list is written as the initial value so the key exists.
                prefs.Set("user_complete_event_levels", JsonHelper.ToJson(_completeEventLevels.ToArray()));
            }
            else
            {
                // A stored value replaces the default, and the parsed array is copied into a List
                // so entries can be added and removed.
                _completeEventLevels = JsonHelper.FromJson<string>(completeEventLevels).ToList();
            }

            // The other two keys use the same load-or-create pattern, and each works apart from
            // the others.
            var finishEvents = prefs.Get<string>("user_finish_events", null);
            if (finishEvents == null)
            {
                _finishEvents = new List<string>();
                prefs.Set("user_finish_events", JsonHelper.ToJson(_finishEvents.ToArray()));
            }
            else
            {
                _finishEvents = JsonHelper.FromJson<string>(finishEvents).ToList();
            }
            
            var finishDialogs = prefs.Get<string>("user_finish_dialog", null);
            if (finishDialogs == null)
            {
                _finishEventDialogs = new List<string>();
                prefs.Set("user_finish_dialog", JsonHelper.ToJson(_finishEventDialogs.ToArray()));
            }
            else
            {
                _finishEventDialogs = JsonHelper.FromJson<string>(finishDialogs).ToList();
            }
        }
        
        public void AddCompleteLevel(string eventId, string levelName)
        {
            // Keys are "eventId_levelName"; duplicates are not checked, so the same level may be
            // stored twice.
            _completeEventLevels.Add($"{eventId}_{levelName}");
            SaveCompleteLevels();
        }

        public bool IsCompleteLevel(string eventId, string levelName)
        {
            // Example: eventId "e1" with level "L2" matches only an entry that is exactly "e1_L2",
            // with case and every character compared.
            return _completeEventLevels.Contains($"{eventId}_{levelName}");
        }

        /// <summary>
        /// An event with no levels counts as complete.
        /// </summary>
        public bool IsEventCompleteAllLevel(GameEventModel eventModel)
        {
            // Returns at the first level that is not found, so an event is complete only when
            // every one of its level keys is present.
            foreach (var eventLevel in eventModel.EventLevels)
            {
                if (!IsCompleteLevel(eventModel.EventId, eventLevel.LevelName))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Removes one entry per level; a level added twice leaves one copy behind.
        /// </summary>
        public void ClearCompleteLevels(GameEventModel eventModel)
        {
            foreach (var eventLevel in eventModel.EventLevels)
            {
                _completeEventLevels.Remove($"{eventModel.EventId}_{eventLevel.LevelName}");
            }

            SaveCompleteLevels();
        }

        private void SaveCompleteLevels()
        {
            var jsonString = JsonHelper.ToJson(_completeEventLevels.ToArray());
            _prefs.Set("user_complete_event_levels", jsonString);
            // Every change is saved at once rather than batched, so each add or clear rewrites the
            // full JSON for that list.
            _prefs.Save(false);
        }

        public bool IsFinishEvent(string eventId)
        {
            return _finishEvents.Contains(eventId);
        }

        public void AddFinishEvent(string eventId)
        {
            // Events are added without a duplicate check, as levels are, and IsFinishEvent needs
            // only one copy to return true.
            _finishEvents.Add(eventId);
            SaveFinishEvents();  
        }
        
        private void SaveFinishEvents()
        {
            var jsonString = JsonHelper.ToJson(_finishEvents.ToArray());
            _prefs.Set("user_finish_events", jsonString);
            _prefs.Save(false);
        }
        
        public void AddFinishDialog(string eventId)
        {
            // Dialog completion is keyed by the event identifier alone, so one entry stands for
            // that event's dialog.
            _finishEventDialogs.Add(eventId);
            SaveFinishDialog();
        }

        public bool IsCompleteDialog(string eventId)
        {
            return _finishEventDialogs.Contains(eventId);
        }

        private void SaveFinishDialog()
        {
            var jsonString = JsonHelper.ToJson(_finishEventDialogs.ToArray());
            _prefs.Set("user_finish_dialog", jsonString);
            _prefs.Save(false);
        }


        /// <summary>
        /// Wipes all three lists and saves each, so event progress restarts from nothing.
        /// </summary>
        public void ClearAllData()
        {
            _completeEventLevels.Clear();
            _finishEvents.Clear();
            _finishEventDialogs.Clear();
            SaveCompleteLevels();
            SaveFinishDialog();
            SaveFinishEvents();
        }
    }
}
