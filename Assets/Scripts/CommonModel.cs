/*
 * Holds shared client state and helpers in one lazily created singleton. It stores notch-screen
 * layout offsets. The layout ratios are computed from Screen size and the UI stage on first read,
 * then cached. It counts days relative to server start, server combine time and role creation.
 * Other members fetch another player's data over the network, parse it and open windows. When a
 * resource is short, it either uses the bag item with the smallest yield after a one-second input
 * lock, or offers the shop and uses an item once the mall window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using YoukiaCore;
using YoukiaGame;
using UnityEngine;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI;

public class CommonModel
{
    public static string NET_ERROR_TIP_NEED_RELOGIN = "no_role_uid";

    /// <summary>
    /// Backing field for Inst, created on the first read and then reused.
    /// </summary>
    private static CommonModel mInst;

    /// <summary>
    /// 是否为iPhoneX分辨率
    /// </summary>
    public bool IsIphoneX;
    /// <summary>
    /// 右偏移量
    /// </summary>
    public float RightOffset;
    /// <summary>
    /// 是否需要适配
    /// </summary>
    public bool IsNeedAdapter;
    public float BgWidth;
    public float EffectScale;
    public float EffectOffset;

    /// <summary>
    /// Because this starts true, setting IsLandscapeLeft to true first does nothing; only a change
    /// to false triggers an update.
    /// </summary>
    public bool mIsLandscapeLeft = true;



    /// <summary>
    /// iPhoneX左右偏移量
    /// </summary>
    public float LeftOffset = 55;
    /// <summary>
    /// 导致UI偏移在屏幕顶部的圆角坐标
    /// </summary>
    public float CircleOffset = 30;

    public CommonModel()
    {

    }
    public static CommonModel Inst
    {
        get
        {
            if (mInst == null)
                mInst = new CommonModel();
            return mInst;
        }
    }

    private bool m_bIsLoginByAliGame;
    private string m_ServerName;
    public int ServerStartTime;
    private long m_nServerCombineTime;
    private System.Action usePropOverCallBack;
    private ResType usePropResType;
    
    public void OnDispose()
    {
        m_bIsLoginByAliGame = false;
    }

    /// <summary>
    /// -999 marks "not computed yet". Each getter computes its value once and caches it. Nothing in
    /// this class resets these fields, so later changes to screen or stage size are not picked up.
    /// </summary>
    private float mSizeWidthAddOffset = -999f;
    private float mIponeScale = -999f;
    private float mPosRatio = -999f;
    /// <summary>
    /// iPhoneX设备的横竖屏
    /// </summary>
    public bool IsLandscapeLeft
    {
        get
        {
            return mIsLandscapeLeft;
        }
        set
        {
            // Orientation is tracked only on notched devices, so on other devices mIsLandscapeLeft
            // stays true.
            if (!IsIphoneX) return;
            // Assigning the current value returns early, so listeners never get a duplicate event.
            if (value == mIsLandscapeLeft) return;
            mIsLandscapeLeft = value;
            float leftOffset;
            float rightOffset;
            float rightTopOffsetMax;
            float rightTopOffsetMin;
            // When not landscape-left, the notch side flips: LeftOffset and RightOffset swap
            // between 0 and 55. The four signed shifts passed to listeners invert, e.g. leftOffset
            // becomes -55 instead of 55.
            if (!mIsLandscapeLeft)
            {
                // Writes to the singleton, not to this instance.
                Inst.LeftOffset = 0;
                Inst.RightOffset = 55;
                leftOffset = -55;
                rightOffset = 55;
                rightTopOffsetMax = -55;
                rightTopOffsetMin = 55;
            }
            else
            {
                Inst.LeftOffset = 55;
                Inst.RightOffset = 0;
                leftOffset = 55;
                rightOffset = -55;
                rightTopOffsetMax = 55;
                rightTopOffsetMin = -55;
            }
            // Listeners receive four floats in this order: left shift, right shift, right-top max
            // shift, right-top min shift.
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.IphoneOffsetChange,leftOffset, rightOffset, rightTopOffsetMax, rightTopOffsetMin);
        }
    }

    /// <summary>
    /// 用于刘海屏适配的宽度偏移
    /// </summary>
    public float SizeWidthAddOffset
    {
        get
        {
            // Exact float comparison works because the sentinel -999 is stored exactly.
            if (mSizeWidthAddOffset == -999)
            {
                AorUIManager uiManager = Main.Inst.GetManager<AorUIManager>();
                if (CommonModel.Inst.IsIphoneX)
                {
                    // On notched screens, this is half the extra width the stage has over its
                    // design width.
                    mSizeWidthAddOffset = (uiManager.Stage.sizeDelta.x - uiManager.StageSize.x) * 0.5f;
                }
                else
                {
                    // Otherwise it uses the width the screen would have at the design height. For
                    // example, a 2340x1080 screen with StageSize 1334x750 gives 2340*750/1080 =
                    // 1625, minus 1334 = 291, halved = 145.5.
                    mSizeWidthAddOffset = (Screen.width * uiManager.StageSize.y / (float)(Screen.height) - uiManager.StageSize.x) * 0.5f;
                }
            }
            return mSizeWidthAddOffset;
        }
    }

    public float IponeScale
    {
        get
        {
            if (mIponeScale == -999)
            {
                AorUIManager uiManager = Main.Inst.GetManager<AorUIManager>();

                // Screen pixels per stage unit, using the stage's world-scaled width.
                mIponeScale = Screen.width/(uiManager.Stage.sizeDelta.x * uiManager.Stage.transform.localScale.x);
            }
            return mIponeScale;
        }
    }

    public float PosRatio
    {
        get
        {
            if (mPosRatio == -999)
            {
                AorUIManager uiManager = Main.Inst.GetManager<AorUIManager>();
                // With the same numbers, width is 1625 and PosRatio is 1625/1334, about 1.218.
                float width = Screen.width * uiManager.StageSize.y / Screen.height;
                mPosRatio = width / uiManager.StageSize.x;
            }
            return mPosRatio;
        }
    }

    /// <summary>
    /// 设置刘海屏的居中
    /// </summary>
    /// <param name="_Rect"></param>
    public void SetFakeCenterPiovot(RectTransform _Rect)
    {
        // Each edge moves inward by SizeWidthAddOffset. Edges anchored at or left of the middle (x
        // <= 0.5) move right; the rest move left. For example, anchorMin.x 0 with offsetMin.x 10
        // becomes 155.5 when the offset is 145.5.
        Vector2 oldOffsetMin = new Vector2(_Rect.offsetMin.x + (_Rect.anchorMin.x <= 0.5f ? SizeWidthAddOffset : -SizeWidthAddOffset), _Rect.offsetMin.y);
        Vector2 oldOffsetMax = new Vector2(_Rect.offsetMax.x + (_Rect.anchorMax.x <= 0.5f ? SizeWidthAddOffset : -SizeWidthAddOffset), _Rect.offsetMax.y);
        _Rect.offsetMin = oldOffsetMin;
        _Rect.offsetMax = oldOffsetMax;
    }

    public void SetFakeWidth(RectTransform _Rect,float _Offset, IphoneOffsetDir _OffsetDir)
    {
        // LeftWidth changes only the max edge and RightWidth only the min edge, each moved by
        // _Offset with its sign set by the anchor side. Any other direction leaves the rect
        // unchanged.
        switch (_OffsetDir)
        {
            case IphoneOffsetDir.LeftWidth:
                Vector2 oldMax = new Vector2(_Rect.offsetMax.x - (_Rect.anchorMax.x <= 0.5f ? _Offset : -_Offset), _Rect.offsetMax.y);
                _Rect.offsetMax = oldMax;
                break;
            case IphoneOffsetDir.RightWidth:
                Vector2 oldMin = new Vector2(_Rect.offsetMin.x - (_Rect.anchorMin.x <= 0.5f ? _Offset : -_Offset), _Rect.offsetMin.y);
                _Rect.offsetMin = oldMin;
                break;
        }
    }

    public void SetIsLoginByAliGame(bool value)
    {
        // Cleared again by OnDispose.
        m_bIsLoginByAliGame = value;
    }

    public bool GetIsLoginGameByAliGame()
    {
        return m_bIsLoginByAliGame;
    }


    public string CurServerName
    {
        set { m_ServerName = value; }
        get { return m_ServerName; }
    }

    //获取开服几天的方法，1为开服当天，开服2天1为开服第二天，以此类推
    public int GetOpenServerPassDay()
    {
        // Only the calendar dates are compared, and Duration makes the gap absolute. Adding 1
        // makes the start day itself count as 1; a start on the 3rd read on the 5th gives 2 + 1 =
        // 3.
        int openServerTimeInt = Inst.ServerStartTime;
        DateTime openServerTime = TimeKit.GetDateTime(openServerTimeInt);
        DateTime nowTime = TimeKit.GetNowDateTime();
        TimeSpan twoTimeSpan = openServerTime.Date.Subtract(nowTime.Date).Duration();
        int nPassDay = twoTimeSpan.Days;
        nPassDay++;
        return nPassDay;
    }

    public int GetServerPassDayToSpecTime(int time)
    {
        int openServerTimeInt = Inst.ServerStartTime;
        DateTime openServerTime = TimeKit.GetDateTime(openServerTimeInt);
        DateTime specTime = TimeKit.GetDateTime(time);
        // Unlike GetOpenServerPassDay, this uses full timestamps, so partial days are dropped: a
        // 36-hour gap gives Days 1 and returns 2.
        TimeSpan twoTimeSpan = openServerTime.Subtract(specTime).Duration();
        int nPassDay = twoTimeSpan.Days;
        nPassDay++;
        return nPassDay;
    }

    public int GetCreatPlayerPassDay()
    {
        int creatPlayerTimeInt = PlayerModel.Inst.createTime;
        DateTime creatPlayerTime = TimeKit.GetDateTime(creatPlayerTimeInt);
        // Only the creation time is truncated to midnight, while the current time keeps its hours.
        // Creation at 23:00 read at 01:00 the next day is a 25-hour gap, which returns 2.
        DateTime creatPlayerTimeTmp = new DateTime(creatPlayerTime.Year, creatPlayerTime.Month, creatPlayerTime.Day);
        DateTime nowTime = TimeKit.GetNowDateTime();
        TimeSpan twoTimeSpan = creatPlayerTimeTmp.Subtract(nowTime).Duration();
        int nPassDay = twoTimeSpan.Days;
        nPassDay++;
        return nPassDay;
    }

    public void SetServerCombineTime(long time)
    {
        m_nServerCombineTime = time;
    }

    public long GetServerCombineTime()
    {
        return m_nServerCombineTime;
    }

    public bool CheckHasCombineServer()
    {
        // A combine time of 0 means no combine was recorded.
        return m_nServerCombineTime != 0;
    }
    /// <summary>
    /// 查询人并弹出查询界面，不是独立的
    /// </summary>
    /// <param name="name"></param>
    public void SendFindUserDataAndShowView(String name, bool bShowSheldBtn = false)
    {
        // The window opens inside the reply callback, so it appears only after the server answers.
        SendFindUserData(name, (UserData data) =>
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.OtherUserInfoView, data,bShowSheldBtn);
        });
    }

    public void SendFindUserDataAndShowView(long roleUid, bool bShowSheldBtn = false, bool bShowInvitBtn = false)
    {
        SendFindUserData(roleUid, (UserData data) =>
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.OtherUserInfoView, data, bShowSheldBtn, bShowInvitBtn);
        });
    }

    /// <summary>
    /// Skips the network and opens the window with data the caller already has.
    /// </summary>
    public void SendFindUserDataAndShowView(UserData data, bool bShowSheldBtn = false, bool bShowInvitBtn=false)
    {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.OtherUserInfoView, data, bShowSheldBtn, bShowInvitBtn);
    }
    /// <summary>
    /// 查询用户信息
    /// </summary>
    /// <param name="name"></param>
    /// <param name="callBack"></param>
    public void SendFindUserData(String name, CallBack<UserData> callBack)
    {
        // Parses the reply with ParseUserData before passing it on; a null callback means the
        // parsed data is discarded.
        GameNetBase.getNet<UserInfoNet>().SendGetOtherUserInfo(name, delegate (ErlArray arr)
        {
            UserData data = ParseUserData(arr);
            if (null != callBack)
            {
                callBack(data);
            }
        });
    }

    public void SendFindUserData(long _UID,CallBack<UserData> callBack)
    {
        GameNetBase.getNet<UserInfoNet>().SendGetOtherUserInfo(_UID , delegate (ErlArray arr)
        {
            UserData data = ParseUserData(arr);
            if (null != callBack)
            {
                callBack(data);
            }
        });
    }

    /// <summary>
    /// Reads eleven reply elements by position in a fixed order: uid, name, exp, country, head,
    /// frame, union flag, invite code, praise, quarters level, district. Numeric fields go through
    /// GameUtils.Str2Int. The order must match the reply layout, and UpdateData takes the values in
    /// a different order than they are read.
    /// </summary>
    public UserData ParseUserData(ErlArray _ErlData)
    {
        UserData data = new UserData();
        int index = 0;
        String _uid = _ErlData.Value[index++].getValueString();
        String _name = _ErlData.Value[index++].getValueString();
        int _exp = GameUtils.Str2Int(_ErlData.Value[index++].getValueString());
        PlayerCountry _country = (PlayerCountry)GameUtils.Str2Int(_ErlData.Value[index++].getValueString());
        String _head_pic = _ErlData.Value[index++].getValueString();
        String _head_picFrame = _ErlData.Value[index++].getValueString();
        int _unionFlag = GameUtils.Str2Int(_ErlData.Value[index++].getValueString());
        int _invite_code = GameUtils.Str2Int(_ErlData.Value[index++].getValueString());
        int _praise_num = GameUtils.Str2Int(_ErlData.Value[index++].getValueString());
        int _quarters_level = GameUtils.Str2Int(_ErlData.Value[index++].getValueString());
        int _district_id = GameUtils.Str2Int(_ErlData.Value[index++].getValueString());


        data.UpdateData(_uid, _name, _exp, _quarters_level
           , _head_pic, _head_picFrame, _country, _praise_num
           , _district_id, _invite_code, 0);
           data.UpdateUnionFlag(_unionFlag);

        return data;
    }

    /// <summary>
    /// 弹出查询用户界面
    /// </summary>
    /// <param name="op"></param>
    public void ShowSearchPlayerWindow(SearchUserOp op = SearchUserOp.ShowUserData, CallBack<UserData> callBack = null,bool showShieldBtn=false)
    {
        // Both branches open the same window. The caller's callback is attached only when op is
        // not None.
        if (op != SearchUserOp.None)
        {
            SearchUserOpArg opArg = new SearchUserOpArg();
            opArg.callBack = callBack;
            opArg.bShowShieldBtn = showShieldBtn;
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.SearchUserWindow, op, opArg);
        }
        else
        {
            SearchUserOpArg opArg2 = new SearchUserOpArg();
            opArg2.bShowShieldBtn = showShieldBtn;
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.SearchUserWindow, op, opArg2);
        }
    }


    public void ShareMsgToChat(ShareType type, params object[] objs)
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.BattleReportShareWindow, type,objs);
    }

    public void OpenResBuyUsePanel(ResType type = ResType.Res_Mineral, bool needFastResTitle = true, bool needAdjustMoneyTitlePos = false)
    {
        // The window opens only after the mall shop info has been checked or fetched.
        ShopModel.Instance.CheckAndGetShopInfo(Def.ShopType.Mall, (ShopData data) =>
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ResBuyUseView, type, false, needAdjustMoneyTitlePos);
        });
    }

    public void InitAcrossDayEvent()
    {
        // Removing the timer first keeps a single pending timer when this is called again.
        TimerManager.RemoveTimer(InitAcrossDayTimer);

        // The delay comes from GameUtils.GetSecondsToSpecDay(0, 0, 1) and is cast to float seconds
        // for the timer.
        int fromNowTimetampSecord = GameUtils.GetSecondsToSpecDay(0, 0, 1);
        TimerManager.AddTimer((float)fromNowTimetampSecord, InitAcrossDayTimer, true);
    }



    void InitAcrossDayTimer()
    {
        // Dispatched on YKApplication.Instance.GlobalEvent, not on the Main.Inst bus used
        // elsewhere in this class.
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.OnAcrossDay);
    }

    public void OpenHeroInfoWindow(RoleConfig _RoleConfig, CallBack openFunc = null, CallBack closeFunc = null)
    {
        // The window takes a list plus a start index, so one config is wrapped in a list and index
        // 0 is passed.
        List<RoleConfig> lstRoleCfg = new List<RoleConfig>() { _RoleConfig };
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroIllustrateInfoWindow,
                lstRoleCfg, 0, openFunc, closeFunc);
    }

    /// <summary>
    /// 资源不足
    /// </summary>
    /// <param name="_type"></param>
    public void ResNotEought(ResType _type,string _notEoughtTip, bool needCloseUIEvent = false,System.Action _usePropOverCallBack = null)
    {
        // Stored in fields so the delayed timer and OnUIClosed can use them later. A second call
        // before either runs replaces them.
        usePropOverCallBack = _usePropOverCallBack;
        usePropResType = _type;
        string res_name = Lang.get(usePropResType.ToString());
        int nRetIndex = BagViewModel.Inst.GetResPropBagViewIndex(usePropResType);
        // An index of -1 means the bag holds no item that restores this resource.
        bool isUsePropFlag = nRetIndex == -1 ? false : true;
        // 跨服气泡商店
        Def.ShopType eShopType = Def.ShopType.Mall;
        // While IsInServer is true, the cross-battle mall is searched instead of the normal mall.
        if (CrossBattleModel.Inst.IsInServer)
        {
            eShopType = Def.ShopType.CrossBattleMall;
        }
        if (isUsePropFlag == true)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("LevelDetailWindow_13", res_name), 0.5f);
            // Input stays disabled during the one-second delay and is turned back on inside the
            // timer, before the item is used.
            SGGame.Instance.eventSystem.enabled = false;
            TimerManager.AddTimer(1, () => {
                SGGame.Instance.eventSystem.enabled = true;
                List<ItemData> recoveryItemList = BagManager.Inst.GetRecoveryItemListWithResType(usePropResType);
                // Sorting descending by the negated amount orders items by ascending
                // useResult[0][1]. With amounts 1000, 100 and 500, the item worth 100 comes first
                // and is used.
                recoveryItemList = recoveryItemList.OrderByDescending(v => -GameUtils.Str2Int(v.baseData.useResult[0][1])).ToList();
                PropUseManager.Inst.UseProp(recoveryItemList[0], usePropOverCallBack, true);

            }, true, true);
        }
        else
        {
            // If the shop sells goods producing this resource, a popup is shown; confirming opens
            // the mall guide. With needCloseUIEvent set, OnUIClosed is registered first so an item
            // can be used after shopping.
            if (ShopModel.Instance.GetGoodsListByuseResult(eShopType, usePropResType, true).Count > 0)
            {
                PopViewManager.Instance.ShowPopView(Lang.get("Tips_ResNotEnough", res_name), "", "", "", (object[] obj) =>
                {
                    if (needCloseUIEvent)
                    {
                        Main.Inst.GlobalEvent.AddEvent(GameEvent.UIClosed, OnUIClosed);
                    }
                    FunctionGuide.Instance.GuideShop_Mall();

                }, null, true, 0);
            }
            else
            {
                // With no shop goods, the caller's tip is shown, or a generic "not enough" text
                // built from the resource name.
                if (!string.IsNullOrEmpty(_notEoughtTip))
                {
                    PopViewManager.Instance.ShowFloatView(_notEoughtTip, 0.5f);
                }
                else
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("_Not_Enough", Lang.get(usePropResType.ToString())), 0.5f);
                }
            }
        }

    }

    void OnUIClosed(params object[] args)
    {
        // args[1] is read as the closed window's name. The listener stays registered until the
        // window named "ShopMallWindow" closes.
        string name = args[1] as string;
        if (name == "ShopMallWindow")
        {
            Main.Inst.GlobalEvent.RemoveEvent(GameEvent.UIClosed, OnUIClosed);
            int nRetIndex = BagViewModel.Inst.GetResPropBagViewIndex(usePropResType);
            bool isUsePropFlag = nRetIndex == -1 ? false : true;
            // If the player now owns a restoring item, the one with the smallest amount is picked
            // as in ResNotEought and used with the stored callback.
            if (isUsePropFlag == true)
            {
                List<ItemData> recoveryItemList = BagManager.Inst.GetRecoveryItemListWithResType(usePropResType);
                recoveryItemList = recoveryItemList.OrderByDescending(v => -GameUtils.Str2Int(v.baseData.useResult[0][1])).ToList();
                PropUseManager.Inst.UseProp(recoveryItemList[0], usePropOverCallBack, true);
            }
        }
    }

    /// <summary>
    /// Overloaded for RoleConfig and MountConfig; each passes its config first, then the four flags
    /// in order.
    /// </summary>
    public void ShowHeroSummonWindow(RoleConfig config, bool bShowJump = false, bool bShowTitle = false, bool bAutoClose = true, bool bNeedDelay = true, string modelType = "hero")
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroSummonWindow, config, bShowJump, bShowTitle, bAutoClose, bNeedDelay);
    }

    public void ShowHeroSummonWindow(MountConfig config, bool bShowJump = false, bool bShowTitle = false, bool bAutoClose = true, bool bNeedDelay = true, string modelType = "hero")
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroSummonWindow, config, bShowJump, bShowTitle, bAutoClose, bNeedDelay);
    }
}
