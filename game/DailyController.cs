/*
 * Runs a daily login reward streak kept in PlayerPrefs as a day index, a taken flag and the time
 * of the last save. DailyBonusSynchronizer waits for the tutorial, special-citizen dialogs, open
 * windows and HUD motion to finish, then calls Init. Init loads and ages the state, picks that
 * day's DailyBonusConfig entry and opens the bonus window if a reward is waiting. TakeReward
 * reports and grants the entry, then advances or restarts the streak.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Map.Daily;
using Map.Minions;
using Game;
using Quests;
using Game.Windows.UnityGui;
using Map;

public class DailyController : MonoSingleton<DailyController>
{
	SafeInt currentDay;


	/// <summary>
	/// Hour min to show bonus
	/// </summary>
	const int MINHOUR = 18;

	/// <summary>
	/// Hour max to show bonus
	/// </summary>
	const int MAXHOUR = 28;

	/// <summary>
	/// The day of last take reward
	/// </summary>
	int LastTake;

	/// <summary>
	/// True means the current day's reward is taken; Load clears it when a new reward opens.
	/// </summary>
	bool isTake = true;

	DailyBonusDescription _curretnBonus;


	public IEnumerator DailyBonusSynchronizer(Action _nextCoroutine)
	{
		var map = Map.Map.Instance;

		while (Tutorial.IsTutorialActive())
		{
			yield return null;
		}

		while (SpecialCitizensController.Instance.WaitingDialog)
		{
			yield return null;
		}

		while (DialogsManager.IsAnyWindowActive() ||
			map.m_HUD.IsHudMoving ||
			!map.m_HUD.IsHudShown)
		{
			yield return null;
		}

		Init();

		if (_nextCoroutine != null)
		{
			_nextCoroutine();
		}
	}

	/// <summary>
	/// Does nothing until the daily bonus tutorial has played, unless called for the tutorial,
	/// which loads state without opening the window.
	/// </summary>
	public void Init(bool isTutorial = false)
	{
		if (!isTutorial && !Tutorial.IsTutorialPlayed(Tutorial.Type.DailyBonus))
			return;
		var d = DailyBonusConfig.Instance;

		this.Load();
		_curretnBonus = d.List[currentDay.Val];

		if (!isTake && !isTutorial)
		{
			ShowWindow();
		}
	}
	void Load()
	{
		if (!PlayerPrefs.HasKey("CurrentDay"))
		{
			ResetDaily();
			return;
		}

		SafeInt.TryParse(PlayerPrefs.GetString("CurrentDay"), out currentDay);


		isTake = !(PlayerPrefs.GetInt("isTake") == 0);

		//check good bonus

		if (CheckBonusValidation(MINHOUR, 1))
		{
			// Over 18 hours since the last save and at least one calendar day later opens a new
			// reward, e.g. saved Monday 22:00, now Tuesday 17:00 is 19 hours and one day.
			isTake = false;
		}

		//complete bonus
		if (CheckBonusValidation(MAXHOUR, 2))
		{
			// Over 28 hours and at least two calendar days restarts the streak at day 0 with its
			// reward open, e.g. saved Monday 22:00, now Wednesday 03:00.
			ResetDaily(false);
		}
	}

	bool CheckBonusValidation(int minMax, int day)
	{
		var dateNow = DateTime.Now;

		return (dateNow - LastVisit).TotalHours > minMax &&
	   DayValidation(dateNow, LastVisit, day);
	}

	/// <summary>
	/// Holds the ToBinary value SaveBonusParams writes, so it moves only when a reward is taken or
	/// the streak resets, not on each load.
	/// </summary>
	DateTime LastVisit
	{
		get
		{
			long longValue = Int64.Parse(PlayerPrefs.GetString("lastVisit"));
			return DateTime.FromBinary(longValue);
		}
	}

	public DateTime Min()
	{
		return Gettinglimit(MINHOUR);
	}

	bool DayValidation(DateTime nowDate, DateTime oldSave, int v)
	{
		DateTime now_day = new DateTime(nowDate.Year, nowDate.Month, nowDate.Day);
		DateTime save_day = new DateTime(oldSave.Year, oldSave.Month, oldSave.Day);
		return (now_day - save_day).TotalDays >= v;
	}

	public DateTime Max()
	{
		return Gettinglimit(MAXHOUR);
	}

	/// <summary>
	/// Returns the moment the hour limit is reached, moved to 23:59:59 of that day if it is still
	/// too few calendar days after the last save; a passed limit returns now. Saved Monday 08:00
	/// with 18 hours gives Tuesday 02:00; saved Monday 02:00 gives Monday 20:00, the same day, so
	/// Monday 23:59:59.
	/// </summary>
	DateTime Gettinglimit(int minMax)
	{
		DateTime now = DateTime.Now;
		TimeSpan dif = now - LastVisit;

		int countDay = minMax == MINHOUR ? 1 : 2;

		double hoursDif = minMax - dif.TotalHours;
		if (hoursDif < 0)
		{
			return now;
		}

		else if (DayValidation(now.AddHours(hoursDif), LastVisit,
			countDay))
		{
			return now.AddHours(hoursDif);
		}
		else
		{
			DateTime limitDate = now.AddHours(hoursDif);
			return new DateTime(limitDate.Year,
								limitDate.Month,
								limitDate.Day, 23, 59, 59);
		}
	}


	public bool CanToTakeReward()
	{
		return isTake;
	}

	public void ShowWindow()
	{
		DialogsManager.GetWindowFSMUnityUI("DailyBonusWindow", string.Empty).Show();
	}

	void SaveBonusParams(string _currentDay, int _lastake, int _isTake)
	{
		PlayerPrefs.SetString("CurrentDay", _currentDay);
		PlayerPrefs.SetInt("LastTake", _lastake);
		PlayerPrefs.SetInt("isTake", _isTake);
		PlayerPrefs.SetString("lastVisit", DateTime.Now.ToBinary().ToString());
	}


	/// <summary>
	/// Analytics go out before the increment so they carry the day just taken. With a seven-entry
	/// list, taking day 6 makes currentDay 7, not below the count, so the streak restarts at 0
	/// marked as taken.
	/// </summary>
	public void TakeReward()
	{
		SendAnalytic();

		BonusApply();

		currentDay = new SafeInt(currentDay.Val + 1);
		LastTake = currentDay.Val;

		isTake = true;

		if (DailyBonusConfig.Instance.List.Count > currentDay.Val)
		{
			SaveBonusParams(currentDay.ToString(),
				LastTake, 1);
		}
		else
		{
			ResetDaily(true);
		}

	}

	/// <summary>
	/// Grants each reward of the entry Init loaded; other reward types are ignored. Hearts set
	/// energy to current plus count, and prestige raises both BonusPrestige and Prestige before the
	/// rank check.
	/// </summary>
	void BonusApply()
	{
		for (int i = 0; i < _curretnBonus._DailyReward.Count; i++)
		{

			switch (_curretnBonus._DailyReward[i].Reward)
			{

				case RewardBase.StoreReward.Bonus_001:
					State.current.FirstStartingBonusCount += _curretnBonus._DailyReward[i].countS.Val;
					break;

				case RewardBase.StoreReward.Bonus_002:
					State.current.SecondStartingBonusCount += _curretnBonus._DailyReward[i].countS.Val;
					break;
				case RewardBase.StoreReward.Bonus_003:
					State.current.ThirdStartingBonusCount += _curretnBonus._DailyReward[i].countS.Val;
					break;
				case RewardBase.StoreReward.Bonus_sladge:
					State.current.BombBonusCount += _curretnBonus._DailyReward[i].countS.Val;
					break;

				case RewardBase.StoreReward.coin:

					State.current.PremiumCurrency += _curretnBonus._DailyReward[i].countS.Val;

					break;

				case RewardBase.StoreReward.dust:

					State.current.GameCurrency += _curretnBonus._DailyReward[i].countS.Val;

					break;

				case RewardBase.StoreReward.heart:

					State.current.energyState.
									ChangeEnergy(State.current.energyState.GetCurrentEnergy() +
									_curretnBonus._DailyReward[i].countS.Val);

					break;
				case RewardBase.StoreReward.heart_infinite:

					State.current.energyState.
							   OnEnergyInfinity(_curretnBonus._DailyReward[i].countS.Val);


					break;

				case RewardBase.StoreReward.Presige:

					State.player.BonusPrestige += _curretnBonus._DailyReward[i].countS.Val;

					State.player.Prestige += _curretnBonus._DailyReward[i].countS.Val;

					GameQuestsSingleton.Instance.PrestigeRanksManager.CheckRank(false);
					break;

			}

		}

	}

	/// <summary>
	/// Hashtable.Add throws on a repeated key, so a day listing two rewards of the same type would
	/// throw here.
	/// </summary>
	void SendAnalytic()
	{
		var qm = GameQuestsSingleton.Instance.QuestsManager;

		var q = qm.CurrentQuest;

		string questID = String.Empty;

		if (q != null) questID = q.ID;

		else questID = "endgame";

		var analytics_data = new Hashtable();

		analytics_data.Add("Quest", questID);
		analytics_data.Add("CurrentDay", currentDay.Val);



		for (int i = 0; i < _curretnBonus._DailyReward.Count; i++)
		{

			analytics_data.Add(_curretnBonus._DailyReward[i].Reward.ToString(),
				_curretnBonus._DailyReward[i].countS.Val);
		}

		Analytics.SendCityAnalytic(Analytics.CityEventCategory.DailyBonus, analytics_data);
	}


	void ResetDaily(bool istake = false)
	{
		currentDay = new SafeInt(0);
		LastTake = 0;

		isTake = istake;

		SaveBonusParams(currentDay.ToString(),
				LastTake, isTake ? 1 : 0);
	}

	/// <summary>
	/// Method reset bonus params  
	/// </summary>
	[ContextMenu("Clear")]
	public void Clear()
	{
		// Deleting CurrentDay makes the next Load take the ResetDaily path; fields already in
		// memory are left unchanged.
		PlayerPrefs.DeleteKey("CurrentDay");
		PlayerPrefs.DeleteKey("lastVisit");
		PlayerPrefs.DeleteKey("LastTake");
		PlayerPrefs.SetInt("isTake", 0);
	}


}
