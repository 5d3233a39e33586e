/*
 * Runs the puzzle window and the dig sequence it starts. When the window is enabled, it shows the
 * dig panel or the progress panel depending on the quests manager state, fills in the piece counts
 * and sends an "enter" analytics event. The dig button hides the window and zooms the map to the
 * current puzzle's dig cell. After that, CompleteDig opens the chest reward window. That window's
 * callback, PuzzleReward, finishes the digging, may zoom to a reward building and run a cutscene,
 * then hands off to ShowComics. Each step reads the current puzzle again from the quests
 * singleton, and GetTitleParams reads the count that OnEnable wrote into the progress text.
 */
using System.Collections;
using JetBrains.Annotations;
using Map;
using Quests;
using Standard_Assets.Utils;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PuzzleWindowUGUI : MonoBehaviour, IHelpTitleParams
{
    [Tooltip("Текст кол-ва собраных пазлов")]
    [SerializeField] private Text _progressText;
    [Tooltip("Текст кол-ва пазлов всего")]
    [SerializeField] private Text _total;
    [Tooltip("Объект кнопки когда пазлы не собраны")]
    [SerializeField] private GameObject _progressPart;
    [Tooltip("Объект кнопки когда пазлы собраны")]
    [SerializeField]
    private GameObject _completePart;

    [Tooltip("Кнопка копать")]
    [SerializeField]
    public Button DigButton;
    [Tooltip("Начать квест")]
    [SerializeField] private Game.Windows.UnityGui.UnityUISimpleButton PlayQuest;

    [Space]
    [Tooltip("Chest Animator Controller")]
    [SerializeField]
    private ChestController _chestController;

    public bool IsCurrentQuestFinishedAndUnrewarded { get; private set; }

    private void OnEnable()
    {
        _chestController.SetColor(ChestController.ChestColor.Gold);

        Tutorial.Trigger(Tutorial.Signal.PuzzleWindowOpened);

        GameQuestsManager _questsManager = GameQuestsSingleton.Instance.QuestsManager;

        IsCurrentQuestFinishedAndUnrewarded = false;

        if (_questsManager.CurrentState == PuzzleState.NeedDigging)
        {
            _progressPart.SetActive(false);
            _completePart.SetActive(true);
            PlayQuest.gameObject.SetActive(false);
        }
        else
        {
            _completePart.SetActive(false);
            _progressPart.SetActive(true);
            PlayQuest.gameObject.SetActive(true);
        }

        // The action is assigned rather than added, so enabling the window again replaces the
        // previous handler instead of stacking a second one.
        PlayQuest.NotFsmAction = () =>
        {
            string message = I2.Loc.LocalizationManager.GetTermTranslation("alert_puzzle_complete_quests");

            Map.Map.Instance.m_HUD.ShowAlertTranslate(message, false);
        };

        int maxPieces = _questsManager.GetMaxQuestPieces();

        // When _isGameEnded is set, every piece counts as collected, whatever the manager reports.
        int completeCount = _isGameEnded ? maxPieces : _questsManager.GetCompleteQuestPieces();

        // With no current quest, or a finished one, a pending "puzzlereward" prize on the map
        // lowers the shown count by one and raises the flag. For example, 5 of 5 completed is
        // shown as 4/5.
        if ((_questsManager.CurrentQuest == null) || (_questsManager.CurrentQuest != null && _questsManager.CurrentQuest.State == QuestState.Finished))
        {
            if (Map.Map.Instance.prizes.prizes.Find(p => p.identifier == "puzzlereward"))
            {
                completeCount--;
                IsCurrentQuestFinishedAndUnrewarded = true;

            }
        }

        _progressText.text = completeCount.ToString();
        _total.text = string.Format("/{0}", maxPieces);

        // The analytics payload nests the current puzzle ID mapped to "enter" under the "Puzzle"
        // key. The other events in this class use the same shape with a different action word.
        var hash1 = new Hashtable()
        {
            { _questsManager.CurrentPuzzle.ID, "enter" }
        };

        var hash2 = new Hashtable()
        {
            { "Puzzle", hash1 }
        };

        Analytics.SendCityAnalytic(Analytics.CityEventCategory.Button, hash2);
    }

    private void OnDisable()
    {
        if (Tutorial.IsTutorialActive(Tutorial.Type.Puzzle))
        {
            Tutorial.Trigger(Tutorial.Signal.PuzzleWindowClosed);
        }
    }

    private bool _isGameEnded;

	[UsedImplicitly]
	public void OnDiggingButtonClick() {
		Tutorial.Trigger(Tutorial.Signal.PuzzleWindowDigButtonClicked);

        var hash1 = new Hashtable() {
            { GameQuestsSingleton.Instance.QuestsManager.CurrentPuzzle.ID, "find" }
        };

        var hash2 = new Hashtable() {
            { "Puzzle", hash1 }
        };

        Analytics.SendCityAnalytic(Analytics.CityEventCategory.Button, hash2);


		// The HUD is blocked before the window hides and the camera move starts. That move ends in
		// CompleteDig.
		Map.Map.Instance.m_HUD.ForceBlockHud = true;
		DialogsManager.GetWindowFSMUnityUI("PuzzleWindow").Hide();
		Load(CompleteDig);
	}

    private void CompleteDig()
    {
        Puzzle puzzle = GameQuestsSingleton.Instance.QuestsManager.CurrentPuzzle;

        var hash1 = new Hashtable() {
            { puzzle.ID, "dig" },
            { "GameCurrency", puzzle.Reward.GameCurrencyCount },
            { "PremiumCurrency", puzzle.Reward.PremiumCurrencyCount },
            { "LifesCount", puzzle.Reward.LifesCount },
            { "IntroFirstBonus", puzzle.Reward.IntroFirstBonusCount },
            { "IntroSecondBonus", puzzle.Reward.IntroSecondBonusCount },
            { "IntroThirdBonus", puzzle.Reward.IntroThirdBonusCount },
            { "InMatchBonus", puzzle.Reward.InMatchBonusCount }
        };

        var hash2 = new Hashtable() {
            { "Puzzle", hash1 }
        };

        Analytics.SendCityAnalytic(Analytics.CityEventCategory.Button, hash2);
    
        // PuzzleReward is handed to the chest window as its callback, so the sequence continues
        // from there after this method returns.
        DialogsManager
            .GetWindowReference<Game.Windows.UnityGui.ChestRewardWindow>("ChestReward")
            .Init(puzzle.Reward,
                ChestController.ChestColor.Gold,
                PuzzleReward,
                isDig: true);


        DialogsManager.GetWindowFSMUnityUI("ChestReward").Show();
    }

    /// <summary>
    /// Touch input is locked throughout the camera move. The zoom level is 30% of the way from
    /// pinchMin to pinchMax; with 1 and 3 it is 1.6. After the 0.8-second zoom and a further
    /// 1-second delay, touches are unlocked and the callback runs, if one was given.
    /// </summary>
    private void Load(System.Action onLoadComplete)
    {
        TouchLocker.Lock();

        Map.Map map = Map.Map.Instance;
        Game.Main game = Game.Main.Instance;

        Vector2 cellPos = GameQuestsSingleton.Instance.QuestsManager.CurrentPuzzle.DigPosition;
        Vector3 zoomPos = map.Cell2WorldPosition(cellPos.x, cellPos.y);

        float startZoom = Mathf.Lerp(map.mapPanZoom.pinchMin, map.mapPanZoom.pinchMax, 0.3f);

        map.mapPanZoom.ZoomTo(startZoom, zoomPos, 0.8f).OnComplete(() =>
        {
            Tween.Delay(1f, () =>
            {
                TouchLocker.Unlock(false);

                if (onLoadComplete != null)
                {
                    onLoadComplete();
                }
            }).Start();
        }).Start();
    }

    private void PuzzleReward()
    {
        Tutorial.Trigger(Tutorial.Signal.RewardTaken);

        var hash1 = new Hashtable() {
            { GameQuestsSingleton.Instance.QuestsManager.CurrentPuzzle.ID, "read" }
        };

        var hash2 = new Hashtable() {
            { "Puzzle", hash1 }
        };

        Analytics.SendCityAnalytic(Analytics.CityEventCategory.Button, hash2);

        // The manager is told that digging and rewarding are done before CurrentPuzzle is read
        // again. The puzzle used below is therefore whatever the manager reports after that call.
        GameQuestsSingleton.Instance.QuestsManager.CompleteDiggingAndRewarding();
		
        Puzzle puzzle = GameQuestsSingleton.Instance.QuestsManager.CurrentPuzzle;

        // The zoom and cutscene run only for a reward with a building ID other than the one
        // excluded here. Otherwise the comics follow at once.
        if (!string.IsNullOrEmpty(puzzle.Reward.BuildingInfo.Id) && puzzle.Reward.BuildingInfo.Id != "s00recipe01name")
        {
            Vector2 zoomPosition = Vector2.zero;

            // The camera goes either to a fixed reward cell or to an offset from the reward
            // building's cell. If that building is not found, the target stays at the zero vector.
            if (!puzzle.Reward.IsCameraFollowingBuilding)
            {
                zoomPosition = Map.Map.Instance.Cell2WorldPosition(
                    puzzle.Reward.ZoomPosition.x,
                    puzzle.Reward.ZoomPosition.y);
            }
            else
            {
                MapObject building = Map.Map.Instance.MapObjectsController.FindExistingObject(puzzle.Reward.BuildingInfo.Id);
                if (building != null)
                {
                    zoomPosition = Map.Map.Instance.Cell2WorldPosition(
                        building.x + puzzle.Reward.ZoomPosition.x,
                        building.y + puzzle.Reward.ZoomPosition.y);
                }
            }

            Map.Map.Instance.mapPanZoom.ZoomTo(puzzle.Reward.PinchZoom, zoomPosition, puzzle.Reward.ZoomTime);

            // Touches stay locked for ZoomTime, the same length as the zoom. Then the cutscene
            // runs, and the comics come after it.
            TouchLocker.Lock();
            Tween.Delay(puzzle.Reward.ZoomTime, () =>
            {
                TouchLocker.Unlock(false);
                Game.Cutscenes.CutsceneCaller.Run(puzzle.Reward, null, () =>
                {
                    ShowComics();
                });
            }).Start();
        }
        else
        {
            ShowComics();
        }
    }

    /// <summary>
    /// The comics component gets the current puzzle. A puzzle with a cutscene ID opens the comics
    /// window with 0.43 as the Show argument; one without it calls ReadComics directly, without
    /// showing the window.
    /// </summary>
    private void ShowComics()
    {
        WindowAnimationController window = DialogsManager.GetWindowFSMUnityUI("ComicsWindow");

        ComicsWindowUGUI comics = window.GetWindowTransform().GetComponent<ComicsWindowUGUI>();
        comics.Puzzle = GameQuestsSingleton.Instance.QuestsManager.CurrentPuzzle;
        Puzzle puzzle = GameQuestsSingleton.Instance.QuestsManager.CurrentPuzzle;

        if (!string.IsNullOrEmpty(puzzle.CutsceneID))
        {
            window.Show(0.43f);
        }
        else
        {
            comics.ReadComics();
        }
    }

    /// <summary>
    /// This subtracts the displayed count from the maximum; a maximum of 10 with "7" shown gives
    /// "3". It needs OnEnable to have written an integer into _progressText, or int.Parse throws.
    /// </summary>
    public string[] GetTitleParams()
    {
        GameQuestsManager questsManager = GameQuestsSingleton.Instance.QuestsManager;
        int remaining = questsManager.GetMaxQuestPieces() - int.Parse(_progressText.text);
        return new[] { remaining.ToString() };
    }
}
