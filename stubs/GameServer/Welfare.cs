// Stand-in for the game's server: welfare, the daily sign-in (/game/sign_in/*) with its rewards from SignInConfig, and the online gifts (/game/online_award/*).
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
        a.SignInDate = DateTime.Now.Date;
        a.SignInTimes = times + 1;
        int item = row["IsRelatedToCountry"] == "1" ? a.Country - 1 : 0;
        return Array(Award(a, long.Parse(row["propId"].Split('+')[item]), int.Parse(row["Count"].Split('+')[item])));
    }

    static int SignedToday(Account a)
    {
        return a.SignInDate == DateTime.Now.Date ? a.SignInTimes : 0;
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
}
