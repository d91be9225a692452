/*
 * Holds personal rank and target activities. The info payload is split into a rank-award list and
 * a target-award list, with a layout chosen by scriptName, so ParseBaseInfo must already have set
 * scriptName. Some variants also take scriptChildName from the payload, which feeds the config
 * lookup key. User info supplies the current score used for target awards.
 */
using System.Collections.Generic;
using YoukiaCore;

public class ActivityDataPersonRank : ActivityDataBase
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
    public ActivityDataPersonRank() : base()
    {
    }
    public override void InitActivityInfo(ErlArray erlArray)
    {
        base.InitActivityInfo(erlArray);
        ActivityRankAwardList.Clear();
        ActivityTargetDataList.Clear();
        int i;
        int j;
        ErlArray erlArrayMain = erlArray.Value[0] as ErlArray;
        ErlArray erlArray7000 = erlArrayMain.Value[1] as ErlArray;

        // Both collect-target variants take scriptChildName from the first value of element [0].
        // The plain variant has targets at [1]. The rank variant has rank awards at [1] and
        // targets at [2].
        if (scriptName.Equals("active_collect_target") || scriptName.Equals("active_collect_target_rank"))
        {
            int maxArray = 0;
            ErlArray erlArray70001 = erlArray7000.Value[0] as ErlArray;
            scriptChildName = erlArray70001.Value[0].getValueString();
            Log.Warning("scriptChildName  = " + scriptChildName);
            if (scriptName.Equals("active_collect_target"))
            {
                maxArray = 0;
                ErlArray erlArray70002 = erlArray7000.Value[1] as ErlArray;
                maxArray = erlArray70002.Value.Length;
                for (i = 0; i < maxArray; i++)
                {
                    ActivityTargetDataList.Add(new ActivityRankData(erlArray70002.Value[i] as ErlArray));
                }
            }
            else
            {
                ErlArray erlArray70002 = erlArray7000.Value[1] as ErlArray;
                maxArray = erlArray70002.Value.Length;
                for (i = 0; i < maxArray; i++)
                {
                    ActivityRankAwardList.Add(new ActivityRankData(erlArray70002.Value[i] as ErlArray));
                }
                ErlArray erlArray70003 = erlArray7000.Value[2] as ErlArray;
                maxArray = erlArray70003.Value.Length;
                for (i = 0; i < maxArray; i++)
                {
                    ActivityTargetDataList.Add(new ActivityRankData(erlArray70003.Value[i] as ErlArray));
                }
            }
        }
        else
        {
            int maxArray = 0;
            // Here "active_consume_target" takes scriptChildName from [0], while every other
            // script treats [0] as the rank-award list. In both cases element [1] holds the
            // targets.
            if (scriptName.Equals("active_consume_target"))
            {
                ErlArray erlArray70001 = erlArray7000.Value[0] as ErlArray;
                scriptChildName = erlArray70001.Value[0].getValueString();
            }
            else
            {
                ErlArray erlArray70001 = erlArray7000.Value[0] as ErlArray;
                maxArray = erlArray70001.Value.Length;
                for (i = 0; i < maxArray; i++)
                {
                    ActivityRankAwardList.Add(new ActivityRankData(erlArray70001.Value[i] as ErlArray));
                }
            }
            ErlArray erlArray70005 = erlArray7000.Value[1] as ErlArray;
            maxArray = erlArray70005.Value.Length;
            for (j = 0; j < maxArray; j++)
            {
                ActivityTargetDataList.Add(new ActivityRankData(erlArray70005.Value[j] as ErlArray));
            }
        }
    }
    public override void InitActivityUserInfo(ErlArray erlArray)
    {
        base.InitActivityUserInfo(erlArray);
        // The score is the first value of the second element. With fewer than two elements, the
        // previous CurrentScore is kept.
        if (erlArray.Value.Length > 1)
        {
            ErlArray erlArray4000 = erlArray.Value[1] as ErlArray;
            CurrentScore = GameUtils.Str2Int(erlArray4000.Value[0].getValueString());
        }
    }
}
