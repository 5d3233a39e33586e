/*
 * Serializable set of text, outline and shadow colors, stored as Color32 values.
 */
using System;
using UnityEngine;

namespace Game.Windows.UnityGui
{
	[Serializable]
	public struct UITextColors
	{
		public Color32 TextColor;
		public Color32 OutlineColor;
		public Color32 ShadowColor;
	}
}
