// Stand-in for the game's server: activities (/game/active_port/*): the exchange activity, its stages and the exchanges made.
using System.Collections.Generic;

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
    /// get_user 的 active_short：活动短信息 [[sid, 图标, 序号, 脚本名, 子脚本名, 期数, [开始, 持续, 领奖开始, 领奖结束], 红点]]
    /// </summary>
    [UserSection("active_short")]
    ErlType ActiveShort(Account a)
    {
        return Array(Array(new ErlInt(ExchangeActiveSid), new ErlString("++"), new ErlInt(1), new ErlString("active_exchange"), new ErlString(""), new ErlInt(1), ActiveTimes(), new ErlString("false")));
    }

    [Request("/game/active_port/get_short_actives")]
    ErlType ShortActives(Session s, ErlKVMessage req)
    {
        return ActiveShort(Role(s));
    }

    /// <summary>
    /// 一类活动的详情：[[[基本信息[sid, 图标, 标题, 序号, 脚本名, 活动名, 时间, 描述, 期数], 各档[档sid, 消耗(奖励格式1), 次数上限, [换得(奖励格式1)]]], 玩家的[[档sid, 已兑换次数]]]]
    /// </summary>
    [Request("/game/active_port/get_active_by_mod")]
    ErlType ActiveByMod(Session s, ErlKVMessage req)
    {
        return Text(req, "mod") == "active_exchange" ? Array(ExchangeActive(Role(s))) : Array();
    }

    [Request("/game/active_port/get_active_by_sid")]
    ErlType ActiveBySid(Session s, ErlKVMessage req)
    {
        return Int(req, "sid") == ExchangeActiveSid ? Array(ExchangeActive(Role(s))) : Array();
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

    ErlType ExchangeActive(Account a)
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
        ErlType info = Array(new ErlInt(ExchangeActiveSid), new ErlString("++"), new ErlString("1"), new ErlInt(1), new ErlString("active_exchange"), new ErlString("兑换活动"), ActiveTimes(), new ErlString("用武将经验书兑换铜钱与金锭"), new ErlInt(1));
        return Array(Array(info, new ErlArray(stages.ToArray())), new ErlArray(done.ToArray()));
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
