/*
 * Coordinates the game's guided tutorials. A lazily created singleton adds tutorial behaviours to
 * its own GameObject by type, shows the shared tutorial HUD and records which tutorials the player
 * has finished. There are two independent slots, a modal one and a match-3 one, and both receive
 * taps and signals. The match-3 slot hides the intro bonus icons while it runs, and it releases
 * the HUD and touch lock only when no modal tutorial remains. Played state is kept both in a bool
 * array indexed by the Type value and in the player's saved "tutorials" int array, so Init must
 * run before any lookup or completion.
 */
using System;
using Adapters;
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour
{
    public GameObject tutorialHud;
    public TutorialArrow arrow;
    public TutorialMessage message;
    public Text pressToContinue;
    public Image mask;
    public Image maskFade;

    [Header("For Intro Bonuses Tutorial")]
    public GameObject[] m_IconSpecialTutorial;

    private static Tutorial m_Instance = null;

    //Для модальных туториалов(после выполнения обучения игра будет на паузе)
    public static Tutorials.Base currentTutorial = null;

    //Для туториалов в матче3 (в то время как обучение проходит в матче3 , обучение модальных туториалов пропадает, а при выходе туториала, появляется обратно)
    public static Tutorials.Base currentMatch3Tutorial = null;
    public Type                  _debugTutorial        = Type.None;

    /// <summary>
    /// Indexed directly by the numeric Type value. Init sizes it to 41 so that the largest value,
    /// Match3IntroBonus = 40, fits.
    /// </summary>
    private static bool[] playedTutorials;

    //Флаг для продолжения туториалов без удаления из сцены карт(постоянное добавление в сцену их повышает показатель памяти)
    public static bool dontUnloadNextTexture = false;
    // флаг для бесконечных туториалов, актив в данный момент
    public static bool _isActiveInfinityTutorial;

    /// сигнал нажатия на кнопку
    public enum Signal
    {
        /// <summary>
        /// Button and window events passed to Trigger. The running tutorials read them from their
        /// signal field.
        /// </summary>
        None = 0,

        BuildingStarted,
        Speedup,
        BuildingSelected,
        BuildingUnselected,
        UpgradeWindowOpened,
        Upgrade,
        StoreBuildingsItemFlip,

        Restorate,
        QuestStartDialogStarted,
        QuestTaken,

        QuestsOpened,
        QuestsClosed,

        QuestMatchGame,
        PuzzleQuit,


        QuestFinishDialogStarted,
        QuestCompleted,
        QuestRewardTaken,
        NameEntered,

        LeaderboardsWindowOpened,
        LeaderboardsWindowClosed,
        PuzzleWindowOpened,
        PuzzleWindowClosed,
        PuzzleWindowDigButtonClicked,
        ChestRewardWindowOpened,
        RewardTaken,
        DecorationsStoreWindowOpened,
        DecorationsStoreWindowClosed,
        CoinRewardCollected,
        DustRewardCollected,
        PrestigeRewardCollected,
        ScrollRewardCollected,
        GardenPrizeDropped,

        Match3IntroBonusClicked,

        DailyCompleted,
        TODOWindowOpened,
        TODOWindowClosed,
        CloseStarterPack,
    }

    /// <summary>
    /// Тип обучения
    /// </summary>
    public enum Type
    {
        /// <summary>
        /// These values double as indices into playedTutorials and as saved ids, so existing
        /// numbers must keep their values.
        /// </summary>
        None = 0,
        FirstQuest = 1,
        SecondQuest = 2,
        ThirdQuest = 3,
        FourthQuest = 4,
        Coins = 5,
        FifthQuest = 6,
        EnterName = 7,
        Puzzle = 8,
        Dust = 10,
        Decoration = 11,
        Prestige = 12,
        Watermill = 13,
        Digging = 14,
        Restoration = 15,
        MapIntro = 20,
        MapFlashback = 21,
        FirstQuestNew = 22,
        SecondQuestNew = 23,
        ToDoList = 24,
        DragObject = 25,
        RewardHouses = 26,
        ThirdQuestNew = 27,
        PuzzleCompleted = 28,
        RestoreAllDecoration = 29,
        NewLocationStart = 30,
        DailyBonus = 31,
        StarAlert = 32,

        Match3IntroBonus = 40,
    }

    /// <summary>
    /// Set when a modal tutorial starts and not cleared when it ends. Complete reads it to know
    /// which id to record.
    /// </summary>
    public static Type currentTutorialType { get; private set; }

    /// для матч3
    public static Type currentMatch3TutorialType { get; private set; }


    public static event Action OnTutorialStarted;
    public static event Action OnTutorialEnded;

    public static Tutorial Instance
    {
        get
        {
            if (m_Instance == null)
            {
                // Created on first access as a child of the object at UnityGUI/Canvas/Tutorial.
                // Zeroing both offsets makes its rect match its anchors.
                m_Instance = NGUIUtils.Instantiate<Tutorial>(GameObject.Find("UnityGUI/Canvas/Tutorial").transform, "TutorialPrefab");

                RectTransform t = m_Instance.transform as RectTransform;
                t.offsetMin = Vector2.zero;
                t.offsetMax = Vector2.zero;
            }
            return m_Instance;
        }
    }

    public static void Init()
    {
        // Each saved id is used as an index into this 41-entry array, so saved values must stay
        // within 0..40.
        playedTutorials = new bool[41];
        int[] played = Game.State.player.Get<int[]>("tutorials");
        if (played != null)
        {
            foreach (int tutorial in played)
            {
                playedTutorials[tutorial] = true;
            }
        }
    }

    public static bool IsTutorialActive()
    {
        return currentTutorial != null;
    }

    public static bool IsTutorialActive(Type type)
    {
        // Type.None acts as a wildcard. For example, IsTutorialActive(None) is true if either slot
        // holds any tutorial, while a concrete type must match the type recorded for that slot.
        return (currentTutorial != null && (type == Tutorial.Type.None || currentTutorialType == type))
               || (currentMatch3Tutorial != null && (type == Tutorial.Type.None || currentMatch3TutorialType == type));
    }

    public static bool IsTutorialPlayed(Type type)
    {

        // Before Init, or for None, every type reports as played, which makes StartTutorial refuse
        // to start it.
        if(playedTutorials == null || type == Type.None)
            return true;

        // The modal tutorial that is currently running counts as played, so it cannot be started a
        // second time.
        if (currentTutorial != null && currentTutorialType == type)
            return true;
        
        // Match3IntroBonus is never reported as played, even after completion, so it starts again
        // every time.
        return playedTutorials[(int) type] && !ShouldRestartEverytime(type);
    }

    private static bool ShouldRestartEverytime(Type type)
    {
        bool result = false;
        switch (type)
        {
            case Type.Match3IntroBonus:
                result = true;
                break;

            default:
                result = false;
                break;
        }

        return result;
    }

    // Дебаг
    public static void ResetTutorials()
    {
        // Clears memory and the saved list together. Afterwards any type can be started again.
        Array.Clear(playedTutorials, 0, playedTutorials.Length);
        Game.State.player.Set("tutorials", null);
    }

    public static void ResetTutorial(Type type)
    {
        playedTutorials[(int)type] = false;
        int[] played = Game.State.player.Get<int[]>("tutorials");
        if (played != null)
        {
            // Removes every occurrence of the id, since Complete appends ids without checking for
            // ones already present.
            played = Array.FindAll(played, t => t != (int)type);
            Game.State.player.Set("tutorials", played);
        }
    }
    //<<< Дебаг
    public static void RestartTutorial()
    {
        if (currentTutorial != null)
        {
            Debug.Log("RestartTutorial");
            Type type = currentTutorial.type;
            Debug.Log(type.ToString());
            // The type is read before stopping and resetting, so the same tutorial can be started
            // again once its played mark is removed.
            currentTutorial.ForceStopTutorial();
            ResetTutorial(type);
            // There is no restart while the synchronizer is busy. The played mark is still
            // cleared, so a later StartTutorial call can launch the tutorial.
            if(!Singleton<Game.Main>.Instance.synchronizer.IsSynchronizing)
                StartTutorial(type);
        }
    }

    public static bool StartTutorial(Type type)
    {
        if(_isActiveInfinityTutorial)
        {
            currentTutorial.ForceStopTutorial();
        }

        // Start is refused, returning false, if a modal tutorial is already running, the type is
        // already played, or Game.State.current.isAlien is true.
        if (currentTutorial != null || IsTutorialPlayed(type) || Game.State.current.isAlien)
        {
            return false;
        }
        return Instance.StartTutorialInternal(type);
    }

    public static bool StartInfinityTutorial(Type type)
    {
        // Unlike StartTutorial, this skips the played check, so the same type can run any number
        // of times.
        if (currentTutorial != null || Game.State.current.isAlien)
        {
            return false;
        }
        return Instance.StartTutorialInternal(type);
    }

    [ContextMenu("DebugTutorial")]
    public void DebugTutorial()
    {
        // Runs the type chosen in the inspector and bypasses every start check.
        Instance.StartTutorialInternal(_debugTutorial);
    }

    private bool StartTutorialInternal(Type type)
    {
        // The intro bonus icons are switched on even when the type has no mapped behaviour and the
        // start then fails.
        SpecialTutorial(true);
        Tutorials.Base tutorial = AddTutorialOfType(type);

        if (tutorial != null)
        {
            tutorial.type = type;
            tutorialHud.transform.position = Vector3.zero;
            // The player state is saved before the HUD opens and before the tutorial coroutine
            // runs.
            Game.State.player.Save(false);
            currentTutorial = tutorial;

            // Есть окна, которые могут быть открыты в самом начале, например, новости
            // Уводим сначала их
            DialogAdapter.HideAllWindows();

            Game.State.lockLevelUpWindow = true;
            
            // Stopping tweens on the HUD cancels a 0.5 s delayed hide queued by Complete, which
            // targets tutorialHud. Otherwise that hide could switch the HUD off under the new
            // tutorial.
            Tween.Stop(tutorialHud);
            tutorialHud.SetActive(true);

            currentTutorialType = type;
            // The back-reference is assigned before the coroutine starts, so the tutorial's
            // StartTutorial routine already has it on its first step.
            currentTutorial.tutorial = this;
            
            currentTutorial.StartCoroutine(currentTutorial.StartTutorial());

            if (OnTutorialStarted != null)
            {
                OnTutorialStarted();
            }

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Maps a Type to a behaviour component added to this GameObject. None and DailyBonus have no
    /// case and yield null, which makes both start methods return false.
    /// </summary>
    private Tutorials.Base AddTutorialOfType(Type type)
    {
        Tutorials.Base tutorial = null;
        switch (type)
        {
            case Type.FirstQuest:
                tutorial = gameObject.AddComponent<Tutorials.FirstQuest>();
                break;
            case Type.SecondQuest:
                tutorial = gameObject.AddComponent<Tutorials.SecondQuest>();
                break;
            case Type.ThirdQuest:
                tutorial = gameObject.AddComponent<Tutorials.ThirdQuest>();
                break;
            case Type.FourthQuest:
                tutorial = gameObject.AddComponent<Tutorials.FourthQuest>();
                break;
            case Type.Coins:
                tutorial = gameObject.AddComponent<Tutorials.Coins>();
                break;
            case Type.FifthQuest:
                tutorial = gameObject.AddComponent<Tutorials.FifthQuest>();
                break;
            case Type.EnterName:
                tutorial = gameObject.AddComponent<Tutorials.EnterName>();
                break;
            case Type.Puzzle:
                tutorial = gameObject.AddComponent<Tutorials.Puzzle>();
                break;
            case Type.Dust:
                tutorial = gameObject.AddComponent<Tutorials.Dust>();
                break;
            case Type.Prestige:
                tutorial = gameObject.AddComponent<Tutorials.Prestige>();
                break;
            case Type.Watermill:
                tutorial = gameObject.AddComponent<Tutorials.Watermill>();
                break;
            case Type.Digging:
                tutorial = gameObject.AddComponent<Tutorials.Digging>();
                break;
            case Type.Restoration:
                tutorial = gameObject.AddComponent<Tutorials.Restoration>();
                break;
            case Type.MapIntro:
                tutorial = gameObject.AddComponent<Tutorials.MapIntro>();
                break;
            case Type.MapFlashback:
                tutorial = gameObject.AddComponent<Tutorials.MapFlashback>();
                break;
            case Type.FirstQuestNew:
                tutorial = gameObject.AddComponent<Tutorials.FirstQuestNew>();
                break;
            case Type.SecondQuestNew:
                tutorial = gameObject.AddComponent<Tutorials.SecondQuestNew>();
                break;
            case Type.ToDoList:
                tutorial = gameObject.AddComponent<Tutorials.ToDoList>();
                break;
            case Type.DragObject:
                tutorial = gameObject.AddComponent<Tutorials.DragObject>();
                break;
            case Type.Decoration:
                tutorial = gameObject.AddComponent<Tutorials.Decoration>();
                break;
            case Type.RewardHouses:
                tutorial = gameObject.AddComponent<Tutorials.RewardHouses>();
                break;
            case Type.ThirdQuestNew:
                tutorial = gameObject.AddComponent<Tutorials.ThirdQuestNew>();
                break;
            case Type.PuzzleCompleted:
                tutorial = gameObject.AddComponent<Tutorials.PuzzleCompleted>();
                break;
            case Type.RestoreAllDecoration:
                tutorial = gameObject.AddComponent<Tutorials.RestoreAllDecoration>();
                break;
            case Type.NewLocationStart:
                tutorial = gameObject.AddComponent<Tutorials.NewLocationStart>();
                break;
            case Type.StarAlert:
                tutorial = gameObject.AddComponent<Tutorials.AlertTutorial>();
                break;

            case Type.Match3IntroBonus:
                tutorial = gameObject.AddComponent<Tutorials.Match3IntroBonuses>();
                break;
        }

        return tutorial;
    }

    public static void Trigger(Signal signal)
    {
        if (currentTutorial != null)
        {
            // Signals are written to a single field on each running tutorial, so a newer signal
            // overwrites one that has not been read yet.
            currentTutorial.signal = signal;
        }

        if (currentMatch3Tutorial != null)
        {
            currentMatch3Tutorial.signal = signal;
        }
    }

    public void CancelTutorial()
    {
        // Ends the modal tutorial without marking it as played, so StartTutorial can launch the
        // same type again.
        if (currentTutorial != null)
        {
            Destroy(currentTutorial);
            currentTutorial = null;
            
            // Restores Time.timeScale to Game.Main.timeScale.
            Time.timeScale = Game.Main.timeScale;
            tutorialHud.SetActive(false);

            TouchLocker.Unlock3DTouches();

            Game.State.lockLevelUpWindow = false;

            if (OnTutorialEnded != null)
            {
                OnTutorialEnded();
            }
        }
    }

    public void Complete()
    {
        if (currentTutorial != null)
        {
            Destroy(currentTutorial);
            currentTutorial = null;
            
            Time.timeScale = Game.Main.timeScale;
            // With dontUnloadNextTexture set, the HUD goes off immediately instead of after a 0.5
            // s delay.
            if (!dontUnloadNextTexture)
            {
                Tween.Delay(0.5f, () => tutorialHud.SetActive(false))
                    .Target(tutorialHud)
                    .Start();
            }
            else
            {
                tutorialHud.SetActive(false);
            }

            // Records the finished type in memory and appends it to the saved list. For example,
            // saved [1, 5] plus FirstQuestNew gives [1, 5, 22].
            playedTutorials[(int) currentTutorialType] = true;
            int[] played = Game.State.player.Get<int[]>("tutorials");
            if (played == null || played.Length == 0)
            {
                played = new int[] {(int) currentTutorialType};
            }
            else
            {
                Array.Resize(ref played, played.Length + 1);
                played[played.Length-1] = (int) currentTutorialType;
            }

            TouchLocker.Unlock3DTouches();

            Game.State.lockLevelUpWindow = false;

            if (OnTutorialEnded != null)
            {
                OnTutorialEnded();
            }

            // The saved list is written only after the OnTutorialEnded handlers have run.
            Game.State.player.Set("tutorials", played);
        }
    }

    public void Tap()
    {
        if (currentTutorial != null)
        {
            // When both slots hold a tutorial, both receive the tap.
            currentTutorial.Tap();
        }
        if (currentMatch3Tutorial != null)
        {
            currentMatch3Tutorial.Tap();
        }
    }


    public void SpecialTutorial(bool enable)
    {
        for (var i = 0; i < m_IconSpecialTutorial.Length; i++)
        {
            m_IconSpecialTutorial[i].SetActive(enable);
        }
    }

    ////// DEBUG
    public static void CompleteAllTutorials()
    {
        System.Collections.Generic.List<int> tutorialsArray = new System.Collections.Generic.List<int>();

        // Collects every Type value, None included, and replaces the saved list with all of them.
        Array array = Enum.GetValues(typeof(Type));
        foreach (var element in array)
        {
            tutorialsArray.Add((int)element);

        }

        for (int i = 0; i < tutorialsArray.Count; ++i)
        {
            playedTutorials[tutorialsArray[i]] = true;
        }

        Game.State.player.Set("tutorials", tutorialsArray.ToArray());
    }

    public static void CompleteSomeTutorials(params Tutorial.Type[] tutorialTypesArray)
    {
        System.Collections.Generic.List<int> tutorialsArray = new System.Collections.Generic.List<int>();

        foreach (var element in tutorialTypesArray)
        {
            tutorialsArray.Add((int)element);
        }

        for (int i = 0; i < tutorialsArray.Count; ++i)
        {
            playedTutorials[tutorialsArray[i]] = true;
        }

        // Replaces the saved list with only the given types. Flags already set in memory for other
        // types stay set until the next Init.
        Game.State.player.Set("tutorials", tutorialsArray.ToArray());
    }
    ////// DEBUG


    public static void LaunchTutorialsOnTownLoad()
    {
        Tutorials.TutorialOnTownLoadLauncher.TryToLaunchTutorials();
    }

    public static bool StartMatch3Tutorial(Type type)
    {
        // Only the match-3 slot is checked. Played state, alien state and a running modal tutorial
        // do not block a match-3 tutorial.
        if (currentMatch3Tutorial != null)
        {
            return false;
        }

        return Instance.StartMatch3TutorialInternal(type);
    }

    private bool StartMatch3TutorialInternal(Type type)
    {
        // Hides the intro bonus icons while this runs. CancelMatch3Tutorial and CompleteInMatch3
        // switch them back on.
        SpecialTutorial(false);

        Tutorials.Base tutorial = AddTutorialOfType(type);

        if (tutorial != null)
        {
            tutorial.type = type;
            tutorialHud.transform.position = Vector3.zero;
            Game.State.player.Save(false);
            // Same setup as the modal path, but stored in the match-3 slot and its own type field.
            currentMatch3Tutorial = tutorial;

            // Есть окна, которые могут быть открыты в самом начале, например, новости
            // Уводим сначала их
            DialogAdapter.HideAllWindows();

            Game.State.lockLevelUpWindow = true;

            Tween.Stop(tutorialHud);
            tutorialHud.SetActive(true);

            currentMatch3TutorialType = type;
            currentMatch3Tutorial.tutorial = this;

            currentMatch3Tutorial.StartCoroutine(currentMatch3Tutorial.StartTutorial());

            if (OnTutorialStarted != null)
            {
                OnTutorialStarted();
            }

            return true;
        }
        else
        {
            return false;
        }
    }

    public void CancelMatch3Tutorial()
    {
        // Ends the match-3 tutorial without recording it as played.
        if (currentMatch3Tutorial != null)
        {
            Destroy(currentMatch3Tutorial);
            currentMatch3Tutorial = null;
            
            Time.timeScale = Game.Main.timeScale;
            SpecialTutorial(true);
            // The HUD, 3D touches and level-up window lock stay as they are while a modal tutorial
            // still shares them.
            if (currentTutorial == null)
            {
                tutorialHud.SetActive(false);

                TouchLocker.Unlock3DTouches();

                Game.State.lockLevelUpWindow = false;
            }

            if (OnTutorialEnded != null)
            {
                OnTutorialEnded();
            }
        }
    }

    public void CompleteInMatch3()
    {
        // Unlike Complete, this does not mark the type as played or change the saved list.
        if (currentMatch3Tutorial != null)
        {

            Destroy(currentMatch3Tutorial);
            currentMatch3Tutorial = null;
            Time.timeScale = Game.Main.timeScale;
            SpecialTutorial(true);
            // As in CancelMatch3Tutorial, the shared HUD is hidden only when no modal tutorial is
            // running.
            if (currentTutorial == null)
            {
                if (!dontUnloadNextTexture)
                {
                    Tween.Delay(0.5f, () => tutorialHud.SetActive(false))
                        .Target(tutorialHud)
                        .Start();
                }
                else
                {
                    tutorialHud.SetActive(false);
                }

                TouchLocker.Unlock3DTouches();

                Game.State.lockLevelUpWindow = false;
            }

            if (OnTutorialEnded != null)
            {
                OnTutorialEnded();
            }
        }
    }
}
