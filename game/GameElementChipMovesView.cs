/*
 * Displays a chip that grants extra moves: Init reads the model's level, turns it into a move
 * count and prints it. When the chip is killed during play, it replaces the kill task queued by
 * the base Kill with one that flies the chip to the moves target. The bonus turns are credited to
 * the game logic at once, and to the visible counter only when the flight ends.
 */
using MatchGame;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// отображение количества бонусных ходов
/// </summary>
public class GameElementChipMovesView : GameElementBaseView
{
    [SerializeField]
    [Tooltip("отображает количество бонусных очков")]
    protected Text m_levelText;

    /// <summary> Количество добавляемых ходов </summary>
    private int m_amountTurn;

    #region Properties

    /// <summary> Модель данного элемента </summary>
    public GameElementChipMoves ChipMovesModel { get; private set; }

    /// <summary> Количество добавочных ходов за этот жетон </summary>
    public int GetTurn { get { return m_amountTurn; } }

    #endregion

    #region IInit

    /// <summary>
    /// Must run after ElementModel is set to a GameElementChipMoves; otherwise the cast yields null
    /// and reading Level fails.
    /// </summary>
    public void Init()
    {
        ChipMovesModel = ElementModel as GameElementChipMoves;
        m_amountTurn = GameElementChipMoves.GetTurnCountByLevel(ChipMovesModel.Level);
        m_levelText.text = m_amountTurn.ToString();
    }

    #endregion

    #region Kill

    public override void Kill(CellView.KillEnemyParams killParams)
    {
        base.Kill(killParams);

        // In the finish state the plain kill task from base.Kill stays, and no turns are added.
        if (GameControllerBase.Instance.State == GameController.GameState.FinishGame)
        {
            return;
        }

        // The base task is removed by ID before the fly task takes its place, so only one kill
        // task for this chip stays queued.
        GameControllerBase.TaskManager.RemoveTask(m_killGameElementTask.ID);
        Transform target = GameControllerBase.TargetController.GetChipTarget();
        m_killGameElementTask = new KillGameElementTask((RectTransform)target, this, killParams, GetGameElementStatisticKey(),
            KillGameElementTaskType.FlyToTurn);

        GameControllerBase.Instance.AddBonusLogicTurn(m_amountTurn);
        GameControllerBase.TargetController.AddChip(this);
        GameControllerBase.TaskManager.AddTask(m_killGameElementTask);
        m_killGameElementTask.m_FlyFinish += () =>
        {
            GameControllerBase.Instance.TurnLeftView += m_amountTurn;
            GameControllerBase.TargetController.RemoveChip(this);
        };

    }

    #endregion

    #region IGetCopy

    public override GameObject GetCopy()
    {
        // The base copy builds a bare Image object; this one instead clones the whole parent of
        // the background image, children included. A name such as "Chip(Clone)" becomes
        // "Chip(NotInstantiatedClone)".
        string name = gameObject.name.Replace("Clone", "NotInstantiatedClone");
        var newGameObject = Instantiate(m_Background.transform.parent.gameObject, gameObject.transform.parent);
        newGameObject.name = name;
        newGameObject.transform.localPosition = gameObject.transform.localPosition;
        newGameObject.transform.localScale = gameObject.transform.localScale;
        newGameObject.transform.localRotation = gameObject.transform.localRotation;
        newGameObject.GetComponent<RectTransform>().sizeDelta = gameObject.GetComponent<RectTransform>().sizeDelta;
        return newGameObject;
    }

    #endregion
}
