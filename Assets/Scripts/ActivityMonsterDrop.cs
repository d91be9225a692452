/*
 * Builds a monster-drop activity's drop list from config element [0][1], whose elements are [type,
 * entries] groups; each entry becomes an ActivityDropData numbered from 1 within its own group and
 * tagged with that group's type.
 */
using System.Collections.Generic;

public class ActivityMonsterDrop : ActivityDataBase
{
    private int Type;
    public List<ActivityDropData> ActivityDropDataList = new List<ActivityDropData>();

    public ActivityMonsterDrop()
    {

    }

    public override void InitActivityInfo(ErlArray erlArray)
    {
        base.InitActivityInfo(erlArray);

        ActivityDropDataList.Clear();

        var erlArray_Config = erlArray.Value[0] as ErlArray;
        var erlArray_Config_2 = erlArray_Config.Value[1] as ErlArray;
        var count = 0;
        count = erlArray_Config_2.Value.Length;
        for (var i = 0; i < count; i++)
        {
            var erlType = erlArray_Config_2.Value[i] as ErlArray;

            // Reassigned for every group, so once parsing ends Type holds the final group's type;
            // two groups of sizes 2 and 1 give numbers 1, 2 and then 1 again.
            Type = GameUtils.Str2Int(erlType.Value[0].getValueString());

            var erlArray_Config_3 = erlType.Value[1] as ErlArray;

            for (var j = 0; j < erlArray_Config_3.Value.Length; j++)
            {
                ActivityDropDataList.Add(new ActivityDropData(j + 1, Type, erlArray_Config_3.Value[j] as ErlArray));
            }
        }
    }

    public override void InitActivityUserInfo(ErlArray erlArray)
    {
        base.InitActivityUserInfo(erlArray);
    }
}
