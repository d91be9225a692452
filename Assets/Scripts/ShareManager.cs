/*
 * A lazily created singleton that sends share requests to each platform's SDK and tracks the daily
 * share count. InitShareInfo loads the stored day and count. Each Share method stores the caller's
 * callback, then either opens ShareEditorWindow with the matching push action or pushes directly.
 * SDK success and failure events, subscribed in the constructor, report back through that stored
 * callback. Success first requests rewards from ShareNet.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.App;

public class ShareManager
{
	public enum EShareType			//分享平台	枚举
	{
		TieBa=0,
		WeiXin=1,
		Facebook=2,
	}

	/// <summary>
	/// 分享内容
	/// </summary>
	public enum EShareContentType
	{
		Chief = 0,        //荣誉
		Battle = 1,        //英雄
	}

	private static ShareManager	mInst;
	public static ShareManager Instance 
	{
		get	
		{
			if (mInst==null)
				mInst = new ShareManager();
			return mInst;
		}
	}

	/// <summary>
	/// Only the latest request's callback is kept; each Share call replaces it.
	/// </summary>
	private CallBack<bool> _callBack;
	private int _shareTime;
	private int _shareTodayCount;

	private ShareManager()
	{
		YKApplication.Instance.GlobalEvent.AddEvent(eSDKEvent.ShareSuccess, OnSuccess);
		YKApplication.Instance.GlobalEvent.AddEvent(eSDKEvent.ShareFail, OnFail);
	}

	~ShareManager()
	{
		YKApplication.Instance.GlobalEvent.RemoveEvent(eSDKEvent.ShareSuccess, OnSuccess);
		YKApplication.Instance.GlobalEvent.RemoveEvent(eSDKEvent.ShareFail, OnFail);
	}

	/// <summary>
	/// Reads two values in order: the day of year of the last share, then the number of shares
	/// counted that day.
	/// </summary>
	public void InitShareInfo(ErlArray array)
	{
		int idx = 0;
		_shareTime = array.Value[idx++].getValueString().Str2Int ();
		_shareTodayCount = array.Value[idx++].getValueString().Str2Int ();
	}

	public void ShareWeiXin(CallBack<bool> callBack = null)
	{
		_callBack = callBack;
		// The award window opens when the stored day differs from today's day of year, or today's
		// count is below the configured award count. For example, a stored day of 120 on day 121
		// opens it, while day 120 with a count of 2 against a limit of 2 pushes straight to the
		// SDK.
		if (_shareTime != DateTime.Now.DayOfYear 
			||(_shareTime == DateTime.Now.DayOfYear && _shareTodayCount < ShareAwardConfig.GetConfig().GetAwardCount))
		{
			Action ac = _pushWeiXinSDK;
			ShowWindowManager.Instance.OpenUI(Def.eWindowType.ShareEditorWindow,ac);
		}
		else
		{
			_pushWeiXinSDK();
		}

	}

	public void ShareTieBa(CallBack<bool> callBack = null)
	{
		_callBack = callBack;
		if (_shareTime != DateTime.Now.DayOfYear 
			||(_shareTime == DateTime.Now.DayOfYear && _shareTodayCount < ShareAwardConfig.GetConfig().GetAwardCount))
		{
			Action ac = _pushTieBaSDK;
			ShowWindowManager.Instance.OpenUI(Def.eWindowType.ShareEditorWindow,ac);
		}
		else
		{
			_pushTieBaSDK();
		}

	}

	public void ShareFacebook(CallBack<bool> callBack = null)
	{
		_callBack = callBack;
		if (_shareTime != DateTime.Now.DayOfYear
			|| (_shareTime == DateTime.Now.DayOfYear && _shareTodayCount < ShareAwardConfig.GetConfig().GetAwardCount))
		{
			Action ac = _pushFacebookSDK;
			ShowWindowManager.Instance.OpenUI(Def.eWindowType.ShareEditorWindow, ac);
		}
		else
		{
			_pushFacebookSDK();
		}

	}

	private void _pushWeiXinSDK()
	{
		SDKHandler.inst.SendSDKMsg("sharePlatform_WX", ShareUrlConfig.GetUrl(EShareType.WeiXin), "");
	}

	private void _pushTieBaSDK()
	{
        SDKHandler.inst.SendSDKMsg("sharePlatform_BD", ShareUrlConfig.GetUrl(EShareType.TieBa), "");
    }

	private void _pushFacebookSDK()
	{
		SDKHandler.inst.SendSDKMsg("sharePlatform_WX", ShareUrlConfig.GetUrl(EShareType.Facebook), "");
	}

	private void OnSuccess(params object[] args)
	{
		GameNetBase.getNet<ShareNet>().SetShareInfo(delegate (List<AwardData> list)
		{
			// The daily count is raised only when rewards come back, after the player closes the
			// award window. An empty list still reports success.
			if (list.Count > 0)
			{
				GetAwardManager.Instance.ShowGetAwardWindow(list, null, delegate ()
				{
					_shareTodayCount++;
					if (_callBack != null)
					{
						_callBack(true);
					}
				}, true);
			}
			else
			{
				//没有领取到达也算领取成功
				if (_callBack != null)
				{
					_callBack(true);
				}
			}
		});
	}

	private void OnFail(params object[] args)
	{
		if (_callBack != null)
		{
			_callBack(false);
		}
	}
}
