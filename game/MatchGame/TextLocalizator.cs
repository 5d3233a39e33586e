/*
 * Sets the attached Text to the localized string for its serialized key once, in Awake; later key
 * changes are not applied.
 */
using Adapters;
using UnityEngine;
using UnityEngine.UI;

namespace MatchGame
{
	[RequireComponent(typeof(Text))]
	public class TextLocalizator : MonoBehaviour
	{
		[SerializeField]
		[Header("Localization Key")]
		private string m_key;

		public string Key
		{
			get
			{
				return m_key;
			}
		}

		private void Awake()
		{
			GetComponent<Text>().text = LocalizationAdapter.GetString(m_key);
		}
	}
}
