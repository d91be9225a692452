// Stand-in for the game's server: tasks and achievements (the main-line tasks of TaskSystemConfig and their rewards; the daily
// tasks, counted by the day, their activity points and the chests that the points open).
using System;
using System.Collections.Generic;

public partial class Account
{
    /// <summary>
    /// 已领奖的任务（日常任务只记当天的）
    /// </summary>
    public readonly HashSet<long> ClaimedTasks = new HashSet<long>();

    /// <summary>
    /// 日常任务的那一天；当天做过各类事的次数（TaskSubType -> 次数）与领过的活跃宝箱（从 1 起的序号）
    /// </summary>
    public DateTime TaskDay;
    public readonly Dictionary<TaskSubType, int> DailyCounts = new Dictionary<TaskSubType, int>();
    public readonly List<int> ClaimedBoxes = new List<int>();
}

public partial class GameWorld
{
    /// <summary>
    /// 任务：[[已领宝箱], [主线与日常任务...]]（七日目标的任务另由 /game/task/get_tasks 给）
    /// </summary>
    [UserSection("achieve", "/game/role/get_extra_user")]
    static ErlType TaskInfo(Account a)
    {
        NewTaskDay(a);
        List<Dictionary<string, string>> tasks = Tables.Rows("Game/TaskSystemConfig").FindAll(row => (TaskType)int.Parse(row["TaskType"]) == TaskType.MainTask || IsDailyTask(row)
            || IsTownTask(row) && a.TownTasks.ContainsKey(long.Parse(row["id"])));
        return Array(Each(a.ClaimedBoxes, box => new ErlInt(box)), Each(tasks, row => TaskData(a, row)));
    }

    /// <summary>
    /// 过了一天（客户端跨天后再要一次）：日常任务重新开始
    /// </summary>
    [Request("/game/achieve/get_achieves")]
    ErlType AllTasks(Session s, ErlKVMessage req)
    {
        return TaskInfo(Role(s));
    }

    /// <summary>
    /// 一个任务：[sid, 类型, 步骤, [进度], 状态]；日常任务的进度为当天的次数；城池任务另有 [结束时间, 城池]（Towns.cs）
    /// </summary>
    static ErlType TaskData(Account a, Dictionary<string, string> row)
    {
        TaskState state = a.ClaimedTasks.Contains(long.Parse(row["id"])) ? TaskState.FinishAndGetAward : TaskFinished(a, row) ? TaskState.FinishButNotAward : TaskState.UnFinish;
        ErlType progress = IsDailyTask(row) ? Array(new ErlInt(DailyCount(a, row))) : IsTechTask(row) ? Array(new ErlInt(a.GuildTechTimes)) : Array();
        ErlArray task = Array(Str(row["id"]), new ErlInt(int.Parse(row["TaskType"])), new ErlInt(0), progress, new ErlInt((int)state));
        return IsTownTask(row) ? TownTaskData(a, task) : task;
    }

    static bool IsDailyTask(Dictionary<string, string> row)
    {
        return (TaskType)int.Parse(row["TaskType"]) == TaskType.ActiveTask;
    }

    /// <summary>
    /// 势力科技捐献次数的任务：进度为科技捐献的次数（客户端读服务器的进度）
    /// </summary>
    static bool IsTechTask(Dictionary<string, string> row)
    {
        return row["TaskCondition"].Split('+')[0] == ((int)TaskSubType.SociatyDonateTime).ToString();
    }

    /// <summary>
    /// 任务条件是否达成：主公等级，建筑等级，达到等级的武将数，势力科技捐献次数；日常任务为当天的次数
    /// </summary>
    static bool TaskFinished(Account a, Dictionary<string, string> row)
    {
        int[] condition = System.Array.ConvertAll(row["TaskCondition"].Split('+'), int.Parse);
        if (IsDailyTask(row))
        {
            return DailyCount(a, row) >= condition[1];
        }
        switch ((TaskSubType)condition[0])
        {
            case TaskSubType.AchieveLordLV:
                return LordLevel(a) >= condition[1];
            case TaskSubType.AchieveBuildingLV:
                return BuildingLevel(a, condition[1]) >= condition[2];
            case TaskSubType.HeroLVAchieveNum:
                return a.Cards.FindAll(card => LevelOf(card.Exp, "Game/Role/RoleExpConfig") >= condition[1]).Count >= condition[2];
            case TaskSubType.SociatyDonateTime:
                return a.GuildTechTimes >= condition[1];
        }
        return false;
    }

    static int LordLevel(Account a)
    {
        return LevelOf(a.Exp, "Game/UserConfig");
    }

    /// <summary>
    /// 经验对应的等级：表中经验（Exp）未到的第一级
    /// </summary>
    static int LevelOf(long exp, string levelTable)
    {
        List<Dictionary<string, string>> levels = Tables.Rows(levelTable);
        Dictionary<string, string> level = levels.Find(l => exp < long.Parse(l["Exp"]));
        return int.Parse(level == null ? (levels.Count - 1).ToString() : level["id"]);
    }

    static int DailyCount(Account a, Dictionary<string, string> row)
    {
        int count;
        NewTaskDay(a);
        a.DailyCounts.TryGetValue((TaskSubType)int.Parse(row["TaskCondition"].Split('+')[0]), out count);
        return count;
    }

    static void NewTaskDay(Account a)
    {
        if (a.TaskDay != Day(Now()))
        {
            a.TaskDay = Day(Now());
            a.DailyCounts.Clear();
            a.ClaimedBoxes.Clear();
            a.ClaimedTasks.RemoveWhere(id => IsDailyTask(Tables.Row("Game/TaskSystemConfig", id.ToString())));
        }
    }

    /// <summary>
    /// 做了一次日常任务所数的事（兵营招募、酒馆招募 ...）：当天的次数加上，推送 achieve 为数这类事的日常任务
    /// </summary>
    static void CountDailyTask(Session s, Account a, TaskSubType type, int times)
    {
        NewTaskDay(a);
        int count;
        a.DailyCounts.TryGetValue(type, out count);
        a.DailyCounts[type] = count + times;
        List<Dictionary<string, string>> counted = Tables.Rows("Game/TaskSystemConfig").FindAll(row => IsDailyTask(row) && row["TaskCondition"].Split('+')[0] == ((int)type).ToString());
        if (counted.Count > 0)
        {
            s.Push("achieve", Each(counted, row => TaskData(a, row)));
        }
    }

    /// <summary>
    /// 领取任务奖励；未完成或已领过时拒绝；推送 achieve 为领过的任务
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
        ErlType awards = TaskRewards(a, row);
        s.Push("achieve", Array(TaskData(a, row)));
        return awards;
    }

    /// <summary>
    /// 给任务的奖励（rewardArr 各行：资源或道具id, 数量），奖励格式2
    /// </summary>
    ErlType TaskRewards(Account a, Dictionary<string, string> row)
    {
        List<ErlType> awards = new List<ErlType>();
        foreach (string reward in row["rewardArr"].Split('|'))
        {
            string[] cells = reward.Split('+');
            awards.Add(Award(a, long.Parse(cells[0]), int.Parse(cells[1])));
        }
        return new ErlArray(awards.ToArray());
    }

    /// <summary>
    /// 领活跃宝箱 index（从 1 起）：当天领过奖的日常任务的积分够它的 IntegralArr 时，给它 AwardBoxArr 的各项（道具或资源id:数量）；
    /// 宝箱表取主公等级不超过其 id 的第一行，同客户端
    /// </summary>
    [Request("/game/achieve/star_award")]
    ErlType ClaimTaskBox(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        NewTaskDay(a);
        int index = Int(req, "index");
        Dictionary<string, string> box = Tables.Rows("Game/TaskAwardBoxConfig").Find(row => LordLevel(a) <= int.Parse(row["id"]));
        string[] integrals = box["IntegralArr"].Split('+');
        int points = 0;
        foreach (long id in a.ClaimedTasks)
        {
            Dictionary<string, string> task = Tables.Row("Game/TaskSystemConfig", id.ToString());
            points += IsDailyTask(task) ? int.Parse(task["taskIntegral"]) : 0;
        }
        if (index < 1 || index > integrals.Length || a.ClaimedBoxes.Contains(index) || points < int.Parse(integrals[index - 1]))
        {
            throw new RefusedException("achieve_not_finish");
        }
        a.ClaimedBoxes.Add(index);
        List<ErlType> awards = new List<ErlType>();
        foreach (string award in box["AwardBoxArr"].Split('|')[index - 1].Split('+'))
        {
            string[] cells = award.Split(':');
            awards.Add(Award(a, long.Parse(cells[0]), int.Parse(cells[1])));
        }
        return new ErlArray(awards.ToArray());
    }
}
