/*
 * Two recharge activities with per-tier rewards. ActivityTotalRecharge compares the cumulative
 * recharge amount with each tier's AllCount, while ActivityOneRecharge tracks, per tier, how many
 * qualifying recharges were made and how many rewards were claimed. Both rebuild their tier list
 * from config [0][1] and mark each tier 0 (claimable), 1 (not yet) or 2 (done) from user element
 * [1]. Both show a red point when the base class does or any tier is 0.
 */
using System.Collections.Generic;

public class ActivityTotalRecharge : ActivityDataBase
{
    public int CurrentRechargeCount;
    public List<TotalActivityRechargeData> ActivityRechargeDataList = new List<TotalActivityRechargeData>();
    public ActivityTotalRecharge()
    {

    }
    public override void InitActivityInfo(ErlArray erlArray)
    {
        base.InitActivityInfo(erlArray);

        ActivityRechargeDataList.Clear();

        var erlArray_Config = erlArray.Value[0] as ErlArray;
        var erlArray_Config_2 = erlArray_Config.Value[1] as ErlArray;
        var count = 0;
        count = erlArray_Config_2.Value.Length;
        for (var i = 0; i < count; i++)
        {
            var erlType = erlArray_Config_2.Value[i] as ErlArray;
            var data = new TotalActivityRechargeData(erlType);
            ActivityRechargeDataList.Add(data);
        }
    }
    public override void InitActivityUserInfo(ErlArray erlArray)
    {
        base.InitActivityUserInfo(erlArray);

        var erlArray_Config = erlArray.Value[1] as ErlArray;
        // User data is [claimed tier sids, total recharged].
        CurrentRechargeCount = GameUtils.Str2Int(erlArray_Config.Value[1].getValueString());
        foreach (var data in ActivityRechargeDataList)
        {
            // Tiers are first set from the threshold and claimed tiers are then overridden to 2,
            // so a claimed tier never shows as claimable; with 300 recharged, tiers of 100 and 500
            // become 0 and 1, and if the 100 tier's sid is in the claimed list it becomes 2.
            data.ItemState = CurrentRechargeCount >= data.AllCount ? 0 : 1;
        }

        var array_GotData = erlArray_Config.Value[0] as ErlArray;
        for (var i = 0; i < array_GotData.Value.Length; i++)
        {
            int _sid = GameUtils.Str2Int(array_GotData.Value[i].getValueString());
            var config = ActivityRechargeDataList.Find(v => v.Sid == _sid);
            config.ItemState = 2;
        }
    }

    public override bool ShowRedPoint()
    {
        if (base.ShowRedPoint()) {
            return true;
        }
        for (int i = 0; i < ActivityRechargeDataList.Count; ++i) {
            if (0 == ActivityRechargeDataList[i].ItemState) {
                return true;
            }
        }
        return false;
    }
}

public class ActivityOneRecharge : ActivityDataBase
{
    public List<OneActivityRechargeData> ActivityRechargeDataList = new List<OneActivityRechargeData>();

    public ActivityOneRecharge()
    {

    }

    public override void InitActivityInfo(ErlArray erlArray)
    {
        base.InitActivityInfo(erlArray);

        ActivityRechargeDataList.Clear();

        var erlArray_Config = erlArray.Value[0] as ErlArray;
        var erlArray_Config_2 = erlArray_Config.Value[1] as ErlArray;
        var count = 0;
        count = erlArray_Config_2.Value.Length;
        for (var i = 0; i < count; i++)
        {
            var erlType = erlArray_Config_2.Value[i] as ErlArray;
            ActivityRechargeDataList.Add(new OneActivityRechargeData(erlType));
        }
    }
    public override void InitActivityUserInfo(ErlArray erlArray)
    {
        base.InitActivityUserInfo(erlArray);

        var erlArray_Config = erlArray.Value[1] as ErlArray;
        // Each entry is [sid, times claimed, qualifying recharges]; tiers not listed keep their
        // earlier state.
        for (var i = 0; i < erlArray_Config.Value.Length; i++)
        {
            var erlType = erlArray_Config.Value[i] as ErlArray;

            var _sid = GameUtils.Str2Int(erlType.Value[0].getValueString());
            var config = ActivityRechargeDataList.Find(v => v.Sid == _sid);

            config.GotTimes = GameUtils.Str2Int(erlType.Value[1].getValueString());
            config.CurrentCount = GameUtils.Str2Int(erlType.Value[2].getValueString());
            // A tier is done once claims reach AllCount; otherwise it is claimable while recharges
            // exceed claims, so AllCount 3 with CurrentCount 2 and GotTimes 1 gives 0, while
            // CurrentCount 1 gives 1.
            if (config.GotTimes == config.AllCount)
            {
                config.ItemState = 2;
            }
            else
            {
                if (config.CurrentCount - config.GotTimes > 0)
                {
                    config.ItemState = 0;
                }
                else
                {
                    config.ItemState = 1;
                }
            }
        }
    }

    public override bool ShowRedPoint()
    {
        if (base.ShowRedPoint()) {
            return true;
        }
        for (int i = 0; i < ActivityRechargeDataList.Count; ++i) {
            if (0 == ActivityRechargeDataList[i].ItemState) {
                return true;
            }
        }
        return false;
    }

}
