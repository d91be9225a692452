// Stand-in for the game's server: heroes' growth (experience goods, stage cells, stage and star), the tavern's lottery, hero summons from pieces and the handbook records.
using System;
using System.Collections.Generic;

/// <summary>
/// 武将的成长：比初始多的阶、星，本阶已激活的阶格
/// </summary>
public partial class Card
{
    public int Stage;
    public int Star;
    public List<long> StageCells = new List<long>();
}

/// <summary>
/// 一个抽奖(LotteryConfig 的一行)的状态：今日次数、剩余免费次数、下次免费的时刻、总次数、十连次数
/// </summary>
public class Lottery
{
    public int TodayTime;
    public int FreeTime;
    public long NextFree;
    public int SumTime;
    public int SumTenTimes;
}

public partial class Account
{
    /// <summary>
    /// 可叠加的道具：sid → 数量；null 时尚未发放新角色的道具
    /// </summary>
    public Dictionary<long, int> GoodsCount;
    public List<long> CardRecord = new List<long>();
    public List<long> TreasureRecord = new List<long>();
    public List<long> Fetters = new List<long>();
    public Dictionary<long, Lottery> Lotteries = new Dictionary<long, Lottery>();
    /// <summary>
    /// 限时招募的积分与领过的积分奖励档
    /// </summary>
    public int RecruitScore;
    public List<long> RecruitScoreTaken = new List<long>();
}

public partial class GameWorld
{
    /// <summary>
    /// 角色的道具；新角色带设置 goods 的道具(sid*数量，以 + 分隔)
    /// </summary>
    Dictionary<long, int> GoodsOf(Account a)
    {
        if (a.GoodsCount == null)
        {
            a.GoodsCount = new Dictionary<long, int>();
            foreach (string item in settings["goods"].Split('+', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] sidCount = item.Split('*');
                a.GoodsCount[long.Parse(sidCount[0])] = int.Parse(sidCount[1]);
            }
        }
        return a.GoodsCount;
    }

    /// <summary>
    /// 道具包：[[sid, 数量]]，不含放在其他仓库(OtherStorages)的道具
    /// </summary>
    ErlType Goods(Account a)
    {
        return GoodsIn(a, bag => System.Array.IndexOf(OtherStorages, bag) < 0);
    }

    /// <summary>
    /// 背包类型(ItemConfig 的 bagType，没有时为道具)合 inBag 的道具：[[sid, 数量]]
    /// </summary>
    ErlType GoodsIn(Account a, Predicate<ItemBagType> inBag)
    {
        List<ErlType> goods = new List<ErlType>();
        foreach (KeyValuePair<long, int> item in GoodsOf(a))
        {
            Dictionary<string, string> row = Tables.Row("Game/ItemConfig", item.Key.ToString());
            int bag;
            if (item.Value > 0 && inBag(row != null && int.TryParse(row["bagType"], out bag) ? (ItemBagType)bag : ItemBagType.goods))
            {
                goods.Add(Array(Str(item.Key), new ErlInt(item.Value)));
            }
        }
        return new ErlArray(goods.ToArray());
    }

    static ErlType StageCells(Card c)
    {
        return new ErlArray(c.StageCells.ConvertAll(n => Str(n)).ToArray());
    }

    Card AddCard(Account a, long sid)
    {
        Card card = new Card { Sid = sid, Uid = ++lastItemUid };
        a.Cards.Add(card);
        return card;
    }

    /// <summary>
    /// 曾拥有过的 sid：记录加上现有的
    /// </summary>
    static List<long> Record(List<long> record, IEnumerable<long> owned)
    {
        foreach (long sid in owned)
        {
            if (!record.Contains(sid))
            {
                record.Add(sid);
            }
        }
        return record;
    }

    /// <summary>
    /// 图鉴收集的武将：[收集的武将数, [武将sid]]
    /// </summary>
    [UserSection("card_sid_num", "/game/role/get_extra_user")]
    static ErlType CardRecord(Account a)
    {
        List<long> record = Record(a.CardRecord, a.Cards.ConvertAll(c => c.Sid));
        return Array(new ErlInt(record.Count), new ErlArray(record.ConvertAll(n => Str(n)).ToArray()));
    }

    /// <summary>
    /// 用经验道具升级：props 为 "道具sid,数量,道具sid,数量..."，每个道具加它 propValue 的经验，至多到最高级(RoleExpConfig 倒数第二行)的经验；回复 ok
    /// </summary>
    [Request("/game/card_port/up_exp")]
    ErlType UpExp(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Card card = Find(a.Cards, Text(req, "card_uid"), c => c.Uid);
        card.Exp = UpToTop(card.Exp + UseExpGoods(a, Text(req, "props")), "Game/Role/RoleExpConfig");
        return new ErlString("ok");
    }

    /// <summary>
    /// 用掉 props（"道具sid,数量,..."）里的经验道具，得它们 propValue 的经验之和
    /// </summary>
    long UseExpGoods(Account a, string props)
    {
        string[] sidCounts = props.Split(',');
        long exp = 0;
        for (int i = 0; i + 1 < sidCounts.Length; i += 2)
        {
            int count = int.Parse(sidCounts[i + 1]);
            TakeGoods(a, long.Parse(sidCounts[i]), count);
            exp += count * long.Parse(Tables.Row("Game/ItemConfig", sidCounts[i])["propValue"].Split('|')[0].Split('+')[0]);
        }
        return exp;
    }

    /// <summary>
    /// 经验至多到等级表最高级(倒数第二行)的经验
    /// </summary>
    static long UpToTop(long exp, string levelTable)
    {
        List<Dictionary<string, string>> levels = Tables.Rows(levelTable);
        return Math.Min(exp, long.Parse(levels[levels.Count - 2]["Exp"]));
    }

    /// <summary>
    /// 激活阶格：grid_sid 为 "阶格sid,..."，每格花它 RiseStageCellConfig 的铜钱与道具；回复 ok
    /// </summary>
    [Request("/game/card_port/star_grid")]
    ErlType StarGrid(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Card card = Find(a.Cards, Text(req, "card_uid"), c => c.Uid);
        foreach (string sid in Text(req, "grid_sid").Split(',', StringSplitOptions.RemoveEmptyEntries))
        {
            Dictionary<string, string> cell = Tables.Row("Game/Role/RiseStageCellConfig", sid);
            if (cell == null || card.StageCells.Contains(long.Parse(sid)))
            {
                throw new RefusedException("input_error");
            }
            int money = int.Parse(cell["Money"]);
            if (a.Money < money)
            {
                throw new RefusedException("money_not_enough");
            }
            foreach (string cost in cell["CostPropArray"].Split('|', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] sidCount = cost.Split('+');
                TakeGoods(a, long.Parse(sidCount[0]), int.Parse(sidCount[1]));
            }
            a.Money -= money;
            card.StageCells.Add(long.Parse(sid));
        }
        return new ErlString("ok");
    }

    /// <summary>
    /// 进阶(type 1，本阶的阶格都已激活，花下一阶 RiseStageConfig 的铜钱)或升星(type 2，花下一星 RiseStarConfig 的铜钱)，
    /// 吃掉 uids 的武将：[退回的装备, 退回的宝物, 返还的道具]
    /// </summary>
    [Request("/game/card_port/up_star")]
    ErlType UpStar(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Card card = Find(a.Cards, Text(req, "card_uid"), c => c.Uid);
        Dictionary<string, string> hero = Tables.Row("Game/Role/RoleConfig", card.Sid.ToString());
        bool stage = Int(req, "type") == 1;
        int next = stage ? int.Parse(hero["originalStage"]) + card.Stage + 1 : int.Parse(hero["originalStar"]) + card.Star + 1;
        Dictionary<string, string> config = Tables.Rows(stage ? "Game/Role/RiseStageConfig" : "Game/Role/RiseStarConfig").Find(r =>
            r[stage ? "stage" : "star"] == next.ToString() && (stage ? r["mainType"] == hero["mainType"] : r["quality"] == hero["quality"]));
        if (config == null || stage && !System.Array.TrueForAll(config["Condition"].Split('+'), cell => card.StageCells.Contains(long.Parse(cell))))
        {
            throw new RefusedException("condition_not_enough");
        }
        int money = int.Parse(config["Money"]);
        if (a.Money < money)
        {
            throw new RefusedException("money_not_enough");
        }
        foreach (string uid in Text(req, "uids").Split(',', StringSplitOptions.RemoveEmptyEntries))
        {
            Card eaten = Find(a.Cards, uid, c => c.Uid);
            if (eaten == card)
            {
                throw new RefusedException("input_error");
            }
            a.Cards.Remove(eaten);
        }
        a.Money -= money;
        if (stage)
        {
            card.Stage++;
            card.StageCells.Clear();
        }
        else
        {
            card.Star++;
        }
        return Array(Array(), Array(), Array());
    }

    /// <summary>
    /// 碎片召唤武将：sid 为武将 sid，花它合成表(CompoundConfig，id 同武将)的 CostPropArray；回复奖励格式2的列表
    /// </summary>
    [Request("/game/exchange_port/exchange")]
    ErlType Exchange(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Dictionary<string, string> compound = SpendCompound(a, Text(req, "sid"), "input_error");
        List<Card> cards = new List<Card> { AddCard(a, long.Parse(compound["id"])) };
        PushNewFetters(s, a);
        return Array(CardAward(cards));
    }

    /// <summary>
    /// 合成表(CompoundConfig)的 sid 行：花掉它 CostPropArray 的道具与资源各 times 倍（不够时拒绝，一样不花），返回该行；没有该行时拒绝 missingCode
    /// </summary>
    Dictionary<string, string> SpendCompound(Account a, string sid, string missingCode, int times = 1)
    {
        Dictionary<string, string> compound = Tables.Row("Game/CompoundConfig", sid);
        if (compound == null)
        {
            throw new RefusedException(missingCode);
        }
        List<long[]> costs = CompoundCost(compound, times);
        List<long[]> resources = costs.FindAll(cost => ResName(cost[0]) != null);
        List<long[]> goods = costs.FindAll(cost => ResName(cost[0]) == null);
        foreach (long[] cost in goods)
        {
            int have;
            if (!GoodsOf(a).TryGetValue(cost[0], out have) || have < cost[1])
            {
                throw new RefusedException("prop_not_enough");
            }
        }
        Pay(a, resources);
        goods.ForEach(cost => TakeGoods(a, cost[0], (int)cost[1]));
        return compound;
    }

    /// <summary>
    /// 合成表一行的 CostPropArray 乘以 times：[[道具或资源 id, 数量]]
    /// </summary>
    static List<long[]> CompoundCost(Dictionary<string, string> compound, int times)
    {
        return new List<string>(compound["CostPropArray"].Split('|')).ConvertAll(cost => new long[] { long.Parse(cost.Split('+')[0]), long.Parse(cost.Split('+')[1]) * times });
    }

    /// <summary>
    /// 奖励格式2的武将项 ["card", [[sid, uid], ...]]
    /// </summary>
    static ErlType CardAward(List<Card> cards)
    {
        return Array(new ErlString("card"), new ErlArray(cards.ConvertAll(c => (ErlType)Array(Str(c.Sid), Str(c.Uid))).ToArray()));
    }

    /// <summary>
    /// 凑齐了的新缘分(FetterItemConfig 的 fetterHeroArray 都已拥有)，记入角色的缘分
    /// </summary>
    static List<ErlType> NewFetters(Account a)
    {
        List<ErlType> fresh = new List<ErlType>();
        foreach (Dictionary<string, string> row in Tables.Rows("Game/Role/FetterItemConfig"))
        {
            long id = long.Parse(row["id"]);
            string[] heroes = row["fetterHeroArray"].Split('+', StringSplitOptions.RemoveEmptyEntries);
            if (!a.Fetters.Contains(id) && heroes.Length > 0 && System.Array.TrueForAll(heroes, h => a.Cards.Exists(c => c.Sid.ToString() == h)))
            {
                a.Fetters.Add(id);
                fresh.Add(Str(id));
            }
        }
        return fresh;
    }

    /// <summary>
    /// 得到武将后凑齐的新缘分，推送 fetter_list [缘分id]
    /// </summary>
    static void PushNewFetters(Session s, Account a)
    {
        List<ErlType> fresh = NewFetters(a);
        if (fresh.Count > 0)
        {
            s.Push("fetter_list", new ErlArray(fresh.ToArray()));
        }
    }

    /// <summary>
    /// 已激活的缘分：[缘分id]
    /// </summary>
    [UserSection("card_fetter", "/game/role/get_extra_user")]
    static ErlType CardFetters(Account a)
    {
        NewFetters(a);
        return new ErlArray(a.Fetters.ConvertAll(n => Str(n)).ToArray());
    }

    static Lottery LotteryOf(Account a, Dictionary<string, string> config)
    {
        long id = long.Parse(config["id"]);
        Lottery l;
        if (!a.Lotteries.TryGetValue(id, out l))
        {
            l = new Lottery { FreeTime = config.ContainsKey("freeTime") ? int.Parse(config["freeTime"]) : 0 }; // 坐骑商店(MountShopConfig)没有免费次数
            a.Lotteries.Add(id, l);
        }
        return l;
    }

    /// <summary>
    /// 抽奖信息：每个抽奖 [id, 今日次数, 剩余免费次数, 距下次免费秒数, 总次数, 十连次数]
    /// </summary>
    [Request("/game/lucky_draw/get_info")]
    ErlType LotteryInfo(Session s, ErlKVMessage req)
    {
        return LotteryInfo(Role(s));
    }

    /// <summary>
    /// 登录时的酒馆招募信息，同 get_info
    /// </summary>
    [UserSection("ld", "/game/role/get_data")]
    static ErlType LotteryInfo(Account a)
    {
        List<ErlType> infos = new List<ErlType>();
        foreach (Dictionary<string, string> config in Tables.Rows("Game/LotteryConfig"))
        {
            Lottery l = LotteryOf(a, config);
            infos.Add(Array(new ErlString(config["id"]), new ErlInt(l.TodayTime), new ErlInt(l.FreeTime), new ErlInt((int)Math.Max(0, l.NextFree - Now())),
                new ErlInt(l.SumTime), new ErlInt(l.SumTenTimes)));
        }
        return new ErlArray(infos.ToArray());
    }

    /// <summary>
    /// 招募武将或寻宝：id 为 LotteryConfig 的 id(武将的抽奖：类型 1 铜钱、2 元宝、6 高级元宝；寻宝：3 铜钱、4 元宝；限时招募为活动的 sid，类型 5；
    /// 坐骑商店的抽奖为 MountShopConfig 的 id，抽到坐骑装备)，choose 为 1 免费、2 资源一次、3 资源十次、4 道具一次；抽到的武将依次取自武将表，宝物依次取自装备表的宝物(背包类型 treasure)。回复奖励格式2的列表
    /// </summary>
    [Request("/game/lucky_draw/execute")]
    ErlType LotteryExecute(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Dictionary<string, string> mountShop = Tables.Row("Game/MountShopConfig", Text(req, "id"));
        Dictionary<string, string> config = Tables.Row("Game/LotteryConfig", Text(req, "id")) ?? RecruitLotteryConfig(Text(req, "id")) ?? mountShop;
        if (config == null)
        {
            throw new RefusedException("input_error");
        }
        if (config["type"] != "1" && config["type"] != "2" && config["type"] != "3" && config["type"] != "4" && config["type"] != "5" && config["type"] != "6")
        {
            throw new RefusedException("input_error");
        }
        Lottery l = LotteryOf(a, config);
        int choose = Int(req, "choose");
        int times = choose == 3 ? 10 : 1;
        bool coin = config["type"] == "1" || config["type"] == "3";
        if (choose == 1)
        {
            if (l.FreeTime <= 0 || l.NextFree > Now())
            {
                throw new RefusedException("no_free_time");
            }
            l.FreeTime--;
            l.NextFree = Now() + int.Parse(config["cd"]);
        }
        else if (choose == 4)
        {
            TakeGoods(a, long.Parse(config["itemId"]), 1);
        }
        else if (config["type"] == ((int)LotteryType.TimeLimitLottery).ToString())
        {
            TakeGoods(a, RecruitToken, RecruitStages[choose - 1][1]);
        }
        else
        {
            int cost = int.Parse(config[times == 10 ? "tenCost" : "onceCost"]);
            if ((coin ? a.Money : a.Rmb) < cost)
            {
                throw new RefusedException(coin ? "money_not_enough" : "rmb_not_enough");
            }
            if (coin)
            {
                a.Money -= cost;
            }
            else
            {
                a.Rmb -= cost;
            }
        }
        int first = l.SumTime;
        l.TodayTime += times;
        l.SumTime += times;
        if (times == 10)
        {
            l.SumTenTimes++;
        }
        if (config == mountShop)
        {
            return Array(DrawMountEquipment(a, first, times));
        }
        bool treasure = config["type"] == "3" || config["type"] == "4";
        List<Dictionary<string, string>> pool = treasure ? Tables.Rows("Game/Equipment/EquipConfig").FindAll(r => r["bagType"] == ((int)ItemBagType.treasure).ToString())
            : Tables.Rows("Game/Role/RoleConfig");
        List<Card> cards = new List<Card>();
        List<GearItem> treasures = new List<GearItem>();
        for (int i = 0; i < times; i++)
        {
            long sid = long.Parse(pool[(first + i) % pool.Count]["id"]);
            if (treasure)
            {
                treasures.Add(new GearItem { Sid = sid, Uid = ++lastItemUid });
            }
            else
            {
                cards.Add(AddCard(a, sid));
            }
        }
        a.Treasures.AddRange(treasures);
        if (config["type"] == ((int)LotteryType.TimeLimitLottery).ToString())
        {
            a.RecruitScore += RecruitStages[choose - 1][2];
        }
        PushNewFetters(s, a);
        CountDailyTask(s, a, TaskSubType.TakeCardAchieveNum, times);
        return treasure ? Array(Array(new ErlString("treasure"), new ErlArray(treasures.ConvertAll(TreasureInfo).ToArray()))) : Array(CardAward(cards));
    }

    /// <summary>
    /// 限时招募(活动 active_ld)：主推的武将、免费次数与其冷却秒数、招募令(ItemConfig)；各档(choose 1 免费、2 一次、3 十次) [次数, 花的招募令, 得的积分]；
    /// 排名奖励 [名次起, 止, 道具或资源id, 数量]；积分奖励 [档, 要的积分, 道具或资源id, 数量]
    /// </summary>
    const long RecruitHero = 10101, RecruitToken = 5030;
    const int RecruitFreeTime = 1, RecruitCold = 86400;
    static readonly int[][] RecruitStages = { new[] { 1, 0, 10 }, new[] { 1, 1, 10 }, new[] { 10, 9, 100 } };
    static readonly long[][] RecruitRankAwards = { new long[] { 1, 1, 90101, 500 }, new long[] { 2, 3, 90101, 300 }, new long[] { 4, 10, 90101, 100 } };
    static readonly long[][] RecruitScoreAwards = { new long[] { 1, 10, 90005, 1000 }, new long[] { 2, 50, 90101, 50 }, new long[] { 3, 100, 20101, 5 } };

    /// <summary>
    /// 限时招募活动 sid 的抽奖，写成 LotteryConfig 一行的样子（类型 5 TimeLimitLottery，花招募令）；不是限时招募时为 null
    /// </summary>
    static Dictionary<string, string> RecruitLotteryConfig(string sid)
    {
        if (!ServerActives().Exists(row => row["id"] == sid && row["ScripeType"] == "active_ld"))
        {
            return null;
        }
        return new Dictionary<string, string> { { "id", sid }, { "type", ((int)LotteryType.TimeLimitLottery).ToString() }, { "freeTime", RecruitFreeTime.ToString() },
            { "cd", RecruitCold.ToString() } };
    }

    /// <summary>
    /// 限时招募：[[基本信息, [[主推武将, 免费次数, 冷却, 各档[次数, 花费(奖励格式2，mail_ 的只给客户端看), 积分]], 排名奖励[起, 止, [奖励(格式1)]], 积分奖励[档, 积分, [奖励(格式1)]]]],
    /// 玩家的[[积分, [领过的档]], [0, 今日次数, 剩余免费次数, 距下次免费秒数, 总次数, 十连次数]]]
    /// </summary>
    [ActiveDetail("active_ld")]
    ErlType RecruitActive(Account a, Dictionary<string, string> row)
    {
        Lottery l = LotteryOf(a, RecruitLotteryConfig(row["id"]));
        ErlType lottery = Array(Str(RecruitHero), new ErlInt(RecruitFreeTime), new ErlInt(RecruitCold), new ErlArray(System.Array.ConvertAll(RecruitStages, stage =>
            (ErlType)Array(new ErlInt(stage[0]), stage[1] == 0 ? Array() : Array(Array(new ErlString("mail_goods"), Str(RecruitToken), new ErlInt(stage[1]))), new ErlInt(stage[2])))));
        ErlType rankAwards = new ErlArray(System.Array.ConvertAll(RecruitRankAwards, v => (ErlType)Array(new ErlInt((int)v[0]), new ErlInt((int)v[1]), Array(AwardPreview(v[2], v[3])))));
        ErlType scoreAwards = new ErlArray(System.Array.ConvertAll(RecruitScoreAwards, v => (ErlType)Array(new ErlInt((int)v[0]), new ErlInt((int)v[1]), Array(AwardPreview(v[2], v[3])))));
        ErlType times = Array(new ErlInt(0), new ErlInt(l.TodayTime), new ErlInt(l.FreeTime), new ErlInt((int)Math.Max(0, l.NextFree - Now())), new ErlInt(l.SumTime), new ErlInt(l.SumTenTimes));
        return Array(Array(ActiveInfo(row), Array(lottery, rankAwards, scoreAwards)),
            Array(Array(new ErlInt(a.RecruitScore), new ErlArray(a.RecruitScoreTaken.ConvertAll(n => Str(n)).ToArray())), times));
    }

    /// <summary>
    /// 限时招募的排行(get_rank 的 type 为活动 sid)：有积分的角色按积分，行 [uid, 名字, 军团 uid, 军团名, 积分, 国家]
    /// </summary>
    ErlType RecruitRanking(Account a, ErlKVMessage req)
    {
        List<Account> roles = new List<Account>(accounts.Values).FindAll(r => r.HasRole && r.RecruitScore > 0);
        roles.Sort((x, y) => x.Uid.CompareTo(y.Uid));
        return Ranking(roles, r => r.RecruitScore, roles.Contains(a) ? a : null, req, r => Array(Str(r.Uid), Str(r.Name), Str(r.Guild == null ? "0" : r.Guild.Uid),
            Str(r.Guild == null ? "" : r.Guild.Name), new ErlInt(r.RecruitScore), new ErlInt(r.Country)));
    }

    /// <summary>
    /// 领限时招募的积分奖励(/game/active_port/get，Activity.cs 按活动分派；sid 为档，积分够且未领过)；回复奖励格式2的列表
    /// </summary>
    ErlType RecruitScoreAward(Account a, ErlKVMessage req)
    {
        long[] stage = System.Array.Find(RecruitScoreAwards, v => v[0] == Int(req, "sid"));
        if (RecruitLotteryConfig(Text(req, "active_sid")) == null || stage == null || a.RecruitScore < stage[1] || a.RecruitScoreTaken.Contains(stage[0]))
        {
            throw new RefusedException("input_error");
        }
        a.RecruitScoreTaken.Add(stage[0]);
        return Array(Award(a, stage[2], (int)stage[3]));
    }

    /// <summary>
    /// 已解锁的宝物图鉴：[宝物sid]
    /// </summary>
    [Request("/game/card_port/get_treasure_record")]
    ErlType TreasureRecord(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        return new ErlArray(Record(a.TreasureRecord, a.Treasures.ConvertAll(t => t.Sid)).ConvertAll(n => Str(n)).ToArray());
    }
}
