/*
 * Schedules local device notifications while the game is in the background, and offers a window
 * that asks the player to turn them on. Pausing the app runs RegisterAllNotifications, which
 * builds life, resource, event and gift pushes plus one randomly chosen independent push from
 * player state, and passes each one to SendLocalPush. Resuming runs ClearAllNotifications, which
 * cancels every ID recorded since the last clear. SendLocalPush filters requests by delay,
 * registration cap and empty text, swaps emoji keys for characters, and turns off sound, vibration
 * and lights outside the allowed hours. The static ShowLocalPushWindow shows the settings window
 * at growing day intervals, counted and stamped in player data.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using uGui.M3;
using MatchGame;

namespace Game
{
    public class LocalPushNotificationController : Singleton<LocalPushNotificationController>
    {
        [SerializeField]
        [Tooltip("Off all local notification")]
        public bool isOffLocalNotifications = false;

        [SerializeField]
        [Tooltip("Reduce time to 10 sec")]
        public bool isReduceTimeTo10Sec = false;

        [SerializeField]
        [Tooltip("Life push title/message")]
        private PushSettings _lifePushSettings;

        [SerializeField]
        [Tooltip("Resource push title/message")]
        private PushSettings _resourcePushSettings;

        [SerializeField]
        [Tooltip("Event push title/message")]
        private PushSettings _eventPushSettings;

        [SerializeField]
        [Tooltip("Gift push title/message")]
        private PushSettings _giftPushSettings;

        [SerializeField]
        [Tooltip("Independent push time to start in seconds")]
        private int _independentPushStartTime;

        [SerializeField]
        [Tooltip("List of localization id for independet push")]
        private List<PushSettings> _independentPushLocalizationIDTextMessages;

        [SerializeField]
        [Tooltip("Title color in local push notification")]
        private Color _pushTitleColor;

        [SerializeField]
        [Tooltip("Need to play sound in local push notification")]
        private bool _isPlaySound;

        [SerializeField]
        [Tooltip("Need to play vibrate in local push notification")]
        private bool _isPlayVibrate;

        [SerializeField]
        [Tooltip("Need to play lights in local push notification")]
        private bool _isPlayLights;

        [SerializeField]
        [Tooltip("Debug mode")]
        private bool _isDebugMode;

        [SerializeField]
        [Tooltip("Reward amount for enabled push")]
        public int rewardAmount;

        [SerializeField]
        [Tooltip("List of supported emoji")]
        private List<EmojiSettings> _emojiSettings;

        /// <summary>
        /// Lower hour bound, exclusive: with 6, a push that lands at 6:xx counts as outside the
        /// window and is sent without sound, vibration or lights.
        /// </summary>
        [SerializeField]
        [Tooltip("Minimum push sending time")]
        [Range(6, 12)]
        private int _minPushSendingTime = 6;

        /// <summary>
        /// Upper hour bound, exclusive; DateTime.Hour never exceeds 23, so the default of 24 sets
        /// no upper cut-off.
        /// </summary>
        [SerializeField]
        [Tooltip("Maximum push sending time")]
        [Range(12, 24)]
        private int _maxPushSendingTime = 24;

        /// <summary>
        /// Static, so IDs keep rising across all instances for the life of the process, starting
        /// from 1.
        /// </summary>
        private static int _pushID = 0;
        private bool _isPushesCreated = false;

        /// <summary>
        /// IDs handed to LocalNotification since the last clear; ClearAllNotifications cancels each
        /// of them, and SendLocalPush uses the count as its cap.
        /// </summary>
        private List<int> _regusteredPushIds = new List<int>();

        /// <summary>
        /// Each read increments the counter before returning it, so successive reads give 1, 2, 3;
        /// read it only once per push.
        /// </summary>
        private static int GetPushID
        {
            get
            {
                _pushID += 1;
                return _pushID;
            }
        }

        /// <summary>
        /// Создать пуш-клиентский уведомлений о событии
        /// </summary>
        /// <param name="delaySec">Время до момента, когда будет создан пуш</param>
        /// <param name="title">Заголовок уведомления</param>
        /// <param name="message">Текст уведомления</param>
        /// <param name="appIcon">Название иконки дескриптера</param>
        public void SendLocalPush(int delaySec, string title, string message, string appIcon = "app_icon")
        {
            DebugLog("LocalPushNotificationController:SendLocalPush");
            // Delays under five seconds are dropped without a push, including the zero or negative
            // values produced for times already past.
            if (delaySec < 5)
            {
                return;
            }

            // Отбросим процессы, который выходят за рамки 3 суток
            if (delaySec > 259200)
            {
                DebugLog("LocalPushNotificationController:SendLocalPush push is too far");
                return;
            }

            // Не регестрируем пуши, если их кол-во больше чем нужно
            if (_regusteredPushIds.Count > 10)
            {
                // The check is strictly greater than ten, so eleven pushes can be registered and
                // the twelfth request since the last clear stops here; registration runs in a
                // fixed order, so the later categories are the ones dropped.
                DebugLog("LocalPushNotificationController:SendLocalPush can't register push, push array is too big");
                return;
            }

            // Если нет текста, то не показываем
            if (String.IsNullOrEmpty(title) || String.IsNullOrEmpty(message))
            {
                DebugLog("title or message is empty string");
                return;
            }

            // Emoji keys are replaced after the empty check, so a text made only of keys still
            // passes it.
            title = ReplaceEmoji(title);
            message = ReplaceEmoji(message);

            // Converted to milliseconds for LocalNotification; at the 259200 s upper bound this is
            // 259200000, within int range. The test switch changes only the send delay, while the
            // hour check below still uses the real delaySec.
            int sendDelay = (isReduceTimeTo10Sec ? 10 : delaySec) * 1000;
            // The ID is drawn only after every filter passes, so rejected requests use up no IDs.
            int pushID = GetPushID;

            // Inside the allowed hours the configured sound, vibration and lights are used;
            // outside them the push still goes out, but with all three off.
            if (TimeInIntervalTime(delaySec))
            {
                DebugLog(string.Format("LocalNotification.SendNotification: {0} | {1}",
                    pushID, sendDelay / 1000));

                LocalNotification.SendNotification(pushID, sendDelay, title, message, _pushTitleColor,
                    _isPlaySound, _isPlayVibrate, _isPlayLights, appIcon);
            }
            else
            {
                DebugLog(string.Format("LocalNotification.SendNotification: {0} | {1}",
                    pushID, sendDelay / 1000));

                LocalNotification.SendNotification(pushID, sendDelay, title, message, _pushTitleColor,
                    false, false, false, appIcon);
            }

            // Recorded after sending so that ClearAllNotifications can cancel it when the app
            // resumes.
            _regusteredPushIds.Add(pushID);
        }

        /// <summary>
        /// Adds the delay to the local clock and checks that the hour of arrival lies strictly
        /// between the bounds. With bounds 6 and 24 and the time now 22:30, a delay of 3600 s lands
        /// at 23:30 and passes, while 7200 s lands at 00:30, hour 0, and fails.
        /// </summary>
        private bool TimeInIntervalTime(int delay)
        {
            var time = DateTime.Now;
            var timeToSend = time.AddSeconds(delay);
            return (timeToSend.Hour < _maxPushSendingTime && timeToSend.Hour > _minPushSendingTime);
        }

        private void Awake()
        {
            DebugLog("LocalPushNotificationController:Awake");

            // Set to true here whatever the Inspector holds; while it stays true,
            // RegisterAllNotifications and NeedShowPushNotificationWindow both return early.
            isOffLocalNotifications = true;
            // The ID list is still empty at this point, so only
            // LocalNotification.ClearNotifications has an effect here.
            ClearAllNotifications();
        }

        /// <summary>
        /// Delete all pushes
        /// </summary>
        private void ClearAllNotifications()
        {
            DebugLog("LocalPushNotificationController:ClearAllNotifications");

            foreach (var reg in _regusteredPushIds)
            {
                LocalNotification.CancelNotification(reg);
            }

            _regusteredPushIds.Clear();
            LocalNotification.ClearNotifications();

            // Reset so that the next pause builds a fresh set.
            _isPushesCreated = false;

            DebugLog("LocalPushNotificationController:ClearAllNotifications:complete");
        }

        /// <summary>
        /// Регистрация оповещений
        /// </summary>
        private void RegisterAllNotifications()
        {
            DebugLog("LocalPushNotificationController:RegisterAllNotifications");
            if (isOffLocalNotifications)
                return;

            // Set once a full set is built and reset only by ClearAllNotifications, so
            // OnApplicationQuit after a pause does not schedule duplicates.
            if (_isPushesCreated)
                return;

            // Every Create method dereferences State.player, so nothing is built before a player
            // exists.
            if (State.player == null)
            {
                return;
            }

            // Order matters under the cap in SendLocalPush: once eleven IDs are registered,
            // anything that comes later, such as the independent push, is dropped.
            CreateLifePushes();
            CreateResourcesPushes();
            CreateEventsPushes();
            CreateGiftsPushes();
            CreateIndependentPushNotification();

            _isPushesCreated = true;

            DebugLog("LocalPushNotificationController:RegisterAllNotifications:complete");
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            DebugLog("LocalPushNotificationController:OnApplicationPause");
            // Going to the background schedules pushes and coming back cancels them, so scheduled
            // pushes exist only while the app is paused or closed.
            if (pauseStatus)
               RegisterAllNotifications();
            else
               ClearAllNotifications();

        }

        private void OnApplicationQuit()
        {
            DebugLog("LocalPushNotificationController:OnApplicationQuit");
            RegisterAllNotifications();
        }

        /// <summary>
        /// [Life] Create life state local notifications
        /// </summary>
        private void CreateLifePushes()
        {
            DebugLog("LocalPushNotificationController:CreateLifePushes");
            if (!State.player.Synchronized)
            {
                return;
            }

            if (!State.player.GamePush.IsLifePushOn)
            {
                return;
            }

            // Used directly as the delay in seconds; zero means energy is already full, so no push
            // is needed.
            int t = State.player.energyState.TimeLeftForFullEnergy;
            if (t == 0)
            {
                return;
            }

            var pushTitle = LocalizationManager.GetTermTranslation(_lifePushSettings.Title);
            var pushMessage = LocalizationManager.GetTermTranslation(_lifePushSettings.Message);

            SendLocalPush(t, pushTitle, pushMessage, "app_icon");
        }

        /// <summary>
        /// [Resources] Create creft pushes
        /// </summary>
        private void CreateResourcesPushes()
        {
            DebugLog("LocalPushNotificationController:CreateResourcesPushes");
            if (!State.player.Synchronized)
            {
                return;
            }
            if (!State.player.GamePush.IsResourcePushOn)
            {
                return;
            }

            var map = State.current.Map;
            // Each garden entry is a Hashtable whose craft_end must hold a boxed double; otherwise
            // the unboxing cast below throws.
            var gardens = map["gardens"] as System.Collections.ArrayList;
            if (gardens == null)
            {
                return;
            }
            foreach (System.Collections.Hashtable data in gardens)
            {
                var time = (double)data["craft_end"];
                // Seconds until the craft finishes; finished crafts give zero or less and
                // SendLocalPush discards them. Each garden gets its own push, and each one counts
                // toward the cap.
                var t = (int)(time - State.player.RealTime);

                var pushTitle = LocalizationManager.GetTermTranslation(_resourcePushSettings.Title);
                var pushMessage = LocalizationManager.GetTermTranslation(_resourcePushSettings.Message);

                DebugLog("Create resource notification");
                SendLocalPush(t, pushTitle, pushMessage, "app_icon");
            }
        }

        /// <summary>
        /// [Event] Create event pushes
        /// </summary>
        private void CreateEventsPushes()
        {
            DebugLog("LocalPushNotificationController:CreateEventsPushes");
            if (!State.player.Synchronized)
            {
                return;
            }

            if (!State.player.GamePush.IsEventPushOn)
            {
                return;
            }

            // Ждем пока события подгрузятся с сервера
            if (!GameEventController.Instance.IsInit)
            {
                return;
            }

            var gameEvents = GameEventController.Instance.GetPossibleEventsInFuture();

            foreach (var gameEvent in gameEvents)
            {
                // Seconds from now to the event start, with the local clock converted through
                // MatchGame.Common.
                var time = gameEvent.StartDate - MatchGame.Common.DateTimeToUnixTimeStamp(DateTime.Now);

                var pushTitle = LocalizationManager.GetTermTranslation(_eventPushSettings.Title);
                var pushMessage = LocalizationManager.GetTermTranslation(_eventPushSettings.Message);

                DebugLog("Create event notification");
                // Scheduled one minute after the start. An event that began 30 s ago gives -30 +
                // 60 = 30 and is still sent; one that began 56 s or more ago falls below five and
                // is dropped.
                SendLocalPush(time + 60, pushTitle, pushMessage, "app_icon");
            }
        }

        /// <summary>
        /// [Gifts] Create giveway pushes
        /// </summary>
        private void CreateGiftsPushes()
        {
            DebugLog("LocalPushNotificationController:CreateGiftsPushes");
            if (!State.player.Synchronized)
            {
                return;
            }

            if (!State.player.GamePush.IsGiftPushOn)
            {
                return;
            }

            var giftTime = DailyController.Instance.Min();
            // Difference in seconds between the time returned by DailyController.Instance.Min()
            // and now, both converted through the same helper.
            var time = MatchGame.Common.DateTimeToUnixTimeStamp(giftTime) - MatchGame.Common.DateTimeToUnixTimeStamp(DateTime.Now);

            var pushTitle = LocalizationManager.GetTermTranslation(_giftPushSettings.Title);
            var pushMessage = LocalizationManager.GetTermTranslation(_giftPushSettings.Message);

            DebugLog("Create gift notification");
            SendLocalPush(time, pushTitle, pushMessage, "app_icon");
        }

        private void DebugLog(string logMessage)
        {
        }

        private void CreateIndependentPushNotification()
        {
            DebugLog("Create independed push notification");
            // Unlike the other Create methods, this one does not check Synchronized; it only needs
            // GamePush and at least one category turned on.
            if (State.player.GamePush == null)
            {
                return;
            }

            bool isSomethingPushOn = State.player.GamePush.IsLifePushOn ||
                State.player.GamePush.IsResourcePushOn ||
                State.player.GamePush.IsGiftPushOn ||
                State.player.GamePush.IsEventPushOn;

            if (!isSomethingPushOn)
            {
                return;
            }

            if (_independentPushLocalizationIDTextMessages.Count == 0)
            {
                return;
            }

            // The int overload of Random.Range excludes the upper bound, so the index is always
            // valid; with three entries it is 0, 1 or 2.
            int selectedID = UnityEngine.Random.Range(0, _independentPushLocalizationIDTextMessages.Count);
            DebugLog(String.Format("Select id {0}", selectedID));

            var pushTitle = LocalizationManager.GetTermTranslation(_independentPushLocalizationIDTextMessages[selectedID].Title);
            var pushMessage = LocalizationManager.GetTermTranslation(_independentPushLocalizationIDTextMessages[selectedID].Message);

            // Always uses the fixed Inspector delay, which is held to the same limits of 5 s to
            // 259200 s.
            SendLocalPush(_independentPushStartTime, pushTitle, pushMessage, "app_icon");
        }

        /// <summary>
        /// Структура с заголовком и описанием пуша
        /// </summary>
        [Serializable]
        public struct PushSettings
        {
            /// <summary>
            /// Both fields are I2 localization term keys, translated when the push is created.
            /// </summary>
            [SerializeField]
            [Tooltip("Localization id for title")]
            public string Title;

            [SerializeField]
            [Tooltip("Localization id for message")]
            public string Message;
        }

        /// <summary>
        /// Структура с Emojy код и эмодзи ключом для него 
        /// </summary>
        [Serializable]
        public struct EmojiSettings
        {
            [SerializeField]
            [Tooltip("Emoji key")]
            public string EmojiKey;

            /// <summary>
            /// Unicode code point passed to char.ConvertFromUtf32 in ReplaceEmoji; a value outside
            /// the valid range or inside the surrogate range makes that call throw
            /// ArgumentOutOfRangeException.
            /// </summary>
            [SerializeField]
            [Tooltip("Localization id for message")]
            public int EmojiCode;
        }

        /// <summary>
        /// Show window push settings
        /// </summary>
        /// <param name="onComplete"></param>
        public static void ShowLocalPushWindow(Action onComplete)
        {
            // When no window is due the callback runs at once, so callers can always continue from
            // onComplete.
            if (!NeedShowPushNotificationWindow())
            {
                if (onComplete != null)
                {
                    onComplete();
                }
                return;
            }

            // The first showing stamps the reference time that NeedShowPushNotificationWindow
            // measures intervals from. The count is raised before the window appears, so every
            // showing counts however it is closed.
            if (State.player.GamePush.NumberOfTimesShowPushSettingsWindow == 0)
            {
                State.player.GamePush.GetLastTimeToShowPushSettingsWindow = DateTime.Now;
            }
            State.player.GamePush.NumberOfTimesShowPushSettingsWindow += 1;

            // Load window
            var completeWindow = DialogsManager.GetWindowFSMUnityUI("M3LocalPushWindow", "Match3/");

            // Set callbacks fo window
            var m3CompleteWindow = completeWindow.GetComponent<M3LocalPushWindow>();
            // Without this component the window is shown but no callbacks are attached to it.
            if (m3CompleteWindow != null)
            {
                m3CompleteWindow.OnCompleteButtonClick += () =>
                {
                    completeWindow.Hide();

                    if (onComplete != null)
                    {
                        onComplete();
                    }
                };

                m3CompleteWindow.OnExitButtonClick += () =>
                {
                    // Exit restamps the reference time, so the next interval is measured from this
                    // dismissal; the complete button leaves the stamp unchanged.
                    State.player.GamePush.GetLastTimeToShowPushSettingsWindow = DateTime.Now;

                    completeWindow.Hide();

                    if (onComplete != null)
                    {
                        onComplete();
                    }
                };
            }
            completeWindow.Show();
        }

        private static bool NeedShowPushNotificationWindow()
        {
            if (GameControllerBase.Instance.QuestType != QuestType.PlayLine)
            {
                return false;
            }

            if (LocalPushNotificationController.Instance.isOffLocalNotifications)
            {
                return false;
            }

            // short.Parse throws FormatException for a non-numeric level name and
            // OverflowException for values above 32767.
            int val = short.Parse(GameControllerBase.Instance.LevelName);
            if (val < 6)
            {
                return false;
            }

            if (State.player.GamePush.IsSettingsOn)
            {
                return false;
            }

            // Counts whole days only: 47 hours since the stamp gives 1.
            var lastHandleWindow = (DateTime.Now - State.player.GamePush.GetLastTimeToShowPushSettingsWindow).Days;
            var count = State.player.GamePush.NumberOfTimesShowPushSettingsWindow;

            // Schedule by number of showings: the first time always, then after at least 1, 2, 4
            // and 7 days; from the fifth showing on, never. For example, with a count of 3 the
            // window waits until 4 full days have passed.
            if (count == 0)
            {
                return true;
            }
            if (count == 1 && lastHandleWindow >= 1)
            {
                return true;
            }
            if (count == 2 && lastHandleWindow >= 2)
            {
                return true;
            }
            if (count == 3 && lastHandleWindow >= 4)
            {
                return true;
            }
            if (count == 4 && lastHandleWindow >= 7)
            {
                return true;
            }
            if (count >= 5)
            {
                return false;
            }

            return false;
        }

        private string ReplaceEmoji(string text)
        {
            string result = text;
            foreach (var setting in _emojiSettings)
            {
                // Keys are replaced in list order, so when an earlier key is part of a later one,
                // the first replacement changes what the later key can match.
                result = result.Replace(setting.EmojiKey, char.ConvertFromUtf32(setting.EmojiCode));
            }

            return result;
        }
    }
}
