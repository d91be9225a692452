/*
 * Builds one daily recharge target from two parts. Part [0] holds, in the first entry of its
 * second element, the required amount and the fixed awards. Part [1] holds the current amount and
 * a recorded day number.
 */
using System.Collections.Generic;
using YoukiaCore;

public class ActivityEveryDayTwoRechargeData
{
    public int Sid;
    public int Current;
    public int AllCount;
    public int State;
    public List<AwardData> FixedPreAwardDataList;
    public ActivityEveryDayTwoRechargeData(ErlArray erlArray)
    {
        ErlArray subErlArray1 = erlArray.Value[0] as ErlArray;
        ErlArray subErlArray2 = subErlArray1.Value[1] as ErlArray;
        subErlArray2 = subErlArray2.Value[0] as ErlArray;
        AllCount = GameUtils.Str2Int(subErlArray2.Value[0].getValueString());
        FixedPreAwardDataList = PlayerModel.Inst.ParseAward(subErlArray2.Value[1] as ErlArray, PlayerBagType.Object);
        subErlArray2 = erlArray.Value[1] as ErlArray;
        Current = GameUtils.Str2Int(subErlArray2.Value[0].getValueString());
        // State is 2 when the recorded day equals today's DayOfYear. Otherwise it is 1 if Current
        // is at least AllCount, else 0. With AllCount 60, Current 80 and a different day, the
        // result is 1. DayOfYear ignores the year, so the same day number from an earlier year
        // also gives 2.
        if (GameUtils.Str2Int(subErlArray2.Value[1].getValueString()) != TimeKit.GetNowDateTime().DayOfYear)
        {
            if (Current >= AllCount)
            {
                State = 1;
            }
            else
            {
                State = 0;
            }
        }
        else
        {
            State = 2;
        }
    }   
}
