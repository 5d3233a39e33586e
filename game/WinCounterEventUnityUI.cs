/*
 * Drives the win-counter event panel: a countdown to the event's close time, a slider showing
 * progress toward 20 wins, and three milestone buttons for 2, 10 and 20 wins that toggle a preview
 * of their rewards. Init loads the milestone rewards from a JSON config keyed by win count and
 * wires the buttons. RefreshPage reads the current win count, flies the reward effect in, animates
 * the slider, and then passes the milestone reward, or null, to the callback given to Init.
 */
using System;
using System.Collections.Generic;
using Game.Windows.UnityGui;
using static Map.Store.Coins;
using UnityEngine;
using UnityEngine.UI;

public class WinCounterEventUnityUI : MonoBehaviour
{
	[SerializeField]
	private Text timer;

	[SerializeField]
	private Slider slider;

	[SerializeField]
	private UnityUISimpleButton btnReward0;

	[SerializeField]
	private UnityUISimpleButton btnReward1;

	[SerializeField]
	private UnityUISimpleButton btnReward2;

	[SerializeField]
	private GameObject rewardRoot;

	[SerializeField]
	private GameObject rewardEffect;

	[SerializeField]
	private CommonPropWidget[] rewardWidgets;

	/// <summary>
	/// Rewards keyed by milestone win count as read from the config; RefreshReward and
	/// RefreshPageEnd index it with the keys 2, 10 and 20.
	/// </summary>
	private Dictionary<int, Item.Reward> bonusData;

	/// <summary>
	/// Whether the preview is open; rewardType holds which milestone it shows, and both are set by
	/// ClickBtnResult.
	/// </summary>
	private bool showReward;

	private int rewardType;

	private Action<Item.Reward> applyReward;

	private int winCounter;

	private Vector3 rewardPos = Vector3.zero;

	public void Init(Action<Item.Reward> _applyReward)
	{
		applyReward = _applyReward;
		string text = ResourceLoadHelper.GetInstance().GetRenvevoCfg("CfgWinCounterEvent").text;
		bonusData = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<int, Item.Reward>>(text);
		showReward = false;
		rewardType = 2;
		btnReward0.NotFsmAction = delegate
		{
			OnClickBtn0(false);
		};
		btnReward1.NotFsmAction = delegate
		{
			OnClickBtn1(false);
		};
		btnReward2.NotFsmAction = delegate
		{
			OnClickBtn2(false);
		};
	}

	public void RefreshPage()
	{
		winCounter = RenvevoAdapter.instance.userBehaviorInfo.winCounter;
		RefreshReward();
		slider.value = 0f;
		((Tween.Base)((Tween.TweenVector3)Tween.Move(rewardEffect, 1f, 0f)).From(new Vector3(-545f, 400f, 0f)).To(Vector3.zero))
			.OnComplete(delegate
			{
				PlaySliderAnim();
			})
			.Start();
	}

	private void PlaySliderAnim()
	{
		// Fills to winCounter / 20, so 10 wins animates the slider from 0 to 0.5.
		Tween.Value(1.5f, 0f).From(0f).To((float)winCounter / 20f)
			.OnUpdate(delegate(float v)
			{
				slider.value = v;
			})
			.OnComplete(delegate
			{
				RefreshPageEnd();
			})
			.RealTime.Start();
	}

	private void RefreshPageEnd()
	{
		// Only an exact milestone count passes a reward; for example, 11 wins passes null.
		if (winCounter == 2)
		{
			applyReward(bonusData[2]);
		}
		else if (winCounter == 10)
		{
			applyReward(bonusData[10]);
		}
		else if (winCounter == 20)
		{
			applyReward(bonusData[20]);
		}
		else if (applyReward != null)
		{
			applyReward(null);
		}
	}

	private void RefreshReward()
	{
		rewardRoot.SetActive(showReward);
		if (!showReward)
		{
			return;
		}
		rewardRoot.transform.localPosition = rewardPos;
		rewardRoot.GetComponent<GridLayoutGroup>().enabled = true;
		Item.Reward item = bonusData[rewardType];
		Dictionary<RewardName, int> dictionary = ResourceLoadHelper.GetInstance().HandleReward(item);
		// Widgets are filled in the dictionary's key order. Extra widgets are hidden, and keys
		// beyond the widget count are not shown.
		RewardName[] array = new RewardName[dictionary.Keys.Count];
		dictionary.Keys.CopyTo(array, 0);
		for (int i = 0; i < rewardWidgets.Length; i++)
		{
			if (i >= array.Length)
			{
				rewardWidgets[i].HideProp();
				continue;
			}
			RewardName key = array[i];
			rewardWidgets[i].ShowProp(key, dictionary[key]);
		}
	}

	private void Update()
	{
		if (!RenvevoAdapter.instance.winCounterEventActive)
		{
			return;
		}
		TimeSpan timeSpan = Convert.ToDateTime(RenvevoAdapter.instance.userBehaviorInfo.winCounterEventClose) - ResourceLoadHelper.GetStandardTime();
		if (timeSpan.TotalSeconds <= 0.0)
		{
			timer.text = "活动结束";
			RenvevoAdapter.instance.winCounterEventActive = false;
			return;
		}
		// Days are folded into the hour count, so 1 day 3 hours shows as 27. The fields are not
		// zero-padded, so that span with 5 minutes and 9 seconds shows as 27:5:9.
		int num = timeSpan.Hours;
		if (timeSpan.Days > 0)
		{
			num += timeSpan.Days * 24;
		}
		timer.text = $"{num}:{timeSpan.Minutes}:{timeSpan.Seconds}";
	}

	private void OnClickBtn0(bool _value)
	{
		ClickBtnResult(2, new Vector3(20f, 165f, 0f));
	}

	private void OnClickBtn1(bool _value)
	{
		ClickBtnResult(10, new Vector3(20f, 335f, 0f));
	}

	private void OnClickBtn2(bool _value)
	{
		ClickBtnResult(20, new Vector3(20f, 535f, 0f));
	}

	private void ClickBtnResult(int type, Vector3 pos)
	{
		rewardPos = pos;
		// Clicking the milestone already shown closes the preview, clicking another switches to
		// it, and any click opens a closed preview.
		if (showReward)
		{
			if (rewardType != type)
			{
				rewardType = type;
			}
			else
			{
				showReward = false;
			}
		}
		else
		{
			rewardType = type;
			showReward = true;
		}
		RefreshReward();
	}
}
