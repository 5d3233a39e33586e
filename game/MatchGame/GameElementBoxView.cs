/*
 * Shows a locked box whose parts are tinted by its colour and shown or hidden by its level.
 * FactoryInit must run once the BoxModel is assigned: it picks one of seven colour sets and
 * applies it, then sets the images for the level. Each accepted hit goes through TryKill, which
 * moves the statistics from the old level to the new one, downgrades the model and queues a
 * KillBoxTask. When the box dies, TryKill also creates the element stored inside and keeps it
 * hidden until the task runs its kill action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MatchGame
{
    /// <summary>
    /// предоставляет доступ к объекту ящика (который с замком)
    /// </summary>
    public class GameElementBoxView : GameElementBaseView
    {
        /// <summary>
        /// Eleven part images wired in the Inspector. SetColors tints nine of them, and SetImage
        /// toggles all eleven.
        /// </summary>
        [SerializeField, Tooltip("Components for set color box")] private BoxComponents _components;
        [SerializeField, Tooltip("Components colors for red box")] private BoxComponentsColor _redBoxColors;
        [SerializeField, Tooltip("Components colors for green box")] private BoxComponentsColor _greenBoxColors;
        [SerializeField, Tooltip("Components colors for black box")] private BoxComponentsColor _blackBoxColors;
        [SerializeField, Tooltip("Components colors for blue box")] private BoxComponentsColor _blueBoxColors;
        [SerializeField, Tooltip("Components colors for yellow box")] private BoxComponentsColor _yellowBoxColors;
        [SerializeField, Tooltip("Components colors for white box")] private BoxComponentsColor _whiteBoxColors;
        [SerializeField, Tooltip("Components colors for default box")] private BoxComponentsColor _defaultBoxColors;

        /// <summary>
        /// id задачи смены уровня
        /// </summary>
        private int _changeLevelTaskId;

        /// <summary>
        /// The colour set chosen in FactoryInit, kept so that each KillBoxTask gets the same
        /// palette as the box.
        /// </summary>
        private BoxComponentsColor _currentColor;

        #region Properties

        public BoxModel Model { get; private set; }

        #endregion

        #region FactoryMethods

        public void FactoryInit()
        {
            // This is a direct cast, so the element model must already be a BoxModel. It is also
            // stored in Model for use by TryKill and Touch.
            Model = (BoxModel)ElementModel;
            switch (Model.BoxColor)
            {
                // A box with no colour uses the default set; any colour outside the six named ones
                // throws.
                case GameElementColor.Color.None:
                    _currentColor = _defaultBoxColors;
                    break;

                case GameElementColor.Color.Blue:
                    _currentColor = _blueBoxColors;
                    break;

                case GameElementColor.Color.Green:
                    _currentColor = _greenBoxColors;
                    break;

                case GameElementColor.Color.Red:
                    _currentColor = _redBoxColors;
                    break;

                case GameElementColor.Color.Yellow:
                    _currentColor = _yellowBoxColors;
                    break;

                case GameElementColor.Color.Black:
                    _currentColor = _blackBoxColors;
                    break;

                case GameElementColor.Color.White:
                    _currentColor = _whiteBoxColors;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            SetColors(_currentColor);
            SetImage(Model.Level);
        }

        #endregion

        #region Working

        /// <summary>
        /// Copies each of the nine colours to the image of the same name. Nothing is shown or
        /// hidden here; SetImage handles that.
        /// </summary>
        private void SetColors(BoxComponentsColor colors)
        {
            _components.Around.color = colors.Around;
            _components.Up.color = colors.Up;
            _components.Front.color = colors.Front;
            _components.Slot.color = colors.Slot;
            _components.FirstBlink.color = colors.FirstBlink;
            _components.SecondBlink.color = colors.SecondBlink;
            _components.StageBig.color = colors.StageBig;
            _components.StageSmall.color = colors.StageSmall;
            _components.LatchBig.color = colors.LatchBig;
        }

        #region Kill

        public override bool TryKill(CellView.KillEnemyParams killEnemyParams)
        {
            // A box already in the Kill state takes no more hits and queues no task.
            if (Model.State == BoxModel.BoxStates.Kill)
            { return false; }

            if (Model.State != BoxModel.BoxStates.Kill)
            {
                // The key for the level before the hit is removed from the field statistics and
                // counted as one destroyed piece.
                string statisticKey = GameFieldControllerStatsKeyGenerator.GenerateKey(Model.Level);
                GameControllerBase.GameFieldController.Stats.DeleteFromStatistic(statisticKey);
                GameControllerBase.GameFieldController.Stats.AddDestroyStat(statisticKey);
            }

            // The downgrade comes after the old-level key is read and before the new key is built,
            // so each side of the statistics uses the right level.
            Model.DowngradeBoxLevel();

            if (Model.State != BoxModel.BoxStates.Kill)
            {
                // A box that survives is added back to the statistics under the key of the level
                // it now has.
                string statisticKey = GameFieldControllerStatsKeyGenerator.GenerateKey(Model.Level);
                GameControllerBase.GameFieldController.Stats.AddToStatistic(statisticKey);
            }
            else
            {
                // On death, the targets are updated with the key built from the level the model
                // holds after the downgrade.
                string statisticKey = GameFieldControllerStatsKeyGenerator.GenerateKey(Model.Level);
                GameControllerBase.TargetController.UpdateLogicStateTargets(statisticKey);
                GameControllerBase.TargetController.UpdateViewStateTargets(statisticKey);
            }

            KillBoxTask task = new KillBoxTask(this, _currentColor);

            if (Model.State == BoxModel.BoxStates.Kill)
            {
                // The stored element is created now, while the row and column of the hit are
                // known. It is hidden so it does not appear before the task calls
                // ActionOnKillTaskRun.
                var spawnedElement = CreateElement(killEnemyParams.Row, killEnemyParams.Column);
                if (spawnedElement != null)
                {
                    spawnedElement.gameObject.SetActive(false);
                }

                task.ActionOnKillTaskRun += delegate
                {
                    if (spawnedElement != null)
                    {
                        spawnedElement.gameObject.SetActive(true);
                    }
                };
            }
            

            m_killGameElementTask = task;
            GameControllerBase.TaskManager.AddTask(m_killGameElementTask);

            // VisualState may be null, as for hits made through Touch, which sets only Row and
            // Column.
            if (killEnemyParams.VisualState != null)
            {
                killEnemyParams.VisualState.Tasks.Add(m_killGameElementTask);
            }

            // TryKill returns false after doing the damage itself, so callers that follow a true
            // result with Kill do not run the base Kill for a box.
            return false;
        }

        /// <summary> Создать элемент игрового поля </summary>
        private GameElementBaseView CreateElement(int row, int column)
        {
            // Replaces the cell's ElementView with the new element, so the cell no longer points
            // at this box.
            var cellView = GameControllerBase.GameFieldController.GetCellView(row, column);
            return cellView.ElementView = GameControllerBase.GameObjectsFactory.CreateGameElement(GetElementFromBox());
        }

        #endregion

        #region Drag/Touch/Drop

        public override void Touch(TouchController.TouchParams touchParams)
        {
            // A coloured box reacts only to touches of its own colour, while a box with colour
            // None reacts to any touch. For example, a red box ignores a blue touch.
            if (touchParams.Color != Model.BoxColor && Model.BoxColor != GameElementColor.Color.None)
            {
                return;
            }

            var killEnemyParams = new CellView.KillEnemyParams
            {
                Column = touchParams.Column,
                Row = touchParams.Row,
            };

            if (TryKill(killEnemyParams))
            {
                Kill(killEnemyParams);
            }
        }

        #endregion

        #endregion

        #region SetImage

        /// <summary>
        /// сеттер на вьюху 
        /// возможно в дальнейшем потребуется для работы
        /// какая то данная из модели
        /// т.е. 
        /// Должна установить вьюху из модели
        /// </summary>
        /// <param name="level">Описание уровня текущего ящика</param>
        public void SetImage(BoxModel.BoxLevels level)
        {
            // Every part is first turned on, so a level change starts from a full box; the switch
            // then hides parts per level.
            _components.Around.gameObject.SetActive(true);
            _components.Up.gameObject.SetActive(true);
            _components.Front.gameObject.SetActive(true);
            _components.Slot.gameObject.SetActive(true);
            _components.FirstBlink.gameObject.SetActive(true);
            _components.SecondBlink.gameObject.SetActive(true);
            _components.StageBig.gameObject.SetActive(true);
            _components.StageSmall.gameObject.SetActive(true);
            _components.Rivet.gameObject.SetActive(true);
            _components.LatchSmall.gameObject.SetActive(true);
            _components.LatchBig.gameObject.SetActive(true);

            switch (level)
            {
                case BoxModel.BoxLevels.None:
                    throw new ArgumentOutOfRangeException("level", level, null);

                // Level1 keeps LatchSmall and hides both stage images and LatchBig. Level2 hides
                // both stage images and LatchSmall instead. Level3 shows all eleven parts.
                case BoxModel.BoxLevels.Level1:
                    _components.StageBig.gameObject.SetActive(false);
                    _components.StageSmall.gameObject.SetActive(false);
                    _components.LatchBig.gameObject.SetActive(false);
                    break;

                case BoxModel.BoxLevels.Level2:
                    _components.StageBig.gameObject.SetActive(false);
                    _components.StageSmall.gameObject.SetActive(false);
                    _components.LatchSmall.gameObject.SetActive(false);
                    break;

                case BoxModel.BoxLevels.Level3:
                    break;

                default:
                    throw new ArgumentOutOfRangeException("level", level, null);
            }
        }

        #endregion

        #region IOneTypeTransfotmGameElements

        public virtual GameObjectsFactory.ElementDescription GetElementFromBox()
        {
            // The new element takes its type from the box description's stored type. Colour, super
            // type, gun, stone, chip-moves, pearl and flower data are copied across.
            GameObjectsFactory.ElementDescription elementDescription = ElementModel.GetDescription();
            Vector2 position = gameObject.transform.localPosition;
            int row = 0, column = 0;
            // Row and column are worked out from the box's local position, not taken from the hit.
            GameControllerBase.GameObjectsFactory.FromXYposToCellPos(position, ref row, ref column);
            // Box level is reset to None, so the spawned element gets no box level of its own.
            return new GameObjectsFactory.ElementDescription()
            {
                m_type = elementDescription.m_storedType,
                m_SuperType = elementDescription.m_SuperType,
                m_colour = elementDescription.m_colour,
                m_BoxLevel = BoxModel.BoxLevels.None,
                m_gunDescription = elementDescription.m_gunDescription,
                m_pos = position,
                m_Row = row,
                m_Column = column,
                m_stoneLevel = elementDescription.m_stoneLevel,
                m_levelChipMoves = elementDescription.m_levelChipMoves,
                m_pearlCount = elementDescription.m_pearlCount,
                m_flowerLevel = elementDescription.m_flowerLevel
            };
        }

        #endregion

        #region Component structures

        [Serializable]
        public struct BoxComponents
        {
            public Image Around;
            public Image Up;
            public Image Front;
            public Image Slot;
            public Image FirstBlink;
            public Image SecondBlink;
            public Image StageBig;
            public Image StageSmall;
            public Image Rivet;
            public Image LatchSmall;
            public Image LatchBig;
        }

        /// <summary>
        /// Nine colours, one for each tinted part; there are no entries for Rivet or LatchSmall.
        /// </summary>
        [Serializable]
        public struct BoxComponentsColor
        {
            public Color Around;
            public Color Up;
            public Color Front;
            public Color Slot;
            public Color FirstBlink;
            public Color SecondBlink;
            public Color StageBig;
            public Color StageSmall;
            public Color LatchBig;
        }
        
        #endregion

    }
}
