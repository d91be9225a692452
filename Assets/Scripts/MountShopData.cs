/*
 * Tracks lottery counters for one mount shop entry. The shop type and costs come from the
 * MountShopConfig looked up by sid at construction. UpdateData overwrites the counters, and
 * LotteryFinish adds to them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;

public class MountShopData
{
    private class MountShopItem
    {
        public int m_nIndex;
        public int m_nTime;
        public List<AwardData> m_nCost;
        public int m_nScore;
    }
    private long m_nSid;
    private MountShopConfig m_BaseData;
    private MountShopType m_Type;

    public long Sid { get { return m_nSid; } }
    public MountShopType Type { get { return m_Type; } }

    private int m_nTodayTime;
    private int m_nSumTime;
    private int m_nSumTime_TenTimes;

    private List<MountShopItem> m_nItems = new List<MountShopItem>();
    public int TodayTime { get { return m_nTodayTime; } }
    public int SumTime { get { return m_nSumTime; } }
    public int SumTime_TenTimes { get { return m_nSumTime_TenTimes; } }

    public void UpdateData(int todayTime,int freeTime,int nextTime,int sumTime,int sumTime_TenTime)
    {
        m_nTodayTime = todayTime;
        m_nSumTime = sumTime;
        m_nSumTime_TenTimes = sumTime_TenTime;
    }

    public MountShopData(long sid)
    {
        m_nSid = sid;
        m_BaseData = ConfigManager.Instance.GetConfigFromDic<MountShopConfig>(m_nSid);
        // The config's integer type field is cast directly to MountShopType.
        m_Type = (MountShopType)m_BaseData.type;
    }

    /// <summary>
    /// Time-limited lotteries report a cost of 0; every other type returns the configured
    /// single-draw cost.
    /// </summary>
    public int GetOnceCost()
    {
        if (m_Type != MountShopType.TimeLimitLottery)
        {
            return m_BaseData.onceCost;
        }
        return 0;
    }
    public int GetTenTimesCost()
    {
        if (m_Type != MountShopType.TimeLimitLottery)
        {
            return m_BaseData.tenCost;
        }
        return 0;
    }

    public void LotteryFinish(int lotteryTime)
    {
        // For example, a 10-draw adds 10 to today's and total counts and 1 to the ten-draw count,
        // while a single draw adds 1 and leaves the ten-draw count unchanged.
        m_nTodayTime += lotteryTime;
        if (lotteryTime == 10)
        {
            m_nSumTime_TenTimes++;
        }
        m_nSumTime += lotteryTime;
    }
}
