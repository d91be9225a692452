/*
 * Tracks the barracks building's soldier counts and answers capacity, cost and time queries from
 * the per-level BarracksConfig table copied at construction. Idle soldiers and soldiers committed
 * by cards are stored here. The total adds wounded, recruiting and map-stationed counts taken from
 * other models. Remaining capacity and recruit limits come from the config for the current level.
 * Item and time costs are config values divided by 10000 per soldier, rounded up for the batch and
 * then adjusted through AddAttrModel.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using YoukiaCore;

/// <summary>
/// 兵营 数据
/// </summary>
public class BarracksData : BuildingItemData
{
    int idleSoldierCount;
    /// <summary>
    /// 空闲兵数量
    /// </summary>
    public int IdleSoldierCount
    {
        get
        {
            return idleSoldierCount;
        }
        set
        {
            // A negative value shows a floating message but is still stored. Every assignment,
            // including the one from InitData, dispatches OnBarracksIdleNumChange.
            if (value < 0)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("BarracksData_1"));
            }
            idleSoldierCount = value;
            Main.Inst.GlobalEvent.DispatchEvent(eName.OnBarracksIdleNumChange);
        }
    }
    /// <summary>
    /// 卡组使用数量
    /// </summary>
    public int _cardUseCount;
    public int cardUseCount
    {
        get
        {
            return _cardUseCount;
        }
        set
        {
            _cardUseCount = value;
            // Negative assignments through this property are stored as 0.
            if (_cardUseCount < 0) _cardUseCount = 0;
        }
    }

    List<BarracksConfig> m_nConfig = new List<BarracksConfig>();
    /// <summary>
    /// 每个建筑等级配置缓存
    /// </summary>
    public BarracksData(long sid) : base(sid)
    {
        // Every config entry is copied in table order. GetConfigById later finds a level by
        // matching id, not by position.
        m_nConfig.Clear();
        var arr = ConfigManager.Instance.GetConfigDic<BarracksConfig>();
        for (int i = 0; i < arr.Length; i++)
        {
            m_nConfig.Add(arr[i]);
        }
    }
    BarracksConfig nowLvConfig;
    /// <summary>
    /// A negative lv means the current level, and a level at or past the entry count is clamped to
    /// Count - 1, so with 10 entries a request for 12 becomes 9. The current level's config is
    /// cached and fetched again when its id no longer matches.
    /// </summary>
    public BarracksConfig GetConfigByLv(int lv = -1)
    {
        if (lv < 0)
        {
            lv = this.LV;
        }
        if (lv >= m_nConfig.Count)
        {
            lv = m_nConfig.Count - 1;
        }
        if (lv == this.LV)
        {
            if (nowLvConfig == null || nowLvConfig.id != lv)
            {
                nowLvConfig = this.GetConfigById(lv);
            }
            return nowLvConfig;
        }
        else
        {
            return this.GetConfigById(lv);
        }
    }
    BarracksConfig GetConfigById(int lv)
    {
        for (int i = 0; i < m_nConfig.Count; i++)
        {
            if (m_nConfig[i].id == lv)
                return m_nConfig[i];
        }
        // Returns null when no entry has this id.
        return null;
    }

    #region 兵卡相关 
    /// <summary>
    /// 兵上阵
    /// </summary>
    /// <param name="Num"></param>
    public void UseIdleSoldierForFormation(int Num)
    {
        // A request larger than the idle count logs an error and changes nothing. Otherwise 50
        // idle with Num 20 leaves 30 idle and adds 20 to the card count, raising both the
        // idle-change and soldier-update events.
        if (IdleSoldierCount - Num < 0)
        {
            Log.Error("当前兵量不足");
            return;
        }
        IdleSoldierCount -= Num;
        cardUseCount += Num;
        Main.Inst.GlobalEvent.DispatchEvent(eName.OnSoilderUpdate);
    }
    /// <summary>
    /// 当前限制招募上限
    /// </summary>
    /// <returns></returns>
    public int GetCurrentRecuitMaxNum()
    {
        return GetConfigByLv(this.LV).recruitOnceLimit;
    }
    /// <summary>
    /// 升级后招募上限
    /// </summary>
    /// <returns></returns>
    public int GetNextRecuitMaxNum()
    {
        // LV + 1 past the last entry is clamped by GetConfigByLv, so at the top level the next
        // value equals the current one.
        return GetConfigByLv(this.LV + 1).recruitOnceLimit;
    }
    /// <summary>
    /// 当前容量
    /// </summary>
    /// <returns></returns>
    public int GetCurrentSoldierStorageLimit()
    {
        return GetConfigByLv(this.LV).countLimit;
    }
    /// <summary>
    /// 升级后容量
    /// </summary>
    /// <returns></returns>
    public int GetNextSoldierStorageLimit()
    {
        return GetConfigByLv(this.LV + 1).countLimit;
    }

    /// <summary>
    /// 初始化数据
    /// </summary>
    public void InitData(int _idleSoldier, int _cardUseCount)
    {
        IdleSoldierCount = _idleSoldier;
        cardUseCount = _cardUseCount;
    }
    #endregion

    /**使用中兵营数量 （伤兵救治中和招募中的兵加 兵卡上阵中的兵 加部队中的兵 ）*/
    public int UseSoldierCount
    {
        get
        {
            int count = 0;
            // Counts every soldier that is not idle: committed by cards, wounded, in the barracks
            // recruit queue, or stationed on the map.
            count = cardUseCount
                + InvalidesModel.Inst.Data.NowWoundedCount + BarracksModel.Inst.RecruitCount
                + MapRoleStationModel.Instance.GetALLRoleStationSoldierNum();
            return count;
        }
    }

    /** 总兵营兵种数量 */
    public int TotalSoldierCount { get { int count = UseSoldierCount + IdleSoldierCount; return count; } }

    /** 兵营 剩余 容量 （可征募数量）*/
    public int BarracksSurplusCapacity
    {
        get
        {
            // Capacity minus all soldiers, floored at 0. A limit of 1000 with 1200 soldiers yields
            // 0 rather than -200.
            int capcity = GetConfigByLv(-1).countLimit - TotalSoldierCount;
            if (capcity < 0)
            {
                capcity = 0;
            }
            return capcity;
        }
    }

    /** 计算征募某数量兵需要多少 道具*/
    public List<ItemData> CalcCostItemWithNum(int num = 1)
    {
        List<ItemData> costData = new List<ItemData>();
        num = Mathf.Max(0, num);
        // Row 0 holds the time value used by CalcCostTimeWithNum, and rows from 1 are [item id,
        // amount] pairs. The cross-server table is used while in a cross server.
        long[][] cost = CrossBattleModel.Inst.IsInServer ? GetConfigByLv(-1).recruitOnceCostInCross : GetConfigByLv(-1).recruitOnceCost;
        //长度是大于1的数组，才多了道具部分
        for (int i = 1; i < cost.Length; i++)
        {
            ItemData itemData = ItemData.GetNewItemData(cost[i][0]);
            int oginalValue = (int)cost[i][1];
            double finalValue = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(oginalValue, AddAttrType.Summon_Cost);
            // Amounts are in ten-thousandths per soldier and are rounded up for the whole batch.
            // An amount of 5000 for 3 soldiers gives ceil(1.5) = 2.
            itemData.count = (int)Math.Ceiling(finalValue / 10000d * num);
            costData.Add(itemData);
        }
        return costData;
    }

    public int GetCurrentUseItemCanRecruitCount()
    {
        // Keeps the smallest owned / per-soldier cost over all items, and returns int.MaxValue
        // when there are no item costs. With 10 of one item costing 3 and 8 of another costing 2,
        // the result is min(3, 4) = 3.
        int res = int.MaxValue;
        List<ItemData> needItemDatas = CalcCostItemWithNum();
        for (int j = 0; j < needItemDatas.Count; j++)
        {
            int hasCount = BagManager.Inst.GetItemDataCountBySid(needItemDatas[j].baseData.id);
            int tmpCount = hasCount / needItemDatas[j].count;
            res = res > tmpCount ? tmpCount : res;
        }
        return res;
    }

    public int GetCanRecruitCountByNum(int forageNum)
    {
        int res = int.MaxValue;
        List<ItemData> needItemDatas = CalcCostItemWithNum();

        // Only the first item's single-soldier cost is used, so 100 forage at a cost of 3 gives
        // 33.
        res = forageNum / needItemDatas[0].count;
        return res;
    }

    /// <summary>
    /// 计算消耗时间
    /// </summary>
    /// <param name="num"></param>
    /// <returns></returns>
    public long CalcCostTimeWithNum(int num = 1)
    {
        if (num < 1) return 0;
        // The row 0 time is in ten-thousandths per soldier and rounded up for the batch, so 15000
        // for 3 soldiers gives 5, before speed bonuses apply.
        int costTotal = Mathf.CeilToInt(GetConfigByLv(-1).recruitOnceCost[0][0] / 10000f * num);
        costTotal = AddAttrModel.Instance.GetTimeAfterSpeed(MSGQueueType.Barrack, costTotal);
        return costTotal;
    }

    /// <summary>
    /// 当前可征募数量
    /// </summary>
    /// <returns></returns>
    public int CanRecruitNum
    {
        get
        {
            // Bounded by both the remaining capacity and the current level's per-recruit cap.
            return Mathf.Min(BarracksSurplusCapacity, GetConfigByLv(-1).recruitOnceLimit);
        }
    }
}
