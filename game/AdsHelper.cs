/*
 * Runs rewarded video ads through two paths behind one scene-wide instance: the Polymer
 * PolyBaseApi and RenvevoManagerAndroid. Each show call stores the caller's close and given
 * callbacks and the current music and sound mute states in shared fields. The matching SDK
 * callback later restores those mute states and invokes the stored callbacks. Awake must run
 * before any caller uses instance. Because the fields are shared, starting a new ad replaces
 * whatever an earlier, unfinished ad stored.
 */
using System;
using System.Collections.Generic;
using Game;
using Game.Windows.UnityGui;
using Polymer;
using UnityEngine;
using Random = UnityEngine.Random;

public class AdsHelper : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the last AdsHelper to wake is the one every caller reaches.
	/// </summary>
	public static AdsHelper instance;
	
	private void Awake ()
	{
		instance = this;
	}

	public void LoadRewardAd()
	{
		Debug.Log ("====>>LoadRewardAd");
		// Only registers the load success and failure handlers, which just log; this call does not
		// start a load itself.
		PolyBaseApi.setRewardVideoLoadCallback(this.actionForRewardLoadSuccess, this.actionForRewardLoadFail);
	}
	
	private void actionForRewardLoadFail(string placeId, string msg)
	{
		Debug.Log ("====>> actionForRewardLoadFail Callback at: " + placeId +", fail reason: " + msg);
	}

	private void actionForRewardLoadSuccess(string placeId, string msg)
	{
		Debug.Log ("====>> actionForRewardLoadSuccess Callback at: " + placeId);
	}
	
	/// <summary>
	/// 来自视频
	/// </summary>
	/// <param name="placeID"></param>
	public void ShowRewardAd(string placeID, Action _adsClose, Action _adsGiven)
	{
		Debug.Log ("====>>ShowRewardAd:"+PolyBaseApi.isRewardReady());

		// Cleared first so callbacks from an earlier ad are never reused when this request is not
		// shown.
		adsClose = null;
		adsGiven = null;

		if (PolyBaseApi.isRewardReady ())
		{
			adsClose = _adsClose;
			adsGiven = _adsGiven;

			// Saved so the close handler can put the player's own settings back after the open
			// handler mutes everything.
			isMusicMuted = SoundController.isMusicMuted ();
			isSfxMuted = SoundController.isSfxMuted ();

			PolyBaseApi.showRewardAd(placeID);
		}
		else if (_adsClose != null)
		{
			// With no ad ready, only the close callback runs, at once and synchronously; the given
			// callback does not run on this path.
			_adsClose.Invoke ();
		}
	}

	/// <summary>
	/// SDK初始化回调
	/// </summary>
	private void actionForSdkInitFinish(bool result, string msg)
	{
		Debug.Log ("====>> actionForSdkInitFinish Callback r: " + result +", msg: " + msg);
	}
	
	/// <summary>
	/// 激励视频打开回调
	/// </summary>
	private void actionForSdkRewardDidOpen(string placeId, string msg)
	{
		SoundController.MuteMusic(true);
		SoundController.MuteSfx(true);
		
		Debug.Log ("====>> actionForSdkRewardDidOpen Callback at: " + placeId);
	}

	/// <summary>
	/// 激励视频点击回调
	/// </summary>
	private void actionForSdkRewardDidClick(string placeId, string msg)
	{
		Debug.Log ("====>> actionForSdkRewardDidClick Callback at: " + placeId);
	}

	/// <summary>
	/// 激励视频关闭回调
	/// </summary>
	private void actionForSdkRewardDidClose(string placeId, string msg)
	{
		Debug.Log ("====>> actionForSdkRewardDidClose Callback at: " + placeId);
		
		// Restores the states saved in ShowRewardAd before the caller is notified.
		SoundController.MuteMusic(isMusicMuted);
		SoundController.MuteSfx(isSfxMuted);
		if (adsClose != null)
		{
			adsClose.Invoke ();
		}
	}

	/// <summary>
	/// 激励视频获取回调
	/// </summary>
	private void actionForSdkRewardDidGiven(string placeId, string msg)
	{
		Debug.Log ("====>> actionForSdkRewardDidGiven Callback at: " + placeId);
		if (adsGiven != null)
		{
			adsGiven.Invoke ();
		}
	}

	/// <summary>
	/// 激励视频放弃回调
	/// </summary>
	private void actionForSdkRewardDidAbandon(string placeId, string msg)
	{
		Debug.Log ("====>> actionForSdkRewardDidAbandon Callback at: " + placeId);
	}
	
	private bool isMusicMuted;
	private bool isSfxMuted;
	private Action adsClose;
	private Action adsGiven;

	private string adPosition;
	/// <summary>
	/// Mutes up front rather than in an open handler, and shows a waiting indicator that stays up
	/// until CallbackForAndroidRewardAd runs.
	/// </summary>
	public void ShowAndroidRewardAd(string _adPos, Action _adsClose, Action _adsGiven)
	{
		Debug.Log ("====>>ShowAndroidRewardAd:"+_adPos);
		
		adPosition = _adPos;
		adsClose = _adsClose;
		adsGiven = _adsGiven;

		isMusicMuted = SoundController.isMusicMuted ();
		isSfxMuted = SoundController.isSfxMuted ();
		
		SoundController.MuteMusic(true);
		SoundController.MuteSfx(true);
		
		RenvevoManagerHint.ShowConnectionWaiting();
		RenvevoManagerAndroid.instance.PlayRewardAds(CallbackForAndroidRewardAd);

		// Sends a "Play" event keyed by the ad position, e.g. {"RewardDailyBonus": "Play",
		// "Channel": sdkChannel}.
		Dictionary<string, string> _adsDict = new Dictionary<string, string>();
		_adsDict.Add(adPosition, "Play");
		_adsDict.Add("Channel", RenvevoManagerAndroid.instance.sdkChannel);
		RenvevoManagerAndroid.instance.SendCustomKeyValueEvent("AndroidAds", _adsDict);
	}

	/// <summary>
	/// Receives whether the ad completed. True runs the given callback and logs "Success"; false
	/// runs the close callback and logs "Fail". Exactly one of the caller's two callbacks runs for
	/// each ad.
	/// </summary>
	private void CallbackForAndroidRewardAd(bool _complete)
	{
		SoundController.MuteMusic(this.isMusicMuted);
		SoundController.MuteSfx(this.isSfxMuted);
		RenvevoManagerHint.HideConnectionWaiting();

		Dictionary<string, string> _adsDict = new Dictionary<string, string>();
		_adsDict.Add("Channel", RenvevoManagerAndroid.instance.sdkChannel);
		if (_complete)
		{
			adsGiven.Invoke();
			_adsDict.Add(adPosition, "Success");
		}
		else
		{
			adsClose.Invoke();
			_adsDict.Add(adPosition, "Fail");
		}
		RenvevoManagerAndroid.instance.SendCustomKeyValueEvent("AndroidAds", _adsDict);
	}
}
