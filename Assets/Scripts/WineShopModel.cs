/*
 * Keeps the client-side state of the wine shop lottery draws: one LotteryData per configured
 * lottery, held in a shared list, refreshed from server messages and ticked once a second by a
 * timer. A normal draw runs SendLottery, then SendLotteryInner, then the LotteryNet request.
 * SendLottery picks the cost kind, SendLotteryInner checks the draw limit and funds, and on reply
 * OnReceiveLottery updates the entry, deducts the cost locally and broadcasts the awards. The
 * time-limited lottery has a parallel _TimeLimit path that charges a per-option cost list instead
 * of a single price. Each draw updates the LotteryData counts before the local deduction runs.
 */
using System;
using System.Collections.Generic;
using YoukiaUnity.App;
using YoukiaCore;
using YoukiaBridge;

public class WineShopModel : ModelBase
{
    /// <summary>
    /// Created eagerly when the type is first used. Each construction runs Init, which subscribes
    /// to the day-change event and adds a timer, so a second instance registers a second set.
    /// </summary>
    static WineShopModel m_Instance = new WineShopModel();
    /// <summary>
    /// A list despite its name. It holds one entry per LotteryConfig row, plus any time-limit entry
    /// added by AddLotteryData. Lookups scan it linearly and the first match wins.
    /// </summary>
    List<LotteryData> m_DataDic = new List<LotteryData>();
    /// <summary>
    /// Holds the gift award most recently pulled out of a draw result by Checkitemdataforlist. It
    /// stays null until a draw contains the gift, and keeps its old value when a later draw does
    /// not.
    /// </summary>
    private AwardData m_nFreePrizeData;
    
    /// <summary>
    /// Builds a fresh model when Dispose has cleared the field, which reruns Init on the new
    /// object.
    /// </summary>
    public static WineShopModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new WineShopModel();
            }
            return m_Instance;
        }
    }
    public bool IsHighQualityLotteryOpen
    {
        get
        {
            // The high-quality hero lottery is gated only by this GM switch and not by any
            // LotteryData state.
            return PlayerModel.Inst.IsOpenGM(Def.GMType.WineShop_HighQualityLotteryHero);
        }
    }
    public AwardData FreePrizeData
    {
        get
        {
            return m_nFreePrizeData;
        }
    }
    
    public WineShopModel()
    {
        //在这里初始化拉霸抽数据
        Init();
    }

    /// <summary>
    /// 仅仅增加实例，调用构造函数，不做其他任务
    /// </summary>
    public void CreateInstance()
    {

    }

    /// <summary>
    /// Builds a LotteryData for every LotteryConfig entry and subscribes to the day-change event.
    /// It then registers a one-second timer whose OnTimer ticks every entry's free-draw countdown.
    /// </summary>
    private void Init()
    {
        foreach (var item in ConfigManager.Instance.GetConfigDic<LotteryConfig>())
        {
            LotteryData data = new LotteryData(item.id);
            m_DataDic.Add(data);
        }

        // When a new day starts, the model asks the server for fresh lottery info so daily counts
        // reset.
        Main.Inst.GlobalEvent.AddEvent(eName.OnAcrossDay, OnRecieveAcrossDay);

        //启动定时器
        TimerManager.AddTimer(1.0f, OnTimer);
    }

    /// <summary>
    /// 添加限时抽的数据过来,
    /// "update_limit_lottery",sid, [time, qhc, qjc, ghc, gjc, total]
    /// </summary>
    /// <param name="array"></param>
    public void AddLotteryData(long sid, ErlArray array)
    {
        // Finds the time-limit entry by type. If none exists yet, it builds one from sid and the
        // packed array and returns. Otherwise it updates the sid and the time-limit data in place.
        var data = GetData(LotteryType.TimeLimitLottery);
        if (null == data)
        {
            data = new LotteryData(sid, array);
            m_DataDic.Add(data);
            return;
        }
        data.UpdateSid(sid);
        data.UpdateTimeLimitData(array);
    }

    public void UpdateLotteryDataTime(LotteryType type, ErlArray temp)
    {
        LotteryData data = GetData(type);

        if (data != null)
        {
            // The array must have at least six elements. Only elements 1 to 5 reach UpdateData, in
            // that order. An unknown type skips parsing entirely.
            long max_time = GameUtils.Str2Long(temp.Value[0].getValueString());
            int q = GameUtils.Str2Int(temp.Value[1].getValueString());
            int q_tentimes = GameUtils.Str2Int(temp.Value[2].getValueString());
            int gold = GameUtils.Str2Int(temp.Value[3].getValueString());
            int gold_tentimes = GameUtils.Str2Int(temp.Value[4].getValueString());
            int total = GameUtils.Str2Int(temp.Value[5].getValueString());
            data.UpdateData(q, q_tentimes, gold, gold_tentimes, total);
        }
    }

    public void UpdateLotteryDataSid(LotteryType type, long activitySid)
    {
        LotteryData data = GetData(type);

        if (null != data)
        {
            // This does nothing when no entry of that type is loaded, and the same holds for the
            // gift update below.
            data.UpdateSid(activitySid);
        }
    }

    // 更新英雄是道具抽的赠送道具
    public void UpdateLotteryDataGiftSid(LotteryType type, int giftSid)
    {
        LotteryData data = GetData(type);

        if (null != data)
        {
            // The gift sid set here is what GetGiftSid returns and what Checkitemdataforlist
            // matches when it separates the gift from a draw result.
            data.UpdateGiftSid(giftSid);
        }
    }

    public override void Dispose()
    {
        base.Dispose();
        // Removes the per-second timer. Nulling the singleton makes the next Instance access build
        // a new model.
        TimerManager.RemoveTimer(OnTimer);
        m_Instance = null;
    }


    public void OpenPanel(WineShop_Tag tag = WineShop_Tag.Hero)
    {
        // The Treasure tab opens only when its function is unlocked. Otherwise the call returns
        // without opening any window.
        if (tag == WineShop_Tag.Treasure &&
            !FunctionModel.Instance.IsOpen(FUNCTION_ID.TreasureLottery, true))
        {
            return;
        }

        //如果已经下线的活动，就将抽奖活动删除
        if (ActivityModel.Inst.IsActivityOpen("active_sworn_brothers"))
        {
            // While the activity is open, its details are fetched from the network first. The
            // window opens in the callback, so it sees the fetched activity data.
            ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet("active_sworn_brothers", () =>
                {
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.WineShopWindow, tag);
                });
        }
        else
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.WineShopWindow, tag);
        }
    }
    
    void OnRecieveAcrossDay(params object[] objs)
    {
        SendGetLotteryInfo();
    }
    

    /// <summary>
    /// 检查一下抽卡需要的
    ///       1. 伙伴家里有位置
    ///       2. 金钱是否充足
    ///       3. 抽取的次数是否已经达到上限
    /// </summary>
    /// <param name="type">抽取类型</param>
    /// <param name="times">抽取次数</param>
    /// <param name="isTips">提示信息</param>
    /// <returns></returns>
    public bool CheckEnableLottery(LotteryType type, int times, bool isTips = true)
    {
        // 检查抽取次数
        LotteryData lotteryData = GetData(type);
        // A max of 0 means unlimited and skips the count check. For example, max 5 with 5 draws
        // today is blocked, while max 0 never is. GetData must find an entry for type, because the
        // result is used without a null check.
        if (lotteryData.GetMaxTime() > 0 &&     // 抽取限制不小于0，当时为0，标示随便抽
            lotteryData.TodayTime >= lotteryData.GetMaxTime())
        {
            if (isTips)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("WineShop_LotteryTimeLimit"), 0.5f, 0, false);
            }
            return false;
        }

        // The cost kind is recomputed here from current state rather than taken from the caller.
        LotteryCost curCost = GetLotteryCost(type, times);
        return CheckLotteryCostEnough(type, curCost, times, isTips);
    }


    /// <summary>
    /// 抽取
    /// </summary>
    /// <param name="times"></param>
    public void SendLottery(LotteryType type, int times, CallBack<bool> back)
    {
        // Maps the cost kind to a request index. FreeTime maps to Free and Item to ItemOnce. Gold
        // or Coin maps to ResOnce when times is 1 and to ResTenTimes for any other count. A None
        // cost only logs, and the callback is never invoked.
        LotteryCost curCost = GetLotteryCost(type, times);
        LotteryData lotteryData = GetData(type);
        int buyTimes = times;
        if (curCost == LotteryCost.FreeTime)    // 免费抽取
        {
            SendLotteryInner(type, LotteryIndex.Free, curCost, buyTimes, back);
        }
        else if (curCost == LotteryCost.Item)   // 道具抽取
        {
            SendLotteryInner(type, LotteryIndex.ItemOnce, curCost, buyTimes, back);
        }
        else if (curCost == LotteryCost.Gold || curCost == LotteryCost.Coin)     // 金币/银币抽取
        {
            if (times == 1)
            {
                SendLotteryInner(type, LotteryIndex.ResOnce, curCost, buyTimes, back);
            }
            else
            {
                SendLotteryInner(type, LotteryIndex.ResTenTimes, curCost, buyTimes, back);
            }
        }
        else
        {
            Log.Error("Lottery Error, error CostType!");
        }
    }

    public string GetFreePrizeDataDesc()
    {
        // Requires a prior draw to have set m_nFreePrizeData, since its fields are read directly.
        ItemData data = ItemData.GetNewItemData(m_nFreePrizeData.sid, null, m_nFreePrizeData.num);
        List<ItemData> list = new List<ItemData>();
        list.Add(data);
        return GameUtils.ItemListToNameAndNumStr(list);
    }

    /// <summary>
    /// 发送抽取请求
    /// </summary>
    void SendLotteryInner(LotteryType type, LotteryIndex lotteryIndex, LotteryCost cost, int times, CallBack<bool> back)
    {
        long sid = GetSid(type);
        int index = (int)lotteryIndex;
        // A zero sid means no entry of that type was found. It is logged, but execution continues
        // to the eligibility check.
        if (sid == 0)
        {
            Log.Error("Lottery Type error:   type " + type);
        }

        // This recheck runs just before sending. A failure reports false through the callback
        // without contacting the server.
        if (!CheckEnableLottery(type, times, true))
        {
            if (null != back)
            {
                back(false);
            }
            return;
        }

        GameNetBase.getNet<LotteryNet>().SendLottery(
            (int)sid,
            index,
            obj =>
            {
                ErlArray arr = obj as ErlArray;
                if (obj != null)
                {
                    // The caller's callback runs before OnReceiveLottery, so it fires before the
                    // entry is updated, the cost is deducted and the awards event goes out.
                    if (null != back)
                    {
                        back(true);
                    }
                    OnReceiveLottery(arr, type, cost, times);
                }
                else
                {
                    if (null != back)
                    {
                        back(false);
                    }
                }
            }
        );
    }

    /// <summary>
    /// 从奖励列表中取出赠送道具
    /// </summary>
    public void Checkitemdataforlist(LotteryType type, List<AwardData> dataList)
    {
        // Converts each award to an ItemData and compares its sid with the type's gift sid. Only
        // the first match is stored and removed from the list. The early return stops iteration
        // right after the removal.
        long giftSid = GetGiftSid(type);
        for (int i = 0; i < dataList.Count; i++)
        {
            ItemData item = ItemData.GetNewItemData(dataList[i].sid, null, dataList[i].num);
            if (item.sid == giftSid)
            {
                m_nFreePrizeData = dataList[i];
                dataList.Remove(dataList[i]);
                return;
            }
        }
    }

    public List<object> GetShowItemList(List<AwardData> awardList)
    {
        List<object> list = new List<object>();
        for (int i = 0; i < awardList.Count; i++)
        {
            // Lookup order is role, then equipment, then item config, and the first table
            // containing the sid wins. Sids found in none are dropped, so the result can be
            // shorter than awardList.
            if (ConfigManager.Instance.IsExistConfigFromDic<RoleConfig>(awardList[i].sid))
            {
                RoleConfig roleConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(awardList[i].sid);
                list.Add(roleConfig);
            }
            else if (ConfigManager.Instance.IsExistConfigFromDic<EquipConfig>(awardList[i].sid))
            {
                EquipConfig equipConfig = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(awardList[i].sid);
                list.Add(equipConfig);
            }
            else if (ConfigManager.Instance.IsExistConfigFromDic<ItemConfig>(awardList[i].sid))
            {
                ItemConfig itemConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(awardList[i].sid);
                list.Add(itemConfig);
            }
        }
        return list;
    }

    /// <summary>
    /// 实际抽取到的数据
    /// </summary>
    /// <param name="array"></param>
    void OnReceiveLottery(ErlArray arr, LotteryType type, LotteryCost cost, int times)
    {
        // Parses the reply into awards and strips the gift entry before anything is split or
        // broadcast.
        List<AwardData> ret = PlayerModel.Inst.ParseAward(arr, 2);
        Checkitemdataforlist(type,ret);
        //处理掉同一个伙伴多个的情况，比如 2个48.载入英雄的时候回出问题
        for (int i = ret.Count - 1; i >= 0; i--)
        {
            // The loop walks backward from the original end, so entries appended here sit beyond
            // the index and are never revisited. For example, an award with num 3 becomes three
            // num-1 awards at the end of the list, and the original is removed. The split copies
            // keep type and sid.
            if (ret[i].num > 1)
            {
                for (int j = 0; j < ret[i].num; j++)
                {
                    AwardData newData = new AwardData(ret[i].type, 1, ret[i].sid, "");
                    ret.Add(newData);
                }
                ret.RemoveAt(i);
            }
        }
        
        LotteryData data = GetData(type);
        // UseLotteryCost recomputes its amount through GetLotteryCostCount, so the amount charged
        // comes from the state after LotteryFinish.
        data.LotteryFinish(times);  // 先改变条件状态

        UseLotteryCost(type, cost, times);  // 再扣费

        // Listeners receive the split award list and the lottery type.
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.WineShopView_GetHero, ret, type);
    }

    /// <summary>
    /// round 1代表一次，10代表10次
    /// </summary>
    /// <param name="round"></param>
    /// <returns></returns>
    LotteryCost GetLotteryCost(LotteryType type, int times)
    {
        // Coin lotteries prefer a free draw, which needs FreeTime above 0 and NextTime at or below
        // 0. Next comes the configured item when the bag holds at least one, and otherwise Coin.
        // The coin branch ignores times, so a ten-draw can also come out as FreeTime or Item.
        // Types outside both groups, such as the time-limit lottery, return None.
        var data = GetData(type);
        if ((type == LotteryType.Hero_CoinLottery) || (type == LotteryType.Treasure_CoinLottery))
        {
            //1. 有免费次数优先 特殊规则：瓶子数量=免费次数时优先用免费，为0不用道具。
            if (data.FreeTime > 0 && data.NextTime <= 0)
            {
                return LotteryCost.FreeTime;
            }
            //2. 检查道具
            long itemId = data.GetItemID();
            if (itemId != 0)
            {
                int haveItemNum = BagManager.Inst.GetItemDataCountBySid(itemId);
                if (haveItemNum > 0)
                {
                    return LotteryCost.Item;
                }
            }
            return LotteryCost.Coin;
        }
        else if ((type == LotteryType.Hero_GoldLottery) || 
                 (type == LotteryType.Treasure_GoldLottery) || 
                 (type == LotteryType.Hero_GoldLottery_High))
        {
            // For gold lotteries, ten draws always cost gold. For example, Hero_GoldLottery with
            // times 10 returns Gold even while a free draw is available.
            if (times == 10)    // 10次只能用金币
            {
                return LotteryCost.Gold;
            }

            //1. 有免费次数优先 特殊规则：瓶子数量=免费次数时优先用免费，为0不用道具。
            if (data.IsFreeState())
            {
                return LotteryCost.FreeTime;
            }

            //2. 检查道具
            long itemId = data.GetItemID();
            if (itemId != 0)
            {
                int haveItemNum = BagManager.Inst.GetItemDataCountBySid(itemId);
                if (haveItemNum > 0)
                {
                    return LotteryCost.Item;
                }
            }
            return LotteryCost.Gold;
        }

        return LotteryCost.None;
    }

    /// <summary>
    /// 获得花费
    /// </summary>
    /// <param name="type"></param>
    /// <param name="times"></param>
    /// <returns></returns>
    int GetLotteryCostCount(LotteryType type, int times)
    {
        // Mirrors the branch order of GetLotteryCost. It returns 0 for a free draw and 1 for an
        // item draw whatever times is, otherwise the configured price. In the coin branch, a times
        // of 10 uses the ten-draw price and any other count uses the single price.
        var data = GetData(type);
        if ((type == LotteryType.Hero_CoinLottery) || (type == LotteryType.Treasure_CoinLottery))
        {
            //1. 有免费次数优先 特殊规则：瓶子数量=免费次数时优先用免费，为0不用道具。
            if (data.FreeTime > 0 && data.NextTime <= 0)
            {
                return 0;
            }
            //2. 检查道具
            long itemId = data.GetItemID();
            if (itemId != 0)
            {
                int haveItemNum = BagManager.Inst.GetItemDataCountBySid(itemId);
                if (haveItemNum > 0)
                {
                    return 1;
                }
            }
            return times == 10 ? data.GetTenTimesCost() : data.GetOnceCost();
        }
        else if ((type == LotteryType.Hero_GoldLottery) || 
                 (type == LotteryType.Treasure_GoldLottery) || 
                 (type == LotteryType.Hero_GoldLottery_High))
        {
            if (times == 10)    // 10次只能用金币
            {
                return data.GetTenTimesCost();
            }

            //1. 有免费次数优先 特殊规则：瓶子数量=免费次数时优先用免费，为0不用道具。
            if (data.IsFreeState())
            {
                return 0;
            }

            //2. 检查道具
            long itemId = data.GetItemID();
            if (itemId != 0)
            {
                int haveItemNum = BagManager.Inst.GetItemDataCountBySid(itemId);
                if (haveItemNum > 0)
                {
                    return 1;
                }
            }

            return data.GetOnceCost();
        }

        return 0;
    }


    private bool CheckLotteryCostEnough(LotteryType type, LotteryCost costType, int buyTimes, bool isTips = true)
    {
        //检查卡的背包位置是否充足
        if ((type == LotteryType.Hero_CoinLottery) || 
            (type == LotteryType.Hero_GoldLottery) ||
            (type == LotteryType.Hero_GoldLottery_High))
        {
            // Only hero lotteries check card bag space. For example, 95 cards held with a capacity
            // of 100 and 10 draws gives 105 > 100, which is rejected. Treasure lotteries skip this
            // check.
            Bag bag = BagManager.Inst.GetBag(ItemBagType.card);
            int itemSize = bag.GetBagSize();
            int cardMaxSize = BagManager.Inst.getBagMaxCapacity(ItemBagType.card);
            if (itemSize + buyTimes > cardMaxSize)
            {
                if (isTips)
                {
                    PopViewManager.Instance.ShowPopView(Lang.get("WineShop_BagItemLimit"));
                }
                return false;
            }
        }

        // 检查抽取次数
        LotteryData lotteryData = GetData(type);
        // The cost amount is computed once from current state and reused by the coin and gold
        // checks below.
        int costNum = GetLotteryCostCount(type, buyTimes);

        //检查经费
        if ((type == LotteryType.Hero_CoinLottery) || (type == LotteryType.Treasure_CoinLottery))
        {
            // A free coin draw passes without any money check.
            if (costType == LotteryCost.FreeTime)   // 免费抽取
            {
                return true;
            }
            else if (costType == LotteryCost.Item)  // 道具抽取
            {
                long itemId = lotteryData.GetItemID();
                int haveItemNum = BagManager.Inst.GetItemDataCountBySid(itemId);
                if (haveItemNum > 0)
                {
                    return true;
                }
            }
            else if (costType == LotteryCost.Coin)
            {
                // Coin lotteries are paid in Res_Money.
                if (PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, costNum))
                {
                    return true;
                }
                else
                {
                    if (isTips)
                    {
                        PopViewManager.Instance.ShowPopView(Lang.get("Tips_CoinNotEnough"));
                    }
                    return false;
                }
            }
        }
        else if ((type == LotteryType.Hero_GoldLottery) || 
                 (type == LotteryType.Treasure_GoldLottery) || 
                 (type == LotteryType.Hero_GoldLottery_High))
        {
            // Ten gold draws are checked against Res_Rmb for the ten-draw price before the cost
            // kind is considered.
            if (buyTimes == 10)                     // 10次抽取只能使用金币
            {
                if (PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, costNum))
                {
                    return true;
                }
                else
                {
                    if (isTips)
                    {
                        GameUtils.ShowNoEnoughRmb();
                    }
                    return false;
                }
            }

            if (costType == LotteryCost.FreeTime)   // 免费抽取
            {
                return true;
            }
            else if (costType == LotteryCost.Item)  // 道具抽取
            {
                long itemId = lotteryData.GetItemID();
                if (itemId != 0)
                {
                    int haveItemNum = BagManager.Inst.GetItemDataCountBySid(itemId);
                    if (haveItemNum > 0)
                    {
                        return true;
                    }
                }
            }
            else if (costType == LotteryCost.Gold)
            {
                if (PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, costNum))
                {
                    return true;
                }
                else
                {
                    if (isTips)
                    {
                        GameUtils.ShowNoEnoughRmb();
                    }
                    return false;
                }
            }
        }
        // Reached by an Item kind with no items left, a None kind, or a type outside both groups.
        // In each of these cases no tip is shown.
        return false;
    }
    

    /// <summary>
    /// 最后扣费
    /// </summary>
    /// <param name="cost"></param>
    /// <param name="times"></param>
    void UseLotteryCost(LotteryType type, LotteryCost cost, int times)
    {
        // Runs only after the server confirms the draw. It charges locally with the amount that
        // GetLotteryCostCount derives from the updated entry.
        LotteryData lotteryData = GetData(type);
        int costNum = GetLotteryCostCount(type, times);
        if ((type == LotteryType.Hero_CoinLottery) || (type == LotteryType.Treasure_CoinLottery))
        {
            if (cost == LotteryCost.FreeTime)       // 免费抽取
            {
                return;
            }
            else if (cost == LotteryCost.Item)      // 道具抽取
            {
                long itemId = lotteryData.GetItemID();
                if (itemId != 0)
                {
                    int haveItemNum = BagManager.Inst.GetItemDataCountBySid(itemId);
                    if (haveItemNum > 0)
                    {
                        BagManager.Inst.RemoveItemData(itemId, costNum, true);
                        return;
                    }
                }
            }
            else if (cost == LotteryCost.Coin)
            {
                PlayerModel.Inst.UseCoinResource(ResType.Res_Money, costNum);
                return;
            }
        }
        else if ((type == LotteryType.Hero_GoldLottery) || 
                 (type == LotteryType.Treasure_GoldLottery) || 
                 (type == LotteryType.Hero_GoldLottery_High))
        {
            if (times == 10)                        // 10次一抽
            {
                // Ten gold draws charge the ten-draw price directly, whatever cost kind was
                // passed.
                PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, lotteryData.GetTenTimesCost());
                return;
            }

            if (cost == LotteryCost.FreeTime)       // 免费抽取
            {
                return;
            }
            else if (cost == LotteryCost.Item)      // 道具抽取
            {
                long itemId = lotteryData.GetItemID();
                if (itemId != 0)
                {
                    int haveItemNum = BagManager.Inst.GetItemDataCountBySid(itemId);
                    if (haveItemNum > 0)
                    {
                        // The count comes from GetLotteryCostCount, which yields 1 while the entry
                        // is not free and the bag still holds the item.
                        BagManager.Inst.RemoveItemData(itemId, costNum, true);
                        return;
                    }
                }
            }
            else if (cost == LotteryCost.Gold)      // 金币抽取
            {
                PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, costNum);
                return;
            }
        }
    }


    /// <summary>
    /// 检查是否可以开启限时抽奖
    /// 1. 卡背包尺寸， 不为空的情况下，不能动
    /// 2. 卡收集
    /// 3. 道具收集
    /// 4. vip达到条件
    /// 5. 当天抽取次数是否已经完成
    /// </summary>
    /// <param name="times"></param>
    /// <param name="isTips"></param>
    /// <returns></returns>
    public bool CheckEnableLottery_TimeLimit(int times, bool isTips = true)
    {
        // 检查抽取次数
        LotteryData lotteryData = GetData(LotteryType.TimeLimitLottery);
        // Applies the same rule as CheckEnableLottery, where a max of 0 means unlimited. GetData
        // must find a time-limit entry, because the result is used without a null check.
        if (lotteryData.GetMaxTime() > 0 &&     // 抽取限制不小于0，当时为0，标示随便抽
            lotteryData.TodayTime >= lotteryData.GetMaxTime())
        {
            if (isTips)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("WineShop_LotteryTimeLimit"), 0.5f, 0, false);
            }
            return false;
        }
        return CheckLotteryCostEnough_TimeLimit(times, isTips);
    }


    /// <summary>
    /// 限时抽奖发包
    /// </summary>
    /// <param name="times"></param>
    /// <param name="back"></param>
    public void SendLottery_TimeLimit(int times, CallBack<bool> back)
    {
        LotteryData lotteryData = GetData(LotteryType.TimeLimitLottery);
        long sid = GetSid(LotteryType.TimeLimitLottery);

        // The option index depends on times and is computed before the check. The same index later
        // selects which cost list is charged.
        int index = lotteryData.GetTimeLimitItemIndex(times);

        // 抽取前检查
        if (!CheckEnableLottery_TimeLimit(times))
        {
            // Shown in addition to any tip from the check itself, since isTips defaults to true.
            // The callback is not invoked on this path.
            PopViewManager.Instance.ShowFloatView(Lang.get("Technology_Tip2"), 0.5f, 0, false);
            return;            
        }

        GameNetBase.getNet<LotteryNet>().SendLottery(
            (int)sid, 
            index,
            obj=>
            {
                ErlArray arr = obj as ErlArray;
                if (obj != null)
                {
                    // Unlike SendLotteryInner, state is updated and costs are charged before the
                    // caller's callback runs.
                    OnReceiveLottery_TimeLimit(arr, index, times);
                    
                    if (null != back)
                    {
                        back(true);
                    }
                }
                else
                {
                    if (null != back)
                    {
                        back(false);
                    }
                }
            }
        );
    }

    /// <summary>
    /// 实际抽取到的数据
    /// </summary>
    /// <param name="array"></param>
    void OnReceiveLottery_TimeLimit(ErlArray arr, int index, int times)
    {
        // Awards are not split into single copies here, unlike OnReceiveLottery.
        List<AwardData> ret = PlayerModel.Inst.ParseAward(arr, 2);
        Checkitemdataforlist(LotteryType.TimeLimitLottery,ret);
        LotteryData data = GetData(LotteryType.TimeLimitLottery);
        data.LotteryFinish(times);  // 先改变条件状态

        UseLotteryCost_TimeLimit(index);  // 再扣费

        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.WineShopView_GetHero, ret, LotteryType.TimeLimitLottery);
    }

    /// <summary>
    /// 检查限时抽奖抽取费用是否足够
    /// 依次检查 卡位大小，消耗数组
    /// </summary>
    /// <param name="buyTimes"></param>
    /// <param name="isTips"></param>
    /// <returns></returns>
    private bool CheckLotteryCostEnough_TimeLimit(int buyTimes, bool isTips = true)
    {
        //检查 卡的背包位置是否充足
        Bag bag = BagManager.Inst.GetBag(ItemBagType.card);
        int itemSize = bag.GetBagSize();
        int cardMaxSize = BagManager.Inst.getBagMaxCapacity(ItemBagType.card);
        // Applies the same capacity rule as the hero lotteries, and it is always checked for this
        // lottery.
        if (itemSize + buyTimes > cardMaxSize)
        {
            if (isTips)
            {
                PopViewManager.Instance.ShowPopView(Lang.get("WineShop_BagItemLimit"));
            }
            return false;
        }   

        // 检查其他消耗
        LotteryData lotteryData = GetData(LotteryType.TimeLimitLottery);
        // All non-space cost checks are delegated to the entry for the chosen number of draws.
        return lotteryData.CheckTimeLimitItemEnough(buyTimes);
    }

    /// <summary>
    /// 最后扣费
    /// </summary>
    /// <param name="index"></param>
    void UseLotteryCost_TimeLimit(int index)
    {
        LotteryData data = GetData(LotteryType.TimeLimitLottery);
        // Each entry in the cost list is charged by its object type. Props are removed from the
        // bag, currencies are spent, and any other type is ignored.
        List<AwardData> ret = data.GetTimeLimitCost(index);

        if (null != ret)
        {
            for (int i = 0; i < ret.Count; ++i)
            {
                ObjectType type = GameUtils.GetTypeWithAwardType(ret[i].type);
                int num = ret[i].num;
                if (type == ObjectType.Prop)
                {
                    BagManager.Inst.RemoveItemData(ret[i].sid, num, true);
                }
                else if (type == ObjectType.Currency)
                {
                    // For currency costs, the award sid holds the ResType value.
                    PlayerModel.Inst.UseCoinResource((ResType)((int)ret[i].sid), num);
                }
            }

            return;
        }
        Log.Error("UseLotteryCost_TimeLimit Error");
    }

    /// <summary>
    /// 请求抽奖信息
    /// </summary>
    public void SendGetLotteryInfo()
    {
        // Also triggered at day change by OnRecieveAcrossDay.
        GameNetBase.getNet<LotteryNet>().SendGetLotteryInfo(null);
    }


    /// <summary>
    /// 接受抽奖信息
    /// </summary>
    /// <param name="array"></param>
    public void OnReceiveLotteryInfo(ErlArray array)
    {
        // Each element is a row holding a config id and five integers. The config's type selects
        // the entry, and fields 1 to 5 pass to UpdateData in order. Rows with an unknown config
        // id, or whose type has no entry, are skipped. One refresh event follows all rows.
        int n = array.Value.Length;
        ErlArray data = null;
        for (int i = 0; i < n; i++)
        {
            data = array.Value[i] as ErlArray;
            long id = GameUtils.Str2Long(data.Value[0].getValueString());
            LotteryConfig config = ConfigManager.Instance.GetConfigFromDic<LotteryConfig>(id);
            if (config != null)
            {
                LotteryType type = (LotteryType)config.type;
                int lastTime = GameUtils.Str2Int(data.Value[1].getValueString());
                int timeTimes = GameUtils.Str2Int(data.Value[2].getValueString());
                int timesTimesTen = GameUtils.Str2Int(data.Value[3].getValueString());
                int timeTimesTenToVip = GameUtils.Str2Int(data.Value[4].getValueString());
                int timesTimesTenToVipCountInCurDay = GameUtils.Str2Int(data.Value[5].getValueString());
                LotteryData lotteryData = GetData(type);
                if (lotteryData != null)
                {
                    lotteryData.UpdateData(lastTime, timeTimes, timesTimesTen, timeTimesTenToVip,
                        timesTimesTenToVipCountInCurDay);
                }
            }
        }
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.WineShopView_Refresh);
    }

    void OnTimer()
    {
        // Called every second by the timer set in Init to advance each entry's free-draw
        // countdown.
        for (int i = 0; i < m_DataDic.Count; i++)
        {
            m_DataDic[i].UpdateFreeTime();
        }
    }

    public bool IsFreeState()
    {
        for (int i = 0; i < m_DataDic.Count; i++)
        {
            // Only Hero_GoldLottery entries count. The result is true if any of them is in its
            // free state.
            if ((m_DataDic[i].Type == LotteryType.Hero_GoldLottery) && 
                (m_DataDic[i].IsFreeState()))
            {
                return true;
            }
        }
        return false;
    }

    // 活动是否开启
    public bool IsOpenActivity()
    {
        // When the activity is open but its details are not cached, a fetch starts and this call
        // returns false. Once the details arrive with State 1, WineShop_ActivityUpdate is
        // dispatched so listeners can ask again. With cached details, the result is true only when
        // State is 1 and the VIP level reaches the watch limit.
        if (ActivityModel.Inst.IsActivityOpen("active_sworn_brothers"))
        {
            ActivityDataVipLimitLottery activityData = ActivityModel.Inst.GetActivityByScriptName("active_sworn_brothers") as ActivityDataVipLimitLottery;
            if (null == activityData)
            {
                ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet("active_sworn_brothers", () => 
                {
                    activityData = ActivityModel.Inst.GetActivityByScriptName("active_sworn_brothers") as ActivityDataVipLimitLottery;
                    if (null != activityData && activityData.State == 1)
                    {
                        Main.Inst.GlobalEvent.DispatchEvent(eName.WineShop_ActivityUpdate);
                    }
                });
            }
            else if (activityData.State == 1 && PlayerModel.Inst.VipLv >= activityData.m_nVipLimit_Watch)
            {
                return true;    
            }
        }
        return false;
    }

    public void UpdateWineShopActivity()
    {
        if (ActivityModel.Inst.IsActivityOpen("active_sworn_brothers"))
        {
            ActivityDataVipLimitLottery activityData = ActivityModel.Inst.GetActivityByScriptName("active_sworn_brothers") as ActivityDataVipLimitLottery;
            if (null != activityData && activityData.State == 1)
            {
                // Schedules one timer for the seconds left until start plus duration. For example,
                // start 1000, duration 600 and now 1300 give a timer that fires in 300. When the
                // end has passed, nothing is scheduled.
                long nowTime = TimeKit.GetNowUnixTime();
                long actEndTime = activityData.startTime + activityData.durationTime;
                if (actEndTime > nowTime)
                {
                    TimerManager.AddTimer(actEndTime - nowTime, () => 
                            {
                        Main.Inst.GlobalEvent.DispatchEvent(eName.WineShop_ActivityUpdate); 
                            }, true);
                }
            }
        }
    }

    public bool IsGoldLotteryFreeState()
    {
        for (int i = 0; i < m_DataDic.Count; i++)
        {
            // Applies the same test as IsFreeState: true when any Hero_GoldLottery entry is in its
            // free state.
            if ((m_DataDic[i].Type == LotteryType.Hero_GoldLottery) && 
                (m_DataDic[i].IsFreeState()))
            {
                return true;
            }
        }
        return false;
    }

    #region get

    /// <summary>
    /// Returns the first entry of that type, or null. Several callers in this class use the result
    /// without checking for null.
    /// </summary>
    public LotteryData GetData(LotteryType type)
    {
        for (int i = 0; i < m_DataDic.Count; i++)
        {
            if (m_DataDic[i].Type == type)
            {
                return m_DataDic[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Looks entries up by sid instead of type, with the same first-match rule.
    /// </summary>
    LotteryData GetData(long sid)
    {
        for (int i = 0; i < m_DataDic.Count; i++)
        {
            if (m_DataDic[i].Sid == sid)
            {
                return m_DataDic[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 获取抽卡需要花费的数量
    /// </summary>
    /// <param name="type"></param>
    /// <param name="times"></param>
    /// <returns></returns>
    public int GetLotteryCostNum(LotteryType type, int times)
    {
        int costNum = 0;

        var data = GetData(type);
        if (data != null)
        {
            // Returns the single price when times is 1 and the ten-draw price for any other count.
            // It ignores free draws and items, and returns 0 when no entry exists.
            if (times == 1)
            {
                costNum = data.GetOnceCost();
            }
            else
            {
                costNum = data.GetTenTimesCost();
            }
        }
        
        return costNum;
    }

    /// <summary>
    /// 获取抽卡一开始设定值
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public int GetLotteryCostNum_Origin(LotteryType type)
    {
        int costNum = 0;
        
        var data = GetData(type);
        if (data != null)
        {
            // Returns the entry's original ten-draw price, or 0 when the type has no entry.
            costNum = data.GetTenTimesCost_Origin();
        }
        return costNum;
    }

    /// <summary>
    /// 获取使用限制
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public int GetVipUseLimit(LotteryType type)
    {
        int vipLimit = 0;
        var data = GetData(type);
        if (data != null)
        {
            // The use and check VIP limits are read separately from the entry, and each defaults
            // to 0 for a missing type.
            vipLimit = data.GetVipLimit();
        }
        return vipLimit;
    }
    
    /// <summary>
    /// 获取检查限制
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public int GetVipCheckLimit(LotteryType type)
    {
        int vipCheckLimit = 0;
        var data = GetData(type);
        if (data != null)
        {
            vipCheckLimit = data.GetVipLimit_Check();
        }
        return vipCheckLimit;
    }

    public int GetGoldLotteryGetAwardRemainTimes()
    {
        // Counts draws left until the next multiple of the configured interval. With an interval
        // of 10, a sum of 23 gives 10 - 3 = 7, and a sum of 0 or 20 gives 10. An interval of 0
        // with a nonzero sum throws DivideByZeroException.
        int num = GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.Lottery_GoldLotteryAwardInternal));
        LotteryData data = GetData(LotteryType.Hero_GoldLottery);
        int sum = data.SumTime;
        if (sum == 0)
        {
            return num;
        }
        int mod = sum%num;
        return num-mod;
    }

    public int GetGoldLotteryGetAwardRemainTimes_HighQuality()
    {
        // Uses the same interval math as above, applied to the high-quality gold lottery's total.
        int num = GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.Lottery_GoldLotteryAwardInternal));
        LotteryData data = GetData(LotteryType.Hero_GoldLottery_High);
        int sum = data.SumTime;
        if (sum == 0)
        {
            return num;
        }
        int mod = sum % num;
        return num - mod;
    }

    /// <summary>
    /// 通过类型获得10连抽的数量
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public int GetLotteryTime_TenTimes(LotteryType type)
    {
        LotteryData lotteryData = GetData(type);
        if (lotteryData != null)
        {
            // A missing entry logs a warning and yields 0.
            return lotteryData.SumTime_TenTimes;  
        }
        else
        {
            Log.Warning("LotteryData Is Not Exist , lotteryType: " + type);
        }
        return 0;
    }

    long GetSid(LotteryType type)
    {
        for (int i = 0; i < m_DataDic.Count; i++)
        {
            if (m_DataDic[i].Type == type)
            {
                // A missing type yields 0, which SendLotteryInner logs as an error.
                return m_DataDic[i].Sid;
            }
        }
        return 0;
    }

    public int GetFreeTime(LotteryType type)
    {
        LotteryData data  =GetData(type);
        if (data != null)
        {
            return data.FreeTime;
        }
        return 0;
    }

    public int GetRemainTime(LotteryType type)
    {
        LotteryData data = GetData(type);
        if (data != null)
        {
            // With an unlimited max of 0 this goes negative. For example, 3 draws today gives -3.
            return data.GetMaxTime()-data.TodayTime;
        }
        return 0;
    }

    public int GetMaxTime(LotteryType type)
    {
        LotteryData data = GetData(type);
        if (data != null)
        {
            return data.GetMaxTime();
        }
        return 0;
    }

    public int GetGiftSid(LotteryType type)
    {
        LotteryData data = GetData(type);
        if (data != null)
        {
            // Checkitemdataforlist compares this value with item sids in a draw result.
            return data.GetGiftId();
        }
        return 0;
    }

    /// <summary>
    /// 需要倒计时到0的时间,显示'免费'
    /// </summary>
    public int GetNextTime(LotteryType type)
    {
        LotteryData data = GetData(type);
        if (data != null)
        {
            // GetLotteryCost treats a value at or below 0 as ready for a coin lottery's free draw.
            return data.NextTime;
        }
        return 0;
    }

    /// <summary>
    /// 显示数量
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public int GetSummonItemNum(LotteryType type)
    {
        // Counts the entry's configured item in the bag. It returns 0 when the entry is missing or
        // has no item id.
        LotteryData data = GetData(type);
        if ((data != null)&&(data.GetItemID()!=0))
        {
            return BagManager.Inst.GetItemDataCountBySid(data.GetItemID());
        }
        return 0;
    }

    #endregion

    #region 武将特效

    public bool IfNeedShowFeature(int quality)
    {
        // Qualities of 3 and above get the feature effect.
        if (quality >= 3)
        {
            return true;
        }
        return false;
    }

    public string GetEffectPath(int quality)
    {
        string effectPath = "";
        // Only qualities 3, 4 and 5 map to a path. Any other value returns an empty string,
        // including qualities above 5 that IfNeedShowFeature still accepts.
        if (quality.Equals(3))
        {
            effectPath = "Effect/Ui_effect/jiusi_effect/jiusigzise_effect";
        }
        else if (quality.Equals(5))
        {
            effectPath = "Effect/Ui_effect/jiusi_effect/jiusigzihong_effect";
        }
        else if (quality.Equals(4))
        {
            effectPath = "Effect/Ui_effect/jiusi_effect/jiusigzicheng_effect";
        }
        return effectPath;
    }

    public string GetLoopEffectPath(int quality)
    {
        string effectPath = "";
        // Uses the same quality mapping as GetEffectPath, for the looping variants of the effects.
        if (quality.Equals(3))
        {
            effectPath = "Effect/Ui_effect/jiusi_effect/jiusigzise_1_effect";
        }
        else if (quality.Equals(5))
        {
            effectPath = "Effect/Ui_effect/jiusi_effect/jiusigzihong_1_effect";
        }
        else if (quality.Equals(4))
        {
            effectPath = "Effect/Ui_effect/jiusi_effect/jiusigzicheng_1_effect";
        }
        return effectPath;
    }
    #endregion
}
