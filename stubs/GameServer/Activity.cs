// Stand-in for the game's server: activities (/game/active_port/*): the list from the activity table, each kind's details; the exchange activity, its stages and the exchanges made.
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// 一类活动（ActivityConfig 的 ScripeType）的详情：GameWorld 的方法 (Account, 活动的表行) -> get_active_by_mod/sid 的一项
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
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

    /// <summary>
    /// 领过奖的活动 sid
    /// </summary>
    public readonly HashSet<int> ActiveClaimed = new HashSet<int>();

    /// <summary>
    /// 寻宝：积分、寻宝的那天与那天寻过的次数、记录 [时刻, 道具或资源id, 数量]、积分商店兑换过的次数（道具id -> 次数）
    /// </summary>
    public int SeekIntegral;
    public DateTime SeekDay;
    public int SeekToday;
    public readonly List<long[]> SeekRecord = new List<long[]>();
    public readonly Dictionary<long, int> SeekShopBought = new Dictionary<long, int>();

    /// <summary>
    /// 时间签到：签过的天数与最后签到的日子
    /// </summary>
    public int TimeSignDays;
    public DateTime TimeSignedOn;

    /// <summary>
    /// 兑换过的礼包码
    /// </summary>
    public readonly HashSet<string> GiftCodesUsed = new HashSet<string>();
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
            list.Add(Array(new ErlInt(int.Parse(row["id"])), ActiveIcon(row), new ErlInt(int.Parse(row["serialNumber"])), new ErlString(row["ScripeType"]), new ErlString(row["ScripeChildType"]), new ErlInt(1), ActiveTimes(row), new ErlString("false")));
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
                foreach (ActiveDetailAttribute detail in method.GetCustomAttributes<ActiveDetailAttribute>())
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
        return Array(new ErlInt(int.Parse(row["id"])), ActiveIcon(row), new ErlString(row["tittle"]), new ErlInt(int.Parse(row["serialNumber"])), new ErlString(row["ScripeType"]), new ErlString(row["name"]), ActiveTimes(row), new ErlString(row["desc"]), new ErlInt(1));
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

    /// <summary>
    /// 活动的时间 [开始, 持续, 领奖开始（自开始起）, 领奖持续]：表行的 OpenTime 给出 [开始（自服务器启动起的秒数）, 持续]，没有时为启动时起 7 天；
    /// 结束后有一天领奖
    /// </summary>
    ErlType ActiveTimes(Dictionary<string, string> row)
    {
        string[] open = (row["OpenTime"].Length == 0 ? "0+" + 7 * 24 * 3600 : row["OpenTime"]).Split('+');
        return Array(new ErlInt((int)activeStart + int.Parse(open[0])), new ErlInt(int.Parse(open[1])), new ErlInt(int.Parse(open[1])), new ErlInt(24 * 3600));
    }

    /// <summary>
    /// 活动是否正在进行
    /// </summary>
    bool ActiveRunning(Dictionary<string, string> row)
    {
        ErlArray times = (ErlArray)ActiveTimes(row);
        long start = ((ErlInt)times.Value[0]).Value, now = Now();
        return now >= start && now <= start + ((ErlInt)times.Value[1]).Value;
    }

    /// <summary>
    /// 排行活动的排名奖励：表行 RankAward 各行 [名次起, 名次止, AwardConfig id]（客户端同样读它），给 [名次起, 名次止, [奖励(格式1)]]
    /// </summary>
    static ErlType RankAwards(Dictionary<string, string> row)
    {
        List<ErlType> awards = new List<ErlType>();
        foreach (string rank in row["RankAward"].Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] cells = rank.Split('+');
            List<ErlType> items = new List<ErlType>();
            foreach (string award in Tables.Row("Game/AwardConfig", cells[2])["awards"].Split('|'))
            {
                items.Add(AwardPreview(long.Parse(award.Split('+')[0]), long.Parse(award.Split('+')[1])));
            }
            awards.Add(Array(new ErlInt(int.Parse(cells[0])), new ErlInt(int.Parse(cells[1])), new ErlArray(items.ToArray())));
        }
        return new ErlArray(awards.ToArray());
    }

    /// <summary>
    /// 积分目标：表行 ScoreArray 各档的分数，每档的奖励是 AwardConfig 中 id 为活动 id*10+档序（从 1 起）的一行：[0, 分数, [奖励(格式1)]]
    /// </summary>
    static ErlType ScoreTargets(Dictionary<string, string> row)
    {
        List<ErlType> targets = new List<ErlType>();
        string[] scores = row["ScoreArray"].Split(new[] { '+' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < scores.Length; i++)
        {
            Dictionary<string, string> award = Tables.Row("Game/AwardConfig", (long.Parse(row["id"]) * 10 + i + 1).ToString());
            if (award != null)
            {
                string[] cells = award["awards"].Split('+');
                targets.Add(Array(new ErlInt(0), new ErlInt(int.Parse(scores[i])), Array(AwardPreview(long.Parse(cells[0]), long.Parse(cells[1])))));
            }
        }
        return new ErlArray(targets.ToArray());
    }

    /// <summary>
    /// 个人排行活动（active_feats 武功）：[[基本信息, [排名奖励, 积分目标]], [当前分数]]
    /// </summary>
    [ActiveDetail("active_feats")]
    ErlType FeatsActive(Account a, Dictionary<string, string> row)
    {
        return Array(Array(ActiveInfo(row), Array(RankAwards(row), ScoreTargets(row))), Array(new ErlInt(a.Feats)));
    }

    /// <summary>
    /// 军团城池活动（active_corps_town_score）：[[基本信息, 排名奖励]]；排名为各军团占着的城池数
    /// </summary>
    [ActiveDetail("active_corps_town_score")]
    ErlType GuildTownActive(Account a, Dictionary<string, string> row)
    {
        return Array(Array(ActiveInfo(row), RankAwards(row)));
    }

    /// <summary>
    /// 主城等级、关卡星数的排行活动：[[基本信息, 排名奖励], 领奖状态（0 不可领、1 可领、2 已领）]；结束后排名得奖的可领
    /// </summary>
    [ActiveDetail("active_castle_rank")]
    [ActiveDetail("active_duplicate_star_rank")]
    ErlType PlaceActive(Account a, Dictionary<string, string> row)
    {
        return Array(Array(ActiveInfo(row), RankAwards(row)), new ErlInt(a.ActiveClaimed.Contains(int.Parse(row["id"])) ? 2 : ActiveRunning(row) || PlaceAward(a, row) == null ? 0 : 1));
    }

    /// <summary>
    /// 军团讨伐地图首领的活动：[[基本信息]]（排名奖励客户端从表行 RankAward 读）
    /// </summary>
    [ActiveDetail("active_corps_boss")]
    ErlType MapBossActive(Account a, Dictionary<string, string> row)
    {
        return Array(Array(ActiveInfo(row)));
    }

    /// <summary>
    /// 活动排行（/game/rank/get_rank 的 type 为活动 sid）：[[自己的名次, 0, 分数], [行...]]，行的形状按客户端 RankModel：
    /// 武功 [uid, 名字, 军团uid, 军团名, 分数, 国家]；主城等级、关卡星数 [uid, 名字, 军团uid, 军团名, 国家, 军团旗, 分数]；
    /// 军团城池为各军团占着的城池数 [军团uid, 名字, 国家, 旗, 等级, 城池数]；地图首领为军团的讨伐数（行的形状同军团城池），这里没有首领，无人上榜
    /// </summary>
    ErlType ActiveRanking(Account a, Dictionary<string, string> row, ErlKVMessage req)
    {
        List<Account> roles = new List<Account>(accounts.Values).FindAll(r => r.HasRole);
        roles.Sort((x, y) => x.Uid.CompareTo(y.Uid));
        switch (row["ScripeType"])
        {
            case "active_feats":
                return Ranking(roles, r => r.Feats, a, req, r => Array(Str(r.Uid), Str(r.Name), Str(r.Guild == null ? 0 : r.Guild.Uid), Str(r.Guild == null ? "" : r.Guild.Name), new ErlInt(r.Feats), new ErlInt(r.Country)));
            case "active_castle_rank":
            case "active_duplicate_star_rank":
                Func<Account, int> score = ActiveScore(row);
                return Ranking(roles, score, a, req, r => Array(Str(r.Uid), Str(r.Name), Str(r.Guild == null ? 0 : r.Guild.Uid), Str(r.Guild == null ? "" : r.Guild.Name),
                    new ErlInt(r.Country), new ErlInt(r.Guild == null ? 0 : r.Guild.Banner), new ErlInt(score(r))));
        }
        if (row["ScripeType"] == "active_corps_town_score")
        {
            Func<Guild, int> towns = g => System.Linq.Enumerable.Count(townHolders.Values, holder => holder == g);
            return Ranking(guilds, towns, a.Guild, req, g => Array(Str(g.Uid), Str(g.Name), new ErlInt(g.President.Country), new ErlInt(g.Banner), new ErlInt(g.Level), new ErlInt(towns(g))));
        }
        return Array(Array(new ErlInt(0), new ErlInt(0), new ErlInt(0)), Array());
    }

    /// <summary>
    /// 主城（君主府）等级，或各关卡星数之和
    /// </summary>
    static Func<Account, int> ActiveScore(Dictionary<string, string> row)
    {
        if (row["ScripeType"] == "active_castle_rank")
        {
            return r => BuildingLevel(r, (long)BuildingSID.LordMansion);
        }
        return r => System.Linq.Enumerable.Sum(r.Levels.Values, level => level.Stars);
    }

    /// <summary>
    /// 角色的名次（从 1 起）在表行 RankAward 中得奖的那一行（AwardConfig id），没有时为 null
    /// </summary>
    string PlaceAward(Account a, Dictionary<string, string> row)
    {
        List<Account> roles = new List<Account>(accounts.Values).FindAll(r => r.HasRole);
        roles.Sort((x, y) => x.Uid.CompareTo(y.Uid));
        List<Account> ranked = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderByDescending(roles, ActiveScore(row)));
        int place = ranked.IndexOf(a) + 1;
        foreach (string rank in row["RankAward"].Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] cells = rank.Split('+');
            if (place >= int.Parse(cells[0]) && place <= int.Parse(cells[1]))
            {
                return cells[2];
            }
        }
        return null;
    }

    /// <summary>
    /// 领活动的奖励（active_sid）：限时招募的积分奖励（Heroes.cs）；时间签到的一天；排行活动的名次奖励（sid、index 不用）：活动结束后、得奖且未领过时
    /// 给 AwardConfig 那一行的奖励（格式2）
    /// </summary>
    [Request("/game/active_port/get")]
    ErlType ActiveGet(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Dictionary<string, string> row = ServerActives().Find(r => r["id"] == Text(req, "active_sid"));
        if (row != null && row["ScripeType"] == "active_ld")
        {
            return RecruitScoreAward(a, req);
        }
        if (row != null && row["ScripeType"] == "active_sign_in")
        {
            return TimeSign(a, row, req);
        }
        if (row == null || (row["ScripeType"] != "active_castle_rank" && row["ScripeType"] != "active_duplicate_star_rank"))
        {
            throw new RefusedException("active_not_award");
        }
        string award = PlaceAward(a, row);
        if (ActiveRunning(row) || award == null || !a.ActiveClaimed.Add(int.Parse(row["id"])))
        {
            throw new RefusedException("active_not_award");
        }
        List<ErlType> awards = new List<ErlType>();
        foreach (string item in Tables.Row("Game/AwardConfig", award)["awards"].Split('|'))
        {
            awards.Add(Award(a, long.Parse(item.Split('+')[0]), int.Parse(item.Split('+')[1])));
        }
        return new ErlArray(awards.ToArray());
    }

    /// <summary>
    /// 寻宝（active_seek_precious）：寻宝令（ItemConfig 子类型 PalaceTreasure_Coin）的 id；一次、十次花的寻宝令，每次得的积分，每天可寻次数，
    /// 一个寻宝令的元宝价
    /// </summary>
    static long SeekToken
    {
        get { return long.Parse(Tables.Rows("Game/ItemConfig").Find(row => row["childType"] == ((int)ItemChildType.PalaceTreasure_Coin).ToString())["id"]); }
    }

    const int SeekOnceCost = 1, SeekTenCost = 9, SeekIntegralEach = 10, SeekDayMost = 50, SeekTokenRmb = 20;

    /// <summary>
    /// 转盘的 20 格：[道具或资源id, 数量]；四个大格（0、6、10、16）放好东西
    /// </summary>
    static readonly long[][] SeekCells =
    {
        new long[] { 90101, 100 }, new long[] { 90005, 500 }, new long[] { 20101, 1 }, new long[] { 90001, 500 }, new long[] { 90002, 500 },
        new long[] { 90005, 800 }, new long[] { 5801, 2 }, new long[] { 90003, 500 }, new long[] { 90004, 500 }, new long[] { 20101, 2 },
        new long[] { 5003, 1 }, new long[] { 90005, 300 }, new long[] { 90001, 800 }, new long[] { 90002, 800 }, new long[] { 20101, 1 },
        new long[] { 90005, 600 }, new long[] { 5802, 2 }, new long[] { 90003, 800 }, new long[] { 90004, 800 }, new long[] { 90005, 1000 },
    };

    /// <summary>
    /// 积分商店：[道具id, 数量, 所需积分, 可兑换次数]
    /// </summary>
    static readonly long[][] SeekShop = { new long[] { 5801, 1, 50, 3 }, new long[] { 5802, 1, 50, 3 }, new long[] { 5003, 1, 100, 1 } };

    static readonly Random seekCells = new Random();

    /// <summary>
    /// 只给客户端看的奖励（格式2）：道具为 mail_goods（客户端不把它放进背包），资源带上角色现有的数（客户端按它对齐）
    /// </summary>
    static ErlType ShownAward(Account a, long id, long num)
    {
        string name = ResName(id);
        if (name == "rmb")
        {
            return Array(new ErlString(name), new ErlInt((int)num), new ErlInt(0), new ErlInt(a.Rmb), new ErlInt(0));
        }
        if (name != null)
        {
            return Array(new ErlString(name), new ErlInt((int)num), new ErlInt((int)typeof(Account).GetField(char.ToUpper(name[0]) + name.Substring(1)).GetValue(a)));
        }
        return Array(new ErlString("mail_goods"), Str(id), new ErlInt((int)num));
    }

    static void NewSeekDay(Account a)
    {
        if (a.SeekDay != Day(Now()))
        {
            a.SeekDay = Day(Now());
            a.SeekToday = 0;
        }
    }

    /// <summary>
    /// 寻宝：[[基本信息, [[每次的积分, [一次花的], [十次花的], 每天可寻次数], [转盘20格], [[寻宝令], [它的元宝价]]]],
    /// [[[时刻, [得到的]]...], 积分, 寻宝那天（一年中的第几天）, 那天寻过的次数]]（奖励都为格式2，只给看）
    /// </summary>
    [ActiveDetail("active_seek_precious")]
    ErlType SeekActive(Account a, Dictionary<string, string> row)
    {
        NewSeekDay(a);
        ErlType cost = Array(new ErlInt(SeekIntegralEach), Array(ShownAward(a, SeekToken, SeekOnceCost)), Array(ShownAward(a, SeekToken, SeekTenCost)), new ErlInt(SeekDayMost));
        ErlArray cells = new ErlArray(System.Array.ConvertAll(SeekCells, cell => ShownAward(a, cell[0], cell[1])));
        ErlType exchange = Array(Array(ShownAward(a, SeekToken, 1)), Array(ShownAward(a, 90101, SeekTokenRmb)));
        ErlArray record = Each(a.SeekRecord, r => Array(new ErlInt((int)r[0]), Array(ShownAward(a, r[1], r[2]))));
        return Array(Array(ActiveInfo(row), Array(cost, cells, exchange)), Array(record, new ErlInt(a.SeekIntegral), new ErlInt(a.SeekDay.DayOfYear), new ErlInt(a.SeekToday)));
    }

    Dictionary<string, string> RunningActive(ErlKVMessage req, string script)
    {
        Dictionary<string, string> row = ServerActives().Find(r => r["id"] == Text(req, "active_sid") && r["ScripeType"] == script);
        if (row == null || !ActiveRunning(row))
        {
            throw new RefusedException("active_not_open");
        }
        return row;
    }

    /// <summary>
    /// 寻宝 times 次（1 或 10）：花寻宝令，当天次数用完时拒绝；每次在转盘上随机得一格，得积分；[[得到的(格式2)], [格子(从 1 起)]]
    /// </summary>
    [Request("/game/active_port/seek_precious")]
    ErlType SeekPrecious(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        RunningActive(req, "active_seek_precious");
        NewSeekDay(a);
        int times = Int(req, "times");
        if ((times != 1 && times != 10) || a.SeekToday + times > SeekDayMost)
        {
            throw new RefusedException("seek_times_limit");
        }
        TakeGoods(a, SeekToken, times == 1 ? SeekOnceCost : SeekTenCost);
        a.SeekToday += times;
        a.SeekIntegral += SeekIntegralEach * times;
        List<ErlType> awards = new List<ErlType>(), cells = new List<ErlType>();
        for (int i = 0; i < times; i++)
        {
            int cell = seekCells.Next(SeekCells.Length);
            awards.Add(Award(a, SeekCells[cell][0], (int)SeekCells[cell][1]));
            cells.Add(new ErlInt(cell + 1));
            a.SeekRecord.Insert(0, new[] { Now(), SeekCells[cell][0], SeekCells[cell][1] });
        }
        return Array(new ErlArray(awards.ToArray()), new ErlArray(cells.ToArray()));
    }

    /// <summary>
    /// 用元宝买 num 个寻宝令：[得到的(格式2)]
    /// </summary>
    [Request("/game/active_port/buy_seek_token")]
    ErlType BuySeekToken(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        RunningActive(req, "active_seek_precious");
        int num = Int(req, "num");
        if (num <= 0)
        {
            throw new RefusedException("input_error");
        }
        Spend(a, ResType.Res_Rmb, num * SeekTokenRmb);
        return Array(Award(a, SeekToken, num));
    }

    /// <summary>
    /// 寻宝的积分商店：[[道具(格式2，只给看)], [所需积分], [可兑换次数], [已兑换次数]]；讨伐首领的是首领的页（MapMonsters.cs）
    /// </summary>
    [Request("/game/active_port/get_active_extra")]
    ErlType SeekShopInfo(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        if (Text(req, "active_sid") == BossActive()["id"])
        {
            return BossRanking(a, req);
        }
        RunningActive(req, "active_seek_precious");
        return Array(new ErlArray(System.Array.ConvertAll(SeekShop, g => ShownAward(a, g[0], g[1]))), new ErlArray(System.Array.ConvertAll(SeekShop, g => (ErlType)new ErlInt((int)g[2]))),
            new ErlArray(System.Array.ConvertAll(SeekShop, g => (ErlType)new ErlInt((int)g[3]))), new ErlArray(System.Array.ConvertAll(SeekShop, g => (ErlType)new ErlInt(SeekBought(a, g[0])))));
    }

    static int SeekBought(Account a, long item)
    {
        int bought;
        a.SeekShopBought.TryGetValue(item, out bought);
        return bought;
    }

    /// <summary>
    /// 用积分兑换商店的道具（sid 为道具id）num 次：积分或次数不够时拒绝；[得到的(格式2)]
    /// </summary>
    [Request("/game/active_port/score_shop")]
    ErlType SeekShopBuy(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        RunningActive(req, "active_seek_precious");
        long[] goods = System.Array.Find(SeekShop, g => g[0] == Int(req, "sid"));
        int num = Int(req, "num");
        if (goods == null || num <= 0 || SeekBought(a, goods[0]) + num > goods[3])
        {
            throw new RefusedException("input_error");
        }
        if (a.SeekIntegral < goods[2] * num)
        {
            throw new RefusedException("achieve_integral_no_enough");
        }
        a.SeekIntegral -= (int)goods[2] * num;
        a.SeekShopBought[goods[0]] = SeekBought(a, goods[0]) + num;
        return Array(Award(a, goods[0], (int)goods[1] * num));
    }

    /// <summary>
    /// 春节红包（active_spring_red_packet）：[[基本信息, [[红包（RedPackConfig id）, 够 min 的第一档充值（RechargeConfig id）, 角色已得个数, 可得个数]...]],
    /// [[我的红包]...], [军团的红包]..., [领过的红包]]]。红包只由充值（min 以上）得到，充值不付款，所以没有谁有红包
    /// </summary>
    [ActiveDetail("active_spring_red_packet")]
    ErlType RedPackActive(Account a, Dictionary<string, string> row)
    {
        ErlArray packs = Each(Tables.Rows("Game/RedPackConfig"), pack => Array(new ErlInt(int.Parse(pack["id"])),
            Str(Tables.Rows("Game/Recharge/RechargeConfig").Find(goods => int.Parse(goods["amount"]) >= int.Parse(pack["min"]))["id"]), new ErlInt(0), new ErlInt(1)));
        return Array(Array(ActiveInfo(row), packs), Array(Array(), Array(), Array()));
    }

    /// <summary>
    /// 时间签到（active_sign_in）的各天：AwardConfig 中 id 为活动 id*10+第几天（从 1 起）的行，有几行就几天
    /// </summary>
    static List<string[]> TimeSignAwards(Dictionary<string, string> row)
    {
        List<string[]> days = new List<string[]>();
        for (Dictionary<string, string> day; (day = Tables.Row("Game/AwardConfig", (long.Parse(row["id"]) * 10 + days.Count + 1).ToString())) != null;)
        {
            days.Add(day["awards"].Split('|'));
        }
        return days;
    }

    /// <summary>
    /// 时间签到：[[基本信息, [[天 sid, [奖励(格式1)]]...]], [签过的天数, 今天可签时为今天（一年中的第几天），否则 0]]
    /// </summary>
    [ActiveDetail("active_sign_in")]
    ErlType TimeSignActive(Account a, Dictionary<string, string> row)
    {
        List<string[]> days = TimeSignAwards(row);
        ErlArray list = new ErlArray(days.ConvertAll(day => (ErlType)Array(new ErlInt(days.IndexOf(day) + 1),
            new ErlArray(System.Array.ConvertAll(day, item => AwardPreview(long.Parse(item.Split('+')[0]), long.Parse(item.Split('+')[1])))))).ToArray());
        bool canSign = a.TimeSignedOn != Day(Now()) && a.TimeSignDays < days.Count;
        return Array(Array(ActiveInfo(row), list), Array(new ErlInt(a.TimeSignDays), new ErlInt(canSign ? Day(Now()).DayOfYear : 0)));
    }

    /// <summary>
    /// 时间签到签下一天（sid 为那天）：一天签一次，依次签；给那天的奖励（格式2）
    /// </summary>
    ErlType TimeSign(Account a, Dictionary<string, string> row, ErlKVMessage req)
    {
        List<string[]> days = TimeSignAwards(row);
        if (!ActiveRunning(row) || a.TimeSignedOn == Day(Now()) || Int(req, "sid") != a.TimeSignDays + 1 || a.TimeSignDays >= days.Count)
        {
            throw new RefusedException("active_not_award");
        }
        List<ErlType> awards = new List<ErlType>();
        foreach (string item in days[a.TimeSignDays])
        {
            awards.Add(Award(a, long.Parse(item.Split('+')[0]), int.Parse(item.Split('+')[1])));
        }
        a.TimeSignDays++;
        a.TimeSignedOn = Day(Now());
        return new ErlArray(awards.ToArray());
    }

    /// <summary>
    /// 充值活动的各档：表行 ScoreArray 的金额，每档奖励为 AwardConfig 中 id 为活动 id*10+档序的一行：[档序, 金额, [奖励(格式1)]]
    /// </summary>
    static List<ErlType[]> RechargeTiers(Dictionary<string, string> row)
    {
        List<ErlType[]> tiers = new List<ErlType[]>();
        string[] amounts = row["ScoreArray"].Split('+');
        for (int i = 0; i < amounts.Length; i++)
        {
            List<ErlType> items = new List<ErlType>();
            foreach (string award in Tables.Row("Game/AwardConfig", (long.Parse(row["id"]) * 10 + i + 1).ToString())["awards"].Split('|'))
            {
                items.Add(AwardPreview(long.Parse(award.Split('+')[0]), long.Parse(award.Split('+')[1])));
            }
            tiers.Add(new ErlType[] { new ErlInt(i + 1), new ErlInt(int.Parse(amounts[i])), new ErlArray(items.ToArray()) });
        }
        return tiers;
    }

    /// <summary>
    /// 累计充值：[[基本信息, [[档, 累计金额, [奖励]]...]], [[领过的档], 累计充值（CashTotal，充值不付款，总为 0）]]
    /// </summary>
    [ActiveDetail("active_total_cash")]
    ErlType TotalCashActive(Account a, Dictionary<string, string> row)
    {
        return Array(Array(ActiveInfo(row), new ErlArray(RechargeTiers(row).ConvertAll(t => (ErlType)new ErlArray(t)).ToArray())), Array(Array(), new ErlInt(a.CashTotal)));
    }

    /// <summary>
    /// 单笔充值：[[基本信息, [[档, 单笔金额, [奖励], 可领次数 1]...]], [[档, 领过的次数, 够该档的单笔充值次数]...]]
    /// </summary>
    [ActiveDetail("active_one_cash")]
    ErlType OneCashActive(Account a, Dictionary<string, string> row)
    {
        List<ErlType[]> tiers = RechargeTiers(row);
        return Array(Array(ActiveInfo(row), new ErlArray(tiers.ConvertAll(t => (ErlType)Array(t[0], t[1], t[2], new ErlInt(1))).ToArray())),
            new ErlArray(tiers.ConvertAll(t => (ErlType)Array(t[0], new ErlInt(0), new ErlInt(a.CashBought.FindAll(id =>
                int.Parse(Tables.Row("Game/Recharge/RechargeConfig", id)["amount"]) >= ((ErlInt)t[1]).Value).Count))).ToArray()));
    }

    /// <summary>
    /// 每日充值：第 n 天充够 ScoreArray 第 n 项的金额，得可选的（AwardConfig 活动 id*10+1 的各项，选一）、固定的（*10+2）与累计的（*10+3）奖励：
    /// [[基本信息, [[天, 金额, [可选], [固定], [累计]]...]], [第几天, 当天充值（充值不付款，为 0）, 当天领过, 领过累计奖励]]
    /// </summary>
    [ActiveDetail("active_everday_cash")]
    ErlType EveryDayCashActive(Account a, Dictionary<string, string> row)
    {
        string[] amounts = row["ScoreArray"].Split('+'), groups = { "1", "2", "3" };
        ErlType[] awards = System.Array.ConvertAll(groups, g => (ErlType)new ErlArray(System.Array.ConvertAll(Tables.Row("Game/AwardConfig", row["id"] + g)["awards"].Split('|'),
            award => AwardPreview(long.Parse(award.Split('+')[0]), long.Parse(award.Split('+')[1])))));
        int day = (int)((Now() - ((ErlInt)((ErlArray)ActiveTimes(row)).Value[0]).Value) / 86400) + 1;
        ErlType[] days = new ErlType[amounts.Length];
        for (int i = 0; i < days.Length; i++)
        {
            days[i] = Array(new ErlInt(i + 1), new ErlInt(int.Parse(amounts[i])), awards[0], awards[1], awards[2]);
        }
        return Array(Array(ActiveInfo(row), new ErlArray(days)),
            Array(new ErlInt(day), new ErlInt(0), new ErlInt(0), new ErlInt(0)));
    }

    /// <summary>
    /// 每日充值（二）：每天充够 ScoreArray 的金额得 AwardConfig 活动 id*10+1 的奖励：[[基本信息, [[金额, [奖励]]]], [当天充值（为 0）, 领奖那天（没领过为 0）]]
    /// </summary>
    [ActiveDetail("active_everday_cash_two")]
    ErlType EveryDayCashTwoActive(Account a, Dictionary<string, string> row)
    {
        ErlType[] tier = RechargeTiers(row)[0];
        return Array(Array(ActiveInfo(row), Array(Array(tier[1], tier[2]))), Array(new ErlInt(0), new ErlInt(0)));
    }

    /// <summary>
    /// 礼包码兑换（活动里的礼包兑换，ActivityConfig 1002）：设置 giftcodes 列出礼包码（码|道具或资源id*数量+...，各码以 ; 分开），
    /// 每个角色每个码兑换一次；给礼包（格式2）
    /// </summary>
    [Request("/game/role_gift_port/code_exchange_gift")]
    ErlType GiftCode(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        string code = Text(req, "code");
        string gift = System.Array.Find(settings["giftcodes"].Split(';'), c => c.Split('|')[0] == code);
        if (gift == null)
        {
            throw new RefusedException("gift_code_error");
        }
        if (!a.GiftCodesUsed.Add(code))
        {
            throw new RefusedException("gift_code_used");
        }
        List<ErlType> awards = new List<ErlType>();
        foreach (string item in gift.Split('|')[1].Split('+'))
        {
            awards.Add(Award(a, long.Parse(item.Split('*')[0]), int.Parse(item.Split('*')[1])));
        }
        return new ErlArray(awards.ToArray());
    }
}
