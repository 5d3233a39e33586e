/*
 * Holds the game states the client can show and switches between them. player is created in Awake
 * and is always ticked. current points at the player, a friend's state or an alien state, and a
 * non-player current is ticked as well. Each switch first saves the player if the player's state
 * is on screen, then builds or restores the target state inside the synchronizer's ShowSync
 * callback and starts Synchronize. Device and game identifiers live in the global Prefs, and
 * pausing or quitting saves the player and the Prefs.
 */
using UnityEngine;
using System;

namespace Game
{
    public class State : Singleton<State>
    {
        public Texture2D defaultAvatar;
        public Texture2D defaultBotAvatar;

        public Map.Map map;
        public Synchronizer synchonizer;
        public static GameState current = null;
        public static GameState player;
        public static GameState friend;
        public static GameState alien;

		public static bool lockLevelUpWindow = false;

		public struct Level
        {
            public string name;
        }

        public string AppURL
        {
            get
            {
                // Chooses between two fixed store links, depending on whether m_SocialPlatform is
                // GoogleStore.
                return Main.Instance.m_SocialPlatform == SocialType.GoogleStore
                    ? "https://play.google.com/store/apps/details?id=com.alsanix.elementrush1"
                    : "https://play.google.com/store/apps/details?id=com.lordatix.at";
            }
        }

        static string _deviceId = null;

        public static string DeviceID
        {
            get
            {
                // Read once and then cached. When nothing was stored, the system identifier is
                // used, and that fallback is not written to Prefs.
                if (_deviceId == null)
                {
                    _deviceId = Prefs.Get<string>("device-id", null);

                    if (_deviceId == null)
                    {
                        _deviceId = SystemInfo.deviceUniqueIdentifier;
                    }
                }

                return _deviceId;
            }
            set
            {
                _deviceId = value;
                Prefs.Set("device-id", value);
                Prefs.Save(false, false);
            }
        }

        public static bool IsBOT
        {
            get
            {
                // A device ID set with the "[BOT]" prefix marks this client as a bot.
                return DeviceID.StartsWith("[BOT]");
            }
        }

        public static string GameID
        {
            get
            {
                return Prefs.Get<string>("gameid");
            }
            set
            {
                // Writing the same ID skips both the write and the save.
                if (GameID != value)
                {
                    Prefs.Set("gameid", value);
                    Prefs.Save(false, false);
                }
            }
        }

        public string FilePath { get; private set; }

        public void SwitchToAlien(string gameId)
        {
            // Asking for the state already shown does nothing.
            if (current.gameId == gameId) return;
        
            if (current == player)
            {
                player.Save();
            }

            synchonizer.ShowSync(delegate
            {
                // The map is hidden while the alien state loads.
                map.gameObject.SetActive(false);

                // Each call builds a new alien state, replacing any earlier one.
                current = alien = new GameState(gameId);

                synchonizer.Synchronize();
            });
        }

        public void SwitchToFriend(Social.Friend friend)
        {
            if (current.gameId == friend.gameId) return;

            if (current == player)
            {
                player.Save();
            }

            synchonizer.ShowSync(delegate
            {
                map.m_HUD.m_Avatar.friend = friend;

                current = State.friend = new GameState(friend);

                synchonizer.Synchronize();
            });
        }

        public void SwitchToPlayer()
        {
            if (current == player)
            {
                return;
            }

            synchonizer.ShowSync(delegate
            {
                current = player;
                // Returning to the player drops the friend and alien states and marks the player
                // as unsynchronized so that Synchronize reloads it. Quests are then re-initialised
                // for the player.
                friend = null;
                alien = null;

                current.Synchronized = false;

                //RE-INIT
                Quests.GameQuestsSingleton.Instance.QuestsManager.ReInitQuest();

                synchonizer.Synchronize();
            });
        }

        public void Save()
        {
            // Only the player's own state is saved; friend or alien states being viewed are not.
            if (current == player && current != null)
            {
                current.Save();
            }
        }

        void Update()
        {
            if (player != null)
            {
                player.Update();
            }

            if (current != null && current != player)
            {
                current.Update();
            }
        }

        void Awake()
        {
            current = player = new GameState();
        }

        void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                // On pause, the energy timer is saved before the player state, and then the Prefs
                // are flushed. On resume, pending notifications are cleared.
                if (player != null && player.energyState != null)
                {
                    player.energyState.SaveTimer();
                    player.Save();
                }
                Prefs.Save();
            }
            else
            {
                Notifications.Instance.ClearNotifications();
            }
        }

        void OnApplicationQuit()
        {
            // Quitting follows the same save path as pausing.
            OnApplicationPause(true);
        }


    }
}
