// Stand-in for the game's server: welfare, the daily sign-in (/game/sign_in/*) with its rewards from SignInConfig, the online gifts (/game/online_award/*),
// and the first week's goals (/game/task/*: TaskSystemConfig's tasks that start on a day after the role's creation) and discounted goods.
using System;
using System.Collections.Generic;

public partial class Account
{
    /// <summary>
    /// 签到过的天数（含今天）
    /// </summary>
    public int SignInDays;

    /// <summary>
    /// 最后签到的日子与那天签到的次数
    /// </summary>
    public DateTime SignInDate;
    public int SignInTimes;

    /// <summary>
    /// 在线礼包：当前礼包（OnlineGiftConfig id，0 为领完）与它开始计时的时刻
    /// </summary>
    public long OnlineGift = 1;
    public long OnlineGiftStart;

    /// <summary>
    /// 角色创建的时刻（秒）；七日目标领过奖的任务，与结束后定下的进度（set_step）
    /// </summary>
    public long CreatedAt;
    public readonly HashSet<long> FirstWeekClaimed = new HashSet<long>();
    public readonly Dictionary<long, int> FirstWeekSteps = new Dictionary<long, int>();
}

public partial class GameWorld
{
    /// <summary>
    /// 签到信息：[今天是第几天, 今天的签到标记(0未签、1签到、2续签)]
    /// </summary>
    [Request("/game/sign_in/get_info")]
    ErlType SignInInfo(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        int times = SignedToday(a);
        return Array(new ErlInt(times > 0 ? a.SignInDays : a.SignInDays + 1), new ErlInt(times));
    }

    /// <summary>
    /// 签到：给今天那行的奖励（奖励格式2）；那行的次数（Times）用完时拒绝
    /// </summary>
    [Request("/game/sign_in/sign_in")]
    ErlType SignIn(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        int times = SignedToday(a);
        int day = times > 0 ? a.SignInDays : a.SignInDays + 1;
        Dictionary<string, string> row = Tables.Row("Game/SignInConfig", day.ToString());
        if (times >= Math.Max(1, int.Parse(row["Times"])))
        {
            throw new RefusedException("sign_in_already");
        }
        a.SignInDays = day;
        a.SignInDate = Day(Now());
        a.SignInTimes = times + 1;
        int item = row["IsRelatedToCountry"] == "1" ? a.Country - 1 : 0;
        return Array(Award(a, long.Parse(row["propId"].Split('+')[item]), int.Parse(row["Count"].Split('+')[item])));
    }

    static int SignedToday(Account a)
    {
        return a.SignInDate == Day(Now()) ? a.SignInTimes : 0;
    }

    /// <summary>
    /// 服务器给的各在线礼包（OnlineGiftConfig id -> 资源或道具 id, 数量）
    /// </summary>
    static readonly Dictionary<long, long[]> OnlineGiftAwards = new Dictionary<long, long[]> { { 1, new long[] { 90005, 500 } }, { 2, new long[] { 90101, 20 } } };

    /// <summary>
    /// get_extra_user 的 online_award：[当前礼包, 开始计时的时刻]；新角色的第一个礼包从上线时计时
    /// </summary>
    [UserSection("online_award", "/game/role/get_extra_user")]
    static ErlType OnlineAward(Account a)
    {
        if (a.OnlineGiftStart == 0)
        {
            a.OnlineGiftStart = Now();
        }
        return Array(new ErlInt((int)a.OnlineGift), new ErlInt((int)a.OnlineGiftStart));
    }

    [Request("/game/online_award/get")]
    ErlType OnlineAwardInfo(Session s, ErlKVMessage req)
    {
        return OnlineAward(Role(s));
    }

    /// <summary>
    /// 领在线礼包：计时满了才给；下一个礼包从现在计时：[[下一个礼包, 开始时刻], 奖励(格式2)]
    /// </summary>
    [Request("/game/online_award/award")]
    ErlType OnlineAwardTake(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Dictionary<string, string> gift = a.OnlineGift == 0 ? null : Tables.Row("Game/OnlineGiftConfig", a.OnlineGift.ToString());
        if (gift == null || Now() - a.OnlineGiftStart < int.Parse(gift["needTime"]))
        {
            throw new RefusedException("online_award_not_time");
        }
        long[] award = OnlineGiftAwards[a.OnlineGift];
        a.OnlineGift = Tables.Row("Game/OnlineGiftConfig", (a.OnlineGift + 1).ToString()) != null ? a.OnlineGift + 1 : 0;
        a.OnlineGiftStart = Now();
        return Array(OnlineAward(a), Array(Award(a, award[0], (int)award[1])));
    }

    [UserSection("create_time", "/game/role/get_extra_user")]
    static ErlType CreateTime(Account a)
    {
        return new ErlInt((int)a.CreatedAt);
    }

    /// <summary>
    /// 七日目标的任务：TaskSystemConfig 中有开始日（TaskStartTime，创建角色那天为第 1 天）的
    /// </summary>
    static List<Dictionary<string, string>> FirstWeekTasks()
    {
        return Tables.Rows("Game/TaskSystemConfig").FindAll(row => row["TaskStartTime"] != "0");
    }

    /// <summary>
    /// 创建角色后的第几天（那天为 1），同客户端 CommonModel.GetCreatPlayerPassDay
    /// </summary>
    static int PassDays(Account a)
    {
        return (Day(Now()) - Day(a.CreatedAt)).Days + 1;
    }

    static TaskState FirstWeekState(Account a, Dictionary<string, string> row)
    {
        if (a.FirstWeekClaimed.Contains(long.Parse(row["id"])))
        {
            return TaskState.FinishAndGetAward;
        }
        return PassDays(a) >= int.Parse(row["TaskStartTime"]) && TaskFinished(a, row) ? TaskState.FinishButNotAward : TaskState.UnFinish;
    }

    /// <summary>
    /// 七日目标：[[[任务sid, 进度, 状态, 结束后定下的进度(没有时 -1)]...], 折扣商品[[商品sid, 全服限购, 全服已购, 已购]...]]；
    /// 折扣商品为 FirstWeekActivityConfig 各天的 goodsId，在折扣商店（half_price）买
    /// </summary>
    [Request("/game/task/get_tasks")]
    ErlType FirstWeek(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        ErlArray tasks = Each(FirstWeekTasks(), row =>
        {
            int step;
            if (!a.FirstWeekSteps.TryGetValue(long.Parse(row["id"]), out step))
            {
                step = -1;
            }
            return Array(Str(row["id"]), new ErlInt(0), new ErlInt((int)FirstWeekState(a, row)), new ErlInt(step));
        });
        Dictionary<long, int> bought = Bought(a, ShopNet.GetServerTypeWithShopType(Def.ShopType.HalfPrice));
        ErlArray goods = Each(Tables.Rows("Game/Activity/FirstWeekActivityConfig"), day =>
        {
            int times;
            bought.TryGetValue(long.Parse(day["goodsId"]), out times);
            return Array(Str(day["goodsId"]), new ErlInt(0), new ErlInt(0), new ErlInt(times));
        });
        return Array(tasks, goods);
    }

    /// <summary>
    /// 客户端算得已达成的任务（sids："sid,sid,..."）：返回其中确已达成的
    /// </summary>
    [Request("/game/task/update")]
    ErlType FirstWeekDone(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        List<string> sids = new List<string>(Text(req, "sids").Split(','));
        return Each(FirstWeekTasks().FindAll(row => sids.Contains(row["id"]) && FirstWeekState(a, row) == TaskState.FinishButNotAward), row => Str(row["id"]));
    }

    /// <summary>
    /// 领七日目标的奖励；未达成或已领过时拒绝
    /// </summary>
    [Request("/game/task/complete")]
    ErlType FirstWeekAward(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Dictionary<string, string> row = FirstWeekTasks().Find(task => task["id"] == Text(req, "sid"));
        if (row == null || FirstWeekState(a, row) != TaskState.FinishButNotAward)
        {
            throw new RefusedException("achieve_not_finish");
        }
        a.FirstWeekClaimed.Add(long.Parse(row["id"]));
        return TaskRewards(a, row);
    }

    /// <summary>
    /// 结束了的任务定下进度（sid_step："sid,进度,sid,进度,..."）
    /// </summary>
    [Request("/game/task/set_step")]
    ErlType SetFirstWeekSteps(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        string[] cells = Text(req, "sid_step").Split(',');
        for (int i = 0; i + 1 < cells.Length; i += 2)
        {
            a.FirstWeekSteps[long.Parse(cells[i])] = int.Parse(cells[i + 1]);
        }
        return Array();
    }
}
