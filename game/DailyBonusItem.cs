/*
 * Shows one day's cell in the daily bonus grid: up to four reward icons with amounts, placed
 * according to how many there are, plus a check mark that fades in or out. Init hides every icon
 * and the check, so callers run it before SetReward. After that, only the icons SetReward turns
 * back on are visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusItem : MonoBehaviour
{
	public Image check;

	public Image[] icons;
	
	public Text[] texts;

	private System.Collections.Generic.Dictionary<Game.Windows.UnityGui.RewardName, int> rewards;
	
	public void Init()
	{
		check.canvasRenderer.SetAlpha(0);
		foreach(Image _icon in icons)
		{
			_icon.gameObject.SetActive(false);
		}
	}
	
	public void SetReward(Map.Store.Coins.Item.Reward _reward)
	{
		// HandleReward turns the reward record into RewardName to amount pairs.
		rewards = ResourceLoadHelper.GetInstance().HandleReward(_reward);
		
		int _i = 0;
		foreach(System.Collections.Generic.KeyValuePair<Game.Windows.UnityGui.RewardName, int> pair in rewards)
		{
			// Stops after four entries because only four slots get positions below, so icons and
			// texts need at least four elements.
			if (_i > 3)
			{
				break;
			}

			Sprite _propIcon = ResourceLoadHelper.GetInstance().GetPropIconByRewardName(pair.Key);
			icons[_i].overrideSprite = _propIcon;
			// An amount of exactly 1 hides its label, so a single item shows only its icon.
			texts[_i].canvasRenderer.SetAlpha(pair.Value == 1 ? 0 : 1);
			if (pair.Key == Game.Windows.UnityGui.RewardName.heart_infinite)
			{
				texts[_i].text = string.Format("{0}min", pair.Value / 60);
			}
			else
			{
				texts[_i].text = "x" + pair.Value.ToString();
			}
			icons[_i].gameObject.SetActive(true);
			_i++;
		}
		
		// One icon is centred, two sit 36 units apart, three form two over one, and four form a
		// 2x2 grid. With more than four entries, no icon is moved.
		if (rewards.Count == 1)
			{
				icons[0].transform.localPosition = new Vector3(0,0,0);
			}
			else if (rewards.Count == 2)
			{
				icons[0].transform.localPosition = new Vector3(-18,0,0);
				icons[1].transform.localPosition = new Vector3(18,0,0);
			}
			else if (rewards.Count == 3)
			{
				icons[0].transform.localPosition = new Vector3(-18,16,0);
				icons[1].transform.localPosition = new Vector3(18,16,0);
				icons[2].transform.localPosition = new Vector3(0,-18,0);
			}
			else if (rewards.Count == 4)
			{
				icons[0].transform.localPosition = new Vector3(-18,16,0);
				icons[1].transform.localPosition = new Vector3(18,16,0);
				icons[2].transform.localPosition = new Vector3(-18,-18,0);
				icons[3].transform.localPosition = new Vector3(18,-18,0);
			}
	}

	public void SetCheck(bool _value)
	{
		// Toggles visibility through alpha only; the check object itself stays active.
		check.canvasRenderer.SetAlpha(_value ? 1 : 0);
	}
}
