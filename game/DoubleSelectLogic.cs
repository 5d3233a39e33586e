/*
 * Activates the super element in a double-selected cell and counts a turn; any other cell
 * completes at once.
 */
using System;
using MatchGame;

public class DoubleSelectLogic : BasePartLogic
{
	private CellView m_selectCell;
	
	public DoubleSelectLogic ( CellView selectCell )
	{
		m_selectCell = selectCell;
	}
	
	protected override void OnPlay(Action onComplete = null)
	{
		if ( Common.IsSuperInCell(m_selectCell) )
		{
			LogicCommands.Enqueue(new ActivateSuperCommand(m_selectCell,true));
			LogicCommands.Enqueue(new FreeBearCommand(true));
			LogicCommands.Enqueue(new FallElementsCommand(true));
			// MakeTurn and the tutorial step happen immediately, before the queued commands play.
			GameControllerBase.Instance.MakeTurn();
			GameControllerBase.TutorialController.FinishTutorialStep();
		}
		
		// With nothing queued, RunCommands calls onComplete straight away.
		RunCommands(onComplete);
	}
}
