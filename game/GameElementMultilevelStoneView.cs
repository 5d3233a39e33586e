/*
 * Shows a stone that loses one level per hit and drives its removal. Init must run after
 * ElementModel is set, because it casts the model and picks the sprite for its level. A hit goes
 * through TryKill: above Level1 it moves the statistics from the old level key to the new one,
 * lowers the model level, queues a KillStoneTask and answers false. At Level1 it answers true, and
 * the caller clears the cell and calls Kill, which may reroute the kill task to fly to a stone
 * target. Touch runs this sequence for a tapped cell.
 */
using System;
using DG.Tweening;
using MatchGame;
using UnityEngine;

public class GameElementMultilevelStoneView : GameElementBaseView
{
    [Tooltip("Level 1")]
    [SerializeField]
    private Sprite _level1;

    [Tooltip("Level 2")]
    [SerializeField]
    private Sprite _level2;

    [Tooltip("Level 3")]
    [SerializeField]
    private Sprite _level3;

    public GameElementMultilevelStone StoneModel { get; private set; }

    public void Init()
    {
        StoneModel = ElementModel as GameElementMultilevelStone;

        InitSprite(StoneModel.Level);
    }

    public bool IsKill { get; private set; }

    /// <summary>
    /// Any level other than the three mapped ones throws, so a new StoneLevels value needs its own
    /// sprite case here.
    /// </summary>
    public void InitSprite(GameElementMultilevelStone.StoneLevels Level)
    {
        switch (Level)
        {
            case GameElementMultilevelStone.StoneLevels.Level1:
                m_Background.sprite = _level1;
                break;
            case GameElementMultilevelStone.StoneLevels.Level2:
                m_Background.sprite = _level2;
                break;
            case GameElementMultilevelStone.StoneLevels.Level3:
                m_Background.sprite = _level3;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// IsKill makes a second call a no-op. When a MultiStoneTarget exists and is not yet completed,
    /// the task held in m_killGameElementTask after base.Kill is removed by ID and replaced with
    /// one that flies to the target's transform; otherwise it is kept.
    /// </summary>
    public override void Kill(CellView.KillEnemyParams killParams)
    {
        if (IsKill)
            return;

        IsKill = true;

        base.Kill(killParams);

        TargetController.TargetType type;
        if (IsStoneElementInTargets(out type))
        {
            if (type != TargetController.TargetType.TargetNone)
            {
                if (GameControllerBase.TargetController.IsLogicStateTargetCompleted(type))
                    return;

                UnityEngine.Transform endFlyTransform =
                    GameControllerBase.TargetController.GetTargetTransform(type);

                GameControllerBase.TaskManager.RemoveTask(m_killGameElementTask.ID);

                m_killGameElementTask = new KillGameElementTask(
                    (RectTransform) endFlyTransform,
                    this,
                    killParams,
                    GetGameElementStatisticKey());

                GameControllerBase.TaskManager.AddTask(m_killGameElementTask, false);
            }
        }
    }

    /// <summary>
    /// Returns the first TargetType, in enum order, whose target is a MultiStoneTarget, or
    /// TargetNone with false when there is none.
    /// </summary>
    public bool IsStoneElementInTargets(out TargetController.TargetType stoneType)
    {
        var targets = Enum.GetValues(typeof(TargetController.TargetType));
        foreach (TargetController.TargetType type in targets)
        {
            var target = GameControllerBase.TargetController.GetTarget(type);
            var stoneTarget = (target as MultiStoneTarget);
            if (stoneTarget != null)
            {
                stoneType = type;
                return true;
            }
        }

        stoneType = TargetController.TargetType.TargetNone;
        return false;
    }

    public override bool TryKill(CellView.KillEnemyParams killEnemyParams)
    {
        if (IsKill)
            return false;

        // The last level is not lowered and makes no statistics change here; true tells the caller
        // to remove the element.
        if (StoneModel.Level == GameElementMultilevelStone.StoneLevels.Level1)
            return true;

        // Example: a Level3 stone removes its Level3 statistic entry, counts one destroy under
        // that key and lowers its level, and then the key for the new level is added.
        var statKey = GameFieldControllerStatsKeyGenerator.GenerateKey(StoneModel.Level);
        GameControllerBase.GameFieldController.Stats.DeleteFromStatistic(statKey, false);
        GameControllerBase.GameFieldController.Stats.AddDestroyStat(statKey);

        StoneModel.DropDownStoneLevel();

        m_killGameElementTask = new KillStoneTask(this);

        GameControllerBase.TaskManager.AddTask(m_killGameElementTask, false);
        // With a visual state, the task is suspended and handed to that state's task list instead
        // of running straight away.
        if (killEnemyParams.VisualState != null)
        {
            m_killGameElementTask.Suspend();
            killEnemyParams.VisualState.Tasks.Add(m_killGameElementTask);
        }

        var newStatKey = GameFieldControllerStatsKeyGenerator.GenerateKey(StoneModel.Level);
        GameControllerBase.GameFieldController.Stats.AddToStatistic(newStatKey);

        return false;
    }

    public override void Touch(TouchController.TouchParams touchParams)
    {
        var cellInfo = new CellView.KillEnemyParams();
        cellInfo.Column = touchParams.Column;
        cellInfo.Row = touchParams.Row;

        var cell = GameControllerBase.GameFieldController.GetCellView(touchParams.Row, touchParams.Column);
        // A cell under a blocker ignores the touch entirely.
        if(GameControllerBase.BlockerController.IsCellUnderBlocker(cell))
            return;
        
        if (TryKill(cellInfo))
        {
            cell.ElementView = null;
            Kill(cellInfo);
        }
    }
}
