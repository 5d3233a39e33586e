/*
 * Turns player input on the game field into swap requests, either by dragging from a cell or by
 * tapping two cells in turn. A drag starts when SelectedCell is set. Update then polls the mouse
 * or touches each frame and, once DetectedSwapController reports a pointer position that can swap,
 * finds the neighbour and hands it to Swap. Taps arrive through DetectClick, which holds one
 * tapped cell in m_selectedCellbyClick until a second tap swaps it, activates it or deselects it.
 * Both paths run the same element, tutorial and transporter checks before calling
 * MatchLogic.Instance.Turn. Outside active bonuses, Lock and Unlock gate both paths.
 */
using UnityEngine;

namespace MatchGame
{
    /// <summary>
    /// контроллер свапа элементов
    /// </summary>
    public class SwapElementsController : MonoBehaviour
    {
        /// <summary>
        /// Direction of the attempted swap; GetCellNearByPosition fills it through its out
        /// parameter, and NoPossibilityOfSwap receives it for the refused-swap feedback.
        /// </summary>
        public enum Direction
        {
            up,
            donw,
            left,
            right
        }
        /// <summary>
        /// Экранная позиция выбранной клетки
        /// </summary>
        private Vector2 m_startSelectedpont = Vector2.zero;
        /// <summary>
        /// Выбранная клетка для определения направления свапа
        /// </summary>
        private CellView m_CelectedCell;
        public CellView SelectedCell
        {
            get
            {
                return m_CelectedCell;
            }
            set
            {
                // While locked, assignments are dropped, so a drag cannot start; computing the
                // screen point below needs m_camera to be set.
                if (m_isLocked)
                    return;
                m_CelectedCell = value;
                if (m_CelectedCell != null)
                    m_startSelectedpont = m_camera.WorldToScreenPoint(m_CelectedCell.gameObject.transform.position);
            }
        }

        /// <summary>
        /// Выбранная клетка для клика
        /// </summary>
        private CellView m_selectedCellbyClick;
        /// <summary>
        /// Камера с игрового поля
        /// </summary>
        public Camera m_camera;
        /// <summary>
        /// Коэффициент,определяющий с какой дистанции можно перестанавливать блоки
        /// </summary>
        private const float m_sqDistance = 2500;
        /// <summary>
        /// Состояние доступности управлениям
        /// </summary>
        private bool m_isLocked;

        /// <summary>
        /// Cancels any tapped selection and clears the drag cell through the field before setting
        /// the flag, so no selection survives into the locked period.
        /// </summary>
        public void Lock()
        {
            CancelClick();
            m_CelectedCell = null;
            m_isLocked = true;
        }
        /// <summary>
        /// Last direction computed by Update; it keeps its value until the next drag reaches a
        /// neighbour.
        /// </summary>
        Direction _TurnDirection;
        public Direction GetDirection()
        {
            return _TurnDirection;
        }
        public void Unlock()
        {
            m_isLocked = false;
        }

        public bool isLocked()
        {
            return m_isLocked;
        }

        private void Update()
        {
            // Update does nothing until a drag has started on a cell; a completed level or an
            // active bomb or swap bonus also stops drag swaps.
            if (SelectedCell == null)
                return;

            if (GameControllerBase.TargetController.IsLogicStatesTargetsCompleted())
                return;

            if (GameControllerBase.BonusController.IsActiveBonus(BonusController.BonusType.BombBonus)
                || GameControllerBase.BonusController.IsActiveBonus(BonusController.BonusType.SwapBonus))
                return;

            // With no touches the mouse position is used, converted into local coordinates of the
            // game field view's RectTransform, the space DetectedSwapController is given.
            if (Input.touchCount == 0)
            {
                Vector2 mouseTouchLocation;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(UiController.Instance.m_GameFieldView.transform as RectTransform, Input.mousePosition, m_camera, out mouseTouchLocation);

                if (DetectedSwapController.CanSwapCellToPosition(this.SelectedCell, mouseTouchLocation))
                {
                      var tmp= DetectedSwapController.GetCellNearByPosition(this.SelectedCell, mouseTouchLocation, out _TurnDirection);
                      
                      Swap(tmp);
                }
            }
            else
            {
                // Touches are checked in index order and the loop stops at the first one that can
                // swap, so at most one swap starts per frame even with several fingers down.
                for(int i=0;i< Input.touchCount;i++)
                {
                    var touch = Input.GetTouch(i);
                    Vector2 mouseTouchLocation;
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(UiController.Instance.m_GameFieldView.transform as RectTransform, touch.position, m_camera, out mouseTouchLocation);

                    if (DetectedSwapController.CanSwapCellToPosition(this.SelectedCell, mouseTouchLocation))
                    {
                        var cell= DetectedSwapController.GetCellNearByPosition(this.SelectedCell, mouseTouchLocation, out _TurnDirection);
                        Swap(cell);
                        break;
                    }

                }
            }
         
        }

        /// <summary>
        /// Hand-off from a drag: captures the dragged cell, then clears SelectedCell so Update
        /// stops polling before the turn is even checked.
        /// </summary>
        private void Swap(CellView to)
        {
            if (m_selectedCellbyClick)
            {
                m_selectedCellbyClick.OnDeselect();
                m_selectedCellbyClick = null;
            }

            CellView selectedCell = m_CelectedCell;
            this.SelectedCell = null;

            // A missing neighbour or a hole refuses the swap and plays the refusal feedback on the
            // dragged element in the last computed direction.
            if ((to == null) || to.CellModel.IsHole())
            {
                this.SelectedCell = null;
                selectedCell.ElementView.NoPossibilityOfSwap(_TurnDirection);
                return;
            }

            // An empty destination is tested as a swap with a fresh GameElementEmpty, so each
            // element type decides whether it may move into empty space.
            bool canSwapEmptyElement = to.IsCellEmpty && selectedCell.ElementView.ElementModel.CanSwapWith(new GameElementEmpty());
            bool canSwapWithElement = !to.IsCellEmpty && selectedCell.ElementView.ElementModel.CanSwapWith(to.ElementView.ElementModel);
            if (canSwapEmptyElement || canSwapWithElement)
            {
                bool isClickByTutorialAllowedForCell0 = GameControllerBase.TutorialController.IsClickAllowedForCell(selectedCell);
                bool isClickByTutorialAllowedForCell1 = GameControllerBase.TutorialController.IsClickAllowedForCell(to);
                // Both cells must pass the tutorial check, and each must either have no
                // transporter or carry a lily; if any of these fails, the drag ends with no
                // feedback.
                if (isClickByTutorialAllowedForCell0 && isClickByTutorialAllowedForCell1)
                {
                    if (GameControllerBase.TransporterController.IsCellWithLilyOrWithoutTransporter(selectedCell) &&
                        GameControllerBase.TransporterController.IsCellWithLilyOrWithoutTransporter(to))
                    {
                        MatchLogic.Instance.Turn(selectedCell, to);
                    }
                }
            }
            else
            {
                selectedCell.ElementView.NoPossibilityOfSwap(_TurnDirection);
                this.SelectedCell = null;
            }
        }

        /// <summary>
        /// Taps during a bomb or swap bonus end here. Any tap selection is dropped and holes are
        /// ignored. Only under the swap bonus, a cell under a blocker is refused with a log line.
        /// Every other cell goes to BonusController.
        /// </summary>
        private void BonusClick(CellView cell)
        {
            this.CancelClick();

            if (cell.CellModel.IsHole())
                return;

            if (GameControllerBase.BonusController.IsActiveBonus(BonusController.BonusType.SwapBonus))
            {
                if (GameControllerBase.BlockerController.IsCellUnderBlocker(cell))
                {
                    Debug.Log("Cant swap cells while chain on it.");
                    return;
                }
            }

            GameControllerBase.BonusController.SelectCell(cell);
        }

        /// <summary>
        /// Second tap on an already selected super element: MatchLogic handles it as a double click
        /// on that cell.
        /// </summary>
        private void Click(CellView superCellView)
        {
            MatchLogic.Instance.DoubleClickCell(superCellView);
        }

        public void DetectClick(CellView cellView)
        {
            // During a bomb or swap bonus every tap goes to the bonus, even when input is locked or the
            // targets are complete.
            if (GameControllerBase.BonusController.IsActiveBonus(BonusController.BonusType.BombBonus)
                || GameControllerBase.BonusController.IsActiveBonus(BonusController.BonusType.SwapBonus))
            {
                BonusClick(cellView);
                return;
            }

            if (GameControllerBase.TargetController.IsLogicStatesTargetsCompleted())
                return;

            if (m_isLocked)
                return;

            // First tap: only a non-empty, selectable cell that is not under a blocker becomes the
            // tapped selection and is highlighted with OnSelect.
            if (m_selectedCellbyClick == null)
            {
                if (cellView.IsCellEmpty)
                    return;
                if (!cellView.ElementView.ElementModel.CanSelectable())
                    return;
                if (GameControllerBase.BlockerController.IsCellUnderBlocker(cellView))
                    return;

                m_selectedCellbyClick = cellView;
                m_selectedCellbyClick.OnSelect();
            }
            else
            {
                // Tapping the selected cell again activates it when it holds a super element, and
                // otherwise just deselects it.
                if (m_selectedCellbyClick == cellView)
                {
                    if (!cellView.IsCellEmpty && cellView.ElementView.ElementModel.GetElementType() == GameElementBase.ElementType.Super)
                    {
                        CancelClick();
                        Click(cellView);
                    }
                    else
                    {
                        CancelClick();
                    }
                    return;
                }

                // With a bonus star selected, a tap on an empty cell only cancels the selection.
                if (Common.IsBonusStarInCell(m_selectedCellbyClick) && cellView.IsCellEmpty)
                {
                    CancelClick();
                    return;
                }

                // Both cells are copied before CancelClick clears the selection, so the swap below
                // still knows them.
                CellView firstCell = m_selectedCellbyClick;
                CellView secondCell = cellView;

                CancelClick();

                // Accepts only orthogonal neighbours: both differences must be at most 1 and must
                // differ from each other. For (3,4) and (3,5) the differences are 0 and 1, so it
                // passes. For (3,4) and (4,5) they are 1 and 1, a diagonal, so it fails. A
                // non-adjacent second tap just clears the selection and does not start a new one.
                if (Mathf.Abs(firstCell.CellModel.m_row - secondCell.CellModel.m_row) <= 1
                    && Mathf.Abs(firstCell.CellModel.m_column - secondCell.CellModel.m_column) <= 1
                    && (Mathf.Abs(firstCell.CellModel.m_row - secondCell.CellModel.m_row) != Mathf.Abs(firstCell.CellModel.m_column - secondCell.CellModel.m_column)))
                {
                    bool canSwapEmptyElement = secondCell.IsCellEmpty && firstCell.ElementView.ElementModel.CanSwapWith(new GameElementEmpty());
                    bool canSwapWithElement = !secondCell.IsCellEmpty && firstCell.ElementView.ElementModel.CanSwapWith(secondCell.ElementView.ElementModel);

                    if (canSwapEmptyElement || canSwapWithElement)
                    {
                        bool isClickByTutorialAllowedForCell0 = GameControllerBase.TutorialController.IsClickAllowedForCell(firstCell);
                        bool isClickByTutorialAllowedForCell1 = GameControllerBase.TutorialController.IsClickAllowedForCell(secondCell);
                        if (isClickByTutorialAllowedForCell0 && isClickByTutorialAllowedForCell1)
                        {
                            if (GameControllerBase.TransporterController.IsCellWithLilyOrWithoutTransporter(firstCell) &&
                                GameControllerBase.TransporterController.IsCellWithLilyOrWithoutTransporter(secondCell))
                            {
                                MatchLogic.Instance.Turn(firstCell, secondCell);
                            }
                        }
                    }
                }

                m_selectedCellbyClick = null;
            }
        }

        /// <summary>
        /// Removes the tap highlight through OnDeselect and forgets the selection; does nothing
        /// when no cell is tapped.
        /// </summary>
        public void CancelClick()
        {
            if (m_selectedCellbyClick)
            {
                m_selectedCellbyClick.OnDeselect();
                m_selectedCellbyClick = null;
            }
        }
    }
}
