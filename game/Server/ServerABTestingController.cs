/*
 * Decides at startup whether the user takes part in an A/B test and, when the server assigns one,
 * downloads its files into the persistent data folder. CheckUserIsTester clears stored test data
 * when the app version has changed. It keeps an existing test unless the server reports that test
 * as discarded. Otherwise it sends the user's filter data to check_ab_testing and saves the
 * returned files and test key. Each request goes through ServerUtils.WaitingResponseFromServer
 * before its result is read, and the completion callback runs whether the sync succeeds or fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Game;
using Quests;
using UnityEngine;
using UnityEngine.Networking;
using State = Game.State;

namespace Server
{
	public class ServerABTestingController : MonoBehaviour {

		[Tooltip("Ключ для принудительного скачивания теста")]
		[SerializeField] private string _loadAbKey = string.Empty;

		/// <summary>
		/// Holds the paths written during this run so that a failed sync can delete them; it is
		/// reset on each CheckUserIsTester call.
		/// </summary>
		private Action _onComplete;
		private List<string> _loadedFiles;

		public void CheckUserIsTester(Action onComplete)
		{
			_onComplete = onComplete;
			_loadedFiles = new List<string>();
			
			if (IsNewVersion())
			{
				Singleton<ABTestingData>.Instance.ClearABTestFiles();
				Singleton<ABTestingData>.Instance.ClearAbTestData();

				GameQuestsConfig.ForceClearQuestCache();
				Singleton<ABTestingData>.Instance.AddUserData(ABTestingData.FilterType.ApplicationVersion, Application.version);
			}

			// The version is saved after the comparison, so the next launch of the same version
			// skips the clearing.
			SaveAppVersion();

			var userData = Singleton<ABTestingData>.Instance.GetTestingData();

			if (userData.ContainsKey("AbTestId"))
			{
				try
				{
					// A failure here is logged and completes without a new sync, leaving the
					// stored test in place.
					bool discard = CheckABTestIsDiscard(userData["AbTestId"] as string);

					if (!discard)
					{
						Debug.Log("User is ab tester");
						if (_onComplete != null) _onComplete();
						return;
					}

					Singleton<ABTestingData>.Instance.ClearABTestFiles();
					Singleton<ABTestingData>.Instance.ClearAbTestData();

					GameQuestsConfig.ForceClearQuestCache();
				}
				catch (Exception ex)
				{
					Debug.LogError(ex);

					if (_onComplete != null) _onComplete();
					return;
				}
			}

			try
			{
				StartSync(userData);

				if (_onComplete != null) _onComplete();
			}
			catch (Exception ex)
			{
				Debug.LogError(ex);

				// Deletes the files written before the failure so that a partial set is not left
				// behind.
				if (_loadedFiles.Count > 0)
				{
					foreach (var file in _loadedFiles)
					{
						File.Delete(file);
					}
				}

				if (_onComplete != null) _onComplete();
			}
		}

		private bool IsNewVersion()
		{
			var currentAppVersion = Application.version;

			var savedVersion = PlayerPrefs.GetString("ABTestVersionApp");

			// With no saved version, GetString returns an empty string, which differs from any
			// non-empty version.
			return !currentAppVersion.Equals(savedVersion);
		}

		private void SaveAppVersion()
		{
			var currentAppVersion = Application.version;
			PlayerPrefs.SetString("ABTestVersionApp", currentAppVersion);
		}

		private void StartSync(Hashtable userData)
		{
			if (userData == null) return;
			var userDataJson = JSON.JsonEncode(userData);

			var forceAbTestKey = string.Empty;

			var api = "check_ab_testing";
			var param = new Hashtable();
			param.Add("filters", userDataJson);
			param.Add("force_ab_key", forceAbTestKey);

			var url = ServerUtils.GetUrl(api, param);

			var www = new WWW(url);

			www = ServerUtils.WaitingResponseFromServer(www);

			if (!String.IsNullOrEmpty(www.error))
			{
				throw new ServerConnectionProblemException(www.error);
			}

			var hash = (Hashtable)JSON.JsonDecode(www.text);

			if (hash == null)
				throw new ServerErrorException("return null data");


			if (hash["error"] != null)
				throw new ServerErrorException(hash["error"].ToString());


			var result = (Hashtable)hash["result"];

			// Only a "complete" key means a test was assigned; any other value is logged, and no
			// files are fetched.
			if (result["key"].Equals("complete"))
			{
				var files = (string)result["files"];

				var tempTable = JSON.JsonDecode(files);

				LoadAbTestFiles(tempTable);

				if (result.ContainsKey("ab_key"))
				{
					Singleton<ABTestingData>.Instance.AddUserData(ABTestingData.FilterType.AbTestId, result["ab_key"]);
				}

				if (result.ContainsKey("ab_name"))
				{
					Singleton<ABTestingData>.Instance.AddUserData(ABTestingData.FilterType.AbTestName, result["ab_name"]);
				}

			}
			else
			{
				Debug.Log(result["key"]);
			}

			// Records seconds since the Unix epoch, cast to int, as the last entry time, whether
			// or not a test was assigned.
			var startDate = new DateTime(1970, 1, 1, 00, 00, 00, DateTimeKind.Utc);
			Singleton<ABTestingData>.Instance.AddUserData(
				ABTestingData.FilterType.LastDateEntryGame,
				(int)(DateTime.UtcNow - startDate).TotalSeconds);
		}

		private void LoadAbTestFiles(Hashtable files)
		{
			foreach (var key in files.Keys)
			{
				LoadFile((string) key, (Hashtable) files[key]);
			}
		}

		private void LoadFile(string key, Hashtable fileData)
		{
			var api = "load_ab_file";
			var param = new Hashtable();
			param.Add("id", key);

			var url = ServerUtils.GetUrl(api, param);

			var www = UnityWebRequest.Get(url);

			www.Send();

			www = ServerUtils.WaitingResponseFromServer(www);

			if (!string.IsNullOrEmpty(www.error))
			{
				throw new ServerConnectionProblemException(string.Empty);
			}

			var result = www.downloadHandler.data;

			if (string.IsNullOrEmpty(www.downloadHandler.text))
				throw new ServerErrorException(string.Empty);

			if (result == null || result.Length <= 0 )
			{
				throw new ServerConnectionProblemException(string.Empty);
			}

			// The directory name comes from the server's type value; for example, type "level"
			// gives ab_testing_levels. The check below rejects any value that would resolve
			// outside persistent data.
			var pathDirectory = Path.Combine(Application.persistentDataPath, string.Format("ab_testing_{0}s", fileData["type"]));

			if (!IsInsideFolder(pathDirectory, Application.persistentDataPath))
				throw new ServerErrorException("invalid ab test file type");

			if (!Directory.Exists(pathDirectory))
			{
				Directory.CreateDirectory(pathDirectory);
			}

			var fullPath = Path.Combine(pathDirectory, (string)fileData["name"]);

			if (!IsInsideFolder(fullPath, pathDirectory))
				throw new ServerErrorException("invalid ab test file name");

			Debug.Log(fullPath);

			File.WriteAllBytes(fullPath, result);

			_loadedFiles.Add(fullPath);
		}

		private static bool IsInsideFolder(string path, string folder)
		{
			// A trailing separator is appended so that a sibling folder whose name merely starts
			// with the same text, such as data2 beside data, fails the prefix test.
			var fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			var fullPath = Path.GetFullPath(path);
			return fullPath.StartsWith(fullFolder, StringComparison.Ordinal);
		}

		private bool CheckABTestIsDiscard(string abTestKey)
		{
			var api = "get_ab_test_status";
			var param = new Hashtable();
			param.Add("ab_id", abTestKey);

			var url = ServerUtils.GetUrl(api, param);

			var www = new WWW(url);

			www = ServerUtils.WaitingResponseFromServer(www);

			if (!String.IsNullOrEmpty(www.error))
			{
				throw new ServerConnectionProblemException(www.error);
			}

			var hash = (Hashtable)JSON.JsonDecode(www.text);

			if (hash == null)
				throw new ServerErrorException("return null data");


			if (hash["error"] != null)
				throw new ServerErrorException(hash["error"].ToString());


			// Any status other than DISCARD keeps the test. A missing status throws on ToString,
			// and the exception reaches the caller's catch.
			if (hash["status"].ToString().Equals("DISCARD"))
			{
				return true;
			}

			return false;
		}
	}
}
