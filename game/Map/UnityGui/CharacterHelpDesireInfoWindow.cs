/*
 * Window for a character's help request: it shows the portrait, the icon and task text of the
 * desire's rewardable solution, and one button per solution variant. Init takes the desire and
 * three callbacks and creates the solution items. A click sends analytics, routes to the callback
 * for that solution's type and hides the window. OnDisable destroys the created items and empties
 * the list, so each Init starts with an empty container; the close button handler added in Awake
 * only sends an analytics event.
 */
using System.Collections.Generic;
using I2.Loc;
using Quests;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using Game.Windows.UnityGui;

namespace Map.UnityGui
{
    public class CharacterHelpDesireInfoWindow : MonoBehaviour
    {
        [SerializeField] private WindowAnimationController m_Window;

        [SerializeField] private Image m_CharacterIcon;

        [SerializeField] private Image m_DesiredObjectIcon;

        [SerializeField] private Text m_TaskText;

        [SerializeField] private Transform m_SolutionItemsContainer;

        [SerializeField] private CharacterHelpDesireSolutionItem m_SolutionItemPrefab;

        /// <summary>
        /// Items created by Init, kept so OnDisable can destroy them.
        /// </summary>
        private List<CharacterHelpDesireSolutionItem> m_SolutionItems = new List<CharacterHelpDesireSolutionItem>();
        private CharacterHelpDesire m_Desire;
        /// <summary>
        /// The desire's RightSolution; it supplies the icon, the task text, and the analytics id
        /// and price.
        /// </summary>
        private CharacterHelpDesireSolutionDescription m_RewardableSolution;
        private System.Action<CharacterHelpDesire, CharacterHelpDesireSolutionDescription> OnDesireCancelSolutionClick;
        private System.Action<CharacterHelpDesire, CharacterHelpDesireSolutionDescription> OnDesireRewardableSolutionClick;
        private System.Action<CharacterHelpDesire, CharacterHelpDesireSolutionDescription> OnDesireWrongSolutionClick;

        [SerializeField] private UnityUISimpleButton m_closeButton;

        private void Awake()
        {
            // Replaces the serialized value with the parent's WindowAnimationController.
            m_Window = transform.parent.GetComponent<WindowAnimationController>();

            m_closeButton.NotFsmAction += () =>
            {
                Hashtable ht =  new Hashtable();
                ht.Add(Analytics.CityEventCategory.characterHelpDesire, "close");
                Analytics.SendCityAnalytic(Analytics.CityEventCategory.Button, ht);
            };
        }

        public void Init(CharacterHelpDesire desire,
            Action<CharacterHelpDesire, CharacterHelpDesireSolutionDescription> onDesireCancelSolutionClick,
            Action<CharacterHelpDesire, CharacterHelpDesireSolutionDescription> onDesireRewardableSolutionClick,
            Action<CharacterHelpDesire, CharacterHelpDesireSolutionDescription> onDesireWrongSolutionClick)
        {
            m_Desire = desire;
            m_RewardableSolution = m_Desire.RightSolution;
            OnDesireCancelSolutionClick = onDesireCancelSolutionClick;
            OnDesireRewardableSolutionClick = onDesireRewardableSolutionClick;
            OnDesireWrongSolutionClick = onDesireWrongSolutionClick;

            m_CharacterIcon.sprite =
                Resources.Load<Sprite>(
                    string.Format("Characters/{0}", m_Desire.Description.Character.ToString()));

            // The sprite path is built from the icon enum's name under the HelpDesires sprite
            // folder.
            var iconTextureName = m_RewardableSolution.IconTextureName.ToString();
            m_DesiredObjectIcon.sprite =
                Resources.Load<Sprite>(string.Format("WindowsUnityGUI/Sprites/ContentItems/HelpDesires/{0}",
                    iconTextureName));
            
            string locText;
            if (LocalizationManager.TryGetTranslation(m_RewardableSolution.TaskLocalizationId, out locText))
            {
                m_TaskText.text = locText;
            }
            else
            {
                m_TaskText.text = "[None description]";
            }

            // Non-cancel variants in their original order; item i for i ≥ 1 uses entry i-1, so the
            // first item is the cancel one. Variants [Wrong, Cancel, Rewardable] give items
            // Cancel, Wrong, Rewardable. The loop expects exactly one Cancel variant.
            var involvedSolutions = m_Desire.Description.SolutionVariants.FindAll(v =>
                v.Solution != CharacterHelpDesireSolutionDescription.SolutionType.Cancel);
            for (var i = 0; i < m_Desire.Description.SolutionVariants.Count; i++)
            {
                var solutionItem = Instantiate(m_SolutionItemPrefab, m_SolutionItemsContainer);
                if (i == 0)
                {
                    solutionItem.InitAsCancelSolution(m_Desire.Description.SolutionVariants
                        .Find(v => v.Solution == CharacterHelpDesireSolutionDescription.SolutionType.Cancel));
                }
                else
                {
                    var solutionDescr = involvedSolutions[i - 1];
                    if (solutionDescr.Solution == CharacterHelpDesireSolutionDescription.SolutionType.Rewardable)
                    {
                        solutionItem.InitAsRewardableSolution(solutionDescr);
                    }
                    else if (solutionDescr.Solution == CharacterHelpDesireSolutionDescription.SolutionType.Wrong)
                    {
                        solutionItem.InitAsWrongSolution(solutionDescr);
                    }
                }

                // Each item's click goes through OnSolutionButtonClick.
                solutionItem.OnSolutionItemButtonClick += OnSolutionButtonClick;
                m_SolutionItems.Add(solutionItem);
            }
        }

        private void OnSolutionButtonClick(CharacterHelpDesireSolutionDescription solutionDescr)
        {
            SendAnalytic(solutionDescr.Solution);
            
            // Calls the Init callback for this type with no null check, so Init must be given all
            // three callbacks.
            switch (solutionDescr.Solution)
            {
                case CharacterHelpDesireSolutionDescription.SolutionType.Cancel:
                    OnDesireCancelSolutionClick.Invoke(m_Desire, solutionDescr);
                    break;
                case CharacterHelpDesireSolutionDescription.SolutionType.Rewardable:
                    OnDesireRewardableSolutionClick.Invoke(m_Desire, solutionDescr);
                    break;
                case CharacterHelpDesireSolutionDescription.SolutionType.Wrong:
                    OnDesireWrongSolutionClick.Invoke(m_Desire, solutionDescr);
                    break;
            }

            // Runs after any solution's callback, so every click also closes the window.
            m_Window.Hide(false, true);
        }
        
        /// <summary>
        /// Reports the character, the rewardable solution's task id and dust price, the chosen
        /// solution type and the player's current energy.
        /// </summary>
        private void SendAnalytic(CharacterHelpDesireSolutionDescription.SolutionType solutionDescrSolution)
        {
            Hashtable ht = new Hashtable();
            ht.Add("CitizenName", m_Desire.Description.Character.ToString());
            ht.Add("HelpDesireID", m_RewardableSolution.TaskLocalizationId);
            ht.Add("Solution ", solutionDescrSolution.ToString());
            ht.Add("health " , Game.State.player.energyState.GetCurrentEnergy());
            ht.Add("cost" , m_RewardableSolution.DustPrice);
            Analytics.SendCityAnalytic(Analytics.CityEventCategory.characterHelpDesire, ht);
        }

        private void OnDisable()
        {
            foreach (var item in m_SolutionItems)
            {
                // Destroying the items and clearing the list stops the next Init from adding to
                // old buttons.
                Destroy(item.gameObject);
            }

            m_SolutionItems.Clear();
        }
    }
}
