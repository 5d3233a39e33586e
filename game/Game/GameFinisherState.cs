/*
 * Tracks progress through finisher content: completed finisher levels, finished finisher dialogs,
 * reward decoration counts, the finisher currently being played and whether it has started. Level
 * and dialog lists are stored in prefs as JSON string arrays, and reward counts as a prefs
 * Hashtable. Each setter or Add method writes to prefs and saves straight away, except
 * GetRewardDecorCount, which saves nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game {
    public class GameFinisherState {
        private readonly Prefs.Data _prefs;
        private readonly List<string> _completeFinisherLevels;
        private readonly List<string> _finishDialogs;
        private readonly Hashtable _rewardDecorations;
        private string _currentPlayFinisherId;
        private bool _isFinisherStarted;

        public GameFinisherState(Prefs.Data prefs) {
            _prefs = prefs;
            
            // An absent entry is created as an empty JSON array, so later reads always find a
            // string.
            var completeFinisherLevels = prefs.Get<string>("user_complete_finisher_levels", null);
            if (completeFinisherLevels == null) {
                _completeFinisherLevels = new List<string>();
                prefs.Set("user_complete_finisher_levels", JsonHelper.ToJson(_completeFinisherLevels.ToArray()));
            }
            else {
                _completeFinisherLevels = JsonHelper.FromJson<string>(completeFinisherLevels).ToList();
            }

            var finishQuestDialog = prefs.Get<string>("user_finish_finisher_dialog", null);
            if (finishQuestDialog == null) {
                _finishDialogs = new List<string>();
                prefs.Set("user_finish_finisher_dialog", JsonHelper.ToJson(_finishDialogs.ToArray()));
            }
            else {
                _finishDialogs = JsonHelper.FromJson<string>(finishQuestDialog).ToList();
            }

            // Without a stored table the default is a new Hashtable that is not written to prefs
            // until AddReward runs.
            _rewardDecorations = prefs.Get("user_reward_finisher_decorations", new Hashtable());

            _currentPlayFinisherId = prefs.Get("current_finisher_play_quest_id", string.Empty);
            _isFinisherStarted = prefs.Get("user_is_start_play_finisher", false);
        }

        public string CurrentPlayFinisherId {
            get { return _currentPlayFinisherId; }
            // Saves immediately, so the chosen finisher survives an unexpected exit.
            set {
                _currentPlayFinisherId = value;
                _prefs.Set("current_finisher_play_quest_id", _currentPlayFinisherId);
                _prefs.Save(false);
            }
        }

        public bool IsFinisherStarted {
            get { return _isFinisherStarted; }
            set {
                _isFinisherStarted = value;
                _prefs.Set("user_is_start_play_finisher", value);
                _prefs.Save(false);
            }
        }
        
        public void AddCompleteLevel(string finisherId, string levelName) {
            // Levels are stored as finisherId and levelName joined by an underscore, e.g. "f1" and
            // "level3" give "f1_level3". Duplicates are not checked.
            _completeFinisherLevels.Add($"{finisherId}_{levelName}");
            SaveCompleteLevels();
        }

        private void SaveCompleteLevels() {
            var jsonString = JsonHelper.ToJson(_completeFinisherLevels.ToArray());
            _prefs.Set("user_complete_finisher_levels", jsonString);
            _prefs.Save(false);
        }

        public bool IsCompleteLevel(string finisherId, string levelName) {
            return _completeFinisherLevels.Contains($"{finisherId}_{levelName}");
        }

        /// <summary>
        /// Returns true for a finisher with no levels, because the loop never runs.
        /// </summary>
        public bool IsFinisherCompleteAllLevel(GameFinisherModel finisherModel) {
            foreach (var finisherLevel in finisherModel.FinisherLevels) {
                if (!IsCompleteLevel(finisherModel.FinisherId, finisherLevel.LevelName)) {
                    return false;
                }
            }

            return true;
        }

        public void ClearGameProgress() {
            _completeFinisherLevels.Clear();
            var jsonString = JsonHelper.ToJson(_completeFinisherLevels.ToArray());
            _prefs.Set("user_complete_finisher_levels", jsonString);
            _prefs.Save(false);
        }

        public void ClearDialogProgress() {
            _finishDialogs.Clear();
            var jsonString = JsonHelper.ToJson(_finishDialogs.ToArray());
            _prefs.Set("user_finish_finisher_dialog", jsonString);
            _prefs.Save(false);
        }

        public void AddFinishDialog(string finisherId) {
            _finishDialogs.Add(finisherId);
            var jsonString = JsonHelper.ToJson(_finishDialogs.ToArray());
            _prefs.Set("user_finish_finisher_dialog", jsonString);
            _prefs.Save(false);
        }

        public bool IsCompleteDialog(string finisherId) {
            return _finishDialogs.Contains(finisherId);
        }

        /// <summary>
        /// An unknown identifier is inserted with 0 into the in-memory table only. It reaches prefs
        /// the next time AddReward stores the whole table.
        /// </summary>
        public int GetRewardDecorCount(string rewardIdentifier) {
            if (_rewardDecorations.ContainsKey(rewardIdentifier)) {
                return (int)_rewardDecorations[rewardIdentifier];
            }
            _rewardDecorations.Add(rewardIdentifier, 0);
            return 0;
        }

        /// <summary>
        /// Increments the count, starting at 1 for a new identifier, then stores the whole table
        /// and saves.
        /// </summary>
        public void AddReward(string rewardIdentifier) {
            if (_rewardDecorations.ContainsKey(rewardIdentifier)) {
                var currentCount = (int)_rewardDecorations[rewardIdentifier];
                _rewardDecorations[rewardIdentifier] = currentCount + 1;
            }
            else {
                _rewardDecorations.Add(rewardIdentifier, 1);
            }
            
            _prefs.Set("user_reward_finisher_decorations", _rewardDecorations);
            _prefs.Save(false);
        }
    }
}
