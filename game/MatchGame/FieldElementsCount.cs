/*
 * Serializable counts of field elements by color, stones and super kinds, grouped into one struct
 * that is edited in Unity's Inspector.
 */
using System;
using UnityEngine;

namespace MatchGame
{
	[Serializable]
	public struct ColorElements
	{
		/// <summary>
		/// Hidden from the Inspector and not computed here; it holds whatever code assigns and is
		/// zero by default.
		/// </summary>
		[HideInInspector] public int Total;
		/// <summary>
		/// Range limits only the Inspector slider to 2..36; code may still assign any int.
		/// </summary>
		[Range(2, 36)] public int Blue;
		[Range(2, 36)] public int Green;
		[Range(2, 36)] public int Red;
		[Range(2, 36)] public int Yellow;
		[Range(2, 36)] public int Black;
		[Range(2, 36)] public int White;
	}

	[Serializable]
	public struct SuperElemets
	{
		[HideInInspector] public int Total;
		public int BigLightH;
		public int BigLightV;
		public int FireRing;
		public int FireSpark;
		public int FireSphere;
		public int SmallLightH;
		public int SmallLightV;
	}

	[Serializable]
	public struct FieldElementsCount
	{
		public ColorElements Colors;
		[Range(0, 20)] public int Stones;
		public SuperElemets Super;
	}
}
