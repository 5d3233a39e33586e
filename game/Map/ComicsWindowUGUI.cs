/*
 * Shows the comic for the current puzzle whenever the window is enabled. It first marks comics as
 * read and completes the recipe through the quests manager. It then loads the sprite named by the
 * puzzle's cutscene id from Resources/Comics and activates the first page object with a matching
 * id. OnDisable hides that page, clears the button handler and releases the HUD block. OnEndClick
 * sends a button analytics event keyed by the last completed puzzle's id.
 */
using System.Collections;
using System.Collections.Generic;
using Quests;
using UnityEngine;
using UnityEngine.UI;
using Game.Cutscenes;
using Game.Windows.UnityGui;

namespace Map
{
    public class ComicsWindowUGUI : MonoBehaviour
    {
        [Tooltip("картинка квеста"), SerializeField] private Image m_mainComics;
        [SerializeField] public  UnityUISimpleButton ComicsButton;

        [SerializeField] private List<ComicsPageUGUI> m_comics = new List<ComicsPageUGUI>();

        private GameObject m_currentComics;
        private Puzzle     m_puzzle;

        public Puzzle Puzzle 
        {
            get { return m_puzzle; }
            set { m_puzzle = value; }
        }

        private void OnEnable()
        {
            ShowComics();
        }

        private void OnDisable()
        {
            if (m_currentComics != null)
            {
                m_currentComics.SetActive(false);
                m_currentComics = null;
            }
            ComicsButton.NotFsmAction = null;
            var map = Map.Instance;
            if (map != null)
            {
                map.m_HUD.ForceBlockHud = false;
            }
        }

        private void ShowComics()
        {
            // Runs before the null check, so the quests manager is updated even when no puzzle is
            // set.
            ReadComics();

            if (m_puzzle == null)
            {
                return;
            }

            m_mainComics.sprite = Resources.Load<Sprite>($"Comics/{m_puzzle.CutsceneID}");

            foreach (var item in m_comics)
            {
                // Only the first matching page is activated. If none matches, m_currentComics
                // stays null.
                if (item.Id.Equals(m_puzzle.CutsceneID))
                {
                    m_currentComics = item.gameObject;
                    m_currentComics.SetActive(true);
                    break;
                }
            }
        }

        public void ReadComics()
        {
            GameQuestsSingleton.Instance.QuestsManager.ReadComics();
            GameQuestsSingleton.Instance.QuestsManager.CompleteRecipe();
        }

        public void OnEndClick()
        {
            // A nested hashtable: the puzzle id maps to "comics", and that table is stored under
            // "Puzzle".
            var puzzleProp =
                    new Hashtable() {{GameQuestsSingleton.Instance.QuestsManager.LastCompletedPuzzle.ID, "comics"}};

            var eventProp = new Hashtable() {{"Puzzle", puzzleProp}};
            Analytics.SendCityAnalytic(Analytics.CityEventCategory.Button, eventProp);
        }
    };
}
