using System;
using Quests;
using Newtonsoft.Json;

namespace Game.Windows.UnityGui
{
    /// <summary>
    /// Data for one library entry. The two NonSerialized fields are filled at runtime and are left
    /// out of serialization.
    /// </summary>
    [Serializable]
    public class LibraryItem
    {
        /// <summary>
        /// Заголовок, отображаемый на элементе.
        /// </summary>
        public string m_Title;

        /// <summary>
        /// Описание, отображаемое на элементе.
        /// </summary>
        public string m_Decription;

        /// <summary>
        /// Тип, помогающий определить какой вид кнопки будет расположен в правом полу элемента.
        /// </summary>
        public LibraryItemTypes m_LibraryItemType;

        /// <summary>
        /// Тип, помогающий определить иконку, которая будет расположена в левом поле элемента.
        /// </summary>
        public LibraryItemIcons m_LibraryItemIcon;

        /// <summary>
        /// Имя жителя (в случае добавления жителя в библиотек).
        /// </summary>
        public CitizenName m_CitizenName;

        /// <summary>
        /// Вкладка, в которой будет расположен элемент.
        /// </summary>
        public LibraryTabs m_LibraryTabs;

        /// <summary>
        /// Имя комикса (в случае добавления комикса в библиотек).
        /// </summary>
        public string m_comicsId;

        /// <summary>
        /// Имя истории (в случае добавления комикса в библиотек).
        /// </summary>
        public string m_storyId;

        /// <summary>
        /// Used only when the item type is Story.
        /// </summary>
        [NonSerialized]
        public LibraryStoriesManager.LibraryStories m_LibraryStories;

        /// <summary>
        /// Used only when the item type is Comics.
        /// </summary>
        [NonSerialized]
        public Puzzle m_Puzzle;
    }
}
