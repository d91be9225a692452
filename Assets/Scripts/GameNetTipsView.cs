/*
 * Shows a blocking mask and then a loading effect while network requests are pending, and drives
 * the reconnect prompts. Each ReqMsg not on the ignore list raises mAccessMsgCount, shows the
 * mask, and restarts a 5-second timer. Each SucceedMsg lowers the count, and at zero everything is
 * hidden. If the timer fires with requests still pending, ShowLoading(1) shows the effect and
 * schedules showReConnet 6 seconds later. showReConnet drops the connections and offers a retry up
 * to mMaxReconnectTime times before a final prompt. The isError flag and the GameNetBase reconnect
 * flags are shared state, and OnDestroy removes the handlers that Initialization registered.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using YoukiaUnity.GUI;
using DG.Tweening;
using YoukiaUnity.App;
using YoukiaUnity.Language;
using YoukiaUnity.Resource;
using FrameWork;
using UnityEngine.UI;
using YoukiaCore;

public class GameNetTipsView : GuiTreeController
{
	/// <summary>
	/// Counts requests still awaiting a reply; onReceiveMsg clamps it so it never goes below zero.
	/// </summary>
	int mAccessMsgCount = 0;
	/// <summary>
	/// Stays true while a reconnect prompt is open; during that time new requests do not show the
	/// mask and reConnet does nothing.
	/// </summary>
	bool isError = false;
	/// <summary>
	/// When true, the wait timer never escalates to the loading effect or the reconnect flow.
	/// </summary>
	public static bool IgnoreReconnect = false;
	Transform mask;
	private float mShowWaitingTime = 5f;
	private float mShowReconnectTime = 6f;
	private int mMaxReconnectTime = 3;
	Transform loading;
	protected override void Initialization ()
	{
		base.Initialization ();
		mask = this.transform.Find("mask");
		loading = this.transform.Find("effect");
		ConnectManager.manager().NetEvent.AddEvent(eYKNetEvent.ReqMsg,OnAccessMsg);
		ConnectManager.manager().NetEvent.AddEvent(eYKNetEvent.SucceedMsg,onReceiveMsg);
		ConnectManager.manager().NetEvent.AddEvent(eYKNetEvent.ReceiveMsgError,OnReceiveMsgError);
		Main.Inst.GlobalEvent.AddEvent (eNameUI.OnUserLoginOut, OnUserLoginOut);
	}
	

	
	/// <summary>
	/// 用户退出游戏
	/// </summary>
	void OnUserLoginOut (params object [] args)
	{
        isError = false;
        GameNetBase.isReCounecting = false;
		mAccessMsgCount = 0;
        mReconnectTimes = 0;
		// Logout closes connections and clears cached data; ShowLoading(0) then cancels the timers
		// and hides the mask and effect.
		ConnectManager.manager().factory.closeAllConnects();
        DataAccess.getInstance().clear();
		ShowLoading(0);
	}
	
	void OnAccessMsg(object[] args)
	{
		// Uses Unity's overloaded null check, so events arriving after the view is destroyed are
		// ignored.
		if(isError || this == null) return;
		if(args.Length > 0)
		{
			ErlKVMessage _msg = args[0] as ErlKVMessage;
			// Commands on the ignore list neither count as pending nor show the mask.
			if(IgnoreMask(_msg))return;
		}
		mAccessMsgCount ++;
		mask.gameObject.SetActive(true);
		// Removing the timer before adding it means the 5 seconds count from the latest request.
		TimerManager.RemoveTimer(OnTimerShowUI);
		TimerManager.AddTimer(mShowWaitingTime,OnTimerShowUI,true);
	}
	
	List<string> _igoneCmdList = null;

    private List<string> IgoneCmdList
    {
        get
        {
            if (_igoneCmdList == null)
            {
                string strList = GameUtils.GetGlobalDef(GlobalDef.GameNetMaskIgoneCmds);
                // Built once from a '+'-separated global definition and then cached; for example
                // "a+b" gives ["a", "b"].
                _igoneCmdList = new List<string>(strList.Split('+'));
            }
            return _igoneCmdList;
        }
    }

    public bool IgnoreMask(ErlKVMessage _msg)
    {
        if (null == _msg)
        {
            return false;
        }

        return IgoneCmdList.Exists((str) =>
        {
            return str == _msg.Cmd;
        });

    }

    void OnTimerShowUI()
    {
		if(IgnoreReconnect) return;

        if (this != null)
        {
            // Escalates only if the mask is still showing and at least one request is pending.
            if (mask.gameObject.activeInHierarchy)
            {
                if (mAccessMsgCount > 0)
                    ShowLoading(1);
            }
        }
    }

    void ShowLoading(int type)
    {
		// Type 0 is the hide path; any other type, such as 1 from the timer or 2 from a retry,
		// shows loading.
		if(type == 0)
		{
			TimerManager.RemoveTimer(OnTimerShowUI);
			TimerManager.RemoveTimer(showReConnet);
			TimerManager.RemoveTimer(loginError);
			mask.gameObject.SetActive(false);
			loading.gameObject.SetActive(false);
			return;
		}

		// If an error prompt is open or the player is not logged in, it hides instead of showing.
		if(isError || !GameNetBase.isLogin)//网络正在断开 
        {
			ShowLoading(0);
			return;
		}

		TimerManager.AddTimer(mShowReconnectTime,showReConnet,true);
		loading.gameObject.SetActive(true);
		// Moves this view to the last sibling so it draws above the rest of its parent's UI.
		transform.SetSiblingIndex(transform.parent.childCount -1);
		// Loads the effect only while loading has at most one child, so repeated calls do not
		// stack copies. If the view is destroyed before the load finishes, the loaded object is
		// destroyed.
		if(loading.childCount <= 1)
		{
			YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Effect/Ui_effect/mapao_effect/machepao_effect", (o) =>
			{
				if(o == null) return;
				if(this == null)Destroy((o as FResourceRefKeeper).gameObject);
				else
				{
					FResourceRefKeeper keeper = (FResourceRefKeeper)o;
					keeper.gameObject.transform.SetParent(loading,false);
				}
					
			});
		}
	}
	
	void loginError()
	{
        mAccessMsgCount = 0;
        mReconnectTimes = 0;
		ConnectManager.manager().factory.closeAllConnects();
		ShowLoading(0);
        GameNetBase.isReCounecting = true;
        GameNetBase.isCounectEd = false;
		PopViewManager.Instance.ShowPopView(Lang.get("Common_Net_Tips2"),"","",Lang.get("Common_Sure"),(object[] o)=>{
			isError = false;
			GameNetBase.isReCounecting = false;
            if (GameNetBase.isLogin)
			    YKApplication.Instance.ReleaseGame();
		});
    }
    int mReconnectTimes = 0;
    public void showReConnet()
    {
        // Closes connections and zeroes the pending count; the message depends on whether a
        // connection had been established before isCounectEd is cleared.
        isError = true;
        ConnectManager.manager().factory.closeAllConnects();
        mAccessMsgCount = 0;
        string reconnetWords = GameNetBase.isCounectEd ? Lang.get("Common_Net_Tips"):Lang.get("Common_Net_Tips3");
	    ShowLoading(0);
	    GameNetBase.isReCounecting = true;
	    GameNetBase.isCounectEd = false;
        // With mMaxReconnectTime at 3, the first three timeouts offer a retry and the fourth shows
        // the final prompt, whose button resets the count and releases the game if logged in.
        mReconnectTimes++;
		if(mReconnectTimes <= mMaxReconnectTime)
		{
			// Confirming clears isError, reshows loading, which schedules another showReConnet in
			// 6 seconds, and reconnects. Cancelling resets the count and releases the game if
			// logged in.
			PopViewManager.Instance.ShowConfirmView2(reconnetWords, "","", false,(args) =>
            { 
			isError = false;
			ShowLoading(2);
			reConnet();
		},(args) =>
                {
                    isError = false;
                    mReconnectTimes = 0;
                    GameNetBase.isReCounecting = false;
                    if (GameNetBase.isLogin)
                        YKApplication.Instance.ReleaseGame();
                });
			return;
		}
		PopViewManager.Instance.ShowPopView(Lang.get("Common_Net_Tips5"),"","",Lang.get("ReconnectBtnText"),(arg)=>{
			isError = false;
			mReconnectTimes = 0;
			GameNetBase.isReCounecting = false;
			if(GameNetBase.isLogin)
				YKApplication.Instance.ReleaseGame();
		},null,true);
	}
	
	//重新连接服务器
	public void reConnet()
	{
		if(isError) return;
        Main.Inst.ReConnect((isSuccess) =>
		{
			// On success, loading is hidden and both counters are reset. On failure nothing is
			// cleared here, so the showReConnet timer scheduled by ShowLoading(2) prompts again.
			if (isSuccess)
			{
				YKApplication.Instance.GlobalEvent.DispatchEvent(eYKNetEvent.SucceedMsg);
				ShowLoading(0);
				mAccessMsgCount = 0;
                mReconnectTimes = 0;
			}
		});
	}
	
	void onReceiveMsg( object[] args )
	{
		mAccessMsgCount --;
		// Clamps at zero, so a reply without a matching request cannot leave the count negative.
		if(mAccessMsgCount <=0)
		{
			mAccessMsgCount = 0;
            mReconnectTimes = 0;
			ShowLoading(0);
		}
	}
	
	void OnReceiveMsgError(object[] args)
	{
        string code = args[0] as string;
        code = Lang.get("Receive_error_" + code);
        // "no_login" gets a prompt whose button releases the game if logged in. Other codes show a
        // plain error looked up as "Receive_error_" plus the code.
        if ((args[0] as string) == "no_login")
        {
            GameNetBase.isReCounecting = true;
            PopViewManager.Instance.ShowPopView(code, "", "", "", (args1) =>
                {
            isError = false;
                    GameNetBase.isReCounecting = false;
                    if (GameNetBase.isLogin)
                        YKApplication.Instance.ReleaseGame();
                       }, null, true);
            return;
        }
		
        PopViewManager.Instance.ShowPopView(code, Lang.get("Receive_error"));
	}
	
	protected override void OnDestroy ()
	{
		// Timers and listeners are removed so no callback reaches a destroyed view; the shared
		// reconnect flag is also reset.
		TimerManager.RemoveTimer(OnTimerShowUI);
		TimerManager.RemoveTimer(showReConnet);
		TimerManager.RemoveTimer(loginError);
		ConnectManager.manager().NetEvent.RemoveEvent(eYKNetEvent.ReqMsg,OnAccessMsg);
		ConnectManager.manager().NetEvent.RemoveEvent(eYKNetEvent.SucceedMsg,onReceiveMsg);
		ConnectManager.manager().NetEvent.RemoveEvent(eYKNetEvent.ReceiveMsgError,OnReceiveMsgError);
        GameNetBase.isReCounecting = false;
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.OnUserLoginOut, OnUserLoginOut);
		base.OnDestroy ();
	}
}
