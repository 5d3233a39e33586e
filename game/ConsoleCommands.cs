/*
 * Holds developer console commands that change live game state directly: currencies, resources,
 * energy, map object levels, tutorials, quests, events, ads and saved levels. Many cheats first
 * check that State.current or State.player exists and is Synchronized, then write to it or to
 * singletons such as Main.Instance.map, GameQuestsSingleton and DialogsManager. Commands that act
 * on a building read the map's selected object and log "No Selected Object" when none is selected.
 * The two level-loading commands drop State.current and State.player inside a
 * Synchronizer.ShowSync callback.
 */
using System.Collections.Generic;
using System.IO;
using System;

using Game;
using Game.Windows;
using Game.Debugging;
using Game.Social;
using I2.Loc;
using MatchGame;
using Quests;
using Tutorials;
using Object = UnityEngine.Object;
using UnityEngine;
using UnityEngine.UI;


public class ConsoleCommands {

	#region Cheats

	public void ResetFriendsTimers() {
		if (State.player != null && State.player.Synchronized) {
			// A null friends list is treated as empty, so nothing is reset; each friend's timer
			// lives under the key "friend-" plus its gameId.
			foreach (var f in Friends.Get() ?? new Game.Social.Friend[0])
				State.player.ResetEventTime("friend-" + f.gameId);		
		}
	}

	public void FillEnergy() {
		if (State.current != null && State.current.Synchronized && !State.player.isAlien) {
			// Sets energy to GameConfig.MaxLifeCount, but only for a synchronized player who is
			// not an alien.
			State.current.energyState.ChangeEnergy(Game.GameConfig.MaxLifeCount, false);
		}
		// Infinite energy is switched off whether or not the refill above ran.
		State.current.energyState.OffEnergyInfinity();
	}

	public void SetUpgradeTimeTo30Seconds() {
		if (State.player != null && State.player.Synchronized) {
			if (Main.Instance.map.gameObject.activeInHierarchy) {
				// The error is logged both when nothing is selected and when the selected object
				// is not upgrading; nothing happens at all while the map is hidden.
				if (Main.Instance.map.MapObjectsController.selectedObject != null && Main.Instance.map.MapObjectsController.selectedObject.upgrade.Upgrading()) {
					// EndTime is measured on the player's RealTime clock, so the upgrade ends 30
					// seconds from now on that clock.
					Main.Instance.map.MapObjectsController.selectedObject.upgrade.EndTime = State.player.RealTime + 30;
				} else
					Debug.LogError("No Selected Object");
			}
		}
	}

	public void CancelAllNotifications() {
		Notifications.Instance.CancelAll();
	}

	public void SkipTutorial() {
		if (Tutorial.IsTutorialActive())
			Tutorial.Instance.GetComponent<Base>().ForceStopTutorial();
	}

	public void ResetTutorial(string parameter) {
		if (parameter == "all")
			Tutorial.ResetTutorials();
		else {
			// Any other value is parsed case-insensitively as a Tutorial.Type name or number;
			// Enum.Parse throws ArgumentException for an unknown name, so no tutorial is reset
			// then.
			Tutorial.Type type = (Tutorial.Type)Enum.Parse(typeof(Tutorial.Type), parameter, true);
			Debug.LogError("Reset Tutorial " + type);
			Tutorial.ResetTutorial(type);
		}
	}

	public void CompleteEvents() {
		// Marks every level of each currently active event as complete, then Init runs again over
		// the changed progress.
		foreach (GameEventModel ev in GameEventController.Instance.ActualEvent) {
			foreach (EventLevel level in ev.EventLevels) {
				State.player.Events.AddCompleteLevel(ev.EventId, level.LevelName);
			}
		}
		GameEventController.Instance.Init();
	}

	public void ResetEvents() {
		// Clears all saved event progress and re-runs Init, the reverse of CompleteEvents.
		State.player.Events.ClearAllData();
		GameEventController.Instance.Init();
	}

	public void Add1000Coins() {
		if (State.current != null && State.current.Synchronized)
			State.current.PremiumCurrency += 1000;
	}

	public void FillResources() {
		// Each resource type passing the filter below is set to its storage capacity; a type
		// qualifies only when the last decimal digit of its enum value is at most GetMaxLevel(),
		// so for a value of 23 the digit 3 must not exceed the max level.
		if (State.current != null && State.current.Synchronized)
			foreach (ResourceType rt in Enum.GetValues(typeof(ResourceType)))
				if (((int)rt % 10) <= rt.GetMaxLevel())
					State.current.resources[rt] = State.current.resources.GetResourceStorageCapacity(rt);
	}

	public void EmptyMatch3Resources() {
		// Zeroes the three starting-bonus counts and the bomb count with no synchronization check.
		State.player.FirstStartingBonusCount = 0;
		State.player.SecondStartingBonusCount = 0;
		State.player.ThirdStartingBonusCount = 0;
		State.player.BombBonusCount = 0;
	}

	public void EmptyResources() {
		if (State.current != null && State.current.Synchronized && !State.player.isAlien) {
			// Uses the same last-digit filter as FillResources, zeroing instead of filling.
			foreach (ResourceType rt in Enum.GetValues(typeof(ResourceType)))
				if (((int)rt % 10) <= rt.GetMaxLevel())
					State.current.resources[rt] = 0;

			State.current.PremiumCurrency = 0;
			State.current.GameCurrency = 0;
			State.current.energyState.ChangeEnergy(0, false);
			// After energy is set to zero, the energy timer found above the HUD life button is
			// re-initialised.
			Map.EnergyTimerCounter etc = Map.Map.Instance.m_HUD.m_LifeButton.GetComponentInParent<Map.EnergyTimerCounter>();
			etc.Init();

			// Every passive bonus and every bonus type is set to zero, then the crafting queues of
			// both kinds are set to a size of 2.
			foreach (PassiveBonusType bonustype in Enum.GetValues(typeof(PassiveBonusType)))
				State.current.passiveBonuses[bonustype] = 0;

			foreach (BonusType bonustype in Enum.GetValues(typeof(BonusType)))
				State.current.bonuses[bonustype] = 0;

			foreach (var crafting in State.current.passiveBonuses.craftings)
				crafting.QueueSize = 2;

			foreach (var crafting in State.current.bonuses.craftings)
				crafting.QueueSize = 2;
		}
	}

	public void Finish() {
		if (State.current != null && State.current.Synchronized) {
			Map.MapObject obj = Main.Instance.map.MapObjectsController.selectedObject;
			if (obj != null) {
				// Calls FinishNow on both the upgrade and the destroy parts of the selected
				// object, one after the other.
				obj.upgrade.FinishNow();
				obj.destroy.FinishNow();
			} else
				Debug.LogError("No Selected Object");
		}
	}

	public void Upgrade() {
		if (State.current != null && State.current.Synchronized) {
			Map.MapObject obj = Main.Instance.map.MapObjectsController.selectedObject;
			if (obj != null) {
				// Starts the upgrade and calls FinishNow right away, so no upgrade timer has to
				// run.
				obj.upgrade.Upgrade();
				obj.upgrade.FinishNow();
			} else
				Debug.LogError("No Selected Object");
		}
	}

	public void FindObjectInHierarchy() {

	}

	public void Downgrade() {
		if (State.current != null && State.current.Synchronized) {
			Map.MapObject obj = Main.Instance.map.MapObjectsController.selectedObject;
			if (obj != null) {
				// A level-1 object may be lowered only when it is broken; otherwise level 1 is the
				// floor.
				if (obj.currentLevel.level > 1 || (obj.currentLevel.level == 1 && obj.broken)) {
					obj.upgrade.SetActiveLevel(obj.currentLevel.level - 1, false, false, false);

					// The prestige difference is read after SetActiveLevel, between currentLevel
					// and the level one above it; if currentLevel is now 2 with a prestige cost of
					// 30 and level 3 costs 50, 20 prestige is taken away and the rank is
					// re-checked.
					int costDifference = obj.GetLevel(obj.currentLevel.level + 1).cost.prestige.Val - obj.currentLevel.cost.prestige.Val;
					State.current.Prestige = State.current.Prestige - costDifference;
					GameQuestsSingleton.Instance.PrestigeRanksManager.CheckRank(false);
				}
				// The object is unselected even when no downgrade happened.
				obj.select.UnSelect();
			} else
				Debug.LogError("No Selected Object");
		}
	}

	public void Remove() {
		if (State.current != null && State.current.Synchronized) {
			if (Main.Instance.map.MapObjectsController.selectedObject != null) {
				Main.Instance.map.MapObjectsController.selectedObject.destroy.Done();
			} else
				Debug.LogError("No Selected Object");
		}
	}

	public void OpenAllLocations() {
		GameLocationsManager gameManager = Main.Instance.map.LocationsManager;
		// Opens the Twelveth location, then hides every static darkness part on the map.
		gameManager.OpenLocation(GameLocationsManager.LocationNumber.Twelveth);

		for (int i = 0; i < gameManager.Darkness.m_StaticDarknessParts.Length; i++)
			gameManager.Darkness.m_StaticDarknessParts[i].Hide();
	}

	public void UpdateTownByDefaultState() {
		Map.Map.Instance.TryToUpdateByNewDefaultState();
	}

	public void Reset() {
		if (State.current != null && State.current.Synchronized) {
			Debug.Log("GAME RESET!");
			// The tutorial is cancelled before State.current.Reset, then achievements, quests,
			// special citizens, locations, A/B test data and ads are cleared in turn.
			if (Tutorial.IsTutorialActive()) {
				Tutorial.Instance.CancelTutorial();
			}

			State.current.Reset();
			GameQuestsSingleton.Instance.AchievementManager.Reset();
			GameQuestsSingleton.Instance.QuestsManager.Reset();
			Map.Minions.SpecialCitizensController.Instance.ClearCitizens(false);
			GameQuestsSingleton.Instance.GameLocationsManager.Reset();
			ABTestingData.Instance.ClearUserData();
			ABTestingData.Instance.ClearABTestFiles();

			AdsController.Instance.Clear();

			// Cached icons under persistentDataPath/IconFolder are deleted recursively, together
			// with their subfolders.
			string path = Path.Combine(UnityEngine.Application.persistentDataPath, "IconFolder");

			if (Directory.Exists(path))
				Directory.Delete(path, true);
		}
	}

	public void TaskEnd() {
		if (GameControllerBase.Instance.gameObject.activeInHierarchy) {
			// Forces a win only while the match-3 controller is active and the task window is not
			// showing; an active match tutorial is cleared first.
			WindowAnimationController window = DialogsManager.GetWindowFSMUnityUI("M3GameTaskWindow", string.Empty);
			if (!window.isActiveWindow()) {
				if (GameControllerBase.TutorialController.IsActivate) {
					GameControllerBase.TutorialController.Clear();
				}
				GameControllerBase.Instance.ForceWinMatchGame();
			}
		}
	}

	public void RestartGame() {
		var synchronizer = Main.Instance.synchronizer;
		// Shows the sync screen and runs Synchronize from its callback.
		synchronizer.ShowSync(() => { synchronizer.Synchronize(); });
	}

	public void MakeMeBOT() {
		if (State.current != null && State.current.Synchronized) {
			Debug.Log("I'm a BOT!");
			// A fixed device ID string marks the player as a bot; MakeMeHuman passes null instead.
			State.current.ChangeDeviceID("[BOT][0]");
		}
	}

	public void MakeMeHuman() {
		if (State.current != null && State.current.Synchronized) {
			Debug.Log("I'm a Human!");
			State.current.ChangeDeviceID(null);
		}
	}
	#endregion

	#region AutomatedTesting

	// this function switch language, after reaching the last language returns to first language.
	public void SwitchLanguage() {

		// If the current language is not in the list, or the list is empty, the loop finds no
		// match and nothing changes; with three languages and the current one at index 2, (2 + 1)
		// % 3 picks index 0.
		List<string> allLangs = LocalizationManager.GetAllLanguages();

		for (int i = 0; i < allLangs.Count; i++) {
			if (allLangs[i] == LocalizationManager.CurrentLanguage) {
				Debug.Log("Language Set To: " + (LocalizationManager.CurrentLanguage = allLangs[(i + 1) % allLangs.Count]));
				break;
			}
		}
	}

	// Use this function to test IAP
	public void TestIAPp() {
		// Sends fixed test values to the server's in-app validation; the result is only logged by
		// OnInAppComplete.
		Server.ServerIO.Instance.ServerValidateController.ValidateInApp("ios", "123456", "0987654321", "fb", OnInAppComplete);
	}

	private void OnInAppComplete(bool rv) {
		Debug.LogError(rv);
	}

	/// <summary>
	/// Keeps digits, turns each '.' or ',' into '.', and drops all other characters; "1,234.5 kg"
	/// becomes "1.234.5".
	/// </summary>
	private string FixNumberString(string str) {
		string result = string.Empty;
		for (int i = 0; i < str.Length; i++) {
			if (char.IsDigit(str[i]))
				result += str[i];
			else if (str[i] == '.' || str[i] == ',')
				result += '.';
		};
		return result;
	}

	#endregion

	#region Tools

	// Completely remove Debug console
	public void RemoveConsole() {
		// Destroys the console's GameObject together with its components and children.
		UnityEngine.Object.Destroy(Console.Instance.gameObject);
	}

	//Cutscene console command
	public void ShowCutscene() {
		DialogDescription d = new DialogDescription();
		// Random.Range with int arguments excludes the upper bound, so each name is one of the
		// first 12 CitizenName values.
		CitizenName n1 = (CitizenName)UnityEngine.Random.Range(0, 12);
		CitizenName n2 = (CitizenName)UnityEngine.Random.Range(0, 12);
		// On a 0 from Range(0, 2), about half the time, both speakers are the same citizen.
		if (UnityEngine.Random.Range(0, 2) == 0)
			n2 = n1;
		// Builds 1 to 14 messages that alternate between n1 on even j and n2 on odd j; with i = 3
		// the speakers are n1, n2, n1.
		for (int i = UnityEngine.Random.Range(1, 15), j = 0; j < i; j++)
			d.Dialog.Add(new DialogMessage(j % 2 == 0 ? n1 : n2, "Hello! :) " + j, DialogMessage.MessageEmotion.Narrative, false, null));

		Game.Windows.UnityGui.CutSceneManager.Instance.PlayDialog(Game.Windows.UnityGui.DialogType.Console, d, true);
	}

	public void CompleteQuestTasks() {
		GameQuestsManager qManager = GameQuestsSingleton.Instance.QuestsManager;
		// The old puzzle is cleared even when no quest is running.
		DialogsManager.GetWindowReference<PuzzleContentController>("PuzzleWindow").ClearOldPuzzle();
		if (qManager.CurrentPuzzle != null && qManager.CurrentQuest != null) {
			if (Tutorial.currentTutorial != null) {
				Tutorial.currentTutorial.ForceStopTutorial();
			}
			// Each level is made CurrentLevel before CompleteLevel, since CompleteLevel takes no
			// level argument.
			foreach (QuestLevel level in qManager.CurrentQuest.Levels) {
				qManager.CurrentLevel = level;
				qManager.CompleteLevel();
			}
			qManager.CompleteQuest();

			// Rewarding starts only if the quest reports IsDone after CompleteQuest; the quest
			// window then opens after a 0.5 second delay.
			if (qManager.CurrentQuest.IsDone) {
				qManager.StartQuestRewardingFromConsole();

				Tween.Delay(0.5F, () => {
					var completeWindow = DialogsManager.GetWindowFSMUnityUI("QuestWindow", string.Empty);
					completeWindow.Show(0.43F);
				}).RealTime.Start();
			}
		}
	}

	public void PlayMeeting() {
		DialogDescription dialog = new DialogDescription();

		Map.Minions.CitizensMeetingDescription meetingDescription = new Map.Minions.CitizensMeetingDescription();
	}

	// Test window display of a new rank
	public void TestRankUpWindow() {
		// Sets the highest rank to 1 and the current rank to 0, one below it.
		State.player.HighestPrestigeRank = 1;
		State.player.PrestigeRank = State.player.HighestPrestigeRank - 1;
	}

	public void ClearAds() {
		AdsController.Instance.Clear();
	}

	public void ClearStarterPack() {
	}

	public void ResetDailyBonus() {
	}

	public void LoadLevel(string Buttonname) {
		Notifications.Instance.CancelAll();
		Game.Synchronizer synchronizer = Game.Main.Instance.synchronizer;
		// Inside the sync callback, ads are cleared and both State references are dropped before
		// Prefs.ReadOtherPath reads the save named by Buttonname.
		synchronizer.ShowSync(delegate {
			AdsController.Instance.Clear();

			State.current = null;
			State.player = null;
			Prefs.ReadOtherPath(true, Buttonname);

		});
	}

	public void LoadLevelFromServer(string Buttonname) {
		Notifications.Instance.CancelAll();
		Game.Synchronizer synchronizer = Game.Main.Instance.synchronizer;
		synchronizer.ShowSync(delegate {
			AdsController.Instance.Clear();

			// The level is requested through State.player before both State references are
			// cleared; reversing these lines would call LoadLevel on null.
			State.player.LoadLevel(Buttonname);
			State.current = null;
			State.player = null;
		});
	}

	public void DeleteLevel(string path) {
		// File.Delete does nothing when the file is absent, but throws when the directory does not
		// exist.
		System.IO.File.Delete(path);
	}

	public void SaveLevel() {
		Singleton<SavePanel>.Instance.ActivatePanel(false);
	}

	/// <summary>
	/// Enables infinity energy for player.
	/// </summary>
	public void InfinityEnergy() {
		State.current.energyState.OnEnergyInfinity(1501);
	}

	public void ClearQuestCache() {
		GameQuestsConfig.ForceClearQuestCache();
	}


	/// <summary>
	/// Complete quest tasks and complete puzzle
	/// also add the stars of each level
	/// </summary>
	public void AddStars() {
		GameQuestsManager qManager = GameQuestsSingleton.Instance.QuestsManager;
		if (qManager.CurrentPuzzle == null || qManager.CurrentQuest == null)
			return;

		// maxStars sums each level's Stars as the levels are completed.
		var maxStars = 0;

		if (Tutorial.currentTutorial != null)
			Tutorial.currentTutorial.ForceStopTutorial();

		var prevStars = State.current.QuestStars.Val; // save stars before complete quest

		foreach (QuestLevel level in qManager.CurrentQuest.Levels) {
			qManager.CurrentLevel = level;
			maxStars += level.Stars;
			qManager.CompleteLevel();
		}
		// Adds the gap between the levels' total stars and the count saved before; with 4 stars
		// before and levels worth 3, 3 and 2, QuestStars rises by 4.
		State.current.QuestStars += maxStars - prevStars; // because after complete one quest we have 0 stars
		qManager.CompleteQuest();
	}

	public void CompleteFinisher() {
		GameFinisherModel finisher = GameFinisherController.Instance.GetCurrentFinisherQuest;
		if (finisher == null)
			return;

		// Each finisher level is added as completed under the current finisher's id.
		foreach (GameFinisherModel.FinisherLevel level in finisher.FinisherLevels) {
			State.player.Finisher.AddCompleteLevel(finisher.FinisherId, level.LevelName);
		}
	}

	public void ResetFinisher() {
		State.player.Finisher.ClearGameProgress();
		State.player.Finisher.ClearDialogProgress();
	}

	//Calls the push notification manually for testing purposes
	public void CallPushNotification() {
		LocalPushNotificationController.Instance.SendLocalPush(5, @"15 \u00A3 ħзษ℄⾆😁🧓", @"Title \ud83d\ude03", "app_icon");
	}

	/// <summary> Clear GamePush part in PlayerData </summary>
	public void ClearPushSettings(bool clearOnly = false) {
		// Turns every push toggle off, zeroes the settings-window counter and stamps the last show
		// time with local DateTime.Now.
		State.player.GamePush.IsLifePushOn = false;
		State.player.GamePush.IsResourcePushOn = false;
		State.player.GamePush.IsEventPushOn = false;
		State.player.GamePush.IsGiftPushOn = false;
		State.player.GamePush.IsSettingsOn = false;
		State.player.GamePush.NumberOfTimesShowPushSettingsWindow = 0;
		State.player.GamePush.GetLastTimeToShowPushSettingsWindow = DateTime.Now;

		// With clearOnly the settings are reset but no window is shown.
		if (clearOnly)
			return;

		// need show window for future offs
		var completeWindow = DialogsManager.GetWindowFSMUnityUI("M3LocalPushWindow", "Match3/");
		var window = completeWindow.GetComponent<uGui.M3.M3LocalPushWindow>();

		if (window != null) {
			// Both the complete and exit handlers are swapped for one that restores the saved
			// originals and hides the window, so the override lasts for a single click.
			var completeButtonClick = window.OnCompleteButtonClick;
			var exitButtonClick = window.OnExitButtonClick;
			window.OnExitButtonClick = window.OnCompleteButtonClick = () => {
				window.OnCompleteButtonClick = completeButtonClick;
				window.OnExitButtonClick = exitButtonClick;
				completeWindow.Hide(false, true);
			};
		}

		// The window is shown even when it has no M3LocalPushWindow component, just without the
		// handler swap.
		completeWindow.Show(0.43F);
	}

	public void StartRecordLevels() {
		ReplayManager.Instance.StartRecord();
	}

	public void CopyLastLevelHistory() {
		// The replay JSON is both put on the clipboard and written to disk.
		var levelJson = ReplayManager.Instance.GetLevelHash();
		UniClipboard.SetText(levelJson);
		SaveLevelHistoryToFile(levelJson);
	}

	public void SaveLevelHistoryToFile(string levelJson) {
		var path = System.IO.Path.Combine(UnityEngine.Application.temporaryCachePath, "LevelsHistory");
		// The LevelsHistory folder under temporaryCachePath is created even when no file ends up
		// being written.
		if (!Directory.Exists(path)) {
			Directory.CreateDirectory(path);
		}

		var levelName = ReplayManager.Instance.GetLevelName();
		// With an empty level name nothing is saved; otherwise <levelName>.json is written,
		// replacing any earlier file of that name.
		if (!string.IsNullOrEmpty(levelName)) {
			var filePath = System.IO.Path.Combine(path, $"{levelName}.json");
			File.WriteAllText(filePath, levelJson);
		}
	}

	public void ToggleCoordinatesIndication() {
		Map.Map.Instance.ToggleCoordinatesIndication();
	}

	public void ToggleCoordinatesCursor() {
		Map.Map.Instance.ToggleCoordinatesCursor();
	}

	#endregion
}
