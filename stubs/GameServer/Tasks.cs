// Stand-in for the game's server: tasks and achievements (the main-line tasks of TaskSystemConfig and their rewards).
using System.Collections.Generic;

public partial class Account
{
    /// <summary>
    /// 已领奖的任务
    /// </summary>
    public readonly HashSet<long> ClaimedTasks = new HashSet<long>();
}

public partial class GameWorld
{
    /// <summary>
    /// 任务：[[已领宝箱], [任务...]]
    /// </summary>
    [UserSection("achieve", "/game/role/get_extra_user")]
    static ErlType TaskInfo(Account a)
    {
        return Array(Array(), Each(Tables.Rows("Game/TaskSystemConfig").FindAll(row => !IsTownTask(row) || a.TownTasks.ContainsKey(long.Parse(row["id"]))), row => TaskData(a, row)));
    }

    /// <summary>
    /// 一个任务：[sid, 类型, 步骤, [进度], 状态]；城池任务另有 [结束时间, 城池]（Towns.cs）
    /// </summary>
    static ErlType TaskData(Account a, Dictionary<string, string> row)
    {
        TaskState state = a.ClaimedTasks.Contains(long.Parse(row["id"])) ? TaskState.FinishAndGetAward : TaskFinished(a, row) ? TaskState.FinishButNotAward : TaskState.UnFinish;
        ErlArray task = Array(Str(row["id"]), new ErlInt(int.Parse(row["TaskType"])), new ErlInt(0), Array(), new ErlInt((int)state));
        return IsTownTask(row) ? TownTaskData(a, task) : task;
    }

    /// <summary>
    /// 任务条件是否达成（主公等级：UserConfig 中经验未到的第一级）
    /// </summary>
    static bool TaskFinished(Account a, Dictionary<string, string> row)
    {
        string[] condition = row["TaskCondition"].Split('+');
        if ((TaskSubType)int.Parse(condition[0]) != TaskSubType.AchieveLordLV)
        {
            return false;
        }
        List<Dictionary<string, string>> levels = Tables.Rows("Game/UserConfig");
        Dictionary<string, string> level = levels.Find(l => a.Exp < int.Parse(l["Exp"]));
        return int.Parse(level == null ? (levels.Count - 1).ToString() : level["id"]) >= int.Parse(condition[1]);
    }

    /// <summary>
    /// 领取任务奖励（rewardArr 各行：资源或道具id, 数量）；未完成或已领过时拒绝；推送 achieve 为领过的任务
    /// </summary>
    [Request("/game/achieve/complete_achieve")]
    ErlType ClaimTask(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Dictionary<string, string> row = Tables.Row("Game/TaskSystemConfig", Text(req, "sid"));
        if (row == null || a.ClaimedTasks.Contains(long.Parse(row["id"])) || !TaskFinished(a, row))
        {
            throw new RefusedException("achieve_not_finish");
        }
        a.ClaimedTasks.Add(long.Parse(row["id"]));
        List<ErlType> awards = new List<ErlType>();
        foreach (string reward in row["rewardArr"].Split('|'))
        {
            string[] cells = reward.Split('+');
            awards.Add(Award(a, long.Parse(cells[0]), int.Parse(cells[1])));
        }
        s.Push("achieve", Array(TaskData(a, row)));
        return new ErlArray(awards.ToArray());
    }
}
