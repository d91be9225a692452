/*
 * Drives a player info panel: it binds child widgets of the given GameObject by path, fills them
 * from PlayerModel and other singletons, and keeps them current. The constructor subscribes to
 * global name and resource events and wires the customer-service button. ShowView fills the fixed
 * fields and starts a one-second timer that redraws the two recovering point counters and their
 * countdowns. RefreshMoney builds the money output line and, while a money buff is running, starts
 * a second one-second countdown (Timer) that rewrites that line. Hide stops only the first timer,
 * while OnDestroy removes all event handlers and both timers.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity;
using YoukiaUnity.App;
using YoukiaCore;
using System.Collections.Generic;

public class PlayerInfoView_Lord
{
    /// <summary>
    /// Root widget; every child lookup in the constructor is a path relative to it.
    /// </summary>
    private GameObject m_objWgt;
    private Text m_txtName;
    private Text m_txtServer;
    private Text m_txtLocalization;
    private Text m_txtId;
    private Text m_txtUnion;
    private Text m_txtCoin;
	/// <summary>
	/// Money output line, written by both RefreshMoney and Timer, so the later writer wins.
	/// </summary>
	private Text m_MoneyOut;
    private Text m_txtGold;	
    private Text m_txtSoul;
    private AorImage m_imgCoinTitle;
    private AorImage m_imgGoldTitle;
    private AorImage m_imgSoulTitle;
    private Slider m_sldExp;
    private Text m_txtExp;
    private Text m_txtLv;
    private Text m_txtTili;
    private AorImage m_imgTiliTitle;
    private Text m_txtTili_Next;
    private Text m_txtTili_All;
    private Text m_txtTaofaling;
    private AorImage m_imgTaofalingTitle;
    private Text m_txtTaofaling_Next;
    private Text m_txtTaofaling_All;
    private AorButton forum;
	private AorButton Customerservice;

    private PlayerModel m_kModel;
    /// <summary>
    /// Recovery intervals and max points, cached by ShowView for the current level and read by
    /// OnUpDate on each tick.
    /// </summary>
    private int m_nPveTimeInternal;
    private int m_nPveMaxPoint;
    private int m_nPvpTimeInternal;
    private int m_nPvpMaxPoint;
    private string m_strPveName;
    private string m_strPvpName;
	
	/// <summary>
	/// Becomes true the first time RefreshMoney starts the countdown; later refreshes remove and
	/// re-add Timer instead, so only one Timer registration exists.
	/// </summary>
	private bool moneyTimer;
	/// <summary>
	/// Seconds left on the running money buff, decremented once per Timer tick.
	/// </summary>
	private int moneyTime;

    public PlayerInfoView_Lord(GameObject obj)
    {
        m_objWgt = obj;
        m_txtLocalization = GameUtils.GetChild<Text>(m_objWgt, "Info/Txt_Localization");
        m_txtServer = GameUtils.GetChild<Text>(m_objWgt, "Info/Txt_Server");
        m_txtName = GameUtils.GetChild<Text>(m_objWgt, "Info/Txt_Name");
        
        var btnChangeName = GameUtils.GetChild<AorButton>(m_objWgt, "Info/Btn_ChangeName");
        btnChangeName.onClick.AddListener(OnBtnChangeNameClick);
        m_txtId = GameUtils.GetChild<Text>(m_objWgt, "Info/Txt_ID");
        m_txtUnion = GameUtils.GetChild<Text>(m_objWgt, "Info/Txt_Union");
        m_txtCoin = GameUtils.GetChild<Text>(m_objWgt, "Info/Txt_Money");
		m_MoneyOut = GameUtils.GetChild<Text>(m_objWgt, "Info/Txt_MoneyOut");
        m_txtGold = GameUtils.GetChild<Text>(m_objWgt, "Info/Txt_Rmb");
        m_txtSoul = GameUtils.GetChild<Text>(m_objWgt, "Info/Txt_Soul");

        m_imgCoinTitle = GameUtils.GetChild<AorImage>(m_objWgt, "Info/Txt_Money/Image");
        m_imgGoldTitle = GameUtils.GetChild<AorImage>(m_objWgt, "Info/Txt_Rmb/Image");
        m_imgSoulTitle = GameUtils.GetChild<AorImage>(m_objWgt, "Info/Txt_Soul/Image");

        m_sldExp = GameUtils.GetChild<Slider>(m_objWgt, "Info/Sld_Exp");
        m_txtExp = GameUtils.GetChild<Text>(m_objWgt, "Info/Sld_Exp/Lbl_Exp");
        m_txtLv = GameUtils.GetChild<Text>(m_objWgt, "Info/Sld_Exp/Lbl_Lv");
        m_txtTili = GameUtils.GetChild<Text>(m_objWgt, "Info/Txt_Tili");
        m_imgTiliTitle = GameUtils.GetChild<AorImage>(m_objWgt, "Info/Txt_Tili/Image");
        m_txtTili_Next = GameUtils.GetChild<Text>(m_objWgt, "Info/Txt_TiliNext");
        m_txtTili_All = GameUtils.GetChild<Text>(m_objWgt, "Info/Txt_TiliAll");
        m_txtTaofaling = GameUtils.GetChild<Text>(m_objWgt, "Info/Txt_Taofaling");
        m_imgTaofalingTitle = GameUtils.GetChild<AorImage>(m_objWgt, "Info/Txt_Taofaling/Image");
        m_txtTaofaling_Next = GameUtils.GetChild<Text>(m_objWgt, "Info/Txt_TaofalingNext");
        m_txtTaofaling_All = GameUtils.GetChild<Text>(m_objWgt, "Info/Txt_TaofalingAll");
        Customerservice=GameUtils.GetChild<AorButton>(m_objWgt, "Info/Customerservice");
        // OnResUpdate has two handlers; OnDestroy must remove each with the same method, or it
        // keeps firing on this instance.
        YKApplication.Instance.GlobalEvent.AddEvent(eName.OnNickNameChange, RefreshNameEvent);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, RefreshResEvent);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, RefreshMoney);
        m_kModel = PlayerModel.Inst;
        // Called once here with no arguments, so the money line, and possibly its countdown, is
        // set up before ShowView ever runs.
        RefreshMoney();
		// Android and any platform other than iPhone send the same "contactCustomer" message; only
		// iPhone sends "contactKeFu" with the player's uid and IP.
		Customerservice.onClick.AddListener(delegate 
        {
            Log.Info(Application.platform.ToString());
            Log.Info((Application.platform == RuntimePlatform.Android).ToString());
            Log.Info((Application.platform == RuntimePlatform.IPhonePlayer).ToString());
            if (Application.platform == RuntimePlatform.Android)
            {
                Log.Info("1");
                SDKHandler.inst.SendSDKMsg("contactCustomer");//打开客服界面
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)//苹果的第三方接口
            {
                Log.Info("2");
                SDKHandler.inst.SendSDKMsg("contactKeFu" , PlayerModel.Inst.Uid , PlayerModel.Ip);
            }
            else
            {
                Log.Info("3");
                SDKHandler.inst.SendSDKMsg("contactCustomer");//打开客服界面
            }
        });
    }    


    /// <summary>
    /// Must be called by the owner; without it the global handlers and both timers keep pointing at
    /// this view.
    /// </summary>
    public void OnDestroy()
    {
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnNickNameChange, RefreshNameEvent);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, RefreshResEvent);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, RefreshMoney);
        TimerManager.RemoveTimer(OnUpDate);
        TimerManager.RemoveTimer (Timer);
    }

    public void ShowView()
    {
        m_objWgt.SetActive(true);
		
		m_txtName.text = m_kModel.Nickname;
        m_txtId.text = m_kModel.Uid.ToString();
        if (SociatySystemModel.Inst.HasSociaty())
        {
            m_txtUnion.text = SociatySystemModel.Inst.MySociatyData.Name;
        }
        else
        {
            m_txtUnion.text = Lang.get("Common_Null");
        }
        m_txtLv.text = Lang.get("Common_Level", m_kModel.Lv);
        m_txtServer.text = CommonModel.Inst.CurServerName;
        // The city map position is truncated to ints for the area-name lookup, while the full
        // vector is still printed after it.
        int pvX = (int)(MapModel.Inst.myCityMapPos.x);
        int pvY = (int)(MapModel.Inst.myCityMapPos.y);
        m_txtLocalization.text = string.Format("{0} {1}", MapModel.Inst.GetAreaNameForUV(pvX, pvY), GameUtils.Vector2ToString(MapModel.Inst.myCityMapPos));

        m_txtCoin.text = m_kModel.GetCoinCount(ResType.Res_Money).ToString();
        m_txtGold.text = m_kModel.GetCoinCount(ResType.Res_Rmb).ToString();
        m_txtSoul.text = m_kModel.GetCoinCount(ResType.Res_CardSoul).ToString();
        m_strPveName = GameUtils.GetResChineseNameByType(ResType.Res_Pve);
        m_strPvpName = GameUtils.GetResChineseNameByType(ResType.Res_Pvp);

        m_imgCoinTitle.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2(ResType.Res_Money));
        m_imgGoldTitle.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2(ResType.Res_Rmb));
        m_imgSoulTitle.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2(ResType.Res_CardSoul));
        m_imgTiliTitle.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2(ResType.Res_Pve));
        m_imgTaofalingTitle.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2(ResType.Res_Pvp));

        // The text shows experience beyond the current level over that level's segment, while the
        // slider uses its own model value.
        long _CurExp = m_kModel.GetCurrentLVBeyond;
        long _TotlaExp = m_kModel.GetCurrentLVSegment;
        m_sldExp.value = PlayerModel.Inst.GetCurrenBeyondExp;
        m_txtExp.text = string.Format("{0}/{1}", _CurExp, _TotlaExp);

        // Intervals come from the config row for the level at show time; if the level changes,
        // OnUpDate uses stale values until ShowView runs again.
        m_nPveTimeInternal = m_kModel.GetUserConfigByLevel(m_kModel.Lv).PveRecoveryInterval;        
        m_nPveMaxPoint = m_kModel.GetMaxPvePoint();
        m_nPvpTimeInternal = m_kModel.GetUserConfigByLevel(m_kModel.Lv).PvpRecoveryInterval;
        m_nPvpMaxPoint = m_kModel.GetMaxPvpPoint();

        // Runs once now so the counters are filled before the first one-second tick.
        OnUpDate();
        TimerManager.AddTimer(1f, OnUpDate);
        
    }

    private void OnUpDate()
    {
        // The shown count comes from GetCoinCount, but the branch below tests PvePoint against the
        // max.
        m_txtTili.text = string.Format("{0}/{1}", m_kModel.GetCoinCount(ResType.Res_Pve), m_kModel.GetMaxPvePoint());

        if (m_kModel.PvePoint < m_kModel.GetMaxPvePoint())
        {
            // Next point = last recovery + interval − now; e.g. last 1000, interval 300, now 1120
            // gives 180 s. Full = missing points × interval − elapsed; with max 100 and 97 held,
            // 3×300 − 120 = 780 s.
            int nPveNextTime = m_kModel.PveLastRTime + m_nPveTimeInternal - TimeKit.GetSecondTime();
            int nPveAllTime = (m_nPveMaxPoint - m_kModel.PvePoint) * m_nPveTimeInternal - (TimeKit.GetSecondTime() - m_kModel.PveLastRTime);

            m_txtTili_Next.text = Lang.get("PlayerInfo_PveRecoverTime", m_strPveName, GameUtils.GetTimeDesc(nPveNextTime));
            m_txtTili_All.text = Lang.get("PlayerInfo_PveRecoverAllTime", m_strPveName, GameUtils.GetTimeDesc(nPveAllTime));
        }
        else
        {
            // At or above the max there is no countdown, so dashes are shown.
            m_txtTili_Next.text = Lang.get("PlayerInfo_PveRecoverTime", m_strPveName, "--:--:--");
            m_txtTili_All.text = Lang.get("PlayerInfo_PveRecoverAllTime", m_strPveName, "--:--:--");
        }

        m_txtTaofaling.text = string.Format("{0}/{1}", m_kModel.GetCoinCount(ResType.Res_Pvp), m_kModel.GetMaxPvpPoint());
        if (m_kModel.PvpPoint < m_kModel.GetMaxPvpPoint())
        {
            // Same formulas as above, using the Pvp interval, max and last recovery time.
            int nPvpNextTime = m_kModel.PvpLastRTime + m_nPvpTimeInternal - TimeKit.GetSecondTime();
            int nPvpAllTime = (m_nPvpMaxPoint - m_kModel.PvpPoint) * m_nPvpTimeInternal - (TimeKit.GetSecondTime() - m_kModel.PvpLastRTime);

            m_txtTaofaling_Next.text = Lang.get("PlayerInfo_PvpRecoverTime", m_strPvpName, GameUtils.GetTimeDesc(nPvpNextTime));
            m_txtTaofaling_All.text = Lang.get("PlayerInfo_PvpRecoverAllTime", m_strPvpName, GameUtils.GetTimeDesc(nPvpAllTime));
        }
        else
        {
            m_txtTaofaling_Next.text = Lang.get("PlayerInfo_PvpRecoverTime", m_strPvpName, "--:--:--");
            m_txtTaofaling_All.text = Lang.get("PlayerInfo_PvpRecoverAllTime", m_strPvpName, "--:--:--");
        }
    }

    /// <summary>
    /// Leaves the money countdown Timer running; only OnDestroy or reaching zero stops it.
    /// </summary>
    public void Hide()
    {
        m_objWgt.SetActive(false);
        TimerManager.RemoveTimer(OnUpDate);
    }

    private void RefreshNameEvent(params object[] _Args)
    {
        m_txtName.text = m_kModel.Nickname;
    }

    private void RefreshResEvent(params object[] _Args)
    {

        m_txtCoin.text = m_kModel.GetCoinCount(ResType.Res_Money).ToString();
        m_txtGold.text = m_kModel.GetCoinCount(ResType.Res_Rmb).ToString();
        m_txtSoul.text = m_kModel.GetCoinCount(ResType.Res_CardSoul).ToString();
    }

	/// <summary>
	/// Starts from the house building's output rate and appends the left time of the first running
	/// money buff found; the event arguments are not used.
	/// </summary>
	private void RefreshMoney(params object[] arge){
		//获取银烛台的加速倍数
		int baseRate = BuildingManager.Inst.GetOutcurrentRateByType (ResBuildingType.House);

		//获取加速BuffList
		List<ShopGoodsData> goodsBuffList = ShopModel.Instance.GetGoodsList (Def.ShopType.Mall, ShopGoodsType.Buff);
		List<MSGQueueItemData> RunBuffList = MSGQuequeManager.Inst.GetMSGQueueListByType (MSGQueueType.Buff);
		string moneyOutStr = Lang.get ("Res_Money_Out", baseRate);

		// Scans the mall's buff goods for an item whose first use result names the money resource,
		// then looks for a running queue entry with that item's buff id.
		for (int i = 0; i < goodsBuffList.Count; i++) {
			ItemConfig item = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(goodsBuffList[i].Config.goodsId);
			// The length check keeps the [0][0] index below from failing on an empty first result.
			if(item.childType == (int)ItemChildType.buff_goods && item.useResult[0].Length!=0){
				//并且满足加速是金币产量加速
				if(item.useResult[0][0] == ((int)ResType.Res_Money).ToString()){

					// A fresh ItemData is built only to read its buff id, which is what queue
					// entries are matched on.
					ItemData goodItem = ItemData.GetNewItemData(goodsBuffList[i].Config.goodsId,null,1);
					long buffId = goodItem.baseData.buffId;
					MSGQueueItemData temp = GetItemByBuffId(buffId, RunBuffList);
					// That buff is not running, so the next candidate is checked.
					if(temp == null){
							continue;
					}
					else{
						moneyOutStr +="  "; 
						string leftTimeStr = GameUtils.GetTimeDesc(temp.LeftTime);
						moneyOutStr += Lang.get ("Res_Money_Out_Time",leftTimeStr);
						if(!moneyTimer)
						{
							moneyTime = temp.LeftTime;
							TimerManager.AddTimer(1, Timer);
							moneyTimer = true;
						}
						else
						{
							// Removing before adding resets the countdown to the new left time
							// without a second registration.
							TimerManager.RemoveTimer(Timer);
							moneyTime = temp.LeftTime;
							TimerManager.AddTimer(1, Timer);
						}
						// Only the first running money buff is shown.
						break;
					}
				}
			}
		}
		// With no running money buff, the line holds only the base rate text.
		m_MoneyOut.text = moneyOutStr;
	}
	
	/// <summary>
	/// Linear search by SID; returns the first match, or null when the list has none.
	/// </summary>
	private MSGQueueItemData GetItemByBuffId(long buffId, List<MSGQueueItemData> dataList)
	{
		for(int i = 0;i < dataList.Count;i++){
			if(dataList[i].SID == buffId)
				return dataList[i];
		}
		return null;
	}
	
	/// <summary>
	/// 运行倒计时
	/// </summary>
	private void Timer()
	{
		// The rate is fetched again each tick, so a building change shows without a refresh; on
		// the last tick the time shown is zero or less.
		moneyTime--;
		int baseRate = BuildingManager.Inst.GetOutcurrentRateByType(ResBuildingType.House);
		string moneyOutStr = Lang.get ("Res_Money_Out", baseRate);
		moneyOutStr += "  ";
		string leftTimeStr = GameUtils.GetTimeDesc(moneyTime);
		moneyOutStr += Lang.get ("Res_Money_Out_Time",leftTimeStr);
		m_MoneyOut.text = moneyOutStr;
		if(moneyTime <= 0)
		{
			// Stops itself once the count reaches zero; moneyTimer stays true, so a later refresh
			// takes the remove-then-add branch.
			TimerManager.RemoveTimer(Timer);
		}
	}

    /// <summary>
    /// Opens the change-name window; the callback confirms, checks the cost, sends the request and
    /// changes local state only after a valid reply.
    /// </summary>
    private void OnBtnChangeNameClick()
    {
        string _BeginStr = Lang.get("ChangeNickName_Tip9");
        ItemConfig _ChangeNameItemConfig = BagManager.GetItemConfigByChildType(ItemChildType.change_player_nick_name);
        int _CostRmb = GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.ChangeNickNameCost));
        // The interval setting is multiplied by 3600 and added to the last change stamp; e.g. 24
        // and stamp 1000 give 87400 as the earliest time of the next change.
        int _CanChangeTime = GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.ChangeNickInterval)) * 3600 + PlayerModel.Inst.LastChangeNickNameStamp;
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.ChangeNickNameWindow, _BeginStr, _ChangeNameItemConfig, _CostRmb, _CanChangeTime, new CallBack<string>((string newName) =>
        {
            // The card is checked when a name is submitted, and owning one means the card is used
            // instead of the currency.
            var IsCostCard = BagManager.Inst.CheckItemCountEnough(_ChangeNameItemConfig.id, 1, false);
            var _EnsureStr = !IsCostCard ? Lang.get("ChangeNickName_EnsureUseRmb", _CostRmb) : Lang.get("ChangeNickName_EnsureCardChangeName");
            PopViewManager.Instance.ShowConfirmView(_EnsureStr, Lang.get("ChangeNickName_ChangeName"), Lang.get("ChangeNickName_Tip4"),
                (object[] _Data) =>
                {
                    // Only the currency path is checked again here; the card path relies on the
                    // check made when the name was submitted.
                    if (!IsCostCard && !PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, _CostRmb))
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("ChangeNickName_Tip5"));
                        return;
                    }
                    GameNetBase.getNet<UserInfoNet>().SendUpdateUserNickName(newName, (_IsValid) =>
                    {
                        if (_IsValid)
                        {
                            // Cost is deducted locally only after the server accepts the name, so
                            // a rejected name costs nothing.
                            if (IsCostCard)
                            {
                                BagManager.Inst.RemoveItemData(_ChangeNameItemConfig.id, 1);
                            }
                            else
                            {
                                PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, _CostRmb);
                            }
                            PlayerModel.Inst.LastChangeNickNameStamp = TimeKit.GetSecondTime();
                            PlayerModel.Inst.Nickname = newName;
                            PopViewManager.Instance.ShowFloatView(Lang.get("ChangeNickName_Tip6"));
                            // A president's sociaty record also carries the master's name, so it
                            // is updated to match.
                            if (SociatySystemModel.Inst.HasSociaty()
                            && SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President)
                            {
                                SociatySystemModel.Inst.MySociatyData.masterName = newName;
                            }
                            ShowWindowManager.Instance.CloseUI(Def.eWindowType.ChangeNickNameWindow);
                        }
                        
                    });
                }
            );
            
        }));
    }


}
