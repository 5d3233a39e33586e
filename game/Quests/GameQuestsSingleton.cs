/*
 * Reads and clears the stored match-3 result and owns the lazily created quest, desire, location,
 * collection, achievement and prestige managers that the rest of the game reaches through this
 * singleton. GetResult rebuilds a Match3Result from the "match3Result" prefs hashtable, and
 * ClearResultPrefs deletes that entry. The OnSpecialCitizensController* methods follow that
 * controller's lifecycle: on awaken every manager runs GeneralLoad; on enable, outside alien mode,
 * the desire managers run SpecialLoad and a repeating desire update starts; on clear that update
 * is cancelled. Update advances the quests manager every frame, but only once the server game
 * config has loaded.
 */
using Prefs = Game.Prefs;
using Map;
using MatchGame;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Quests
{
  public class GameQuestsSingleton : Singleton<GameQuestsSingleton>
  {
    public static MatchGame.Match3Result LevelResult
    {
      get { return GetResult(); }
    }

    public GameQuestsSingleton()
    {
    }

    public static int m_MatchGameEntranceCounter = 0;

    /// <summary>
    /// Marks the match-3 round as finished on the quests manager, which reads M3State to react to
    /// the finished round.
    /// </summary>
    public void NotifyForCompletedMatch3()
    {
      Singleton<GameQuestsSingleton>.Instance.QuestsManager.M3State = Match3State.Match3Finished;
    }

    /// <summary>
    /// Starts from a result with empty, non-null CompletedGames and FailedGames arrays, so callers
    /// get usable arrays even when nothing is stored. It returns that empty result when the prefs
    /// hashtable is null, empty or has no QuestType. Otherwise it fills QuestType, EventId (empty
    /// string when absent), both level arrays from their JSON strings (each left empty when absent)
    /// and UsedLives.
    /// </summary>
    private static MatchGame.Match3Result GetResult()
    {
      Prefs.Data data = new Prefs.Data("match3Result", isCompress: false);
      Hashtable hashtable = data.GetData();

      MatchGame.Match3Result result;
      result = new Match3Result();
      result.FailedGames = new LevelResult[0];
      result.CompletedGames = new LevelResult[0];

      if(hashtable == null)
      {
        return result;
      }
      if(hashtable.Count == 0)
      {
        return result;
      }
      if (hashtable.ContainsKey("QuestType"))
      {
        // QuestType is stored as its integer value in text form, so it is parsed back and cast to
        // the enum.
        result.QuestType = (MatchGame.QuestType)System.Int32.Parse(hashtable["QuestType"].ToString());
      }
      else
      {
        return result;
      }
      if (hashtable.ContainsKey("EventId"))
      {
        result.EventId = hashtable["EventId"] as string;
      }
      else
      {
        result.EventId = String.Empty;
      }
      if (hashtable.ContainsKey("LevelsComplete"))
      {
        string completedGames = hashtable["LevelsComplete"].ToString();
        result.CompletedGames = JsonHelper.FromJson<LevelResult>(completedGames);
      }
      if (hashtable.ContainsKey("LevelsFail"))
      {
        string failedGames = hashtable["LevelsFail"].ToString();
        result.FailedGames = JsonHelper.FromJson<LevelResult>(failedGames);
      }
      result.UsedLives = int.Parse(hashtable["UsedLives"].ToString());
      return result;
    }

    /// <summary>
    /// Removes the same "match3Result" key that GetResult reads, so the next GetResult call returns
    /// the empty result.
    /// </summary>
    public static void ClearResultPrefs()
    {
      Prefs.Remove("match3Result", false);
    }



    /// <summary>
    /// Drops the cached manager so the next AchievementManager access builds a fresh
    /// GameAchievementManager.
    /// </summary>
    public void ClearAchievementManager()
    {
      m_GameAchievementManager = null;
    }

    /// <summary>
    /// Runs GeneralLoad on the quests manager and on all three desire managers, in that order.
    /// </summary>
    public void OnSpecialCitizensControllerAwaken()
    {
      QuestsManager.GeneralLoad();
      CharacterDesiresManager.GeneralLoad();
      CharacterLocationDesiresManager.GeneralLoad();
      CharacterHelpDesiresManager.GeneralLoad();
    }

    /// <summary>
    /// In alien mode nothing here runs: no SpecialLoad, no desire updates and no phrase check.
    /// </summary>
    public void OnSpecialCitizensControllerEnabled()
    {
      if (Game.State.current.isAlien == false)
      {
        CharacterDesiresManager.SpecialLoad();
        CharacterLocationDesiresManager.SpecialLoad();
        CharacterHelpDesiresManager.SpecialLoad();
        // The first UpdateDesiresManager call comes 1 second after enabling, then one every 0.5
        // seconds (at 1.0, 1.5, 2.0 s and so on) until OnSpecialCitizensControllerCleared cancels
        // it by the same method name.
        InvokeRepeating("UpdateDesiresManager", 1f, 0.5f);
        StartCoroutine(Singleton<Map.Minions.CharacterPhrasesManager>.Instance.CheckConditionsOnTownLoaded());
      }
    }

    public void OnSpecialCitizensControllerCleared()
    {
      CancelInvoke("UpdateDesiresManager");
    }

    private void Update()
    {
      // Until the server game config is loaded the quests manager is not updated at all, so quest
      // logic stays idle during that time.
      if (Server.ServerIO.Instance.ServerGameConfigController.ConfigIsLoaded)
      {
        QuestsManager.Update();
      }
    }

    /// <summary>
    /// Called only by name through InvokeRepeating, so renaming it means changing the strings in
    /// the enable and clear handlers as well.
    /// </summary>
    private void UpdateDesiresManager()
    {
      CharacterDesiresManager.UpdateWaitingDesires();
      CharacterLocationDesiresManager.UpdateWaitingDesires();
      CharacterHelpDesiresManager.UpdateDesires();
    }

    /// <summary>
    /// Each manager property below builds its object on first access and returns the same instance
    /// afterwards; only the achievement manager can be reset, by ClearAchievementManager.
    /// </summary>
    public GameAchievementManager AchievementManager
    {
      get
      {
        if (m_GameAchievementManager == null)
        {
          m_GameAchievementManager = new GameAchievementManager();
        }
        return m_GameAchievementManager;
      }
    }

    public GameQuestsManager QuestsManager
    {
      get
      {
        if (m_GameQuestsManager == null)
        {
          m_GameQuestsManager = new GameQuestsManager();
        }
        return m_GameQuestsManager;
      }
    }

    public GameLocationsManager GameLocationsManager
    {
      get
      {
        if (m_GameLocationsManager == null)
        {
          m_GameLocationsManager = new GameLocationsManager();
        }
        return m_GameLocationsManager;
      }
    }

    public CharacterDesiresManager CharacterDesiresManager
    {
      get
      {
        if (m_CharacterDesiresManager == null)
        {
          m_CharacterDesiresManager = new CharacterDesiresManager();
        }
        return m_CharacterDesiresManager;
      }
    }

    public CharacterLocationDesiresManager CharacterLocationDesiresManager
    {
      get
      {
        if (m_CharacterLocationDesiresManager == null)
        {
          m_CharacterLocationDesiresManager = new CharacterLocationDesiresManager();
        }
        return m_CharacterLocationDesiresManager;
      }
    }

    public CharacterHelpDesiresManager CharacterHelpDesiresManager
    {
      get
      {
        if (m_CharacterHelpDesiresManager == null)
        {
          m_CharacterHelpDesiresManager = new CharacterHelpDesiresManager();
        }
        return m_CharacterHelpDesiresManager;
      }
    }

    public GameCollectionsManager GameCollectionsManager
    {
      get
      {
        if (m_GameCollectionsManager == null)
        {
          m_GameCollectionsManager = new GameCollectionsManager();
        }
        return m_GameCollectionsManager;
      }
    }

    public Map.PrestigeRanksManager PrestigeRanksManager
    {
      get
      {
        if (m_PrestigeRanksManager == null)
        {
          m_PrestigeRanksManager = new Map.PrestigeRanksManager();
        }
        return m_PrestigeRanksManager;
      }
    }

    private GameAchievementManager m_GameAchievementManager;
    private GameQuestsManager m_GameQuestsManager;
    private GameLocationsManager m_GameLocationsManager;
    private CharacterDesiresManager m_CharacterDesiresManager;
    private CharacterLocationDesiresManager m_CharacterLocationDesiresManager;
    private CharacterHelpDesiresManager m_CharacterHelpDesiresManager;
    private GameCollectionsManager m_GameCollectionsManager;
    private Map.PrestigeRanksManager m_PrestigeRanksManager;
  }
}
