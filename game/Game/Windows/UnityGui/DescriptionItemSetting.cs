/*
 * Serializable placement record pairing an id with an integer scale and a 2D position, editable in
 * Unity's Inspector.
 */
using System;
using UnityEngine;

namespace Game.Windows.UnityGui
{
	[Serializable]
	public struct DescriptionItemSetting
	{
		public string Id;

		public int Scale;
		public Vector2 Position;
	}
}
