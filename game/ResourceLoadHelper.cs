/*
 * Runs the startup chain. It reads a reference time, fetches event configs and asks the adapter to
 * update game state. For players at level 13 or above it then syncs bundles against a server file
 * list before calling the callback given to GameEntry. Every path ends in SkipToLoading, which
 * opens the local bundles and fires that callback, so startup resumes whether the network is down,
 * a request fails or nothing needs downloading. The opened bundles then serve IAP config, link
 * files and sprites, and each lookup falls back to Resources when a bundle or asset is missing.
 */
using UnityEngine;
using Prefs = Game.Prefs;
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using Game.Windows.UnityGui.Currency;
using Game.Windows.UnityGui;
using static Map.Store.Coins;
using LitJson;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Server;
using static Server.ServerModels;
public class ResourceLoadHelper : MonoBehaviour
{
	static ResourceLoadHelper instance = null;

	/// <summary>
	/// Finds the scene instance on the first call and caches it. In play mode it also keeps it
	/// alive across scene loads.
	/// </summary>
	public static ResourceLoadHelper GetInstance()
	{
		if(instance == null)
		{
			instance = GameObject.FindObjectOfType<ResourceLoadHelper>();
			if(Application.isPlaying)
				GameObject.DontDestroyOnLoad(instance);
		}
		return instance;
	}

	/// <summary>
	/// Bundles whose minVersion is above this value are fetched from their specVersion folder. With
	/// 0, any minVersion of 1 or more does this.
	/// </summary>
	const int curVersion = 0;
	Action callback;

	string url = string.Empty;
	/// <summary>
	/// Keyed by full download URL. The value is false while the download is pending and true once
	/// it has ended, whether it succeeded or failed. Loading starts when every value is true.
	/// </summary>
	Dictionary<string,bool> downloadMarks;
	
	public Sprite[] propIcons;

	/// <summary>
	/// Holds the server Date header when the HEAD request succeeds, otherwise the local time
	/// captured in GetWebStandardTime. isSeverTime records which of the two it is.
	/// </summary>
	static DateTime webTime;
	public static bool isSeverTime;

	public bool isIAPUpdated;

	Prefs.Data prefs;

	List<RenvevoGameEventConfig> gameEventConfigs;

	public string uuid;

	/// <summary>
	/// The callback fires from SkipToLoading. url is assigned after the time request starts. The
	/// online path yields before the file list reads url, and the offline path never reads it. For
	/// example, on Android url ends in "Android/".
	/// </summary>
	public void GameEntry(Action _callback)
	{
		isIAPUpdated = false;
		callback = _callback;

		GetWebStandardTime();
		// Android and the macOS editor both use the Android folder. Every other platform gets iOS.
		string platform = (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.OSXEditor) ? "Android" : "iOS";
		url = string.Format("{0}{1}/", Server.ServerConfig.Address("http://downloads.example/ResHotfix/"),platform);
	}

	void GetWebStandardTime()
	{
		Debug.Log("====>>Begin GetWebStandardTime");
		webTime = System.DateTime.Now;
		isSeverTime = false;
		// When offline, all network steps are skipped, including the event configs and the
		// adapter's game state update.
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			Debug.Log("====>>Network Not Reachable");
			SkipToLoading();
		}
		else
		{
			Debug.Log("====>>Network Reachable");
			StartCoroutine(GetWebStandardTimeAction());
		}
	}

	IEnumerator GetWebStandardTimeAction()
	{
		UnityWebRequest request = UnityWebRequest.Head(Server.ServerConfig.Address("https://www.taobao.com"));
		// A five-second limit. A failed or timed-out request keeps the local time and the chain
		// still goes on to the event configs.
		request.timeout  = 5;
		yield return request.SendWebRequest();
		if(string.IsNullOrEmpty(request.error))
		{
			isSeverTime = true;
			Debug.Log("====>>GetWebStandardTime Success");
			webTime = Convert.ToDateTime(request.GetResponseHeader("Date"));
		}
		else
		{
			Debug.Log("====>>GetWebStandardTime Fail:" + request.error);
		}
		// Runs on both success and failure, so the startup chain always continues.
		StartCoroutine(GetEventConfig());
	}

	IEnumerator GetEventConfig()
	{
		Hashtable parameters = new Hashtable();
		parameters["id"] = Game.State.GameID;
		string url = ServerUtils.GetUrl("get_activity_list", parameters);
		using(UnityWebRequest www = UnityWebRequest.Get(url))
		{
			www.timeout  = 5;
			yield return www.SendWebRequest();
			// On failure gameEventConfigs keeps its previous value, which is null if no fetch has
			// succeeded yet.
			if (www.isNetworkError || www.isHttpError)
			{
				Debug.LogError("====>>GetEventConfig Error:" + www.error + "|" + www.responseCode);
			}
			else
			{
				Debug.Log("====>>GetEventConfig:" + www.downloadHandler.text);
				JObject jCodeObject = JObject.Parse(www.downloadHandler.text);
				JArray jCodeArray = (JArray)jCodeObject["act_list"];
				// Each successful fetch replaces the whole list. The four fields are copied as
				// strings.
				gameEventConfigs = new List<RenvevoGameEventConfig>();
				foreach(JToken jObject in jCodeArray)
				{
					RenvevoGameEventConfig config = new RenvevoGameEventConfig();
					config.code = jObject["code"].ToString();
					config.name = jObject["name"].ToString();
					config.start_time = jObject["start_time"].ToString();
					config.end_time = jObject["end_time"].ToString();
					gameEventConfigs.Add(config);
				}
			}
			// Called on both branches, so the chain always reaches DownloadServerDataEnd through
			// the adapter.
			RenvevoAdapter.instance.UpdateGameState(DownloadServerDataEnd);
		}
	}

	/// <summary>
	/// Posts a fixed activity definition to the add_activity endpoint and only logs the response.
	/// </summary>
	IEnumerator AddEventConfig()
	{
		WWWForm form = new WWWForm();
		form.AddField( "start_time", "03/01/2019 00:00:00");
		form.AddField( "end_time", "04/01/2019 00:00:00");
		form.AddField( "name", "WinCounter");
		form.AddField( "created_at", string.Empty);
		form.AddField( "id", 1);
		Hashtable parameters = new Hashtable();
		parameters["id"] = Game.State.GameID;
		string url = ServerUtils.GetUrl("add_activity", parameters);
		Debug.LogError("====>>AddEventConfig URL:" + url);
		using (UnityWebRequest www = UnityWebRequest.Post(url,form))
		{
			yield return www.SendWebRequest();
			if (www.isNetworkError || www.isHttpError)
			{
				Debug.LogError("====>>AddEventConfig Error:" + www.error + "|" + www.responseCode);
			}
			else
			{
				Debug.Log("====>>AddEventConfig:" + www.downloadHandler.text);
			}
		}
	}

	public Server.ServerModels.GameState GetGameState(string gameId)
	{
		Debug.Log("====>>LoadStateFromServer 1:" + gameId);
		// Sends the requested id along with the current player's id as guestid.
		Hashtable parameters = new Hashtable() { { "id", gameId }, { "guestid", Game.State.GameID } };
        return LoadGameStateByGameId(parameters);
    }

	/// <summary>
	/// Returns null on a network error, empty bytes, undecodable JSON, a server "error" field, or a
	/// missing or unparsable "time". Otherwise it fills the result from the response fields.
	/// </summary>
	Server.ServerModels.GameState LoadGameStateByGameId(Hashtable parameters)
    {
        Server.ServerModels.GameState result = new Server.ServerModels.GameState();

        string url = ServerUtils.GetUrl("load", parameters);

        WWW www = new WWW(url);
        www = ServerUtils.WaitingResponseFromServer(www);

        if (!string.IsNullOrEmpty(www.error) || www.bytes == null)
        {
            Debug.LogError("ServerGameStateController: error connecting to server");
            return null;
        }
        

        Hashtable response = JSON.JsonDecode(www.text);

        if (response == null)
        {
            Debug.LogError("ServerGameStateController: server return null data");
            return null;
        }

        if (response["error"] != null)
        {
			Debug.LogError("ServerGameStateController: server error - " + response["error"].ToString());
            return null;
        }

        result.id = response["id"] as string;
        result.name = response["name"] as string;
        result.deviceid = response["deviceid"] as string;
        result.connectedServices = response["services"] as Hashtable;
        result.resources = response["resources"] as ArrayList;
        result.guests = response["guests"] as ArrayList;
        result.gamestate = null;

        string timeValue = response["time"] as string;

        if (string.IsNullOrEmpty(timeValue) || !double.TryParse(timeValue, out result.time))
        {
            Debug.LogError("ServerGameStateController: the value of the 'time' can not be empty");
            return null;
        }

        string encodedState = response["state"] as string;

        if (encodedState != null)
        {
            // Spaces are turned back into '+' before Base64 decoding. The bytes are then
            // LZF-decompressed and passed to BinMsg.Decode.
            byte[] compressedState = Convert.FromBase64String(encodedState.Replace(' ', '+'));

            result.gamestate = BinMsg.Decode(Lzf.LZF.Decompress(compressedState)) as Hashtable;
        }

        // Ensures a successful result always carries a non-null gamestate, even when "state" is
        // absent or does not decode to a Hashtable.
        if (result.gamestate == null)
        {
            result.gamestate = new Hashtable();
        }

        return result;
    }

	void DownloadServerDataEnd()
	{
		prefs = Prefs.Load("gamestate", false);
		// Reads the saved level, defaulting to 1. A player at level 12 loads right away, while a
		// player at level 13 goes through the remote bundle check.
		int currentLevel = prefs.Get<int>("level",1);
		prefs = null;
		Debug.Log("====>>Level:" + currentLevel);
		if(currentLevel < 13)
		{
			SkipToLoading();
		}
		else
		{
			CheckRemoteRes();
		}
	}

	public void CheckRemoteRes(Action _callback = null)
    {
		// The bundle folder is created first so the later WriteAllBytes calls have a target
		// directory.
		string path = DataPath.TrimEnd('/');
		if (!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}

		StartCoroutine(DownloadFileList());
	}

	IEnumerator DownloadFileList()
	{
		// Built from the current time so each run requests a distinct URL and a cached copy is not
		// reused.
		string random = DateTime.Now.ToString("yyyymmddhhmmss");
		string filelistUrl = url + "filelist.txt?v=" + random;
		Debug.Log("====>>Download filelist:" + filelistUrl);
		WWW www = new WWW(filelistUrl);
		yield return www;
		// If the file list cannot be fetched, loading continues with whatever bundles are already
		// on disk.
		if (www.error != null)
		{
			Debug.LogError("====>>Download fileList failed:" + www.error);
			SkipToLoading();
			yield break;
		}

		string dataPath = DataPath;
		List<BundleInfo> _allBundleInfo = JsonMapper.ToObject<List<BundleInfo>>(www.text.Trim());
		Debug.Log("====>>Downloaded filelist:" + www.text);
		downloadMarks = new Dictionary<string, bool>();
		for (int i = 0; i < _allBundleInfo.Count; ++i)
		{
			BundleInfo bundleInfo = _allBundleInfo[i];

			// Such bundles are always deleted and fetched again. For example, with minVersion 1
			// and specVersion "2", the file is fetched from url + "2/" + fileName.
			bool isNeedSpecVer = bundleInfo.minVersion > curVersion;
			string pathFile = (dataPath + bundleInfo.fileName).Trim();
			string downloadUrl = url + bundleInfo.fileName + "?v=" + random;
			if(isNeedSpecVer)
			{
				// Delete old file
				if (File.Exists(pathFile))
				{
					File.Delete(pathFile);
				}

				// Download needed file spec version
				downloadUrl = url + bundleInfo.specVersion + "/" + bundleInfo.fileName + "?v=" + random;
				// Add throws on a duplicate URL, so each fileName must appear only once in the
				// list.
				downloadMarks.Add(downloadUrl, false);
				StartCoroutine(DownloadFile(downloadUrl, pathFile));
			}
			else
			{
				// If file is not existed or md5 value is different, download it form server
				bool isNeedUpdate = !File.Exists(pathFile);
				if (!isNeedUpdate)
				{
					string md5 = bundleInfo.md5.Trim();
					string curMd5 = md5file(pathFile);
					// Compares against md5file's lowercase hex string. A mismatch deletes the
					// local copy before it is downloaded again.
					isNeedUpdate = !md5.Equals(curMd5);

					if (isNeedUpdate)
					{
						File.Delete(pathFile);
					}
				}

				if (isNeedUpdate)
				{
					OutLog.LogNormal("====>>Downloading:" + downloadUrl);
					downloadMarks.Add(downloadUrl, false);
					StartCoroutine(DownloadFile(downloadUrl, pathFile));
				}
			}
		}

		// Completel all tasks.
		if (downloadMarks.Count == 0)
		{
			SkipToLoading();
			Debug.Log("Res is newest.");
		}
	}
	
	/// <summary>
	/// In every case the target file was either deleted beforehand or never existed. A failed
	/// download therefore leaves no local file, and lookups fall back to Resources.
	/// </summary>
	IEnumerator DownloadFile(string _url,string file)
	{
		WWW www = new WWW(_url);
		yield return www;
		if(!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError("====>>Download Failed:" + _url + " - " + www.error);
			if(downloadMarks.ContainsKey(_url))
			{
				downloadMarks[_url] = true;
			}
		}
		else
		{
			OutLog.LogNormal("====>>Downloaded:" + _url);
			File.WriteAllBytes(file, www.bytes);
		}
		// The URL is marked done whether the download succeeded or failed, so one failure cannot
		// stall startup.
		if(downloadMarks.ContainsKey(_url))
		{
			downloadMarks[_url] = true;
		}
		
		// Set when the IAP bundle's download ends, whatever the outcome.
		if(_url.Contains("duokuiap"))
		{
			isIAPUpdated = true;
		}

		// Completed
		bool _complete = true;
		// DownloadFileList queues every URL before any download resumes past its first yield. This
		// check therefore passes only once the last download ends.
		foreach(var data in downloadMarks)
		{
			if (!data.Value)
			{
				_complete = false;
				break;
			}
		}

		if (_complete)
		{
			SkipToLoading();
			Debug.Log("Download is complete.");
		}
	}
	
	 
	/// <summary>
	/// The one exit of every startup path. It opens the bundles, then fires the GameEntry callback.
	/// </summary>
	void SkipToLoading()
	{
		PreLoadAssetBundles();
		Debug.Log("====>>Ref Time:" + isSeverTime + "/" + webTime.ToString());
		if(callback != null)
		{
			callback();
		}
	}
	
	TextAsset[] iapCfg;
	AssetBundle iapBundle;
	AssetBundle resBundle;
	Sprite[] iapSprites;
	Sprite[] resSprites;
	
	const string IAPCfgName = "default-coinssettings";

	List<IAPLinkNode> iapLinkFileIcon1;
	List<IAPLinkNode> iapLinkFileIcon2;
	List<IAPLinkNode> iapLinkFileLostWin;
	List<IAPLinkNode> iapLinkFileHealthWin;

	void PreLoadAssetBundles()
	{
		// The IAP bundle is opened before the link files because LoadIAPLinkFile reads iapCfg.
		iapBundle = LoadLocalBundle("duokuiap");
		if(iapBundle != null)
		{
			iapSprites = iapBundle.LoadAllAssets<Sprite>();
			iapCfg = iapBundle.LoadAllAssets<TextAsset>();
		}
		iapLinkFileIcon1 = LoadIAPLinkFile(IAPLinkFileType.Icon1);
		iapLinkFileIcon2 = LoadIAPLinkFile(IAPLinkFileType.Icon2);
		iapLinkFileLostWin = LoadIAPLinkFile(IAPLinkFileType.LostWin);
		iapLinkFileHealthWin = LoadIAPLinkFile(IAPLinkFileType.HealthWin);
		resBundle = LoadLocalBundle("duokures");
		if(resBundle != null)
		{
			resSprites = resBundle.LoadAllAssets<Sprite>();
		}
	}
	
	/// <summary>
	/// Unload(false) keeps the already loaded sprites and text assets usable, so lookups keep
	/// returning them after this call.
	/// </summary>
	public void UnloadAssetBundles()
	{
		if(iapBundle != null)
		{
			iapBundle.Unload(false);
		}
		iapBundle = null;
		if(resBundle != null)
		{
			resBundle.Unload(false);
		}
		resBundle = null;
	}
	
	/// <summary>
	/// Looks for the text asset named IAPCfgName in the bundle, then in Resources. Returns an empty
	/// string, with an error logged, if neither has it.
	/// </summary>
	public string GetIAPConfig()
	{
		string _cfg = string.Empty;

		if(iapCfg != null)
		{
			Debug.Log(string.Format("====>>Load {0} from bundle",IAPCfgName));
			foreach (TextAsset textAsset in iapCfg)
			{
				if (textAsset.name == IAPCfgName)
				{
					_cfg = textAsset.text;
					break;
				}
			}
		}

		if(string.IsNullOrEmpty(_cfg))
		{
			Debug.Log(string.Format("====>>Load {0} from Resources",IAPCfgName));
			TextAsset _textAsset = Resources.Load<TextAsset>("RenvevoIAP/cfg/" + IAPCfgName);
			if(_textAsset != null)
			{
				_cfg = _textAsset.text;
			}
		}

		if(string.IsNullOrEmpty(_cfg))
		{
			Debug.LogError("Can't find IAP Config!!!");
		}

		return _cfg;
	}

	/// <summary>
	/// A linear search by exact sprite name in the IAP bundle, falling back to RenvevoIAP/img in
	/// Resources. Returns null if both miss.
	/// </summary>
	public Sprite GetIAPIcon(string _value)
	{
		Sprite _sprite = null;

		if(iapSprites != null)
		{
			Debug.Log(string.Format("====>>Load {0} from bundle",_value));
			foreach (Sprite sp in iapSprites)
			{
				if (sp.name == _value)
				{
					_sprite = sp;
					break;
				}
			}
		}
		
		if (_sprite == null)
		{
			_sprite = Resources.Load<Sprite>("RenvevoIAP/img/" + _value);
			Debug.Log(string.Format("====>>Load {0} from Resources",_value));
		}

		if(_sprite == null)
		{
			Debug.LogError("Can't find IAP icon:" + _value);
		}
		
		return _sprite;
	}
	/// <summary>
	/// Same lookup as GetIAPIcon, using the res bundle and the RenvevoRes folder in Resources.
	/// </summary>
	public Sprite GetRenvevoRes(string _value)
	{
		Sprite _sprite = null;
		if(resSprites != null)
		{
			Debug.Log(string.Format("====>>Load {0} from bundle",_value));
			foreach (Sprite sp in resSprites)
			{
				if (sp.name == _value)
				{
					_sprite = sp;
					break;
				}
			}
		}
		
		if (_sprite == null)
		{
			_sprite = Resources.Load<Sprite>("RenvevoRes/" + _value);
			Debug.Log(string.Format("====>>Load {0} from Resources",_value));
		}
		
		if(_sprite == null)
		{
			Debug.LogError("Can't find Renvevo Sprite:" + _value);
		}
		
		return _sprite;
	}

	/// <summary>
	/// Returns the lists cached by PreLoadAssetBundles. These are null before loading has run, and
	/// the result is null for any other type.
	/// </summary>
	public List<IAPLinkNode> GetIAPLinkFile(IAPLinkFileType _type)
	{
		if(_type == IAPLinkFileType.Icon1)
		{
			return iapLinkFileIcon1;
		}
		else if(_type == IAPLinkFileType.Icon2)
		{
			return iapLinkFileIcon2;
		}
		else if(_type == IAPLinkFileType.LostWin)
		{
			return iapLinkFileLostWin;
		}
		else if(_type == IAPLinkFileType.HealthWin)
		{
			return iapLinkFileHealthWin;
		}
		return null;
	}

	/// <summary>
	/// An unknown type gets an empty list. Known types are parsed as a JSON array from
	/// LoadIAPLinkFileAction's text.
	/// </summary>
	List<IAPLinkNode> LoadIAPLinkFile(IAPLinkFileType _type)
	{
		List<IAPLinkNode> _list = new List<IAPLinkNode>();
		string _fileName = string.Empty;
		if(_type == IAPLinkFileType.Icon1)
		{
			_fileName = "LinkNodesIcon1";
		}
		else if(_type == IAPLinkFileType.Icon2)
		{
			_fileName = "LinkNodesIcon2";
		}
		else if(_type == IAPLinkFileType.LostWin)
		{
			_fileName = "LinkNodesLostWin";
		}
		else if(_type == IAPLinkFileType.HealthWin)
		{
			_fileName = "LinkNodesHealthWin";
		}
		
		if(!string.IsNullOrEmpty(_fileName))
		{
			string content = LoadIAPLinkFileAction(_fileName);
			_list = JsonMapper.ToObject<List<IAPLinkNode>>(content);
		}
		return _list;
	}

	string LoadIAPLinkFileAction(string _fileName) 
	{
		string _cfg = string.Empty;

		if(iapCfg != null)
		{
			Debug.Log(string.Format("====>>Load {0} from bundle",_fileName));
			foreach (TextAsset textAsset in iapCfg)
			{
				if (textAsset.name == _fileName)
				{
					_cfg = textAsset.text;
					break;
				}
			}
		}
		
		if(string.IsNullOrEmpty(_cfg))
		{
			Debug.Log(string.Format("====>>Load {0} from Resources",_fileName));
			TextAsset _textAsset = Resources.Load<TextAsset>("RenvevoIAP/cfg/" + _fileName);
			if(_textAsset != null)
			{
				_cfg = _textAsset.text;
			}
		}
		
		if(string.IsNullOrEmpty(_cfg))
		{
			Debug.LogError("Can't find IAP Link File!!!");
		}
		
		return _cfg;
	}

	/// <summary>
	/// Opens the bundle on each call and unloads it with false, so the returned asset stays usable.
	/// Falls back to Resources if the bundle or asset is missing.
	/// </summary>
	public TextAsset LoadMatchLevelsConfig(string _value)
	{
		TextAsset _textAsset = null;
		AssetBundle levelBundle = LoadLocalBundle("matchlevels");
		if(levelBundle != null)
		{
			_textAsset = levelBundle.LoadAsset<TextAsset>(_value);
			Debug.Log(string.Format("====>>Load MatchLevel {0} from Bundle",_value));
			levelBundle.Unload(false);
		}
		
		if (_textAsset == null)
		{
			_textAsset = Resources.Load(string.Format ("RenvevoMatch3Levels/{0}",_value)) as TextAsset;
			Debug.Log(string.Format("====>>Load MatchLevel {0} from Resources",_value));
		}
		return _textAsset;
	}

	public TextAsset GetRenvevoCfg(string _value)
	{
		TextAsset _textAsset = null;
		AssetBundle cfgBundle = LoadLocalBundle("duokucfg");
		if(cfgBundle != null)
		{
			_textAsset = cfgBundle.LoadAsset<TextAsset>(_value);
			Debug.Log(string.Format("====>>Load RenvevoCfg {0} icon from Bundle",_value));
			cfgBundle.Unload(false);
		}

		if (_textAsset == null)
		{
			_textAsset = Resources.Load(string.Format ("RenvevoCfg/{0}",_value)) as TextAsset;
			Debug.Log(string.Format("====>>Load RenvevoCfg {0} icon from Resources",_value));
		}
		return _textAsset;
	}

	/// <summary>
	/// Returns null when the file is absent. Callers treat null as "use Resources".
	/// </summary>
	public AssetBundle LoadLocalBundle(string _value)
	{
		bool _isExist = CheckLocalBundleExist(_value);
		
		if(!_isExist)
		{
			return null;	
		}
		
		string path = (DataPath + _value).Trim();
		AssetBundle _assetBundle = AssetBundle.LoadFromFile(path);
		
		return _assetBundle;
	}

	public bool CheckLocalBundleExist(string _value)
	{
		string path = (DataPath + _value).Trim();
		return File.Exists(path);
	}
	
	/// <summary>
	/// Always ends in '/', because callers append file names directly. Mobile and the editors use
	/// persistentDataPath/bundles/, and any other platform uses c:/bundles/.
	/// </summary>
	public static string DataPath
	{
		get {
			string bundleDir = "bundles";
			if (Application.isMobilePlatform)
			{
				return Application.persistentDataPath + "/" + bundleDir + "/";
			}
			
			if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
			{
				return Application.persistentDataPath + "/" + bundleDir + "/";
			}
			return "c:/" + bundleDir + "/";
		}
	}

	/// <summary>
	/// Returns the first config whose code matches, or null when there is no match or no configs
	/// were fetched.
	/// </summary>
	public RenvevoGameEventConfig GetRenvevoGameEventConfig(string _code)
	{
		if(gameEventConfigs == null || gameEventConfigs.Count <= 0)
		{
			return null;
		}

		foreach(RenvevoGameEventConfig config in gameEventConfigs)
		{
			if(config.code == _code)
			{
				return config;
			}
		}
		return null;
	}

	/// <summary>
	/// Needs at least seven sprites, in the order coin, dust, health, sladge, bonus1, bonus2,
	/// bonus3. Any other type gets the coin icon.
	/// </summary>
	public Sprite GetPropIcon(PropType _type)
	{
		if(propIcons == null || propIcons.Length < 7)
		{
			Debug.LogError("====>>Missing Prop Icon");
			return null;
		}

		if(_type == PropType.coin)
		{
			return propIcons[0];
		}
		else if(_type == PropType.dust)
		{
			return propIcons[1];
		}
		else if(_type == PropType.health)
		{
			return propIcons[2];
		}
		else if(_type == PropType.sladge)
		{
			return propIcons[3];
		}
		else if(_type == PropType.bonus1)
		{
			return propIcons[4];
		}
		else if(_type == PropType.bonus2)
		{
			return propIcons[5];
		}
		else if(_type == PropType.bonus3)
		{
			return propIcons[6];
		}
		else
		{
			return propIcons[0];
		}
	}

	/// <summary>
	/// Same order as GetPropIcon plus an eighth sprite for heart_infinite, so this one needs at
	/// least eight. Unmatched names get the coin icon.
	/// </summary>
	public Sprite GetPropIconByRewardName(RewardName _type)
	{
		if(propIcons == null || propIcons.Length < 8)
		{
			Debug.LogError("====>>Missing Prop Icon");
			return null;
		}

		if(_type == RewardName.coin)
		{
			return propIcons[0];
		}
		else if(_type == RewardName.dust)
		{
			return propIcons[1];
		}
		else if(_type == RewardName.heart)
		{
			return propIcons[2];
		}
		else if(_type == RewardName.Bonus_sladge)
		{
			return propIcons[3];
		}
		else if(_type == RewardName.Bonus_001)
		{
			return propIcons[4];
		}
		else if(_type == RewardName.Bonus_002)
		{
			return propIcons[5];
		}
		else if(_type == RewardName.Bonus_003)
		{
			return propIcons[6];
		}
		else if(_type == RewardName.heart_infinite)
		{
			return propIcons[7];
		}
		else
		{
			return propIcons[0];
		}
	}

	/// <summary>
	/// Only positive amounts are added. Each key appears at most once, in the order checked here. A
	/// reward with coin_icon 5 and everything else 0 yields a single entry, coin → 5.
	/// </summary>
	public Dictionary<RewardName,int> HandleReward(Item.Reward _reward)
	{
		Dictionary<RewardName,int> _dic = new Dictionary<RewardName, int>();
		if (_reward.coin_icon > 0)
		{
			_dic.Add(RewardName.coin,_reward.coin_icon);
		}
		if (_reward.dust_icon > 0)
		{
			_dic.Add(RewardName.dust,_reward.dust_icon);
		}
		if (_reward.Bonus_sladge > 0)
		{
			_dic.Add(RewardName.Bonus_sladge,_reward.Bonus_sladge);
		}
		if (_reward.heart_infinite_icon > 0)
		{
			_dic.Add(RewardName.heart_infinite,_reward.heart_infinite_icon);
		}

		if (_reward.Bonus_001 > 0)
		{
			_dic.Add(RewardName.Bonus_001,_reward.Bonus_001);
		}
		if (_reward.Bonus_002 > 0)
		{
			_dic.Add(RewardName.Bonus_002,_reward.Bonus_002);
		}
		if (_reward.Bonus_003 > 0)
		{
			_dic.Add(RewardName.Bonus_003,_reward.Bonus_003);
		}
		return _dic;
	}

	public void GetUniqueId(string _id)
	{
		this.uuid = _id;
		Debug.Log("====>>UUID:" + uuid);
	}

	/// <summary>
	/// Returns the file's MD5 as lowercase hex: 16 bytes become 32 characters. Any failure, such as
	/// a missing or locked file, is rethrown as a plain Exception carrying the original message.
	/// </summary>
	public static string md5file(string file)
	{
        try
        {
            // Open the specified file for read.
            FileStream fs = new FileStream(file, FileMode.Open);

            // Instantiate the MD5CryptoServiceProvider.
            MD5 md5 = new MD5CryptoServiceProvider();

            // Calculate the file hash by invoking the ComputeHash method.
            byte[] fileHash = md5.ComputeHash(fs);

            fs.Close();

            // Display the file hash.
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < fileHash.Length; i++)
            {
                sb.Append(fileHash[i].ToString("x2"));
            }

            return sb.ToString();
        }
        catch (Exception ex)
        {
            throw new Exception("md5file() fail, error:" + ex.Message);
        }
    }

	/// <summary>
	/// The reference time plus seconds elapsed since startup.
	/// </summary>
	public static DateTime GetStandardTime()
	{
		return webTime.AddSeconds(Time.realtimeSinceStartup);
	}
}
