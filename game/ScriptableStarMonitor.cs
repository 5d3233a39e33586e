/*
 * Builds a tutorial step at run time that points at a bonus star and a neighbouring color-6
 * element. It scans the field for stars and picks the first unblocked star that has a qualifying
 * neighbour. It then fills the step with the settings' ids and dialog text, highlights both cells
 * as Active, adds a double arrow from star to neighbour and places the dialog by the star's row.
 * If no pair is found, it returns a description with none of the settings copied.
 */
using MatchGame;
using System.Collections.Generic;
using static MatchGame.GameObjectsFactory;

public class ScriptableStarMonitor
{
	/// <summary>
	/// Maps the star's row to the dialog's vertical percent, e.g. row 2 → 0.6. Only rows 0–8 have
	/// keys, so the lookup below needs the star in that range.
	/// </summary>
	private static Dictionary<int, float> m_rowLocations = new Dictionary<int, float>()
	{
		{0,0.4f},
		{1,0.5f},
		{2,0.6f},
		{3,0.7f},
		{4,0.2f},
		{5,0.3f},
		{6,0.3f},
		{7,0.4f},
		{8,0.5f},
	};

	public static TutorialStepDescription GetMonitorStep(StarMonitorSettingsDescription checketStarMonitor)
	{
		var output = new TutorialStepDescription();
		var stars = new List<CellView>();
		// Stars are collected in the order the field passage visits them, and that order decides
		// which star wins below.
		GameControllerBase.GameFieldController.CreatePassageAcrossField((cell,r,c)=>
		{
			if(Common.IsBonusStarInCell(cell))
				stars.Add(cell);
		});
		if(stars.Count == 0)
			return output;

		CellView color6 = null;
		CellView star = null;
		int star_row = 0, star_column = 0;
		// The first pass asks for a neighbour that is also a color target; stars under blockers
		// are skipped in both passes.
		foreach(var s in stars)
		{
			if(GameControllerBase.BlockerController.IsCellUnderBlocker(s))
				continue;
			star = s;
			star_row = star.CellModel.m_row;
			star_column = star.CellModel.m_column;
			color6 = GetColor6NearStar(star_row, star_column, star, true);
			if(color6 != null)
				break;
		}
		// The second pass runs only when the strict pass found nothing, and accepts any qualifying
		// color-6 neighbour.
		if(color6 == null)
		{
			foreach(var s in stars)
			{
				if(GameControllerBase.BlockerController.IsCellUnderBlocker(s))
					continue;
				star = s;
				star_row = star.CellModel.m_row;
				star_column = star.CellModel.m_column;
				color6 = GetColor6NearStar(star_row, star_column, star);
				if(color6 != null)
					break;
			}
		}
		if(color6 == null)
			return output;

		output.m_AnalyticsId = checketStarMonitor.m_AnalyticsId;
		output.m_CreateFade = checketStarMonitor.m_CreateFade;
		output.m_Dialog.m_LocalizationId = checketStarMonitor.m_Dialog.m_LocalizationId;
		output.m_Dialog.m_PreviewText = checketStarMonitor.m_Dialog.m_PreviewText;
		// The step id from the settings is converted with ToString to fit the string field.
		output.m_GameStepId = checketStarMonitor.m_GameStepId.ToString();
		output.m_PressToContinue = checketStarMonitor.m_PressToContinue;

		// The star cell is highlighted first and the neighbour second.
		var starCell = CellAdapter(star);
		var c6cell = CellAdapter(color6);
		output.m_HighlightedCells = new TutorialStepDescription.TutorialHighlightedCellDescription[]{starCell,c6cell};

		var arrow = new TutorialStepDescription.TutorialDoubleArrowDescription();
		arrow.m_FirstElementX = star_column;
		arrow.m_FirstElementY = star_row;
		arrow.m_SecondElementX = color6.CellModel.m_column;
		arrow.m_SecondElementY = color6.CellModel.m_row;
		output.m_DoubleArrows = new TutorialStepDescription.TutorialDoubleArrowDescription[]{arrow};

		// The dialog is centred horizontally; the vertical position comes from m_rowLocations by
		// the star's row.
		output.m_Dialog.m_PercentX = 0.5f;
		output.m_Dialog.m_PercentY = m_rowLocations[star_row];
		return output;
	}

	static TutorialStepDescription.TutorialHighlightedCellDescription CellAdapter(CellView cellView)
	{
		return new TutorialStepDescription.TutorialHighlightedCellDescription()
		{
			m_CellColumn = cellView.CellModel.m_column,
			m_CellRow = cellView.CellModel.m_row,
			m_CellType = TutorialGameHighlightedCellView.HighlightedCellType.Active,
		};
	}

	/// <summary>
	/// Checks the four neighbours in a fixed order: row+1, row-1, column+1, column-1. The first one
	/// wins if it holds color 6, is not under a blocker, passes the target check when checkTarget
	/// is set, and has no fence between it and the star.
	/// </summary>
	static CellView GetColor6NearStar(int row, int column, CellView star, bool checkTarget = false)
	{
		var cell = GameControllerBase.GameFieldController.GetCellView(row + 1, column);
		if(Common.IsColor6InCell(cell) && !GameControllerBase.BlockerController.IsCellUnderBlocker(cell))
		{
			// These are nested ifs without braces, so the fence check runs only after the target
			// condition holds.
			if(!checkTarget || Common.IsColorTarget(cell))
			if(!GameControllerBase.FenceController.CheckFence(cell, star))
				return cell;
		}

		cell = GameControllerBase.GameFieldController.GetCellView(row - 1, column);
		if(Common.IsColor6InCell(cell) && !GameControllerBase.BlockerController.IsCellUnderBlocker(cell))
		{
			if(!checkTarget || Common.IsColorTarget(cell))
			if(!GameControllerBase.FenceController.CheckFence(cell, star))
				return cell;
		}

		cell = GameControllerBase.GameFieldController.GetCellView(row, column + 1);
		if(Common.IsColor6InCell(cell) && !GameControllerBase.BlockerController.IsCellUnderBlocker(cell))
		{
			if(!checkTarget || Common.IsColorTarget(cell))
			if(!GameControllerBase.FenceController.CheckFence(cell, star))
				return cell;
		}

		cell = GameControllerBase.GameFieldController.GetCellView(row, column - 1);
		if(Common.IsColor6InCell(cell) && !GameControllerBase.BlockerController.IsCellUnderBlocker(cell))
		{
			if(!checkTarget || Common.IsColorTarget(cell))
			if(!GameControllerBase.FenceController.CheckFence(cell, star))
				return cell;
		}

		return null;
	}
}
