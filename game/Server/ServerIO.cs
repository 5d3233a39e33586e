/*
 * Gives one access point to the server controllers. Each controller is created lazily on first
 * access and kept in the serverComponent struct. Plain classes such as the game config and friends
 * controllers are built with new, while the MonoBehaviour-based ones are located through
 * InitComponent, first on this GameObject and then among scene objects. A lookup that fails leaves
 * the slot null, so that getter returns null and searches again on its next access.
 */
using System;
using UnityEngine;
using Game;

namespace Server
{
	public class ServerIO : Singleton<ServerIO>
	{
		/// <summary>
		/// The getters write straight into serverComponent's fields, also through ref. The
		/// assignments persist only because this is a field; copying the struct into a local first
		/// would drop every one of them.
		/// </summary>
		private ServerComponent serverComponent;

		#region Facades

		public ServerGameConfigController ServerGameConfigController {
			get {
				if (serverComponent.m_serverGameConfigController != null) {
					return serverComponent.m_serverGameConfigController;
				}
				// The assignment expression both stores the new controller and returns it.
				return serverComponent.m_serverGameConfigController = new ServerGameConfigController ();
			}
		}

		public ServerABTestingController ServerAbTestingController {
			get {
				if (serverComponent.m_serverAbTestingController == null) {
					InitComponent (ref serverComponent.m_serverAbTestingController);
				}
				return serverComponent.m_serverAbTestingController;
			}
		}

		public ServerGameStateController ServerGameStateController {
			get {
				if (serverComponent.m_serverGameStateController == null) {
					InitComponent (ref serverComponent.m_serverGameStateController);
				}
				return serverComponent.m_serverGameStateController;
			}
		}

		public ServerPrestigeController ServerPrestigeController {
			get {
				if (serverComponent.m_serverPrestigeController == null) {
					InitComponent (ref serverComponent.m_serverPrestigeController);
				}
				return serverComponent.m_serverPrestigeController;
			}
		}

		public PingServer PingServer {
			get {
				if (serverComponent.m_pingServer == null) {
					InitComponent (ref serverComponent.m_pingServer);
				}
				return serverComponent.m_pingServer;
			}
		}

		public ServerFriendsController ServerFriendsController {
			get {
				if (serverComponent.m_serverFriendsController == null) {
					// ServerFriendsController is a plain class, so it is constructed rather than
					// found in the scene.
					serverComponent.m_serverFriendsController = new ServerFriendsController ();
				}
				return serverComponent.m_serverFriendsController;
			}
		}

		public ServerValidateController ServerValidateController {
			get {
				if (serverComponent.m_serverValidateController == null) {
					InitComponent (ref serverComponent.m_serverValidateController);
				}
				return serverComponent.m_serverValidateController;
			}
		}

		public ServerSocialController ServerSocialController {
			get {
				if (serverComponent.m_serverSocialController == null) {
					InitComponent (ref serverComponent.m_serverSocialController);
				}
				return serverComponent.m_serverSocialController;
			}
		}

		public ServerBonusResourcesController ServerBonusResourcesController {
			get {
				if (serverComponent.m_serverBonusResourcesController != null) {
					return serverComponent.m_serverBonusResourcesController;
				}
				// Built with new on first access, like the config controller, instead of being
				// searched for in the scene.
				return serverComponent.m_serverBonusResourcesController = new ServerBonusResourcesController ();
			}
		}
    
        public ServerLoadLevelController ServerLoadLevelController
        {
            get
            {
                if (serverComponent.m_serverLoadLevelController == null)
                {
                    InitComponent(ref serverComponent.m_serverLoadLevelController);
                }
                return serverComponent.m_serverLoadLevelController;
            }
        }


		#endregion

		/// <summary>
		/// Init component at this game object
		/// If component not initialized - firstly find component in game object,
		/// antoherwise find object with tag and get component from it.
		/// </summary>
		/// <param name="component">Component.</param>
		/// <param name="tagName">Tag name.</param>
		void InitComponent<T> (ref T component, string tagName = null) where T : MonoBehaviour
		{
			// Search order: a component on this GameObject wins. Otherwise exactly one instance
			// among scene objects is taken, and several instances log an error and give null
			// rather than picking one.
			component = gameObject.GetComponent<T> ();
			if (component == null) {
				// FindObjectsOfType returns only active objects, so an inactive controller
				// elsewhere in the scene is not found here.
				var objects = GameObject.FindObjectsOfType<T> ();
				if (objects.Length > 1) {
					Debug.LogError (string.Format ("ServerIO: can't find component by type '{0}'", typeof(T)));
					component = null;
					return;
				} else if (objects.Length == 1) {
					component = objects [0].GetComponent<T> ();
					return;
				}
				// With no instance found and no tag given, the lookup fails; the getters here pass
				// no tag.
				if (tagName == null) {
					Debug.LogError (string.Format ("ServerIO: can't find component by type '{0}'", typeof(T)));
					component = null;
				} else {
					// The tag path takes the first tagged object when at most one exists, and
					// several tagged objects give null.
					var gameObjects = GameObject.FindGameObjectsWithTag (tagName);
					if (gameObjects.Length > 1) {
						Debug.LogError ("ServerIO:To many objects to get component from it");
						component = null;
					} else {
						component = gameObjects [0].GetComponent<T> ();
						if (component == null) {
							Debug.LogError (string.Format ("ServerIO: can't find component in sceneobject by type '{0}'", typeof(T)));
							component = null;
						}
					}
				}
			}
		}

		/// <summary>
		/// Holds one slot per controller, and each slot stays null until its getter fills it.
		/// </summary>
		[Serializable]
		public struct ServerComponent
		{
			public ServerGameConfigController m_serverGameConfigController;
			public ServerGameStateController m_serverGameStateController;
			public ServerPrestigeController m_serverPrestigeController;
		
			public PingServer m_pingServer;
			
			public ServerFriendsController m_serverFriendsController;
			
			public ServerValidateController m_serverValidateController;
			
			public ServerSocialController m_serverSocialController;
			
			public ServerABTestingController m_serverAbTestingController;

			public ServerBonusResourcesController m_serverBonusResourcesController;

            public ServerLoadLevelController m_serverLoadLevelController;
		}
	}
}
