/*
 * Shows the player's pending mail rewards as one text block when the window is enabled, and grants
 * them all when OK is pressed. OnEnable reads State.player.GameMails.Mails and writes one
 * localized line per mail. OnClickOkButton sends each mail through AddBonus, which adds the bonus
 * count to the player stat chosen by the mail type. It then empties and saves the mail list, hides
 * the HUD mail button and hides the "MailWindow" dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System.Collections.Generic;
using static GameMails;

namespace Game
{
    public class MailsWindow : MonoBehaviour
    {
        [Tooltip("Content text")]
        [SerializeField] private Text _addBonusText;

        void OnEnable ()
        {
            // The window expects at least one mail. With an empty list it logs an error and leaves
            // the text as it was.
            List<Mail> mails = State.player.GameMails.Mails;
            if(mails.Count == 0)
            {
                Debug.LogError("Mails count can't be 0");
                return;
            }

            string str = string.Empty;
            foreach(var mail in mails)
            {
                // Each mail is appended after a line break, so the text starts with an empty line.
                // For example, two mails with counts 5 and 3 give "\nTitleA:5\nTitleB:3".
                str = string.Format("{0}\n{1}:{2}", str, mail.MessageLocalizationId.Localize(), mail.BonusCount);
            }
            _addBonusText.text = str;
        }
        
        public void OnClickOkButton()
        {
            // Rewards are applied before the list is cleared. If AddBonus throws on an unknown
            // type partway through, the mails before it have already been granted and the list is
            // not cleared or saved.
            foreach (var mail in State.player.GameMails.Mails)
            {
                AddBonus(mail.Type, mail.BonusCount);
            }
            // Clearing comes before Save, so the saved mail list is empty and the rewards are not
            // granted again on the next load.
            State.player.GameMails.Mails.Clear();
            State.player.GameMails.Save();

            Map.Map.Instance.m_HUD.HideMailButton();

            var windowFsm = DialogsManager.GetWindowFSMUnityUI("MailWindow");
            windowFsm.Hide();
        }

        /// <summary>
        /// Adds bonusCount to the stat that matches the mail type. Currency is added directly. The
        /// three starting bonuses and the hammer read the current value through Val and assign back
        /// the sum. Endless lives passes the count straight to the energy state.
        /// </summary>
        private void AddBonus(MailType type, int bonusCount)
        {
            switch (type)
            {
                case MailType.AddedGameCurrency:
                    {
                        State.player.GameCurrency += bonusCount;
                        break;
                    }
                case MailType.AddedPremiumCurrency:
                    {
                        State.player.PremiumCurrency += bonusCount;
                        break;
                    }
                case MailType.AddedEndlessLives:
                    {
                        State.player.energyState.OnEnergyInfinity(bonusCount);
                        break;
                    }
                case MailType.AddedFirstStartBonus:
                    {
                        State.player.FirstStartingBonusCount = State.player.FirstStartingBonusCount.Val + bonusCount;
                        break;
                    }
                case MailType.AddedSecondStartBonus:
                    {
                        State.player.SecondStartingBonusCount = State.player.SecondStartingBonusCount.Val + bonusCount;
                        break;
                    }
                case MailType.AddedThirdStartBonus:
                    {
                        State.player.ThirdStartingBonusCount = State.player.ThirdStartingBonusCount.Val + bonusCount;
                        break;
                    }
                case MailType.AddedHammer:
                    {
                        State.player.BombBonusCount = State.player.BombBonusCount.Val + bonusCount;
                        break;
                    }
                case MailType.AddedLife:
                    {
                        // Unlike the other cases, this one works on State.current. It sets the
                        // energy to the current energy plus bonusCount, so energy 3 with a bonus
                        // of 2 becomes 5.
                        State.current.energyState.ChangeEnergy(State.current.energyState.GetCurrentEnergy() + bonusCount, false);                                               
                        break;
                    }
                default:
                    // Any mail type not listed above stops the grant loop in OnClickOkButton with
                    // this exception.
                    throw new System.ArgumentOutOfRangeException("type", type, null);
            }
        }
    }
}
