// Stand-in for the game's server: the home city (buildings, their upgrade queue, soldiers, research), answered from the account's state.
using System;
using System.Collections.Generic;

/// <summary>
/// A running queue of the city: a building's upgrade, a research or a recruitment
/// </summary>
public class CityQueue
{
    public int Type;
    public long Sid;
    public int Start;
    public int Need;
    public long Area;
    public int Pos;
    /// <summary>
    /// 兵器队列：兵器数与制造（0）或进阶（1）；铸币队列：铜钱数与所用资源（MintageType）；坐骑锻造队列：件数
    /// </summary>
    public int Count;
    public int Kind;

    /// <summary>
    /// Over at its end; the client's clock may run a second ahead of the server's, so its request at the end is taken
    /// </summary>
    public bool IsOver
    {
        get { return GameWorld.NowSeconds() + 1 >= Start + Need; }
    }
}

public partial class Account
{
    /// <summary>
    /// Building area -> [building sid, level]; every area of BuildingAreaConfig holds its building at level 1
    /// </summary>
    public Dictionary<long, long[]> Buildings;
    public List<CityQueue> CityQueues = new List<CityQueue>();
    /// <summary>
    /// 兵营的空闲兵与伤兵；武将带的兵在编队的阵位上（Gear.cs）
    /// </summary>
    public int Soldiers;
    public int Wounded;
    /// <summary>
    /// Research building sid (technology, armoury ...) -> researched sid -> level
    /// </summary>
    public Dictionary<long, Dictionary<long, int>> Studies = new Dictionary<long, Dictionary<long, int>>();
    /// <summary>
    /// 产出资源的建筑 sid -> 本次产出的开始时间（建成或上次收获时）
    /// </summary>
    public Dictionary<long, int> Outputs;
    /// <summary>
    /// 兵器 sid（兵种 * 1000 + 等级）-> 数量
    /// </summary>
    public Dictionary<int, int> Weapons = new Dictionary<int, int>();
    /// <summary>
    /// 君主府官职（LordMansionConfig id）-> 任职武将的卡 uid；建筑区域 -> 派驻武将的卡 uid
    /// </summary>
    public Dictionary<int, long> Offices = new Dictionary<int, long>();
    public Dictionary<long, long> Dispatched = new Dictionary<long, long>();
}

public partial class GameWorld
{
    const int BuildingUpgradeQueue = (int)MSGQueueType.BuildingUpgrade;
    const int BarrackQueue = (int)MSGQueueType.Barrack;
    const int InvalidesQueue = (int)MSGQueueType.Invalides;
    const int WeaponFactoryQueue = (int)MSGQueueType.WeaponFactory;
    const int MintageQueue = (int)MSGQueueType.Mintage;
    const int DirectlyFinish = 0;
    const int UseGold = 1;

    /// <summary>
    /// Research building sid -> its table (the building's queue type is its sid)
    /// </summary>
    static readonly Dictionary<long, string> studyTables = new Dictionary<long, string>
    {
        { (long)BuildingSID.TechnologyAcademy, "Game/TechnologyConfig" },
        { (long)BuildingSID.Armoury, "Game/ArmamentConfig" },
        { (long)BuildingSID.StrategyAcademy, "Game/StrategyConfig" },
        { (long)BuildingSID.DefensiveWall, "Game/CityDefenceConfig" },
    };

    /// <summary>
    /// Research building sid -> its GlobalConfig row: the share of the cost that a cancelled research gives back
    /// </summary>
    static readonly Dictionary<long, GlobalDef> studyBacks = new Dictionary<long, GlobalDef>
    {
        { (long)BuildingSID.TechnologyAcademy, GlobalDef.Technology_ResetBack },
        { (long)BuildingSID.Armoury, GlobalDef.Armament_ResetBack },
        { (long)BuildingSID.StrategyAcademy, GlobalDef.Strategy_ResetBack },
        { (long)BuildingSID.DefensiveWall, GlobalDef.CityDefence_ResetBack },
    };

    public static int NowSeconds()
    {
        return (int)Now();
    }

    static Dictionary<long, long[]> Buildings(Account a)
    {
        if (a.Buildings == null)
        {
            a.Buildings = new Dictionary<long, long[]>();
            a.Outputs = new Dictionary<long, int>();
            foreach (Dictionary<string, string> area in Tables.Rows("Game/BuildingAreaConfig"))
            {
                long sid = long.Parse(area["BuildingSID"]);
                a.Buildings[long.Parse(area["id"])] = new long[] { sid, 1 };
                if (Tables.Row("Game/BuildingConfig", sid.ToString())["OutputType"] != "0")
                {
                    a.Outputs[sid] = NowSeconds();
                }
            }
        }
        return a.Buildings;
    }

    /// <summary>
    /// 资源建筑：[[建筑sid, 产出开始时间]]
    /// </summary>
    static ErlArray OutputBuildings(Account a)
    {
        Buildings(a);
        List<ErlType> outputs = new List<ErlType>();
        foreach (KeyValuePair<long, int> o in a.Outputs)
        {
            outputs.Add(Array(Str(o.Key), new ErlInt(o.Value)));
        }
        return new ErlArray(outputs.ToArray());
    }

    /// <summary>
    /// 收获资源建筑（building_sid 为 "sid,sid,..."）：各建筑按等级的每小时产量（OutputRate）产出到此刻，不超过存储上限（StorageLimit），
    /// 从此刻重新产出；[开始时间, 奖励]
    /// </summary>
    [Request("/game/building_port/gain")]
    ErlType Harvest(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Dictionary<long, int> gained = new Dictionary<long, int>();
        int now = NowSeconds();
        foreach (string cell in Text(req, "building_sid").Split(','))
        {
            long sid = long.Parse(cell);
            int start;
            int lv = BuildingLevel(a, sid);
            if (lv == 0 || !a.Outputs.TryGetValue(sid, out start))
            {
                throw new RefusedException("building_error");
            }
            Dictionary<string, string> config = Tables.Row("Game/BuildingConfig", sid.ToString());
            long rate = long.Parse(config["OutputRate"].Split('+')[lv - 1]);
            long most = long.Parse(config["StorageLimit"].Split('+')[lv - 1]);
            long type = long.Parse(config["OutputType"]);
            int had;
            gained.TryGetValue(type, out had);
            gained[type] = had + (int)Math.Min(most, rate * (now - start) / 3600);
            a.Outputs[sid] = now;
        }
        List<ErlType> awards = new List<ErlType>();
        foreach (KeyValuePair<long, int> g in gained)
        {
            awards.Add(Award(a, g.Key, g.Value));
        }
        return Array(new ErlInt(now), new ErlArray(awards.ToArray()));
    }

    /// <summary>
    /// get_user 的 castle：[[建筑[区域,sid,等级,派驻武将], 主城坐标, [], 保护状态, 被迁城后的坐标, 迁城记录（RoleCities.cs 的 TakeExile）], 队列[[类型,[项]]], 研究[[建筑sid,[[sid,等级]]]], [空闲兵,伤兵,上阵兵,兵器,驻防], 资源建筑, 君主府官职, 编队]
    /// </summary>
    [UserSection("castle")]
    static ErlType Castle(Account a)
    {
        List<ErlType> buildings = new List<ErlType>();
        foreach (KeyValuePair<long, long[]> b in Buildings(a))
        {
            long hero;
            a.Dispatched.TryGetValue(b.Key, out hero);
            buildings.Add(Array(Str(b.Key), Str(b.Value[0]), new ErlInt((int)b.Value[1]), Str(hero)));
        }
        Dictionary<int, List<ErlType>> queues = new Dictionary<int, List<ErlType>>();
        foreach (CityQueue q in a.CityQueues)
        {
            if (!queues.ContainsKey(q.Type))
            {
                queues[q.Type] = new List<ErlType>();
            }
            queues[q.Type].Add(q.Type == BuildingUpgradeQueue
                ? Array(Str(q.Sid), new ErlInt(q.Start), new ErlInt(q.Need), Str(q.Area), new ErlInt(q.Pos))
                : q.Type == WeaponFactoryQueue
                ? Array(new ErlInt(q.Kind), Str(q.Sid), new ErlInt(q.Count), new ErlInt(q.Need), new ErlInt(q.Start))
                : q.Type == MintageQueue
                ? Array(Str(q.Sid), new ErlInt(q.Kind), new ErlInt(q.Count), new ErlInt(q.Start), new ErlInt(q.Need))
                : q.Type == MountForgeQueue
                ? Array(Str(q.Sid), new ErlInt(q.Start), new ErlInt(q.Need), new ErlInt(q.Count))
                : Array(Str(q.Sid), new ErlInt(q.Start), new ErlInt(q.Need)));
        }
        List<ErlType> queueList = new List<ErlType>();
        foreach (KeyValuePair<int, List<ErlType>> q in queues)
        {
            queueList.Add(Array(new ErlInt(q.Key), new ErlArray(q.Value.ToArray())));
        }
        List<ErlType> studies = new List<ErlType>();
        foreach (KeyValuePair<long, Dictionary<long, int>> building in a.Studies)
        {
            List<ErlType> levels = new List<ErlType>();
            foreach (KeyValuePair<long, int> s in building.Value)
            {
                levels.Add(Array(Str(s.Key), new ErlInt(s.Value)));
            }
            studies.Add(Array(Str(building.Key), new ErlArray(levels.ToArray())));
        }
        ErlType[] exile = TakeExile(a);
        ErlType city = Array(new ErlArray(buildings.ToArray()), Str(a.CastlePoint), Array(), Array(new ErlInt(0)), exile[0], exile[1]);
        ErlType soldiers = Array(new ErlInt(a.Soldiers), new ErlInt(a.Wounded), new ErlInt(SoldiersInGarrays(a)), Pairs(a.Weapons), Array());
        return Array(city, new ErlArray(queueList.ToArray()), new ErlArray(studies.ToArray()), soldiers, OutputBuildings(a), Offices(a), Array());
    }

    /// <summary>
    /// 君主府官职：[[官职, 武将 uid, 武将 sid]]
    /// </summary>
    static ErlArray Offices(Account a)
    {
        List<ErlType> offices = new List<ErlType>();
        foreach (KeyValuePair<int, long> o in a.Offices)
        {
            offices.Add(Array(new ErlInt(o.Key), Str(o.Value), Str(a.Cards.Find(c => c.Uid == o.Value).Sid)));
        }
        return new ErlArray(offices.ToArray());
    }

    /// <summary>
    /// 君主府任命：武将 card_uid 任官职 pos（LordMansionConfig，君主府等级到了它的 unlockLv），离开原来的官职，原任者免职；card_uid 为 0 即免职
    /// </summary>
    [Request("/game/building_port/political")]
    ErlType Political(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        int pos = Int(req, "pos");
        string uid = Text(req, "card_uid");
        Office(a, pos);
        Appoint(a, a.Offices, pos, uid);
        return new ErlString("ok");
    }

    /// <summary>
    /// 君主府两个官职互换武将
    /// </summary>
    [Request("/game/building_port/change_political")]
    ErlType ChangePolitical(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        int pos1 = Int(req, "pos1"), pos2 = Int(req, "pos2");
        Office(a, pos1);
        Office(a, pos2);
        long one, other;
        bool hasOne = a.Offices.TryGetValue(pos1, out one), hasOther = a.Offices.TryGetValue(pos2, out other);
        a.Offices.Remove(pos1);
        a.Offices.Remove(pos2);
        if (hasOne)
        {
            a.Offices[pos2] = one;
        }
        if (hasOther)
        {
            a.Offices[pos1] = other;
        }
        return new ErlString("ok");
    }

    /// <summary>
    /// 已解锁的官职；否则拒绝
    /// </summary>
    static void Office(Account a, int pos)
    {
        Dictionary<string, string> office = Tables.Row("Game/LordMansionConfig", pos.ToString());
        if (office == null || BuildingLevel(a, (long)BuildingSID.LordMansion) < int.Parse(office["unlockLv"]))
        {
            throw new RefusedException("input_error");
        }
    }

    /// <summary>
    /// 派驻武将到建筑区域 pos（card_uid 为 0 即撤回）；武将离开原来派驻的建筑
    /// </summary>
    [Request("/game/building_port/dispatch")]
    ErlType Dispatch(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        long area = Int(req, "pos");
        string uid = Text(req, "card_uid");
        if (!Buildings(a).ContainsKey(area))
        {
            throw new RefusedException("building_error");
        }
        Appoint(a, a.Dispatched, area, uid);
        return new ErlString("ok");
    }

    /// <summary>
    /// 武将（卡 uid，"0" 为无人）坐到 seat 上：原在 seat 上的离开，武将离开他原来的位置
    /// </summary>
    static void Appoint<T>(Account a, Dictionary<T, long> seats, T seat, string uid)
    {
        seats.Remove(seat);
        if (uid != "0")
        {
            Card card = Find(a.Cards, uid, c => c.Uid);
            foreach (KeyValuePair<T, long> held in new List<KeyValuePair<T, long>>(seats))
            {
                if (held.Value == card.Uid)
                {
                    seats.Remove(held.Key);
                }
            }
            seats[seat] = card.Uid;
        }
    }

    static long[] BuildingAt(Account a, long area, long sid)
    {
        long[] building;
        if (!Buildings(a).TryGetValue(area, out building) || building[0] != sid)
        {
            throw new RefusedException("building_error");
        }
        return building;
    }

    static CityQueue QueueOf(Account a, int type, long sid)
    {
        return a.CityQueues.Find(q => q.Type == type && (sid < 0 || q.Sid == sid));
    }

    /// <summary>
    /// 正在跑的队列；没有时拒绝
    /// </summary>
    static CityQueue Running(Account a, int type, long sid)
    {
        CityQueue queue = QueueOf(a, type, sid);
        if (queue == null)
        {
            throw new RefusedException("no_queue");
        }
        return queue;
    }

    /// <summary>
    /// ResourceCost 的第 index 行（超出取末行）："物品id:数量" 各项
    /// </summary>
    static List<long[]> Cost(string costId, int index)
    {
        Dictionary<string, string> row = Tables.Row("Game/ResourceCost", costId);
        List<long[]> items = new List<long[]>();
        if (row == null)
        {
            return items;
        }
        string[] levels = row["ResourceS"].Split('|');
        foreach (string item in levels[Math.Min(index, levels.Length - 1)].Split('+'))
        {
            string[] pair = item.Split(':');
            items.Add(new long[] { long.Parse(pair[0]), long.Parse(pair[1]) });
        }
        return items;
    }

    static ref int ResourceOf(Account a, long itemId)
    {
        switch (itemId)
        {
            case (long)ResType.Res_Forage: return ref a.Forage;
            case (long)ResType.Res_Wood: return ref a.Wood;
            case (long)ResType.Res_Mineral: return ref a.Mineral;
            case (long)ResType.Res_Iron: return ref a.Iron;
            case (long)ResType.Res_Money: return ref a.Money;
            case (long)ResType.Res_Rmb: return ref a.Rmb;
            case (long)ResType.Res_cb_forage: return ref a.CrossForage;
            case (long)ResType.Res_cb_wood: return ref a.CrossWood;
            case (long)ResType.Res_cb_mineral: return ref a.CrossMineral;
            case (long)ResType.Res_cb_iron: return ref a.CrossIron;
        }
        throw new RefusedException("item_error");
    }

    /// <summary>
    /// 扣除资源；不足时拒绝（不扣任何一项）
    /// </summary>
    static void Pay(Account a, List<long[]> cost)
    {
        foreach (long[] item in cost)
        {
            if (ResourceOf(a, item[0]) < item[1])
            {
                throw new RefusedException("res_not_enough");
            }
        }
        foreach (long[] item in cost)
        {
            ResourceOf(a, item[0]) -= (int)item[1];
        }
    }

    /// <summary>
    /// 时间（秒）与资源折算元宝，同客户端 GameUtils.GetTimeAndResChangeRmb：时间与每项资源各自按 TimeResChangeConfig 中类型 1（时间）或 2（资源数量）
    /// 的行在系数区间上线性插值，各自向上取整后相加
    /// </summary>
    static int GoldFor(long seconds, List<long[]> resources = null)
    {
        int gold = Changed(1, seconds);
        foreach (long[] item in resources ?? new List<long[]>())
        {
            gold += item[0] == 90101 ? 0 : Changed(2, item[1]);
        }
        return gold;
    }

    static List<long[]> Gold(int gold)
    {
        return new List<long[]> { new long[] { 90101, gold } };
    }

    static int Changed(int type, long num)
    {
        double gold = 0;
        foreach (Dictionary<string, string> row in Tables.Rows("Game/TimeResChangeConfig"))
        {
            if (num <= 0 || row["type"] != type.ToString())
            {
                continue;
            }
            double[] factor = System.Array.ConvertAll(row["factor"].Split('+'), double.Parse);
            long[] interval = System.Array.ConvertAll(row["factorInterval"].Split('+'), long.Parse);
            int n = System.Array.FindIndex(interval, i => num <= i);
            n = n < 0 ? interval.Length - 1 : n;
            gold += (factor[n] - factor[n - 1]) / (interval[n] - interval[n - 1]) * (num - interval[n - 1]) + factor[n - 1];
        }
        return (int)Math.Ceiling(gold);
    }

    /// <summary>
    /// 建筑升级：type 1 进队列 [开始时间, 需时, 奖励]；type 0 花元宝直接完成（时间减去 VIP 免费加速时间，与资源一同折算）
    /// </summary>
    [Request("/game/building_port/up")]
    ErlType UpgradeBuilding(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        long sid = long.Parse(Text(req, "building_sid"));
        int type = Int(req, "type");
        long area = Int(req, "pos");
        long[] building = BuildingAt(a, area, sid);
        Dictionary<string, string> config = Tables.Row("Game/BuildingConfig", sid.ToString());
        if (building[1] >= int.Parse(config["MaxLV"]) || QueueOf(a, BuildingUpgradeQueue, sid) != null)
        {
            throw new RefusedException("building_lv_max");
        }
        string[] times = config["UpgradeTimeCost"].Split('+');
        int need = int.Parse(times[Math.Min((int)building[1], times.Length - 1)]);
        if (type == DirectlyFinish)
        {
            Pay(a, Gold(GoldFor(Math.Max(0, need - FreeSpeedTime(a)), Cost(config["UpgradeResourceCost"], (int)building[1]))));
            building[1]++;
            return Array(new ErlInt(NowSeconds()), new ErlInt(0), Array());
        }
        int queues = int.Parse(Tables.Row("Game/VipConfig", "0")["BuildingQueue"]);
        if (a.CityQueues.FindAll(q => q.Type == BuildingUpgradeQueue).Count >= queues)
        {
            throw new RefusedException("queue_full");
        }
        Pay(a, Cost(config["UpgradeResourceCost"], (int)building[1]));
        CityQueue queue = new CityQueue { Type = BuildingUpgradeQueue, Sid = sid, Start = NowSeconds(), Need = need, Area = area, Pos = Int(req, "qid") };
        a.CityQueues.Add(queue);
        return Array(new ErlInt(queue.Start), new ErlInt(queue.Need), Array());
    }

    /// <summary>
    /// 建筑升级完成：[建筑sid, 花费元宝, 奖励]；队列未到时只有 type 0（元宝）可以完成
    /// </summary>
    [Request("/game/building_port/up_over")]
    ErlType FinishBuildingUpgrade(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        long sid = long.Parse(Text(req, "building_sid"));
        long[] building = BuildingAt(a, Int(req, "pos"), sid);
        CityQueue queue = QueueOf(a, BuildingUpgradeQueue, sid);
        if (queue == null)
        {
            throw new RefusedException("no_queue");
        }
        int gold = FinishQueue(a, queue, Int(req, "type") == DirectlyFinish);
        building[1]++;
        return Array(Str(sid), new ErlInt(gold), Array());
    }

    /// <summary>
    /// 结束队列：到时或剩余时间在 VIP 免费加速时间内免费，否则 useGold 按剩余时间扣元宝，不用元宝时拒绝
    /// </summary>
    static int FinishQueue(Account a, CityQueue queue, bool useGold)
    {
        int gold = 0;
        int left = queue.Start + queue.Need - NowSeconds();
        if (!queue.IsOver && left > FreeSpeedTime(a))
        {
            if (!useGold)
            {
                throw new RefusedException("time_not_over");
            }
            gold = GoldFor(left - FreeSpeedTime(a));
            Pay(a, Gold(gold));
        }
        a.CityQueues.Remove(queue);
        return gold;
    }

    /// <summary>
    /// 账号 VIP 等级（VipConfig 中 VIP 经验够到的最高一级）的免费加速秒数
    /// </summary>
    static int FreeSpeedTime(Account a)
    {
        return int.Parse(Vip(a)["FreeSpeedTime"]);
    }

    /// <summary>
    /// 账号 VIP 等级的 VipConfig 行：VIP 经验够到的最高一级
    /// </summary>
    static Dictionary<string, string> Vip(Account a)
    {
        Dictionary<string, string> row = null;
        foreach (Dictionary<string, string> vip in Tables.Rows("Game/VipConfig"))
        {
            if (int.Parse(vip["VipExp"]) <= a.VipExp && (row == null || int.Parse(vip["VipExp"]) > int.Parse(row["VipExp"])))
            {
                row = vip;
            }
        }
        return row;
    }

    /// <summary>
    /// 取消队列（building_sid 为队列类型，sid 为队列里的 sid）：返还奖励列表；研究返还这一级花费的 GlobalConfig 返还比例（向下取整），其余队列不返还
    /// </summary>
    [Request("/game/building_port/queue_cancel")]
    ErlType CancelQueue(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        CityQueue queue = QueueOf(a, int.Parse(Text(req, "building_sid")), long.Parse(Text(req, "sid")));
        if (queue == null)
        {
            throw new RefusedException("no_queue");
        }
        a.CityQueues.Remove(queue);
        List<ErlType> back = new List<ErlType>();
        string table;
        if (studyTables.TryGetValue(queue.Type, out table))
        {
            int lv;
            a.Studies[queue.Type].TryGetValue(queue.Sid, out lv);
            double share = double.Parse(Tables.Row("Game/GlobalConfig", ((int)studyBacks[queue.Type]).ToString())["value"]);
            foreach (long[] item in Cost(Tables.Row(table, queue.Sid.ToString())["cost"], lv))
            {
                back.Add(Award(a, item[0], (int)(item[1] * share)));
            }
        }
        return new ErlArray(back.ToArray());
    }

    /// <summary>
    /// 用加速道具：building_sid 为队列类型（1 建筑升级，其余为功能建筑 sid），sid 为队列里的 sid，psid 道具 num 个；道具的 useResult 中
    /// 该队列类型（或 -1 所有队列）的秒数乘个数从队列的需时中减去；回队列的新需时，到时为 0
    /// </summary>
    [Request("/game/building_port/reduce_queue_time")]
    ErlType ReduceQueueTime(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        int type = int.Parse(Text(req, "building_sid"));
        CityQueue queue = Running(a, type, long.Parse(Text(req, "sid")));
        long item = long.Parse(Text(req, "psid"));
        int num = int.Parse(Text(req, "num"));
        Dictionary<string, string> config = Tables.Row("Game/ItemConfig", item.ToString());
        string speed = config == null ? null : System.Array.Find(config["useResult"].Split('|'), r => r.StartsWith(type + "+") || r.StartsWith("-1+"));
        if (speed == null || num <= 0)
        {
            throw new RefusedException("input_error");
        }
        TakeGoods(a, item, num);
        queue.Need = Math.Max(0, queue.Need - int.Parse(speed.Split('+')[1]) * num);
        return new ErlInt(queue.IsOver ? 0 : queue.Need);
    }

    /// <summary>
    /// 研究（科技/军械/兵法/城防）：[开始时间, 需时]；type 1 按时间与资源折算元宝立即完成
    /// </summary>
    [Request("/game/building_port/study")]
    ErlType Study(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        long building = long.Parse(Text(req, "building_sid"));
        long sid = long.Parse(Text(req, "sid"));
        string table;
        Dictionary<string, string> config;
        if (!studyTables.TryGetValue(building, out table) || (config = Tables.Row(table, sid.ToString())) == null)
        {
            throw new RefusedException("input_error");
        }
        if (QueueOf(a, (int)building, -1) != null)
        {
            throw new RefusedException("queue_full");
        }
        if (!a.Studies.ContainsKey(building))
        {
            a.Studies[building] = new Dictionary<long, int>();
        }
        int lv;
        a.Studies[building].TryGetValue(sid, out lv);
        string[] times = config["time"].Split('+');
        string[] lvLimit = config["lvLimit"].Split('+');
        if (lv >= times.Length || BuildingLevel(a, building) < int.Parse(lvLimit[Math.Min(lv, lvLimit.Length - 1)]))
        {
            throw new RefusedException("lv_limit");
        }
        int need = int.Parse(times[lv]);
        if (Int(req, "type") == UseGold)
        {
            Pay(a, Gold(GoldFor(need, Cost(config["cost"], lv))));
            a.Studies[building][sid] = lv + 1;
            return Array(new ErlInt(NowSeconds()), new ErlInt(0));
        }
        Pay(a, Cost(config["cost"], lv));
        CityQueue queue = new CityQueue { Type = (int)building, Sid = sid, Start = NowSeconds(), Need = need };
        a.CityQueues.Add(queue);
        return Array(new ErlInt(queue.Start), new ErlInt(queue.Need));
    }

    /// <summary>
    /// 研究完成：[建筑sid, sid, 花费元宝]
    /// </summary>
    [Request("/game/building_port/study_over")]
    ErlType FinishStudy(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        long building = long.Parse(Text(req, "building_sid"));
        long sid = long.Parse(Text(req, "sid"));
        CityQueue queue = QueueOf(a, (int)building, sid);
        if (queue == null)
        {
            throw new RefusedException("no_queue");
        }
        int gold = FinishQueue(a, queue, Int(req, "type") == UseGold);
        int lv;
        a.Studies[building].TryGetValue(sid, out lv);
        a.Studies[building][sid] = lv + 1;
        return Array(Str(building), Str(sid), new ErlInt(gold));
    }

    static int BuildingLevel(Account a, long sid)
    {
        foreach (long[] b in Buildings(a).Values)
        {
            if (b[0] == sid)
            {
                return (int)b[1];
            }
        }
        return 0;
    }

    /// <summary>
    /// 兵营招募（32401）或伤兵营救治伤兵（32501）num 个：type 0 扣粮草进队列 [开始时间, 需时]（队列的 sid 为人数），type 1 按时间与粮草折算元宝立即完成
    /// </summary>
    [Request("/game/building_port/barracks")]
    ErlType Recruit(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        int building = int.Parse(Text(req, "building_sid"));
        int num = Int(req, "num");
        bool heal = building == InvalidesQueue;
        Dictionary<string, string> config = Tables.Row(heal ? "Game/InvalidesConfig" : "Game/BarracksConfig", BuildingLevel(a, building).ToString());
        if (config == null || num <= 0 || num > int.Parse(config[heal ? "treatOnceLimit" : "recruitOnceLimit"])
            || (heal ? num > a.Wounded : a.Soldiers + a.Wounded + SoldiersInGarrays(a) + num > int.Parse(config["countLimit"])))
        {
            throw new RefusedException("barracks_num_error");
        }
        if (QueueOf(a, building, -1) != null)
        {
            throw new RefusedException("queue_full");
        }
        string[] cost = config[heal ? "treatOnceCost" : "recruitOnceCost"].Split('|');
        int need = (int)Math.Ceiling(long.Parse(cost[0]) / 10000.0 * num);
        List<long[]> items = new List<long[]>();
        for (int i = 1; i < cost.Length; i++)
        {
            string[] item = cost[i].Split('+');
            items.Add(new long[] { long.Parse(item[0]), (long)Math.Ceiling(long.Parse(item[1]) / 10000.0 * num) });
        }
        if (Int(req, "type") == 1)
        {
            Pay(a, Gold(GoldFor(need, items)));
            Enlist(a, heal, num);
            CountDailyTask(s, a, heal ? TaskSubType.InvalidsTreatNum : TaskSubType.BarrackEmployNum, 1);
            return Array(new ErlInt(NowSeconds()));
        }
        Pay(a, items);
        CountDailyTask(s, a, heal ? TaskSubType.InvalidsTreatNum : TaskSubType.BarrackEmployNum, 1);
        CityQueue queue = new CityQueue { Type = building, Sid = num, Start = NowSeconds(), Need = need };
        a.CityQueues.Add(queue);
        return Array(new ErlInt(queue.Start), new ErlInt(queue.Need));
    }

    /// <summary>
    /// 招募或救治完成：[人数, 花费元宝]；type 1 花元宝提前完成
    /// </summary>
    [Request("/game/building_port/barracks_over")]
    ErlType FinishRecruit(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        int building = int.Parse(Text(req, "building_sid"));
        CityQueue queue = QueueOf(a, building, -1);
        if (queue == null)
        {
            throw new RefusedException("no_queue");
        }
        int gold = FinishQueue(a, queue, Int(req, "type") == 1);
        Enlist(a, building == InvalidesQueue, (int)queue.Sid);
        return Array(new ErlInt((int)queue.Sid), new ErlInt(gold));
    }

    /// <summary>
    /// 铸币：用 type（MintageType：1 木材 2 粮草 3 石料 4 铁矿）铸 num 个铜钱，按铸币厂等级的 MintageConfig 扣资源（数量 × ratio / 10000，向上取整）
    /// 进队列（数量 × time / 10000 秒，向上取整）：[开始时间, 需时]
    /// </summary>
    [Request("/game/building_port/mintage")]
    ErlType Mint(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        int num = Int(req, "num");
        int type = int.Parse(Text(req, "type"));
        Dictionary<string, string> config = Tables.Rows("Game/MintageConfig").Find(r => r["level"] == BuildingLevel(a, MintageQueue).ToString());
        long[] resources = { (long)ResType.Res_Wood, (long)ResType.Res_Forage, (long)ResType.Res_Mineral, (long)ResType.Res_Iron };
        if (config == null || num <= 0 || type < 1 || type > resources.Length)
        {
            throw new RefusedException("input_error");
        }
        if (QueueOf(a, MintageQueue, -1) != null)
        {
            throw new RefusedException("queue_full");
        }
        Pay(a, new List<long[]> { new long[] { resources[type - 1], (long)Math.Ceiling(num * long.Parse(config["ratio"]) * 0.0001) } });
        CityQueue queue = new CityQueue { Type = MintageQueue, Sid = MintageQueue, Start = NowSeconds(), Need = (int)Math.Ceiling(num * long.Parse(config["time"]) * 0.0001), Count = num, Kind = type };
        a.CityQueues.Add(queue);
        return Array(new ErlInt(queue.Start), new ErlInt(queue.Need));
    }

    /// <summary>
    /// 领取铸好的铜钱：[铜钱奖励]
    /// </summary>
    [Request("/game/building_port/mintage_over")]
    ErlType FinishMint(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        CityQueue queue = Running(a, MintageQueue, -1);
        FinishQueue(a, queue, false);
        return Array(Award(a, (long)ResType.Res_Money, queue.Count));
    }

    /// <summary>
    /// [[sid, 数量]]
    /// </summary>
    static ErlArray Pairs(Dictionary<int, int> counts)
    {
        List<ErlType> pairs = new List<ErlType>();
        foreach (KeyValuePair<int, int> c in counts)
        {
            pairs.Add(Array(Str(c.Key), new ErlInt(c.Value)));
        }
        return new ErlArray(pairs.ToArray());
    }

    static void AddWeapons(Account a, int sid, int num)
    {
        int have;
        a.Weapons.TryGetValue(sid, out have);
        if (have + num < 0)
        {
            throw new RefusedException("weapon_not_enough");
        }
        a.Weapons[sid] = have + num;
    }

    /// <summary>
    /// 兵器工坊制造（create_type 0：sid 的兵器 num 个）或进阶（1：sid 的 num 个升为下一级）：WeaponConfig 的资源与时间（万分秒）乘数量，进阶为两级之差；
    /// 数量不超过工坊等级的 WeaponFactoryConfig；type 0 扣资源进队列 [开始时间, 需时]，type 1 按时间与资源折算元宝立即完成
    /// </summary>
    [Request("/game/building_port/weapon_create")]
    ErlType CreateWeapon(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        int sid = int.Parse(Text(req, "sid"));
        int num = Int(req, "num");
        int kind = Int(req, "create_type");
        Dictionary<string, string> from = Tables.Row("Game/WeaponConfig", sid.ToString());
        Dictionary<string, string> to = Tables.Row("Game/WeaponConfig", (sid + kind).ToString());
        int lv = BuildingLevel(a, WeaponFactoryQueue);
        Dictionary<string, string> factory = Tables.Row("Game/WeaponFactoryConfig", lv.ToString());
        if (from == null || to == null || num <= 0 || num > int.Parse(factory[kind == 0 ? "CanMakeNum" : "CanPromoteNum"]) || lv < int.Parse(to["NeedBuildingLV"]))
        {
            throw new RefusedException("input_error");
        }
        if (QueueOf(a, WeaponFactoryQueue, -1) != null)
        {
            throw new RefusedException("queue_full");
        }
        List<long[]> cost = WeaponCost(sid, kind, num);
        int need = (int)Math.Ceiling((int.Parse(to["UpgradeNeedTime"]) - (kind == 0 ? 0 : int.Parse(from["UpgradeNeedTime"]))) * 0.0001 * num);
        if (Int(req, "type") == UseGold)
        {
            Pay(a, Gold(GoldFor(need, cost)));
            AddWeapons(a, sid, kind == 0 ? 0 : -num);
            AddWeapons(a, sid + kind, num);
            return Array(new ErlInt(NowSeconds()));
        }
        AddWeapons(a, sid, kind == 0 ? 0 : -num);
        Pay(a, cost);
        CityQueue queue = new CityQueue { Type = WeaponFactoryQueue, Sid = sid, Start = NowSeconds(), Need = need, Count = num, Kind = kind };
        a.CityQueues.Add(queue);
        return Array(new ErlInt(queue.Start), new ErlInt(queue.Need));
    }

    /// <summary>
    /// 制造 num 个兵器 sid（kind 0）或把它们进阶（kind 1，两级之差）的资源：WeaponConfig.ResourceCost 各项乘数量
    /// </summary>
    static List<long[]> WeaponCost(int sid, int kind, int num)
    {
        string[] from = Tables.Row("Game/WeaponConfig", sid.ToString())["ResourceCost"].Split('|');
        string[] to = Tables.Row("Game/WeaponConfig", (sid + kind).ToString())["ResourceCost"].Split('|');
        List<long[]> cost = new List<long[]>();
        for (int i = 0; i < to.Length; i++)
        {
            string[] item = to[i].Split('+');
            cost.Add(new long[] { long.Parse(item[0]), (long.Parse(item[1]) - (kind == 0 ? 0 : long.Parse(from[i].Split('+')[1]))) * num });
        }
        return cost;
    }

    /// <summary>
    /// 兵器队列完成：[兵器数, 花费元宝]；type 1 花元宝提前完成
    /// </summary>
    [Request("/game/building_port/weapon_create_over")]
    ErlType FinishWeapon(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        CityQueue queue = Running(a, WeaponFactoryQueue, -1);
        int gold = FinishQueue(a, queue, Int(req, "type") == UseGold);
        AddWeapons(a, (int)queue.Sid + queue.Kind, queue.Count);
        return Array(new ErlInt(queue.Count), new ErlInt(gold));
    }

    /// <summary>
    /// 取消兵器队列：返还扣的资源与进阶用的兵器：[资源奖励, [兵器 sid, 数量]]
    /// </summary>
    [Request("/game/building_port/weapon_queue_cancle")]
    ErlType CancelWeapon(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        CityQueue queue = Running(a, WeaponFactoryQueue, -1);
        a.CityQueues.Remove(queue);
        List<ErlType> back = new List<ErlType>();
        foreach (long[] item in WeaponCost((int)queue.Sid, queue.Kind, queue.Count))
        {
            back.Add(Award(a, item[0], (int)item[1]));
        }
        int returned = queue.Kind == 0 ? 0 : queue.Count;
        AddWeapons(a, (int)queue.Sid, returned);
        return Array(new ErlArray(back.ToArray()), Array(Str(queue.Sid), new ErlInt(returned)));
    }

    /// <summary>
    /// 战斗中损失的兵：从编队 gid 的各武将（卡 uid -> 损失数）带的兵里扣掉，其中伤兵营还容得下的（按伤兵营等级的 InvalidesConfig.countLimit，
    /// 减去已有的伤兵）成为伤兵，其余阵亡；返回成为伤兵的数目
    /// </summary>
    public static int LoseSoldiers(Account a, int gid, Dictionary<long, int> lost)
    {
        int count = 0;
        foreach (long[] position in Garray(a, gid).Positions)
        {
            int n;
            if (position[0] != 0 && lost.TryGetValue(position[0], out n))
            {
                n = (int)Math.Min(n, position[1]);
                position[1] -= n;
                count += n;
            }
        }
        int room = int.Parse(Tables.Row("Game/InvalidesConfig", BuildingLevel(a, InvalidesQueue).ToString())["countLimit"]) - a.Wounded;
        int wounded = Math.Max(0, Math.Min(count, room));
        a.Wounded += wounded;
        return wounded;
    }

    /// <summary>
    /// 新兵或救好的伤兵成为空闲兵
    /// </summary>
    static void Enlist(Account a, bool heal, int num)
    {
        if (heal)
        {
            a.Wounded -= num;
        }
        a.Soldiers += num;
    }
}
