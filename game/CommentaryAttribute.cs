using UnityEngine;

/// <summary>
/// Атрибут для обычных полей редактора, 
/// к которым можно добавить комментарий.
/// </summary>
public class CommentaryAttribute : PropertyAttribute
{
	public string m_Commentary;

	/// <summary>
	/// Only carries the text. Any display depends on a matching property drawer.
	/// </summary>
	public CommentaryAttribute(string commentary)
	{
		m_Commentary = commentary;
	}
}
