/*
 * Moves water lilies, together with the elements they carry, along conveyor chains at most once
 * per turn, and tells the swap checks which cells may be used. Init records the conveyor models
 * and their cells, places a lily object on each lily cell and creates the conveyor borders.
 * MoveLilies asks FindMovedCells for each lily's next cell and queues a move or portal task for
 * each lily. It then rewrites the cell-to-element and cell-to-lily mappings and runs the tasks.
 * CanMovePlatform and _lastMoveTurn limit the shift to one per turn.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MatchGame
{
    /// <summary>
    /// Контроллер транспортера
    /// </summary>
    public class TransporterController : MonoBehaviour
    {
        // Ячейки, в которых есть транспортеры
        private List<CellView> _transporterCells;

        // Ячейки, в которых находятся лилии
        private Dictionary<CellView, GameObject> _lilyCells;

        // Информация о транспортерах
        private ConveyorCell[] _transporterModels;

        // Можно двигать лилии?
        public bool CanMovePlatform { get { return _transporterCells.Count > 0 && !(GameControllerBase.Instance.CurrentTurn == _lastMoveTurn); } }
        /// <summary>
        /// Turn number of the last shift, compared with CurrentTurn by CanMovePlatform.
        /// </summary>
        private int _lastMoveTurn;

        public void Init(ConveyorCell[] transporterCells, WaterLilyCell[] waterLilyCells)
        {
            // Null inputs are treated as empty arrays, so a level without conveyors or lilies
            // initialises with empty collections.
            if (transporterCells == null) 
                transporterCells = new ConveyorCell[0];
            if (waterLilyCells == null) 
                waterLilyCells = new WaterLilyCell[0];

            _transporterModels = transporterCells;

            _lilyCells = new Dictionary<CellView, GameObject>();
            _transporterCells = new List<CellView>();
            foreach (var conveyorCell in transporterCells)
            {
                var cell = GameControllerBase.GameFieldController.GetCellView(conveyorCell.Row, conveyorCell.Column);
                // A cell listed by several conveyor models is stored only once.
                if (_transporterCells.Contains(cell)) continue;
                _transporterCells.Add(cell);
            }
            foreach (var lily in waterLilyCells)
            {
                var cell = GameControllerBase.GameFieldController.GetCellView(lily.Row, lily.Column);
                // Dictionary.Add throws on a repeated key, so each lily must sit on a different
                // cell.
                _lilyCells.Add(cell, GameControllerBase.GameObjectsFactory.CreateLily(lily));
            }

            GameControllerBase.BordersController.CreateBorders(BordersController.CellType.Transporter);
        }

        public bool IsTransporterInCell(CellView checkCell)
        {
            if (_transporterCells.Count == 0) return false;
            return _transporterCells.Contains(checkCell);
        }

        public bool IsLilyInCell(CellView checkCell)
        {
            // With no conveyor cells, this reports no lily even if lily objects were created.
            if (_transporterCells.Count == 0) return false;
            return _lilyCells.ContainsKey(checkCell);
        }

        /// <summary>
        /// True when the level has no conveyors, when the cell has no conveyor, or when a lily sits
        /// on the cell; SwapElementsController requires this for both swapped cells.
        /// </summary>
        public bool IsCellWithLilyOrWithoutTransporter(CellView checkCell)
        {
            if (_transporterCells.Count == 0) return true;
            return !IsTransporterInCell(checkCell) || IsLilyInCell(checkCell);
        }

        public void MoveLilies(System.Action onComplete)
        {
            // Если нельзя двигать ячейки, вызываем onComplete и выходим из метода
            if (!CanMovePlatform)
            {
                if (onComplete != null) onComplete();
                return;
            }

            // Ячейки, из которых перемещаются элементы
            var movedCell = FindMovedCells();

            // Сохраняем текущую инфу о ячейках
            var oldCellElements = new Dictionary<CellView, GameObject>(_lilyCells);
            
            // Очищаем текущую информацию о ячейках
            _lilyCells.Clear();

            // Перемещаем элементы и заполняем словарь _lilyCells новой иформацией
            var cellsElements = new Dictionary<CellView, GameElementBaseView>();
            // Lily objects are read from the snapshot, so clearing _lilyCells above loses nothing.
            foreach (var oldCell in movedCell.Keys)
            {
                var toCell = movedCell[oldCell];

                // Позиция назначения
                var toPosition = toCell.transform.localPosition;

                // Элемент, который будем перемещать
                var lily = oldCellElements[oldCell];
                // The source's element view is taken and the source is cleared, but the
                // destination is assigned only in the second loop below. This keeps a chain shift
                // correct: with lilies on A and B moving A→B and B→C, B's own element is read and
                // cleared before A's element is written into B.
                var transporter = oldCell.ElementView;

                cellsElements.Add(toCell, transporter);

                // Adjacent cells get a sliding move task; any other pair, such as the wrap from a
                // chain's last cell to its first, gets a portal task.
                oldCell.ElementView = null;

                // Соседние ячейки?
                if (IsCellsNear(oldCell, toCell))
                {
                    //  делаем задачу для ячеек, находящихся рядом
                    var task = new MoveTransporterTask(lily, transporter, toPosition);
                    GameControllerBase.TaskManager.AddTask(task);
                } 
                else
                {
                    //  делаем задачу для ячеек, находящихся не рядом
                    var task = new PortalTransporterTask(lily, transporter, toPosition);
                    GameControllerBase.TaskManager.AddTask(task);
                }

                _lilyCells.Add(toCell, oldCellElements[oldCell]);
            }

            foreach (var cell in cellsElements.Keys)
            {
                cell.ElementView = cellsElements[cell];
            }

            // Recording the turn makes CanMovePlatform false for the rest of this turn.
            _lastMoveTurn = GameControllerBase.Instance.CurrentTurn;

            // Запускаем задачи перемещения элементов
            GameControllerBase.TaskManager.ProcessTask(onComplete);
        }

        /// <summary>
        /// True only for orthogonal neighbours; diagonal or distant pairs return false.
        /// </summary>
        private static bool IsCellsNear(CellViewBase firstCell, CellViewBase secondCell)
        {
            if (firstCell.CellModel.m_row + 1 == secondCell.CellModel.m_row &&
                firstCell.CellModel.m_column == secondCell.CellModel.m_column)
            {
                return true;
            }

            if (firstCell.CellModel.m_row - 1 == secondCell.CellModel.m_row &&
                firstCell.CellModel.m_column == secondCell.CellModel.m_column)
            {
                return true;
            }

            if (firstCell.CellModel.m_row == secondCell.CellModel.m_row &&
                firstCell.CellModel.m_column + 1 == secondCell.CellModel.m_column)
            {
                return true;
            }

            if (firstCell.CellModel.m_row == secondCell.CellModel.m_row &&
                firstCell.CellModel.m_column - 1 == secondCell.CellModel.m_column)
            {
                return true;
            }

            return false;
        }

        private Dictionary<CellView, CellView> FindMovedCells()
        {
            // Ключ - из какой ячейки переносится лилия, значение - в какую
            var results = new Dictionary<CellView, CellView>();

            if (_transporterModels.Length == 0) return results;

            // Сначала нужно получить все цепочки конвейеров
            var conveyorChains = new Dictionary<int, List<CellView>>();
            // Cells are grouped by ConveyorId in the order the models were given, and that order
            // sets the direction of travel.
            foreach (var model in _transporterModels)
            {
                var chainId = model.ConveyorId;
                if (!conveyorChains.ContainsKey(chainId)) conveyorChains.Add(chainId, new List<CellView>());
                var cell = GameControllerBase.GameFieldController.GetCellView(model.Row, model.Column);
                var chain = conveyorChains[chainId];
                if (!chain.Contains(cell)) chain.Add(cell);
            }

            // Теперь для каждой цепочки определяем, какие лилии куда двигаются
            foreach (var conveyorChain in conveyorChains.Keys)
            {
                var cells = conveyorChains[conveyorChain];

                CellView lastLilyCell = null;
                // Each lily moves to the next cell in its chain, and a lily on the last cell wraps
                // to the first. For chain [A, B, C] with lilies on A and C, the pair A→B is added
                // at B, nothing is added at C, and C→A is added after the loop.
                foreach (var currentCell in cells)
                {
                    if (lastLilyCell != null)
                    {
                        results.Add(lastLilyCell, currentCell);
                    }

                    lastLilyCell = _lilyCells.ContainsKey(currentCell) ? currentCell : null;
                }

                if (lastLilyCell != null)
                {
                    results.Add(lastLilyCell, cells.First());
                }
            }

            return results;
        }
    }
}
