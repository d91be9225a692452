// Stand-in for the game's server: the cross-server war (跨服战, /game/cross_battle_port/*): its season and rounds, the groups of guilds, the rankings.
using System;
using System.Collections.Generic;
using System.Threading;

public partial class Account
{
    /// <summary>
    /// 跨服战积分、攻城数
    /// </summary>
    public int CrossScore;
    public int CrossAttackCity;
    /// <summary>
    /// 搬往跨服战、还没取进战场的道具：道具 id -> 数量（替身只有一个背包，战场与本服同用）
    /// </summary>
    public readonly Dictionary<long, int> CrossGoods = new Dictionary<long, int>();
    /// <summary>
    /// 跨服战的间谍：招得的数量，招募队列 [开始时间, 所需秒数, 数量]（null 没有），侦查点 -> 结束时间
    /// </summary>
    public int Spies;
    public int[] SpyRecruit;
    public readonly Dictionary<int, int> SpyStations = new Dictionary<int, int>();
}

public partial class GameWorld
{
    /// <summary>
    /// 赛程，设置 crossWar（轮数*每轮小时*每轮开战小时，如 3*24*12）：赛季 1 从开服算起，共 CrossRounds 轮，每轮 CrossRoundTime 秒，
    /// 其中前 CrossOpenTime 秒开战；设置为空时没有赛季，跨服战关闭
    /// </summary>
    int[] CrossSchedule
    {
        get
        {
            string value;
            return settings.TryGetValue("crossWar", out value) && value != "" ? System.Array.ConvertAll(value.Split('*'), int.Parse) : new[] { 0, 24, 0 };
        }
    }

    int CrossRounds
    {
        get { return CrossSchedule[0]; }
    }

    int CrossRoundTime
    {
        get { return CrossSchedule[1] * 3600; }
    }

    int CrossOpenTime
    {
        get { return CrossSchedule[2] * 3600; }
    }
    const string ServerName = "Local";

    /// <summary>
    /// 当前轮次（1 起），赛季结束后为 CrossRounds + 1
    /// </summary>
    int CrossRound
    {
        get { return Math.Min(CrossRounds + 1, (int)((Now() - startTime) / CrossRoundTime) + 1); }
    }

    /// <summary>
    /// CrossBattleState：轮次开战中 Opened，轮间 Rest，赛季结束 Closed
    /// </summary>
    CrossBattleState CrossState
    {
        get
        {
            if (CrossRound > CrossRounds)
            {
                return CrossBattleState.Closed;
            }
            return Now() < CrossRoundOpen(CrossRound) + CrossOpenTime ? CrossBattleState.Opened : CrossBattleState.Rest;
        }
    }

    int CrossRoundOpen(int round)
    {
        return (int)startTime + (round - 1) * CrossRoundTime;
    }

    /// <summary>
    /// 各轮：[[开启时间, 开战时长], ...]
    /// </summary>
    ErlArray CrossRoundTimes()
    {
        List<ErlType> rounds = new List<ErlType>();
        for (int i = 1; i <= CrossRounds; i++)
        {
            rounds.Add(Array(new ErlInt(CrossRoundOpen(i)), new ErlInt(CrossOpenTime)));
        }
        return new ErlArray(rounds.ToArray());
    }

    /// <summary>
    /// 跨服战状态，同 CrossBattleModel.InitCrossBattleData：关闭时 [状态, 赛季 (没有赛程时 0), 各轮]；
    /// 否则 [状态, 赛季, 轮次, 各轮, 本轮开启时间, 开战时长, 能否参战(byte), 组内序号(byte), [地图袁绍事件状态(0 关闭), 时间]]
    /// </summary>
    [UserSection("cb1")]
    ErlType CrossBattleInfo(Account a)
    {
        if (crossStateTimer == null)
        {
            crossStateLast = CrossState;
            crossStateTimer = new Timer(_ => PushCrossState(), null, 1000, 1000);
        }
        CrossBattleState state = CrossState;
        if (state == CrossBattleState.Closed)
        {
            return Array(new ErlInt((int)state), new ErlInt(CrossRounds > 0 ? 1 : 0), CrossRoundTimes());
        }
        int round = CrossRound;
        return Array(new ErlInt((int)state), new ErlInt(1), new ErlInt(round), CrossRoundTimes(), new ErlInt(CrossRoundOpen(round)),
            new ErlInt(CrossOpenTime), new ErlByte((byte)(a.Guild != null ? 1 : 0)), new ErlByte(1), Array(new ErlInt(0), new ErlInt(0)));
    }

    /// <summary>
    /// Pushes cross_battle_state when the war's state changes (started at the first login, held so that it runs)
    /// </summary>
    Timer crossStateTimer;
    CrossBattleState crossStateLast;

    /// <summary>
    /// cross_battle_state [轮次, 状态, 本轮开启时间, 开战时长] to every role, when the state has changed (a round's war over: Rest; the season over: Closed)
    /// </summary>
    void PushCrossState()
    {
        lock (accounts)
        {
            CrossBattleState state = CrossState;
            if (state == crossStateLast)
            {
                return;
            }
            crossStateLast = state;
            int round = Math.Max(1, Math.Min(CrossRound, CrossRounds));
            foreach (Account a in accounts.Values)
            {
                PushTo(a, "cross_battle_state", Array(new ErlInt(round), new ErlInt((int)state), new ErlInt(CrossRoundOpen(round)), new ErlInt(CrossOpenTime)));
            }
        }
    }

    /// <summary>
    /// 结算（CrossBattleResultData）：[[赛季军团名次, 个人名次, 个人积分], [[各轮军团名次, 个人名次, 个人积分]]]，名次 0 为不在榜上；积分只记总数，算在本轮（到过的最后一轮）
    /// </summary>
    [Request("/game/cross_battle_port/get_end_rank_info")]
    ErlType CrossEndRanks(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        string guild = a.Guild == null ? "" : a.Guild.Uid;
        ErlType total = Array(new ErlInt(CrossRows(9).FindIndex(r => r.Key[2] == guild) + 1), new ErlInt(CrossRows(8).FindIndex(r => r.Key[2] == a.Uid.ToString()) + 1),
            new ErlInt(a.CrossScore));
        List<ErlType> rounds = new List<ErlType>();
        for (int round = 1; round <= Math.Min(CrossRound, CrossRounds); round++)
        {
            rounds.Add(round == Math.Min(CrossRound, CrossRounds) ? total : Array(new ErlInt(0), new ErlInt(0), new ErlInt(0)));
        }
        return Array(total, new ErlArray(rounds.ToArray()));
    }

    /// <summary>
    /// The port of the cross-server war's server (Program.Start), on the settings' ip
    /// </summary>
    public int CrossPort;

    public string Ip
    {
        get { return settings["ip"]; }
    }

    /// <summary>
    /// 跨服战服务器：[ip, 端口, [[键, 值], ...]]（其上登录用的 userid 等，同 LoginNet.DoLogin）
    /// </summary>
    [Request("/game/cross_battle_port/get_battle_server")]
    ErlType CrossBattleServer(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        return Array(Str(Ip), new ErlInt(CrossPort), Array(Array(Str("userid"), Str(a.UserId)), Array(Str("url"), Str("")),
            Array(Str("deviceId"), Str("")), Array(Str("timestamp"), Str(Now()))));
    }

    /// <summary>
    /// 跨服地图上自己的建筑（type 1 个人、2 军团、3 城池，MapNet.HandleMapInfo 的格式）：跨服战里还没有建筑
    /// </summary>
    [Request("/game/map_build_port/cross_battle_view")]
    ErlType CrossBuildings(Session s, ErlKVMessage req)
    {
        Member(s);
        return Array();
    }

    /// <summary>
    /// 跨服地图上的视野：主城四周（君主府等级的 MapPlayerCityConfig 行的 CrossServerViewSize）、还在的侦查点四周，[[点, 半径]]
    /// </summary>
    [Request("/game/cross_battle_area_port/get_horizon")]
    ErlType CrossHorizon(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        List<ErlType> horizon = new List<ErlType>();
        horizon.Add(Array(Str(a.CastlePoint), new ErlInt(int.Parse(CityConfig(a)["CrossServerViewSize"]))));
        foreach (KeyValuePair<int, int> station in a.SpyStations)
        {
            if (station.Value > Now())
            {
                horizon.Add(Array(Str(station.Key), new ErlInt(SpyHorizon)));
            }
        }
        return new ErlArray(horizon.ToArray());
    }

    /// <summary>
    /// 间谍：[总数, 招募队列 ([开始时间, 所需秒数, 数量] 或 []), [[侦查点, 结束时间]], [间谍的军队]]
    /// </summary>
    [Request("/game/map_spy_port/get_recruit_info")]
    ErlType CrossSpies(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        ErlType queue = a.SpyRecruit == null ? Array() : Array(new ErlInt(a.SpyRecruit[0]), new ErlInt(a.SpyRecruit[1]), new ErlInt(a.SpyRecruit[2]));
        List<ErlType> stations = new List<ErlType>();
        foreach (KeyValuePair<int, int> station in a.SpyStations)
        {
            stations.Add(Array(new ErlInt(station.Key), new ErlInt(station.Value)));
        }
        return Array(new ErlInt(a.Spies), queue, new ErlArray(stations.ToArray()), Array());
    }

    /// <summary>
    /// 君主府等级的 MapPlayerCityConfig 行（间谍的上限、招募的消耗与时间）
    /// </summary>
    static Dictionary<string, string> CityConfig(Account a)
    {
        return Tables.Row("Game/Map/MapPlayerCityConfig", BuildingLevel(a, (long)BuildingSID.LordMansion).ToString());
    }

    /// <summary>
    /// 招募 num 个间谍的消耗：RecruitOnceCost 首行为一万个的秒数，其后各行 [资源, 一万个的数量]，按数量向上取整（同 MapCrossServerSpyModel）
    /// </summary>
    static List<long[]> SpyCost(Account a, int num, out int seconds)
    {
        string[] rows = CityConfig(a)["RecruitOnceCost"].Split('|');
        seconds = (int)Math.Ceiling(long.Parse(rows[0].Split('+')[0]) / 10000.0 * num);
        List<long[]> cost = new List<long[]>();
        for (int i = 1; i < rows.Length; i++)
        {
            string[] cells = rows[i].Split('+');
            cost.Add(new[] { long.Parse(cells[0]), (long)Math.Ceiling(long.Parse(cells[1]) / 10000.0 * num) });
        }
        return cost;
    }

    /// <summary>
    /// 招募间谍（不超过单次上限与携带上限，同时只一队）：付消耗，开始招募队列 [开始时间, 所需秒数]
    /// </summary>
    [Request("/game/map_spy_port/recruit")]
    ErlType RecruitSpies(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        int num = Int(req, "num"), seconds;
        Dictionary<string, string> config = CityConfig(a);
        if (num <= 0 || num > int.Parse(config["SpyRecruitOnceLimit"]) || a.Spies + num > Math.Min(4000, int.Parse(config["SpyMaxNum"])))
        {
            throw new RefusedException("input_error");
        }
        if (a.SpyRecruit != null)
        {
            throw new RefusedException("queue_full");
        }
        Pay(a, SpyCost(a, num, out seconds));
        a.SpyRecruit = new[] { (int)Now(), seconds, num };
        return Array(new ErlInt(a.SpyRecruit[0]), new ErlInt(seconds));
    }

    /// <summary>
    /// 招募队列到时（客户端的队列计时到了才来；它的钟按帧走，可能比替身的快，替身不再核对时间）：间谍入数，[招得的数量, 0]
    /// </summary>
    [Request("/game/map_spy_port/recruit_over")]
    ErlType SpiesRecruited(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        if (a.SpyRecruit == null)
        {
            throw new RefusedException("not_recruit");
        }
        int num = a.SpyRecruit[2];
        a.Spies += num;
        a.SpyRecruit = null;
        return Array(new ErlInt(num), new ErlInt(0));
    }

    /// <summary>
    /// 取消招募：消耗退回，[奖励]
    /// </summary>
    [Request("/game/map_spy_port/cancel")]
    ErlType CancelSpyRecruit(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        if (a.SpyRecruit == null)
        {
            throw new RefusedException("not_recruit");
        }
        int seconds;
        List<ErlType> back = SpyCost(a, a.SpyRecruit[2], out seconds).ConvertAll(c => Award(a, c[0], (int)c[1]));
        a.SpyRecruit = null;
        return new ErlArray(back.ToArray());
    }

    [Request("/game/cross_battle_port/get_battle_info")]
    ErlType CrossBattleSeason(Session s, ErlKVMessage req)
    {
        return CrossBattleInfo(Member(s));
    }

    /// <summary>
    /// 某轮的分组：[赛季, 轮次, 各轮, 状态, 本轮开启时间, 开战时长, 组序号, [[军团uid, 军团名, 服务器名], ...]]；本服的军团同在一组
    /// </summary>
    [Request("/game/cross_battle_port/get_battle_group")]
    ErlType CrossBattleGroup(Session s, ErlKVMessage req)
    {
        Member(s);
        int round = Math.Min(CrossRound, CrossRounds);
        Int(req, "wheel");
        return Array(new ErlInt(1), new ErlInt(round), CrossRoundTimes(), new ErlInt((int)CrossState), new ErlInt(CrossRoundOpen(round)),
            new ErlInt(CrossOpenTime), new ErlInt(1), Each(guilds, g => Array(Str(g.Uid), Str(g.Name), Str(ServerName))));
    }

    /// <summary>
    /// A ranking's rows, the highest value first: type (or its group form, a hundred times it plus one) even for roles [name, guild name, uid],
    /// odd for guilds [guild name, head's name, uid]; 8/9 score, 10/11 towns attacked, 12/13 feats; only: the roles of that guild
    /// </summary>
    List<KeyValuePair<string[], int>> CrossRows(int type, Guild only = null)
    {
        int kind = type > 100 ? (type - 1) / 100 : type;
        Func<Account, int> value = kind <= 9 ? a => a.CrossScore : kind <= 11 ? a => a.CrossAttackCity : (Func<Account, int>)(a => a.Feats);
        List<KeyValuePair<string[], int>> rows = new List<KeyValuePair<string[], int>>();
        if (kind % 2 == 0)
        {
            foreach (Account a in accounts.Values)
            {
                if (a.HasRole && (only == null || a.Guild == only))
                {
                    rows.Add(new KeyValuePair<string[], int>(new[] { a.Name, a.Guild == null ? "" : a.Guild.Name, a.Uid.ToString() }, value(a)));
                }
            }
        }
        else
        {
            foreach (Guild g in guilds)
            {
                int sum = 0;
                g.Members.ForEach(m => sum += value(m));
                rows.Add(new KeyValuePair<string[], int>(new[] { g.Name, g.President.Name, g.Uid }, sum));
            }
        }
        rows.Sort((x, y) => y.Value.CompareTo(x.Value));
        return rows;
    }

    /// <summary>
    /// 本服排行（type 偶数为个人 [名次, 名, 军团名, 战场, 值]，奇数为军团 [名次, 军团名, 团长名, 战场, 值]；
    /// 8/9 积分, 10/11 攻城, 12/13 功勋，组内排行为其百倍加一），名次 start_rank..end_rank
    /// </summary>
    [Request("/game/cross_battle_port/get_battle_progress")]
    ErlType CrossBattleRank(Session s, ErlKVMessage req)
    {
        Member(s);
        List<KeyValuePair<string[], int>> rows = CrossRows(Int(req, "type"));
        List<ErlType> items = new List<ErlType>();
        for (int rank = Math.Max(1, Int(req, "start_rank")); rank <= Math.Min(rows.Count, Int(req, "end_rank")); rank++)
        {
            KeyValuePair<string[], int> row = rows[rank - 1];
            items.Add(Array(new ErlInt(rank), Str(row.Key[0]), Str(row.Key[1]), Str(ServerName), new ErlInt(row.Value)));
        }
        return new ErlArray(items.ToArray());
    }

    /// <summary>
    /// 赛区排行（CrossBattleSeasonData）：[自己或本军团的名次 (0 不在榜上), [[名次, 名, 值, 服务器名, uid]]]，名次 start_rank..end_rank；
    /// select_type 1 只列本军团成员
    /// </summary>
    [Request("/game/cross_battle_area_port/get_cross_battle_rank")]
    ErlType CrossAreaRank(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        List<KeyValuePair<string[], int>> rows = CrossRows(Int(req, "type"), Int(req, "select_type") == 1 ? a.Guild : null);
        string mine = Int(req, "type") % 2 == 0 ? a.Uid.ToString() : a.Guild == null ? "" : a.Guild.Uid;
        List<ErlType> items = new List<ErlType>();
        for (int rank = Math.Max(1, Int(req, "start_rank")); rank <= Math.Min(rows.Count, Int(req, "end_rank")); rank++)
        {
            KeyValuePair<string[], int> row = rows[rank - 1];
            items.Add(Array(new ErlInt(rank), Str(row.Key[0]), new ErlInt(row.Value), Str(ServerName), Str(row.Key[2])));
        }
        return Array(new ErlInt(rows.FindIndex(r => r.Key[2] == mine) + 1), new ErlArray(items.ToArray()));
    }

    /// <summary>
    /// 本军团在跨服地图上占领的（type 0 城池、1 资源点即粮仓）：[城池 sid]
    /// </summary>
    [Request("/game/cross_battle_area_port/get_cross_battle_progress")]
    ErlType CrossProgress(Session s, ErlKVMessage req)
    {
        Guild mine = MyGuild(s);
        bool granaries = Int(req, "type") == (int)Engine.CrossBattleSeasonOccupyType.Resource;
        List<ErlType> sids = new List<ErlType>();
        foreach (KeyValuePair<long, Guild> t in townHolders)
        {
            Dictionary<string, string> town = Tables.Row("Game/Map/MapAreaTownConfig", t.Key.ToString());
            if (t.Value == mine && town["mapType"] == ((int)MapType.CrossServer).ToString() && TileMapData.IsGranary(int.Parse(town["mapShowType"])) == granaries)
            {
                sids.Add(Str(t.Key));
            }
        }
        return new ErlArray(sids.ToArray());
    }

    /// <summary>
    /// 某人（type 2）或某军团（type 1）本赛季各轮的积分：[[积分]]，到本轮为止；积分只记总数，算在本轮
    /// </summary>
    [Request("/game/cross_battle_area_port/get_single_info")]
    ErlType CrossRoundScores(Session s, ErlKVMessage req)
    {
        Member(s);
        string uid = Text(req, "uid");
        List<KeyValuePair<string[], int>> rows = CrossRows(Int(req, "type") == 1 ? 9 : 8);
        int score = rows.Exists(r => r.Key[2] == uid) ? rows.Find(r => r.Key[2] == uid).Value : 0;
        List<ErlType> rounds = new List<ErlType>();
        for (int round = 1; round <= Math.Min(CrossRound, CrossRounds); round++)
        {
            rounds.Add(Array(new ErlInt(round == CrossRound ? score : 0)));
        }
        return new ErlArray(rounds.ToArray());
    }

    /// <summary>
    /// 本轮本军团在赛区的积分与名次（跨服小地图 MapMiniWindow2）：[成员积分之和, 名次]
    /// </summary>
    [Request("/game/cross_battle_area_port/get_corps_rank_info")]
    ErlType CrossGuildRank(Session s, ErlKVMessage req)
    {
        Guild mine = MyGuild(s);
        Func<Guild, int> score = g =>
        {
            int sum = 0;
            g.Members.ForEach(m => sum += m.CrossScore);
            return sum;
        };
        return Array(new ErlInt(score(mine)), new ErlInt(guilds.FindAll(g => score(g) > score(mine)).Count + 1));
    }

    /// <summary>
    /// 间谍一次派出的人数（MapFuncMenuManage 的跨服侦查）、侦查点揭开的视野半径（格，猜的）
    /// </summary>
    const int SpiesSent = 1000, SpyHorizon = 5;

    /// <summary>
    /// 派 1000 名间谍去跨服地图上的一点（侦查队列未满时）：间谍的部队（Spy_March，部队号 100 起）行军，推 army_state
    /// </summary>
    [Request("/game/fight/marching_spy")]
    ErlType MarchSpies(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        AdvanceArmies(s, a);
        int point = int.Parse(Text(req, "point_uid")), now = (int)Now();
        int queues = new List<Army>(a.Armies.Values).FindAll(army => army.State == FormationServerState.Spy_March).Count
            + new List<int>(a.SpyStations.Values).FindAll(end => end > now).Count;
        if (a.Spies < SpiesSent)
        {
            throw new RefusedException("spy_not_enough");
        }
        if (queues >= int.Parse(CityConfig(a)["SpyMaxQueueNum"]))
        {
            throw new RefusedException("queue_full");
        }
        a.Spies -= SpiesSent;
        int gid = 100;
        while (a.Armies.ContainsKey(gid))
        {
            gid++;
        }
        Army spies = new Army { Gid = gid, State = FormationServerState.Spy_March, From = a.CastlePoint, To = point, EndType = MapInfoType.None };
        a.Armies.Add(gid, spies);
        Leg(s, a, spies, now, MarchSeconds(a.CastlePoint, point));
        return new ErlAtom(ErlKVMessage.REPLY_OK);
    }

    /// <summary>
    /// 间谍到了：那点成了侦查点，留 SpyOnceTime 秒（推 map_spy_build_change [点, 结束时间]），揭开四周的视野（推 add_horizon [[[点, 半径]], [], []]）；间谍的部队散去（客户端的行军队列到时自己了结）
    /// </summary>
    void SpiesArrive(Session s, Account a, Army spies)
    {
        int end = spies.End + int.Parse(CityConfig(a)["SpyOnceTime"]);
        a.SpyStations[spies.To] = end;
        s.Push("map_spy_build_change", Array(new ErlInt(spies.To), new ErlInt(end)));
        s.Push("add_horizon", Array(Array(Array(Str(spies.To), new ErlInt(SpyHorizon))), Array(), Array()));
        a.Armies.Remove(spies.Gid);
    }

    /// <summary>
    /// 驻守某点（puid）的部队，第 sindex 个（1 起）起的一页十个：[总数, sindex, [[角色 uid, 角色名, 战力]]]；驻守的是停在那点、不再行军的部队（End -1：守城、驻守）
    /// </summary>
    [Request("/game/point_port/get_occ")]
    ErlType PointOccupiers(Session s, ErlKVMessage req)
    {
        Role(s);
        int point = Int(req, "puid"), from = Math.Max(1, Int(req, "sindex"));
        List<ErlType> armies = new List<ErlType>();
        foreach (Account a in accounts.Values)
        {
            foreach (Army army in a.Armies.Values)
            {
                if (army.To == point && army.End < 0)
                {
                    armies.Add(Array(Str(a.Uid), Str(a.Name), new ErlInt(FormationPower(a, army.Gid))));
                }
            }
        }
        return Array(new ErlInt(armies.Count), new ErlInt(from), new ErlArray(armies.GetRange(Math.Min(from - 1, armies.Count), Math.Max(0, Math.Min(10, armies.Count - from + 1))).ToArray()));
    }

    /// <summary>
    /// 搬运的 str：道具 id,数量
    /// </summary>
    static long[] TransferGoods(ErlKVMessage req)
    {
        string[] parts = Text(req, "str").Split(',');
        long sid, count;
        if (parts.Length != 2 || !long.TryParse(parts[0], out sid) || !long.TryParse(parts[1], out count) || count <= 0)
        {
            throw new RefusedException("input_error");
        }
        return new[] { sid, count };
    }

    /// <summary>
    /// 本服把道具搬往跨服战（战事进行中、有军团才可）：道具离开背包，等着在战场里取
    /// </summary>
    [Request("/game/cross_battle_port/transfer_res")]
    ErlType CrossTransferOut(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        long[] goods = TransferGoods(req);
        if (CrossState != CrossBattleState.Opened || a.Guild == null)
        {
            throw new RefusedException("cross_battle_not_open");
        }
        TakeGoods(a, goods[0], (int)goods[1]);
        int have;
        a.CrossGoods.TryGetValue(goods[0], out have);
        a.CrossGoods[goods[0]] = have + (int)goods[1];
        return Array();
    }

    /// <summary>
    /// 战场里可取的搬来的东西：[元宝 (不搬), [[道具 id, 数量]]]
    /// </summary>
    [Request("/game/cross_battle_area_port/get_transter_info")]
    ErlType CrossTransferInfo(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        List<ErlType> goods = new List<ErlType>();
        foreach (KeyValuePair<long, int> g in a.CrossGoods)
        {
            goods.Add(Array(Str(g.Key), new ErlInt(g.Value)));
        }
        return Array(new ErlInt(0), new ErlArray(goods.ToArray()));
    }

    /// <summary>
    /// 在战场里取进搬来的道具：从等着的里扣，进背包
    /// </summary>
    [Request("/game/cross_battle_area_port/transfer_res")]
    ErlType CrossTransferIn(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        long[] goods = TransferGoods(req);
        int have;
        if (!a.CrossGoods.TryGetValue(goods[0], out have) || have < goods[1])
        {
            throw new RefusedException("prop_not_enough");
        }
        a.CrossGoods[goods[0]] = have - (int)goods[1];
        Award(a, goods[0], (int)goods[1]);
        return Array();
    }
}
