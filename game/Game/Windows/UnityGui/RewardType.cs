/*
 * Inspector-editable mapping from a reward name to its large and small icon objects.
 */
using System;
using UnityEngine;

namespace Game.Windows.UnityGui
{
	[Serializable]
	public struct RewardType
	{
		public RewardName _RewardName;
		public GameObject _largeIcon;
		public GameObject _smallIcon;
	}
}
