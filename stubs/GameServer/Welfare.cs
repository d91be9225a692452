// Stand-in for the game's server: welfare, the daily sign-in (/game/sign_in/*) with its rewards from SignInConfig.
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
}
