/*
 * Shows a sand tile and handles its removal. On Start it picks the simple or generative image,
 * registers with SandController and hides any element spawned beneath it. TryKill refuses
 * generative sand. For simple sand it updates the statistics, clears the cell and queues a
 * KillSandTask. If an element is hidden inside, that element is moved out from under the sand and
 * placed in the cell while still hidden, then shown with an elastic move once the task completes.
 * GetElementFromSand builds the description of the stored element at the sand's cell.
 */
using System;
using UnityEngine;

namespace MatchGame
{
    public class GameElementSandView : GameElementBaseView
    {
        [Tooltip("Simple")]
        [SerializeField]
        private GameObject _simpleImage;
        [Tooltip("Generate")]
        [SerializeField]
        private GameObject _generateImage;

        /// <summary>
        /// The view of the element inside the sand. It stays hidden until the sand's kill task
        /// completes.
        /// </summary>
        public GameElementBaseView SpawnedElement { get; set; }

        public GameElementSand SandModel
        {
            get
            {
                return ElementModel as GameElementSand;
            }
        }

        /// <summary>
        /// Without a model nothing happens. Without a GameController instance only the image is
        /// set, and registration and hiding are skipped.
        /// </summary>
        private void Start()
        {
            if (ElementModel == null)
            {
                return;
            }
            SetTypeImage(ElementModel.GetDescription().m_sandType);
            if (GameController.Instance == null)
            {
                return;
            }
            
            GameController.SandController.AddSand(this);
            if (SpawnedElement == null)
            {
                return;
            }
            SpawnedElement.HideElement();
        }

        private void SetTypeImage(GameElementSand.SandType type)
        {
            // If either image is unassigned, the method returns before the switch. In that case
            // even None does not throw.
            if (_simpleImage == null || _generateImage == null)
            {
                return;
            }

            switch (type)
            {
                case GameElementSand.SandType.Generative:
                    _simpleImage.SetActive(false);
                    _generateImage.SetActive(true);
                    break;
                case GameElementSand.SandType.Simple:
                    _simpleImage.SetActive(true);
                    _generateImage.SetActive(false);
                    break;
                // None is rejected the same way as an unknown value, so the sand must have been
                // built as Simple or Generative.
                case GameElementSand.SandType.None:
                    throw new ArgumentOutOfRangeException("type", type, null);
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }

        public override bool TryKill(CellView.KillEnemyParams killEnemyParams)
        {
            // Generative sand cannot be removed: no statistics change and nothing is queued.
            if (SandModel.Type == GameElementSand.SandType.Generative)
            {
                return false;
            }

            var elementKey = GetGameElementStatisticKey();

            GameController.GameFieldController.Stats.DeleteFromStatistic(elementKey);
            GameController.GameFieldController.Stats.AddDestroyStat(elementKey);

            var cellView = GameController.GameFieldController.GetCellView(killEnemyParams.Row, killEnemyParams.Column);
            // The cell is cleared first. If an element is hidden inside, it is put back into the
            // cell below.
            cellView.ElementView = null;

            m_killGameElementTask = new KillSandTask(this, elementKey);
            GameController.TaskManager.AddTask(m_killGameElementTask);

            if (killEnemyParams.VisualState != null)
            {
                killEnemyParams.VisualState.Tasks.Add(m_killGameElementTask);
            }

            if (SpawnedElement != null)
            {
                SpawnedElement.StopElasticMove(true);
                // Moves the hidden element from beneath the sand to m_GameObjectsView. It stays
                // hidden until the kill task completes.
                SpawnedElement.transform.SetParent(UiController.Instance.m_GameObjectsView.transform);
                SpawnedElement.HideElement();
                SpawnedElement.OnObjectReleased(killEnemyParams.Row, killEnemyParams.Column);
                cellView.ElementView = SpawnedElement;
            }

            // SpawnedElement is checked again when the task completes because its setter is public
            // and it may have changed in the meantime.
            m_killGameElementTask.OnTaskCompleted += () =>
            {
                if (SpawnedElement != null)
                {
                    SpawnedElement.ShowElement();
                    SpawnedElement.StartElasticMove();
                }
            };

            return false;
        }

        public override void Touch(TouchController.TouchParams touchParams)
        {
            var killParams = new CellView.KillEnemyParams
            {
                Column = touchParams.Column,
                Row = touchParams.Row
            };

            TryKill(killParams);
        }

        /// <summary>
        /// The cell is recomputed from the local position rather than read from the model. The
        /// stored type becomes m_type and the box level is reset to None. For example, sand holding
        /// a Flower of flower level 2 gives a Flower description of level 2 at the sand's cell.
        /// </summary>
        public virtual GameObjectsFactory.ElementDescription GetElementFromSand()
        {
            var description = ElementModel.GetDescription();
            var localPos = gameObject.transform.localPosition;
            int row = 0;
            int column = 0;
            GameController.GameObjectsFactory.FromXYposToCellPos(localPos, ref row, ref column);
            return new GameObjectsFactory.ElementDescription
            {
                m_type = description.m_storedType,
                m_SuperType = description.m_SuperType,
                m_colour = description.m_colour,
                m_BoxLevel = BoxModel.BoxLevels.None,
                m_pos = localPos,
                m_Row = row,
                m_Column = column,
                m_levelChipMoves = description.m_levelChipMoves,
                m_stoneLevel = description.m_stoneLevel,
                m_flowerLevel = description.m_flowerLevel
            };
        }
    }
}
