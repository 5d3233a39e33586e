/*
 * Once the component starts, passes the serialized key to the AppsFlyer SDK, uses the Android
 * package name as the app id, and then calls init with a callback name.
 */
using UnityEngine;

public class AppsFlyerManager : MonoBehaviour
{

	[Tooltip("Settings")]
	public AppsFlyerManagerSettings settings;

	
	void Start()
	{
		// The key and app id are set before init, in this order.
		AppsFlyer.setAppsFlyerKey(settings.m_AppsFlyerAPIKey);
		AppsFlyer.setAppID(settings.m_AndroidPackageName);
		AppsFlyer.init(settings.m_AppsFlyerAPIKey,"AppsFlyerTrackerCallbacks");
	}
	

	[System.Serializable]
    public struct AppsFlyerManagerSettings
    {
    	[Tooltip("Api key")]
		public string m_AppsFlyerAPIKey;
		[Tooltip("apple app id")]
		public string m_AppleAppId;
		[Tooltip("Android package name")]
		public string m_AndroidPackageName;

    }
}
