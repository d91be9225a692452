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
}

public partial class GameWorld
{
    const int BuildingUpgradeQueue = 1;
    const int BarrackQueue = 32401;
    const int InvalidesQueue = 32501;
    const int DirectlyFinish = 0;
    const int UseGold = 1;

    /// <summary>
    /// Research building sid -> its table (the building's queue type is its sid)
    /// </summary>
    static readonly Dictionary<long, string> studyTables = new Dictionary<long, string>
    {
        { 32201, "Game/TechnologyConfig" },
        { 32301, "Game/ArmamentConfig" },
        { 32801, "Game/StrategyConfig" },
        { 33001, "Game/CityDefenceConfig" },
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
    /// get_user 的 castle：[[建筑[区域,sid,等级,派驻武将], 主城坐标, [], 保护状态, 同盟sid, 同盟功勋], 队列[[类型,[项]]], 研究[[建筑sid,[[sid,等级]]]], [空闲兵,伤兵,上阵兵,兵器,驻防], 资源建筑, 君主府官职, 编队]
    /// </summary>
    [UserSection("castle")]
    static ErlType Castle(Account a)
    {
        List<ErlType> buildings = new List<ErlType>();
        foreach (KeyValuePair<long, long[]> b in Buildings(a))
        {
            buildings.Add(Array(Str(b.Key), Str(b.Value[0]), new ErlInt((int)b.Value[1]), Str(0)));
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
        ErlType city = Array(new ErlArray(buildings.ToArray()), Str(a.CastlePoint), Array(), Array(new ErlInt(0)), Str(0), Array());
        ErlType soldiers = Array(new ErlInt(a.Soldiers), new ErlInt(a.Wounded), new ErlInt(SoldiersInGarrays(a)), Array(), Array());
        return Array(city, new ErlArray(queueList.ToArray()), new ErlArray(studies.ToArray()), soldiers, OutputBuildings(a), Array(), Array());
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
            case 90001: return ref a.Forage;
            case 90002: return ref a.Wood;
            case 90003: return ref a.Mineral;
            case 90004: return ref a.Iron;
            case 90005: return ref a.Money;
            case 90101: return ref a.Rmb;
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
    /// 剩余时间折算元宝：每分钟 1 元宝，不足一分钟按一分钟
    /// </summary>
    static int GoldFor(int seconds)
    {
        return seconds <= 0 ? 0 : (seconds + 59) / 60;
    }

    /// <summary>
    /// 建筑升级：type 1 进队列 [开始时间, 需时, 奖励]；type 0 花元宝直接完成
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
            Pay(a, new List<long[]> { new long[] { 90101, GoldFor(need) } });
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
            Pay(a, new List<long[]> { new long[] { 90101, gold } });
        }
        a.CityQueues.Remove(queue);
        return gold;
    }

    /// <summary>
    /// 账号 VIP 等级（VipConfig 中 VIP 经验够到的最高一级）的免费加速秒数
    /// </summary>
    static int FreeSpeedTime(Account a)
    {
        int free = 0;
        int exp = -1;
        foreach (Dictionary<string, string> vip in Tables.Rows("Game/VipConfig"))
        {
            int need = int.Parse(vip["VipExp"]);
            if (need <= a.VipExp && need > exp)
            {
                exp = need;
                free = int.Parse(vip["FreeSpeedTime"]);
            }
        }
        return free;
    }

    /// <summary>
    /// 取消队列（building_sid 为队列类型，sid 为队列里的 sid）：返还奖励列表，这里不返还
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
        return Array();
    }

    /// <summary>
    /// 研究（科技/军械/兵法/城防）：[开始时间, 需时]；type 1 花元宝立即完成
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
            Pay(a, new List<long[]> { new long[] { 90101, GoldFor(need) } });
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
    /// 兵营招募（32401）或伤兵营救治伤兵（32501）num 个：type 0 扣粮草进队列 [开始时间, 需时]（队列的 sid 为人数），type 1 花元宝立即完成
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
            Pay(a, new List<long[]> { new long[] { 90101, GoldFor(need) } });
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
