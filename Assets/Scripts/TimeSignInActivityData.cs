/*
 * Tracks a sign-in activity with one TimeSignInActivityRechargeData per configured day.
 * InitActivityUserInfo reads user data [current day, last day] and sets each day's state from
 * these two values.
 */
using System.Collections.Generic;

public class TimeSignInActivityData : ActivityDataBase
{
    public List<TimeSignInActivityRechargeData> TimeSignInActivityRechargeDatas = new List<TimeSignInActivityRechargeData>();
    public int CurrentDay;
    public int LastDay;
    public TimeSignInActivityData()
    {

    }
    public override void InitActivityInfo(ErlArray erlArray)
    {
        base.InitActivityInfo(erlArray);
        var erlArray_Config = erlArray.Value[0] as ErlArray;
        var erlArray_Config_1 = erlArray_Config.Value[1] as ErlArray;
        TimeSignInActivityRechargeDatas.Clear();
        for (var i = 0; i < erlArray_Config_1.Value.Length; i++)
        {
            var erlType = erlArray_Config_1.Value[i] as ErlArray;
            TimeSignInActivityRechargeDatas.Add(new TimeSignInActivityRechargeData(erlType));
        }
    }

    public override void InitActivityUserInfo(ErlArray erlArray)
    {
        base.InitActivityUserInfo(erlArray);
        var erlArray_UsrData = erlArray.Value[1] as ErlArray;
        var erlArray_UsrData_0 = erlArray_UsrData;
        CurrentDay = GameUtils.Str2Int(erlArray_UsrData_0.Value[0].getValueString());
        LastDay = GameUtils.Str2Int(erlArray_UsrData_0.Value[1].getValueString());
        // Indices below CurrentDay become ALREADY; index CurrentDay becomes CANCLICK when LastDay
        // equals today's day-of-year and NOTYET otherwise; later indices become CANNOT. With
        // CurrentDay 2, days 0 and 1 are ALREADY, day 2 depends on the date, and day 3 onward is
        // CANNOT.
        for (int i = 0; i < TimeSignInActivityRechargeDatas.Count; i++)
        {
            if (i < CurrentDay)
            {
                TimeSignInActivityRechargeDatas[i].ItemState = eItemstate.ALREADY;
            }
            else if (i == CurrentDay)
            {
                TimeSignInActivityRechargeDatas[i].ItemState = LastDay == YoukiaCore.TimeKit.GetNowDateTime().DayOfYear ? eItemstate.CANCLICK : eItemstate.NOTYET;
            }
            else
            {
                TimeSignInActivityRechargeDatas[i].ItemState = eItemstate.CANNOT;
            }
        }

    }
}
