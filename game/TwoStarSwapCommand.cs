/// <summary>
/// Merges two star bonuses into one TwoStarBonus super element, which is created, initialised with
/// both stars' views and killed on the spot. Both source cells are then cleared, and completion
/// first clears the deleted-super list.
/// </summary>
public class TwoStarSwapCommand : MatchGame.BaseCommand
{
    private MatchGame.CellView m_from;
    private MatchGame.CellView m_to;

	public TwoStarSwapCommand(MatchGame.CellView from, MatchGame.CellView to,bool isNeedRunTasks = true) : base(isNeedRunTasks)
	{
        m_from = from;
        m_to = to;
	}

    public override void Play(System.Action onComplete = null)
    {
        // The new element's position takes its row from m_from and its column from m_to.
        int row = m_from.CellModel.m_row;
        int column = m_to.CellModel.m_column;
        MatchGame.GameObjectsFactory.ElementDescription ecd = new MatchGame.GameObjectsFactory.ElementDescription
        {
            m_type = MatchGame.GameElementBase.ElementType.Super,
            m_SuperType = MatchGame.GameElementSuper.SuperElementType.TwoStarBonus,
            m_Row = row,
            m_Column = column,
            m_pos = MatchGame.GameControllerBase.GameObjectsFactory.FromCellPosToXYpos(row, column),
        };
        MatchGame.TwoStarLightningView go = MatchGame.GameControllerBase.GameObjectsFactory.CreateGameElement(ecd) as MatchGame.TwoStarLightningView;
        // Both views are cast with as, so a cell holding any other element type passes null.
        go.Initialize(m_from.ElementView as MatchGame.BonusStarElementView, m_to.ElementView as MatchGame.BonusStarElementView);
        go.Kill(new MatchGame.CellView.KillEnemyParams() { Row = row, Column = column, VisualState = null });
        // The cells are cleared only after Kill has been issued while the views were still set.
        m_from.ElementView = null;
        m_to.ElementView = null;

        FinishCommand(() =>
            {
                MatchGame.SuperElementBaseView.ClearDeletedSuperCellsList();
                if (onComplete != null)
                    onComplete();
            });

    }
}
