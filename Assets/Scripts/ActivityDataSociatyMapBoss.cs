/*
 * Lists this activity's rank rewards: after the base class parses the activity, InitActivityInfo
 * rebuilds ActivityRankAwardList with one ActivityRankData per entry of config.RankAward.
 */
using System.Collections.Generic;

public class ActivityDataSociatyMapBoss : ActivityDataBase
{
    public List<ActivityRankData> ActivityRankAwardList = new List<ActivityRankData>();
    public ActivityDataSociatyMapBoss()
    {

    }

    public override void InitActivityInfo(ErlArray erlArray)
    {
        base.InitActivityInfo(erlArray);

        // Clearing first means a null or empty RankAward leaves the list empty.
        ActivityRankAwardList.Clear();
        if (config.RankAward == null)
        {
            return;
        }
        if (config.RankAward.Length == 0)
        {
            return;
        }
        for (var i = 0; i < config.RankAward.Length; i++)
        {
            ActivityRankAwardList.Add(new ActivityRankData(config.RankAward[i]));
        }
    }

    public override void InitActivityUserInfo(ErlArray erlArray)
    {
        base.InitActivityUserInfo(erlArray);
    }
}
