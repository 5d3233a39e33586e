/*
 * Shows a coloured match element that must be bound to its GameElementColor with Initialize before
 * Unity's Start runs; Start throws otherwise. Initialize works only once and sets both the typed
 * model and the base ElementModel. On Kill, after the base bookkeeping, the element looks for a
 * Color6Target of its colour. While that target is not yet logically complete, it replaces the
 * queued kill task with one that flies to the target's transform.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MatchGame
{
    public class GameElementColorView : GameElementBaseView
    {
        #region Fields

        /// <summary>
        /// Read through SpriteName, which rejects null or empty values.
        /// </summary>
        [SerializeField]
        private string spriteName;

        /// <summary>
        /// модель цветного элемента
        /// </summary>
        private GameElementColor m_colorElementModel;

        private bool _isElementInitialized;

        #endregion

        #region Properties

        /// <summary>
        /// Цветной элемент по своей сути.
        /// </summary>
        public GameElementColor ColorElementModel
        {
            get { return m_colorElementModel; }
        }

        public string SpriteName
        {
            get
            {
                // Throws NullReferenceException rather than returning an empty name, so a prefab
                // without a serialized name fails at first use.
                if (string.IsNullOrEmpty(spriteName))
                    throw new System.NullReferenceException("Sprite name can't be null");

                return spriteName;
            }
        }

        #endregion

        #region IInit

        /// <summary>
        /// установка модели
        /// </summary>
        /// <param name="colorElementModel">модель для отображение</param>
        public void Initialize(GameElementColor colorElementModel)
        {
            // A second call only logs a warning and keeps the first model.
            if (_isElementInitialized)
            {
                Debug.LogWarning("Невозможно повторно инициализировать цветной элемент.");
                return;
            }

            m_colorElementModel = colorElementModel;
            // Setting ElementModel as well lets base members such as TryKill and
            // GetGameElementStatisticKey work on the same model.
            ElementModel = colorElementModel;
            _isElementInitialized = true;
        }

        /// <summary>
        /// проверка, что элемент был инициализирован до начала работы
        /// </summary>
        public void Start()
        {
            if (_isElementInitialized)
            {
                return;
            }

            throw new System.InvalidOperationException("Цветной элемент не инициализирован. Перед началом работы, необходимо вызвать метод инициализации Initialize иначе, дальнейшая работа с цветным элементом невозможна.");
        }

        #endregion

        #region Kill

        public override void Kill(CellView.KillEnemyParams killParams)
        {
            base.Kill(killParams);

            TargetController.TargetType t;
            if (IsColorElementInTargets(out t))
            {
                if (t != TargetController.TargetType.TargetNone)
                {
                    if (GameControllerBase.TargetController.IsLogicStateTargetCompleted(t))
                    {
                        return;
                    }

                    var target = GameControllerBase.TargetController.GetTargetTransform(t);
                    // The plain task added by base.Kill is removed by ID, so only the flying task
                    // stays with the TaskManager.
                    GameControllerBase.TaskManager.RemoveTask(m_killGameElementTask.ID);
                    m_killGameElementTask = new KillGameElementTask((RectTransform)target, this, killParams,
                        GetGameElementStatisticKey());
                    GameControllerBase.TaskManager.AddTask(m_killGameElementTask);
                }
            }
        }

        /// <summary>
        /// Возможно ли засчитать убийство цветного элемента в счет выполнения одной из таргет
        /// </summary>
        /// <param name="colorElementTargetType">тип цели</param>
        /// <returns>засчитывается/не засчитывается</returns>
        public bool IsColorElementInTargets(out TargetController.TargetType colorElementTargetType)
        {
            var targetTypes = System.Enum.GetValues(typeof(TargetController.TargetType));
            // The first target type in enum order whose target is a Color6Target of the same
            // colour wins. Types without a Color6Target are skipped.
            foreach (TargetController.TargetType target in targetTypes)
            {
                TargetBase targetBase = GameControllerBase.TargetController.GetTarget(target);
                Color6Target color6Target = targetBase as Color6Target;
                if (color6Target != null)
                {
                    // Needs Initialize to have run, since ColorElementModel is read here.
                    if (color6Target.Color == ColorElementModel.m_Color)
                    {
                        colorElementTargetType = target;
                        return true;
                    }
                }
            }
            colorElementTargetType = TargetController.TargetType.TargetNone;
            return false;
        }

        #endregion
    }
}
