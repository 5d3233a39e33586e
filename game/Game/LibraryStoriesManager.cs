/*
 * Holds library stories set up in the inspector and returns one by id. Each story has a title and
 * a list of chapters. Each chapter has a narrating character, the side its icon is shown on, an
 * open flag and its text.
 */
using System;
using System.Linq;
using Quests;
using UnityEngine;

namespace Game
{
    public class LibraryStoriesManager : Singleton<LibraryStoriesManager>
    {
        [Serializable]
        public enum LibraryStoryCharacterSide
        {
            None = 0,
            Left = 1,
            Right = 2,
        }

        [Serializable]
        public class LibraryStoryDescription
        {
            [Tooltip("Number of story chapter")]
            public string m_StoryId;
            [Tooltip("Is this chapter already available for reading")]
            public bool m_IsOpen;
            [Tooltip("Name of character which tells this part")]
            public CitizenName m_CharacterName;
            [Tooltip("Side to show character icon")]
            public LibraryStoryCharacterSide m_CharacterSide;
            [Tooltip("Text of this chapter")]
            public string m_StoryText;
        }

        [Serializable]
        public class LibraryStories
        {
            public string m_LibraryStoryId;
            public string m_Title;
            public LibraryStoryDescription[] m_LibraryStoryDescriptions;
        }

        [SerializeField]
        LibraryStories[] m_LibraryStories;

        public LibraryStories GetStory(string id)
        {
            // First throws InvalidOperationException when no story has this id. If several stories
            // share the id, the one earliest in the array is returned.
            return m_LibraryStories.First(x => x.m_LibraryStoryId == id);
        }

        public void Load()
        {

        }


    }


}
