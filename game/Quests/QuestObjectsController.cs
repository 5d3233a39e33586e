/*
 * Connects quest and puzzle state changes from GameQuestsManager to the objects on the map.
 * GeneralLoad caches the map and citizens controller and subscribes to the manager's callbacks;
 * Clear removes the same handlers. When a quest starts or completes, the map object tied to the
 * current quest gets a touch popup, and a tap either plays the start dialog or begins the reward
 * sequence. That sequence zooms the camera, runs a cutscene chosen by reward type, plays the
 * puzzle-piece animation and then tells the manager the quest was rewarded.
 * Game.State.current.WasCurrentQuestRewarded is shared state: PuzzleAnimation sets it, and
 * OnQuestStateChanged reads it so a completed quest does not get its popup again.
 */
using Map.Minions;
using System;
using System.Collections;
using Map;
using Map.Prizes;
using Tutorials;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Quests
{
  public class QuestObjectsController
  {
    private GameQuestsManager m_QuestsManager;
    private Map.Map m_Map;
    private SpecialCitizensController m_SpecialCitizensController;

    public QuestObjectsController(GameQuestsManager questsManager)
    {
      m_QuestsManager = questsManager;
    }

    /// <summary>
    /// Must run before any callback arrives, because the handlers use m_Map and
    /// m_SpecialCitizensController, which are cached only here.
    /// </summary>
    public void GeneralLoad()
    {
      m_Map = Map.Map.Instance;
      m_SpecialCitizensController = SpecialCitizensController.Instance;
      m_QuestsManager.QuestStateChangedCallback += OnQuestStateChanged;
      // Reward notifications go to the same handler as state changes, so both pass through the
      // state checks below.
      m_QuestsManager.QuestRewardedCallback += OnQuestStateChanged;
      m_QuestsManager.PuzzleStateChangedCallback += OnPuzzleStateChanged;
    }

    public void Clear()
    {
      m_QuestsManager.QuestStateChangedCallback -= OnQuestStateChanged;
      m_QuestsManager.QuestRewardedCallback -= OnQuestStateChanged;
      m_QuestsManager.PuzzleStateChangedCallback -= OnPuzzleStateChanged;
    }

    /// <summary>
    /// Handles three cases. A quest waiting for its dialog opens it at once. A started quest, or a
    /// completed one whose reward is not yet taken, gets a tappable popup. A quest in FinalDialog
    /// with a non-null action plays the finish dialog, handing it HidePopupQuest and the action.
    /// Any other state does nothing.
    /// </summary>
    private void OnQuestStateChanged(PuzzleQuest q, Action a)
    {
      bool isQuestComplete = q.State == QuestState.Completed || q.State == QuestState.Rewarding;
      bool isQuestRewarded = q.State == QuestState.Rewarded || q.State == QuestState.FinalDialog;

      if (q.State == QuestState.WaitingDialog)
      {
        m_Map.m_HUD.StopMapInteractions();
        m_Map.StartCoroutine(OnQuestObjectClicked(q, a));
      }
      else if (q.State == QuestState.Started || (isQuestComplete && !Game.State.current.WasCurrentQuestRewarded))
      {
        SetQuestObjectPopupQuestCallback(q, a, isQuestComplete, isQuestRewarded);
      }
      else if (q.State == QuestState.FinalDialog && a != null)
      {
        Tutorial.Trigger(Tutorial.Signal.QuestFinishDialogStarted);
        m_SpecialCitizensController.PlayFinishDialog(q, HidePopupQuest, a);
      }
    }

    /// <summary>
    /// Only two puzzle states matter: NeedDigging arms the tavern popup and DiggedAndRewarded hides
    /// it; all other states are ignored.
    /// </summary>
    private void OnPuzzleStateChanged(PuzzleState puzzleState, Action a)
    {
      if (puzzleState == PuzzleState.NeedDigging)
      {
        SetPuzzleObjectPopupPuzzleCallback(puzzleState, a);
      }
      else if (puzzleState == PuzzleState.DiggedAndRewarded)
      {
        HidePopupPuzzle();
      }
    }

    /// <summary>
    /// The popup shows progress from the quest's done and total level counts, for example 2 of 5. A
    /// tap stops map interactions and starts the same coroutine a WaitingDialog quest uses. When no
    /// quest object is found, an error is logged and no popup is armed.
    /// </summary>
    private void SetQuestObjectPopupQuestCallback(PuzzleQuest q, Action a, bool isQuestComplete, bool isQuestRewarded)
    {
      IQuestObject questObject = m_QuestsManager.GetCurrentQuestObject();
      if (questObject != null)
      {
        questObject.SetPopupQuestLayer(m_SpecialCitizensController.GetLayerForQuestPopup());

        questObject.PrepareQuestTouchActivation(() =>
        {
          m_Map.m_HUD.StopMapInteractions();
          m_Map.StartCoroutine(OnQuestObjectClicked(q, a));
        }, isQuestComplete, q.DoneLevelsCount, q.Levels.Count);
      }
      else
      {
        Debug.LogError("Could not find quest object for quest " + q.ID + " in state " + q.State.ToString());
      }

      // For the assistant citizen the model is also spawned so the character is present on the
      // map; a null questObject fails the type test and skips this.
      if (questObject is ScenarioCitizen && q.InitCharacter == CitizenName.GirlAssistant)
      {
        ((ScenarioCitizen)questObject).MoveLogic.Spawn(null);
      }
    }

    private void SetPuzzleObjectPopupPuzzleCallback(PuzzleState puzzleState, Action a)
    {
      MapObjectPuzzle mapObjectPuzzle = GetPuzzleObject();
      if (mapObjectPuzzle != null)
      {
        mapObjectPuzzle.SetPopupPuzzleLayer(m_SpecialCitizensController.GetLayerForQuestPopup());
        mapObjectPuzzle.PreparePuzzleTouchActivation(() =>
        {
          m_Map.m_HUD.StopMapInteractions();
          m_Map.StartCoroutine(OnPuzzleObjectClicked(a));
        });
      }
    }

    /// <summary>
    /// Sends a button analytics event shaped as {"Play": {questId: {"new": "char"}}} and then
    /// branches on the quest's state. For WaitingDialog it waits until the start dialog coroutine
    /// finishes, then signals that the quest was taken and waits 0.2 s. For Completed or Rewarding
    /// it hides the popup and starts the reward sequence. Other states only send the analytics
    /// event.
    /// </summary>
    private IEnumerator OnQuestObjectClicked(PuzzleQuest quest, Action action)
    {
      PuzzleQuest currentQuest = m_QuestsManager.CurrentQuest;

      var questButtonClickData = new Hashtable
      {
        {
          "Play",
          new Hashtable
          {
            {
              quest.ID,
              new Hashtable
              {
                { "new", "char" }
              }
            }
          }
        }
      };

      Analytics.SendCityAnalytic(Analytics.CityEventCategory.Button, questButtonClickData);

      if (quest.State == QuestState.WaitingDialog)
      {
        Tutorial.Trigger(Tutorial.Signal.QuestStartDialogStarted);
        yield return m_SpecialCitizensController.StartCoroutine(m_SpecialCitizensController.PlayStartDialog(quest, action));
        Tutorial.Trigger(Tutorial.Signal.QuestTaken);
        yield return new WaitForSeconds(0.2f);
      }
      else if (quest.State == QuestState.Completed || quest.State == QuestState.Rewarding)
      {
        Tutorial.Trigger(Tutorial.Signal.QuestRewardTaken);
        HidePopupQuest(quest);
        TakeReward(quest);
      }
    }

    /// <summary>
    /// Opens the "PuzzleWindow" dialog if one is registered, then runs the optional action and
    /// yields once.
    /// </summary>
    private IEnumerator OnPuzzleObjectClicked(Action action)
    {
      WindowAnimationController puzzleWindowFSM = DialogsManager.GetWindowFSMUnityUI("PuzzleWindow");
      if (puzzleWindowFSM != null)
      {
        puzzleWindowFSM.Show();
      }

      if (action != null)
      {
        action();
      }

      yield return null;
    }

    /// <summary>
    /// Hides and blocks the HUD, then zooms the camera to the reward over quest.Time seconds. A
    /// delay of the same length runs the reward cutscene after the zoom ends.
    /// </summary>
    private void TakeReward(PuzzleQuest quest)
    {
      m_Map.StartCoroutine(m_Map.m_HUD.SmoothSwitchAllHUDButtons(false));
      m_Map.m_HUD.ForceBlockHud = true;

      Vector2 cameraPos = new Vector2();
      // The camera target is either an absolute cell, or an offset from the reward building. For
      // example, a building at cell (10, 4) with CameraPosition (2, -1) gives cell (12, 3). If the
      // building is not found, the target stays at the zero vector.
      if (!quest.IsCameraFollowingBuilding)
      {
        cameraPos = m_Map.Cell2WorldPosition(quest.CameraPosition.x, quest.CameraPosition.y);
      }
      else
      {
        var buildingObject = m_Map.MapObjectsController.FindExistingObject(quest.Reward.BuildingInfo.Id);

        if (buildingObject != null)
        {
          cameraPos = m_Map.Cell2WorldPosition(buildingObject.x + quest.CameraPosition.x, buildingObject.y + quest.CameraPosition.y);
        }
      }

      // Runs after the reward cutscene. It starts the puzzle-piece animation from the HUD's
      // position; when that ends it calls the manager's OnPuzzleQuestRewarded and refreshes the
      // undone-quests count. Rewards that drop a scroll also run the scroll cutscene here with no
      // callback.
      Action onPuzzleQuestRewarded = () =>
      {
        m_Map.StartCoroutine(PuzzleAnimation(m_Map.m_HUD.transform.position, () =>
        {
          m_QuestsManager.OnPuzzleQuestRewarded();
          m_Map.m_HUD.UpdateUndoneQuestsCount();
        }));

        if (quest.Reward.BuildingInfo.m_dropScroll)
        {
          Game.Cutscenes.CutsceneCaller.Run(quest.Reward.BuildingInfo, quest.Reward.BuildingInfo.Count, (int)quest.ScrollPosition.x, (int)quest.ScrollPosition.y, null);
        }
      };

      TouchLocker.Lock(-1);
      m_Map.mapPanZoom.ZoomTo(quest.Reward.PinchZoom, new Vector2(cameraPos.x,cameraPos.y), quest.Time, 0f);
      Tween tween = Tween.Delay(quest.Time, () =>
      {
        TouchLocker.Unlock(false);

        // The Collection case does not pass onPuzzleQuestRewarded, so for that reward type this
        // sequence does not run the puzzle animation or notify the manager.
        switch (quest.Reward.Type)
        {
          case PuzzleQuestRewardDescription.RewardType.Building:
            Game.Cutscenes.CutsceneCaller.Run(quest.Reward, onPuzzleQuestRewarded);
            break;
          case PuzzleQuestRewardDescription.RewardType.Collection:
            Game.Cutscenes.CutsceneCaller.RunDropCollection(quest.Reward.CollectionItemId);
            break;
          case PuzzleQuestRewardDescription.RewardType.Decoration:
            Game.Cutscenes.CutsceneCaller.Run(quest.Reward.BuildingInfo, quest.Reward.BuildingInfo.Count,
              (int) quest.ScrollPosition.x, (int) quest.ScrollPosition.y, onPuzzleQuestRewarded);
            break;
          case PuzzleQuestRewardDescription.RewardType.Location:
            Game.Cutscenes.CutsceneCaller.Run((GameLocationsManager.LocationNumber)quest.Reward.Location, onPuzzleQuestRewarded);
            break;
          case PuzzleQuestRewardDescription.RewardType.Custom:
            Game.Cutscenes.CutsceneCaller.Run(quest.Reward.BuildingInfo.Id, onPuzzleQuestRewarded);
            break;
        }
      });
      tween.Start();
    }

    /// <summary>
    /// Sets WasCurrentQuestRewarded before the first yield, so the popup logic sees the reward as
    /// taken for the whole animation. When the current quest gives a puzzle piece, the puzzle HUD
    /// button is revealed under a combine key made from the button's ToString, touches are locked,
    /// and a "puzzlereward" prize is created and collected. The coroutine then waits the prize's
    /// collection time plus the button animation time before hiding the button and unlocking.
    /// onComplete is called without a null check in both cases, so it must not be null.
    /// </summary>
    public IEnumerator PuzzleAnimation(Vector2 startPosition, Action onComplete)
    {
      PuzzleQuest currentQuest = m_QuestsManager.CurrentQuest;

      Game.State.current.WasCurrentQuestRewarded = true;

      if (currentQuest.RewardPuzzlePiece)
      {
        Button puzzleButton = m_Map.m_HUD.m_PuzzleButton.AttachedButton;
        RectTransform puzzleButtonRt = puzzleButton.GetComponent<RectTransform>();

        var show = Tutorials.Base.RevealNewHudElement(puzzleButtonRt, TutorialArrow.Side.Left, () =>
        {
          m_Map.m_HUD.UpdateUndoneQuestsCount();
        });
        var hide = Tutorials.Base.HideHudElement(puzzleButton.image.rectTransform, TutorialArrow.Side.Left, () =>
        {
          puzzleButton.enabled = false;
        });
        Tutorials.Base.AddCombineHud(puzzleButton.ToString(), show, hide);

        m_Map.StartCoroutine(Tutorials.Base.ShowCombineHUD(puzzleButton.ToString()));

        TouchLocker.Lock();

        PuzzleReward puzzleDrop = (PuzzleReward)m_Map.prizes.Create(startPosition, "puzzlereward");
        puzzleDrop.Collect();

        yield return new WaitForSeconds(puzzleDrop.m_CollectionTime);
        yield return new WaitForSeconds(m_Map.m_HUD.m_PuzzleButtonAnimationTime);

        m_Map.StartCoroutine(Tutorials.Base.HideCombineHUD(puzzleButton.ToString()));

        TouchLocker.Unlock(false);
      }
      onComplete();
    }

    /// <summary>
    /// q only decides whether to act; the popup that is hidden belongs to the current quest's
    /// object, not to q. A ScenarioCitizen is also released so it may go home again.
    /// </summary>
    public void HidePopupQuest(PuzzleQuest q)
    {
      if (q != null)
      {
        IQuestObject questObject = m_QuestsManager.GetCurrentQuestObject();
        if (questObject != null)
        {
          questObject.PopupQuestTouchInstance.Hide();
          if (questObject is ScenarioCitizen)
          {
            ((ScenarioCitizen)questObject).Model.LockGoHome = false;
          }
        }
      }
    }

    public void HidePopupPuzzle()
    {
      MapObjectPuzzle mapObjectPuzzle = GetPuzzleObject();
      if (mapObjectPuzzle != null)
      {
        mapObjectPuzzle.PopupPuzzleTouchInstance.Hide();
      }
    }

    /// <summary>
    /// Returns null once the main game is complete. Location rewards map to the DarknessPartQuest
    /// on that location's darkness part, and quests with no start building map to their citizen,
    /// with Goddess quests using the Councillor. Building quests use the start building before
    /// completion. After completion they switch to the reward building, unless the reward is an
    /// upgrade. The comparison State &lt; Completed depends on the declared order of QuestState.
    /// </summary>
    public IQuestObject GetCurrentQuestObject()
    {
      if (m_QuestsManager.IsMainGameComplete)
      {
        return null;
      }

      IQuestObject result = null;
      PuzzleQuest q = m_QuestsManager.CurrentQuest;
      Map.Map map = Map.Map.Instance;
      if (q.Reward.Type == PuzzleQuestRewardDescription.RewardType.Location)
      {
        DarknessPart m_DarknessPart = map.LocationsManager.GetDarknessPart((byte)q.Reward.Location);
        result = m_DarknessPart.GetComponent<DarknessPartQuest>();
      }
      else if (string.IsNullOrEmpty(q.InitBuilding))
      {
        result = SpecialCitizensController.Instance.GetCitizen(q.InitCharacter == CitizenName.Goddess ? CitizenName.Councillor : q.InitCharacter);
      }
      else
      {
        string id = string.Empty;
        if (q.State < QuestState.Completed)
        {
          id = q.InitBuilding;
        }
        else if (q.Reward.BuildingInfo.IsUpgrade)
        {
          id = q.InitBuilding;
        }
        else
        {
          id = q.Reward.BuildingInfo.Id;
        }

        if (!string.IsNullOrEmpty(id))
        {
          var mapObject = map.MapObjectsController.FindExistingObject(id);
          if (mapObject != null)
          {
            result = mapObject.GetComponent<MapObjectQuest>();
          }
        }
      }
      return result;
    }

    /// <summary>
    /// The returned value is the quest object's cell position when an object is found. Otherwise it
    /// falls back to the first clean-territory cell of a building quest whose reward has no
    /// building id. Failing that, it uses the camera point of the current location's last darkness
    /// part.
    /// </summary>
    public Vector2 GetCurrentQuestObjectPosition(out IQuestObject questObject)
    {
      Vector2 result = Vector2.zero;
      Vector2 worldPosition = Vector2.zero;
      PuzzleQuest q = m_QuestsManager.CurrentQuest;
      Map.Map map = Map.Map.Instance;
      questObject = GetCurrentQuestObject();
      if (questObject != null)
      {
        worldPosition = questObject.GetCellPosition();
      }
      else
      {
        if (q != null && !string.IsNullOrEmpty(q.InitBuilding) && string.IsNullOrEmpty(q.Reward.BuildingInfo.Id) && q.Reward.IsCleanTerritory && q.Reward.CleanTerritoryPositions != null && q.Reward.CleanTerritoryPositions.Count > 0)
        {
          Vector2 cellPosition = q.Reward.CleanTerritoryPositions[0];
          worldPosition = map.Cell2WorldPosition(cellPosition.x, cellPosition.y);
        }
        else
        {
          DarknessPart m_DarknessPart = map.LocationsManager.GetLastDarknessPart(map.LocationsManager.CurrentLocationId);
          worldPosition = map.Cell2WorldPosition(m_DarknessPart.m_CameraPointX, m_DarknessPart.m_CameraPointY);
        }
      }
      return worldPosition;
    }

    /// <summary>
    /// The puzzle popup lives only on the "b_tavern" map object; null is returned when that object
    /// or its MapObjectPuzzle component is missing.
    /// </summary>
    private MapObjectPuzzle GetPuzzleObject()
    {
      MapObjectPuzzle result = null;
      MapObject mapObject = null;

      mapObject = m_Map.MapObjectsController.FindExistingObject("b_tavern");

      if (mapObject != null)
      {
        result = mapObject.GetComponent<MapObjectPuzzle>();
      }
      return (result);
    }
  }
}
