/*
 * Renders one solution option for a character's help desire: either an icon or a cancel marker,
 * plus its dust price. When its button is pressed, it raises OnSolutionItemButtonClick with the
 * solution description. Each Init variant sets up the visuals and then uses the shared cost and
 * button wiring.
 */
using Game.Windows.UnityGui;
using Quests;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Map.UnityGui
{
    public class CharacterHelpDesireSolutionItem : MonoBehaviour
    {
        [SerializeField] private Image  m_DesiredObjectIcon;
        [SerializeField] private GameObject m_CancelVariantGO;
        [SerializeField] private Text   m_CostText;
        [SerializeField] private UnityUISimpleButton m_UseSolutionButton;

        public event Action<CharacterHelpDesireSolutionDescription> OnSolutionItemButtonClick;

        public void InitAsCancelSolution(CharacterHelpDesireSolutionDescription solution)
        {
            // The cancel variant hides the icon and shows the cancel marker in its place.
            m_DesiredObjectIcon.gameObject.SetActive(false);
            m_CancelVariantGO.SetActive(true);
            InitCostAndButtonAction(solution);
        }

        public void InitAsRewardableSolution (CharacterHelpDesireSolutionDescription solution)
        {
            var iconName = solution.IconTextureName.ToString();
            // The icon is loaded from Resources by the solution's icon texture name. If no sprite
            // is found, the image gets a null sprite.
            m_DesiredObjectIcon.sprite = Resources.Load<Sprite>(string.Format("WindowsUnityGUI/Sprites/ContentItems/HelpDesires/{0}", iconName));
            m_CancelVariantGO.SetActive( false );
            InitCostAndButtonAction(solution);
        }

        public void InitAsWrongSolution(CharacterHelpDesireSolutionDescription solution)
        {
            var iconName = solution.IconTextureName.ToString();
            m_DesiredObjectIcon.sprite = Resources.Load<Sprite>(string.Format("WindowsUnityGUI/Sprites/ContentItems/HelpDesires/{0}", iconName));
            m_CancelVariantGO.SetActive( false );
            InitCostAndButtonAction(solution);
        }

        private void InitCostAndButtonAction(CharacterHelpDesireSolutionDescription solution)
        {
            // Clearing the event removes every subscriber from any earlier init, so listeners must
            // subscribe after each Init call.
            OnSolutionItemButtonClick = null;
            m_CostText.text = solution.DustPrice.ToString();
            // The lambda captures this solution, so the event carries the description the item was
            // most recently initialised with.
            m_UseSolutionButton.NotFsmAction = () => { OnSolutionItemButtonClick( solution ); };
        }
    };
}
