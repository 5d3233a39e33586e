/*
 * Turns two flags given at construction into board changes. Each active flag picks a random
 * eligible cell for a FireRing super element, and the second flag also places a star bonus on a
 * cell found by the star finder. Cells are only recorded while choosing, and the supers are built
 * afterwards. Every pick sees the cells already taken through the shared execCells list.
 * Completion is handed to the task manager once the supers are created.
 */
using System.Collections.Generic;

public class ActivateAdditionalStepsBonusLogic : BasePartLogic
{
    private bool m_firstBonusActive;
    private bool m_secondBonusActive;

    public ActivateAdditionalStepsBonusLogic(bool firstBonusActive, bool secondBonusActive)
    {
        m_firstBonusActive = firstBonusActive;
        m_secondBonusActive = secondBonusActive;
    }

    protected override void OnPlay(System.Action onPlayCompleted = null)
    {
        List<SuperCellParams> superCellsToCreate = new List<SuperCellParams>();
        List<MatchGame.CellView> execCells = new List<MatchGame.CellView>();

        // Both bonuses use FireRing. The second runs after the first, so its cell search already
        // excludes the first bonus's cell.
        if (m_firstBonusActive)
        {
            ActivateFirstBonus(ref superCellsToCreate, ref execCells, MatchGame.GameElementSuper.SuperElementType.FireRing);
        }

        if (m_secondBonusActive)
        {
            ActivateSecondBonus(ref superCellsToCreate, ref execCells, MatchGame.GameElementSuper.SuperElementType.FireRing);
        }

        float delay = 0.0f;
        // Each chosen cell is emptied just before its super element is created in it, so the new
        // element takes that slot.
        for (int i = 0; i < superCellsToCreate.Count; i++)
        {
            superCellsToCreate[i].Cell.EmptyCell();
            CreateSuperCell(superCellsToCreate[i]);
            delay += 0.1f;
        }

        // Completion is passed to TaskManager.ProcessTask instead of being invoked here. The
        // CreateSuperCellTask entries added by CreateSuperCell were queued before this call.
        MatchGame.GameControllerBase.TaskManager.ProcessTask(onPlayCompleted);
    }

    private void ActivateFirstBonus(ref List<SuperCellParams> superCellsToCreate, ref List<MatchGame.CellView> execCells,
        MatchGame.GameElementSuper.SuperElementType firstSuperElementType)
    {
        List<MatchGame.CellView> cellsCanUse = GetCellsToPlaceSuperCell(execCells);

        if (cellsCanUse.Count > 0)
        {
            // Nothing is chosen when no cell qualifies, so this bonus may add no super at all.
            MatchGame.CellView cell = cellsCanUse[Rand.Logic.Next(0, cellsCanUse.Count)];

            execCells.Add(cell);

            superCellsToCreate.Add(new SuperCellParams
            {
                Cell = cell,
                Type = firstSuperElementType,
            });
        }
    }

    private void ActivateSecondBonus(ref List<SuperCellParams> superCellsToCreate, ref List<MatchGame.CellView> execCells, MatchGame.GameElementSuper.SuperElementType superCellType)
    {

        List<MatchGame.CellView> cellsCanUse = GetCellsToPlaceSuperCell(execCells);

        if (cellsCanUse.Count > 0)
        {
            MatchGame.CellView cell = cellsCanUse[Rand.Logic.Next(0, cellsCanUse.Count)];

            execCells.Add(cell);

            superCellsToCreate.Add(new SuperCellParams
            {
                Cell = cell,
                Type = superCellType,
                GameElementsRectTransforms = new List<MatchGame.GameElementBaseView>(0)
            });
        }

        // The star search receives execCells, which by now holds any FireRing cell chosen by
        // either bonus.
        List<MatchGame.CellView> cellCandidate = MatchGame.StarBonusFindCandidateController.FindVictim(execCells);

        if (cellCandidate.Count > 0)
        {
            MatchGame.CellView starCandFindCell = cellCandidate[Rand.Logic.Next(0, cellCandidate.Count)];
            // Unlike the supers, the star is put on the field at once rather than after the
            // selection loop.
            if (starCandFindCell != null)
            {
                execCells.Add(starCandFindCell);
                MatchGame.GameControllerBase.StarBonusController.PlaceOnField(starCandFindCell);
            }
        }
    }
}
