/*
 * Holds the client-side state of one lottery pool. It is either a config-backed pool loaded from
 * LotteryConfig by sid, or a time-limited pool whose cooldown, free-draw cap and per-position
 * costs are parsed from a server ErlArray. UpdateData sets the counters from the server,
 * LotteryFinish advances them after a draw, and UpdateFreeTime counts the free-draw cooldown down,
 * dispatching WineShopFreeEvent when a free draw opens. The getters branch on m_Type.
 * Hero_GoldLottery_High takes costs and VIP limits from the active_sworn_brothers activity, other
 * config types read LotteryConfig, and TimeLimitLottery returns 0 or uses the parsed item list.
 */
using System;
using System.Collections.Generic;
using SystemFramework.Utils;
using UnityEngine;
using SDK;
using YoukiaCore;

public class LotteryData
{
    /// <summary>
    /// One parsed entry of the time-limited item list. m_nIndex is its zero-based position, while
    /// GetTimeLimitCost and GetTimeLimitScore address entries one-based.
    /// </summary>
    private class LotteryItem
    {
        public int m_nIndex;
        public int m_nTime;
        public List<AwardData> m_nCost;
        public int m_nScore;
    }

    private long m_nSid;
    /// <summary>
    /// Assigned only by the sid constructor, so pools built from an ErlArray have no config.
    /// UpdateSid changes m_nSid without reloading this.
    /// </summary>
    private LotteryConfig m_BaseData;
    public long Sid
    {
        get
        {
            return m_nSid;
        }
    }

    private LotteryType m_Type;
    public LotteryType Type
    {
        get
        {
            return m_Type;
        }
    }

    /// <summary>
    /// Filled only by UpdateTimeLimitData, in server order. CheckTimeLimitItemEnough reads list
    /// position 1 for single draws, and position 3 (when it has a cost) or position 2 for other
    /// draw counts.
    /// </summary>
    private List<LotteryItem> m_nItems = new List<LotteryItem>();

    private int m_nTodayTime;
    public int TodayTime
    {
        get
        {
            return m_nTodayTime;
        }
    }

    private int m_nFreeTime;
    public int FreeTime
    {
        get
        {
            return m_nFreeTime;
        }
    }

    /// <summary>
    /// Remaining cooldown before the next free draw, counted in UpdateFreeTime calls. A free draw
    /// is available only while this is 0 or less and m_nFreeTime is positive.
    /// </summary>
    private int m_nNextTime;
    public int NextTime
    {
        get
        {
            return m_nNextTime;
        }
    }

    private int m_nSumTime;
    public int SumTime
    {
        get
        {
            return m_nSumTime;
        }
    }

    private int m_nSumTime_TenTimes;
    public int SumTime_TenTimes
    {
        get
        {
            return m_nSumTime_TenTimes;
        }
    }

    private int m_nGiftId;
    public int GiftId
    {
        get
        {
            return m_nGiftId;
        }
    }
    /// <summary>
    /// Free-draw cap and cooldown for TimeLimitLottery pools, used in place of
    /// LotteryConfig.freeTime and cd.
    /// </summary>
    private int m_nMaxFreeTime;
    private int m_nColdTime;

    public LotteryData(long sid)
    {
        m_nSid = sid;
        // Assumes a config exists for sid, because the next lines read from the result directly.
        m_BaseData = ConfigManager.Instance.GetConfigFromDic<LotteryConfig>(m_nSid);
        m_Type = (LotteryType)m_BaseData.type;
        m_nGiftId = m_BaseData.giftId;
    }

    /// <summary>
    /// Builds a time-limited pool without any LotteryConfig; the type is fixed here and all data
    /// comes from the server array.
    /// </summary>
    public LotteryData(long sid, ErlArray array)
    {
        m_nSid = sid;
        m_Type = LotteryType.TimeLimitLottery;
        UpdateTimeLimitData(array);
    }

    public void UpdateSid(long sid)
    {
        m_nSid = sid;
    }

    public void UpdateGiftSid(int sid)
    {
        m_nGiftId = sid;
    }

    /// <summary>
    /// Expects Value[1] as the free-draw cap, Value[2] as the cooldown and Value[3] as a list of
    /// [time, costs, score] entries; Value[0] is not read. Clearing first makes a repeated update
    /// replace the list rather than append to it.
    /// </summary>
    public void UpdateTimeLimitData(ErlArray array)
    {
        m_nItems.Clear();

        m_nMaxFreeTime = GameUtils.Str2Int(array.Value[1].getValueString());
        m_nColdTime = GameUtils.Str2Int(array.Value[2].getValueString());

        ErlArray items = array.Value[3] as ErlArray;
        for (int i = 0; i < items.Value.Length; i++)
        {
            ErlArray _Item = items.Value[i] as ErlArray;
            // Zero-based, so the entry parsed at i is what GetTimeLimitCost(i + 1) returns.
            int idx = i;
            int time = GameUtils.Str2Int(_Item.Value[0].getValueString());
            ErlArray _Costs = _Item.Value[1] as ErlArray;
            List<AwardData> cost = PlayerModel.Inst.ParseAward(_Costs);
            int score = GameUtils.Str2Int(_Item.Value[2].getValueString());
            var item = new LotteryItem()
            {
                m_nIndex = idx,
                m_nTime = time,
                m_nCost = cost,
                m_nScore = score
            };
            m_nItems.Add(item);
        }
    }

    /// <summary>
    /// Overwrites every counter with server values, discarding local changes made by LotteryFinish
    /// or UpdateFreeTime.
    /// </summary>
    public void UpdateData(int todayTime, int freeTime, int nextTime, int sumTime, int sumTime_TenTime)
    {
        m_nTodayTime = todayTime;
        m_nFreeTime = freeTime;
        m_nNextTime = nextTime;
        m_nSumTime = sumTime;
        m_nSumTime_TenTimes = sumTime_TenTime;
    }

    /// <summary>
    /// Example: with m_nFreeTime 2, m_nNextTime 0 and lotteryTime 1, free time drops to 1, the
    /// event fires and the cooldown restarts. A 10-draw never consumes a free draw, but it
    /// increments m_nSumTime_TenTimes and adds 10 to m_nSumTime.
    /// </summary>
    public void LotteryFinish(int lotteryTime)
    {
        m_nTodayTime += lotteryTime;
        if (m_nFreeTime > 0 && m_nNextTime <= 0 && lotteryTime == 1)
        {
            m_nFreeTime--;

            Main.Inst.GlobalEvent.DispatchEvent(eName.WineShopFreeEvent);

            // Restarts the cooldown from the config cd, or from the server cooldown for
            // time-limited pools.
            if (m_nNextTime <= 0)
            {
                if (m_Type != LotteryType.TimeLimitLottery)
                    m_nNextTime = this.m_BaseData.cd;
                else
                    m_nNextTime = m_nColdTime;
            }
        }

        if (lotteryTime == 10)
        {
            m_nSumTime_TenTimes += 1;
        }
        m_nSumTime += lotteryTime;
    }

    /// <summary>
    /// While m_nNextTime is positive, each call lowers it by one and fires the event only on the
    /// call that brings it to 0. A cooldown already at 0 or below is left unchanged.
    /// </summary>
    public void UpdateFreeTime()
    {
        if (m_nNextTime > 0)
        {
            m_nNextTime--;

            if (m_nNextTime == 0)
            {
                Main.Inst.GlobalEvent.DispatchEvent(eName.WineShopFreeEvent);
            }
        }
    }

    public bool IsFreeState()
    {
        if (m_nFreeTime > 0 && m_nNextTime <= 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// With timePara {a, b, c}, the limit grows by c every b player levels. For a = 10, b = 5 and c
    /// = 2 at level 23, integer division gives 10 + (23 / 5) * 2 = 18. Without a three-element
    /// timePara it falls back to timeLimit, and time-limited pools get 0.
    /// </summary>
    public int GetMaxTime()
    {
        if (m_Type != LotteryType.TimeLimitLottery)
        {
            if (m_BaseData.timePara != null && m_BaseData.timePara.Length == 3)
            {
                int a = m_BaseData.timePara[0];
                int b = m_BaseData.timePara[1];
                int c = m_BaseData.timePara[2];

                int time = a + (PlayerModel.Inst.Lv / b) * c;
                return time;
            }
            return m_BaseData.timeLimit;
        }
        return 0;
    }

    public int GetGiftId()
    {
        return m_nGiftId;
    }

    public int GetMaxFreeTime()
    {
        if (m_Type != LotteryType.TimeLimitLottery)
        {//抽奖
            return m_BaseData.freeTime;
        }
        else //消耗道具抽奖
        {
            return m_nMaxFreeTime;
        }
    }

    /// <summary>
    /// 5星2选1领取的权限
    /// </summary>
    /// <returns></returns>
    public int GetVipLimit()
    {
        if (m_Type == LotteryType.Hero_GoldLottery_High)
        {
            // The as-cast yields null when the activity is absent or of another type, and the
            // getter then returns 0.
            ActivityDataVipLimitLottery data = ActivityModel.Inst.GetActivityByScriptName("active_sworn_brothers") as ActivityDataVipLimitLottery;

            if (data != null)
            {
                return data.m_nVipLimit_Use;
            }
            else
            {
                return 0;
            }
        }
        else if (m_Type != LotteryType.TimeLimitLottery)
        {//抽奖
            return m_BaseData.vipLimit;
        }
        else  //消耗道具抽奖
        {
            return 0;
        }
        
    }
    /// <summary>
    /// 5星2选1查看的权限
    /// </summary>
    /// <returns></returns>
    public int GetVipLimit_Check()
    {
        if (m_Type == LotteryType.Hero_GoldLottery_High)
        {
            ActivityDataVipLimitLottery data = ActivityModel.Inst.GetActivityByScriptName("active_sworn_brothers") as ActivityDataVipLimitLottery;

            if (data != null)
            {
                return data.m_nVipLimit_Watch;
            }
            else
            {
                return 0;
            }
        }
        else if (m_Type != LotteryType.TimeLimitLottery)
        {//抽奖
            return m_BaseData.vipLvCheck;
        }
        else //消耗道具抽奖
        {
            return 0;
        }
    }

    /// <summary>
    /// Hero_GoldLottery_High is tested first, so it returns 0 even though its type came from a
    /// LotteryConfig.
    /// </summary>
    public long GetItemID()
    {
        if (m_Type == LotteryType.Hero_GoldLottery_High)
        {
            return 0;
        }
        
        if (m_Type != LotteryType.TimeLimitLottery)
        {
            return m_BaseData.itemId;
        }
        else //消耗道具抽奖
        {
            return 0;
        }
    }
    public int GetOnceCost()
    {
        if (m_Type == LotteryType.Hero_GoldLottery_High)
        {
            ActivityDataVipLimitLottery data = ActivityModel.Inst.GetActivityByScriptName("active_sworn_brothers") as ActivityDataVipLimitLottery;

            if (data != null)
            {
                return data.m_nLotteryOnceCost;
            }
            else
            {
                return 0;
            }
        }
        
        
        if (m_Type != LotteryType.TimeLimitLottery)
        {//抽奖
            return m_BaseData.onceCost;
        }
        else//消耗道具抽奖
        {
            return 0;
        }
    }

    public int GetTenTimesCost()
    {
        if (m_Type == LotteryType.Hero_GoldLottery_High)
        {
            ActivityDataVipLimitLottery data = ActivityModel.Inst.GetActivityByScriptName("active_sworn_brothers") as ActivityDataVipLimitLottery;

            if (data != null)
            {
                return data.m_nLotteryTenTimesCost;
            }
            else
            {
                return 0;
            }
        }

        if (m_Type != LotteryType.TimeLimitLottery)
        {//抽奖
            return m_BaseData.tenCost;
        }
        else//消耗道具抽奖
        {
            return 0;
        }
    }

    /// <summary>
    /// Unlike the other cost getters, Hero_GoldLottery_High has no special case here and reads
    /// tenOriginal from the config.
    /// </summary>
    public int GetTenTimesCost_Origin()
    {
        if (m_Type != LotteryType.TimeLimitLottery)
        {//抽奖
            return m_BaseData.tenOriginal;
        }
        else//消耗道具抽奖
        {
            return 0;
        }
    }
    public int GetTimeLimit()
    {
        if (m_Type == LotteryType.Hero_GoldLottery_High)
        {
            return 0;
        }

        if (m_Type != LotteryType.TimeLimitLottery)
        {
            return m_BaseData.timeLimit;
        }
        else //消耗道具抽奖
        {
            return 0;
        }
    }

    /// <summary>
    /// index is one-based: 1 returns the first parsed entry, and an index above Count returns null.
    /// </summary>
    public List<AwardData> GetTimeLimitCost(int index)
    {
        if (m_nItems.Count >= index)
        {
            return m_nItems[index - 1].m_nCost;
        }
        return null;
    }

    /// <summary>
    /// Same one-based lookup as GetTimeLimitCost, returning 0 for an index above Count.
    /// </summary>
    public int GetTimeLimitScore(int index)
    {
        if (m_nItems.Count >= index)
        {
            return m_nItems[index - 1].m_nScore;
        }
        return 0;
    }

    /// <summary>
    /// For a single draw, a pending free draw counts as enough; otherwise list position 1 must be
    /// affordable. For other counts it succeeds if position 3 (when present with a cost) or
    /// position 2 is affordable. It needs at least two parsed entries for single draws and three
    /// for other counts. Non-time-limited pools return false.
    /// </summary>
    public bool CheckTimeLimitItemEnough(int time)
    {
        bool _Ret = true;
        if (m_Type == LotteryType.TimeLimitLottery)
        {
            if (time == 1)
            {
                if (m_nNextTime <= 0 && m_nFreeTime > 0)
                {
                    return true;
                }
                var item = m_nItems[1];
                return this.CheckItemEnoughBySpecItemCost(item);
            }
            else
            {
                _Ret = false;
                if (m_nItems.Count > 3 && m_nItems[3].m_nCost.Count > 0)
                {
                    _Ret |= this.CheckItemEnoughBySpecItemCost(m_nItems[3]);
                }
                _Ret |= this.CheckItemEnoughBySpecItemCost(m_nItems[2]);
                return _Ret;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the one-based index for the draw: 1 for a free single draw, 2 for a paid one, 4 when
    /// list position 3 has a cost, otherwise 3, and 0 for other pool types.
    /// </summary>
    public int GetTimeLimitItemIndex(int time)
    {
        if (m_Type == LotteryType.TimeLimitLottery)
        {
            if (time == 1)
            {
                if (m_nFreeTime > 0 && m_nNextTime <= 0)
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }
            else
            {
                if (m_nItems.Count > 3 && m_nItems[3].m_nCost.Count > 0)
                {
                    return 4;
                }
                return 3;
            }
        }
        return 0;
    }

    /// <summary>
    /// An empty cost list counts as not enough. Props are checked against the bag and coins against
    /// player currency, while other object types are not checked and pass.
    /// </summary>
    private bool CheckItemEnoughBySpecItemCost(LotteryData.LotteryItem item)
    {
        if (item.m_nCost.Count == 0)
        {
            return false;
        }

        for (int i = 0; i < item.m_nCost.Count; i++)
        {
            ObjectType _CostType = GameUtils.GetTypeWithAwardType(item.m_nCost[i].type);
            int _CostNum = item.m_nCost[i].num;
            if (_CostType == ObjectType.Prop)
            {
                if (BagManager.Inst.CheckItemCountEnough(item.m_nCost[i].sid, _CostNum) == false)
                {
                    return false;
                }
            }
            else if (_CostType == ObjectType.Coin)
            {
                if (PlayerModel.Inst.CheckCoinEnough((ResType)item.m_nCost[i].sid, _CostNum) == false)
                {
                    return false;
                }
            }
        }

        return true;
    }
}
