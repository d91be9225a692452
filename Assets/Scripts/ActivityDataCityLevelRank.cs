/*
 * A rank activity whose info payload is a list of rank-award tuples, found in the second element
 * of the first entry. The list is cleared first, so a repeat call replaces the entries rather than
 * appending. User info reads a claim state from the second element only when one exists; otherwise
 * the previous value stays. The public State field hides the base time-based State property for
 * code typed as this class.
 */
using System.Collections.Generic;
using YoukiaCore;

public class ActivityDataCityLevelRank : ActivityDataBase
{
    /// <summary>
    /// 排名奖励列表
    /// </summary>
    public List<ActivityRankData> ActivityRankAwardList = new List<ActivityRankData>();

    /// <summary>
    /// 是否可领取 0 不可领取 1 可领 取 2已领取
    /// </summary>
    public int State;
    public ActivityDataCityLevelRank() : base()
    {
    }
    public override void InitActivityInfo(ErlArray erlArray)
    {
        base.InitActivityInfo(erlArray);
        ActivityRankAwardList.Clear();
        ErlArray erlArrayMain = erlArray.Value[0] as ErlArray;
        ErlArray erlArray7000 = erlArrayMain.Value[1] as ErlArray;
        int maxArray = erlArray7000.Value.Length;
        for (int i = 0; i < maxArray; i++)
        {
            ActivityRankAwardList.Add(new ActivityRankData(erlArray7000.Value[i] as ErlArray));
        }
    }
    public override void InitActivityUserInfo(ErlArray erlArray)
    {
        base.InitActivityUserInfo(erlArray);
        if (erlArray.Value.Length > 1)
        {
            ErlType erlArray2000 = erlArray.Value[1];
            State = GameUtils.Str2Int(erlArray2000.getValueString());
        }
    }
}
