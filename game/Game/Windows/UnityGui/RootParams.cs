/*
 * Inspector-editable pair of a main root object and an array of further root objects.
 */
using System;
using UnityEngine;

namespace Game.Windows.UnityGui
{
	[Serializable]
	public struct RootParams
	{
		public GameObject m_mainRoot;
		public GameObject[] m_rootDirection;
	}
}
