/*
 * Tracks one selected board cell, shows a pulsing frame over it and, for a super element, has that
 * element build or clear its explosion area. Select checks IsCanSelect, deselects any previous
 * cell, then places the frame and starts the fade. Update drives the frame's alpha every frame
 * while a selection exists. Deselect and Clear undo this through ClearSuperArea and StopFade,
 * which also forgets the selected cell. The frame is created in OnEnable, so OnEnable must run
 * before Select.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MatchGame
{
    public class SelectElementController : MonoBehaviour
    {
        /// <summary>
        /// Alpha endpoints for the current half-cycle: x is the start value and y the target.
        /// Fading swaps them after each half-cycle, so the frame pulses from 0 to 1 and back to 0.
        /// </summary>
        private Vector2 m_fadingValues = Vector2.zero;

        private Image m_frame;
        private CellView m_selectedCell;
        private bool m_isFading;

        /// <summary>
        /// Despite the name, this holds the seconds elapsed in the current half-cycle. It is reset
        /// to zero on each swap and by StartFade.
        /// </summary>
        private float m_startFadeTime;

        private void OnEnable()
        {
            // Each enable creates a frame from the factory and keeps it hidden until StartFade
            // shows it.
            m_frame = GameControllerBase.GameObjectsFactory.CreateFrame().GetComponent<Image>();
            m_frame.gameObject.SetActive(false);
        }

        private void Update()
        {
            Fading();
        }

        /// <summary>
        /// Select without swap
        /// </summary>
        /// <param name="cell">cell</param>
        public void Select(CellView cell)
        {
            if (!IsCanSelect(cell))
            {
                return;
            }
            if (m_selectedCell != null)
            {
                // Selecting the already selected cell keeps the current selection and lets the
                // fade run on unchanged.
                if (m_selectedCell.IsEqual(cell))
                {
                    return;
                }
                // For a different cell, the old cell's super area is cleared and the frame hidden
                // before the new cell is taken.
                Deselect();
            }
            if (!IsCanSelect(cell))
            {
                return;
            }
            m_selectedCell = cell;
            CreateSuperArea(m_selectedCell);
            m_frame.transform.position = m_selectedCell.transform.position;
            StartFade();
        }

        public void CreateSuperArea(CellView cell)
        {
            if (GameControllerBase.BlockerController.IsCellUnderBlocker(cell))
            {
                return;
            }

            SuperElementBaseView superFigure;
            // GetSF returns true when the cell holds a non-super element, which ends the method
            // here. An empty cell, or a Super-typed element that is not a SuperElementBaseView,
            // leaves superFigure null and ends at the next check.
            if (GetSF(cell, out superFigure))
                return;

            if (superFigure == null)
            {
                return;
            }
            superFigure.GetExplosionArea(cell);
        }

        public void ClearSuperArea(CellView cell)
        {
            SuperElementBaseView superFigure;
            if (GetSF(cell, out superFigure))
                return;

            if (superFigure != null)
            {
                superFigure.ForceClear();
            }
        }

        /// <summary>
        /// Returns true only for a non-empty cell whose element type is not Super. Otherwise it
        /// returns false, with baseView set to the cast element for Super types and left null for
        /// empty cells.
        /// </summary>
        private static bool GetSF(CellView cell, out SuperElementBaseView baseView)
        {
            baseView = null;
            if (cell.ElementView == null)
            {
                return false;
            }
            if (cell.ElementView.ElementModel.GetElementType() != GameElementBase.ElementType.Super)
            {
                return true;
            }
    
            baseView = cell.ElementView as SuperElementBaseView;
            return false;
        }

        public void Deselect()
        {
            if (m_selectedCell == null)
            {
                return;
            }
            ClearSuperArea(m_selectedCell);
            StopFade();
        }

        /// <summary>
        /// Is it possible for element.CanSelectable
        /// </summary>
        /// <param name="cell">Cell</param>
        /// <returns></returns>
        private bool IsCanSelect(CellView cell)
        {
            if (cell.CellModel.IsHole())
            {
                return false;
            }
            if (cell.IsCellEmpty)
            {
                return false;
            }
            if (GameControllerBase.BlockerController.IsCellUnderBlocker(cell))
            {
                return false;
            }
            // A cell that passes the hole, emptiness and blocker checks is selectable whenever the
            // swap bonus is active, even if its element's CanSelectable is false.
            if (GameControllerBase.BonusController.IsActiveBonus(BonusController.BonusType.SwapBonus)
                || cell.ElementView.ElementModel.CanSelectable())
            {
                return true;
            }
            return false;
        }

        private void StartFade()
        {
            m_startFadeTime = 0.0f;
            m_fadingValues.x = 0.0f;
            m_fadingValues.y = 1.0f;
            m_frame.gameObject.SetActive(true);
            m_isFading = true;
        }

        private void Fading()
        {
            if (m_isFading)
            {
                Color color = m_frame.color;
                // Example: 0.365 s into a rising half-cycle gives alpha Lerp(0, 1, 0.5) = 0.5.
                // Lerp clamps its factor, so the frame past 0.73 s still shows exactly the end
                // value.
                color.a = Mathf.Lerp(m_fadingValues.x, m_fadingValues.y, m_startFadeTime / 0.73f);
                (m_frame as Graphic).color = color;
                if (m_startFadeTime >= 0.73f)
                {
                    // At the end of a half-cycle the time restarts and the endpoints swap, so the
                    // next half runs from 1 back to 0.
                    m_startFadeTime = 0.0f;
                    float change = m_fadingValues.x;
                    m_fadingValues.x = m_fadingValues.y;
                    m_fadingValues.y = change;
                }
                else
                {
                    m_startFadeTime += Time.deltaTime;
                }
            }
        }

        private void StopFade()
        {
            m_isFading = false;
            Color color = m_frame.color;
            color.a = 0f;
            (m_frame as Graphic).color = color;
            // Clearing the selection here is what lets the next Select call start a fresh
            // selection instead of returning early.
            m_selectedCell = null;
            m_frame.gameObject.SetActive(false);
        }

        public void Clear()
        {
            Deselect();
        }
    }
}
