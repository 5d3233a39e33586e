/*
 * Base behaviour for a bonus button on the match field. It keeps a charge count in a SecureInt,
 * shows it in a text label, and keeps an active flag that it reports to the shared bonus
 * controller. Init must run first: it asks the tutorial controller whether this bonus type is
 * available, shows or hides the object, clears the active state and refreshes the label. Activate
 * works as a toggle. A second press deactivates the bonus, and with no charges it opens the
 * add-bonus window instead. Subclasses supply the cell action through Do and a name key, and may
 * override ParticleEmission.
 */
using UnityEngine;
using UnityEngine.UI;
using TutorialActivityModel = MatchGame.BonusActivityModel;
using BonusType = MatchGame.BonusController.BonusType;
using DG.Tweening;

namespace MatchGame
{
    public abstract class BonusBase : MonoBehaviour
    {
        [SerializeField]
        private Text m_countText = null;
        [SerializeField]
        protected BonusType m_type;
        protected SecureInt m_count;
        protected bool m_IsActive;
        [Tooltip("Эффект при включении/ отключении кнопки")]
        public ParticleSystem m_IconEffect;

        public int Count
        {
            get
            {
                return m_count.GetValue();
            }
        }

        public BonusType Type
        {
            get
            {
                return m_type;
            }
        }

        /// <summary>
        /// Maps the controller's bonus type to the activity-model type: SwapBonus becomes
        /// FirstLevelBonus and BombBonus becomes SecondLevelBonus. Any other type keeps the
        /// FirstInroductoryBonus default.
        /// </summary>
        public TutorialActivityModel.BonusType BonusTypeAsBonusActivityModelType
        {
            get
            {
                var bonusModelType =
                    TutorialActivityModel.BonusType.FirstInroductoryBonus;
                switch (m_type)
                {
                    case BonusType.SwapBonus:
                        bonusModelType = TutorialActivityModel.BonusType.FirstLevelBonus;
                        break;

                    case BonusType.BombBonus:
                        bonusModelType = TutorialActivityModel.BonusType.SecondLevelBonus;
                        break;
                }
                return bonusModelType;

            }
        }

        public abstract void Do(CellView cell);

        public void Init()
        {
            TutorialController tutorialController = GameControllerBase.TutorialController;
            bool isEnable = tutorialController.IsBonusAvailable(BonusTypeAsBonusActivityModelType);
            if (isEnable)
            {
                gameObject.SetActive(true);

                // When the tutorial controller restores this bonus on every launch, the
                // second-level bonus resets the player's stored bomb count to 3. The first-level
                // case changes nothing.
                if (tutorialController.IsRestoringBonusEveryLaunch(BonusTypeAsBonusActivityModelType))
                {
                    switch (BonusTypeAsBonusActivityModelType)
                    {
                        case TutorialActivityModel.BonusType.FirstLevelBonus:
                            break;
                        case TutorialActivityModel.BonusType.SecondLevelBonus:
                            Game.State.player.BombBonusCount = 3;
                            break;

                    }
                }
            }
            else
            {
                gameObject.SetActive(false);
            }
            // Runs for both shown and hidden buttons, so every Init clears the active flag,
            // empties the message box and rewrites the label.
            Deactivate();
            SetCountTakenFromGameState();
        }

        public abstract string NameKey();

        public virtual void SetCountTakenFromGameState()
        {
            // A count of zero shows "+" instead of "0". Any other count shows the SecureInt's
            // string form.
            UpdateTextCount(m_count.GetValue() == 0 ? "+" : m_count.ToString());
        }

        public virtual void SetCountToGameState()
        {
            UpdateTextCount(m_count.GetValue() == 0 ? "+" : m_count.ToString());
        }

        public virtual void Activate()
        {
            // A press while active only switches the bonus off and skips the availability check.
            if (m_IsActive)
            {
                Deactivate();
                return;
            }

            if (IsAvailable())
            {
                m_IsActive = true;
                GameControllerBase.BonusController.Activate(m_type);
            }
            else
            {
                GameControllerBase.BonusController.ShowAddBonusWindow(m_type);
            }
            // Runs after both branches, so the effect hook also fires when the add-bonus window
            // was opened instead.
            ParticleEmission();
        }

        public void Add(int count)
        {
            // Rebuilds the SecureInt from the sum, so a negative argument lowers the count. Here a
            // result of 0 is shown as "0", not "+": count 2 with Add(-2) shows "0".
            m_count = new SecureInt(m_count.GetValue() + count);
            UpdateTextCount(m_count.ToString());
        }

        public virtual void Deactivate()
        {
            GameControllerBase.BonusController.UpdateMessageBox(string.Empty);
            m_IsActive = false;
            ParticleEmission();
        }

        public bool IsActive()
        {
            return m_IsActive;
        }

        public bool IsAvailable()
        {
            // Availability depends only on the count, so a count of zero or below makes Activate
            // open the add-bonus window.
            return m_count.GetValue() > 0;
        }

        protected void UpdateTextCount(string text)
        {
            m_countText.text = text;
        }

        //Если бонус имеет ParticleSystem
        public virtual void ParticleEmission()
        {
        }
    }
}
