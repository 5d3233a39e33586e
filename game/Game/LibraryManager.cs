/*
 * Lazily links each serialized library item to its content. On the first read of LibraryItems,
 * comics items get their puzzle from the quests config and story items get their story from the
 * stories manager. Later reads return the same array without repeating this.
 */
using Game.Windows.UnityGui;
using Quests;
using UnityEngine;

namespace Game
{
	public class LibraryManager : Singleton<LibraryManager>
	{
		[SerializeField]
		private LibraryItem[] m_LibraryItems;

		public bool IsInitialized { get; private set; }

		public LibraryItem[] LibraryItems
		{
			get
			{
				if (!IsInitialized)
				{
					AddationalInitialize();
					IsInitialized = true;
				}
				return m_LibraryItems;
			}
		}

		private void AddationalInitialize()
		{
			foreach (var t in m_LibraryItems)
			{
				switch (t.m_LibraryItemType)
				{
					case LibraryItemTypes.Comics:
						// An item with an empty id is logged and skipped, so its puzzle or story
						// stays unset, and the loop moves on to the next item.
						if (string.IsNullOrEmpty(t.m_comicsId))
						{
							Debug.LogWarning($"Comics ID of {t.m_Title} is null or empty. Check this item in Library Manager.");
							continue;
						}

						t.m_Puzzle = GameQuestsSingleton.Instance.QuestsManager.Config.GetPuzzleById(t.m_comicsId);
						break;

					case LibraryItemTypes.Story:
						if (string.IsNullOrEmpty(t.m_storyId))
						{
							Debug.LogWarning($"Story ID of {t.m_Title} is null or empty. Check this item in Library Manager.");
							continue;
						}

						t.m_LibraryStories = LibraryStoriesManager.Instance.GetStory(t.m_storyId);
						break;
				}
			}
		}
	}
}
