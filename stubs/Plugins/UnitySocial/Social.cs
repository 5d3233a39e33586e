// Stand-in for the engine's social API (UnityEngine.Social, UnityEngine.SocialPlatforms): no platform is reachable, so the
// local user is never authenticated, has no friends, and every request answers false or nothing.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        IUserProfile[] friends { get; }
        void Authenticate(Action<bool> callback);
        void LoadFriends(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void LoadAchievements(Action<IAchievement[]> callback);
        void ShowAchievementsUI();
    }

    sealed class UnreachablePlatform : ISocialPlatform, ILocalUser
    {
        public ILocalUser localUser { get { return this; } }
        public string userName { get { return string.Empty; } }
        public string id { get { return string.Empty; } }
        public Texture2D image { get { return null; } }
        public bool authenticated { get { return false; } }
        public IUserProfile[] friends { get { return new IUserProfile[0]; } }
        /// <summary>
        /// Reports failure every time here, so authenticated stays false, whereas a reachable
        /// platform would attempt to sign the user in.
        /// </summary>
        public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
        public void LoadFriends(Action<bool> callback) { callback?.Invoke(false); }
        public void LoadAchievements(Action<IAchievement[]> callback) { callback?.Invoke(new IAchievement[0]); }
        /// <summary>
        /// Only logs a message here, where a signed-in platform would open its achievements screen.
        /// </summary>
        public void ShowAchievementsUI() { Debug.Log("Social: no platform to show achievements on"); }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        static ISocialPlatform s_active = new UnreachablePlatform();
        public static ISocialPlatform Active { get { return s_active; } set { s_active = value ?? new UnreachablePlatform(); } }
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }
    }
}
