//Filename: PopViewManager.cs
//Description: 弹框管理类

using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using YoukiaUnity;
using YoukiaCore;
using YoukiaUnity.App;
using Youkia;

/// <summary>
/// Queues and shows the game's pop-up dialogs and floating text tips through one lazily created
/// singleton. The many public overloads fill in defaults and hand off to two builders. Text dialogs
/// become a PopViewInfo that joins a queue; PopWindow shows them one at a time, and StopShowPopView
/// releases the next. Item dialogs open PopIconWindow directly. Queued floating tips play one by
/// one on timers, each spaced by the next tip's delay, while "alone" tips go straight to
/// FloatTipWindow. The current stage and the loading flag suppress tips during battle or loading.
/// </summary>
public enum BuyPopType
{
    None,
    Artifact,
    Normal,
    Mall,
    CrossBattleMall,
    ArmyGroup
}

/// <summary>
/// Everything a dialog window needs, filled by the builders below and passed to PopWindow or
/// PopIconWindow when the window opens; text dialogs fill the upper fields and item dialogs also
/// the lower ones.
/// </summary>
public class PopViewInfo
{
    public PopView_Type m_Type;
    public POP_TYPE     m_PopType;
    public string       m_strTitle;
    public string       m_strContent;
    public string       m_strBottomTip;
    public string       m_strSureText;
    public string       m_strCancelText;

    /// <summary>
    /// Run with m_opArgs when the dialog confirms; ShowPopView_Internal also runs it immediately,
    /// without showing anything, when IsNeedPop rejects the pop type.
    /// </summary>
    public CallBack<object[]>   m_okHandler;
    public object[]             m_opArgs;

    public CallBack<object[]>   m_cancelHandler;
    public object[]             m_cancelArgs;
    /// <summary>
    /// Defaults to true; the text builders copy their bShowExit argument into it and
    /// ShowConfirmView2 sets it false.
    /// </summary>
    public bool                 m_bShowExitBtn = true;
    /// <summary>
    /// Unix time at or after which the dialog is dropped instead of shown; 0 turns the check off.
    /// It is tested only when the dialog is requested, so a dialog that expires while waiting in
    /// the queue still opens.
    /// </summary>
    public long                 m_nEndTime;

    ///////////////////////////////////////////////////////
    //以上弹出框为文字弹出框，以下为带物品类型的弹出框///
    ///////////////////////////////////////////////////////
    public object   m_ItemData;
    public int      m_nItemNum;

    public ResType  m_nCostType;
    public long     m_nCostNum;

    public int      m_nInitNum;
    /// <summary>
    /// Plain icon and icon confirm dialogs store -1 here, use dialogs store the item count and buy
    /// dialogs store the caller's maxBuyNum.
    /// </summary>
    public int      m_nMaxNum;
    public List<NeedItem>                         NeedItemList;

    public bool     m_bShowNumAdjust;
    public BuyPopType m_BuyType;
    /// <summary>
    /// Confirm callback for item dialogs; the use and buy builders set this and leave m_okHandler
    /// null.
    /// </summary>
    public CallBack<int, object[]> m_buyHandler;
    public string   m_strItemName = "";// i18n 购买对象名称
    public string m_strSureBtnTip;
}

public class NeedItem
{
    //所需道具sid
    public long sid;
    //所需道具数量
    public int NeedCount;
}
/// <summary>
/// One floating-tip request: builders fill m_strContents for Text, m_AttrList for Attr and
/// m_ItemList for Item. The two list fields start empty, so a record built for another type never
/// holds null for them.
/// </summary>
public class FloatInfo
{
    public FloatTipType         m_Type;
    public List<string>         m_strContents = new List<string>();
    public List<FloatAttrInfo>  m_AttrList = new List<FloatAttrInfo>();
    public List<ItemData>       m_ItemList;
    public Vector3              m_nOffset;
    /// <summary>
    /// Seconds the queue waits after the previous tip is shown before this one may start; the
    /// no-arg ShowFloatView reads it from the head of the queue. Example: tip A, then B with
    /// m_nDelay 1.0, both with no play delay: A shows at 0 s, B at 1.0 s, and the queue idles 0.5 s
    /// after B.
    /// </summary>
    public float                m_nDelay;
    /// <summary>
    /// Extra seconds between taking this tip off the queue and showing it; only the text queue
    /// builders set it, so item tips use 0.
    /// </summary>
    public float                m_nPlayDelay;
    /// <summary>
    /// Set by the ShowFloatView_Alone builders, whose records skip the queue entirely.
    /// </summary>
    public bool                 m_bAloneShow;
    public bool                 m_bLockScreen;
}

public class FloatAttrInfo
{
    public string icon;
    public string attrName;
    public string attrNum;

    public FloatAttrInfo(string _icon, string _attrName, string _attrNum)
    {
        icon = _icon;
        attrName = _attrName;
        attrNum = _attrNum;
    }

    /// <summary>
    /// Text-only attribute line: icon and attrNum stay null.
    /// </summary>
    public FloatAttrInfo(string content)
    {
        attrName = content;
    }
}
	
public class PopViewManager : ModelBase
{
    private static PopViewManager       m_Instance;
    private string                      BTN_BUY_TEXT;
    /// <summary>
    /// Created on first access; Dispose nulls it, so the next access builds a fresh manager with
    /// empty queues.
    /// </summary>
    public  static PopViewManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new PopViewManager();
            }
            return m_Instance;
        }
    }

	/// <summary>
	/// Float tips waiting to play. m_bIsFloating stays true from a dequeue until the spacing timer
	/// after that tip fires, so at most one queued tip is in flight at a time. m_nFloat_Internal is
	/// the spacing used when the queue is empty at display time.
	/// </summary>
	private Queue<FloatInfo>            m_FloatInfoQueue = new Queue<FloatInfo>();
    //飘字播放中
	private bool                        m_bIsFloating;
    //飘字播放间隔
	private float                       m_nFloat_Internal = 0.5f;
    
	/// <summary>
	/// Text dialogs waiting for PopWindow. m_bIsShowPop is true while one is open and is cleared
	/// only by StopShowPopView, so the queue advances one dialog per StopShowPopView call.
	/// </summary>
	private Queue<PopViewInfo>          m_PopInfoQueue = new Queue<PopViewInfo>();
    //弹窗播放中
	private bool                        m_bIsShowPop = false;

	/// <summary>
	/// Private, so instances come only from Instance; the Shop_Buy text is read from Lang once, at
	/// construction.
	/// </summary>
	private PopViewManager()
	{
        BTN_BUY_TEXT = Lang.get ("Shop_Buy");
	}
    
    /// <summary>
    /// Clears both queues and drops the singleton; the in-flight flags are left as they are, but
    /// the next Instance is a new object, so they start false again.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        m_FloatInfoQueue.Clear();
        m_PopInfoQueue.Clear();
        m_Instance = null;
    }

#region 

    /// <summary>
    /// 打开个性化弹框
    /// </summary>
    /// <param name="type"> POP_TYPE starsEnough - [StarsConsume] StarsEnough </param>
    /// <param name="showText"></param>
    /// <param name="title"></param>
    /// <param name="btnText"></param>
    /// <param name="okHandler"></param>
    public void ShowPopView(POP_TYPE type, string showText, string title, string tip, string btnText,
        CallBack<object[]> okHandler = null, object[] okArgs = null, bool bShowExistBtn = true, long endTime = 0, params System.Object[] replace)
    {
        // Unlike the shorter overloads, this one passes the POP_TYPE through, so IsNeedPop may
        // skip the dialog and run okHandler directly.
        ShowPopView_Internal(PopView_Type.Sure, type, showText, title, tip, okHandler, okArgs, btnText, null, null,
            "", ResType.Null, 0, bShowExistBtn, endTime, replace);
    }

    /// <summary>
    /// 简便方式打开提示框
    /// </summary>
    /// <param name="showText"></param>
    /// <param name="title"></param>
    /// <param name="tip"></param>
    public void ShowPopView(string showText, string title = "", string tip = "", string btnText = "", long endTime = 0, params System.Object[] replace)
    {
        ShowPopView_Internal(PopView_Type.Sure, POP_TYPE.NONE, showText, title, tip, null, null, btnText, null, null,
           "", ResType.Null, 0, true, endTime, replace);
    }

    /// <summary>
    /// 打开个性化弹框
    /// </summary>
    /// <param name="showText"></param>
    /// <param name="title"></param>
    /// <param name="tip"></param>
    /// <param name="btnText"></param>
    /// <param name="okHandler"></param>
    /// <param name="okArgs"></param>
    /// <param name="bShowExistBtn"></param>
    public void ShowPopView(string showText, string title, string tip, string btnText,
    CallBack<object[]> okHandler = null, object[] okArgs = null, bool bShowExistBtn = true, long endTime = 0, params System.Object[] replace)
    {
        ShowPopView_Internal(PopView_Type.Sure, POP_TYPE.NONE, showText, title, tip, okHandler, okArgs, btnText, null, null,
            "", ResType.Null, 0, bShowExistBtn, endTime, replace);
    }

    /// <summary>
    /// 传入消耗资源 成功回调传入类别
    /// </summary>
    /// <param name="showText"></param>
    /// <param name="title"></param>
    /// <param name="tip"></param>
    /// <param name="btnText"></param>
    /// <param name="okHandler"></param>
    /// <param name="okArgs"></param>
    /// <param name="bShowExistBtn"></param>
    public void ShowPopView(string showText, string title, string tip, string btnText,
        CallBack<object[]> okHandler, object[] okArgs,ResType type = ResType.Null, int costNum = 0, long endTime = 0, params System.Object[] replace)
    {
        // Sure dialog that also records a resource cost in m_nCostType and m_nCostNum; the exit
        // button is always shown.
        ShowPopView_Internal(PopView_Type.Sure, POP_TYPE.NONE, showText, title, tip, okHandler, okArgs, btnText, null, null,
            "", type, costNum, true, endTime, replace);
    }

    /// <summary>
    /// 打开购买个性化弹框
    /// </summary>
    /// <param name="type"></param>
    /// <param name="showText"></param>
    /// <param name="title"></param>
    /// <param name="tip"></param>
    /// <param name="okHandler"></param>
    /// <param name="okArgs"></param>
    /// <param name="endTime"></param>
    public void ShowConfirmView(POP_TYPE type, string showText, string title = "", string tip = "",
    CallBack<object[]> okHandler = null, object[] okArgs = null, long endTime = 0, params System.Object[] replace)
    {
        // Confirm dialog with empty button texts and no cancel handler; the POP_TYPE goes to the
        // same IsNeedPop check.
        ShowPopView_Internal(PopView_Type.Confirm, type, showText, title, tip, okHandler, okArgs, "", null, null,
            "", ResType.Null, 0, true, endTime, replace);
    }

    /// <summary>
    /// 打开确认弹框
    /// </summary>
    /// <param name="showText"></param>
    /// <param name="okHandler"></param>
    /// <param name="okArgs"></param>
    public void ShowConfirmView(string showText, string title = "", string tip = "",
        CallBack<object[]> okHandler = null, object[] okArgs = null, long endTime = 0, params System.Object[] replace)
    {
        ShowPopView_Internal(PopView_Type.Confirm, POP_TYPE.NONE, showText, title, tip, okHandler, okArgs, "", null, null,
            "", ResType.Null, 0, true, endTime, replace);
    }

    /// <summary>
    /// i18n 打开个性化确认弹框(置灰按钮可输入文本)
    /// </summary>
    /// <param name="showText"></param>
    /// <param name="okHandler"></param>
    /// <param name="okArgs"></param>
    public void ShowConfirmView(string showText, string title, string tip,string txtSure,string txtCancel,
                                CallBack<object[]> okHandler = null, object[] okArgs = null, long endTime = 0, params System.Object[] replace)
    {
        // Sets both button labels but no cancel handler or cancel arguments.
        ShowPopView_Internal(PopView_Type.Confirm, POP_TYPE.NONE, showText, title, tip, okHandler, okArgs, txtSure, null, null, txtCancel,
                ResType.Null,0,true,endTime, replace);
    }

    /// <summary>
    /// 打开确认弹框(置灰按钮可自设定文本)
    /// </summary>
    /// <param name="showText"></param>
    /// <param name="okHandler"></param>
    /// <param name="okArgs"></param>
    public void ShowConfirmView(string showText, string title, string tip,
        CallBack<object[]> okHandler, object[] okArgs, CallBack<object[]> cancelHandler, object[] cancelArgs, long endTime = 0, params System.Object[] replace)
    {
        ShowPopView_Internal(PopView_Type.Confirm, POP_TYPE.NONE, showText, title, tip, okHandler, okArgs, "", cancelHandler, cancelArgs, "",
            ResType.Null, 0, true, endTime, replace);
    }

    /// <summary>
    /// 打开确认弹框
    /// </summary>
    /// <param name="showText"></param>
    /// <param name="okHandler"></param>
    /// <param name="okArgs"></param>
    public void ShowConfirmView(string showText, string title, string tip, bool showExit,
                                CallBack<object[]> okHandler, CallBack<object[]> cancelHandler, long endTime = 0)
    {
        // Passes null as replaceText, so showText is stored unformatted and any braces in it stay
        // as typed; showExit controls the exit button.
        ShowPopView_Internal(PopView_Type.Confirm, POP_TYPE.NONE, showText, title, tip, okHandler, null, "", cancelHandler, null, "",
            ResType.Null, 0, showExit, endTime, null);
    }
    
    public void ShowConfirmView2(  string showText, 
                                    string title, 
                                    string tip,
                                    bool showExit,
                                    CallBack<object[]> okHandler, 
                                    CallBack<object[]> cancelHandler)
    {
        // Builds the record itself instead of going through ShowPopView_Internal, so no IsNeedPop
        // check and no string.Format run. m_PopType keeps its default, m_nEndTime is 0 so it never
        // expires, and the exit button is hidden.
        var info = new PopViewInfo()
        {
            m_Type              = PopView_Type.Confirm,
            m_strTitle          = title,
            m_strBottomTip      = tip,
            m_strContent        = showText,
            m_okHandler         = okHandler,
            m_opArgs            = null,
            m_strSureText       = "",
            m_cancelHandler     = cancelHandler,
            m_cancelArgs        = null,
            m_strCancelText     = "",
            m_nCostType         = ResType.Null,
            m_nCostNum          = 0,
            m_bShowExitBtn      = false,
        };

        ShowPopView(info, true);
    }

    /// <summary>
    /// 打开个性化确认弹框
    /// </summary>
    /// <param name="showText"></param>
    /// <param name="okHandler"></param>
    /// <param name="okArgs"></param>
    public void ShowConfirmView(string showText, string title, string tip,string txtSure, string txtCancel,
        CallBack<object[]> okHandler, object[] okArgs, CallBack<object[]> cancelHandler, object[] cancelArgs, long endTime, params System.Object[] replace)
    {
        ShowPopView_Internal(PopView_Type.Confirm, POP_TYPE.NONE, showText, title, tip, okHandler, okArgs, txtSure, cancelHandler, cancelArgs, txtCancel,
             ResType.Null, 0, true, endTime, replace);
    }

    /// <summary>
    /// 打开带消耗资源的确认弹框
    /// </summary>
    /// <param name="showText"></param>
    /// <param name="title"></param>
    /// <param name="type"></param>
    /// <param name="costNum"></param>
    /// <param name="endTime"></param>
    /// <param name="replace"></param>
    public void ShowConfirmView(string showText, string title, string tip, string txtSure, string txtCancel,
    CallBack<object[]> okHandler, object[] okArgs, CallBack<object[]> cancelHandler, object[] cancelArgs, ResType type, int costNum,long endTime, params System.Object[] replace)
    {
        ShowPopView_Internal(PopView_Type.Confirm, POP_TYPE.NONE, showText, title, tip, okHandler, okArgs, txtSure, cancelHandler, cancelArgs, txtCancel,
            type, costNum, true, endTime, replace);
    }

    /// <summary>
    /// 飘字提示
    /// </summary>
    /// <param name="dialogue"></param>
    /// <param name="delay"></param>
    /// <param name="startDelay"></param>
    public void ShowFloatView(string showText, float delay = 0.5f, float startDelay = 0, bool bNeedCached = false)
    {
        // Zero offset; the Vector2 becomes a Vector3 with z 0 when stored in FloatInfo.
        ShowFloatView(showText, Vector2.zero, delay, startDelay, bNeedCached);
    }

    /// <summary>
    /// 飘字提示 - 多条
    /// </summary>
    /// <param name="dialogList"></param>
    /// <param name="delay"></param>
    /// <param name="startDelay"></param>
    public void ShowFloatView(List<string> showTexts, float delay = 0.5f, float startDelay = 0, bool bNeedCached = false)
    {
        ShowFloatView(showTexts, Vector2.zero, delay, startDelay, bNeedCached);
    }

    /// <summary>
    /// 战力增加时飘字提示
    /// </summary>
    /// <param name="dialogList"></param>
    /// <param name="delay"></param>
    /// <param name="startDelay"></param>
    public void ShowFightingView(int value)
    {
         // Bypasses the float queue and its battle and loading check, opening FightingTipWindow
         // directly with the value.
         ShowWindowManager.Instance.OpenUI(Def.eWindowType.FightingTipWindow,value);
    }

    /// <summary>
    /// 飘字提示
    /// </summary>
    /// <param name="dialogue"></param>
    /// <param name="delay"></param>
    /// <param name="startDelay"></param>
    public void ShowFloatView(string showText, Vector2 offset, float delay = 0.5f, float startDelay = 0, bool bNeedCached = false)
    {
        var texts = new List<string>();
        texts.Add(showText);
        ShowFloatView(texts, offset, delay, startDelay, bNeedCached);
    }

    /// <summary>
    /// 飘字提示 - 多条
    /// </summary>
    /// <param name="dialogList"></param>
    /// <param name="delay"></param>
    /// <param name="startDelay"></param>
    public void ShowFloatView(List<string> showTexts, Vector2 offset, float delay = 0.5f, float startDelay = 0, bool bNeedCached = false)
    {
        // With bNeedCached the stage check is skipped and the tip is queued even during battle or
        // loading. It then waits, because the no-arg ShowFloatView still refuses to start in those
        // stages, until some later call arrives after the stage changes.
        if (!bNeedCached)
        {
            if (ShowWindowManager.Instance.CurrentStage == Def.eWindowType.TS_BattlePage || LoadingController.IsShowLoading)
            { //切换场景时不提示
                return;
            }
        }

        // The text list is copied, so later changes to the caller's list do not alter the queued
        // tip.
        var info = new FloatInfo()
        {
            m_Type          = FloatTipType.Text,
            m_strContents   = new List<string>(showTexts),
            m_nOffset       = offset,
            m_nDelay        = delay,
            m_nPlayDelay    = startDelay
        };
        // Enqueue first, then try to start; if a tip is already playing, this call only adds to
        // the queue.
        m_FloatInfoQueue.Enqueue(info);
        ShowFloatView();
    }

    /// <summary>
    /// 飘字提示 - Item类型_多条
    /// </summary>
    /// <param name="dialogList"></param>
    /// <param name="delay"></param>
    /// <param name="startDelay"></param>
    public void ShowFloatView(List<ItemData> itemList, float delay = 0.5f,bool bNeedCached = false)
    {
        ShowFloatView(itemList, Vector2.zero, delay, bNeedCached);
    }

    /// <summary>
    /// 飘字提示 - Item类型_多条
    /// </summary>
    /// <param name="dialogList"></param>
    /// <param name="delay"></param>
    /// <param name="startDelay"></param>
    public void ShowFloatView(List<ItemData> itemList, Vector2 offset, float delay = 0.5f,bool bNeedCached=false)
    {
        // Same bypass rule as the text variant: without bNeedCached, tips raised during battle or
        // loading are discarded rather than queued.
        if (!bNeedCached)
        {//过场 飘字暂不处理
            if (ShowWindowManager.Instance.CurrentStage == Def.eWindowType.TS_BattlePage || LoadingController.IsShowLoading)
            { //切换场景时不提示
                return;
            }
        }
        // Unlike the text variant, the caller's item list is stored as is, not copied, and
        // m_nPlayDelay stays 0, so the tip shows as soon as it is dequeued.
        var info = new FloatInfo()
        {
            m_Type = FloatTipType.Item,
            m_ItemList = itemList,
            m_nOffset = offset,
            m_nDelay = delay,
        };
        m_FloatInfoQueue.Enqueue(info);
        ShowFloatView();
    }

    /// <summary>
    /// 去除战斗、过场中飘出最后一次单独飘字(脚本界面中死亡时调用)
    /// </summary>
    public void ClearAloneShowFloatText()
    {
        // Only dispatches FloatTipClear; tips still waiting in m_FloatInfoQueue are left
        // untouched.
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FloatTipClear);
    }

    /// <summary>
    /// limitBattle false lets the tip through during battle or loading, and because alone tips skip
    /// the queue, it is handed to the window at once.
    /// </summary>
    public void ShowFloatView_Alone(string text, bool bLock = false,bool limitBattle=true)
    {
        if (limitBattle)
        {
            if (ShowWindowManager.Instance.CurrentStage == Def.eWindowType.TS_BattlePage || LoadingController.IsShowLoading)
            { //切换场景时不提示
                return;
            }
        }
        var texts = new List<string>();
        texts.Add(text);
        // The list overload repeats the same stage check with the same flag.
        ShowFloatView_Alone(texts,bLock,limitBattle);
    }
    
	public void ShowFloatView_Alone(List<string> text, bool bLock = false,bool limitScene=true)
    {
        if(limitScene)
        {
            if(ShowWindowManager.Instance.CurrentStage==Def.eWindowType.TS_BattlePage||LoadingController.IsShowLoading)
            { //切换场景时不提示
                return ;
            }
        }
        // Alone tips bypass m_FloatInfoQueue, so they can appear while a queued tip is still
        // playing.
        var info = new FloatInfo()
        {
            m_Type          = FloatTipType.Text,
            m_strContents   = new List<string>(text),
            m_nOffset       = Vector2.zero,
            m_nDelay        = 0.5f,
            m_bAloneShow    = true,
            m_bLockScreen   = bLock
        };

        ShowFloatView(info);
    }

    // 属性飘字
    public void ShowFloatView_Alone(List<FloatAttrInfo> attrList, bool bLock = false)
	{
        //属性飘字 战斗过场均不显示
        if (ShowWindowManager.Instance.CurrentStage == Def.eWindowType.TS_BattlePage || LoadingController.IsShowLoading)
        {
            return ;
        }
        // Attribute tips have no bypass flag: they are always suppressed during battle or loading,
        // and the caller's list is copied.
        var info = new FloatInfo()
        {
            m_Type          = FloatTipType.Attr,
            m_AttrList      = new List<FloatAttrInfo>(attrList),
            m_nOffset       = Vector2.zero,
            m_nDelay        = 0.5f,
            m_bAloneShow    = true,
            m_bLockScreen   = bLock
        };
        
        ShowFloatView(info);
    }
    
    /// <summary>
    /// 飘字提示队列
    /// </summary>
    public void ShowFloatView()
    {
        Log.Info("LoadingController.IsShowLoading:"+ShowWindowManager.Instance.CurrentStage + "  "+LoadingController.IsShowLoading);
        // No timer is scheduled on this early return, so queued tips stay put until some later
        // call reaches here in another stage.
        if (ShowWindowManager.Instance.CurrentStage == Def.eWindowType.TS_BattlePage || LoadingController.IsShowLoading)
        { //切换场景时不提示
            return;
        }
        // m_bIsFloating stops a second cycle from starting while one is in flight.
        if (!m_bIsFloating && m_FloatInfoQueue.Count > 0)
        {
            Log.Info("Start Show floatInfo");
            m_bIsFloating = true;
            FloatInfo info = m_FloatInfoQueue.Dequeue();
            float delay = info.m_nPlayDelay;
            // Two nested timers: the first waits the tip's m_nPlayDelay and then shows it; the
            // second waits the spacing, then releases the flag and recurses to play the next tip.
            TimerManager.AddTimer(delay, () =>
                {
                    ShowFloatView(info);
                    // Spacing comes from the next tip's m_nDelay as seen at display time; if the
                    // queue is empty, it falls back to m_nFloat_Internal (0.5 s).
                    float overlap_time = m_nFloat_Internal;
                    if (m_FloatInfoQueue.Count > 0)
                    {
                        overlap_time = m_FloatInfoQueue.Peek().m_nDelay;
                    }
                    TimerManager.AddTimer(overlap_time, () =>
                        {
                            m_bIsFloating = false;
                            // The recursion re-runs the stage check, so a battle or loading that
                            // began in the meantime halts the chain with the flag already cleared.
                            ShowFloatView();
                        }, true);
                }, true);
        }
    }
    
    private void ShowFloatView(FloatInfo info)
    {
        // Opens FloatTipWindow with the record when no such window exists; otherwise it dispatches
        // FloatTipUpdate with the record instead of opening the window again.
        if (!ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.FloatTipWindow))
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FloatTipWindow, info);
        }
        else
        {
            YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.FloatTipUpdate,info);
        }
    }

#endregion

    // 功能开启介绍
    public void ShowIntroductionView(string showText)
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.PopIntrodutionWindow, showText);
    }

    /// <summary>
    /// 拥有物品展示 -如银杏叶
    /// </summary>
    /// <param name="data"></param>
    /// <param name="title"></param>
    /// <param name="num"></param>
    /// <param name="tip"></param>
    public void ShowIconPopView(object data, int num, string title = "", string tip = "", CallBack<object[]> okHandler = null,long endTime = 0,object[] okArgs = null)
    {
        // Sure-style icon dialog with an empty OK text and no cost.
        ShowIconPopView(data, num, title, tip, "", okHandler,endTime,okArgs);
    }

    /// <summary>
    /// 消耗物品展示 -货币消耗
    /// </summary>
    /// <param name="data"></param>
    /// <param name="title"></param>
    /// <param name="num"></param>
    /// <param name="needNum"></param>
    /// <param name="tip"></param>
    /// <param name="okHandler"></param>
    /// <param name="endTime"></param>
    /// <param name="okArgs"></param>
    public void ShowIconPopView(object data, int num, string title , string tip , string okText, CallBack<object[]> okHandler=null,long endTime = 0,object[] okArgs = null)
	{
        ShowIconPopView(data, num, title, tip, okText, ResType.Null, 0, okHandler, endTime,okArgs);
    }
    public void ShowIconPopView(object data, int num, string title, string tip, string okText, ResType costType = ResType.Null, int costNum = 0, CallBack<object[]> okHandler = null, long endTime = 0, object[] okArgs = null)
    {
        // maxNum -1, number adjuster off, initNum 1. It goes straight to PopIconWindow, so it does
        // not wait behind queued text dialogs.
        ShowPopIconView_Internal(PopView_Type.Sure, data, num, tip, title, costType, costNum, BuyPopType.None, -1,
            false, okHandler, okArgs, okText, null, null, "", null, "", "",initNum:1,endTime:endTime);
    }

    // 消耗物品展示 Confirm
    public void ShowIconConfirmView(   object data, 
                                       int num,
                                       string title = "", 
                                       string tip = "", 
                                       CallBack<object[]> okHandler = null,
                                       object[] okArgs = null,
                                       CallBack<object[]> cancelHandler = null,
                                       object[] cancelArgs = null)
    {
        ShowIconConfirmView(data, num, title, tip, "", "", ResType.Null, 0, "", okHandler, okArgs, cancelHandler, cancelArgs);
    }
    /// <summary>
    /// Takes tip before title, unlike the neighbouring overloads; it swaps them back when
    /// forwarding, so both reach the same fields.
    /// </summary>
    public void ShowIconConfirmView(object data, int num, string tip, string title, string okText, string cancelText, CallBack<object[]> okHandler = null, object[] okArgs = null, CallBack<object[]> cancelHandler = null, object[] cancelArgs = null)
    {
        ShowIconConfirmView(data, num, title, tip, okText, cancelText, ResType.Null, 0, "", okHandler, okArgs, cancelHandler, cancelArgs);
    }
    public void ShowIconConfirmView(object data, int num, string title = "", string tip = "", string okText = "", string cancelText = "",ResType  costType = ResType.Null,long  costNum = 0, string costStr = "", CallBack<object[]> okHandler = null, object[] okArgs = null, CallBack<object[]> cancelHandler = null, object[] cancelArgs = null)
    {
        // costStr lands in m_strSureBtnTip, and endTime is fixed at 0, so these dialogs never
        // expire.
        ShowPopIconView_Internal(PopView_Type.Confirm, data, num, tip, title, costType, costNum, BuyPopType.None, -1,
            false, okHandler, okArgs, okText, cancelHandler, cancelArgs, cancelText, null, "", costStr, initNum: 1, endTime: 0);
    }
    public void ShowUsePopView(object data, int itemNum, int initNum =1, string itemName="", bool bShowNumAdjust = false,string okText = "", CallBack<int, object[]> buyHandler = null,
        object[] okArgs = null, ResType costType = ResType.Null, int costNum = 0,string tip = "",string title = "")
    {
        // itemNum is both the shown count and m_nMaxNum; okHandler is null, and buyHandler carries
        // the confirm callback.
        ShowPopIconView_Internal(PopView_Type.Sure, data, itemNum, tip, title, costType, costNum, BuyPopType.None, itemNum,
            bShowNumAdjust, null, okArgs, okText, null,null,"", buyHandler, itemName, "", initNum);
    }

    /// <summary>
    /// initNum defaults to 0 here, but to 1 in ShowUsePopView.
    /// </summary>
    public void ShowUseConfirmView(object data, int itemNum, int initNum =0, string itemName="", bool bShowNumAdjust = false, string okText = "", string cancelText = "", CallBack<int, object[]> buyHandler = null
        , object[] okArgs = null, CallBack<object[]> cancelHandler = null, object[] cancelArgs = null, ResType costType = ResType.Null, int costNum = 0, string tip = "", string title = "")
    {
        ShowPopIconView_Internal(PopView_Type.Confirm, data, itemNum, tip, title, costType, costNum, BuyPopType.None, itemNum,
            bShowNumAdjust, null, okArgs, okText, cancelHandler, cancelArgs, cancelText, buyHandler, itemName,"", initNum);
    }
    
    /// <summary>
    /// 商城中购买物品道具
    /// </summary>
    public void ShowBuyPopView(object data, int itemNum, string itemName = "", BuyPopType type = BuyPopType.Normal, int maxBuyNum = -1,
        ResType  costType = ResType.Null, int costNum = 0, bool bShowNumAdjust = false,string okText = "", CallBack<int, object[]> buyHandler = null,
        object[] okArgs = null, string tip = "", string title = "")
    {
         // initNum and endTime take the internal defaults 1 and 0, and m_strSureBtnTip is empty.
         ShowPopIconView_Internal(PopView_Type.Sure, data, itemNum, tip, title, costType, costNum, type, maxBuyNum,
            bShowNumAdjust, null, okArgs, okText, null, null, "",buyHandler, itemName);
    }

    public void ShowBuyConfirmView(object data, int itemNum,string itemName = "",BuyPopType type = BuyPopType.Normal, int maxBuyNum = -1, ResType costType = ResType.Null, int costNum = 0, bool bShowNumAdjust = false, string tip = "", string title = "", string okText = "", string cancelText = "",  CallBack<int, object[]> buyHandler = null,
     object[] okArgs = null,  CallBack<object[]> cancelHandler = null, object[] cancelArgs = null)
    {
        ShowPopIconView_Internal(PopView_Type.Confirm, data, itemNum, tip, title, costType, costNum, type, maxBuyNum,
            bShowNumAdjust, null, okArgs, okText, cancelHandler, cancelArgs, cancelText, buyHandler, itemName);
    }
    
#region 弹出框管理相关

    public void ShowPopView(PopViewInfo info,bool OnTop = false)
    {
        // An expired dialog is dropped silently and neither of its handlers runs; this is the only
        // expiry check before the dialog is dequeued and opened.
        if (info.m_nEndTime != 0 && (long)TimeKit.GetNowUnixTime() >= info.m_nEndTime)//时间已结束，不弹窗,服务端商城传过来的是日期，要转化为时间戳（long），客户端获取的时间是long
            return;

        m_PopInfoQueue.Enqueue(info);
        StartShowPopView();
    }

    public void StopShowPopView()
    {
        // Releases the one-open-dialog lock and shows the next queued dialog, if any; with an
        // empty queue, the flag is simply left false.
        m_bIsShowPop = false;
        StartShowPopView();
    }

    private void StartShowPopView()
    {
        // Only one PopWindow at a time: while m_bIsShowPop is true, new dialogs wait in arrival
        // order.
        if (!m_bIsShowPop && m_PopInfoQueue.Count > 0)
        {
            //开始弹窗
            m_bIsShowPop = true;
            PopViewInfo info = m_PopInfoQueue.Dequeue();
            
            ShowWindowManager.Instance.OpenUIWindow(Def.eWindowType.PopWindow,null,info);
        }
    }

    public void ShowPopIconView(PopViewInfo info)
    {
        // Same expiry rule as the text path, but with no queue: each call opens PopIconWindow
        // immediately.
        if (info.m_nEndTime != 0 && (long)TimeKit.GetNowUnixTime() >= info.m_nEndTime)//时间已结束，不弹窗,服务端商城传过来的是日期，要转化为时间戳（long），客户端获取的时间是long
            return;

        ShowWindowManager.Instance.OpenUIWindow(Def.eWindowType.PopIconWindow,null,info);
    }

    private void ShowPopIconView_Internal(PopView_Type type, object data, int num, string tip, string title, ResType costType, long costNum, BuyPopType buyType, int maxNum,
        bool bShowNumAdjust, CallBack<object[]> okHandler, object[] okArgs, string okText, CallBack<object[]> cancalCallBack, object[] cancelArgs, string cancelText, CallBack<int, object[]> buyHandler = null,
        string strItemName = "",string m_strSureBtnTip = "",int initNum=1,long endTime = 0)
    {
        var info = new PopViewInfo()
        {
            m_Type = type,
            m_ItemData = data,
            m_nItemNum = num,
            m_strTitle = title,
            m_strBottomTip = tip,
            m_nCostType = costType,
            m_nCostNum = costNum,
            m_BuyType = buyType,
            m_nMaxNum = maxNum,
            m_bShowNumAdjust = bShowNumAdjust,

            m_okHandler = okHandler,
            m_opArgs = okArgs,
            m_strSureText = okText,

            m_cancelHandler = cancalCallBack,
            m_cancelArgs = cancelArgs,
            m_strCancelText = cancelText,

            m_buyHandler = buyHandler,
            m_strItemName = strItemName,
            m_strSureBtnTip = m_strSureBtnTip,
            m_nInitNum = initNum,
            m_nEndTime = endTime,
        };

        ShowPopIconView(info);
    }

    /// <summary>
    /// 弹出框打开处理方法
    /// </summary>
    /// <param name="type"></param>
    /// <param name="popType"></param>
    /// <param name="showText"></param>
    /// <param name="title"></param>
    /// <param name="okHandler"></param>
    /// <param name="okArgs"></param>
    /// <param name="okText"></param>
    /// <param name="cancalCallBack"></param>
    /// <param name="cancelArgs"></param>
    /// <param name="cancelText"></param>
    /// <param name="bShowExit"></param>
    /// <param name="endTime"></param>
    private void ShowPopView_Internal(PopView_Type type, POP_TYPE popType, string showText, string title, string tip, CallBack<object[]> okHandler, object[] okArgs, string okText, CallBack<object[]> cancalCallBack, object[] cancelArgs, string cancelText, ResType resType,int resNum,  bool bShowExit, long endTime, params System.Object[] replaceText)
    {
        // When IsNeedPop rejects this type, the dialog is skipped and okHandler runs at once with
        // okArgs, as if confirmed. Without a handler nothing happens, and the cancel handler never
        // runs on this path.
        if (!PlayerPrefsManager.Instance.IsNeedPop(popType))
        {
            if (okHandler != null)
            {
                okHandler(okArgs);
            }
            return;
        }
        string content;
        // params yields an empty array, not null, when no replacements are given, so Format still
        // runs and showText must then have no unescaped braces; only an explicit null skips it.
        // Example: "Cost {0}" with replace 50 becomes "Cost 50".
        if (replaceText != null)
            content = string.Format(showText, replaceText);
        else
            content = showText;

        var info = new PopViewInfo()
        {
            m_Type = type,
            m_PopType = popType,
            m_strTitle = title,
            m_strBottomTip = tip,
            m_strContent = content,
            m_okHandler = okHandler,
            m_opArgs = okArgs,
            m_strSureText = okText,

            m_cancelHandler = cancalCallBack,
            m_cancelArgs = cancelArgs,
            m_strCancelText = cancelText,
            m_nCostType     = resType,
            m_nCostNum      = resNum,
            m_bShowExitBtn  = bShowExit,
            m_nEndTime      = endTime,
        };
        

        // Goes through the queued path, where the expiry check runs before the dialog is enqueued.
        ShowPopView(info);
    }

  #endregion
}
