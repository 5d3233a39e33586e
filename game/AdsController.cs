/*
 * Keeps one scene component that hands its TimeInterval base a counter stored under the
 * PlayerPrefs key "currentAds", and turns a configured ad reward into currency. SetID selects the
 * reward item from GameAdsConfig, and BonusApply and GetRewardSetting then read that item, so
 * SetID has to run first. Analytics go out through Analytics.SendCityAnalytic in the Ads category.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdsController : TimeInterval
{
	System.Action adsComplete;

	System.Action adsFailed;

	System.Action adsSkiped;

	AdsSettigns.Item item;

	System.Collections.Hashtable analytics_data;

	private static AdsController _instance;

	[SerializeField]
	[Tooltip("ads ID")]
	string _adsID = "rewardedVideo";


	[Header("Enable test mode")]
	[SerializeField] private bool testMode = true;

	int currentAds = 1;

	/// <summary>
	/// Falls back from the cached field to a scene search, then to a new GameObject carrying this
	/// component, so a caller always gets an instance.
	/// </summary>
	public static AdsController Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<AdsController>();
				if (_instance == null)
				{
					GameObject obj = new GameObject("_" + typeof(AdsController).Name,
						typeof(AdsController));
					_instance = obj.GetComponent<AdsController>();

				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// A missing key is first written as 1, so the first read returns 1; the stored value is also
	/// cached in currentAds.
	/// </summary>
	protected override int GetCurrent
	{
		get
		{
			if (!PlayerPrefs.HasKey("currentAds"))
			{
				ResetParam();
			}
			currentAds = PlayerPrefs.GetInt("currentAds");
			return currentAds;
		}

	}

	private void Start()
	{

	}

	/// <summary>
	/// True only while the counter key has never been written.
	/// </summary>
	protected override bool Check()
	{
		return !PlayerPrefs.HasKey("currentAds");
	}

	public override bool IsReady()
	{
		return false;
	}

	public void ShowRewardedAd(System.Action _complete,
			System.Action _failed = null, System.Action _skipped = null
)
	{
	}


	/// <summary>
	/// A false view sends nothing; a true one sends a single pair keyed by EventCategory whose
	/// value is the bool's ToString text, "True".
	/// </summary>
	public void SetAnalyticsStart(string EventCategory, bool view)
	{
		if (!view)
		{
			return;
		}
		analytics_data = new Hashtable();
		analytics_data.Add(EventCategory, view.ToString());

		Analytics.SendCityAnalytic(Analytics.CityEventCategory.Ads, analytics_data);

	}

	void Enter()
	{
		analytics_data = new Hashtable();

		analytics_data.Add("Status", "enter");

		Analytics.SendCityAnalytic(Analytics.CityEventCategory.Ads, analytics_data);
	}

	public void BonusApply()
	{
		switch (item.CurrencyType)
		{
			case Game.Currency.CurrencyType.Game:
				Game.State.current.GameCurrency += item.countS.Val;
				break;
			case Game.Currency.CurrencyType.Premium:
				Game.State.current.PremiumCurrency += item.countS.Val;
				break;
		}
	}
	public string GetRewardSetting(out string counts)
	{
		counts = item.countS.Val.ToString();


		return item.SpriteID;
	}

	/// <summary>
	/// Scans the whole list, so with duplicate IDs the last match wins; no match keeps the
	/// previously selected item.
	/// </summary>
	public void SetID(string adsRewardId)
	{
		for (int i = 0; i < GameAdsConfig.Instance.List.Count; i++)
		{
			if (GameAdsConfig.Instance.List[i].ID == adsRewardId)
			{
				item = GameAdsConfig.Instance.List[i];
			}
		}
	}


	protected override void ResetParam()
	{
		PlayerPrefs.SetInt("currentAds", 1);
	}

	public override void Clear()
	{
		PlayerPrefs.SetInt("currentAds", 1);
		base.Clear();
	}


	protected override void Save(int curr)
	{
		PlayerPrefs.SetInt("currentAds", curr);
		base.Save(curr);
	}
}
