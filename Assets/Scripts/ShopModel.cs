/*
 * Caches one ShopData per shop type and decides when it must be fetched again from the server.
 * Every enum value starts mapped to null, meaning not fetched yet. CheckAndGetShopInfo either
 * returns the cached entry or, when OnNeedToGetInfoFromServer says so, requests the shop and
 * stores a freshly parsed instance. Responses to buy, buy-and-use and manual refresh update the
 * stored entry in place, so these calls need the shop to have been fetched first. For timed shops,
 * a message-queue item counts down to the next configured refresh time, raises a need-check flag
 * and reschedules itself; the flag setters of two shops also push red-point updates.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaBridge;
using System.Linq;

/// <summary>
/// 商店模块
/// </summary>
public class ShopModel : ModelBase
{
    /// <summary>
    /// Created lazily on first access; Dispose can clear it, after which the next access builds a
    /// new instance and reruns the constructor.
    /// </summary>
    private static ShopModel instance;

    public static ShopModel Instance
    {
        get
        {
            if (instance == null) instance = new ShopModel();
            return instance;
        }
    }

    /// <summary>
    /// Holds a key for every ShopType from construction, so indexing by any enum value does not
    /// throw; a null value means the shop has not been fetched.
    /// </summary>
    public Dictionary<Def.ShopType, ShopData> ShopDic = new Dictionary<Def.ShopType, ShopData>(); // 商店列表

    /// <summary>
    /// Set by the refresh countdown or by the last-open-time check; it is one of the conditions
    /// that force a server fetch for CardSoul.
    /// </summary>
    public bool IsNeedCheckWithSoulShop; // 需要刷新魂力商店

    private bool m_bIsNeedCheckWithImperialShop=false; //需要刷新帝国宝鉴商店

    /// <summary>
    /// 是否需要刷新帝国宝鉴
    /// </summary>
    public bool IsNeedCheckWithImperialShop
    {
        get
        {
            return m_bIsNeedCheckWithImperialShop;
        }

        set
        {
            this.m_bIsNeedCheckWithImperialShop = value;
            // Every assignment, even of an unchanged value, triggers the red-point refresh.
            ImperialCapitalModel.Instance.SendImperialCapitalRedPointUpdate();//帝骑宝鉴红点刷新
        }
    }

    private bool m_bIsNeedCheckWithMysteriousShop = false; //神秘商店手动更新刷新

    /// <summary>
    /// 是否需要刷新神秘商店
    /// </summary>
    public bool IsNeedCheckWithMysteriousShop
    {
        get
        {
            return m_bIsNeedCheckWithMysteriousShop;
        }

        set
        {
            this.m_bIsNeedCheckWithMysteriousShop = value;
            MysteriousShopModel.Instance.SendMysteriousShopRedPointUpdate();//神秘商店红点刷新
        }
    }

    public ShopModel()
    {
        Array types = Enum.GetValues(typeof(Def.ShopType));
        for (int i = 0; i < types.Length; i++)
        {
            Def.ShopType shopType = (Def.ShopType)types.GetValue(i);
            ShopDic.Add(shopType, null);
        }

        // Only these two shops get their flag and countdown at construction; other types are
        // scheduled only if InitRemainRefreshTag is called for them.
        InitRemainRefreshTag(Def.ShopType.CardSoul);
        InitRemainRefreshTag(Def.ShopType.ImpierialCapital);
    }
    public override void Dispose()
    {
        base.Dispose();
        if (ShopDic == null) return;

        instance = null;
    }

    /// <summary>
    /// 是否需要向服务端获取商店信息
    /// </summary>
    public bool OnNeedToGetInfoFromServer(Def.ShopType type)
    {
        // The checks run in order: never fetched, then the data's own NeedRefresh, then the
        // per-shop flag; any one of them returns true.
        ShopData shopData = ShopDic[type];
        if (shopData == null) return true;

        if (shopData.NeedRefresh) return true;

        if (type == Def.ShopType.CardSoul && IsNeedCheckWithSoulShop) return true;

        if (type == Def.ShopType.ImpierialCapital && IsNeedCheckWithImperialShop) return true;

        if (type == Def.ShopType.Mysterious && IsNeedCheckWithMysteriousShop)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 从服务端获得商店信息
    /// </summary>
    /// <param name="type">商店类型</param>
    public void OnGetShopInfoFromServer(Def.ShopType type, CallBack<ShopData> callBack)
    {
        string serverType = ShopNet.GetServerTypeWithShopType(type);

        GameNetBase.getNet<ShopNet>().ShopGet(serverType, (erlArray) =>
        {

            // The new ShopData replaces the old entry instead of updating it, so anything still
            // holding the earlier instance keeps its earlier contents.
            ShopDic[type] = null;
            ShopData shopData = new ShopData(type);
            shopData.ParseShopData(erlArray);
            ShopDic[type] = shopData;

            if (callBack != null) callBack(ShopDic[type]);
        });
    }

    /// <summary>
    /// 检查或获取商店的信息
    /// </summary>
    public void CheckAndGetShopInfo(Def.ShopType type, CallBack<ShopData> callBack)
    {
        // Read before the check so the cached entry can be handed back directly; on that path the
        // callback runs synchronously and is invoked without a null check.
        var _CurShopData = Instance.ShopDic[type];

        if (OnNeedToGetInfoFromServer(type))
        {
            if (_CurShopData != null)
            {
                // The existing data gets OnAllowRefresh(false) before the request goes out; a null
                // entry is skipped.
                ShopDic[type].OnAllowRefresh(false);
            }

            OnGetShopInfoFromServer(type, callBack);
        }
        else
        {
            callBack(_CurShopData);
        }
    }

    /// <summary>
    /// 商店购买
    /// </summary>
    public void OnShopBuy(Def.ShopType type, int sid, int number, YoukiaCore.CallBack callBack)
    {
        string serverType = ShopNet.GetServerTypeWithShopType(type);

        GameNetBase.getNet<ShopNet>().ShopBuy(serverType, sid, number, (erlArray) =>
        {
            ShopData shopData = ShopDic[type];
            // ShopDic[type] is used without a null check, so the shop must have been fetched;
            // local stock is adjusted with Buy before the award window opens.
            shopData.Buy(sid, number);

            List<AwardData> awardList = PlayerModel.Inst.ParseAward(erlArray, 2);
            GetAwardManager.Instance.ShowGetAwardWindow(awardList);

            if (callBack != null) callBack();
        });
    }

    /// <summary>
    /// 商店购买物品并马上使用
    /// </summary>
    public void OnShopBuyAndUse(Def.ShopType type, long sid, long itemId, int number, YoukiaCore.CallBack callBack)
    {
        PropUseManager.Inst.BuyAndUseProp(type, sid, itemId, number, (erlArray =>
          {
              ShopData shopData = ShopDic[type];
              shopData.Buy(sid, number);

              var _ShopCfg = ConfigManager.Instance.GetConfigFromDic<ShopGoodsConfig>(sid);
              PropUseManager.Inst.ShowUsePropTip(erlArray, ItemData.GetNewItemData(_ShopCfg.goodsId, null, 1));

              if (callBack != null) callBack();

              // VIP purchases also refresh the activity red points, after the caller's callback
              // has run.
              if (Def.ShopType.VIP == type)
              {
                  Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Activity, Def.ActivityScriptName_VipGift);
                  Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Activity_Main);
              }
          }));
    }

    /// <summary>
    /// 商店刷新
    /// </summary>
    public void OnShopRefresh(Def.ShopType type, CallBack<ShopData> callBack)
    {
        string serverType = ShopNet.GetServerTypeWithShopType(type);

        GameNetBase.getNet<ShopNet>().ShopRefresh(serverType, (erlArray) =>
        {
            ShopData shopData = ShopDic[type];
            // Unlike OnGetShopInfoFromServer, a manual refresh parses into the existing ShopData
            // instance.
            shopData.ParseShopData(erlArray);

            //刷新魂力商店特殊处理
            if (type == Def.ShopType.CardSoul)
            {
                int nCurDay = TimeKit.GetNowDateTime().DayOfYear;
                bool bShowTips = false;
                // The saved value is a day of the year, so the tip shows at most once per day. If
                // day 120 is stored, a refresh on day 120 skips the tip and one on day 121 can
                // show it.
                if (PlayerPrefsManager.Instance.GetMarketHasShowTip() != nCurDay)
                {
                    bShowTips = true;
                }

                //剩余免费刷新次数为0 且刷新材料小于1 提示
                if (bShowTips && OnRemainFreeRefreshCount(type, ShopDic[type].UseFreeRefreshCount) <= 0
                    && BagManager.Inst.GetItemDataCountBySid(BagManager.GetItemConfigByChildType(ItemChildType.market_refresh).id) <= 0)
                {
                    // Reached only when no free refresh is left and the player holds none of the
                    // market refresh item; the day is saved only when the tip actually shows.
                    PlayerPrefsManager.Instance.SetMarketHasShowTip(nCurDay);
                    PopViewManager.Instance.ShowPopView(Lang.Get("Shop_FreeRefresh_CountOut"), Lang.Get("Common_Title"));
                }
            }

            if (callBack != null) callBack(ShopDic[type]);
        });
    }

    /// <summary>
    /// 计算商店剩余可刷新次数
    /// </summary>
    /// <returns>剩余可刷新次数</returns>
    public int OnRemainRefreshCount(Def.ShopType type, int refreshedCount)
    {
        // Uses the VIP config of the player's current level, minus the refreshes already used: a
        // limit of 10 with 4 used gives 6. Types other than the three soul shops return 0, and the
        // result goes negative if more than the limit were used.
        int remainCount = 0;
        VipConfig vipConfig = ConfigManager.Instance.GetConfigFromDic<VipConfig>(PlayerModel.Inst.VipLv);
        switch (type)
        {
            case Def.ShopType.CardSoul:
                remainCount = vipConfig.CardSoulShopRefreshCount - refreshedCount;
                break;
            case Def.ShopType.HorseSoul:
                remainCount = vipConfig.HorseSoulShopRefreshCount - refreshedCount;
                break;
            case Def.ShopType.FlareSoul:
                remainCount = vipConfig.FlareSoulShopRefreshCount - refreshedCount;
                break;
        }

        return remainCount;
    }

    /// <summary>
    /// 计算商店剩余免费刷新次数
    /// </summary>
    /// <returns>剩余免费刷新次数</returns>
    public int OnRemainFreeRefreshCount(Def.ShopType type, int refreshedCount)
    {
        // Same scheme with the free-refresh limits: 3 free with 3 used gives 0, which
        // OnShopRefresh treats as none left.
        int remainCount = 0;
        VipConfig vipConfig = ConfigManager.Instance.GetConfigFromDic<VipConfig>(PlayerModel.Inst.VipLv);
        switch (type)
        {
            case Def.ShopType.CardSoul:
                remainCount = vipConfig.CardSoulShopFreeRefreshCount - refreshedCount;
                break;
            case Def.ShopType.HorseSoul:
                remainCount = vipConfig.HorseSoulShopFreeRefreshCount - refreshedCount;
                break;
            case Def.ShopType.FlareSoul:
                remainCount = vipConfig.FlareSoulShopFreeRefreshCount - refreshedCount;
                break;
        }

        return remainCount;
    }

    public static ShopConfig GetShopConfig(Def.ShopType type)
    {
        // For an int-based enum, GetHashCode returns the underlying value, so the config is looked
        // up by the enum's number.
        ShopConfig shopConfig = ConfigManager.Instance.GetConfigFromDic<ShopConfig>(type.GetHashCode());
        return shopConfig;
    }

    /// <summary>
    /// 获取物品列表
    /// </summary>
    /// <param name="shopType"></param>
    /// <param name="goodsType"> 商店子页     All全部         </param>
    public List<ShopGoodsData> GetGoodsList(Def.ShopType shopType, ShopGoodsType goodsType)
    {
        ShopData shopData = ShopDic[shopType];
        if (shopData == null)
        {
            Log.Warning("Not Got ShopData(未获取到商店信息):" + shopType.ToString());
            return new List<ShopGoodsData>();
        }

        // All returns the ShopData's own list rather than a copy; the other tabs build a new list.
        if (goodsType == ShopGoodsType.All) return shopData.GoodsList;

        // An entry matches when any of its configured showType values equals the tab's number;
        // null entries are dropped.
        List<ShopGoodsData> list = shopData.GoodsList.FindAll(_data =>
        {
            if (_data == null)
                return false;
            for (int i = 0; i < _data.Config.showType.Length; i++)
            {
                if (_data.Config.showType[i] == (int)goodsType)
                    return true;
            }
            return false;
        });
        return list;
    }

    /// <summary>
    /// 返回商店剩余自动刷新时间，单位：秒
    /// </summary>
    public int OnGetRemainRefreshTime(Def.ShopType shopType, long calcTime = 0)
    {
        // A calcTime of 0 means now; otherwise the given Unix time, such as a stored last-open
        // time, is measured instead.
        long time = calcTime == 0 ? TimeKit.GetNowUnixTime() : calcTime;
        int daySecond = (int)GameUtils.GetSecondsOfDay(time);//当前当日时间的秒数

        int nextRefreshTime = 0;
        ShopConfig shopConfig = ConfigManager.Instance.GetConfigFromDic<ShopConfig>(shopType.GetHashCode());
        // refreshTime holds seconds-of-day strings. The loop stops at the first one later than the
        // current second, otherwise it ends holding the last entry, so the list must be in
        // ascending order.
        for (int i = 0; i < shopConfig.refreshTime.Length; i++)
        {
            int time2 = GameUtils.Str2Int(shopConfig.refreshTime[i]);
            nextRefreshTime = time2;
            if (time2 > daySecond)
            {
                break;
            }
        }

        // This branch runs when no refresh remains today or the list is empty, and it wraps to the
        // first time tomorrow. With times 32400 and 75600, the second 36000 gives 75600 - 36000 =
        // 39600, and 80000 gives 86400 - 80000 + 32400 = 38800.
        if (nextRefreshTime <= daySecond)
        {
            int refreshTime = 0;
            if (shopConfig.refreshTime.Length > 0) refreshTime = GameUtils.Str2Int(shopConfig.refreshTime[0]);
            return 3600 * 24 - daySecond + refreshTime;
        }
        else
        {
            return nextRefreshTime - daySecond;
        }
    }

    /// <summary>
    /// 初始化设置某个商店的时间标识
    /// </summary>
    /// <param name="shopType"></param>
    public void InitRemainRefreshTag(Def.ShopType shopType)
    {
        // Both stored times are read on every call; CardSoul is measured from the first and the
        // other two types from the second.
        long nShopLastOpenTime = PlayerPrefsManager.Instance.GetShopOpenLastTime(); //魂力商店上次打开时间
        long nImperialCapitalOpenTime = PlayerPrefsManager.Instance.GetImperialCapitalShopOpenLastTime(); //帝骑宝鉴上次打开时间
        if (shopType == Def.ShopType.CardSoul)
        {
            IsNeedCheckWithSoulShop = OnGetRemainRefreshTime(shopType, nShopLastOpenTime) <= 0;
        }
        else if (shopType == Def.ShopType.ImpierialCapital)
        {
            IsNeedCheckWithImperialShop = OnGetRemainRefreshTime(shopType, nImperialCapitalOpenTime) <= 0;
        }
        else if (shopType == Def.ShopType.Mysterious)
        {
            IsNeedCheckWithMysteriousShop = OnGetRemainRefreshTime(shopType, nImperialCapitalOpenTime) <= 0;
        }
        // Dispatched even for types that set no flag, and before the countdown is scheduled.
        Main.Inst.GlobalEvent.DispatchEvent(eName.OnShopCheck);

        SetRemainRefreshTag(shopType);
    }

    /// <summary>
    /// 设置商店自动刷新标识
    /// </summary>
    /// <param name="shopType"></param>
    private void SetRemainRefreshTag(Def.ShopType shopType)
    {
        MSGQueueItemData _InitData = new MSGQueueItemData();
        _InitData.QueueType = MSGQueueType.Shop;
        _InitData.SID = (int)shopType;
        _InitData.StartTime = TimeKit.GetSecondTime();
        // NeedTime is the number of seconds from now until the next configured refresh.
        _InitData.NeedTime = OnGetRemainRefreshTime(shopType);
        _InitData.TimeOverDo = () =>
        {
            // On expiry it first schedules the next countdown, so the chain continues for every
            // later refresh time, then raises the flag and notifies listeners.
            SetRemainRefreshTag(shopType);

            if (shopType == Def.ShopType.CardSoul) IsNeedCheckWithSoulShop = true;
            if (shopType == Def.ShopType.ImpierialCapital) IsNeedCheckWithImperialShop = true;
            if (shopType == Def.ShopType.Mysterious) IsNeedCheckWithMysteriousShop = true;

            Main.Inst.GlobalEvent.DispatchEvent(eName.OnShopCheck);
        };

        //添加到消息队列
        MSGQuequeManager.Inst.AddToMSGQueue(_InitData);
    }

    /// <summary>
    /// 根据使用类型 查找商品
    /// </summary>
    /// <param name="shopType"></param>
    /// <param name="type"></param>
    /// <param name="checkCanbuy"></param>
    /// <returns></returns>
    public List<ShopGoodsData> GetGoodsListByuseResult(Def.ShopType shopType, ResType type, bool checkCanbuy = false)
    {
        List<ShopGoodsData> res = new List<ShopGoodsData>();
        // The shop must have been fetched, since the entry is used without a null check.
        ShopData shopData = ShopDic[shopType];
        List<ShopGoodsData> list = shopData.GoodsList;
        for (int i = 0; i < list.Count; i++)
        {
            // useResult is a jagged string array and only its first row is read: element 0 is
            // compared with the type's number as text, and element 1 is the value the final
            // OrderByDescending sorts on, compared as a string rather than a number.
            var use_arr = list[i].GoodsConfig.useResult;
            if (use_arr.Length == 0 || use_arr[0].Length == 0)
                continue;

            if (use_arr[0][0] == ((int)type).ToString())
            {
                // Without checkCanbuy every match is kept; with it, only goods that IsAbleToBuy
                // accepts are added.
                if (!checkCanbuy)
                {
                    res.Add(list[i]);
                }
                else
                {
                    //未达到限购则加入
                    if (shopData.IsAbleToBuy(list[i].id, false))
                    {
                        res.Add(list[i]);
                    }
                }
            }
        }

        //按倍率降序排序
        res = res.OrderByDescending(d => d.GoodsConfig.useResult[0][1]).ToList();

        return res;
    }
}
