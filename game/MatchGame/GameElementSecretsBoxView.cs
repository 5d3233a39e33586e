/*
 * Draws a secrets box element whose six image parts are tinted by one of six inspector colour
 * presets, and opens it when it is killed. Init must run after the base view has its ElementModel,
 * because it reads the box colour and caches the typed model that TryKill later uses for the
 * statistic key. TryKill builds the stored element from the model's description, puts it in the
 * box's cell hidden, updates the field statistics and queues an OpenSecretsBoxTask. When that task
 * completes, the stored element is shown and starts its elastic move.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MatchGame
{
    /// <summary>
    /// The box view stays on the field while it opens; the cell's element slot is handed to the
    /// element that comes out of the box.
    /// </summary>
    public class GameElementSecretsBoxView : GameElementBaseView
    {
        #region Inspector Variables

        [Space]
        [Header("Secrets Box Pieces Images")]

        [SerializeField, Tooltip("Box Body Image")]
        Image _bodyImage = null;

        [SerializeField, Tooltip("Box Stroke Body Image")]
        Image _bodyStrokeImage = null;

        [SerializeField, Tooltip("Box Cap Image")]
        Image _capImage = null;

        [SerializeField, Tooltip("Box Cap Stroke Image")]
        Image _capStrokeImage = null;

        [SerializeField, Tooltip("Box Cap Spot Image")]
        Image _capSpotImage = null;

        [SerializeField, Tooltip("Box Cap Picture Image")]
        Image _capPictureImage = null;

        [Space]
        [Header("Box Color Settings")]
        [SerializeField, Tooltip("Setting For Green Box")]
        SecretBoxColorSetting _greenBoxSetting;

        [SerializeField, Tooltip("Setting For Blue Box")]
        SecretBoxColorSetting _blueBoxSetting;

        [SerializeField, Tooltip("Setting For Red Box")]
        SecretBoxColorSetting _redBoxSetting;

        [SerializeField, Tooltip("Setting For Yellow Box")]
        SecretBoxColorSetting _yellowBoxSetting;

        [SerializeField, Tooltip("Setting For Black Box")]
        SecretBoxColorSetting _blackBoxSetting;

        [SerializeField, Tooltip("Setting For White Box")]
        SecretBoxColorSetting _whiteBoxSetting;

        #endregion Inspector Variables

        /// <summary>
        /// Set only by Init; TryKill and GetElementFromBox expect it to be filled before they run.
        /// </summary>
        public GameElementSecretsBox SecretsBoxModel { get; protected set; }

        public virtual void Init()
        {
            // The cast throws InvalidCastException if the view was given a model of another
            // element type.
            SecretsBoxModel = (GameElementSecretsBox)ElementModel;

            // Each real colour picks its own preset; None, or any value not listed, throws
            // ArgumentOutOfRangeException, so a box must always carry a colour.
            switch (SecretsBoxModel.BoxColor)
            {
                case GameElementColor.Color.Blue:
                    SetSetting(_blueBoxSetting);
                    break;
                case GameElementColor.Color.Green:
                    SetSetting(_greenBoxSetting);
                    break;
                case GameElementColor.Color.Red:
                    SetSetting(_redBoxSetting);
                    break;
                case GameElementColor.Color.Yellow:
                    SetSetting(_yellowBoxSetting);
                    break;
                case GameElementColor.Color.Black:
                    SetSetting(_blackBoxSetting);
                    break;
                case GameElementColor.Color.White:
                    SetSetting(_whiteBoxSetting);
                    break;
                case GameElementColor.Color.None:
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Each of the six images must be assigned in the inspector, or tinting fails on the first
        /// unassigned one.
        /// </summary>
        void SetSetting(SecretBoxColorSetting setting)
        {
            _bodyImage.color = setting.BodyColor;
            _bodyStrokeImage.color = setting.BodyStrokeColor;
            _capImage.color = setting.CapColor;
            _capStrokeImage.color = setting.CapStrokeColor;
            _capSpotImage.color = setting.CapSpotColor;
            _capPictureImage.color = setting.CapPictureColor;
        }

        /// <summary>
        /// Always returns false, so a caller that kills only on true leaves this view alive while
        /// the opening task plays.
        /// </summary>
        public override bool TryKill(CellView.KillEnemyParams killParams)
        {
            // Stays null when the box holds nothing; the cell is then cleared and the completion
            // callback returns early.
            GameElementBaseView spawnedElement = null;

            // The stored element is described through GetElementFromBox, which turns the box's
            // stored type into the element's own type.
            if (GetElementFromBox().m_type != GameElementBase.ElementType.Empty)
            {
                // Spawn gameElement from box, hidden until the box opens
                spawnedElement = GameControllerBase.GameObjectsFactory.CreateGameElement(GetElementFromBox());
                spawnedElement.HideElement();
            }

            // The cell at the kill position gets the new element at once, even while it is still
            // hidden.
            CellView cell = GameControllerBase.GameFieldController.GetCellView(killParams.Row, killParams.Column);
            cell.ElementView = spawnedElement;

            // The key is "SecretsBox_" followed by the box's match colour. DeleteFromStatistic
            // throws if that key was never added, so the box must have been counted when it was
            // placed.
            string statKey = GameFieldControllerStatsKeyGenerator.GenerateKey(SecretsBoxModel);
            GameControllerBase.GameFieldController.Stats.DeleteFromStatistic(statKey, false);
            GameControllerBase.GameFieldController.Stats.AddDestroyStat(statKey);

            m_killGameElementTask = new OpenSecretsBoxTask(this);
            // The callback captures spawnedElement, so the element appears only after the opening
            // animation finishes.
            m_killGameElementTask.OnTaskCompleted += () =>
            {
                if (spawnedElement == null)
                {
                    return;
                }

                spawnedElement.ShowElement();
                spawnedElement.StartElasticMove();
            };

            GameControllerBase.TaskManager.AddTask(m_killGameElementTask, false);

            // Linking the task to the visual state lets the caller wait for the box to open.
            if (killParams.VisualState != null)
            {
                killParams.VisualState.Tasks.Add(m_killGameElementTask);
            }

            return false;
        }

        /// <summary>
        /// Return description of staying in Secret Box
        /// </summary>
        public virtual GameObjectsFactory.ElementDescription GetElementFromBox()
        {
            // The copy keeps the source description's colour, levels and pearl count and replaces
            // its type with the stored type. The box level is reset to None and the position is
            // rebuilt from this view's local position, so the new element lands in the same cell
            // as the box.
            GameObjectsFactory.ElementDescription ed = ElementModel.GetDescription();

            Vector2 pos = gameObject.transform.localPosition;
            int r = 0, c = 0;

            // Row and column start at 0 and are filled by the factory from the local x/y position.
            GameControllerBase.GameObjectsFactory.FromXYposToCellPos(pos, ref r, ref c);

            return new GameObjectsFactory.ElementDescription()
            {
                m_type = ed.m_storedType,
                m_SuperType = ed.m_SuperType,
                m_colour = ed.m_colour,
                m_BoxLevel = BoxModel.BoxLevels.None,
                m_pos = pos,
                m_Row = r,
                m_Column = c,
                m_levelChipMoves = ed.m_levelChipMoves,
                m_stoneLevel = ed.m_stoneLevel,
                m_flowerLevel = ed.m_flowerLevel,
                m_pearlCount = ed.m_pearlCount
            };
        }

        #region Inner Classes

        /// <summary>
        /// Serializable so the six colours can be edited per box colour in the inspector; each
        /// field feeds the image with the matching name.
        /// </summary>
        [System.Serializable]
        public struct SecretBoxColorSetting
        {
            public Color BodyColor;
            public Color BodyStrokeColor;

            public Color CapColor;
            public Color CapStrokeColor;

            public Color CapSpotColor;
            public Color CapPictureColor;
        }

        #endregion Inner Classes
    }
}
