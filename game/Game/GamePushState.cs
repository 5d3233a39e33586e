/*
 * Keeps the player's push-notification choices, plus how many times and when the push settings
 * window was last shown, cached in fields and backed by a Prefs.Data store. The constructor reads
 * every value once, defaulting to false or zero when a key is absent. Each getter returns the
 * cached field. Each setter updates the field, writes the same key and saves at once, so the cache
 * and store agree as long as changes go through these properties.
 */
namespace Game
{
    using System;
    using System.Runtime.CompilerServices;

    public class GamePushState
    {
        private bool _isLifePushOn;
        private bool _isResourcePushOn;
        private bool _isEventPushOn;
        private bool _isGiftPushOn;
        private bool _isSettingsOn;
        private readonly Prefs.Data _prefs;
        private int _pushWindowShowNumberOfTimes;
        private DateTime _windowLastShowTime;

        public GamePushState(Prefs.Data prefs)
        {
            this._prefs = prefs;
            this._isLifePushOn = prefs.Get<bool>("user_is_on_life_push", false);
            this._isResourcePushOn = prefs.Get<bool>("user_is_on_resource_push", false);
            this._isEventPushOn = prefs.Get<bool>("user_is_on_event_push", false);
            this._isGiftPushOn = prefs.Get<bool>("user_is_on_gift_push", false);
            this._isSettingsOn = prefs.Get<bool>("user_is_on_setting_push", false);
            // The store holds whole seconds since the Unix epoch as an int, the same form the
            // setter below writes, and this line turns it back into a DateTime.
            this._windowLastShowTime = MatchGame.Common.UnixTimeStampToDateTime(prefs.Get<int>("user_last_time_when_window_show", 0));
            this._pushWindowShowNumberOfTimes = prefs.Get<int>("user_number_of_times_to_show_push_settings_window", 0);
        }

        public bool IsLifePushOn
        {
            get => 
                this._isLifePushOn;
            set
            {
                this._isLifePushOn = value;
                this._prefs.Set("user_is_on_life_push", value);
                // Saving inside every setter persists each change on its own, without waiting for
                // a later save.
                this._prefs.Save(false);
            }
        }

        public bool IsResourcePushOn
        {
            get => 
                this._isResourcePushOn;
            set
            {
                this._isResourcePushOn = value;
                this._prefs.Set("user_is_on_resource_push", value);
                this._prefs.Save(false);
            }
        }

        public bool IsEventPushOn
        {
            get => 
                this._isEventPushOn;
            set
            {
                this._isEventPushOn = value;
                this._prefs.Set("user_is_on_event_push", value);
                this._prefs.Save(false);
            }
        }

        public bool IsGiftPushOn
        {
            get => 
                this._isGiftPushOn;
            set
            {
                this._isGiftPushOn = value;
                this._prefs.Set("user_is_on_gift_push", value);
                this._prefs.Save(false);
            }
        }

        public bool IsSettingsOn
        {
            get => 
                this._isSettingsOn;
            set
            {
                this._isSettingsOn = value;
                this._prefs.Set("user_is_on_setting_push", value);
                this._prefs.Save(false);
            }
        }

        /// <summary>
        /// Nothing here increments the count, so callers must read it, add to it and assign it
        /// back.
        /// </summary>
        public int NumberOfTimesShowPushSettingsWindow
        {
            get => 
                this._pushWindowShowNumberOfTimes;
            set
            {
                this._pushWindowShowNumberOfTimes = value;
                this._prefs.Set("user_number_of_times_to_show_push_settings_window", value);
                this._prefs.Save(false);
            }
        }

        public DateTime GetLastTimeToShowPushSettingsWindow
        {
            get => 
                this._windowLastShowTime;
            set
            {
                this._windowLastShowTime = value;
                // ToUniversalTime treats an Unspecified kind as local time, then the Unix epoch is
                // subtracted and the seconds are cut to an int, so a time 90.7 seconds after the
                // epoch is stored as 90 and the fraction is lost.
                this._prefs.Set("user_last_time_when_window_show", (int)(value.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
                this._prefs.Save(false);
            }
        }
    }
}
