/*
 * Runs the game-currency shop window. In Awake it creates one MagicDustItemUnityUI entry for each
 * item in GameCurrencyConfig, and it re-localizes the entry titles whenever the language has
 * changed between showings. Each time the window opens or its close button is clicked, it sends a
 * "Dust" analytics event with the current quest id and the game-currency balance. On disable it
 * unblocks the HUD, unless a premium-currency buying cycle is pending or a puzzle, dust or
 * decoration tutorial is active.
 */
using static Map.Store.GameCurrency;
using UnityEngine;
using System.Collections;
using Quests;

namespace Game.Windows.UnityGui.Currency
{
    ///<summary>Класс управляет окном магазина для покупки игровой валюты.</summary>
    public class MagicDustUnityUI : WindowUnityUI
    {
        ///<summary>Кнопка закрытия данного окна.</summary>
        [SerializeField]
        private UnityUISimpleButton m_CloseButton;

        //Код языка локализации.
        private string m_LanguageCode;

        //Идентификатоор текущего задания,
        private string m_QuestId = string.Empty;

        /// <summary>
        /// Assigning MagicDustItem fills each entry's UI, and it must happen before the entry's
        /// Start, or the entry destroys itself.
        /// </summary>
        private void Awake()
        {
            foreach (Item item in Map.Store.GameCurrencyConfig.Instance.List)
                CreateItem().GetComponent<MagicDustItemUnityUI>().MagicDustItem = item;

            m_LanguageCode = I2.Loc.LocalizationManager.CurrentLanguageCode;

            // The close action is added to any action already set on the button. It reports the
            // quest id that OnEnable stored most recently.
            m_CloseButton.NotFsmAction += () => 
            {
                Hashtable template = new Hashtable();
                template.Add(m_QuestId, "close");

                template["gameCoin"] = State.current.GameCurrency.Val;
                
                Hashtable dataClose = new Hashtable();
                dataClose.Add("Dust", template);
                
                Analytics.SendCityAnalytic(Analytics.CityEventCategory.Button, dataClose);
            };
        }

        private void OnEnable()
        {
            // Comparing with the language code cached at the last check means titles are
            // re-localized only after an actual language switch.
            if (m_LanguageCode != I2.Loc.LocalizationManager.CurrentLanguageCode)
            {
                m_LanguageCode = I2.Loc.LocalizationManager.CurrentLanguageCode;
                
                var magicDustItems = ScrollContent
                    .transform.GetComponentsInChildren<MagicDustItemUnityUI>();
                
                foreach (MagicDustItemUnityUI item in magicDustItems)
                    item.UpdateTitleLanguage();
            }

            var currentQuest = Quests.GameQuestsSingleton.Instance.QuestsManager.CurrentQuest;

            if(currentQuest != null)
            {
                m_QuestId = currentQuest.ID;
            }
            else
            {
                m_QuestId = "endgame";
            }

            Hashtable template = new Hashtable();
            template.Add(m_QuestId, "enter");

            template["gameCoin"] = State.current.GameCurrency.Val;
           
            Hashtable dataOpen = new Hashtable();
            dataOpen.Add("Dust", template);

            Analytics.SendCityAnalytic(Analytics.CityEventCategory.Button, dataOpen);
        }

        /// <summary>
        /// The HUD stays blocked while a buying cycle is set, because a successful retry in
        /// MagicDustItemUnityUI unblocks it itself. It also stays blocked while any of the three
        /// listed tutorials is active.
        /// </summary>
        private void OnDisable()
        {
            if (!Game.Social.PurchaseManager.Instance.IsBuyingCycleCurrentlySet &&
                !(Tutorial.IsTutorialActive(Tutorial.Type.Puzzle) ||
                Tutorial.IsTutorialActive(Tutorial.Type.Dust) ||
                Tutorial.IsTutorialActive(Tutorial.Type.Decoration)
                ))
                Map.Map.Instance.m_HUD.ForceBlockHud = false;
        }
    }
}
