/*
 * Holds the board's bonuses, tracks which one is selected and forwards cell taps to it. Activate
 * picks the bonus of a type and deactivates any other bonus that is active, locking element
 * swapping when it does so. SelectCell then applies the picked bonus to a cell. Counts can be
 * raised directly or reloaded from game state after a purchase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MatchGame;

namespace MatchGame
{
    public class BonusController : MonoBehaviour
    {
        [SerializeField]
        private Text m_messageBox;
        [SerializeField]
        private List<BonusBase> m_bonuses = new List<BonusBase>();
        public string MessageBuy = "match3.bonuses.buy";
        public string MessageWant = "match3.bonuses.buy_want";

        private BonusBase m_activeBonus;

        public enum BonusType
        {
            BombBonus,
            SwapBonus
        }

        /// <summary>
        /// Only initializes each serialized bonus; the descriptions argument is not read here.
        /// </summary>
        public void Prepare(GameObjectsFactory.TutorialGlobalSettingsDescription.TutorialBonusActivityDescription[] descriptions)
        {
            foreach (var bonus in m_bonuses)
            {
                bonus.Init();
            }
        }

        public void AddBonusCount(BonusType type, int count)
        {
            // List.Find returns null when no bonus has the type, so the list must hold a bonus of
            // every type passed in.
            m_bonuses.Find((BonusBase b) => b.Type == type).Add(count);
        }

        public bool IsAnyBonusActive()
        {
            foreach (var bonus in m_bonuses)
            {
                if (bonus.IsActive())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Answers from m_activeBonus, which Activate sets; that field is read only when some bonus
        /// reports itself active.
        /// </summary>
        public bool IsActiveBonus(BonusType type)
        {
            if (IsAnyBonusActive())
            {
                return m_activeBonus.Type == type;
            }

            return false;
        }

        public void Activate(BonusType type)
        {
            foreach (var bonus in m_bonuses)
            {
                // The bonus of the requested type is skipped, so activating an already active
                // bonus neither deactivates it nor locks swapping.
                if (type != bonus.Type && bonus.IsActive())
                {
                    bonus.Deactivate();
                    GameControllerBase.SwapElementsController.Lock();
                }
            }

            m_activeBonus = m_bonuses.Find((BonusBase b) => b.Type == type);
        }

        public void SelectCell(CellView cell)
        {
            // Needs a prior Activate call, since after Clear or before any activation the selected
            // bonus is null.
            m_activeBonus.Do(cell);
        }

        public void UpdateMessageBox(string message)
        {
            m_messageBox.text = message;
        }

        public void ShowAddBonusWindow(BonusType type)
        {
            Adapters.DialogAdapter.ShowBonusStoreDialog(Game.Windows.UnityGui.Match3BuyBonusesWindow.GameBonusToPurchaseableBonus(type));
        }

        public void OnSomeBonusPurchased()
        {
            foreach (var bonus in m_bonuses)
            {
                // Every bonus reloads its count, not only the one bought, because the purchase
                // type is not passed in.
                bonus.SetCountTakenFromGameState();
            }
        }

        public void Clear()
        {
            m_activeBonus = null;
        }
    }
}
