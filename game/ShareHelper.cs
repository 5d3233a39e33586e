/*
 * Wraps ShareSDK for one fixed piece of share content. Start registers the instance and builds the
 * content once, so Share only works after Start has run. Share stores the caller's callback and
 * opens the platform list. The SDK's result handler forwards the state to that callback, then logs
 * the outcome.
 */
using UnityEngine;
using System;
using System.Collections;
using cn.sharesdk.unity3d;
using LitJson;

public class ShareHelper : MonoBehaviour
{
	public static ShareHelper instance = null;
	ShareSDK ssdk;
	ShareContent content;
	Action<ResponseState> callback;
	
	void Start()
	{
		instance = this;
		ssdk = this.gameObject.GetComponent<ShareSDK>();
		// Every SDK share result reaches OnShareResultHandler through this assignment.
		ssdk.shareHandler = OnShareResultHandler;
		content = new ShareContent();
		content.SetText("拼图收集益智消除游戏");
		content.SetImageUrl("http://downloads.example/ResHotfix/Common/Img/share_img_ios.jpg");
		content.SetTitle("潘多拉的秘密（Secrets of Pandoria ）");
		content.SetShareType((int)ContentType.Image);
	}
	
	/**
	 * 分享事件实现
	 */
	public void Share(Action<ResponseState> _callback = null )
	{
		Debug.LogError("====>>Call ShareSDK");
		// Replaces any earlier callback. Only the latest caller is notified.
		callback = _callback;
		ssdk.ShowPlatformList(null,content, 100, 100);
	}
	
	//回调函数实现,可以在这个函数里面做不同平台的分享成功回调统计，不同平台请求返回的数据参数可以去查询官方api文档
	void OnShareResultHandler (int reqID, ResponseState state, PlatformType type, Hashtable result)
	{
		if(callback != null)
		{
			// Forwarded for every state, not just success. Callers check the state themselves.
			callback(state);
		}

		if (state == ResponseState.Success)
		{
			Debug.Log("====>>share successfully - share result :" + state);
			print(MiniJSON.jsonEncode(result));
		}
		else if (state == ResponseState.Fail)
		{
			Debug.Log("====>>share fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
		}
		else if (state == ResponseState.Cancel)
		{
			Debug.Log ("====>>share cancel !");
		}
	}
}
