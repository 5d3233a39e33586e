/*
 * Serializable set of three strings for an event window's title, headline and description, each
 * exposed through a plain get/set property.
 */
using System;
using UnityEngine;

namespace Game
{

	[Serializable]
	public class EventWindowLocalization
	{
		[SerializeField] string _titleText;
		public string TitleText { get { return _titleText; } set { _titleText = value; } }


		[SerializeField] string _headlineText;
		public string HeadlineText { get { return _headlineText; } set { _headlineText = value; } }


		[SerializeField] string _descriptionText;
		public string DescriptionText { get { return _descriptionText; } set { _descriptionText = value; } }
	}
}
