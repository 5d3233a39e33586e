/*
 * Fallback social service for when no network is linked: it reports not logged in and not
 * initialized, returns empty user data, and invokes every callback at once and synchronously so
 * callers go on without waiting. One shared instance is created lazily through Instance.
 */
using UnityEngine;
using System;

namespace Game.Social
{
    public class NoneSocialService : SocialServiceBase
    {
        private static NoneSocialService m_service;

        public NoneSocialService() { }

        public static NoneSocialService Instance
        {
            get
            {
                if (m_service == null)
                {
                    m_service = new NoneSocialService();
                }
                return m_service;
            }
        }

        #region implemented abstract members of SocialServiceBase
        
        public override bool IsLoggedIn { get { return false; } }

        public override bool IsInit { get { return false; } }
        
        public override string UserId { get { return String.Empty; } }
        
        public override string UserName { get { return String.Empty; } }

        public override string SocialType { get { return "none_social"; } }

        public override void Init()
        {

        }
        
        public override void Disconnect(Action OnComplite)
        {
            if (OnComplite != null)
            {
                OnComplite();
            }
        }
        
        public override void Connect(Action OnComplite)
        {
            if (OnComplite != null)
            {
                OnComplite();
            }
        }

        /// <summary>
        /// Always reports false, so callers never go on to the select-game-state step.
        /// </summary>
        public override void CheckLogout(Action<bool> OnLogout)
        {
            if (OnLogout != null)
            {
                OnLogout(false);
            }
        }
        
        public override void OpenSelectGameStateWindow(Action OnComplite)
        {
            if (OnComplite != null)
            {
                OnComplite();
            }
        }
        
        #endregion
    }
}
