/*
 * Controls one starting-bonus slot in the task window: whether the tutorial allows it, how many
 * the player has, and whether it is chosen for the next level. m_State persists between enables:
 * Init derives the new state and badges from the stock and the previous state, clicks toggle
 * between InStock and Chosen or open the store, and CheckUsage reports the result and resets
 * Chosen to None. Click listeners added in OnEnable are removed in OnDisable.
 */
using Adapters;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Windows.UnityGui
{
    public class Match3StartingBonusItemView : MonoBehaviour
    {
        [SerializeField] MatchGame.IntroductoryBonusesController.Match3StartingBonusType m_BonusType;

        public GameObject m_IconUnavailable;
        public GameObject m_IconAvailable;
        public Button m_BonusButton;
        public Button m_BonusButtonActivate;

        public Image m_ActiveBadge;
        public Image m_InStockBadge;
        public Text m_InStockCountLabel;
        public Image m_AddBadge;

        /// <summary>
        /// None until the first Init; CheckUsage returns a Chosen slot to None after reporting it.
        /// </summary>
        private Match3StartingBonusState m_State = Match3StartingBonusState.None;

        public MatchGame.IntroductoryBonusesController.Match3StartingBonusType BonusType
        {
            get { return m_BonusType; }
        }

        /// <summary>
        /// Maps Lightnings to the first, Star to the second and ExplosionAndStar to the third
        /// tutorial bonus type; any other value falls back to the first.
        /// </summary>
        public MatchGame.BonusActivityModel.BonusType BonusTypeAsBonusActivityModelType
        {
            get
            {
                var type = MatchGame.BonusActivityModel.BonusType.FirstInroductoryBonus;
                switch (m_BonusType)
                {
                    case MatchGame.IntroductoryBonusesController.Match3StartingBonusType.Lightnings:
                        type = MatchGame.BonusActivityModel.BonusType.FirstInroductoryBonus;
                        break;
                    case MatchGame.IntroductoryBonusesController.Match3StartingBonusType.Star:
                        type = MatchGame.BonusActivityModel.BonusType.SecondIntroductoryBonus;
                        break;
                    case MatchGame.IntroductoryBonusesController.Match3StartingBonusType.ExplosionAndStar:
                        type = MatchGame.BonusActivityModel.BonusType.ThirdIntroductoryBonus;
                        break;
                }

                return type;
            }
        }

        private void OnEnable()
        {
            Init();
        }

        private void OnDisable()
        {
            m_BonusButton.onClick.RemoveListener(OnBonusClicked);
            m_BonusButtonActivate.onClick.RemoveListener(OnBonusClicked);
        }

        public void Init()
        {
            // When the tutorial does not allow the bonus, the unavailable icon shows and the main
            // button is disabled.
            bool aloudByTutorial = IsAloudByTutorial();
            m_IconUnavailable.gameObject.SetActive(!aloudByTutorial);
            m_IconAvailable.gameObject.SetActive(aloudByTutorial);
            m_BonusButton.enabled = aloudByTutorial;
            // Listeners are added on every enable; OnDisable removes them, so they do not stack
            // between showings.
            m_BonusButton.onClick.AddListener(OnBonusClicked);
            m_BonusButtonActivate.onClick.AddListener(OnBonusClicked);
        
            if (aloudByTutorial)
            {
                int count = GetBonusCount();

                // With stock: NeedToAdd becomes Chosen, None and Blocked become InStock, and
                // InStock and Chosen stay. With none, the slot becomes NeedToAdd; for example,
                // after buying 2 from the add badge, the next enable shows the slot chosen with 2.
                if (count > 0 && m_State == Match3StartingBonusState.NeedToAdd)
                {   // Куплен новый бонус
                    ChangeBonusStateOnScene(true, false, false);
                    m_InStockCountLabel.text = count.ToString();
                    m_State = Match3StartingBonusState.Chosen;
                }
                else if (count > 0 && (m_State == Match3StartingBonusState.None || m_State == Match3StartingBonusState.Blocked))
                {   // 1 раз показываем
                    m_State = Match3StartingBonusState.InStock;
                    ChangeBonusStateOnScene(false, true, false);
                    m_InStockCountLabel.text = count.ToString();
                }
                else if (count > 0 && m_State == Match3StartingBonusState.InStock)
                {   // 2 раз показываем
                    ChangeBonusStateOnScene(false, true, false);
                    m_InStockCountLabel.text = count.ToString();
                }
                else if (count > 0 && m_State == Match3StartingBonusState.Chosen)                               
                {   // Уже показали на сцене - значит выбран 
                    ChangeBonusStateOnScene(true, false, false);
                    m_InStockCountLabel.text = count.ToString();
                }
                else
                {   // Закончились бустеры
                    m_State = Match3StartingBonusState.NeedToAdd;
                    ChangeBonusStateOnScene(false, false, true);
                }
            }
            else
            {
                // A blocked slot hides all badges.
                m_State = Match3StartingBonusState.Blocked;
                ChangeBonusStateOnScene(false, false, false);
            }
        }

        /// <summary>
        /// Подгружает обновленные данные по бонусам на сцену
        /// </summary>
        private void ChangeBonusStateOnScene(bool isActiveBonus, bool inStockBonus, bool isNeedAdd)
        {
            // The active state swaps the main button for the activate button; both call
            // OnBonusClicked.
            m_ActiveBadge.gameObject.SetActive(isActiveBonus);
            m_AddBadge.gameObject.SetActive(isNeedAdd);
            m_InStockBadge.gameObject.SetActive(inStockBonus);
            m_BonusButtonActivate.gameObject.SetActive(isActiveBonus);
            m_BonusButton.gameObject.SetActive(!isActiveBonus);
        }

        public MatchGame.IntroductoryBonusesController.BonusSettings CheckUsage()
        {
            // A chosen slot reports activation and one fewer bonus and returns to None; for
            // example, 3 in stock gives a quantity of 2. Player counters are not changed here.
            MatchGame.IntroductoryBonusesController.BonusSettings type;
            type = new MatchGame.IntroductoryBonusesController.BonusSettings();

            var activate = false;
            int count = GetBonusCount();

            if (m_State == Match3StartingBonusState.Chosen)
            {
                activate = true;
                count--;
                m_State = Match3StartingBonusState.None;
            }
            type.m_BonusActivate = activate;
            type.m_bonusQuantity = count;
            type.type = m_BonusType;
            return type;
        }
        
        private bool IsAloudByTutorial()
        {
            bool ret = false;

            ret = MatchGame.GameControllerBase.TutorialController.IsBonusAvailable(BonusTypeAsBonusActivityModelType);

            return ret;
        }

        private int GetBonusCount()
        {
            // Reads the player counter for this slot's type; any other type gives 0.
            int count = 0;

            switch (m_BonusType)
            {
                case MatchGame.IntroductoryBonusesController.Match3StartingBonusType.Lightnings:
                    count = State.player.FirstStartingBonusCount.Val;
                    break;
                case MatchGame.IntroductoryBonusesController.Match3StartingBonusType.Star:
                    count = State.player.SecondStartingBonusCount.Val;
                    break;
                case MatchGame.IntroductoryBonusesController.Match3StartingBonusType.ExplosionAndStar:
                    count = State.player.ThirdStartingBonusCount.Val;
                    break;
            }
            return count;
        }

        private void OnBonusClicked()
        {
            // Blocked does nothing, NeedToAdd opens the store for the matching pack, and InStock
            // and Chosen toggle into each other.
            switch (m_State)
            {
                case Match3StartingBonusState.Blocked:
                    break;
                case Match3StartingBonusState.NeedToAdd:
                    DialogAdapter.ShowBonusStoreDialog(Match3BuyBonusesWindow.StartingBonusToPurchaseableBonus(m_BonusType));
                    break;
                case Match3StartingBonusState.InStock:
                    ChangeBonusStateOnScene(true, false, false);
                    m_State = Match3StartingBonusState.Chosen;
                    break;
                case Match3StartingBonusState.Chosen:
                    ChangeBonusStateOnScene(false, true, false);
                    m_State = Match3StartingBonusState.InStock;
                    break;
            }

            // The tutorial signal fires on every click, including on a blocked slot.
            Tutorial.Trigger(Tutorial.Signal.Match3IntroBonusClicked);
        }

        public void ClickBonus()
        {
            // Forcing InStock first makes the click always end in Chosen, even from Blocked or
            // NeedToAdd.
            m_State = Match3StartingBonusState.InStock;
            OnBonusClicked();
        }

        public enum Match3StartingBonusState
        {
            Blocked,
            NeedToAdd,
            InStock,
            Chosen,
            /// <summary>
            /// Starting state before the first Init, and the state after CheckUsage reports a
            /// chosen bonus.
            /// </summary>
            None
        }
    }
}
