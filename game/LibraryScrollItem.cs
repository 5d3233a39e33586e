/*
 * Fills a list row with a character icon and story text. The one-argument overload updates only
 * the text and leaves the icon as it was.
 */
using UnityEngine;
using UnityEngine.UI;

public class LibraryScrollItem : MonoBehaviour
{
    public Image m_CharacterIcon;
    public Text m_StoryText;
    public void SetItem(Sprite character, string story) 
    {
        m_CharacterIcon.sprite = character;
        m_StoryText.text = story;
    }
    
    public void SetItem(string story) 
    {
        m_StoryText.text = story;
    }
}
