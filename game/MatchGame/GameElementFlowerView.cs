/*
 * Shows a flower that grows petals as it is hit with its own color, is killed once fully grown,
 * and may then fly to a flower target. Init reads the model, creates a hidden fly copy next to
 * this view and shows the color set and petals for the model's color and grade. Touch passes only
 * touches of the flower's color to TryKill. Below ThirdGrade, TryKill upgrades the grade and
 * queues an UpgradeFlowerTask; at ThirdGrade it returns true, so Touch clears the cell and calls
 * Kill. Kill runs the base kill once and, when an uncompleted flower target exists, swaps the base
 * task for a FlyFlowerTask that moves the fly copy to the target.
 */
using System;
using UnityEngine;

namespace MatchGame
{
    public class GameElementFlowerView : GameElementBaseView
    {
        [Space]
        [Tooltip("Blue flower particles")]
        [SerializeField]
        private FlowerColorObjects _blueFlowerObject;
        
        [Tooltip("Black flower particles")]
        [SerializeField]
        private FlowerColorObjects _blackFlowerObject;
        
        [Tooltip("Red flower particles")]
        [SerializeField]
        private FlowerColorObjects _redFlowerObject;
        
        [Tooltip("Yellow flower particles")]
        [SerializeField]
        private FlowerColorObjects _yellowFlowerObject;
        
        [Tooltip("Green flower particles")]
        [SerializeField]
        private FlowerColorObjects _greenFlowerObject;
        
        [Tooltip("White flower particles")]
        [SerializeField]
        private FlowerColorObjects _whiteFlowerObject;
        
        [Tooltip("Prefab for create fly flower object")]
        [SerializeField]
        private GameObject _flyFlowerObject;

        /// <summary>
        /// Created in Init under the same parent as this view and kept hidden; InitPetals gives its
        /// background the current color set's FlyObjectSprite.
        /// </summary>
        private GameElementBaseView _flyToTargetFlower;

        public GameElementFlower FlowerModel { get; private set; }

        /// <summary>
        /// Set by the first Kill; after that, Kill returns at once and TryKill returns false.
        /// </summary>
        public bool IsKill { get; set; }

        /// <summary>
        /// The color set chosen by InitPetals; it stays unset when the flower color is None.
        /// </summary>
        public FlowerColorObjects Current { get; private set; }

        public void Init()
        {
            FlowerModel = ElementModel as GameElementFlower;

            CreateFlyFlowerObject();
            InitFlowerColors();
        }

        private void CreateFlyFlowerObject() {
            // Parented to this view's parent rather than to the view itself, so the copy and the
            // flower share a coordinate space.
            var flyFlowerObject = Instantiate(_flyFlowerObject, transform.parent.transform);
            flyFlowerObject.gameObject.SetActive(false);
            _flyToTargetFlower = flyFlowerObject.GetComponent<GameElementBaseView>();
        }

        private void InitFlowerColors()
        {
            // The None color shows no color set, so Current and the fly sprite are left unset.
            switch (FlowerModel.FlowerColor)
            {
                case GameElementColor.Color.None:
                break;
                case GameElementColor.Color.Blue:
                    InitPetals(_blueFlowerObject);
                break;
                case GameElementColor.Color.Green:
                    InitPetals(_greenFlowerObject);
                break;
                case GameElementColor.Color.Red:
                    InitPetals(_redFlowerObject);
                break;
                case GameElementColor.Color.Yellow:
                    InitPetals(_yellowFlowerObject);
                break;
                case GameElementColor.Color.Black:
                    InitPetals(_blackFlowerObject);
                break;
                case GameElementColor.Color.White:
                    InitPetals(_whiteFlowerObject);
                break;
                default:
                throw new ArgumentOutOfRangeException();
            }
        }

        private void InitPetals(FlowerColorObjects flowerObjects)
        {
            Current = flowerObjects;
            flowerObjects.CentreFlower.SetActive(true);

            // Petals are revealed cumulatively: StartGrade shows only the centre, FirstGrade adds
            // the left petal, SecondGrade the right, ThirdGrade the bottom. Each petal's Animation
            // component is disabled before it is activated.
            switch (FlowerModel.CurrentGrade)
            {
                case GameElementFlower.FLowerGrade.StartGrade:
                break;
                case GameElementFlower.FLowerGrade.FirstGrade:
                    flowerObjects.LeftPetal.GetComponent<Animation>().enabled = false;
                    flowerObjects.LeftPetal.SetActive(true);

                break;
                case GameElementFlower.FLowerGrade.SecondGrade:
                    flowerObjects.LeftPetal.GetComponent<Animation>().enabled = false;
                    flowerObjects.LeftPetal.SetActive(true);

                    flowerObjects.RightPetal.GetComponent<Animation>().enabled = false;
                    flowerObjects.RightPetal.SetActive(true);

                break;
                case GameElementFlower.FLowerGrade.ThirdGrade:
                    flowerObjects.LeftPetal.GetComponent<Animation>().enabled = false;
                    flowerObjects.LeftPetal.SetActive(true);

                    flowerObjects.RightPetal.GetComponent<Animation>().enabled = false;
                    flowerObjects.RightPetal.SetActive(true);

                    flowerObjects.BottomPetal.GetComponent<Animation>().enabled = false;
                    flowerObjects.BottomPetal.SetActive(true);
                break;
                default:
                throw new ArgumentOutOfRangeException();
            }

            _flyToTargetFlower.m_Background.sprite = flowerObjects.FlyObjectSprite;
        }

        /// <summary>
        /// Scans every TargetType value and returns the first one whose target is a FlowerTarget;
        /// otherwise it reports TargetNone and false.
        /// </summary>
        private static bool IsFlowerElementInTargets(out TargetController.TargetType flowerType)
        {
            Array targetValues = Enum.GetValues(typeof(TargetController.TargetType));
            foreach(TargetController.TargetType value in targetValues)
            {
                TargetBase target = GameControllerBase.TargetController.GetTarget(value);
                FlowerTarget flowerTarget = target as FlowerTarget;

                if(flowerTarget != null)
                {
                    flowerType = value;
                    return true;
                }
            }

            flowerType = TargetController.TargetType.TargetNone;
            return false;
        }

        public override void Kill(CellView.KillEnemyParams killParams)
        {
            if(IsKill) {
                return;
            }

            IsKill = true;

            // m_killGameElementTask is dereferenced right after base.Kill, so the base call has to
            // leave a task in it.
            base.Kill(killParams);

            m_killGameElementTask.OnTaskStart += () =>
            {
                // When the base kill task starts, the hidden fly copy is destroyed.
                Destroy(_flyToTargetFlower.gameObject);
            };

            TargetController.TargetType type;
            // With no flower target, or one already completed, the base kill task is kept and the
            // flower does not fly.
            if(!IsFlowerElementInTargets(out type) || type == TargetController.TargetType.TargetNone) {
                return;
            }

            if(GameControllerBase.TargetController.IsLogicStateTargetCompleted(type))
            {
                return;
            }

            Transform targetTransform = GameControllerBase.TargetController.GetTargetTransform(type);


            // The base task is removed and replaced; the fly copy is moved to this view's local
            // position, valid because both share a parent, so the flight starts from the flower's
            // cell.
            GameControllerBase.TaskManager.RemoveTask(m_killGameElementTask.ID);
            string statKey = GameFieldControllerStatsKeyGenerator.GenerateKey(GameElementBase.ElementType.Flower);
            _flyToTargetFlower.transform.localPosition = transform.localPosition;

            m_killGameElementTask = new FlyFlowerTask(this, (RectTransform)targetTransform,
                (RectTransform) _flyToTargetFlower.transform, statKey);
            GameControllerBase.TaskManager.AddTask(m_killGameElementTask, false);
        }

        public override void Touch(TouchController.TouchParams touchParams)
        {
            CellView.KillEnemyParams killParams = new CellView.KillEnemyParams
            {
                Column = touchParams.Column,
                Row = touchParams.Row
            };

            // Touches of any other color are ignored before TryKill is called.
            if(touchParams.Color != FlowerModel.FlowerColor) {
                return;
            }

            // TryKill returns true only at ThirdGrade; the cell is cleared before Kill so the
            // field no longer holds this view.
            if(TryKill(killParams))
            {
                CellView tempView = GameControllerBase.GameFieldController.GetCellView(touchParams.Row, touchParams.Column);
                tempView.ElementView = null;
                Kill(killParams);
            }
        }

        public override bool TryKill(CellView.KillEnemyParams killEnemyParams) {

            if(IsKill) {
                return false;
            }

            // Example: a hit at SecondGrade upgrades the model and queues an UpgradeFlowerTask for
            // the resulting grade, while a hit at ThirdGrade returns true and changes nothing.
            if(FlowerModel.CurrentGrade == GameElementFlower.FLowerGrade.ThirdGrade) {
                return true;
            }

            FlowerModel.UpgradeFlowerPetals();
            m_killGameElementTask = new UpgradeFlowerTask(this, FlowerModel.CurrentGrade);
            GameControllerBase.TaskManager.AddTask(m_killGameElementTask, false);

            // With a visual state, the upgrade task is suspended and added to that state's task
            // list.
            if(killEnemyParams.VisualState != null)
            {
                m_killGameElementTask.Suspend();
                killEnemyParams.VisualState.Tasks.Add(m_killGameElementTask);
            }

            return false;
        }

        public override GameObject GetCopy()
        {
            // Copies the single child under this view; any other child count logs an error and
            // returns null.
            if(gameObject.transform.childCount == 1) {
                return Instantiate(gameObject.transform.GetChild(0).gameObject, transform);
            }
            Debug.LogError("Error: Create copy object for ice spawn");
            return null;
        }

        [Serializable]
        public struct FlowerColorObjects
        {
            [SerializeField]
            public GameObject TopPetal;
            [SerializeField]
            public GameObject BottomPetal;
            [SerializeField]
            public GameObject RightPetal;
            [SerializeField]
            public GameObject LeftPetal;
            [SerializeField]
            public GameObject CentreFlower;
            [SerializeField]
            public Sprite     FlyObjectSprite;
        }
    }
}
