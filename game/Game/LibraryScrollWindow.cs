/*
 * Fills a scroll list with one item per description of the story in m_CurrentStory, rebuilding it
 * each time the object is enabled and destroying it when disabled. The story has to be assigned
 * before each enable, because OnDisable sets it back to null and Load does nothing without one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
	public class LibraryScrollWindow : MonoBehaviour
	{
		public Scrollbar m_Scroll;
		public Transform m_Content;
		public Text m_Title;

		[Header("Scroll items prefabs")]
		public LibraryScrollItem m_NoCharacterItemPrefab;
		public LibraryScrollItem m_LeftCharacterItemPrefab;
		public LibraryScrollItem m_RightCharacterItemPrefab;

		List<LibraryScrollItem> m_Items = new List<LibraryScrollItem>();
		public LibraryStoriesManager.LibraryStories m_CurrentStory{get;set;}

		void OnEnable()
		{
			Load();
			// Invoke runs the scrollbar's listeners with 0.99 but does not set the scrollbar's own
			// value.
			m_Scroll.onValueChanged.Invoke(0.99f);
		}

		void Clear()
		{
			foreach (LibraryScrollItem item in m_Items) {
				Destroy(item.gameObject);
			}
			// Destroying and forgetting the items means the next Load starts from an empty list.
			m_Items.Clear();
			m_Title.text = null;
		}

		void Load()
		{
			if (m_CurrentStory == null) {
				return;
			}
			m_Title.text = m_CurrentStory.m_Title;
			foreach (LibraryStoriesManager.LibraryStoryDescription description in m_CurrentStory.m_LibraryStoryDescriptions) {
				LibraryScrollItem item = null;
				// The side chooses the prefab. None shows text only. Left and Right also load a
				// sprite from Resources at "Characters/" plus the character name.
				switch (description.m_CharacterSide) {
				case LibraryStoriesManager.LibraryStoryCharacterSide.None:
					item = Instantiate(m_NoCharacterItemPrefab, m_Content);
					item.SetItem(description.m_StoryText);
					break;
				case LibraryStoriesManager.LibraryStoryCharacterSide.Left:
					item = Instantiate(m_LeftCharacterItemPrefab, m_Content);
					Sprite itemCharacterImage = UnityEngine.Resources.Load<Sprite>("Characters/" + description.m_CharacterName.ToString());
					item.SetItem(itemCharacterImage, description.m_StoryText);
					break;
				case LibraryStoriesManager.LibraryStoryCharacterSide.Right:
					item = Instantiate(m_RightCharacterItemPrefab, m_Content);
					Sprite itemCharacterImage2 = UnityEngine.Resources.Load<Sprite>("Characters/" + description.m_CharacterName.ToString());
					item.SetItem(itemCharacterImage2, description.m_StoryText);
					break;
				default:
					break;
				}
				m_Items.Add(item);
			}
		}

		void OnDisable()
		{
			Clear();
			m_CurrentStory = null;
		}
	}
}
