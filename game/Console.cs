/*
 * Builds an in-game debug console: a full-screen panel with one button per developer command, plus
 * a pop-up list for commands that need a choice, such as a tutorial key or a saved level file.
 * Create instantiates the console prefab once and keeps it in static state. OnEnable then builds
 * the command list in IntroduceActions and turns each entry into a button whose clicks reach a
 * shared ConsoleCommands instance. While the console is open, time is paused and every UICamera is
 * disabled. Closing restores both, destroys the console and asks CustomDebug to create another.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using System.IO;
using System.Linq;

using Game;
using Game.Debugging;
using Server;

/// <summary>
/// Singleton MonoBehaviour driving the console UI; holds the command list, the objects spawned for
/// the open pop-up list and the UICamera snapshot taken while open.
/// </summary>
public class Console : Singleton<Console>
{
    /// <summary>
    /// Read only when IntroduceActions runs, where it decides whether the SaveToServer button is
    /// interactable, so changing it later has no effect until the console is enabled again.
    /// </summary>
    [Header("Save current player state to server")]
    public bool SaveStateToServer = false;

    /// <summary>
    /// One choice in a command's pop-up list: the label shown on its button and the event invoked
    /// when that button is clicked.
    /// </summary>
    [System.Serializable]
    public class Parameter
    {
        public string name;
        public Button.ButtonClickedEvent action;
    }

    /// <summary>
    /// Only custom changes a button's look: OnEnable applies _Color to the button Image when
    /// _setColorType is custom and otherwise leaves the prefab color.
    /// </summary>
    public enum ButtonColor
    {
        none,
        custom
    }

    /// <summary>
    /// One console command. With no parameters, its button invokes action and then closes the
    /// console. With parameters, the click opens a list with one button per parameter. If
    /// otherParametrs is also non-empty, each row gets a second button from the same index of
    /// otherParametrs, so the two arrays must be the same length.
    /// </summary>
    [System.Serializable]
    public class Action
    {
        public string name;
        /// <summary>
        /// When true, OnEnable adds an empty spacer object right after this command's button.
        /// </summary>
        public bool addEmptySpace = false;
        /// <summary>
        /// Copied to the button's interactable flag; false still shows the button but ignores
        /// clicks.
        /// </summary>
        public bool active = true;

        public Parameter[] parameters;
        public Parameter[] otherParametrs;
        /// <summary>
        /// Used only when parameters is null or empty; OnEnable assigns this event object itself as
        /// the button's onClick.
        /// </summary>
        public Button.ButtonClickedEvent action;

        public ButtonColor _setColorType;
        public Color _Color;
    }

    /// <summary>
    /// Container that receives the command buttons; its active state is what ToggleConsole flips to
    /// open or close the console.
    /// </summary>
    public GameObject buttons;
    public GameObject buttonPrefab;

    public GameObject parametersScrollView;
    public GameObject parametersGameObject;
    /// <summary>
    /// Template for list buttons. Its anchored y is the starting point of the single-column layout,
    /// and OnEnable adds a listener to this object's own Button that closes the list.
    /// </summary>
    public GameObject parametersButtonPrefab;

    /// <summary>
    /// Row container instantiated once per row when a command has both parameters and
    /// otherParametrs; both buttons of the row are parented to it.
    /// </summary>
    public GameObject manyObjectParams;

    /// <summary>
    /// Toggled together with buttons in ToggleConsole; the two must start in the same active state
    /// to stay in step.
    /// </summary>
    public GameObject background;

    public GameObject emptySpacePrefab;

    [SerializeField, Tooltip("Root for create debug info")]
    private Transform _rootForTextInfo;

    [SerializeField, Tooltip("Prefab for create text info")]
    private Text _textInfoPrefab;

    /// <summary>
    /// Snapshot of UICamera.list taken when the console opens, so exactly the cameras disabled then
    /// are re-enabled on close; null while closed.
    /// </summary>
    private UICamera[] nguiCameras;

    /// <summary>
    /// Rebuilt from scratch by IntroduceActions on every OnEnable; the order here is the order of
    /// the buttons in the console.
    /// </summary>
    private List<Action> actions;

    /// <summary>
    /// Objects spawned for the open pop-up list, destroyed and set back to null when the list
    /// closes; ManyObjects is only filled for two-button rows.
    /// </summary>
    GameObject[] parametersButtons = null;
    GameObject[] ManyObjects = null;

    /// <summary>
    /// Current console object; while it is non-null, Create returns at once, so a second console is
    /// only built after ReLoadConsole clears it.
    /// </summary>
    [SerializeField]
    static GameObject m_Console;

    /// <summary>
    /// Shared target of every command button. Most lambdas read this field at click time. The
    /// method-group arguments CopyLastLevelHistory, LoadLevel, DeleteLevel and LoadLevelFromServer
    /// bind to the instance present while IntroduceActions runs.
    /// </summary>
    static ConsoleCommands m_Commands;

    /// <summary>
    /// Destroys this console and clears both statics before asking CustomDebug to create a console
    /// again; clearing m_Console is what lets Create run again instead of returning early. Unity
    /// defers Destroy to the end of the frame, so callers such as ToggleConsole keep running after
    /// this returns.
    /// </summary>
    void ReLoadConsole()
    {
        Destroy(gameObject);
        m_Console = null;
        m_Commands = null;
        CustomDebug.Instance.CreateConsole();
    }

    /// <summary>
    /// Instantiates the Console prefab from Resources under parent and stretches it over the whole
    /// parent. m_Commands is set before Instantiate because an active prefab runs OnEnable during
    /// Instantiate, and IntroduceActions dereferences m_Commands at once when it builds
    /// method-group delegates.
    /// </summary>
    public static void Create(Transform parent)
    {
        if (m_Console != null)
            return;

        m_Commands = new ConsoleCommands();
        GameObject console = Instantiate(UnityEngine.Resources.Load<GameObject>("Prefabs/Console"));
        RectTransform newConsole = console.GetComponent<RectTransform>();
        newConsole.SetParent(parent);
        // SetParent keeps the world transform by default, which can change localScale; resetting
        // scale to one, anchors to 0..1 and offsets to zero makes the panel fill parent exactly.
        newConsole.localScale = Vector3.one;
        newConsole.anchorMin = Vector2.zero;
        newConsole.anchorMax = Vector2.one;
        newConsole.offsetMax = Vector2.zero;
        newConsole.offsetMin = Vector2.zero;
        newConsole.pivot = new Vector2(0, 1);
        m_Console = console;
    }

    // Добавление команд
    private void IntroduceActions()
    {
        // A new list on each call, so enabling the console again does not duplicate entries.
        actions = new List<Action>();

        // Each no-parameter command gets its own ButtonClickedEvent because OnEnable hands that
        // object to the button and appends ToggleConsole to it; sharing one event between commands
        // would make a single click run all of them.
        Button.ButtonClickedEvent callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.CallPushNotification());
        actions.Add(new Action { name = "Call push notification", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback});

		callback = new Button.ButtonClickedEvent();
		callback.AddListener(() => m_Commands.ClearPushSettings());
		actions.Add(new Action { name = "Push Settings Window", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback});

		callback = new Button.ButtonClickedEvent();
		callback.AddListener(() => m_Commands.ClearPushSettings(true));
		actions.Add(new Action { name = "Clear push settings", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback});
        
        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.FillResources());
        actions.Add(new Action { name = "Fill Resources", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback});

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.EmptyResources());
        actions.Add(new Action { name = "Empty Resources", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback});

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.EmptyMatch3Resources());
        actions.Add(new Action {name = "Empty Match3 Resources", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback});

        callback = new Button.ButtonClickedEvent();
		callback.AddListener(() => m_Commands.FillEnergy());
		actions.Add(new Action { name = "Fill Energy", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback});

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.CompleteFinisher());
        actions.Add(new Action { name = "Complete Finiseher", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.ResetFinisher());
        actions.Add(new Action { name = "Reset Finiseher", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.CompleteEvents());
        actions.Add(new Action { name = "Complete Events", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.ResetEvents());
        actions.Add(new Action { name = "Reset Events", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.AddStars());
        actions.Add(new Action { name = "Add Stars", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.InfinityEnergy());
        actions.Add(new Action { name = "∞ Infinity Energy", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.ClearQuestCache());
        actions.Add(new Action { name = "Clear Quest Config", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.SkipTutorial());
        actions.Add(new Action { name = "Skip Tutorial", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });

        // Each tutorial key gets its own event whose listener passes that key to ResetTutorial,
        // and the matching list label uses the same string, e.g. the FirstQuest button calls
        // ResetTutorial("FirstQuest").
        Button.ButtonClickedEvent[] lst = new Button.ButtonClickedEvent[22];
        lst[0] = new Button.ButtonClickedEvent();
        lst[0].AddListener(() => m_Commands.ResetTutorial("all"));
        lst[1] = new Button.ButtonClickedEvent();
        lst[1].AddListener(() => m_Commands.ResetTutorial("FirstQuest"));
        lst[2] = new Button.ButtonClickedEvent();
        lst[2].AddListener(() => m_Commands.ResetTutorial("SecondQuest"));
        lst[3] = new Button.ButtonClickedEvent();
        lst[3].AddListener(() => m_Commands.ResetTutorial("ThirdQuest"));
        lst[4] = new Button.ButtonClickedEvent();
        lst[4].AddListener(() => m_Commands.ResetTutorial("FourthQuest"));
        lst[5] = new Button.ButtonClickedEvent();
        lst[5].AddListener(() => m_Commands.ResetTutorial("Coins"));
        lst[6] = new Button.ButtonClickedEvent();
        lst[6].AddListener(() => m_Commands.ResetTutorial("FifthQuest"));
        lst[7] = new Button.ButtonClickedEvent();
        lst[7].AddListener(() => m_Commands.ResetTutorial("EnterName"));
        lst[8] = new Button.ButtonClickedEvent();
        lst[8].AddListener(() => m_Commands.ResetTutorial("Puzzle"));
        lst[9] = new Button.ButtonClickedEvent();
        lst[9].AddListener(() => m_Commands.ResetTutorial("GoddessHide"));
        lst[10] = new Button.ButtonClickedEvent();
        lst[10].AddListener(() => m_Commands.ResetTutorial("Dust"));
        lst[11] = new Button.ButtonClickedEvent();
        lst[11].AddListener(() => m_Commands.ResetTutorial("Prestige"));
        // action is null and parameters has twelve entries, so OnEnable gives this command a
        // single-column pop-up list instead of a direct call.
        actions.Add(new Action { name = "Reset Tutorial", active = true, addEmptySpace = false, parameters = new Parameter[] { new Parameter { name = "all", action = lst[0] },  new Parameter { name = "FirstQuest", action = lst[1] }, new Parameter { name = "SecondQuest", action = lst[2] }, new Parameter { name = "ThirdQuest", action = lst[3] }, new Parameter { name = "FourthQuest", action = lst[4] }, new Parameter { name = "Coins", action = lst[5] }, new Parameter { name = "FifthQuest", action = lst[6] }, new Parameter { name = "EnterName", action = lst[7] }, new Parameter { name = "Puzzle", action = lst[8] }, new Parameter { name = "GoddessHide", action = lst[9] }, new Parameter { name = "Dust", action = lst[10] }, new Parameter { name = "Prestige", action = lst[11] } }, action = null });

		callback = new Button.ButtonClickedEvent();
		callback.AddListener(() => m_Commands.Add1000Coins());
		actions.Add(new Action { name = "+1000 Coins", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });
			   
        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.Upgrade());
        actions.Add(new Action { name = "Upgrade Selected", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.FindObjectInHierarchy());
        actions.Add(new Action { name = "Select object in Hierarchy", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.Downgrade());
        actions.Add(new Action { name = "Downgrade Selected", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.SetUpgradeTimeTo30Seconds());
        actions.Add(new Action { name = "Set Upgrade Time To 30 Seconds", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.Remove());
        actions.Add(new Action { name = "Remove Selected", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.Finish());
        actions.Add(new Action { name = "Finish Now", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.ResetFriendsTimers());
        actions.Add(new Action { name = "Reset Friends Timers", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.UpdateTownByDefaultState());
        actions.Add(new Action { name = "Update unplayed locations", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.Reset());
        // Drawn black through the custom color type, as are Task End, Load, Save, SaveToServer and
        // LoadLevelFromServer.
        actions.Add(new Action { name = "Reset Game", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback, _setColorType = ButtonColor.custom, _Color = Color.black });

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.OpenAllLocations());
        actions.Add(new Action { name = "Open all locations", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.ToggleCoordinatesIndication());
        actions.Add(new Action { name = "Toggle coordinates indication", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.ToggleCoordinatesCursor());
        actions.Add(new Action { name = "Toggle coordinates cursor", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.RemoveConsole());
        actions.Add(new Action { name = "Remove Console", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });

        callback = new Button.ButtonClickedEvent();
		callback.AddListener(() => m_Commands.RestartGame());
		actions.Add(new Action { name = "Restart", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });

        callback = new Button.ButtonClickedEvent();
		callback.AddListener(() => m_Commands.TaskEnd());
		actions.Add(new Action { name = "Task End", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback, _setColorType = ButtonColor.custom, _Color = Color.black });

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.ShowCutscene());
        actions.Add(new Action { name = "Show Cutscene", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.CompleteQuestTasks());
        actions.Add(new Action { name = "Complete Quest Tasks", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.PlayMeeting());
        actions.Add(new Action { name = "Play Meeting", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });

		callback = new Button.ButtonClickedEvent();
		callback.AddListener(() => m_Commands.ClearAds());
		actions.Add(new Action { name = "Clear Ads", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.ClearStarterPack());
        actions.Add(new Action { name = "Clear starterPack", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.ResetDailyBonus());
        // _Color is set but _setColorType stays none, so OnEnable does not apply it and the button
        // keeps the prefab color.
        actions.Add(new Action { name = "Clear Daily bonus", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback, _Color = Color.black});

        callback = new Button.ButtonClickedEvent();
        // Like every no-parameter command, this also closes the console after toggling the log
        // panel, because OnEnable appends ToggleConsole to the event.
        callback.AddListener(() => ActiveLogPanel());
        actions.Add(new Action { name = "Log Panel", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback});

        callback = new Button.ButtonClickedEvent();
        // A method group instead of a lambda: the delegate is bound to the current m_Commands
        // right here, so m_Commands must already be set when this runs.
        callback.AddListener(m_Commands.CopyLastLevelHistory);
        actions.Add(new Action { name = "Copy Level History", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback });

        // Load lists each saved *.txt file with a Delete button beside it; LoadPanelButton fills
        // its arrays and adds the entry only when at least one file exists.
        Action u = new Action { name = "Load", active = true, addEmptySpace = false, _setColorType = ButtonColor.custom, _Color = Color.black };

        // files holds full paths and filesName the bare names at the same index. For a folder
        // holding /data/a.txt, the button reads a.txt and calls LoadLevel("a.txt"), while its
        // Delete button calls DeleteLevel("/data/a.txt").
        string[] files = Directory.GetFiles(Prefs.CreateFolder(), "*.txt");
        int lenght = files.Length;
        string[] filesName = files.Select(Path.GetFileName).ToArray();

        // One load event and one delete event per file, index-aligned with files and with the two
        // parameter arrays sized below.
        Button.ButtonClickedEvent[] LoadMainEvents = new Button.ButtonClickedEvent[lenght];
        Button.ButtonClickedEvent[] LoadOthreEvents = new Button.ButtonClickedEvent[lenght];

        u.parameters = new Parameter[lenght];
        u.otherParametrs = new Parameter[lenght];

        LoadPanelButton(lenght, LoadMainEvents, filesName, LoadOthreEvents, files, u, m_Commands.LoadLevel, m_Commands.DeleteLevel);

        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() => m_Commands.SaveLevel());
        actions.Add(new Action { name = "Save", active = true, addEmptySpace = false, parameters = new Parameter[0], action = callback, _setColorType = ButtonColor.custom, _Color = Color.black });
        
        // Opens the save panel instead of saving directly; the button is interactable only if
        // SaveStateToServer was true when this list was built.
        callback = new Button.ButtonClickedEvent();
        callback.AddListener(() =>
        {
            SavePanel.Instance.ActivatePanel(true);
        });

        actions.Add(new Action { name = "SaveToServer", active = SaveStateToServer, addEmptySpace = false, parameters = new Parameter[0], action = callback, _setColorType = ButtonColor.custom, _Color = Color.black });

        // Server level names serve both as the button labels and as the arguments passed to
        // LoadLevelFromServer.
        ServerLoadLevelController provider = ServerIO.Instance.ServerLoadLevelController;
        string[] serverFiles = provider.GetLevelsName();

        // With no server levels the method ends here, so no LoadLevelFromServer entry is added; as
        // this is the last step, no other entries are skipped.
        if (serverFiles.Length == 0)
            return;

        Action u2 = new Action { name = "LoadLevelFromServer", active = true, addEmptySpace = false, _setColorType = ButtonColor.custom, _Color = Color.black };
        int length = serverFiles.Length;
        u2.parameters = new Parameter[length];

        Button.ButtonClickedEvent[] LoadMainEvents2 = new Button.ButtonClickedEvent[length];
        // Passing null delete callbacks leaves otherParametrs null, so this command opens a
        // single-column list with no Delete buttons.
        LoadPanelButton(length, LoadMainEvents2, serverFiles, null, serverFiles, u2, m_Commands.LoadLevelFromServer, null);
    }

    /// <summary>
    /// Fills action.parameters, and action.otherParametrs when LoadOtherEvents is given, with one
    /// entry per name. It adds action to the list only when length is non-zero. The caller must
    /// size the event and parameter arrays to length; load receives filesName[i] while other
    /// receives files[i].
    /// </summary>
    void LoadPanelButton(int length, Button.ButtonClickedEvent[] LoadMainEvents, string[] filesName, Button.ButtonClickedEvent[] LoadOtherEvents, string[] files, Action action, System.Action<string> load, System.Action<string> other)
    {
        // load
        for (int i = 0; i < length; i++)
        {
            LoadMainEvents[i] = new Button.ButtonClickedEvent();
            // Copied into a per-iteration local so each listener keeps its own name; reading
            // filesName[i] inside the lambda would see i after the loop, when it equals length.
            string Name = filesName[i];
            LoadMainEvents[i].AddListener(() => load(Name));

            action.parameters[i] = new Parameter { name = filesName[i], action = LoadMainEvents[i] };
            if (LoadOtherEvents != null)
            {
                LoadOtherEvents[i] = new Button.ButtonClickedEvent();
                // The same per-iteration copy for the delete argument, which is the full path
                // rather than the displayed name.
                string otherAction = files[i];
                LoadOtherEvents[i].AddListener(() => other(otherAction));

                action.otherParametrs[i] = new Parameter { name = "Delete", action = LoadOtherEvents[i] };
            }

            // Cleared so OnEnable never wires a direct click; this command always opens its list.
            action.action = null;
        }

        if (length != 0)
        {
            actions.Add(action);
        }
    }

    /// <summary>
    /// Builds the command list, then creates one console button per named entry and picks its
    /// behaviour. A command with no parameters is called directly; one with only parameters gets a
    /// single-column list; one whose otherParametrs is also non-empty gets two-button rows. Entries
    /// that are null or have an empty name produce no button.
    /// </summary>
    void OnEnable()
    {
        IntroduceActions();

        for (int i = 0; i < actions.Count; ++i)
        {
            Action action = actions[i];
            if (action == null || string.IsNullOrEmpty(action.name))
                continue;

            GameObject button = Instantiate(buttonPrefab);
            Button b = button.GetComponent<Button>();
            if (action.parameters == null || action.parameters.Length == 0)
            {
                // Assigns the command's own event object, so ToggleConsole is appended to it;
                // listeners run in the order added, so the command runs first, while time is still
                // paused, and then the console closes.
                b.onClick = action.action;
                b.onClick.AddListener(ToggleConsole);
            }
            else if (action.otherParametrs == null || action.otherParametrs.Length == 0)
            {
                InitParametersButton(action, b);
            }
            else
            {
                InitOtherParametersButton(action, b);
            }

            b.interactable = action.active;
            // The button prefab needs a child named Text carrying a Text component; otherwise Find
            // or GetComponent yields null and this line throws.
            button.transform.Find("Text").GetComponent<Text>().text = action.name;

            Image i1 = button.GetComponent<Image>();
            if (i1 != null && action._setColorType == ButtonColor.custom)
                i1.color = action._Color;

            button.gameObject.SetActive(true);

            RectTransform newButton = (RectTransform)button.transform;
            // SetParent appends the button as the last child, so buttons follow the order of
            // actions, each spacer directly after its command.
            newButton.SetParent(buttons.transform);

            if (action.addEmptySpace)
            {
                GameObject emptySpace = Instantiate(emptySpacePrefab);
                emptySpace.transform.SetParent(buttons.transform);
                emptySpace.SetActive(true);
            }
        }

        // Hides the list and destroys everything spawned for it, then resets both arrays to null
        // so the next list starts clean.
        parametersButtonPrefab.GetComponent<Button>().onClick.AddListener(() =>
        {
            parametersGameObject.SetActive(false);
            if (parametersButtons != null)
            {
                foreach (var t in parametersButtons)
                {
                    Destroy(t);
                }
            }

            if (ManyObjects != null)
            {
                foreach (var t in ManyObjects)
                {
                    Destroy(t);
                }
            }

            ManyObjects = null;
            parametersButtons = null;
        });
    }

    /// <summary>
    /// On click, opens the list and lays out one button per parameter in a column starting 80 units
    /// below the template, each 34 units tall on a 36-unit step. The (int) cast truncates toward
    /// zero. With the template at y = -20, the first button spans -100 to -66 and the second -136
    /// to -102.
    /// </summary>
    void InitParametersButton(Action action, Button button)
    {
        button.onClick.AddListener(() =>
        {
            parametersGameObject.SetActive(true);
            // A fresh array per click; CreateButton stores each button at its index so the close
            // listeners can destroy them.
            parametersButtons = new GameObject[action.parameters.Length];
            var y = (int)parametersButtonPrefab.transform.GetComponent<RectTransform>().anchoredPosition.y - 80;
            for (int i = 0; i < action.parameters.Length; i++)
            {
                CreateButton(action, action.parameters[i], i, y - i * 36);
            }
        });
    }

    /// <summary>
    /// On click, builds one row per parameter from manyObjectParams, with the parameter's button
    /// first and the otherParametrs button at the same index second. Both CreateButton calls write
    /// slot i of parametersButtons, so it ends up holding the second button. ManyObjects holds the
    /// row, and destroying the row also removes both buttons inside it.
    /// </summary>
    void InitOtherParametersButton(Action action, Button button)
    {
        button.onClick.AddListener(() =>
        {
            parametersGameObject.SetActive(true);
            parametersButtons = new GameObject[action.parameters.Length];
            ManyObjects = new GameObject[action.parameters.Length];
            for (int i = 0; i < action.parameters.Length; i++)
            {
                var many = Instantiate(manyObjectParams);

                CreateButton(action, action.parameters[i], i, many.transform);
                CreateButton(action, action.otherParametrs[i], i, many.transform);
            }
        });
    }

    /// <summary>
    /// Places one list button directly in the scroll view at height y, inset 100 units from the
    /// left and right anchors, and wires it through InitParameterButton; count is its slot in
    /// parametersButtons, which must already be sized to hold it.
    /// </summary>
    void CreateButton(Action action, Parameter p, int count, int y)
    {
        GameObject button = Instantiate(parametersButtonPrefab);
        Button b = button.GetComponent<Button>();

        button.transform.Find("Text").GetComponent<Text>().text = p.name;
        parametersButtons[count] = button;
        RectTransform newButton = (RectTransform)button.transform;
        newButton.SetParent(parametersScrollView.transform, true);
        newButton.localScale = Vector3.one;
        newButton.offsetMin = new Vector2(100, y);
        newButton.offsetMax = new Vector2(-100, y + 34);
        button.gameObject.SetActive(true);

        y -= 36;
        InitParameterButton(action, b, p);
    }

    /// <summary>
    /// Row variant: moves the row into the scroll view and puts the button inside it. No offsets
    /// are set here, so placement comes from the row and the button's own RectTransform. The row is
    /// recorded in ManyObjects at count, so that array must be allocated first.
    /// </summary>
    void CreateButton(Action action, Parameter p, int count, Transform parent)
    {
        GameObject button = Instantiate(parametersButtonPrefab);
        Button b = button.GetComponent<Button>();

        button.transform.Find("Text").GetComponent<Text>().text = p.name;
        parametersButtons[count] = button;
        ManyObjects[count] = parent.gameObject;

        RectTransform rectParent = (RectTransform)parent.transform;
        // Runs once for each button of a row; the second call sets the same parent and scale
        // again.
        rectParent.SetParent(parametersScrollView.transform, true);
        rectParent.localScale = Vector3.one;

        RectTransform newButton = (RectTransform)button.transform;
        newButton.SetParent(parent.transform, true);
        newButton.localScale = Vector3.one;
        button.gameObject.SetActive(true);

        InitParameterButton(action, b, p);
    }

    /// <summary>
    /// On click, it hides the list, destroys rows and buttons, clears the arrays, closes the
    /// console through ToggleConsole, and only then invokes the parameter's event. The chosen
    /// command therefore runs after Time.timeScale and the UICameras are restored. ToggleConsole
    /// also destroys this console, but the destroy is deferred, so the invoke still runs.
    /// </summary>
    void InitParameterButton(Action action, Button button, Parameter parameter)
    {
        button.onClick.AddListener(() =>
        {
            parametersGameObject.SetActive(false);

            if (ManyObjects != null)
            {
                foreach (var t in ManyObjects)
                {
                    Destroy(t);
                }
            }

            if (parametersButtons != null)
            {
                foreach (var t in parametersButtons)
                {
                    Destroy(t);
                }
            }

            parametersButtons = null;
            ManyObjects = null;
            ToggleConsole();

            parameter.action.Invoke();
        });
    }

    /// <summary>
    /// Flips the command buttons and the background, adds status texts under _rootForTextInfo, then
    /// pauses or restores depending on the new state of buttons. Opening sets Time.timeScale to 0
    /// and disables every UICamera; closing recreates the console through ReLoadConsole, returns
    /// time to Main.timeScale and re-enables the cameras saved at open.
    /// </summary>
    public void ToggleConsole()
    {
        buttons.gameObject.SetActive(!buttons.gameObject.activeSelf);
        background.SetActive(!background.gameObject.activeSelf);

        // Each status line is a new copy of _textInfoPrefab placed under _rootForTextInfo.
        Text versionData = Instantiate(_textInfoPrefab, _rootForTextInfo);
        versionData.text = string.Format("Game State ID: {0}", Game.State.player.gameId);

        Text serverUrl = Instantiate(_textInfoPrefab, _rootForTextInfo);
        serverUrl.text = string.Format("Server URL: {0}", Server.ServerConfig.Address("http://game-server.example:2017/"));

        Text serverAccessKey = Instantiate(_textInfoPrefab, _rootForTextInfo);
        serverAccessKey.text = string.Format("Server Access Key: {0}", "YOUR_SERVER_ACCESS_KEY");

        Text socialMobile = Instantiate(_textInfoPrefab, _rootForTextInfo);
        socialMobile.text = string.Format("Social Platform: {0}", Singleton<Main>.Instance.m_SocialPlatform);

        Text abTestDate = Instantiate(_textInfoPrefab, _rootForTextInfo);
        abTestDate.text = string.Format("AB Test Name: {0}", ABTestingData.Instance.AbTestName);

        Text abTestID = Instantiate(_textInfoPrefab, _rootForTextInfo);
        abTestID.text = string.Format("AB Test ID: {0}", ABTestingData.Instance.AbTestId);

        Text deviceYearClass = Instantiate(_textInfoPrefab, _rootForTextInfo);
        deviceYearClass.text = string.Format("Device Year Class: {0}", Adapters.DeviceAdapter.DeviceYearClass());

        Text isLowDevice = Instantiate(_textInfoPrefab, _rootForTextInfo);
        isLowDevice.text = string.Format("Is Low Device?: {0}", Adapters.DeviceAdapter.IsLowDevice());

        Text pushConfi = Instantiate(_textInfoPrefab, _rootForTextInfo);
        pushConfi.text = string.Format("Is On Local Push: {0}, Is offed push controller: {1}", Game.State.player.GamePush.IsSettingsOn, LocalPushNotificationController.Instance.isOffLocalNotifications);

        Text pushSettings = Instantiate(_textInfoPrefab, _rootForTextInfo);
        // The four flags in order: life, resource, event and gift push settings.
        pushSettings.text = string.Format("Pushes: L {0} | R {1} | E {2} | G {3}", Game.State.player.GamePush.IsLifePushOn, Game.State.player.GamePush.IsResourcePushOn, Game.State.player.GamePush.IsEventPushOn,
            Game.State.player.GamePush.IsGiftPushOn);

        // Checked after the flip above, so true means the console has just opened.
        if (buttons.gameObject.activeSelf)
        {
            Time.timeScale = 0f;

            TouchLocker.Instance.InitializeCameras();

            // Copied into an array rather than kept as a reference to UICamera.list, so the
            // cameras re-enabled on close are exactly those disabled here even if the live list
            // changes meanwhile.
            nguiCameras = new UICamera[UICamera.list.Count];
            for (int i = 0; i < nguiCameras.Length; i++)
                nguiCameras[i] = UICamera.list[i];

            foreach (var cam in nguiCameras)
                cam.enabled = false;
        }
        else
        {
            // Runs before the restores below; since Destroy is deferred, this object's fields such
            // as nguiCameras stay usable for the rest of the method.
            ReLoadConsole();
            Time.timeScale = Main.timeScale;

            // The null check covers a close with no matching open, when no snapshot was taken.
            if (nguiCameras != null)
                foreach (var cam in nguiCameras)
                    cam.enabled = true;

            nguiCameras = null;
        }
    }

    /// <summary>
    /// Shows or hides CustomDebug's log text area by inverting its current active state.
    /// </summary>
    public void ActiveLogPanel()
    {
        CustomDebug.Instance.m_textAreaScroll.gameObject.SetActive(!CustomDebug.Instance.m_textAreaScroll.gameObject.activeSelf);
    }

    #region Log
    private string[] logData = new string[39];
    private float[] logTimer = new float[39];
    #endregion

    public static bool isActive = false;
}
