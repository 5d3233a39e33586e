/*
 * Renders one library entry from a LibraryItem. Assigning the LibraryItem property fills the title
 * and description texts, loads the left icon sprite from Resources and wires the right-hand
 * button. The button opens either the comics window with the entry's puzzle or the library scroll
 * window with its story, and its label term is switched to match. The item must be assigned before
 * Start runs; otherwise the object logs an error and destroys itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace Game.Windows.UnityGui
{
    /// <summary>
    /// Элемент библиотеки.
    /// </summary>
    public class LibraryItemUnityUI : MonoBehaviour
    {
        /// <summary>
        /// Заголовок, содержащий описание.
        /// </summary>
        [Tooltip("Заголовок, содержащий описание.")]
        [SerializeField]
        private Text m_title;

        /// <summary>
        /// Иконка элемента.
        /// </summary>
        [Tooltip("Иконка элемента.")]
        [SerializeField]
        private Image m_icon;

        /// <summary>
        /// Описание элемента.
        /// </summary>
        [Tooltip("Описание элемента.")]
        [SerializeField]
        private Text m_description;

        /// <summary>
        /// Кнопка элемента.
        /// </summary>
        [SerializeField]
        private UnityUISimpleButton m_button;

        [SerializeField]
        private Localize m_Localize;

        /// <summary>
        /// Set only through the LibraryItem property, so it stays null until a non-null item
        /// arrives.
        /// </summary>
        private LibraryItem m_LibraryItem;

        public LibraryItem LibraryItem
        {
            get
            {
                return m_LibraryItem;
            }
            set
            {
                // A null assignment is ignored and leaves the previous item and its display
                // unchanged.
                if (value == null)
                    return;
                // The view is filled before the field is stored, so if Initialize throws on an
                // unknown icon value, the previous item stays recorded.
                Initialize(value);
                m_LibraryItem = value;
            }
        }

        /// <summary>
        /// Localization terms for the button label, chosen in SetupButton: the story term for Story
        /// items and the comics term for Comics items.
        /// </summary>
        private static readonly string m_StoryButtonLocalize = "read_button_library_window";
        private static readonly string m_ComicsButtonLocalize = "watch_button_library_window";

        private void Start()
        {
            // Start runs before the object's first frame, so whoever instantiates this object must
            // assign LibraryItem right after creating it, as LibraryWindow does.
            if (m_LibraryItem == null)
            {
                var exception = new NullReferenceException($"У игрового объекта {name}, отсутствует необходимое для инициализации поле m_libraryItem. Элемент подлежит уничтожению.");
                Debug.LogException(exception);
                Destroy(gameObject);
            }
        }

        private void Initialize(LibraryItem libraryItem)
        {
            m_title.text = libraryItem.m_Title;
            m_description.text = libraryItem.m_Decription;

            SetupIcon(libraryItem);
            SetupButton(libraryItem);
        }

        private void SetupIcon(LibraryItem libraryItem)
        {
            string iconPath = null;

            switch (libraryItem.m_LibraryItemIcon)
            {
                // With no icon type the method returns before Resources.Load, so the Image keeps
                // whatever sprite it already had.
                case LibraryItemIcons.None:
                    Debug.LogWarning("Icon for library item is not setted.");
                    return;

                case LibraryItemIcons.Comics:
                case LibraryItemIcons.Book:
                case LibraryItemIcons.Scroll:
                    // The enum name is the sprite's file name, e.g. Book loads
                    // WindowsUnityGUI/Sprites/LibraryWindow/Book.
                    iconPath = $"WindowsUnityGUI/Sprites/LibraryWindow/{libraryItem.m_LibraryItemIcon.ToString()}";
                    break;

                case LibraryItemIcons.Character:
                    // Character icons are looked up by the citizen's name instead of the icon
                    // enum, so m_CitizenName must match a sprite under Characters.
                    iconPath = $"Characters/{libraryItem.m_CitizenName.ToString()}";
                    break;

                default:
                    throw new System.NullReferenceException("Wrong icon name.");
            }

            // Resources.Load returns null when no sprite exists at the path, which leaves the
            // Image without a sprite.
            m_icon.sprite = UnityEngine.Resources.Load<Sprite>(iconPath);
        }

        private void SetupButton(LibraryItem libraryItem)
        {
            switch (libraryItem.m_LibraryItemType)
            {
                // Items without a button type get their button hidden, and the label term is left
                // as it was.
                case LibraryItemTypes.None:
                    {
                        Debug.LogWarning("Button for library item is not setted.");
                        m_button.AttachedButton.gameObject.SetActive(false);
                    }
                    break;

                case LibraryItemTypes.Comics:
                    {
                        // The lambda captures libraryItem, so the puzzle is read when the button
                        // is clicked, not when it is wired. Setting the comics window's own button
                        // action to null drops any action assigned to it earlier.
                        m_button.NotFsmAction = () =>
                        {
                            var fsm = DialogsManager.GetWindowFSMUnityUI("ComicsWindow", string.Empty);
                            var comicsWindow = fsm.GetWindowTransform().GetComponent<Map.ComicsWindowUGUI>();
                            comicsWindow.Puzzle = libraryItem.m_Puzzle;
                            comicsWindow.ComicsButton.NotFsmAction = null;
                            fsm.Show(0.43f);
                        };

                        m_Localize.SetTerm(m_ComicsButtonLocalize);
                    }
                    break;

                case LibraryItemTypes.Story:
                    {
                        m_button.NotFsmAction = () =>
                        {
                            var fsm = DialogsManager.GetWindowFSMUnityUI("LibraryScrollWindow", string.Empty);
                            var libraryScrollWindow = fsm.GetWindowTransform().GetComponent<LibraryScrollWindow>();
                            // The story is handed to the scroll window before the window is shown.
                            libraryScrollWindow.m_CurrentStory = libraryItem.m_LibraryStories;
                            fsm.Show(0.43f);
                        };

                        m_Localize.SetTerm(m_StoryButtonLocalize);
                    }
                    break;
            }
        }
    }
}
