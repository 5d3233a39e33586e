/*
 * Shows a move hint after five seconds without a reset. While not paused and no tutorial is
 * active, Update accumulates frame time. On reaching the limit it stops any running hint and
 * restarts the timer. If Run asked for it, it picks a new candidate from PossibleMatchController,
 * falling back to a star beside a star and then a star beside a Color6 element. The candidate is
 * replayed through a HintEffect on every cycle until Run requests another search or Clear drops
 * it.
 */
using System.Collections.Generic;
using UnityEngine;
using static MatchGame.GameControllerBase;
using MatchGame;
using TMPro;

    
    public class MatchHelperController : MonoBehaviour
    {
        public enum PossibleElement
        {
            Color6,
            Star,
            None
        }

        /// <summary>
        /// Seconds since the last hint cycle; Update compares it against 5.
        /// </summary>
        float deltaTime = 0;

        HintEffect m_hintEffect;
        
        /// <summary>
        /// Set by Run and cleared after one search, so a found candidate keeps being replayed every
        /// cycle until Run asks again.
        /// </summary>
        bool m_NeedUpdatePossibleMatch;
        
        MatchGame.PossibleMatch m_possibleMatch;
        
        bool m_isPause;

        struct CellCoordinat
        {
            public int row;
            public int column;
        }

        public bool IsPause
        {
            get { return m_isPause; }
        }

        /// <summary>
        /// Without stopEffect, the running hint keeps playing and only the timer stops.
        /// </summary>
        public void Pause(bool stopEffect = false)
        {
            m_isPause = true;
            if (stopEffect && m_hintEffect != null) {
                m_hintEffect.Stop(EStopMode.ForceStart, null);
                m_hintEffect = null;
            }
        }

        /// <summary>
        /// Resets the timer only when asked, so a paused count can resume where it left off.
        /// </summary>
        public void Run(bool timerRestart = false, bool isNeedUpdatePossibleMatch = false)
        {
            if (timerRestart) {
                deltaTime = 0;
            }
            m_isPause = false;
            
            m_NeedUpdatePossibleMatch = isNeedUpdatePossibleMatch;
        }

        void Update()
        {
            if (m_isPause) {
                return;
            }

            if (GameControllerBase.TutorialController.IsActivate) {
                return;
            }

            // The frame that reaches the limit does not add its delta, so each cycle lasts about
            // five seconds of unpaused time.
            if (deltaTime >= 5f)
            {
                if (m_hintEffect != null)
                {
                    m_hintEffect.Stop(EStopMode.ForceStart, null);
                    m_hintEffect = null;
                }
                
                deltaTime = 0;

                if (m_NeedUpdatePossibleMatch)
                {
                    m_possibleMatch = GameControllerBase.PossibleMatchController.GetPossibleMatch();
                    m_NeedUpdatePossibleMatch = false;

                    // Fallback order is the controller's own result, then two adjacent stars, then
                    // a star beside a Color6 element.
                    if (m_possibleMatch == null || !m_possibleMatch.IsHavePossibleMatch) {
                        m_possibleMatch = TryFindPossibleMatch(PossibleElement.Star, PossibleElement.Star);
                    }

                    if (m_possibleMatch == null || !m_possibleMatch.IsHavePossibleMatch)
                    {
                        m_possibleMatch = TryFindPossibleMatch(PossibleElement.Star, PossibleElement.Color6);
                    }
                }

                // A null candidate leaves nothing to show, but the timer has still restarted.
                if (m_possibleMatch != null)
                {
                    RunHelp();
                }
            }

            else {
                deltaTime += Time.deltaTime;
            }
        }

        void RunHelp()
        {
            if (m_possibleMatch.PossibleCell != null && m_possibleMatch.PossibleCell != null)
            {
                CellView cell = m_possibleMatch.PossibleCell;
                m_possibleMatch.PossibleCell.ElementView.SwitchMovePreset("default");

				var possibleCell = ((cell.ElementView).transform as RectTransform);
				// MissingCell, BaseCells and every base cell's ElementView must be set, as all are
				// read to configure the effect.
				var missingCell = m_possibleMatch.MissingCell.transform.position;
				var baseCells = new RectTransform[m_possibleMatch.BaseCells.Count];
				for (var i = 0; i < baseCells.Length; i++) {
					baseCells[i] = (m_possibleMatch.BaseCells[i].ElementView).transform as RectTransform;
				}
				
				// The effect is stored so that a later cycle, Pause or Clear can stop it.
				m_hintEffect = GameControllerBase.EffectManager.GetEffect<HintEffect>("HintEffect");
				m_hintEffect.Configuration(possibleCell, missingCell, baseCells);
                m_hintEffect.Play(null, null);
            }
        }
        public PossibleMatch TryFindPossibleMatch(PossibleElement firstElement, PossibleElement secondElement)
        {
            int rows = 0;
            int columns = 0;

            GameControllerBase.GameFieldController.GetLevelDimensions(ref rows, ref columns);
            
            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    CellView cell = GameControllerBase.GameFieldController.GetCellView(row, column);

                    if(cell == null)
                        continue;
                    
                    if (cell.CellModel.IsHole())
                    {
                        continue;
                    }

                    if (GameControllerBase.BlockerController.IsCellUnderBlocker(cell))
                    {
                        continue;
                    }
                    
                    // PossibleElement.None applies no element filter, so any usable cell passes.
                    if (firstElement == PossibleElement.Star) {
                        if (!Common.IsStarBonusInCell(cell)) {
                            continue;
                        }
                    } else if (firstElement == PossibleElement.Color6) {
                        if (!Common.IsColor6InCell(cell)) {
                            continue;
                        }
                    }
                    
                    // Only the four orthogonal neighbours are tried, in the order row+1, row-1,
                    // column+1, column-1.
                    var checkList = new List<CellCoordinat>() {
                    new CellCoordinat() {row = row + 1, column = column},
                    new CellCoordinat() {row = row - 1, column = column},
                    new CellCoordinat() {row = row, column = column + 1},
                    new CellCoordinat() {row = row, column = column - 1},
                };
                    
                    foreach (var checkCell in checkList)
                    {

                        var checkCellView = GameControllerBase.GameFieldController.GetCellView(checkCell.row, checkCell.column);
                        
                        // A fence between the two cells rules out the pair, and this check runs
                        // before the neighbour is tested for null.
                        if (GameControllerBase.FenceController.CheckFence(cell, checkCellView)) {
                            continue;
                        }

                        if (checkCellView == null)
                            continue;
                        
                        if (checkCellView.CellModel.IsHole())
                        {
                            continue;
                        }

                        if (GameControllerBase.BlockerController.IsCellUnderBlocker(checkCellView))
                        {
                            continue;
                        }

                        if (secondElement == PossibleElement.Star) {
                            if (!Common.IsStarBonusInCell(checkCellView)) {
                                continue;
                            }
                        } else if (secondElement == PossibleElement.Color6) {
                            if (!Common.IsColor6InCell(checkCellView)) {
                                continue;
                            }
                        }

                        // The neighbour serves as both the missing cell and the only base cell.
                        // For example, with (Star, Color6), a star at (0,0) and a Color6 element
                        // at (0,1) give PossibleCell (0,0) and MissingCell (0,1), unless the row+1
                        // neighbour matched first.
                        var droppingPart = new PossibleMatch() {
                            BaseCells = new List<CellView>(){checkCellView},
                            PossibleCell = cell,
                            MissingCell = checkCellView,
                            IsHavePossibleMatch = true
                        };

                        return droppingPart;
                        
                    }
                }
                
            }

            // Null when the row-major scan finds no qualifying pair.
            return null;
        }

        public void Clear()
        {
            if (m_hintEffect != null) {
                m_hintEffect.Stop(EStopMode.ForceStart, null);
            }
            m_hintEffect = null;
            deltaTime = 0;
            // Leaves the helper paused, so Run is needed before hints appear again.
            m_isPause = true;
            m_NeedUpdatePossibleMatch = false;
            m_possibleMatch = null;
        }
    }
