/*
 * Drives the not-enough-coins dialog. ShowWindow looks the window up by name, shows it, writes the
 * given amount into its text and turns on the fade overlay. The buy button opens the coins shop,
 * and both buttons hide the fade again.
 */
using UnityEngine;
using UnityEngine.UI;

using Game.Windows.UnityGui;
using Quests;
using MatchGame;

namespace Map.Store
{
    public class NoCoins : MonoBehaviour
    {
        #region Methods.
        private static object m_noCoinsWindowFsm = null;
        [SerializeField]
        private Image m_Fade = null;
        [SerializeField]
        private Text m_notEnoughCoins = null;
        [SerializeField]
        private UnityUISimpleButton m_buyButton = null;
        [SerializeField]
        private UnityUISimpleButton m_closeButton = null;

        public UnityUISimpleButton CloseButton
        {
            get
            {
                return this.m_closeButton;
            }
        }
        public UnityUISimpleButton BuyButton
        {
            get
            {
                return this.m_buyButton;
            }
        }
        /// <summary>
        /// Static, so callers need no reference; the NoCoins component must sit on the object
        /// returned for "NoCoinsWindow".
        /// </summary>
        public static void ShowWindow(int value)
        {
            WindowAnimationController win = DialogsManager.GetWindowFSMUnityUI("NoCoinsWindow");
            NoCoins nc = win.GetComponent<NoCoins>();
            win.Show();
            nc.m_notEnoughCoins.text = value.ToString();
            nc.m_Fade.gameObject.SetActive(true);
        }

        private void Awake()
        {
            // Handlers are attached once in Awake, so they are not added again each time the
            // window is shown.
            this.m_buyButton.NotFsmAction += () =>
          {
              DialogsManager.GetWindowFSMUnityUI("RenvevoCoinsShopWindow").Show();
              this.m_Fade.gameObject.SetActive(false);
          };
            this.m_closeButton.NotFsmAction += () =>
          {
              this.m_Fade.gameObject.SetActive(false);
          };
        }
        #endregion
    }
}
