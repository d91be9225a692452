// Stand-in for the game's server: activities (/game/active_port/*): the list from the activity table, each kind's details; the exchange activity, its stages and the exchanges made.
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// 一类活动（ActivityConfig 的 ScripeType）的详情：GameWorld 的方法 (Account, 活动的表行) -> get_active_by_mod/sid 的一项
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class ActiveDetailAttribute : Attribute
{
    public readonly string Script;

    public ActiveDetailAttribute(string script)
    {
        Script = script;
    }
}

public partial class Account
{
    /// <summary>
    /// 兑换活动各档兑换过的次数：档 sid -> 次数
    /// </summary>
    public Dictionary<int, int> Exchanged = new Dictionary<int, int>();
}

public partial class GameWorld
{
    /// <summary>
    /// 服务器的兑换活动（sid 1701）：各档 [档 sid, 消耗 道具id*数量, 次数上限, 换得 道具或资源id*数量]
    /// </summary>
    const int ExchangeActiveSid = 1701;
    static readonly long[][] ExchangeStages = { new long[] { 1, 20101, 1, 3, 90005, 1000 }, new long[] { 2, 20101, 2, 1, 90101, 50 } };

    /// <summary>
    /// 活动开启的时刻（服务器启动时），开 7 天
    /// </summary>
    readonly long activeStart = Now();

    /// <summary>
    /// 各活动的详情：脚本名 -> 标了 [ActiveDetail] 的方法
    /// </summary>
    Dictionary<string, ActiveDetail> activeDetails;

    delegate ErlType ActiveDetail(Account a, Dictionary<string, string> row);

    /// <summary>
    /// 服务器开的活动：ActivityConfig 里 TimeType 为 2 的行，一行一个活动（TimeType 1 的每日活动由客户端自己从表里开）
    /// </summary>
    static List<Dictionary<string, string>> ServerActives()
    {
        return Tables.Rows("Game/Activity/ActivityConfig").FindAll(row => row["TimeType"] == "2");
    }

    /// <summary>
    /// get_user 的 active_short：活动短信息 [[sid, 图标, 序号, 脚本名, 子脚本名, 期数, [开始, 持续, 领奖开始, 领奖结束], 红点]]
    /// </summary>
    [UserSection("active_short")]
    ErlType ActiveShort(Account a)
    {
        List<ErlType> list = new List<ErlType>();
        foreach (Dictionary<string, string> row in ServerActives())
        {
            list.Add(Array(new ErlInt(int.Parse(row["id"])), ActiveIcon(row), new ErlInt(int.Parse(row["serialNumber"])), new ErlString(row["ScripeType"]), new ErlString(row["ScripeChildType"]), new ErlInt(1), ActiveTimes(), new ErlString("false")));
        }
        return new ErlArray(list.ToArray());
    }

    [Request("/game/active_port/get_short_actives")]
    ErlType ShortActives(Session s, ErlKVMessage req)
    {
        return ActiveShort(Role(s));
    }

    /// <summary>
    /// 一类活动的详情，每个活动一项：[[基本信息, 活动的配置...], 玩家的数据...]（各类的形状见其 [ActiveDetail] 方法）
    /// </summary>
    [Request("/game/active_port/get_active_by_mod")]
    ErlType ActiveByMod(Session s, ErlKVMessage req)
    {
        string mod = Text(req, "mod");
        return ActiveDetails(Role(s), row => row["ScripeType"] == mod);
    }

    [Request("/game/active_port/get_active_by_sid")]
    ErlType ActiveBySid(Session s, ErlKVMessage req)
    {
        string sid = Text(req, "sid");
        return ActiveDetails(Role(s), row => row["id"] == sid);
    }

    ErlType ActiveDetails(Account a, System.Predicate<Dictionary<string, string>> which)
    {
        if (activeDetails == null)
        {
            activeDetails = new Dictionary<string, ActiveDetail>();
            foreach (MethodInfo method in typeof(GameWorld).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                ActiveDetailAttribute detail = method.GetCustomAttribute<ActiveDetailAttribute>();
                if (detail != null)
                {
                    activeDetails.Add(detail.Script, (ActiveDetail)method.CreateDelegate(typeof(ActiveDetail), this));
                }
            }
        }
        List<ErlType> list = new List<ErlType>();
        ActiveDetail answer;
        foreach (Dictionary<string, string> row in ServerActives().FindAll(which))
        {
            if (activeDetails.TryGetValue(row["ScripeType"], out answer))
            {
                list.Add(answer(a, row));
            }
        }
        return new ErlArray(list.ToArray());
    }

    /// <summary>
    /// 活动的基本信息 [sid, 图标, 标题, 序号, 脚本名, 活动名, 时间, 描述, 期数]，取自它的表行
    /// </summary>
    ErlType ActiveInfo(Dictionary<string, string> row)
    {
        return Array(new ErlInt(int.Parse(row["id"])), ActiveIcon(row), new ErlString(row["tittle"]), new ErlInt(int.Parse(row["serialNumber"])), new ErlString(row["ScripeType"]), new ErlString(row["name"]), ActiveTimes(), new ErlString(row["desc"]), new ErlInt(1));
    }

    /// <summary>
    /// 图标：表里空时发 "++"（客户端按 + 拆成各图，空串不拆）
    /// </summary>
    static ErlType ActiveIcon(Dictionary<string, string> row)
    {
        return new ErlString(row["icon"].Length == 0 ? "++" : row["icon"]);
    }

    /// <summary>
    /// 兑换一档：花掉消耗，给换得的（奖励格式2）；次数用完或消耗不够时拒绝
    /// </summary>
    [Request("/game/active_port/exchange")]
    ErlType ActiveExchange(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        long[] stage = System.Array.Find(ExchangeStages, v => v[0] == Int(req, "sid"));
        int done;
        a.Exchanged.TryGetValue((int)stage[0], out done);
        if (Int(req, "active_sid") != ExchangeActiveSid || done >= stage[3])
        {
            throw new RefusedException("active_exchange_limit");
        }
        TakeGoods(a, stage[1], (int)stage[2]);
        a.Exchanged[(int)stage[0]] = done + 1;
        return Array(Award(a, stage[4], (int)stage[5]));
    }

    /// <summary>
    /// 兑换活动：[[基本信息, 各档[档sid, 消耗(奖励格式1), 次数上限, [换得(奖励格式1)]]], 玩家的[[档sid, 已兑换次数]]]
    /// </summary>
    [ActiveDetail("active_exchange")]
    ErlType ExchangeActive(Account a, Dictionary<string, string> row)
    {
        List<ErlType> stages = new List<ErlType>();
        List<ErlType> done = new List<ErlType>();
        foreach (long[] stage in ExchangeStages)
        {
            stages.Add(Array(new ErlInt((int)stage[0]), Array(AwardPreview(stage[1], stage[2])), new ErlInt((int)stage[3]), Array(Array(AwardPreview(stage[4], stage[5])))));
            int count;
            a.Exchanged.TryGetValue((int)stage[0], out count);
            done.Add(Array(new ErlInt((int)stage[0]), new ErlInt(count)));
        }
        return Array(Array(ActiveInfo(row), new ErlArray(stages.ToArray())), new ErlArray(done.ToArray()));
    }

    /// <summary>
    /// 奖励格式1（只给客户端看）：资源 [名, 数量]，道具 [goods, [id, 数量]]
    /// </summary>
    static ErlType AwardPreview(long id, long num)
    {
        string name = ResName(id);
        return name != null ? Array(new ErlString(name), new ErlInt((int)num)) : Array(new ErlString("goods"), Array(new ErlString(id.ToString()), new ErlInt((int)num)));
    }

    ErlType ActiveTimes()
    {
        return Array(new ErlInt((int)activeStart), new ErlInt(7 * 24 * 3600), new ErlInt((int)activeStart), new ErlInt(7 * 24 * 3600));
    }
}
