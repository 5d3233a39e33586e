/*
 * Tracks which field cells hold sand and grows the sand by one cell when asked. AddSand and
 * RemoveSand keep a map from row and column to the cell view in step with the sand elements, and
 * they rebuild the sand borders after each change. GenerateSand finds a free side neighbour of the
 * current sand through FindCellForSand. It then asks SandAnimationController for an animation
 * based on the same map and queues a spawn task. The turn of the last RemoveSand, RemoveSandBank
 * or GenerateSand call is stored, so callers can ask whether one of them ran in the current turn.
 */
using System;
using System.Collections.Generic;
using Adapters;
using UnityEngine;

namespace MatchGame
{
    public class SandController : MonoBehaviour
    {
        /// <summary>
        /// Turn number stamped by RemoveSand, RemoveSandBank and GenerateSand. It starts at 0, so
        /// IsRemoveSandInCurrentTurn is true during turn 0 until something stamps it.
        /// </summary>
        private int _turnDestroySand;

        /// <summary>
        /// Keys compare by Row and Column value, so a second AddSand at the same position replaces
        /// the stored view instead of adding an entry.
        /// </summary>
        private readonly Dictionary<Position, CellView> _sands;

        public SandController()
        {
            _sands = new Dictionary<Position, CellView>();
        }

        public void AddSand(GameElementSandView sand)
        {
            var description = sand.ElementModel.GetDescription();
			var view = GameControllerBase.GameFieldController.GetCellView(description.m_Row, description.m_Column);
			_sands[new Position { Column = description.m_Column, Row = description.m_Row }] = view;
			if (sand.SpawnedElement != null)
			{
				sand.SpawnedElement.OnObjectAcquired();
			}

			if (GameControllerBase.Instance != null)
			{
				// Borders are cleared before they are created, so they are rebuilt from scratch
				// for the new sand layout rather than stacked on the old ones.
				GameControllerBase.BordersController.ClearBorders(BordersController.CellType.Sand);
				GameControllerBase.BordersController.CreateBorders(BordersController.CellType.Sand);
			}
        }

		public void RemoveSand(GameElementSandView sand)
		{
			var description = sand.ElementModel.GetDescription();
			_sands.Remove(new Position { Column = description.m_Column, Row = description.m_Row });
			_turnDestroySand = GameControllerBase.Instance.CurrentTurn;

			if (GameControllerBase.Instance != null)
			{
				GameControllerBase.BordersController.ClearBorders(BordersController.CellType.Sand);
				GameControllerBase.BordersController.CreateBorders(BordersController.CellType.Sand);
			}
        }

        public void RemoveSandBank()
        {
            _turnDestroySand = GameControllerBase.Instance.CurrentTurn;
        }

        public bool IsRemoveSandInCurrentTurn => GameControllerBase.Instance.CurrentTurn == _turnDestroySand;

        public bool IsHaveSandOnField => _sands.Count != 0;

        public void GenerateSand()
        {
            // The turn is stamped before the search, so it is recorded even when no cell is found
            // and nothing spawns.
            _turnDestroySand = GameControllerBase.Instance.CurrentTurn;
            var cellForSand = FindCellForSand();

			if (cellForSand == null)
			{
				return;
			}

			foreach (var target in GameControllerBase.TargetController.Targets)
			{
				if (target.TargetType != TargetBase.Type.Sand)
				{
					continue;
				}

				target.UpdatePenaltyTargetState();
			}

			// The animation is chosen from _sands as it stands at this point; this method does not
			// add the spawn cell to the map.
			var sandAnimationType = SandAnimationController.GetType(cellForSand, _sands);
            var task = new SpawnSandTask(cellForSand, sandAnimationType);
            GameControllerBase.TaskManager.AddTask(task, false);
            SoundsAdapter.PlaySound("sand spread");
        }

        /// <summary>
        /// Takes the four side neighbours of every sand cell and drops those that are null, holes,
        /// or hold a crowd element, transporter or blocker. It also drops any neighbour with a
        /// fence between it and its sand cell. The survivors are then scanned in priority passes:
        /// empty cells first, then Color6, colored crystal ball, super or chip moves or flower, and
        /// finally star bonus. The first match in the highest pass wins, and null means no
        /// candidate passed.
        /// </summary>
        private CellView FindCellForSand()
        {
            var moveSands = GetContourSandCells();
			var contourSands = new List<CellView>();
			foreach (var sand in moveSands)
			{
				if (sand.to == null)
				{
					continue;
				}

				if (sand.to.CellModel.IsHole())
				{
					continue;
				}

				if (Common.IsCrowdElementInCell(sand.to))
				{
					continue;
				}

				if (GameControllerBase.TransporterController.IsTransporterInCell(sand.to))
				{
					continue;
				}

				if (GameControllerBase.BlockerController.IsCellUnderBlocker(sand.to))
				{
					continue;
				}

				if (GameControllerBase.FenceController.CheckFence(sand.from, sand.to))
				{
					continue;
				}

				contourSands.Add(sand.to);
			}

			// Within a pass, order follows the enumeration of _sands and then the down, up, right,
			// left order of GetContourSandCells. A cell next to two sand cells appears twice in
			// the list.
			foreach (var cellView in contourSands)
				if (cellView.IsCellEmpty)
				{
					return cellView;
				}

			foreach (var cellView in contourSands)
				if (Common.IsColor6InCell(cellView))
				{
					return cellView;
				}

			foreach (var cellView in contourSands)
				if (Common.IsCrystalBallTypeInCell(cellView, GameElementCrystalBall.CrystalBallType.Colored))
				{
					return cellView;
				}

			foreach (var cellView in contourSands)
				if (Common.IsSuperInCell(cellView) || Common.IsChipMovesInCell(cellView) ||
					Common.IsFlowerInCell(cellView))
				{
					return cellView;
				}

			foreach (var cellView in contourSands)
				if (Common.IsStarBonusInCell(cellView))
				{
					return cellView;
				}

			return null;
		}

		private MoveSand[] GetContourSandCells()
		{
			// Each sand cell fills exactly four slots, so the array is always full. Entries whose
			// target is null are skipped later by FindCellForSand.
			MoveSand[] moveSands = new MoveSand[_sands.Count * 4];
			var index = 0;
			foreach (var sandKey in _sands.Keys)
			{
				moveSands[index] = new MoveSand
				{
					from = _sands[sandKey],
					to = GameControllerBase.GameFieldController.GetCellView(sandKey.Row + 1, sandKey.Column)
				};
				index++;
				moveSands[index] = new MoveSand
				{
					from = _sands[sandKey],
					to = GameControllerBase.GameFieldController.GetCellView(sandKey.Row - 1, sandKey.Column)
				};
				index++;
				moveSands[index] = new MoveSand
				{
					from = _sands[sandKey],
					to = GameControllerBase.GameFieldController.GetCellView(sandKey.Row, sandKey.Column + 1)
				};
				index++;
				moveSands[index] = new MoveSand
				{
					from = _sands[sandKey],
					to = GameControllerBase.GameFieldController.GetCellView(sandKey.Row, sandKey.Column - 1)
				};
				index++;
			}

			return moveSands;
		}
    
		/// <summary>
		/// Only the sand map is emptied; the stored turn keeps its value and the borders are not
		/// rebuilt.
		/// </summary>
		public void Clear() {
			if (_sands != null && _sands.Count > 0) {
				_sands.Clear();
			}
		}

	    /// <summary>
	    /// Dictionary key for _sands; default struct equality compares both fields, so two
	    /// positions with the same row and column find the same entry.
	    /// </summary>
	    public struct Position
	    {
		    public int Row;
		    public int Column;
	    }

		/// <summary>
		/// Pairs a sand cell with one side neighbour so the fence between the two can be checked.
		/// </summary>
		public struct MoveSand
		{
			public CellView from;
			public CellView to;
		}
    }
}
