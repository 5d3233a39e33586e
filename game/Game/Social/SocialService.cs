/*
 * Keeps a static in-memory friend list, which is stored in Prefs as an array of hashtables, and
 * wraps the social back ends that supply friends. Friends.Prepare fills the cache from the
 * "friends" pref and then calls onComplete. When the stored array is missing or empty, the cache
 * falls back to a single bot entry. Friend.ToHashtable and Friend.FromHashtable convert each entry
 * to and from the stored form using the same lowercase keys. SocialService.CurrentSocial picks the
 * active SocialServiceBase from Main's platform setting. OpenSelectGameStateWindow uses it to
 * compare the server's social game state with the local one.
 */
using Server;
using static Server.ServerModels;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Social
{
    public class Friend
    {
        public string serviceId;
        public string id;
        public string gameId;
        public string name;
        public int level;
        public string imageUrl;
        public Texture2D image;

        /// <summary>
        /// String fields come through `as string`, so a missing key leaves null. level is unboxed
        /// with a direct int cast, so the stored value must be a boxed int; a missing level key or
        /// another numeric type makes the cast throw.
        /// </summary>
        public static Friend FromHashtable(Hashtable h)
        {
            Friend friend = new Friend
            {
                serviceId = h[(object)"serviceid"] as string,
                id = h[(object)"id"] as string,
                gameId = h[(object)"gameid"] as string,
                name = h[(object)"name"] as string,
                imageUrl = h[(object)"imageurl"] as string,
                level = (int)h[(object)"level"]
            };
            // Bot entries take the local default avatar and a freshly localized name in place of
            // what was stored, so the bot name follows the current language.
            if (friend.serviceId == "bot")
            {
                friend.image = Singleton<State>.Instance.defaultBotAvatar;
                string termTranslation = I2.Loc.LocalizationManager.GetTermTranslation("bot_name", true, 0, true, false, null, null);
                friend.name = termTranslation;
            }
            return friend;
        }

        /// <summary>
        /// Writes the same six keys that FromHashtable reads, with level boxed as an int to match
        /// its cast. The image texture is not stored, so a bot's avatar comes back from State when
        /// the entry is loaded.
        /// </summary>
        public Hashtable ToHashtable()
        {
            Hashtable hashtable = new Hashtable();
            hashtable.Add((object)"serviceid", (object)this.serviceId);
            hashtable.Add((object)"id", (object)this.id);
            hashtable.Add((object)"gameid", (object)this.gameId);
            hashtable.Add((object)"name", (object)this.name);
            hashtable.Add((object)"imageurl", (object)this.imageUrl);
            hashtable.Add((object)"level", (object)this.level);
            return hashtable;
        }
    }
    public class Friends
    {
        /// <summary>
        /// Null until Prepare runs and again after ClearCache. Get hands this reference out as it
        /// is, and RemoveServiceFriends and Update read from it, so they expect Prepare to have run
        /// first.
        /// </summary>
        private static Friend[] cachedFriends = (Friend[])null;
        /// <summary>
        /// realtimeSinceStartup of the last Update call that got past the throttle.
        /// </summary>
        private static float updateCheckTime;

        /// <summary>
        /// Fallback list with exactly one bot entry, used when no stored friends exist or the
        /// stored array is empty.
        /// </summary>
        private static Friend[] GetDefaultFriendsList()
        {
            return new Friend[1]
            {
        new Friend()
        {
          serviceId = "bot",
          id = "0",
          gameId = "6325587836665856",
          name = I2.Loc.LocalizationManager.GetTermTranslation("bot_name", true, 0, true, false, (GameObject) null, (string) null),
          level = 50,
          image = Singleton<State>.Instance.defaultBotAvatar
        }
            };
        }

        /// <summary>
        /// Branches on the stored "friends" pref. An empty array and a missing pref both give the
        /// default bot list. A non-empty array is rebuilt entry by entry through FromHashtable.
        /// onComplete runs in every branch, either directly or from GetFriends' callback.
        /// </summary>
        public static void Prepare(Action onComplete)
        {
            bool updateRequired = true;
            Hashtable[] hashtableArray = Prefs.Get<Hashtable[]>("friends");
            if (hashtableArray != null && hashtableArray.Length == 0)
            {
                Friends.cachedFriends = Friends.GetDefaultFriendsList();
                // Update is called with onlyForNewFriends false, so the ten-second throttle does
                // not apply here.
                if (updateRequired || State.player.guests.Length > 0)
                    Friends.Update(false, (Action)null);
                onComplete();
            }
            else if (hashtableArray != null)
            {
                List<Friend> friends = new List<Friend>();
                foreach (Hashtable h in hashtableArray)
                    friends.Add(Friend.FromHashtable(h));
                if (!updateRequired)
                {
                    // Stops at the first guest whose gameid matches a cached friend's gameId.
                    foreach (GameState.Guest guest in State.current.guests)
                    {
                        updateRequired = friends.Exists((Predicate<Friend>)(f => f.gameId == guest.gameid));
                        if (updateRequired)
                            break;
                    }
                }
                // On this branch the cache is assigned only inside GetFriends' callback, so Get
                // keeps returning the previous cache until that callback runs.
                if (SocialServiceOld.SocialKey == "gamecenterid")
                {
                    Friends.GetFriends(SocialServiceOld.SocialKey, false, friends, (Action<ArrayList>)(socialFriends =>
                    {
                        Friends.cachedFriends = friends.ToArray();
                        if (updateRequired)
                            Friends.Update(false, (Action)null);
                        onComplete();
                    }));
                }
                else
                {
                    Friends.cachedFriends = friends.ToArray();
                    if (updateRequired)
                        Friends.Update(false, (Action)null);
                    onComplete();
                }
            }
            else
            {
                Friends.cachedFriends = Friends.GetDefaultFriendsList();
                Friends.Update(false, (Action)null);
                onComplete();
            }
        }

        /// <summary>
        /// With onlyForNewFriends true, calls within ten seconds of the last accepted one return at
        /// once. For example, if the last check was at 100.0 s, a call at 105.0 s returns, and a
        /// call at 110.0 s proceeds and moves updateCheckTime to 110.0. Calls with false always
        /// pass and still move the timestamp.
        /// </summary>
        public static void Update(bool onlyForNewFriends = false, Action onUpdate = null)
        {
            if (onlyForNewFriends && (double)Time.realtimeSinceStartup - (double)Friends.updateCheckTime < 10.0)
                return;
            Friends.updateCheckTime = Time.realtimeSinceStartup;
            // Copies the cache into a new list; a null cache makes the List constructor throw.
            List<Friend> friends = new List<Friend>((IEnumerable<Friend>)Friends.cachedFriends);
            int count = friends.Count;
        }

        /// <summary>
        /// Drops every entry of one service and immediately writes the rest to "friends". Unlike
        /// SaveCache, it leaves "friends-time" and "friends-gameid" as they were.
        /// </summary>
        public static void RemoveServiceFriends(string serviceId)
        {
            List<Friend> friendList = new List<Friend>(Friends.cachedFriends.Length);
            foreach (Friend cachedFriend in Friends.cachedFriends)
            {
                if (cachedFriend.serviceId != serviceId)
                    friendList.Add(cachedFriend);
            }
            Friends.cachedFriends = friendList.ToArray();
            Hashtable[] value = Array.ConvertAll<Friend, Hashtable>(Friends.cachedFriends, (Converter<Friend, Hashtable>)(f => f.ToHashtable()));
            Prefs.Set("friends", (object)value);
        }

        public static Friend[] Get()
        {
            // Returns the live array rather than a copy, so changes to its elements are changes to
            // the cache.
            return Friends.cachedFriends;
        }

        public static void ForceUpdateCache()
        {
            // Writes the same 0.0 marker that ClearCache writes, then runs an unthrottled Update.
            Prefs.Set("friends-time", (object)0.0);
            Friends.Update(false, (Action)null);
        }

        public static void SaveCache()
        {
            // Nothing is written while the cache is null, so a cleared cache never overwrites the
            // stored list.
            if (Friends.cachedFriends == null)
                return;
            Hashtable[] value = Array.ConvertAll<Friend, Hashtable>(Friends.cachedFriends, (Converter<Friend, Hashtable>)(f => f.ToHashtable()));
            Prefs.Set("friends", (object)value);
            // Stores the player's RealTime and gameId next to the list, under their own pref keys.
            Prefs.Set("friends-time", (object)State.player.RealTime);
            Prefs.Set("friends-gameid", (object)State.player.gameId);
        }

        public static void ClearCache()
        {
            Prefs.Set("friends-time", (object)0.0);
            // Only the memory copy is dropped; the "friends" pref stays, so a later Prepare
            // rebuilds the cache from it.
            Friends.cachedFriends = (Friend[])null;
        }

        private static void GetFriends(string key, bool add, List<Friend> friends, Action<ArrayList> onComplete)
        {
            // Answers null at once when no key is given or the current social service reports it
            // is not logged in.
            if (key == null || !SocialService.CurrentSocial.IsLoggedIn)
            {
                onComplete((ArrayList)null);
                return;
            }
            ArrayList socialFriends = new ArrayList();
            Action<Action<Friend>, Action<bool>> getFriends;
            // Chooses the provider's GetFriends by comparing the key with each provider's
            // SocialKey.
            if (key == SocialServiceOld.SocialKey)
                getFriends = SocialServiceOld.GetFriends;
            else if (key == OKService.SocialKey)
                getFriends = OKService.GetFriends;
        }

        /// <summary>
        /// Builds the server request keyed by service id. The social key's list and the "okid" list
        /// are added only when they are non-empty.
        /// </summary>
        private static void SyncWithServer(List<Friend> friends, ArrayList socialFriends, ArrayList facebookFriends, ArrayList okFriends, Action onComplete)
        {
            Hashtable hashtable = new Hashtable();
            if (SocialServiceOld.SocialKey != null && socialFriends != null && socialFriends.Count > 0)
                hashtable[(object)SocialServiceOld.SocialKey] = (object)socialFriends;
            if (okFriends != null && okFriends.Count > 0)
                hashtable[(object)"okid"] = (object)okFriends;
            try
            {
                // Numeric ids are replaced in place by boxed longs; for example, "12345" becomes
                // 12345L, while non-numeric strings stay as they are.
                if (facebookFriends != null)
                {
                    for (int index = 0; index < facebookFriends.Count; ++index)
                    {
                        if (facebookFriends[index] != null && (string)facebookFriends[index] != string.Empty)
                        {
                            long result = 0;
                            if (long.TryParse(facebookFriends[index].ToString(), out result))
                                facebookFriends[index] = (object)result;
                        }
                    }
                }
                if (okFriends != null)
                {
                    for (int index = 0; index < okFriends.Count; ++index)
                    {
                        if (okFriends[index] != null && (string)okFriends[index] != string.Empty)
                        {
                            long result;
                            if (long.TryParse(okFriends[index].ToString(), out result))
                                okFriends[index] = (object)result;
                        }
                    }
                }
            }
            catch
            {
            }
            // The response maps a service id to a table of friend id to record. Friends without a
            // matching service or id are left untouched.
            Hashtable d = Singleton<ServerIO>.Instance.ServerFriendsController.GetFriends(hashtable);
            friends.ForEach((Action<Friend>)(f =>
            {
                Hashtable hashtable1 = d[(object)f.serviceId] as Hashtable;
                if (hashtable1 == null)
                    return;
                Hashtable hashtable2 = hashtable1[(object)f.id] as Hashtable;
                if (hashtable2 == null)
                    return;
                f.gameId = hashtable2[(object)"id"] as string;
                // The boxed level must be a float; it is truncated, so 12.0 gives 12, and a boxed
                // int or double here throws.
                f.level = (int)(float)hashtable2[(object)"level"];
                // Bots always take the server's name, replacing the localized one set in
                // FromHashtable. Other friends take it only when their own name is empty.
                if (f.serviceId != "bot" && !string.IsNullOrEmpty(f.name))
                    return;
                f.name = hashtable2[(object)"name"] as string;
            }));
        }
    }
    /// <summary>
    /// Provider whose shown members report no login: Authenticated is false and UserId is empty.
    /// Most operations have empty bodies, and Init only invokes onComplete when one is given.
    /// </summary>
    public class OKService
    {
        private static string userName = (string)null;
        private static bool isLiked;

        public static bool Authenticated
        {
            get
            {
                return false;
            }
        }

        public static string UserId
        {
            get
            {
                return string.Empty;
            }
        }

        public static string UserName
        {
            get
            {
                return OKService.userName;
            }
        }

        public static string SocialKey
        {
            get
            {
                // Same key that SyncWithServer uses for this service's list and that
                // RemoveServiceFriends filters on.
                return "okid";
            }
        }

        public static bool IsLiked
        {
            get
            {
                return OKService.isLiked;
            }
        }

        public static void Init(Action onComplete = null)
        {
            if (onComplete == null)
                return;
            onComplete();
        }

        public static void Like() { }

        public static void CheckLiked(Action<bool> onComplete) { }

        public static void Login(Action<bool> onComplete) { }

        public static void Logout() { }

        public static void InviteFrends(Action callback) { }

        public static void PostScore(string text, Texture2D texture) { }

        /// <summary>
        /// Clears this service's entry in the player's connected services and marks the player
        /// dirty. It then logs out and strips "okid" friends from both the cache and the "friends"
        /// pref.
        /// </summary>
        public static void DisconnectOK()
        {
            State.player.connectedServices[OKService.SocialKey] = (Hashtable)null;
            State.player.MarkAsDirty();
            OKService.Logout();
            Friends.RemoveServiceFriends(OKService.SocialKey);
        }

        public static void Purchase(string name, string description, string code, int price, Action onSuccess) { }

        public static void GetFriends(Action<Friend> friendCallback, Action<bool> onComplete) { }

        public static void ReportInAppPurchase(string tx_id, float amount, string currency) { }

        public static void ReportStats(string eventId, string eventType, ArrayList data) { }

        public static bool NativeAppInstalled()
        {
            return false;
        }
    }
    /// <summary>
    /// Thin wrapper over UnityEngine.Social's local user.
    /// </summary>
    public class SocialServiceOld
    {
        public static bool Authenticated
        {
            get
            {
                return UnityEngine.Social.localUser.authenticated;
            }
        }

        public static string UserID
        {
            get
            {
                return UnityEngine.Social.localUser.id;
            }
        }

        public static string UserName
        {
            get
            {
                return UnityEngine.Social.localUser.userName;
            }
        }

        /// <summary>
        /// Fixed service id stamped on friends from this provider; every read also writes a debug
        /// log line.
        /// </summary>
        public static string SocialKey
        {
            get
            {
                UnityEngine.Debug.Log((object)"FIXME: GOVNOKOD !!!!");
                return "googleplayid";
            }
        }

        public static void Init(Action onComplete = null)
        {
            if (onComplete == null)
                return;
            onComplete();
        }

        /// <summary>
        /// Reports true at once when the user is already authenticated. Otherwise it authenticates,
        /// and on success reports true before starting an achievements load whose result is
        /// ignored.
        /// </summary>
        public static void Login(Action<bool> onComplete)
        {
            if (UnityEngine.Social.localUser.authenticated)
                onComplete(true);
            else
                UnityEngine.Social.localUser.Authenticate((Action<bool>)(success =>
               {
                   if (!success)
                       onComplete(false);
                   else
                   {
                       onComplete(true);
                       UnityEngine.Social.LoadAchievements((Action<UnityEngine.SocialPlatforms.IAchievement[]>)(result => { }));
                   }
               }));
        }

        public static void Logout() { }

        /// <summary>
        /// Calls friendCallback once per loaded friend and then onComplete(true). A failed load or
        /// an unauthenticated user gives onComplete(false) with no callbacks. The friends it builds
        /// have a null imageUrl, no gameId and level 0.
        /// </summary>
        public static void GetFriends(Action<Friend> friendCallback, Action<bool> onComplete)
        {
            if (UnityEngine.Social.localUser.authenticated)
            {
                UnityEngine.Social.localUser.LoadFriends((Action<bool>)(success =>
               {
                   if (success)
                   {
                       foreach (UnityEngine.SocialPlatforms.IUserProfile friend in UnityEngine.Social.localUser.friends)
                       {
                           string imageUrl = (string)null;
                           friendCallback(new Friend()
                           {
                               serviceId = SocialServiceOld.SocialKey,
                               id = friend.id,
                               name = friend.userName,
                               image = friend.image,
                               imageUrl = imageUrl
                           });
                       }
                       onComplete(true);
                   }
                   else
                       onComplete(false);
               }));
            }
            else
                onComplete(false);
        }
    }
    public class SocialService
    {
        /// <summary>
        /// Only SocialType.None is handled; any other platform value throws, and so does every
        /// caller that reaches this property, such as the IsLoggedIn checks.
        /// </summary>
        public static SocialServiceBase CurrentSocial
        {
            get
            {
                if (Singleton<Main>.Instance.m_SocialPlatform == SocialType.None)
                    return NoneSocialService.Instance;
                throw new Exception("unknown type of social network");
            }
        }

        /// <summary>
        /// Does nothing unless logged in. If the server has no state, the account is connected, the
        /// name is set, NameEntered fires and OnShowWindow runs. If the device and game ids match,
        /// only NameEntered fires and OnShowWindow runs. Any other case opens the choice window. An
        /// error disconnects the service and logs the message.
        /// </summary>
        public static void OpenSelectGameStateWindow(Action OnShowWindow)
        {
            if (!SocialService.CurrentSocial.IsLoggedIn)
                return;
            Singleton<ServerIO>.Instance.ServerSocialController.TryGetGameState(SocialService.CurrentSocial.SocialType, SocialService.CurrentSocial.UserId, (Action<Server.ServerModels.GameStateSocial>)(socialState =>
            {
                if (socialState == null)
                {
                    Singleton<ServerIO>.Instance.ServerSocialController.TryConnectToSocial(SocialService.CurrentSocial.SocialType, SocialService.CurrentSocial.UserId, null);
                    SynchronizeGameStates.SetUserName(SocialService.CurrentSocial.SocialType);
                    Tutorial.Trigger(Tutorial.Signal.NameEntered);
                    if (OnShowWindow != null)
                        OnShowWindow();
                }
                else if (socialState.deviceid.Equals(State.DeviceID) && socialState.stateid.Equals(State.GameID))
                {
                    Tutorial.Trigger(Tutorial.Signal.NameEntered);
                    if (OnShowWindow != null)
                        OnShowWindow();
                }
                else if (!socialState.deviceid.Equals(State.DeviceID) || !socialState.stateid.Equals(State.GameID))
                {
                    // Both choices fire NameEntered and send ReplaceSocialState with the same
                    // arguments; SynchronizeGameStates applies the choice itself.
                    Action OnSelectCurentState = (Action)(() =>
                   {
                       Tutorial.Trigger(Tutorial.Signal.NameEntered);
                       Singleton<ServerIO>.Instance.ServerSocialController.ReplaceSocialState(SocialService.CurrentSocial.SocialType, SocialService.CurrentSocial.UserId);
                   });
                    Action OnSelectSocialState = (Action)(() =>
                   {
                       Tutorial.Trigger(Tutorial.Signal.NameEntered);
                       Singleton<ServerIO>.Instance.ServerSocialController.ReplaceSocialState(SocialService.CurrentSocial.SocialType, SocialService.CurrentSocial.UserId);
                   });
                    // OnShowWindow runs before the choice window is queued.
                    if (OnShowWindow != null)
                        OnShowWindow();
                    SynchronizeGameStates.OpenSelectStateWindow(SocialService.CurrentSocial.SocialType, socialState, OnSelectCurentState, OnSelectSocialState);
                }
            }), (Action<string>)(error =>
           {
               SocialService.CurrentSocial.Disconnect((Action)null);
               UnityEngine.Debug.LogError((object)error);
           }));
        }
    }
    /// <summary>
    /// Contract each social provider implements; CurrentSocial returns one of these.
    /// </summary>
    public abstract class SocialServiceBase
    {
        public abstract bool IsLoggedIn { get; }

        public abstract bool IsInit { get; }

        public abstract string UserId { get; }

        public abstract string UserName { get; }

        public abstract string SocialType { get; }

        public abstract void Init();

        public abstract void Disconnect(Action OnComplite);

        public abstract void Connect(Action OnComplite);

        public abstract void CheckLogout(Action<bool> OnLogout);

        public abstract void OpenSelectGameStateWindow(Action OnComplite);
    }
}
