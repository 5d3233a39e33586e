using System;
using UnityEngine;

/// <summary>
/// Атрибут для методов, которые должны вызываться 
/// при нажатии на кнопку в инспекторе компонента.
/// </summary>
public class ConsoleButtonAttribute : Attribute
{
	#region private parts

	public readonly string m_ButtonText;
	public readonly bool m_Complete;

	#endregion

	/// <summary>
	/// Both fields are set only here. complete defaults to false.
	/// </summary>
	public ConsoleButtonAttribute(string buttonText, bool complete = false)
	{
		m_ButtonText = buttonText;
		m_Complete = complete;
	}
}
