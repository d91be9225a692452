// Stand-in for the game's server: the campaign (duplicate) levels, their fights between the role's formation and the level's rows, the results checked by replaying the battle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BattleSystem;
using YoukiaCore;

/// <summary>
/// A level's record: fights won today, resets bought today, best stars
/// </summary>
public class LevelRecord
{
    public int Times;
    public int Resets;
    public int Stars;
}

/// <summary>
/// The fight that waits for its result: the level and the battle data sent
/// </summary>
public class PendingFight
{
    public long Sid;
    public int Gid;
    public int Seed;
    public ErlArray Data;
}

public partial class Account
{
    public Dictionary<long, LevelRecord> Levels = new Dictionary<long, LevelRecord>();
    public Dictionary<long, List<int>> StarAwards = new Dictionary<long, List<int>>();
    public PendingFight Fight;
    /// <summary>
    /// 名将关卡（炼狱）：名将所选的日子，当日胜的次数，各关 [名将序号（从 1 起）, 换将次数]
    /// </summary>
    public DateTime FamousDay;
    public int FamousWon;
    public Dictionary<long, int[]> Famous = new Dictionary<long, int[]>();
}

public partial class GameWorld
{
    static readonly Random fightSeeds = new Random();

    /// <summary>
    /// 关卡信息（登录后 get_data 的 duplicate 段，同 LevelModel.GetInfoFromServer）：[[关卡sid, 0, 次数, 重置次数, 星级]...], [[类型, 值]...]（类型 2：今日胜名将的次数）
    /// </summary>
    [Request("/game/duplicate_port/get_duplicate_info")]
    ErlType DuplicateInfo(Session s, ErlKVMessage req)
    {
        return Duplicate(Role(s));
    }

    [UserSection("duplicate", "/game/role/get_data")]
    static ErlType Duplicate(Account a)
    {
        List<ErlType> levels = new List<ErlType>();
        foreach (KeyValuePair<long, LevelRecord> level in a.Levels)
        {
            levels.Add(Array(new ErlInt((int)level.Key), new ErlInt(0), new ErlInt(level.Value.Times), new ErlInt(level.Value.Resets), new ErlInt(level.Value.Stars)));
        }
        Famous(a);
        return Array(new ErlArray(levels.ToArray()), Array(Array(new ErlInt(2), new ErlInt(a.FamousWon))));
    }

    /// <summary>
    /// 章节星级奖励已领取情况（get_data 的 duplicate_star 段，同 LevelModel.PraseStarAwardInfo）：[[章节id, [档位...]]...]
    /// </summary>
    [Request("/game/duplicate_port/get_star_award")]
    ErlType StarAwardInfo(Session s, ErlKVMessage req)
    {
        return DuplicateStar(Role(s));
    }

    [UserSection("duplicate_star", "/game/role/get_data")]
    static ErlType DuplicateStar(Account a)
    {
        List<ErlType> chapters = new List<ErlType>();
        foreach (KeyValuePair<long, List<int>> chapter in a.StarAwards)
        {
            chapters.Add(Array(new ErlInt((int)chapter.Key), new ErlArray(chapter.Value.ConvertAll(i => (ErlType)new ErlInt(i)).ToArray())));
        }
        return new ErlArray(chapters.ToArray());
    }

    /// <summary>
    /// 名将关卡：各炼狱关今日的名将与换将次数 [[关卡sid, 名将序号（从 1 起）, 换将次数]...]
    /// </summary>
    [Request("/game/duplicate_port/get_famous_duplicate_info")]
    ErlType FamousDuplicateInfo(Session s, ErlKVMessage req)
    {
        List<ErlType> levels = new List<ErlType>();
        foreach (KeyValuePair<long, int[]> level in Famous(Role(s)))
        {
            levels.Add(Array(new ErlInt((int)level.Key), new ErlInt(level.Value[0]), new ErlInt(level.Value[1])));
        }
        return new ErlArray(levels.ToArray());
    }

    /// <summary>
    /// 换将：花元宝（LevelConfig.cost 的第 换将次数 个价，用完后取最后一个，同 LevelDetailHeroView.UseMoney）给这一关另选一个名将，回新名将的序号
    /// </summary>
    [Request("/game/duplicate_port/famous_duplicate_change_card")]
    ErlType FamousChangeCard(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        int[] pick;
        if (!Famous(a).TryGetValue(Int(req, "sid"), out pick))
        {
            throw new RefusedException("duplicate_not_exist");
        }
        Dictionary<string, string> level = Level(Int(req, "sid"));
        string[] costs = level["cost"].Split('+');
        int cost = int.Parse(costs[Math.Min(pick[1], costs.Length - 1)]), count = FamousColumn(level, "CheckPointId").Length;
        if (a.Rmb < cost)
        {
            throw new RefusedException("rmb_not_enough");
        }
        a.Rmb -= cost;
        lock (fightSeeds)
        {
            pick[0] = count < 2 ? pick[0] : (pick[0] + fightSeeds.Next(count - 1)) % count + 1;
        }
        pick[1]++;
        return new ErlInt(pick[0]);
    }

    /// <summary>
    /// 今日的名将：新的一天（或头一回）给每个炼狱关（章节 style TZ）从它的候选名将中随机选一个，胜的次数清零
    /// </summary>
    static Dictionary<long, int[]> Famous(Account a)
    {
        if (a.FamousDay != Day(Now()))
        {
            a.FamousDay = Day(Now());
            a.FamousWon = 0;
            a.Famous.Clear();
            foreach (Dictionary<string, string> level in Tables.Rows("Game/Level/LevelConfig"))
            {
                if (Tables.Row("Game/Level/ChapterConfig", level["chapterId"])?["style"] == "TZ")
                {
                    lock (fightSeeds)
                    {
                        a.Famous.Add(long.Parse(level["id"]), new[] { fightSeeds.Next(FamousColumn(level, "CheckPointId").Length) + 1, 0 });
                    }
                }
            }
        }
        return a.Famous;
    }

    /// <summary>
    /// 炼狱关在 WillChallengeConfig 的一格（CheckPointId 名将、Award 奖励）：章节那一行中第 n 列，n 为这一关在章节里的次序（同 LevelModel.GetTZDiffcultIndex）
    /// </summary>
    static string[] FamousColumn(Dictionary<string, string> level, string column)
    {
        List<Dictionary<string, string>> chapter = Tables.Rows("Game/Level/LevelConfig").FindAll(r => r["chapterId"] == level["chapterId"]);
        return Tables.Row("Game/WillChallengeConfig", level["chapterId"])[column + (chapter.FindIndex(r => r["id"] == level["id"]) + 1)].Split('+');
    }

    /// <summary>
    /// 领取章节星级奖励：章节星数够该档位时记下，给该档的奖励（ChapterStarAwardsConfig 的 awards：[道具或资源 id, 数量]...），回奖励列表（格式2）
    /// </summary>
    [Request("/game/duplicate_port/star_award")]
    ErlType StarAward(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        int chapter = Int(req, "chapter"), index = Int(req, "index");
        Dictionary<string, string> row = Tables.Row("Game/Level/ChapterConfig", chapter.ToString());
        if (row == null || index < 1 || index > row["StarCountArray"].Split('+').Length)
        {
            throw new RefusedException("input_error");
        }
        List<int> got;
        if (!a.StarAwards.TryGetValue(chapter, out got))
        {
            a.StarAwards.Add(chapter, got = new List<int>());
        }
        if (got.Contains(index))
        {
            throw new RefusedException("award_got");
        }
        int stars = 0;
        foreach (KeyValuePair<long, LevelRecord> level in a.Levels)
        {
            if (Tables.Row("Game/Level/LevelConfig", level.Key.ToString())["chapterId"] == chapter.ToString())
            {
                stars += level.Value.Stars;
            }
        }
        if (stars < int.Parse(row["StarCountArray"].Split('+')[index - 1]))
        {
            throw new RefusedException("star_not_enough");
        }
        got.Add(index);
        Dictionary<string, string> awards = Tables.Rows("Game/Level/ChapterStarAwardsConfig").Find(r => r["chapterId"] == chapter.ToString() && r["gear"] == index.ToString());
        return new ErlArray(System.Array.ConvertAll(awards == null ? new string[0] : awards["awards"].Split('|'), x => Award(a, long.Parse(x.Split('+')[0]), int.Parse(x.Split('+')[1]))));
    }

    /// <summary>
    /// 重置挑战次数：关卡的次数用完后，按已重置次数扣元宝（LevelConfig.cost），次数清零
    /// </summary>
    [Request("/game/duplicate_port/reset_num")]
    ErlType ResetNum(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Dictionary<string, string> level = Level(Int(req, "sid"));
        LevelRecord record = Record(a, Int(req, "sid"));
        string[] costs = level["cost"].Split('+', StringSplitOptions.RemoveEmptyEntries);
        if (record.Resets >= int.Parse(level["maxResetTimes"]) || record.Resets >= costs.Length)
        {
            throw new RefusedException("reset_num_max");
        }
        int cost = int.Parse(costs[record.Resets]);
        if (a.Rmb < cost)
        {
            throw new RefusedException("rmb_not_enough");
        }
        a.Rmb -= cost;
        record.Resets++;
        record.Times = 0;
        return Array();
    }

    /// <summary>
    /// 扫荡：三星过关的大关卡（LevelConfig.cType large，同 LevelItemData.CanSweep）以 gid 队扫荡 number 次，不超过今日剩下的次数；不打仗，
    /// 每次得关卡的经验（LevelConfig.Exp），加到该队每个武将：[奖励, 0, 每个武将得的经验]
    /// </summary>
    [Request("/game/duplicate_port/sweep")]
    ErlType Sweep(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        int sid = Int(req, "sid"), number = Int(req, "number");
        Dictionary<string, string> level = Level(sid);
        LevelRecord record;
        if (!a.Levels.TryGetValue(sid, out record) || record.Stars < 3 || level["cType"] != "large")
        {
            throw new RefusedException("duplicate_not_sweep");
        }
        if (number < 1 || record.Times + number > int.Parse(level["maxTimes"]))
        {
            throw new RefusedException("duplicate_num_limit");
        }
        int exp = number * int.Parse(level["Exp"]);
        GainExp(a, Garray(a, Int(req, "gid")), exp);
        record.Times += number;
        return Array(Array(), new ErlInt(0), new ErlInt(exp));
    }

    /// <summary>
    /// 编队里每个武将得 exp 经验
    /// </summary>
    static void GainExp(Account a, Garray garray, int exp)
    {
        foreach (long[] position in garray.Positions)
        {
            Card card = a.Cards.Find(c => c.Uid == position[0]);
            if (card != null)
            {
                card.Exp += exp;
            }
        }
    }

    /// <summary>
    /// 关卡战斗：关卡开放且今日还有次数时（炼狱关：今日胜名将的次数不到 GlobalConfig 64），gid 队（角色的编队）对关卡表的敌军（炼狱关：今日的名将），生成战斗数据（同 BattleData.Init 读的形状），记下等结果
    /// </summary>
    [Request("/game/duplicate_port/fight")]
    ErlType LevelFight(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        int sid = Int(req, "sid"), gid = Int(req, "gid");
        Dictionary<string, string> level = Level(sid);
        Garray garray = Garray(a, gid);
        if (level["lastId"] != "0" && !a.Levels.ContainsKey(long.Parse(level["lastId"])))
        {
            throw new RefusedException("duplicate_not_open");
        }
        int[] famous;
        bool isFamous = Famous(a).TryGetValue(sid, out famous);
        if (isFamous ? a.FamousWon >= int.Parse(Tables.Row("Game/GlobalConfig", "64")["value"]) : a.Levels.ContainsKey(sid) && a.Levels[sid].Times >= int.Parse(level["maxTimes"]))
        {
            throw new RefusedException("duplicate_num_limit");
        }
        int seed;
        ErlArray data = FightData(FormationSide(a, garray), Side(1, isFamous ? FamousColumn(level, "CheckPointId")[famous[0] - 1] : level["showEnemys"], int.Parse(level["monsterLv"]), level["name"]), 0, EBattleType.Level, out seed,
            Array(new ErlAtom("duplicate_sid"), new ErlInt(sid)));
        a.Fight = new PendingFight { Sid = sid, Gid = gid, Seed = seed, Data = data };
        return data;
    }

    /// <summary>
    /// 一场战斗的数据（同 BattleData.Init 读的形状）：我方（角色的编队，或新手引导战斗的助战武将）对敌军，新的随机种子；auto 1 为自动战斗（地图上的战斗，没有玩家的指令）；战斗类型
    /// </summary>
    static ErlArray FightData(ErlArray role, ErlArray enemy, int auto, EBattleType type, out int seed, params ErlType[] more)
    {
        lock (fightSeeds)
        {
            seed = fightSeeds.Next(1, int.MaxValue);
        }
        List<ErlType> data = new List<ErlType> { Array(new ErlAtom("seed"), new ErlInt(seed)), Array(new ErlAtom("auto"), new ErlInt(auto)),
            Array(new ErlAtom("fight_role"), role), Array(new ErlAtom("fight_enemy"), new ErlList(new ErlType[] { enemy })), Array(new ErlAtom("fight_type"), new ErlInt((int)type)) };
        data.AddRange(more);
        return new ErlArray(data.ToArray());
    }

    /// <summary>
    /// 模拟一场战斗到结束：按玩家的指令（地图上的战斗没有）
    /// </summary>
    static ThreeKingdomsBattle Simulate(ErlArray fightData, List<string> cmds)
    {
        ImportBattleTables();
        BattleData data = new BattleData();
        data.Init(fightData);
        // no orders (null): the fight as a report's statistics play it again, automatic (GameUtils.GenerateBattleRecord)
        data.IsCanManual = data.IsCanManual && cmds != null;
        ThreeKingdomsBattle battle = (ThreeKingdomsBattle)BattleAPI.Create(new BattleScene(), data);
        battle.GetExternalAction(cmds ?? new List<string>());
        // each role's hp and soldiers at the start, which a report's damage counts from (Story.cs)
        foreach (BattleRole role in battle.Attackers.Concat(battle.Defensers.SelectMany(wave => wave)))
        {
            battle.BattleRecord[role] = new ThreeKingdomsBattle.RoleBattleRecord(role);
        }
        battle.Start();
        while (!battle.IsEnd)
        {
            battle.Update();
        }
        return battle;
    }

    /// <summary>
    /// 战斗结果：按客户端发来的指令重放所等的战斗，胜（0）则记次数与星级（我方阵亡武将越少星越多），编队的武将各得关卡的经验（LevelConfig.Exp），炼狱关另得名将的奖励：
    /// [胜负, 校验, [阵亡数, 奖励, 首通奖励, 次数, 经验]]
    /// </summary>
    [Request("/game/match_port/result")]
    ErlType FightResult(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        ErlByteArray orders = req.getValue("orders") as ErlByteArray;
        if (a.Fight == null || orders == null)
        {
            throw new RefusedException("no_fight");
        }
        PendingFight fight = a.Fight;
        a.Fight = null;
        ByteBuffer cmd = orders.Value;
        List<string> cmds = new List<string>();
        for (int i = 0, n = cmd.readShort(); i < n; i++)
        {
            cmds.Add(cmd.readString());
        }
        ThreeKingdomsBattle battle = Simulate(fight.Data, cmds);
        bool guide = fight.Sid == GuideLevel;
        if (!guide)
        {
            TakeSoldiersLost(a, fight.Gid, battle.Attackers, out _);
            ReportFight(a, fight.Data, fight.Sid, battle.VictorCamp, Simulate(fight.Data, null));
        }
        if (battle.VictorCamp != 0)
        {
            return Array(new ErlInt(1), new ErlString(fight.Seed.ToString()));
        }
        int dead = 0;
        foreach (BattleRole role in battle.Attackers)
        {
            if (role.CheckDeath())
            {
                dead++;
            }
        }
        if (guide)
        {
            // the tutorial's battle was the guide level's helpers': the role gains and loses nothing
            return Array(new ErlInt(0), new ErlString(fight.Seed.ToString()), Array(new ErlInt(dead), Array(), Array(), new ErlInt(0), new ErlInt(0)));
        }
        LevelRecord record = Record(a, fight.Sid);
        int exp = int.Parse(Level((int)fight.Sid)["Exp"]);
        GainExp(a, Garray(a, fight.Gid), exp);
        record.Times++;
        record.Stars = Math.Max(record.Stars, dead == 0 ? 3 : dead == 1 ? 2 : 1);
        List<ErlType> awards = new List<ErlType>();
        int[] famous;
        if (Famous(a).TryGetValue(fight.Sid, out famous))
        {
            // 胜了名将：今日的次数，他那一格的奖励（AwardConfig 类型 1 的掉落，各一个）
            a.FamousWon++;
            foreach (string item in Tables.Row("Game/AwardConfig", FamousColumn(Level((int)fight.Sid), "Award")[famous[0] - 1])["awards"].Split('+'))
            {
                awards.Add(Award(a, long.Parse(item), 1));
            }
        }
        return Array(new ErlInt(0), new ErlString(fight.Seed.ToString()), Array(new ErlInt(dead), new ErlArray(awards.ToArray()), Array(), new ErlInt(record.Times), new ErlInt(exp)));
    }

    /// <summary>
    /// 战后各武将只剩血量还够的兵（剩下的血量除以兵种的每兵血量），损失的兵按城里的规矩（City.LoseSoldiers）成为伤兵或阵亡；
    /// 推送 garray_change：[[[gid, [[[武将 uid, 兵数]...], [[兵器 sid, 兵器数]...]]]], 空闲兵, 上阵兵, [驻扎], [兵器]]；回各武将损失的兵与其中成为伤兵的总数
    /// </summary>
    static Dictionary<long, int> TakeSoldiersLost(Account a, int gid, List<BattleRole> attackers, out int wounded)
    {
        Garray garray = Garray(a, gid);
        Dictionary<long, int> lost = new Dictionary<long, int>();
        foreach (BattleRole role in attackers)
        {
            long[] position = System.Array.Find(garray.Positions, p => p[0] == role.Data.Uid && p[0] != 0);
            if (position != null)
            {
                lost[position[0]] = (int)Math.Max(0, position[1] - (long)Math.Floor(Math.Max(0, role.Data[ERoleProperty.Hp]) / SoldierHp(role.Data.ArmsType)));
            }
        }
        wounded = LoseSoldiers(a, gid, lost);
        ErlArray soldiers = new ErlArray(System.Array.ConvertAll(garray.Positions, p => (ErlType)Array(Str(p[0]), new ErlInt((int)p[1]))));
        ErlArray weapons = new ErlArray(System.Array.ConvertAll(garray.Positions, p => (ErlType)Array(new ErlInt(0), new ErlInt(0))));
        PushTo(a, "garray_change", Array(Array(Array(new ErlInt(gid), Array(soldiers, weapons))), new ErlInt(a.Soldiers), new ErlInt(SoldiersInGarrays(a)), Array(), Array()));
        return lost;
    }

    /// <summary>
    /// 战斗模拟读的表，次序同客户端 Main.setupBattleSystem（表引用的表须先在）：技能、效果、子弹三个目录，再是各表
    /// </summary>
    static readonly string[] battleTables = { "Skills", "Effects", "Bullets", "BattleBehaviorConfig", "TreasureConfig", "BattlePointsConfig", "BattleConstConfig",
        "BattleConfig", "BattleRoleConfig", "ArmyRestrainConfig", "BattleComparerConfig" };

    /// <summary>
    /// 导入战斗模拟读的表：每个表导入同名的配置类（BattleSystem 的或无命名空间的），子类的表导入到它最上层的配置类中；与客户端同一进程时客户端已导入
    /// </summary>
    public static void ImportBattleTables()
    {
        if (ConfigManager.Instance.IsExistDic<BattleConfig>())
        {
            return;
        }
        string root = Path.Combine(UnityEngine.Resources.Root, "Config", "BattleSystem");
        foreach (string entry in battleTables)
        {
            string[] files = Directory.Exists(Path.Combine(root, entry)) ? Directory.GetFiles(Path.Combine(root, entry), "*.txt") : new[] { Path.Combine(root, entry + ".txt") };
            foreach (string file in files)
            {
                if (!File.Exists(file))
                {
                    continue;
                }
                string name = Path.GetFileNameWithoutExtension(file);
                Type type = typeof(BattleConfig).Assembly.GetType("BattleSystem." + name) ?? typeof(BattleConfig).Assembly.GetType(name);
                Type table = type;
                while (table.BaseType != typeof(Config))
                {
                    table = table.BaseType;
                }
                typeof(ConfigManager).GetMethod("ImportStrInfo", 2, new[] { typeof(string), typeof(ConfigCellHandler) }).MakeGenericMethod(table, type)
                    .Invoke(ConfigManager.Instance, new object[] { File.ReadAllText(file), null });
            }
        }
    }

    static Dictionary<string, string> Level(int sid)
    {
        Dictionary<string, string> level = Tables.Row("Game/Level/LevelConfig", sid.ToString());
        if (level == null)
        {
            throw new RefusedException("duplicate_not_exist");
        }
        return level;
    }

    static LevelRecord Record(Account a, long sid)
    {
        LevelRecord record;
        if (!a.Levels.TryGetValue(sid, out record))
        {
            a.Levels.Add(sid, record = new LevelRecord());
        }
        return record;
    }

    /// <summary>
    /// 一方的战场：[battlefield, 阵营, [武将...], [锦囊...], 器械, 战力, 0, 名字, 评级, [buff...]]
    /// </summary>
    static ErlArray Side(int camp, List<ErlType> fighters, int power, string name, int lv, params ErlType[] stratagems)
    {
        return Array(new ErlAtom("battlefield"), new ErlInt(camp), new ErlList(fighters.ToArray()), new ErlList(stratagems), Array(),
            new ErlInt(power), new ErlInt(0), new ErlString(name), new ErlInt(lv), Array());
    }

    /// <summary>
    /// 关卡的敌军：战斗表 BattleRoleConfig 的角色，依次站 0、3、1、4...号位，等级为关卡的怪物等级，每级带 10 个兵
    /// </summary>
    static ErlArray Side(int camp, string sids, int lv, string name)
    {
        int[] positions = { 0, 3, 1, 4, 2, 5 };
        List<ErlType> fighters = new List<ErlType>();
        foreach (string sid in sids.Split('+', StringSplitOptions.RemoveEmptyEntries))
        {
            Dictionary<string, string> role = Tables.Row("BattleSystem/BattleRoleConfig", sid);
            HeroStats stats = new HeroStats { Lv = lv, MaxSoldiers = 10 * lv, Force = 100 + 10 * lv, Intelligence = 50 + 5 * lv, Commander = 100 + 10 * lv, Attack = 100 + 10 * lv, Defence = 50 + 5 * lv };
            fighters.Add(Fighter(sid, 0, role["Name"], stats, role["PostitionType"] == "Far" ? EArmsType.Archer : EArmsType.Rider, positions[fighters.Count], stats.MaxSoldiers));
        }
        return Side(camp, fighters, 1000 * fighters.Count, name, lv);
    }

    /// <summary>
    /// 角色的编队：各阵位（0 到 5 号位）上的武将，带着他的兵，兵种为武将表的 commanderType，属性同客户端（Stats）；编队带的锦囊
    /// [战斗行为, 锦囊 sid, 等级]：StrategyConfig 的锦囊，行为为战斗表里同 id 的 BattleBehaviorConfig，等级为谋略府（32801）研究到的
    /// </summary>
    static ErlArray FormationSide(Account a, Garray garray, int camp = 0)
    {
        List<ErlType> fighters = new List<ErlType>();
        int power = 0;
        for (int i = 0; i < garray.Positions.Length; i++)
        {
            Card card = a.Cards.Find(c => c.Uid == garray.Positions[i][0]);
            if (card != null)
            {
                Dictionary<string, string> role = Tables.Row("Game/Role/RoleConfig", card.Sid.ToString());
                fighters.Add(Fighter(card.Sid.ToString(), card.Uid, role["name"], Stats(a, card), (EArmsType)int.Parse(role["commanderType"]), i, (int)garray.Positions[i][1]));
                power += Fighting(a, card);
            }
        }
        List<ErlType> stratagems = new List<ErlType>();
        Dictionary<long, int> studied;
        a.Studies.TryGetValue((long)BuildingSID.StrategyAcademy, out studied);
        foreach (long sid in garray.Skills)
        {
            int lv = 0;
            if (sid != 0)
            {
                studied?.TryGetValue(sid, out lv);
                stratagems.Add(Array(new ErlInt((int)sid), new ErlInt((int)sid), new ErlInt(Math.Max(lv, 1))));
            }
        }
        return Side(camp, fighters, power, a.Name, 1, stratagems.ToArray());
    }

    /// <summary>
    /// 兵种的每兵血量：SoldierConfig 的 HP
    /// </summary>
    static long SoldierHp(EArmsType arms)
    {
        return long.Parse(Tables.Rows("Game/Role/SoldierConfig").Find(r => r["soldierType"] == ((int)arms).ToString())["HP"]);
    }

    /// <summary>
    /// 武将：[fighter, sid, uid, 名字, 等级, 阶, 兵种, 技能, 站位, 战力, 经验, 血量, 最大血量, 带兵数, 0, 怒气, 武力, 智力, 统帅, 攻击, 防御, 命中, 闪避, 暴击...]，
    /// 属性为万分数；血量为兵数乘兵种的每兵血量（SoldierConfig 的 HP）；技能为战斗表里武将的技能 1021
    /// </summary>
    static ErlArray Fighter(string sid, long uid, string name, HeroStats stats, EArmsType arms, int position, int soldiers)
    {
        ErlType[] v = new ErlType[42];
        for (int i = 0; i < v.Length; i++)
        {
            v[i] = new ErlInt(0);
        }
        long hp = soldiers * SoldierHp(arms) * 10000;
        Func<double, ErlType> value = x => new ErlString(((long)Math.Round(x * 10000)).ToString());
        v[0] = new ErlAtom("fighter");
        v[1] = new ErlInt(int.Parse(sid));
        v[2] = Str(uid);
        v[3] = new ErlString(name);
        v[4] = new ErlInt(stats.Lv);
        v[5] = new ErlInt(stats.Stage);
        v[6] = new ErlInt((int)arms);
        v[7] = new ErlInt(1021);
        v[8] = new ErlInt(position);
        v[11] = new ErlString(hp.ToString());
        v[12] = new ErlString(hp.ToString());
        v[13] = new ErlInt(soldiers);
        v[16] = value(stats.Force);
        v[17] = value(stats.Intelligence);
        v[18] = value(stats.Commander);
        v[19] = value(stats.Attack);
        v[20] = value(stats.Defence);
        v[21] = new ErlInt(10000);
        v[23] = new ErlInt(1000);
        v[25] = new ErlInt(10 * 10000);
        v[26] = new ErlInt(10 * 10000);
        v[39] = new ErlInt(stats.Star);
        return new ErlArray(v);
    }
}
