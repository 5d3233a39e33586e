/*
 * Fills the library window's tabs when it wakes. For each item in LibraryManager it points
 * ScrollContent at the item's tab content, creates a row with CreateItem and hands the item to
 * that row's LibraryItemUnityUI.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Windows.UnityGui
{
    public class LibraryWindow : WindowUnityUI
    {
        [SerializeField]
        private GameObject m_HistroryTabContent;

        [SerializeField]
        private GameObject m_CitizensTabContent;

        [SerializeField]
        private GameObject m_TalesTabContent;

        private void Awake()
        {
            foreach (var libraryItem in LibraryManager.Instance.LibraryItems)
            {
                switch (libraryItem.m_LibraryTabs)
                {
                    case LibraryTabs.None:
                        {
                            Debug.LogWarning("Some item on Library window not created. Reason: tab not selected.");
                            // Inside the switch, continue moves to the next item of the foreach,
                            // so an item without a tab gets no row at all.
                            continue;
                        }

                    case LibraryTabs.History:
                        {
                            ScrollContent = m_HistroryTabContent;
                        }
                        break;

                    case LibraryTabs.Citizens:
                        {
                            ScrollContent = m_CitizensTabContent;
                        }
                        break;

                    case LibraryTabs.Tales:
                        {
                            ScrollContent = m_TalesTabContent;
                        }
                        break;
                }

                // A tab value with no case above keeps the ScrollContent that was set for the
                // previous item.
                var libraryUIItem = CreateItem();
                    
                var unityLibraryItem = libraryUIItem.GetComponent<LibraryItemUnityUI>();
                // The item is assigned right away, before the row's Start runs, because Start
                // destroys a row that has no item.
                unityLibraryItem.LibraryItem = libraryItem;
            }
        }
    }
}
