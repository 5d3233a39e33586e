/*
 * Serializable pairing of a character number with a localization key for one line of dialog, with
 * plain get/set accessors.
 */
using System;
using UnityEngine;

namespace Game
{
	[Serializable]
	public class EventMinionDialog
	{
		[SerializeField] int _character;
		[SerializeField] string _localizationDialogId;

		public int Character { get { return _character; } set { _character = value; } }
		public string LocalizationDialogId { get { return _localizationDialogId; } set { _localizationDialogId = value; } }
	}
}
