/*
 * On Sand levels, converts each remaining turn into a random super element on the board. For every
 * turn, a random eligible cell loses its element, and a super of a type drawn from
 * GameConfig.SuperCellsTypes is created hidden. A spawn task then reveals it, while a wait task is
 * given DecTurnsTime. Tasks are staggered by 0.1 per turn, and other level types finish
 * immediately.
 */
using UnityEngine;

public class TurnTransformationCommand : MatchGame.BaseCommand
{
    public TurnTransformationCommand(bool isNeedRunTasks) : base(isNeedRunTasks)
    {
    }

    public override void Play(System.Action onComplete = null)
    {
        if (MatchGame.GameControllerBase.Instance.Type == MatchGame.GameObjectsFactory.LevelSettingsDescription.LevelType.Sand)
        {
            var tutnsCount = MatchGame.GameControllerBase.Instance.TurnsLeftLogic;

            // A zero or negative turn count creates nothing.
            if (tutnsCount > 0)
            {
                GenerateSuperCells(tutnsCount);
            }
        }

        FinishCommand(onComplete);
    }

    private void GenerateSuperCells(int count)
    {
        float delay = 0.0f;

        for (int i = 0; i < count; i++)
        {
            var findCell = FindCellToPlaceSuperCell();
            if (findCell == null)
            {
                // A failed search skips this turn without advancing delay.
                continue;
            }

            var sellToDestroy = findCell.ElementView;
            // The old element's kill task is removed by its ID, and its view is kept as the spawn
            // task's source transform.
            findCell.EmptyCell(false);
            MatchGame.GameControllerBase.TaskManager.RemoveTask(sellToDestroy.KillTask.ID);
            int random = Rand.Logic.Next(0, MatchGame.GameConfig.SuperCellsTypes.Length);

            MatchGame.GameElementSuper.SuperElementType type = MatchGame.GameConfig.SuperCellsTypes[random];
            MatchGame.GameObjectsFactory.ElementDescription ecd = new MatchGame.GameObjectsFactory.ElementDescription
            {
                m_type = MatchGame.GameElementBase.ElementType.Super,
                m_Row = findCell.CellModel.m_row,
                m_Column = findCell.CellModel.m_column,
                m_pos = MatchGame.GameControllerBase.GameObjectsFactory.FromCellPosToXYpos(findCell.CellModel.m_row, findCell.CellModel.m_column),
                m_SuperType = type
            };

            var ball = MatchGame.GameControllerBase.GameObjectsFactory.CreateGameElement(ecd);
            // The new super stays inactive. The spawn task gets one callback that assigns it to
            // the cell and one that activates it.
            ball.gameObject.SetActive(false);

            // Worked example with 3 turns: spawn delays are 0.1, 0.2 and 0.3, and the wait tasks
            // get delays 0, 0.1 and 0.2 with indices 1 to 3.
            var spawnTask = new MatchGame.SpawnSuperCellOnEndTask(
                new RectTransform[] { (RectTransform)sellToDestroy.transform },
                (RectTransform)ball.transform,
                delay + 0.1f, () => findCell.ElementView = ball, () => ball.gameObject.SetActive(true));
            MatchGame.GameControllerBase.TaskManager.AddTask(spawnTask, false);
            MatchGame.GameControllerBase.TaskManager.AddTask(new MatchGame.WaitTask(delay, MatchGame.GameControllerBase.Instance.DecTurnsTime, i + 1), false);
            delay += 0.1f;
        }
    }

    /// <summary>
    /// Samples random cells until one is not a hole, not empty and not under a blocker, and holds a
    /// color-6, stone, multi-stone or Colored crystal ball element. It gives up after width*heigh+1
    /// draws and returns null; on an 8x8 field that is 65 draws. Cells can be drawn repeatedly, so
    /// null may come back even when an eligible cell exists.
    /// </summary>
    public MatchGame.CellView FindCellToPlaceSuperCell()
    {
        int width = 0;
        int heigh = 0;
        MatchGame.GameControllerBase.GameFieldController.GetLevelDimensions(ref width, ref heigh);
        int row = 0;
        int column = 0;
        int index = 0;

        MatchGame.CellView cv;
        do
        {
            cv = null;
            if (index > width * heigh)
                break;

            row = Rand.Logic.Next(0, width);
            column = Rand.Logic.Next(0, heigh);
            cv = MatchGame.GameControllerBase.GameFieldController.GetCellView(row, column);
            index++;
        }
        while (cv.CellModel.IsHole() || cv.IsCellEmpty || MatchGame.GameControllerBase.BlockerController.IsCellUnderBlocker(cv) ||
            (!MatchGame.Common.IsColor6InCell(cv) && !MatchGame.Common.IsStoneInCell(cv) && !MatchGame.Common.isMultiStone(cv) && !MatchGame.Common.IsCrystalBallTypeInCell(cv, MatchGame.GameElementCrystalBall.CrystalBallType.Colored)));

        return cv;
    }
}
