/*
 * Holds an exchange activity's entries. InitActivityInfo rebuilds one ActivityExchangeData per
 * element of config [0][1], and InitActivityUserInfo reads user element [1] as [sid, count] pairs
 * and writes each count into the entry with that Sid.
 */
using System.Collections.Generic;

public class ActivityExchange : ActivityDataBase
{
    public List<ActivityExchangeData> ActivityExchangeDataList = new List<ActivityExchangeData>();
    public ActivityExchange()
    {

    }
    public override void InitActivityInfo(ErlArray erlArray)
    {
        base.InitActivityInfo(erlArray);

        ActivityExchangeDataList.Clear();

        var erlArray_Config = erlArray.Value[0] as ErlArray;
        var erlArray_Config_2 = erlArray_Config.Value[1] as ErlArray;
        var count = 0;
        count = erlArray_Config_2.Value.Length;
        for (var i = 0; i < count; i++)
        {
            var erlType = erlArray_Config_2.Value[i] as ErlArray;
            ActivityExchangeDataList.Add(new ActivityExchangeData(erlType));
        }
    }

    public override void InitActivityUserInfo(ErlArray erlArray)
    {
        base.InitActivityUserInfo(erlArray);

        var erlArray_Config = erlArray.Value[1] as ErlArray;

        for (var i = 0; i < erlArray_Config.Value.Length; i++)
        {
            ErlArray _info = erlArray_Config.Value[i] as ErlArray;
            // Each sid from the server needs a configured entry with the same Sid for this lookup
            // to find one; entries absent from the user data keep their previous CurrentCount.
            var config = ActivityExchangeDataList.Find(v => v.Sid == GameUtils.Str2Int(_info.Value[0].getValueString()));
            config.CurrentCount = GameUtils.Str2Int(_info.Value[1].getValueString());

        }
    }

}
