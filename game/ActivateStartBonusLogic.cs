/*
 * Applies up to three introductory bonuses, reading their on/off state from the introductory bonus
 * controller each time it plays. The first adds two big lightning supers, the second places a star
 * bonus, and the third adds a FireSpark super plus another star, always in that order. Super cells
 * are gathered into a list and created only after every bonus has chosen, while stars go onto the
 * field immediately. The shared execCells list is handed to every later search.
 */
using System;
using System.Collections.Generic;

public class ActivateStartBonusLogic : BasePartLogic
{
    private bool m_firstBonusActive;
    private bool m_secondBonusActive;
    private bool m_thirdBonusActive;

    public ActivateStartBonusLogic()
    { }

    protected override void OnPlay(System.Action onPlayCompleted = null)
    {
        // Flags are read into the fields at play time, not in the constructor, so a reused
        // instance follows the controller's current state.
        MatchGame.GameControllerBase.IntroductoryBonusesController.GetBonusses(ref m_firstBonusActive, ref m_secondBonusActive, ref m_thirdBonusActive);

        List<SuperCellParams> superCellsToCreate = new List<SuperCellParams>();
        List<MatchGame.CellView> execCells = new List<MatchGame.CellView>();

        if (m_firstBonusActive)
        {
            // The BigLightning_h super is placed first and the BigLightning_v super second.
            ActivateFirstBonus(ref superCellsToCreate, ref execCells, MatchGame.GameElementSuper.SuperElementType.BigLightning_h, MatchGame.GameElementSuper.SuperElementType.BigLightning_v);
        }

        if (m_secondBonusActive)
        {
            ActivateSecondBonus(ref execCells);
        }

        if (m_thirdBonusActive)
        {
            ActivateThirdBonus(ref superCellsToCreate, ref execCells, MatchGame.GameElementSuper.SuperElementType.FireSpark);
        }


        float delay = 0.0f;
        for (int i = 0; i < superCellsToCreate.Count; i++)
        {
            // Each chosen cell is emptied right before its super is created, so the super replaces
            // the old element.
            superCellsToCreate[i].Cell.EmptyCell();
            CreateSuperCell(superCellsToCreate[i]);
            delay += 0.1f;
        }

        MatchGame.GameControllerBase.TaskManager.ProcessTask(onPlayCompleted);
    }

    private void ActivateFirstBonus(ref List<SuperCellParams> superCellsToCreate, ref List<MatchGame.CellView> execCells,
        MatchGame.GameElementSuper.SuperElementType firstSuperElementType, MatchGame.GameElementSuper.SuperElementType secondSuperElementType)
    {
        List<MatchGame.CellView> cellsCanUse = GetCellsToPlaceSuperCell(execCells);
        if (cellsCanUse.Count > 0)
        {
            MatchGame.CellView cell = cellsCanUse[Rand.Logic.Next(0, cellsCanUse.Count)];

            execCells.Add(cell);

            superCellsToCreate.Add(new SuperCellParams
            {
                Cell = cell,
                Type = firstSuperElementType,
            });
        }

        // The list is rebuilt after the first pick joined execCells, so the two lightning supers
        // never share a cell. If only one cell qualifies, the second super is skipped.
        cellsCanUse = GetCellsToPlaceSuperCell(execCells);
        if (cellsCanUse.Count > 0)
        {
            MatchGame.CellView cell = cellsCanUse[Rand.Logic.Next(0, cellsCanUse.Count)];

            execCells.Add(cell);

            superCellsToCreate.Add(new SuperCellParams
            {
                Cell = cell,
                Type = secondSuperElementType,
            });
        }
    }

    /// <summary>
    /// Places one star using a three-step fallback. When StarBonusController.IsPlaceStarNearTarget
    /// is set it first tries FindVictimWithColorNear(true), then FindVictimWithColorNear(false),
    /// then FindVictim. The first non-empty result wins, and one of its cells is chosen at random.
    /// </summary>
    private void ActivateSecondBonus(ref List<MatchGame.CellView> execCells)
    {
        // When the near-target option is off, an empty list is used so the code drops straight to
        // the next search.
        List<MatchGame.CellView> cellCandidate = MatchGame.GameControllerBase.StarBonusController.IsPlaceStarNearTarget ? MatchGame.StarBonusFindCandidateController.FindVictimWithColorNear(true, execCells) : new List<MatchGame.CellView>();

        if (cellCandidate.Count == 0)
        {
            cellCandidate = MatchGame.StarBonusFindCandidateController.FindVictimWithColorNear(false, execCells);
        }

        if (cellCandidate.Count == 0)
        {
            cellCandidate = MatchGame.StarBonusFindCandidateController.FindVictim(execCells);
        }

        if (cellCandidate != null && cellCandidate.Count > 0)
        {
            MatchGame.CellView starCandFindCell = cellCandidate[Rand.Logic.Next(0, cellCandidate.Count)];
            // The star's cell is recorded so that the third bonus's searches receive it in
            // execCells.
            execCells.Add(starCandFindCell);
            MatchGame.GameControllerBase.StarBonusController.PlaceOnField(starCandFindCell);
        }
    }

    /// <summary>
    /// Adds one FireSpark super with an empty element list, then places a star with the same
    /// fallback order as ActivateSecondBonus. The star search runs after the FireSpark cell has
    /// joined execCells.
    /// </summary>
    private void ActivateThirdBonus(ref List<SuperCellParams> superCellsToCreate, ref List<MatchGame.CellView> execCells, MatchGame.GameElementSuper.SuperElementType superCellType)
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

        List<MatchGame.CellView> cellCandidate = MatchGame.GameControllerBase.StarBonusController.IsPlaceStarNearTarget ? MatchGame.StarBonusFindCandidateController.FindVictimWithColorNear(true, execCells) : new List<MatchGame.CellView>();

        if (cellCandidate.Count == 0)
        {
            cellCandidate = MatchGame.StarBonusFindCandidateController.FindVictimWithColorNear(false, execCells);
        }

        if (cellCandidate.Count == 0)
        {
            cellCandidate = MatchGame.StarBonusFindCandidateController.FindVictim(execCells);
        }

        if (cellCandidate != null && cellCandidate.Count > 0)
        {
            MatchGame.CellView starCandFindCell = cellCandidate[Rand.Logic.Next(0, cellCandidate.Count)];
            execCells.Add(starCandFindCell);
            MatchGame.GameControllerBase.StarBonusController.PlaceOnField(starCandFindCell);
        }
    }
}
