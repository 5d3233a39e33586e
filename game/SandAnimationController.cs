/*
 * Chooses the animation for sand spreading into a cell, based on which of the eight surrounding
 * cells already hold sand. GetType turns each neighbour into a flag by looking up its position in
 * the sand map it receives. Fences can then cancel some side flags, through the rule in
 * CheckSandFence. Finally the flags are tested against a fixed list of patterns, and the first
 * match is returned as an AnimationType.
 */
using System;
using System.Collections.Generic;
using MatchGame;
using UnityEngine;
using static MatchGame.SandController;

[Serializable]
public static class SandAnimationController
{
	private static bool[] UpFence = new bool[] { false, false, true, false, false };

	/// <summary>
	/// Twelve groups of four numbered variants, plus SandFullFill and None. Within each group
	/// GetType picks the variant from the corner flags.
	/// </summary>
	[Serializable]
	public enum AnimationType
	{
		SandUp1, SandUp2, SandUp3, SandUp4,
		SandUr1, SandUr2, SandUr3, SandUr4,
		SandUl1, SandUl2, SandUl3, SandUl4,
		SandRight1, SandRight2, SandRight3, SandRight4,
		SandLeft1, SandLeft2, SandLeft3, SandLeft4,
		SandDown1, SandDown2, SandDown3, SandDown4,
		SandDl1, SandDl2, SandDl3, SandDl4,
		SandDr1, SandDr2, SandDr3, SandDr4,
		SandDownFill1, SandDownFill2, SandDownFill3, SandDownFill4,
		SandLeftFill1, SandLeftFill2, SandLeftFill3, SandLeftFill4,
		SandRightFill1, SandRightFill2, SandRightFill3, SandRightFill4,
		SandUpFill1, SandUpFill2, SandUpFill3, SandUpFill4,
		SandFullFill,
		None
	}

	/// <summary>
	/// Row grows downward here: down is Row + 1 and up is Row - 1. The spawn cell's own entry is
	/// never read. Example: a spawn at row 5, column 3 with sand only at (5,2) and (6,2) makes
	/// mainLeft and downLeftMark true and every other flag false, so the first test returns
	/// SandRight1.
	/// </summary>
	public static AnimationType GetType(CellView spawnCell, Dictionary<Position, CellView> sands)
	{
		var spawnColumn = spawnCell.CellModel.m_column;
		var spawnRow = spawnCell.CellModel.m_row;

		var spawnPos = new Position { Column = spawnColumn, Row = spawnRow };
		var leftPos = new Position { Column = spawnColumn - 1, Row = spawnRow };
		var rightPos = new Position { Column = spawnColumn + 1, Row = spawnRow };
		var downPos = new Position { Column = spawnColumn, Row = spawnRow + 1 };
		var upPos = new Position { Column = spawnColumn, Row = spawnRow - 1 };
		var downLeftPos = new Position { Column = spawnColumn - 1, Row = spawnRow + 1 };
		var downRightPos = new Position { Column = spawnColumn + 1, Row = spawnRow + 1 };
		var upRightPos = new Position { Column = spawnColumn + 1, Row = spawnRow - 1 };
		var upLeftPos = new Position { Column = spawnColumn - 1, Row = spawnRow - 1 };

		// Main flags are the four side neighbours and Mark flags the four corners; each is true
		// when that position is a key in sands.
		var mainLeft = sands.ContainsKey(leftPos);
		var mainRight = sands.ContainsKey(rightPos);
		var mainDown = sands.ContainsKey(downPos);
		var mainUp = sands.ContainsKey(upPos);
		var downLeftMark = sands.ContainsKey(downLeftPos);
		var downRightMark = sands.ContainsKey(downRightPos);
		var upRightMark = sands.ContainsKey(upRightPos);
		var upLeftMark = sands.ContainsKey(upLeftPos);

		// Fences change only side flags, and only when the level has at least one fence; corner
		// flags are never adjusted. A side flag is cleared when sand lies on the opposite side, no
		// fence separates the spawn cell from that sand, and a fence stands on this side. Example:
		// with sand above and below and a fence only between the spawn cell and the cell below,
		// the second check clears mainDown.
		var fenceController = GameControllerBase.FenceController;
		if (fenceController.GetFenceCount() != 0)
		{
			if (CheckSandFence(fenceController, spawnPos, downPos, upPos, ref mainDown))
			{
				mainUp = false;
			}

			if (CheckSandFence(fenceController, spawnPos, upPos, downPos, ref mainUp))
			{
				mainDown = false;
			}

			if (CheckSandFence(fenceController, spawnPos, leftPos, rightPos, ref mainLeft))
			{
				mainRight = false;
			}

			if (CheckSandFence(fenceController, spawnPos, rightPos, leftPos, ref mainRight))
			{
				mainLeft = false;
			}
		}


		// Patterns are tried top to bottom, and the first match wins. The side-only groups do not
		// test the opposite side, so sand on both left and right with nothing above or below lands
		// in the SandRight group.
		if (mainLeft && !mainDown && !mainUp && downLeftMark && !upLeftMark)
		{
			return AnimationType.SandRight1;
		}

		if (mainLeft && !mainDown && !mainUp && downLeftMark && upLeftMark)
		{
			return AnimationType.SandRight2;
		}

		if (mainLeft && !mainDown && !mainUp && !downLeftMark && upLeftMark)
		{
			return AnimationType.SandRight3;
		}

		if (mainLeft && !mainDown && !mainUp && !downLeftMark && !upLeftMark)
		{
			return AnimationType.SandRight4;
		}

		//--------------------------------------------------------------
		if (mainRight && !mainDown && !mainUp && upRightMark && !downRightMark)
		{
			return AnimationType.SandLeft1;
		}

		// Sand on the right but not above or below; the two right-hand corners choose among the
		// four variants.
		if (mainRight && !mainDown && !mainUp && upRightMark && downRightMark)
		{
			return AnimationType.SandLeft2;
		}

		if (mainRight && !mainDown && !mainUp && downRightMark && !upRightMark)
		{
			return AnimationType.SandLeft3;
		}

		if (!mainDown && !mainUp && mainRight && !downRightMark && !upRightMark)
		{
			return AnimationType.SandLeft4;
		}

		//--------------------------------------------------------------
		if (!mainLeft && !mainRight && mainDown && !downLeftMark && downRightMark)
		{
			return AnimationType.SandDown1;
		}

		// Sand below but not on either side; the two lower corners pick the variant. Up is not
		// tested, so sand both above and below with no side sand also ends here.
		if (!mainLeft && !mainRight && mainDown && downLeftMark && downRightMark)
		{
			return AnimationType.SandDown2;
		}

		if (!mainLeft && !mainRight && mainDown && downLeftMark && !downRightMark)
		{
			return AnimationType.SandDown3;
		}

		if (!mainLeft && !mainRight && mainDown && !downLeftMark && !downRightMark)
		{
			return AnimationType.SandDown4;
		}

		//--------------------------------------------------------------
		if (!mainLeft && !mainRight && mainUp && upLeftMark && upRightMark)
		{
			// Sand above only, since sand below was caught by the previous group. The four
			// conditions here do not overlap, so testing SandUp2 first does not change the result.
			return AnimationType.SandUp2;
		}

		if (!mainLeft && !mainRight && mainUp && upLeftMark && !upRightMark)
		{
			return AnimationType.SandUp1;
		}

		if (!mainLeft && !mainRight && mainUp && !upLeftMark && upRightMark)
		{
			return AnimationType.SandUp3;
		}

		if (!mainLeft && !mainRight && mainUp && !upLeftMark && !upRightMark)
		{
			return AnimationType.SandUp4;
		}

		//--------------------------------------------------------------
		if (mainLeft && mainRight && mainDown && mainUp && downLeftMark && downRightMark && upRightMark && upLeftMark)
		{
			// Requires all eight neighbours. With all four sides present but any corner missing,
			// no later pattern matches and the result is None.
			return AnimationType.SandFullFill;
		}

		// Sand left, right and below but not above, with both lower corners; the upper corners
		// choose the variant. If a lower corner is missing, no later pattern fits and the result
		// is None.
		if (mainLeft && mainRight && mainDown && !mainUp && downLeftMark && downRightMark && upRightMark && !upLeftMark)
		{
			return AnimationType.SandDownFill1;
		}

		if (mainLeft && mainRight && mainDown && !mainUp && downLeftMark && downRightMark && upRightMark && upLeftMark)
		{
			return AnimationType.SandDownFill2;
		}

		if (mainLeft && mainRight && mainDown && !mainUp && downLeftMark && downRightMark && !upRightMark && upLeftMark)
		{
			return AnimationType.SandDownFill3;
		}

		if (mainLeft && mainRight && mainDown && !mainUp && downLeftMark && downRightMark && !upRightMark && !upLeftMark)
		{
			return AnimationType.SandDownFill4;
		}

		//--------------------------------------------------------------
		if (!mainLeft && mainRight && mainDown && mainUp && !downLeftMark && downRightMark && upRightMark && upLeftMark)
		{
			return AnimationType.SandLeftFill1;
		}

		// Sand right, above and below but not left, with both right-hand corners; the left-hand
		// corners choose the variant.
		if (!mainLeft && mainRight && mainDown && mainUp && downLeftMark && downRightMark && upRightMark && upLeftMark)
		{
			return AnimationType.SandLeftFill2;
		}

		if (!mainLeft && mainRight && mainDown && mainUp && downLeftMark && downRightMark && upRightMark && !upLeftMark)
		{
			return AnimationType.SandLeftFill3;
		}

		if (!mainLeft && mainRight && mainDown && mainUp && !downLeftMark && downRightMark && upRightMark && !upLeftMark)
		{
			return AnimationType.SandLeftFill4;
		}

		//--------------------------------------------------------------
		if (mainLeft && !mainRight && mainDown && mainUp && downLeftMark && downRightMark && !upRightMark && upLeftMark)
		{
			return AnimationType.SandRightFill1;
		}

		// Sand left, above and below but not right, with both left-hand corners; the right-hand
		// corners choose the variant.
		if (mainLeft && !mainRight && mainDown && mainUp && downLeftMark && downRightMark && upRightMark && upLeftMark)
		{
			return AnimationType.SandRightFill2;
		}

		if (mainLeft && !mainRight && mainDown && mainUp && downLeftMark && !downRightMark && upRightMark && upLeftMark)
		{
			return AnimationType.SandRightFill3;
		}

		if (mainLeft && !mainRight && mainDown && mainUp && downLeftMark && !downRightMark && !upRightMark && upLeftMark)
		{
			return AnimationType.SandRightFill4;
		}

		//--------------------------------------------------------------
		if (mainLeft && mainRight && !mainDown && mainUp && downLeftMark && !downRightMark && upRightMark &&
			upLeftMark)
		{
			return AnimationType.SandUpFill1;
		}

		// Sand left, right and above but not below, with both upper corners; the lower corners
		// choose the variant.
		if (mainLeft && mainRight && !mainDown && mainUp && downLeftMark && downRightMark && upRightMark && upLeftMark)
		{
			return AnimationType.SandUpFill2;
		}

		if (mainLeft && mainRight && !mainDown && mainUp && !downLeftMark && downRightMark && upRightMark &&
			upLeftMark)
		{
			return AnimationType.SandUpFill3;
		}

		if (mainLeft && mainRight && !mainDown && mainUp && !downLeftMark && !downRightMark && upRightMark &&
			upLeftMark)
		{
			return AnimationType.SandUpFill4;
		}

		//--------------------------------------------------------------
		if (mainLeft && !mainRight && !mainDown && mainUp && upLeftMark && !upRightMark && downLeftMark)
		{
			return AnimationType.SandUr1;
		}

		// Sand left and above only, with the upper-left corner required. The upper-right and
		// lower-left corners pick the variant, and the lower-right corner is not tested.
		if (mainLeft && !mainRight && !mainDown && mainUp && upLeftMark && upRightMark && downLeftMark)
		{
			return AnimationType.SandUr2;
		}

		if (mainLeft && !mainRight && !mainDown && mainUp && upLeftMark && upRightMark && !downLeftMark)
		{
			return AnimationType.SandUr3;
		}

		if (mainLeft && !mainRight && !mainDown && mainUp && upLeftMark && !upRightMark && !downLeftMark)
		{
			return AnimationType.SandUr4;
		}

		//--------------------------------------------------------------
		if (!mainLeft && mainRight && !mainDown && mainUp && !downRightMark && upRightMark && upLeftMark)
		{
			return AnimationType.SandUl1;
		}

		// Sand right and above only, with the upper-right corner required; the lower-right and
		// upper-left corners pick the variant.
		if (!mainLeft && mainRight && !mainDown && mainUp && downRightMark && upRightMark && upLeftMark)
		{
			return AnimationType.SandUl2;
		}

		if (!mainLeft && mainRight && !mainDown && mainUp && downRightMark && upRightMark && !upLeftMark)
		{
			return AnimationType.SandUl3;
		}

		if (!mainLeft && mainRight && !mainDown && mainUp && !downRightMark && upRightMark && !upLeftMark)
		{
			return AnimationType.SandUl4;
		}

		//--------------------------------------------------------------
		if (!mainLeft && mainRight && mainDown && !mainUp && !downLeftMark && downRightMark && upRightMark)
		{
			return AnimationType.SandDl1;
		}

		// Sand right and below only, with the lower-right corner required; the lower-left and
		// upper-right corners pick the variant.
		if (!mainLeft && mainRight && mainDown && !mainUp && downLeftMark && downRightMark && upRightMark)
		{
			return AnimationType.SandDl2;
		}

		if (!mainLeft && mainRight && mainDown && !mainUp && downLeftMark && downRightMark && !upRightMark)
		{
			return AnimationType.SandDl3;
		}

		if (!mainLeft && mainRight && mainDown && !mainUp && !downLeftMark && downRightMark && !upRightMark)
		{
			return AnimationType.SandDl4;
		}

		//--------------------------------------------------------------
		if (mainLeft && !mainRight && mainDown && !mainUp && downLeftMark && downRightMark && !upLeftMark)
		{
			return AnimationType.SandDr1;
		}

		// Sand left and below only, with the lower-left corner required; the lower-right and
		// upper-left corners pick the variant.
		if (mainLeft && !mainRight && mainDown && !mainUp && downLeftMark && downRightMark && upLeftMark)
		{
			return AnimationType.SandDr2;
		}

		if (mainLeft && !mainRight && mainDown && !mainUp && downLeftMark && !downRightMark && upLeftMark)
		{
			return AnimationType.SandDr3;
		}

		if (mainLeft && !mainRight && mainDown && !mainUp && downLeftMark && !downRightMark && !upLeftMark)
		{
			return AnimationType.SandDr4;
		}

		// Reached when nothing above matched, for example when none of the four side cells holds
		// sand.
		return AnimationType.None;
	}

	/// <summary>
	/// Returns true only when no fence stands between the spawn cell and fromSpawn, a fence stands
	/// between the spawn cell and the opposite cell, and main says fromSpawn holds sand. The flag
	/// is passed by ref but only read; the caller clears the fenced side's flag itself.
	/// </summary>
	private static bool CheckSandFence(FenceController fenceController, Position spawnCell,
		Position fromSpawn,
		Position _nextCellByDirection, ref bool main)
	{
		if (!fenceController.CheckFence(spawnCell.Column, spawnCell.Row, fromSpawn.Column, fromSpawn.Row)
			&& fenceController.CheckFence(spawnCell.Column, spawnCell.Row, _nextCellByDirection.Column,
				_nextCellByDirection.Row))
			if (main)
			{
				return true;
			}

		return false;
	}
}
