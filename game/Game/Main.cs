/*
 * Scene-level singleton that, on Awake, turns Unity logging off, turns vsync off, sets a 30 or 60
 * fps target by device class, starts replay recording and hides the map.
 */
using Adapters;
using MatchGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using Map;

namespace Game
{
public class Main : Singleton<Main>
{
	public Synchronizer synchronizer;
	public Map.Map map;
	public Camera cameraUGUI;
	public Camera camera3D;

	public static float timeScale = 1.1f;

	public string BundleVersion = "1";

	[Tooltip("Enable Debug.log output")]
	public bool m_logEnabled = true;

	public SocialType m_SocialPlatform
	{
		get
		{
			return Singleton<SocialPlatformSelector>.Instance.socialType;
		}
	}

	void Awake()
	{
		// Replaces the Inspector value before it reaches the logger.
		m_logEnabled = false;
		Debug.unityLogger.logEnabled = m_logEnabled;

		QualitySettings.vSyncCount = 0;
		if (DeviceAdapter.IsLowDevice())
		{
			Application.targetFrameRate = 30;	
		}
		else
		{
			Application.targetFrameRate = 60;
		}

		ReplayManager.Instance.StartRecord();

		map.gameObject.SetActive(false);
	}
}
}
