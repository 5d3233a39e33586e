/*
 * Shows the in-match exit dialog in one of two layouts, chosen when it is enabled, and wires its
 * exit and replay buttons. OnEnable picks a state, and the State setter hides every state object,
 * shows the one matching the enum value and sets which replay button and low-lives text are
 * visible from the game controller's quest type, level index and energy. The after-action buttons
 * spend one energy before leaving or restarting, while the before-action ones do not.
 */
using MatchGame;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Windows.UnityGui {
  public class ExitWindow : MonoBehaviour {
    #region Unity event functions

    private void Awake() {
      InitializeButtons();
    }

    private void OnEnable() {
      // The after-action layout is used unless energy is infinite or the match is still at its
      // zero turn; in either case the before-action layout, whose buttons spend no energy, is
      // shown.
      if (!(Game.State.player.energyState.IsEnergyInfinity | GameControllerBase.Instance.IsZeroTurn)) {
        State = SettingWindowStates.AfterAction;
      } else {
        State = SettingWindowStates.BeforeAction;
      }
    }

    #endregion Unity event functions

    #region Fields (UNITY EDITOR)

    /// <summary>
    /// One object per SettingWindowStates value, indexed by the enum's integer value; the State
    /// setter activates exactly one of them.
    /// </summary>
    [SerializeField]
    private GameObject[] m_states;

    [Header("Buttons (before turn):")]
    [SerializeField]
    private UnityUISimpleButton m_exitBeforeActionButton;

    [SerializeField]
    private UnityUISimpleButton m_replayBeforeActionButton;

    [Header("Buttons (after turn):")]
    [SerializeField]
    private UnityUISimpleButton m_exitAfterActionButton;

    [SerializeField]
    private UnityUISimpleButton m_replayAfterActionButton;

    [SerializeField]
    private Text m_notEnoughtLifes;

    #endregion Fields (UNITY EDITOR)

    #region Fields (Runtime)

    private SettingWindowStates m_settingWindowStates;

    #endregion Fields (Runtime)

    #region Properties

    public SettingWindowStates State {
      get { return m_settingWindowStates; }
      set {
        // All states are hidden first, so an out-of-range value leaves every state object off
        // while the stored state keeps its previous value.
        ResetStates();

        int index = (int)value;

        if (index < 0 || index > m_states.Length - 1) {
          Debug.LogWarning(
            string.Format(
              "Индекс находиться за пределами диапозона. Возможно, массив с состояниями не инициализирован. Состояние окна {0} не переключено.",
              gameObject.name));
          return;
        }

        m_settingWindowStates = value;

        m_states[index].SetActive(true);

        bool isEnergyOver = GameControllerBase.Instance.IsEnergyOver;
        // Level 1 of a GameEvent or Finisher quest counts as training and is treated like a
        // PlayLine quest for replay and exit.
        bool isGameEventTraining = GameControllerBase.Instance.QuestType == QuestType.GameEvent && GameControllerBase.Instance.LevelIndex == 1;
        bool isFinisherTraining = GameControllerBase.Instance.QuestType == QuestType.Finisher && GameControllerBase.Instance.LevelIndex == 1;
        m_replayAfterActionButton.gameObject.SetActive(!isEnergyOver
          && (GameControllerBase.Instance.QuestType == QuestType.PlayLine || isGameEventTraining || isFinisherTraining));

        // At the zero turn the before-action replay button keeps whatever visibility it already
        // had.
        if (!GameControllerBase.Instance.IsZeroTurn) {
          m_replayBeforeActionButton.gameObject.SetActive(GameControllerBase.Instance.QuestType == QuestType.PlayLine || isGameEventTraining || isFinisherTraining);
        }

        m_notEnoughtLifes.gameObject.SetActive(isEnergyOver);
      }
    }

    #endregion Properties

    #region Private methods

    private void ResetStates() {
      foreach (GameObject stateGo in m_states) {
        stateGo.SetActive(false);
      }
    }

    private void InitializeButtons() {
      //BEFORE
      m_exitBeforeActionButton.NotFsmAction = () =>
      {
        bool isGameEventTraining = GameControllerBase.Instance.QuestType == QuestType.GameEvent && GameControllerBase.Instance.LevelIndex == 1;
        bool isFinisherTraining = GameControllerBase.Instance.QuestType == QuestType.Finisher && GameControllerBase.Instance.LevelIndex == 1;

        // PlayLine, zero-turn and training cases return to town at once; other Finisher or
        // GameEvent levels open a leave warning instead, and any other quest type does nothing.
        if (GameControllerBase.Instance.QuestType == QuestType.PlayLine || GameControllerBase.Instance.IsZeroTurn
          || isGameEventTraining || isFinisherTraining) {

          GameControllerBase.Instance.OnBackToTownClick();
        } else if (GameControllerBase.Instance.QuestType == QuestType.Finisher || GameControllerBase.Instance.QuestType == QuestType.GameEvent) {
          DialogsManager.GetWindowFSMUnityUI("M3LeaveWarningWindow", "Match3/").Show(0.43f);
        }
      };
      m_replayBeforeActionButton.NotFsmAction = () =>
      {
        Singleton<Main>.Instance.synchronizer.RestartMatchGame();
      };

      //AFTER
      m_exitAfterActionButton.NotFsmAction = () =>
      {
        bool isGameEventTraining = GameControllerBase.Instance.QuestType == QuestType.GameEvent && GameControllerBase.Instance.LevelIndex == 1;
        bool isFinisherTraining = GameControllerBase.Instance.QuestType == QuestType.Finisher && GameControllerBase.Instance.LevelIndex == 1;

        // Unlike the before-action exit, the zero turn is not checked here, and energy is spent
        // before returning to town.
        if (GameControllerBase.Instance.QuestType == QuestType.PlayLine || isGameEventTraining || isFinisherTraining) {

          GameControllerBase.Instance.DecrementPlayerEnergy();
          GameControllerBase.Instance.OnBackToTownClick();
        } else if (GameControllerBase.Instance.QuestType == QuestType.Finisher || GameControllerBase.Instance.QuestType == QuestType.GameEvent) {
          DialogsManager.GetWindowFSMUnityUI("M3LeaveWarningWindow", "Match3/").Show(0.43f);
        }
      };
      m_replayAfterActionButton.NotFsmAction = () =>
      {
        GameControllerBase.Instance.DecrementPlayerEnergy();

        // The level result is sent after energy is spent and before the restart begins a new
        // attempt.
        GameControllerBase.Instance.SendLevelResult();

        Singleton<Main>.Instance.synchronizer.RestartMatchGame();
      };
    }

    #endregion Private methods
  }
}
