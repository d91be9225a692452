/*
 * Tracks two daily recharge activities. ActivityEveryDayRecharge keeps one
 * ActivityEveryDayRechargeData per configured day, picks today's entry from user data [day, amount
 * recharged today, claim state, extra-award flag] and sets its state: 0 when short of the target,
 * 1 when claimable and 2 when claimed. ActivityEveryDayTwoRecharge builds its data straight from
 * the user array. Both show a red point when the base class does or the current entry is
 * claimable.
 */
using System.Collections.Generic;

public class ActivityEveryDayRecharge : ActivityDataBase
{
    public int CurrentDay;
    public int CurrentDayRechargeCount;
    public ActivityEveryDayRechargeData CurrentData;
    public int State;
    public int GotExtraAward;
    /// <summary>
    /// Days counted as done are CurrentDay - 1 once the extra award is taken and CurrentDay - 2
    /// otherwise, never below 0; day 3 gives 2 with the flag at 1 and 1 without it.
    /// </summary>
    public int CompletedDayCount {
        get {
            int tmp = 0;
            if (1 == GotExtraAward) {
                tmp = CurrentDay - 1;
            } else {
                tmp = CurrentDay - 2;
            }
            int result = tmp < 0 ? 0 : tmp;
            tmp = result;
            return result;
        }
    }
    public List<ActivityEveryDayRechargeData> ActivityEveryDayRechargeDataList = new List<ActivityEveryDayRechargeData>();
    public ActivityEveryDayRecharge()
    {

    }
    public override void InitActivityInfo(ErlArray erlArray)
    {
        base.InitActivityInfo(erlArray);

        var erlArray_Config = erlArray.Value[0] as ErlArray;
        var erlArray_Config_2 = erlArray_Config.Value[1] as ErlArray;
        ActivityEveryDayRechargeDataList.Clear();
        var count = 0;
        count = erlArray_Config_2.Value.Length;
        for (var i = 0; i < count; i++)
        {
            var erlType = erlArray_Config_2.Value[i] as ErlArray;
            ActivityEveryDayRechargeDataList.Add(new ActivityEveryDayRechargeData(erlType));
        }
    }

    public override void InitActivityUserInfo(ErlArray erlArray)
    {
        base.InitActivityUserInfo(erlArray);

        var erlArray_Config = erlArray.Value[1] as ErlArray;
        CurrentDay = GameUtils.Str2Int(erlArray_Config.Value[0].getValueString());
        // A server day beyond the configured days falls back to the last one; the lookup at day -
        // 1 needs CurrentDay to be at least 1.
        var day = CurrentDay > ActivityEveryDayRechargeDataList.Count ? ActivityEveryDayRechargeDataList.Count : CurrentDay;
        CurrentDayRechargeCount = GameUtils.Str2Int(erlArray_Config.Value[1].getValueString());
        State = GameUtils.Str2Int(erlArray_Config.Value[2].getValueString());
        GotExtraAward = GameUtils.Str2Int(erlArray_Config.Value[3].getValueString());

        CurrentData = ActivityEveryDayRechargeDataList[day - 1];
        // If the target is met but State is neither 0 nor 1, the entry keeps its previous state.
        if (CurrentDayRechargeCount < CurrentData.AllCount)
        {
            CurrentData.State = 0;
        }
        else if (State.Equals(0))
        {
            CurrentData.State = 1;
        }
        else if (State.Equals(1))
        {
            CurrentData.State = 2;
        }
    }

    public override bool ShowRedPoint()
    {
        if (CurrentData != null) {
            return base.ShowRedPoint() || CurrentData.State == 1;
        }
        return base.ShowRedPoint();
    }

}

public class ActivityEveryDayTwoRecharge : ActivityDataBase
{
    public ActivityEveryDayTwoRechargeData CurrentData;
    public ActivityEveryDayTwoRecharge()
    {

    }
    public override void InitActivityInfo(ErlArray erlArray)
    {
        base.InitActivityInfo(erlArray);
    }

    public override void InitActivityUserInfo(ErlArray erlArray)
    {
        base.InitActivityUserInfo(erlArray);
        // The whole user array, not just element [1], is wrapped in the data object.
        CurrentData = new ActivityEveryDayTwoRechargeData(erlArray);
    }

    public override bool ShowRedPoint() {
        if (CurrentData != null) {
            return base.ShowRedPoint() || CurrentData.State == 1;
        }
        return base.ShowRedPoint();
    }

}
