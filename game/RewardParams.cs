/*
 * Fills a reward widget with an amount label and, in the string overload, an icon sprite loaded
 * from Resources. Both SetParam overloads first call Hide, which with hideAmount set switches off
 * the amount, background and time label and makes them return. Otherwise they reactivate only the
 * amount label and write it either as a plain count or as a time split by
 * Misc.LeftTimeToStringList.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;
using Game.Windows.UnityGui;

/// <summary>
/// Иконка/сумма награды.
/// </summary>
public class RewardParams : MonoBehaviour
{
	/// <summary>
	/// Иконка.
	/// </summary>
	[SerializeField]
	protected Image m_icon;

	/// <summary>
	/// Сумма.
	/// </summary>
	[SerializeField]
	protected Text m_amount;

	/// <summary>
	/// Бэкграунд под получение.
	/// </summary>
	[SerializeField]
	protected GameObject m_background;

	/// <summary>
	/// Текст времени получения награды.
	/// </summary>
	[SerializeField]
	protected Text m_timeAmountLabel;
	/// <summary>
	/// Задать параметры.
	/// </summary>
	/// <param name="Icon">Иконка.</param>
	/// <param name="type">Тип.</param>
	/// <param name="quantity">Кол-во ресурсов.</param>
	public virtual void SetParam(RewardName Icon, TypeAmount type, int quantity,bool hideAmount = false)
	{
		if (Hide(hideAmount))
		{
			return;
		}

		StringBuilder sb = new StringBuilder();
		m_amount.gameObject.SetActive(true);
		switch (type)
		{
			case TypeAmount.OneValue:
				// Reward names ordered at or before dust get an "x" prefix, so quantity 5 shows
				// "x5"; later names show just "5".
				if (Icon <= RewardName.dust)
				{
					sb.Append("x");
				}
				sb.Append(quantity.ToString());
				m_amount.text = sb.ToString();
				break;
			case TypeAmount.LocalizeAmount:
				List<string> valueList = Misc.LeftTimeToStringList(quantity);
				
				for (int i = 0; i < valueList.Count; i++)
				{
					sb.Append(valueList[i]);
					// A space follows each part after the first, so parts a, b, c give "ab c ".
					if (i > 0)
					{
						sb.Append(" ");
					}
				}
				m_amount.text = sb.ToString();
				break;
		}
	}
	public virtual void SetParam(string Icon, string quantity, TypeAmount type = TypeAmount.OneValue, bool hideAmount = false)
	{
		if (Hide(hideAmount))
		{
			return;
		}

		if (Hide(hideAmount))
		{
			return;
		}

		// The icon string is used as a file name under Prizes in a Resources folder;
		// Resources.Load returns null when no sprite is found there.
		m_icon.sprite = Resources.Load<Sprite>(string.Format("Prizes/{0}",Icon));

		StringBuilder sb = new StringBuilder();
		// A single-value quantity of exactly "1" is shown as an empty label.
		if (type == TypeAmount.OneValue && quantity.Equals("1"))
		{
			quantity = string.Empty;
		}
		m_amount.gameObject.SetActive(true);
		switch (type)
		{
			case TypeAmount.OneValue:
				
				sb.Append((quantity).ToString());
				m_amount.text = sb.ToString();
				break;
			case TypeAmount.LocalizeAmount:
				// int.Parse throws on a non-numeric quantity.
				List<string> valueList = Misc.LeftTimeToStringList(int.Parse(quantity));

				for (int i = 0; i < valueList.Count; i++)
				{
					sb.Append(valueList[i]);
					if (i > 0)
					{
						sb.Append(" ");
					}
				}
				m_amount.text = sb.ToString();
				break;
		}
	}

	public virtual bool Hide(bool hideAmount)
	{
		if (hideAmount == true)
		{
			m_amount.gameObject.SetActive(false);
			
			// The background is optional and null-checked, but the amount and time labels must be
			// assigned.
			if (m_background != null)
			{
				m_background.gameObject.SetActive(false);
			}
			m_timeAmountLabel.gameObject.SetActive(false);
			return true;
		}
		return false;
	}

	public virtual Image GetIcon()
	{
		return m_icon;
	}
}
