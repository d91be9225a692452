/*
 * Holds the player's recharge state: purchasable goods, total recharged cash, the highest claimed
 * cumulative award, month-card status and countdowns that follow a payment. Goods come from the
 * SDK list or from local RechargeConfig. Server replies for first-recharge, month-card and award
 * requests set flags on those goods and then raise global events. The lazily built singleton
 * refreshes month-card and first-recharge state on day change and reconnect, and Dispose undoes
 * its subscriptions. Each LimitcuLiBao is a countdown keyed by recharge type and sid that leaves
 * the model's list when its timer fires.
 */
using System.Collections.Generic;
using UnityEngine;
using YoukiaUnity.Event;
using YoukiaCore;
using YoukiaUnity;
using YoukiaUnity.App;

/// <summary>
/// Countdown for one recharge type and sid. _Time is the Unix end time set on payment, and
/// isSuccessForLimit is false while the countdown runs.
/// </summary>
public class LimitcuLiBao
{
    
    public RechargeType m_nType;
    public string m_nSid;

    private long _time;
    public long _Time
    {
        get
        {
            return _time;
        }
        set
        { 
            _time = value; 
        }
    }

    public bool isSuccessForLimit = true;
    public bool isable = true;

    public  LimitcuLiBao(RechargeType type,string sid)
    {
        m_nType = type;
        m_nSid = sid;
    }

    /// <summary>
    /// Timer callback. It unregisters itself so it fires only once, then drops this entry from
    /// RechargeModel, which raises RechargeCDFinish.
    /// </summary>
    private void  TimeHandler()
    {
        TimerManager.RemoveTimer(TimeHandler);
        RechargeModel.Instance.RemoveLimitcuLibaoData(this);
    }
    public void SetTimeClose()
    {
        TimerManager.RemoveTimer(TimeHandler);
    }
    public long GetRemainTime()
    {
        // Becomes zero or negative once the end time is reached; nothing clamps it.
        return _Time - TimeKit.GetNowUnixTime();
    }

    public void ChenkPay_Succesed()
    {
        isSuccessForLimit = false;
        // The delay from GlobalConfig entry 62 serves both as the timer delay and as the offset
        // added to the Unix time, so both must be in the same unit.
        int delay = GameUtils.Str2Int(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(62).value);
        _Time = TimeKit.GetNowUnixTime() + delay;
        isable = true;
        if(isable)
            TimerManager.AddTimer(delay, TimeHandler);
        isable = false;
    }
}

public class RechargeModel :  ModelBase
{
    private  List<Json_Goods> m_nGoodList = new List<Json_Goods>();
    private static RechargeModel m_Instance;


    private int m_nCashNum;                   
    /// <summary>
    /// Id of the highest cumulative recharge award claimed; GetNextRechargeAward returns the first
    /// config above it.
    /// </summary>
    private int m_nGetAwardMaxId;     

    private MonthCardConfig[] m_nMonthCardDic;
    private List<RechargeAwardConfig> m_nRechargeAwardDic = new List<RechargeAwardConfig>();

    public bool noNeedTimeHandler;
    
    /// <summary>
    /// Active countdowns; lookups by type and sid return the first match.
    /// </summary>
    public List<LimitcuLiBao> m_nRechangeChange = new List<LimitcuLiBao>();

    public RechargeModel()
        : base()
    {
        // 注册零点后事件用于检查月卡领取状态
        YKApplication.Instance.GlobalEvent.AddEvent(eName.OnAcrossDay, OnReceiveAcrossDay);
        YKApplication.Instance.GlobalEvent.AddEvent(eYKNetEvent.ReConnected, OnReceiveReconnect);

        m_nMonthCardDic = ConfigManager.Instance.GetConfigDic<MonthCardConfig>();

        RechargeAwardConfig[] temp = ConfigManager.Instance.GetConfigDic<RechargeAwardConfig>();
        m_nRechargeAwardDic.AddRange(temp);
        // Sorted by ascending id so that GetNextRechargeAward finds the lowest unclaimed id with a
        // forward scan.
        m_nRechargeAwardDic.Sort((a, b) => { return a.id.CompareTo(b.id); });

        // The Tencent coin handlers are subscribed only when both flags are set, and Dispose
        // checks the same flags before unsubscribing. "selectMoney" asks the SDK for the current
        // balance.
        if (Main.Inst.IsOpenRecharge && Main.Inst.IsShowTecentCoin)
        {
            Main.Inst.GlobalEvent.AddEvent(eSDKEvent.GetTencentQSuccess, OnGetTencentQSuccess);
            Main.Inst.GlobalEvent.AddEvent(eSDKEvent.BuyTencentQSuccess, OnBuyTencentQSuccess);

            SDKHandler.inst.SendSDKMsg("selectMoney");
        }
    }

    #region 属性

    public static RechargeModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new RechargeModel();
            }
            return m_Instance;
        }
    }

    public int CashNum
    {
        get { return m_nCashNum; }
    }

    public List<Json_Goods> GoodList
    {
        get { return m_nGoodList; }
    }

    public int GetAwardSid
    {
        get { return m_nGetAwardMaxId; }
    }

    #endregion

    #region 玩家充值数据

    public void UpdateCashNum(int num)
    {
        m_nCashNum = num;
    }

    /// <summary>
    /// 初始化玩家充值数据信息
    /// </summary>
    public void InitUserCashData(ErlArray array)
    {
        int index = 0;
        // Reply layout: [0] is read but unused, [1] is the highest claimed award id, [2] is total
        // recharged cash and [3] is the first-recharge list of goods IDs.
        int firstValue = GameUtils.Str2Int(array.Value[index++].getValueString());
        int maxRewardId = GameUtils.Str2Int(array.Value[index++].getValueString()); //充值奖励领取状态
        m_nGetAwardMaxId = maxRewardId;
        int cashNum = GameUtils.Str2Int(array.Value[index++].getValueString());
        m_nCashNum = cashNum;
        // Only goods already in m_nGoodList get marked, so the goods list has to be built before
        // this runs.
        OnReceiveFirstCashState(array.Value[index++] as ErlArray);                  //首充状态 

    }
    #endregion

    #region 事件侦听

    /// 接收跨天事件
    private void OnReceiveAcrossDay(params object[] args)
    {
        SendGetMonthCardState();
    }

    /// 接收断线重连恢复连接
    private void OnReceiveReconnect(params object[] args)
    {
        SendGetMonthCardState();
        // After a reconnect, both month-card and first-recharge state are fetched again; the null
        // callback means nothing extra runs on the first-recharge reply.
        SendGetFirstCashState(null);
    }


    //腾讯Q币接收事件

    private void OnBuyTencentQSuccess(params object[] args)
    {
        SDKHandler.inst.SendSDKMsg("selectMoney");
    }

    private void OnGetTencentQSuccess(params object[] args)
    {
        // The balance arrives as a string in args[0] and is parsed to a long.
        if (args == null || (args != null && args.Length == 0))
            return;
        string money = (string)args[0];
        PlayerModel.Inst.SetTecentCoin(GameUtils.Str2Long(money));
    }

    #endregion


    //充值提示状态
    public  bool IsExistLimitcuLiBaoData(RechargeType type, string sid)
    {
        LimitcuLiBao result = GetLimitcuLiBaoData(type, sid);
        return result != null;
    }

    public LimitcuLiBao GetLimitcuLiBaoData(RechargeType type, string sid)
    {
        for (int i = 0; i < m_nRechangeChange.Count; i++)
        {
            if (m_nRechangeChange[i].m_nType == type && m_nRechangeChange[i].m_nSid == sid)
            {
                return m_nRechangeChange[i];
            }
        }
        return null;
    }

    public  void AddLimitcuLibaoData(LimitcuLiBao data)
    {
        m_nRechangeChange.Add(data);
    }
    public void RemoveLimitcuLibaoData(LimitcuLiBao data)
    {
        m_nRechangeChange.Remove(data);
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.RechargeCDFinish);
    }



  

    #region 首充相关

    public void SendGetFirstCashState(CallBack back)
    {
        GameNetBase.getNet<RechargeNet>().SendGetFirstCashState((ErlArray data) =>
        {
            OnReceiveFirstCashState(data, back);
        });
    }
    public void OnReceiveFirstCashState(ErlArray msg,CallBack back = null)
    {
        Log.Warning(new string[]{"FirstCashState :  "+msg.getValueString() });
        // Marks each listed ID as bought (buy count "1") and never resets the others;
        // OnReceiveResetFirstCashState does the full reset.
        for (int i = 0; i < msg.Value.Length; i++)
        {
            for (int j = 0; j < m_nGoodList.Count; j++)
            {
                if (m_nGoodList[j].ID == msg.Value[i].getValueString())
                {
                    m_nGoodList[j].setBuyCount("1");
                }
            }
        }
        if (back != null)
            back();
    }
    public void OnReceiveResetFirstCashState(ErlArray msg)
    {
        Log.Warning(new string[] { "ResetFirstCashState :  " + msg.getValueString() });
        // Every item is first set to "0", so IDs missing from the reply become unbought before the
        // listed ones are marked.
        for (int i = 0; i < m_nGoodList.Count; i++)
        {
            m_nGoodList[i].setBuyCount("0");
        }
        for (int i = 0; i < msg.Value.Length; i++)
        {
            for (int j = 0; j < m_nGoodList.Count; j++)
            {
                if (m_nGoodList[j].ID == msg.Value[i].getValueString())
                {
                    m_nGoodList[j].setBuyCount("1");
                }
            }
        }
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.RechargeSucceed);
    }
    #endregion


    #region 购买相关

    public void SendGetSdkGoodList()
    {
        // The handler is registered before the request and removes itself on reply, so each call
        // handles one list.
        Main.Inst.GlobalEvent.AddEvent(eSDKEvent.GetGoodListSuccess, OnReceiveSdkGoodList);
        SDKHandler.inst.SendSDKMsg("getGoodsList");
    }

    public void CreateGoodsByLocalData()
    {
        Log.Debug(new string[] {"CreateGoodsByLocalData~~~~"});
        // Clears the current list, so flags set earlier on its items do not carry over to the
        // rebuilt items.
        m_nGoodList.Clear();

        RechargeConfig[] configs = ConfigManager.Instance.GetConfigDic<RechargeConfig>();
        for (int i = 0; i < configs.Length; i++)
        {
            Json_Goods json = new Json_Goods();
            RechargeConfig config = configs[i];
            json.Init(config.id.ToString(), config.name, config.amount, config.rate, config.desc1, config.desc2, config.firstDouble, config.visible, config.chargedVisible,config.type,config.giftCount,config.groomType,config.desc3);
            m_nGoodList.Add(json);
        }
    }

    private  void OnReceiveSdkGoodList(params object[] args)
    {
        Log.Debug(new string[] {"OnReceiveSdkGoodList~~~~" });
        List<Json_Goods> list = args[0] as List<Json_Goods>;
        // The SDK's list replaces the model's list outright. Item types are then set by whether a
        // MonthCardConfig key matches the ID, not from the SDK data.
        m_nGoodList = list;

        for (int i = 0; i < m_nGoodList.Count; i++)
        {
            if (GetMonthCardConfig(m_nGoodList[i].ID) != null)
            {
                m_nGoodList[i].SetType((int)RechargeItemType.Card);
            }
            else
            {
                m_nGoodList[i].SetType((int)RechargeItemType.Normal);
            }
        }

        Main.Inst.GlobalEvent.RemoveEvent(eSDKEvent.GetGoodListSuccess, OnReceiveSdkGoodList);
    }

    public  void SendBuyItem(Json_Goods good)
    {
        // On the SDK path, role info (rate and VIP level) is sent before the buy request;
        // otherwise the server handles the recharge directly.
        if (Main.Inst.IsRechargeBySDK)
        {
            // 发送充值信息
            SDKHandler.inst.SendPayGameRoleInfo(good.Rate, PlayerModel.Inst.VipLv.ToString());
            SDKHandler.inst.SendBuyGood(good.ID);
        }
        else
        {
            GameNetBase.getNet<RechargeNet>().SendRecharge(good.ID);
        }
    }
    public  void OnBuyItemSucceed(string   itemId)
    {
        Json_Goods good = GetData(itemId);
        if (good != null)
        {
            RechargeItemType buyType = (RechargeItemType)good.Type;
            // For a month card, RechargeSucceed is raised at once without waiting for the
            // refreshed state. Other goods raise it only after the first-recharge reply arrives.
            // Unknown IDs are ignored.
            if (buyType == RechargeItemType.Card)
            {
                // 检查月卡状态
                SendGetMonthCardState(() => { });
                // 发送全局事件通知
                YKApplication.Instance.GlobalEvent.DispatchEvent(eName.RechargeSucceed);
            }
            else
            {
                // 检查首充状态
                SendGetFirstCashState(()=>
                {
                    YKApplication.Instance.GlobalEvent.DispatchEvent(eName.RechargeSucceed);
                });
            }
        }
    }
    #endregion


    #region 月卡相关

    /// <summary>
    /// 获取月卡领取状态
    /// </summary>
    public void SendGetMonthCardState(CallBack back=null)
    {
        GameNetBase.getNet<RechargeNet>().SendGetMonthCardState((ErlArray data) =>
        {
            OnReceiveGetMonthCardState(data,back);
        });
    }
	public void UpdateMonthCardState(string id,string endtime){
		Json_Goods goodsData = GetData (id);
		if (goodsData != null) {
			goodsData.setEndTime(endtime);
            // Any running post-payment countdown for this card is cancelled once its end time is
            // known.
            RemoveEventForReChangeCheck(RechargeType.MonthCard,id);
		}
	}
    ///收到月卡状态信息
    public void OnReceiveGetMonthCardState(ErlArray array,CallBack back)
    {
        // Each entry is [id, state, end time], and state 1 marks the award as claimed. Any pending
        // countdown for that card is cancelled. The callback runs before Recharge_MonthCardUpdate
        // is raised.
        int n = array.Value.Length;
        for (int i = 0; i < n; i++)
        {
            ErlArray  data = array.Value[i] as ErlArray;
            string id = data.Value[0].getValueString();
            int state = GameUtils.Str2Int(data.Value[1].getValueString());
            string endtime = data.Value[2].getValueString();
            Json_Goods goodsData = GetData(string.Format("{0}", id));
            if (goodsData != null)
            {
                goodsData.setIsGetAward((state == 1));
                goodsData.setEndTime(endtime);
                RemoveEventForReChangeCheck(RechargeType.MonthCard,id);
            }
        }

        if (back != null)
            back();
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.Recharge_MonthCardUpdate);
    }


    /// <summary>
    /// 领取月卡奖励
    /// </summary>
    public void SendGetMonthCardAward(string  id, CallBack back)
    {
        // back is called without a null check after the reply, so callers must pass one.
        GameNetBase.getNet<RechargeNet>().SendGetMonthCardAward(id, (ErlArray data) =>
        {
            OnReceiveGetMonthCardAward(id, data);
            back();
        });
    }
    ///收到领取月卡奖励消息
    private void OnReceiveGetMonthCardAward(string id,ErlArray array)
    {
        Json_Goods goodsData = GetData(id);
        // Only goods typed as cards are updated; for any other ID the reply is ignored and no
        // award window appears.
        if (goodsData != null && goodsData.Type == (int)(RechargeItemType.Card))
        {
            goodsData.setIsGetAward(true);
            List<AwardData> itemList = PlayerModel.Inst.ParseAward(array, 2);
            GetAwardManager.Instance.ShowGetAwardWindow(itemList);
            PopViewManager.Instance.ShowFloatView(Lang.get("Recharge_Tip_7"));
            YKApplication.Instance.GlobalEvent.DispatchEvent(eName.Recharge_MonthCardUpdate);
        }
    }

    /// <summary>
    ///根据月卡id,获取月卡相关配置信息
    /// </summary>
    public MonthCardConfig GetMonthCardConfig(string  id)
    {
        // Goods IDs are matched against MonthCardConfig.key; null means the ID is not a month
        // card.
        for (int i = 0; i < m_nMonthCardDic.Length; i++)
        {
            if (m_nMonthCardDic[i].key == id)
            {
                return m_nMonthCardDic[i];
            }
        }
        return null;
    }

    // 检查是否需要显示月卡
    public bool CheckMonthCardNeedShow(Json_Goods good)
    {
        if (good.Type != (int)RechargeItemType.Card)
            return true;

        // Cards are hidden only when EndTime is -1; goods of every other type are shown.
        if (good.EndTime == -1)
            return false;
        else
            return true;
    }

    // 检测是否有未领取的月卡
    public  bool ChecHaskMonthCardHaveNotGetAward()
    {
        List<Json_Goods> cardGoodList = GetDatasByType(RechargeItemType.Card);
        for (int i = 0; i < cardGoodList.Count; i++)
        {
            // Here an EndTime of -1 counts as an owned card, as does any future end time; the
            // first such card with IsGetAward false returns true.
            if (cardGoodList[i].EndTime == -1 || cardGoodList[i].EndTime > TimeKit.GetNowUnixTime())//有月卡
            {
                if (!cardGoodList[i].IsGetAward)//没领取
                {
                    return true;
                }
            }
        }
        return false;
    }

    public string GetMonthCardTimeDesc(Json_Goods goodData)
    {
        string timeStr = "";
        MonthCardConfig config= GetMonthCardConfig(goodData.ID);
        // goodData must be a month card, since the config is used without a null check. When day >
        // 0, an active card shows remaining days plus one (GetDayToSpecTime 2 shows 3), and an
        // inactive card shows config.day. When day is 0 or less, the GameUtils_9 text is shown.
        if (config.day> 0)
        {
            if (goodData.EndTime > TimeKit.GetNowUnixTime())
            {
                int delta = GameUtils.GetDayToSpecTime(goodData.EndTime);
               
                timeStr = string.Format("{0}{1}", delta+1, Lang.get("GameUtils_8"));
            }
            else
            {
                timeStr = string.Format("{0}{1}", config.day, Lang.get("GameUtils_8"));
            }
        }
        else
        {
            timeStr = Lang.get("GameUtils_9");
        }
        return timeStr;
    }

    public int GetMonthCardAddQueueNum()
    {
        int num = 0;
        // Counts only cards with a future end time, so an EndTime of -1 is not counted here.
        List<Json_Goods> cardGoodList = GetDatasByType(RechargeItemType.Card);
        for (int i = 0; i < cardGoodList.Count; i++)
        {
            if (cardGoodList[i].EndTime > TimeKit.GetNowUnixTime())
            {
                num += 1;
            }
        }
        return num;
    }

    public int GetMonthCardEndTime()
    {
        // Returns the end time of the first active card in goods-list order, or 0 when none is
        // active.
        List<Json_Goods> cardGoodList = GetDatasByType(RechargeItemType.Card);
        for (int i = 0; i < cardGoodList.Count; i++)
        {
            if (cardGoodList[i].EndTime > TimeKit.GetNowUnixTime())
            {
                return cardGoodList[i].EndTime;
            }
        }

        return 0;
    }
    #endregion


    #region 充值奖励
	
    /// <summary>
    /// 领取充值奖励
    /// </summary>
    public void SendGetRechargeAward(int sid, CallBack back)
    {
        GameNetBase.getNet<RechargeNet>().SendGetCashAward(sid, (ErlArray data) =>
        {
            OnReceiveRechargeAward(sid, data, back);
        });
    }
    ///收到领取充值奖励消息
    private void OnReceiveRechargeAward(int sid, ErlArray array, CallBack back)
    {
        // The claimed sid becomes the new maximum, so claims are taken in id order;
        // GetNextRechargeAward would skip any lower id left unclaimed.
        m_nGetAwardMaxId = sid;
        // 飘提示
        List<AwardData> itemList = PlayerModel.Inst.ParseAward(array, 2);
        GetAwardManager.Instance.ShowGetAwardWindow(itemList, null, null, true);

        //tip
        PopViewManager.Instance.ShowFloatView(Lang.get("Recharge_Tip_7"));
        Main.Inst.GlobalEvent.DispatchEvent(eName.Recharge_GetAward);

        if (back != null)
            back();
    }

    /// <summary>
    /// 检查是否有可领取的充值奖励
    /// </summary>
    public bool CheckHasRechargeAwardEnableGet(int sid)
    {
        // sid must exist in RechargeAwardConfig; an unknown sid gives null here.
        RechargeAwardConfig config = GetRechargeAwardConfig(sid);
        return (m_nCashNum >= config.cash);
    }

    /// <summary>
    /// 检查当前等级是否可领取
    /// </summary>
    public bool CheckEnbaleGetRechargeAwardNow()
    {
        // Gets null once every award is claimed, so check CheckHasRechargeAwardNotGet first.
        RechargeAwardConfig config = GetNextRechargeAward();
        return (m_nCashNum >= config.cash);
    }

    public RechargeAwardConfig GetRechargeAwardConfig(int sid)
    {
        for (int i = 0; i < m_nRechargeAwardDic.Count; i++)
        {
            if (m_nRechargeAwardDic[i].id == sid)
            {
                return m_nRechargeAwardDic[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 检查是否还有未领取的充值奖励
    /// </summary>
    public  bool CheckHasRechargeAwardNotGet()
    {
        return GetNextRechargeAward() != null;
    }

    public RechargeAwardConfig GetNextRechargeAward()
    {
        // Example: with ids 1, 2, 3 and max claimed 1, this returns the config with id 2; with max
        // claimed 3 the result is null.
        for (int i = 0; i < m_nRechargeAwardDic.Count; i++)
        {
            if (m_nRechargeAwardDic[i].id > m_nGetAwardMaxId)
            {
                return m_nRechargeAwardDic[i];
            }
        }
        return null;
    }

    public RechargeAwardConfig GetLastRechargeAward()
    {
        // Null when no config has the claimed id, for example before any claim if no config uses
        // 0.
        for (int i = 0; i < m_nRechargeAwardDic.Count; i++)
        {
            if (m_nRechargeAwardDic[i].id == m_nGetAwardMaxId)
            {
                return m_nRechargeAwardDic[i];
            }
        }
        return null;
    }
    #endregion



    /// <summary>
    /// 根据商品ID,获取商品数据Json_Good
    /// </summary>
    public Json_Goods GetData(string id)
    {
        // Linear search by string ID; the first match wins, and the result is null when the ID is
        // absent.
        for (int i = 0; i < m_nGoodList.Count; i++)
        {
            if (m_nGoodList[i].ID == id)
            {
                return m_nGoodList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 获取指定类型的商品列表
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public List<Json_Goods> GetDatasByType(RechargeItemType type)
    {
        // Builds a new list on each call, so callers may change it without touching m_nGoodList.
        List<Json_Goods> list = new List<Json_Goods>();
        for (int i = 0; i < m_nGoodList.Count; i++)
        {
            if (m_nGoodList[i].Type == (int)type)
            {
                list.Add(m_nGoodList[i]);
            }
        }
        return list;
    }

    public override void Dispose()
    {
        base.Dispose();
        // The goods list becomes null, so this instance must not be used afterwards. Clearing
        // m_Instance lets Instance build a fresh model, which subscribes again.
        m_nGoodList = null;
        m_nMonthCardDic = null;
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnAcrossDay, OnReceiveAcrossDay);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eYKNetEvent.ReConnected, OnReceiveReconnect);
        if (Main.Inst.IsOpenRecharge && Main.Inst.IsShowTecentCoin)
        {
            Main.Inst.GlobalEvent.RemoveEvent(eSDKEvent.GetTencentQSuccess, OnGetTencentQSuccess);
            Main.Inst.GlobalEvent.RemoveEvent(eSDKEvent.BuyTencentQSuccess, OnBuyTencentQSuccess);
        }

        m_Instance = null;
    }
    public void RemoveEventForReChangeCheck(RechargeType type, string sid)
    {

        // Unlike RemoveLimitcuLibaoData, this cancels the timer and removes the countdown without
        // raising RechargeCDFinish; nothing happens when no countdown matches.
        LimitcuLiBao limitcu = GetLimitcuLiBaoData(type, sid);
        if(limitcu != null)
        {
            limitcu.isSuccessForLimit = true;
            limitcu.SetTimeClose();
            m_nRechangeChange.Remove(limitcu);
        }
    }
}
