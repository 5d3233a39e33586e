/*
 * Keeps match-3 level results for a quest session in static lists and saves a snapshot after each
 * one. SendLevelResult keeps at most one result per LevelId across the complete and fail lists,
 * adds up the lives used, and writes both lists as JSON under "match3Result". ClearData resets
 * this state, and ExitFromMatch notifies the quest singleton.
 */
using System;
using MatchGame;
using System.Collections.Generic;
using System.Linq;
using Quests;
using UnityEngine;

/// <summary>
/// Result uses 0 for a failure and any other value for a completion; the public fields are what
/// JsonHelper writes out.
/// </summary>
[Serializable]
public class LevelResult
{
  [SerializeField]
  public string LevelId;
  
  [SerializeField]
  public int Result;
  
  [SerializeField]
  public int GameCurrencyCount;
  
  [SerializeField]
  public int StarCount;
}


public static class Match3ResultAdapter
{
  private static List<LevelResult> _levelsComplete;
  private static List<LevelResult> _levelsFail;
  private static int _usedLife;

  
  static Match3ResultAdapter()
  {
    _levelsComplete = new List<LevelResult>();
    _levelsFail = new List<LevelResult>();
    _usedLife = 0;
  }
  
  public static void SendLevelResult(LevelResult result, QuestType type, int usedLive, string eventId = null)
  {
    // Contains uses reference equality here, so sending the same instance twice is ignored and its
    // lives are not counted twice.
    if (_levelsFail.Contains(result) || _levelsComplete.Contains(result))
    {
      return;
    }
    
    // Earlier entries with the same LevelId are removed from both lists. For example, a level that
    // failed and then completed ends up only in the complete list.
    _levelsFail = _levelsFail.Where(x => x.LevelId != result.LevelId).ToList();
    _levelsComplete = _levelsComplete.Where(x => x.LevelId != result.LevelId).ToList();
    
    // Lives add up across calls until ClearData runs.
    _usedLife += usedLive;
    
    if (result.Result == 0)
    {
      _levelsFail.Add(result);
    }
    else
    {
      _levelsComplete.Add(result);
    }
    
    var levelsComplete = _levelsComplete.ToArray();
    var levelsFail = _levelsFail.ToArray();

    var table = new System.Collections.Hashtable()
    {
      {"QuestType", (int)type},
      {"UsedLives", _usedLife},
      {"LevelsComplete", JsonHelper.ToJson(levelsComplete)},
      {"LevelsFail", JsonHelper.ToJson(levelsFail)}
    };
    
    if(!string.IsNullOrEmpty(eventId))
    {
      table["EventId"] = eventId;
    }
    
    // Each call overwrites the saved snapshot with the full current lists.
    Adapters.SaveDataAtapter.SaveData("match3Result", table);
  }
  public static void ExitFromMatch()
  {
    Singleton<GameQuestsSingleton>.Instance.NotifyForCompletedMatch3();
  }
  public static void ClearData()
  {
    _levelsComplete.Clear();
    _levelsFail.Clear();
    _usedLife = 0;
  }
}
