/*
 * Runs the bomb bonus on a chosen cell: the hammer command hits that cell, then the bear release
 * command runs.
 */
using System;
using MatchGame;

public class BombBonusLogic : BasePartLogic
{
    private CellView m_selectCell;

    public BombBonusLogic(CellView selectCell)
    {
        m_selectCell = selectCell;
    }

    protected override void OnPlay(Action onComplete = null)
    {
        // The tutorial step and analytics are recorded before any command plays.
        GameControllerBase.TutorialController.FinishTutorialStep();
        Adapters.AnalyticsAdapter.AddUseBombBonys();
        LogicCommands.Enqueue(new HummerBonusCommand(m_selectCell));
        LogicCommands.Enqueue(new FreeBearCommand(true));
        RunCommands(onComplete);
    }
}
