/*
 * Holds a Sociaty rank activity whose payload layout depends on scriptName. For
 * "active_corps_level", the second element of the first entry holds rank awards at [0] and targets
 * at [1], and user info updates CurrentScore. For any other script, that whole element is read as
 * the rank-award list and user info changes nothing. Both lists are cleared before parsing, so
 * repeat calls replace the entries.
 */
using System.Collections.Generic;
using YoukiaCore;

public class ActivityDataSociatyRank : ActivityDataBase
{
    /// <summary>
    /// 排名奖励列表
    /// </summary>
    public List<ActivityRankData> ActivityRankAwardList = new List<ActivityRankData>();
    /// <summary>
    /// 目标奖励列表
    /// </summary>
    public List<ActivityRankData> ActivityTargetDataList = new List<ActivityRankData>();

    /// <summary>
    /// 当前积分，目标奖励专用
    /// </summary>
    public int CurrentScore;
    public ActivityDataSociatyRank() : base()
    {
    }
    public override void InitActivityInfo(ErlArray erlArray)
    {
        base.InitActivityInfo(erlArray);
        ActivityRankAwardList.Clear();
        ActivityTargetDataList.Clear();
        ErlArray erlArrayMain = erlArray.Value[0] as ErlArray;
        ErlArray erlArray6000 = erlArrayMain.Value[1] as ErlArray;
        // Needs scriptName from ParseBaseInfo; otherwise it is an empty string and the else branch
        // runs.
        if (scriptName.Equals("active_corps_level"))
        {
            int maxArray = 0;
            ErlArray erlArray60001 = erlArray6000.Value[0] as ErlArray;
            maxArray = erlArray60001.Value.Length;
            for (int i = 0; i < maxArray; i++)
            {
                ActivityRankAwardList.Add(new ActivityRankData(erlArray60001.Value[i] as ErlArray));
            }
            int maxArray6001 = 0;
            ErlArray erlArray60002 = erlArray6000.Value[1] as ErlArray;
            maxArray6001 = erlArray60002.Value.Length;
            for (int j = 0; j < maxArray6001; j++)
            {
                ActivityTargetDataList.Add(new ActivityRankData(erlArray60002.Value[j] as ErlArray));
            }
        }
        else
        {
            int maxArray = 0;
            maxArray = erlArray6000.Value.Length;
            for (int i = 0; i < maxArray; i++)
            {
                ActivityRankAwardList.Add(new ActivityRankData(erlArray6000.Value[i] as ErlArray));
            }
        }
    }
    public override void InitActivityUserInfo(ErlArray erlArray)
    {
        base.InitActivityUserInfo(erlArray);
        // The score comes from the first value of the second element and is read only when that
        // element exists.
        if (scriptName.Equals("active_corps_level"))
        {
            if (erlArray.Value.Length > 1)
            {
                ErlArray erlArray4000 = erlArray.Value[1] as ErlArray;
                CurrentScore = GameUtils.Str2Int(erlArray4000.Value[0].getValueString());
            }
        }
    }
}
