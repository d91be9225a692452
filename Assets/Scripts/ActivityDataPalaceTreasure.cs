/*
 * Holds a palace-treasure draw activity's settings and the player's state, parsed from nested
 * ErlArray server data: draw costs, the daily draw limit, wheel items, the exchange item and its
 * cost, owned points, today's draw count and a capped history of won items. InitActivityInfo fills
 * these fields and subscribes OnCrossDay, which zeroes the draw count when the day changes;
 * Dispose removes that subscription. GetShopDatas fetches the points shop once over the network
 * and answers later calls from the cached list. AddRecordAward puts new wins at the front of
 * Record, and CutRecord trims it to the newest 50.
 */
using System.Collections.Generic;

public class ActivityDataPalaceTreasure : ActivityDataBase
{
    public int PerDrawGetIntegral;
    public int PerOnceDrawCostRmb;
    public int PerTenDrawCostRmb;
    public int PerDayMaxDrawCount;
    public int CurHasDrawCount;
    public int OwnedIntegral;
    /// <summary>
    /// Cached shop entries; stays null until the first GetShopDatas reply has been parsed.
    /// </summary>
    List<PalaceTreasureShopData> mShopDatas;

    public int ExchageCostRmb;

    /// <summary>
    /// Sid of the first award parsed from the exchange part of the config.
    /// </summary>
    public long mExchageLeftDataSID;

    /// <summary>
    /// The first call requests the shop from ActivityNet and runs _CallBack only once the reply is
    /// parsed; later calls hand back the cached list at once, so the callback may run later or
    /// synchronously. The reply holds four arrays indexed alike: awards, point costs, maximum
    /// exchange counts and counts already exchanged. Entry i of each array builds one
    /// PalaceTreasureShopData, so the three count arrays need at least as many entries as there are
    /// awards.
    /// </summary>
    public void GetShopDatas(YoukiaCore.CallBack<List<PalaceTreasureShopData>> _CallBack)
    {
        if (mShopDatas == null)
        {
            GameNetBase.getNet<ActivityNet>().GetPalaceTreasureIntegralShopData(sid,new YoukiaCore.CallBack<ErlArray>(_Ret =>
            {
                mShopDatas = new List<PalaceTreasureShopData>();
                ErlArray _RetArray = _Ret.Value[0] as ErlArray;
                List<AwardData> _AwardData = PlayerModel.Inst.ParseAward(_RetArray);
                ErlArray _CostArray = _Ret.Value[1] as ErlArray;
                ErlArray _MaxExchageCountArray = _Ret.Value[2] as ErlArray;
                ErlArray _ExchagedCountArray = _Ret.Value[3] as ErlArray;
                for (int i = 0; i < _AwardData.Count; i++)
                {
                    mShopDatas.Add(new PalaceTreasureShopData(_AwardData[i].GetItemData,
                        GameUtils.Str2Int(_CostArray.Value[i].getValueString()),
                        GameUtils.Str2Int(_MaxExchageCountArray.Value[i].getValueString()),
                        GameUtils.Str2Int(_ExchagedCountArray.Value[i].getValueString())));
                }
                _CallBack(mShopDatas);
            }));
        }
        else
        {
            _CallBack(mShopDatas);
        }
        
    }

    public void AddRecordAward(List<AwardData> _Data)
    {
        // Every award from one draw shares this second as its timestamp.
        int CurTimeStamp = YoukiaCore.TimeKit.GetSecondTime();

        for (int i = 0; i < _Data.Count; i++)
        {
            PalaceTreasureRecord record = new PalaceTreasureRecord(CurTimeStamp, _Data[i].GetItemData);
            // Inserting at index 0 puts the newest award first, which is what lets CutRecord drop
            // the oldest entries from the tail.
            Record.Insert(0, record);
        }

        CutRecord();
    }

    /// <summary>
    /// Removes entries from the tail down to index maxRecordNum, keeping the first 50; with 53
    /// records, indices 52, 51 and 50 are removed, and with 50 or fewer nothing happens.
    /// </summary>
    public void CutRecord()
    {
        for (int i = Record.Count - 1; i > maxRecordNum - 1; i--)
        {
            Record.RemoveAt(i);
        }
    }

    public List<ItemData> TurnplateItems = new List<ItemData>();
    public List<PalaceTreasureRecord> Record = new List<PalaceTreasureRecord>();
    int maxRecordNum = 50;
    public ActivityDataPalaceTreasure()
    {
    }

    ~ActivityDataPalaceTreasure()
    {
    }

    public override void Dispose()
    {
        base.Dispose();
        // Drops the cross-day handler that InitActivityInfo registered.
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnAcrossDay, OnCrossDay);
    }

    public override void InitActivityInfo(ErlArray erlArray)
    {
        base.InitActivityInfo(erlArray);
        // Removing the handler before adding it keeps a repeated InitActivityInfo from registering
        // OnCrossDay a second time.
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnAcrossDay, OnCrossDay);
        Main.Inst.GlobalEvent.AddEvent(eName.OnAcrossDay, OnCrossDay);
        // The config lives at erlArray[0][1] as [cost, turnplate, exchange]; the exchange part is
        // itself [award, cost], and only the first parsed entry of each is used.
        ErlArray _config = erlArray.Value[0] as ErlArray;
        ErlArray _config_0 = _config.Value[1] as ErlArray;
        ErlArray _cost = _config_0.Value[0] as ErlArray;
        ErlArray _turnplate = _config_0.Value[1] as ErlArray;
        ErlArray _peiyin = _config_0.Value[2] as ErlArray;
        ErlArray _exchage = _peiyin.Value[0] as ErlArray;
        ErlArray _exchagecost = _peiyin.Value[1] as ErlArray;
        
        List<AwardData> _ExchageAwardData = PlayerModel.Inst.ParseAward(_exchage);
        List<AwardData> _ExchageCostAwardData = PlayerModel.Inst.ParseAward(_exchagecost);

        mExchageLeftDataSID = _ExchageAwardData[0].sid;
        ExchageCostRmb = _ExchageCostAwardData[0].num;

        // Without a user-data element the method returns here, after the exchange fields are set
        // but before draw costs, wheel items, records and counts are parsed.
        if (erlArray.Value.Length < 2)
        {
            return;
        }
        ErlArray _userData = erlArray.Value[1] as ErlArray;

        // _cost holds [points per draw, single-draw cost award, ten-draw cost award, daily draw
        // limit]; both costs take num from the first parsed award.
        PerDrawGetIntegral = GameUtils.Str2Int(_cost.Value[0].getValueString());
        var temp = PlayerModel.Inst.ParseAward(_cost.Value[1] as ErlArray);

        PerOnceDrawCostRmb = temp[0].num;
        temp = PlayerModel.Inst.ParseAward(_cost.Value[2] as ErlArray);
        PerDayMaxDrawCount = GameUtils.Str2Int(_cost.Value[3].getValueString());
        PerTenDrawCostRmb = temp[0].num;

        
        temp = PlayerModel.Inst.ParseAward(_turnplate);
        TurnplateItems.Clear();
        for (int i = 0; i < temp.Count; i++)
        {
            TurnplateItems.Add(temp[i].GetItemData);
        }
		
		
        // Each record entry is [timestamp, awards]; every award in it becomes its own record with
        // that timestamp, appended in server order and then trimmed.
        ErlArray _record = _userData.Value[0] as ErlArray;

        for (int i = 0; i < _record.Value.Length; i++)
        {
            ErlArray _time_award = _record.Value[i] as ErlArray;
            int time_stamp = GameUtils.Str2Int(_time_award.Value[0].getValueString());
            List<AwardData> _record_awards = PlayerModel.Inst.ParseAward(_time_award.Value[1] as ErlArray);
            for (int j = 0; j < _record_awards.Count; j++)
            {
                PalaceTreasureRecord _record_award = new PalaceTreasureRecord(time_stamp, _record_awards[j].GetItemData);
                Record.Add(_record_award);
            }
        }

        CutRecord();

        OwnedIntegral = GameUtils.Str2Int(_userData.Value[1].getValueString());
        // The third user value is compared with today's day-of-year; if they differ, the stored
        // count belongs to another day and today's count starts at 0, otherwise the fourth value
        // is used.
        int _lastDrawSecondTime = GameUtils.Str2Int(_userData.Value[2].getValueString());
        int _curDayofYear = YoukiaCore.TimeKit.GetNowDateTime().DayOfYear;
        if (_lastDrawSecondTime != _curDayofYear)
        {
            CurHasDrawCount = 0;
        }
        else
        {
            CurHasDrawCount = GameUtils.Str2Int(_userData.Value[3].getValueString());
        }
    }

    void OnCrossDay(params object[] _Args)
    {
        CurHasDrawCount = 0;
    }

    public override void InitActivityUserInfo(ErlArray erlArray)
    {
        base.InitActivityUserInfo(erlArray);
    }
}

/// <summary>
/// One points-shop entry: the item, its point cost, and how many times it has been bought and may
/// be bought.
/// </summary>
public class PalaceTreasureShopData
{
    public int NeedCostIntegral;
    public ItemData ShopItemData;
    public int HasBuyCount;
    public int MaxBuyCount;
    public PalaceTreasureShopData(ItemData _ItemDta, int _CostIntegral,int _MaxBuyCount, int _HasBuyCount)
    {
        ShopItemData = _ItemDta;
        NeedCostIntegral = _CostIntegral;
        MaxBuyCount = _MaxBuyCount;
        HasBuyCount = _HasBuyCount;
    }
    public int CanBuyCount
    {
        get {
            // For example, MaxBuyCount 5 and HasBuyCount 2 give 3; the result is negative if
            // HasBuyCount exceeds MaxBuyCount.
            return MaxBuyCount - HasBuyCount;
        }
    }
}

/// <summary>
/// One history line: the item won and the second it was recorded; the second constructor takes the
/// item from an AwardData.
/// </summary>
public class PalaceTreasureRecord
{
    public ItemData GetAward;
    public int TimeStamp;
    public PalaceTreasureRecord(int _TimeStamp,ItemData _GetItemData)
    {
        TimeStamp = _TimeStamp;
        GetAward = _GetItemData;
    }
    public PalaceTreasureRecord(int _TimeStamp, AwardData _GetItemData)
    {
        TimeStamp = _TimeStamp;
        GetAward = _GetItemData.GetItemData;
    }
}
