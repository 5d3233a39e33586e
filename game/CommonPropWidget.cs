/*
 * Shows one reward's icon and amount in a widget and hides the widget again.
 */
using Game.Windows.UnityGui;
using UnityEngine;
using UnityEngine.UI;

public class CommonPropWidget : MonoBehaviour
{
	public Image propIcon;
	public Text propAmount;

	public void ShowProp(RewardName _type, int _amount)
	{
		gameObject.SetActive(true);
		propIcon.overrideSprite = ResourceLoadHelper.GetInstance().GetPropIconByRewardName(_type);
		if (_type == RewardName.heart_infinite)
		{
			// Infinite-heart amounts are in seconds and shown as whole minutes: 1800 shows
			// "30min", and 90 shows "1min" because integer division drops the remainder.
			propAmount.text = string.Format("{0}min", _amount/60);
		}
		else
		{
			propAmount.text = "x"+_amount;
		}
	}

	public void HideProp()
	{
		gameObject.SetActive(false);
	}
}
