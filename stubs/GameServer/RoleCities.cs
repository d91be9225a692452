// Stand-in for the game's server: another role's city on the map: the attack on it (the march, the fight of the armies, both roles' reports, soldiers lost, resources plundered, prosperity lost, the city exiled), the spy's report, the defender's warning of the armies coming, revenge.
using System;
using System.Collections.Generic;
using BattleSystem;

public partial class Army
{
    /// <summary>
    /// What an army that beat a city plundered there, brought home
    /// </summary>
    public readonly Dictionary<ResType, int> Plunder = new Dictionary<ResType, int>();
}

public partial class Account
{
    /// <summary>
    /// Prosperity that defeats took from the city and that has not come back by FlourishAt (a point each UserConfig FlourishRecoveryInterval)
    /// </summary>
    public int FlourishLost, FlourishAt;

    /// <summary>
    /// The city's last exile, for the next login's castle data: [attacker's point, name, uid, CityExlieModel.CityExlieType]; null when none
    /// </summary>
    public ErlArray Exile;
}

public partial class GameWorld
{
    /// <summary>
    /// The resources a city loses to an army that beats it: of each, its have divided by PlunderShare (judgement: no table names a share)
    /// </summary>
    const int PlunderShare = 10;

    /// <summary>
    /// The battlefield (BattleConfig id, which the fight data names as duplicate_sid) of a fight at a city: the first (judgement: the tables name none for the map)
    /// </summary>
    const int CityBattlefield = 1;

    static readonly ResType[] plunderable = { ResType.Res_Forage, ResType.Res_Wood, ResType.Res_Mineral, ResType.Res_Iron };

    Account RoleByUid(string uid)
    {
        foreach (Account a in accounts.Values)
        {
            if (a.HasRole && a.Uid.ToString() == uid)
            {
                return a;
            }
        }
        throw new RefusedException("role_not_exist");
    }

    /// <summary>
    /// The formation that holds the city: the first (by gid) that is at home with a hero leading soldiers; 0 when none
    /// </summary>
    static int DefendingGarray(Account a)
    {
        List<int> gids = new List<int>(a.Garrays.Keys);
        gids.Sort();
        return gids.Find(gid => !a.Armies.ContainsKey(gid) && System.Array.Exists(a.Garrays[gid].Positions, p => p[0] != 0 && p[1] > 0));
    }

    /// <summary>
    /// The side that holds the city in a fight or a spy's report: the formation dgid (DefendingGarray), or none (0): no fighters, under the role's name
    /// </summary>
    static ErlArray CitySide(Account d, int dgid)
    {
        return dgid == 0 ? Side(1, new List<ErlType>(), 0, d.Name, 1) : FormationSide(d, Garray(d, dgid), 1);
    }

    /// <summary>
    /// A role in a report's list: [uid, name, group, city level, country, guild uid, guild, guild banner, point]; in the mail's theme: [name, guild, city level]
    /// </summary>
    static ErlArray ReportRole(Account a, bool full)
    {
        string lv = BuildingLevel(a, (long)BuildingSID.LordMansion).ToString(), guild = a.Guild == null ? "" : a.Guild.Name;
        return full ? Array(Str(a.Uid), Str(a.Name), Str(0), Str(lv), Str(a.Country), Str(a.Guild == null ? "0" : a.Guild.Uid), Str(guild), Str(a.Guild == null ? 0 : a.Guild.Banner), Str(a.CastlePoint))
            : Array(Str(a.Name), Str(guild), Str(lv));
    }

    /// <summary>
    /// An army (formation gid) marches on the city at the point, for a marching order; its owner is warned (army_state, which the client files under the other roles' armies, MSGQueueType.OtherArmyState, that the warning reads)
    /// </summary>
    [Request("/game/fight/marching_role")]
    ErlType MarchToCity(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        int gid = Int(req, "gid"), point = Int(req, "point");
        Account target = new List<Account>(accounts.Values).Find(o => o != a && o.HasRole && o.CastlePoint == point);
        if (target == null)
        {
            throw new RefusedException("point_error");
        }
        March(s, a, gid, point, FormationServerState.March, MapInfoType.role_show, target.Uid);
        PushTo(target, "army_state", Array(ArmyInfo(a, a.Armies[gid])));
        return new ErlAtom(ErlKVMessage.REPLY_OK);
    }

    /// <summary>
    /// An army has come to the city it marched on: it fights the formation that holds the city (none: it wins unfought; one with no soldiers loses
    /// unfought), both lose the soldiers gone (wounded as each one's hospital allows), the winner plunders, each role gets its report (AttackPlayer,
    /// PlayerDefense: the fight and [attacker, [defender], result, [[attackers' [uid, dead, wounded]], [defenders' ...]], point, time, resources]),
    /// and the army turns home with what it plundered
    /// </summary>
    void AttackCity(Session s, Account a, Army army)
    {
        Account d = RoleByUid(army.ResSid.ToString());
        int dgid = DefendingGarray(d), seed;
        Garray garray = Garray(a, army.Gid);
        ErlArray data = FightData(FormationSide(a, garray), CitySide(d, dgid), 1, BattleSystem.EBattleType.Level, out seed,
            Array(new ErlAtom("duplicate_sid"), new ErlInt(CityBattlefield)));
        bool won = dgid == 0;
        ErlArray damage = Array(Array(Array(), Array()));
        if (dgid != 0 && System.Array.Exists(garray.Positions, p => p[0] != 0 && p[1] > 0))
        {
            ThreeKingdomsBattle battle = Simulate(data, new List<string>());
            won = battle.VictorCamp == 0;
            damage = Array(Array(Damage(a, army.Gid, battle.Attackers), Damage(d, dgid, battle.Defensers[0])));
        }
        List<ErlType> gained = new List<ErlType>(), lost = new List<ErlType>();
        foreach (ResType type in won ? plunderable : new ResType[0])
        {
            ref int have = ref ResourceOf(d, (long)type);
            int n = have / PlunderShare;
            have -= n;
            army.Plunder[type] = n;
            lost.Add(Array(new ErlString(awardNames[type]), new ErlInt(-n), new ErlInt(have)));
            gained.Add(Array(new ErlString(awardNames[type]), new ErlInt(n), new ErlInt(ResourceOf(a, (long)type) + n)));
        }
        ErlArray roles = Array(ReportRole(a, false), ReportRole(d, false)), attacker = ReportRole(a, true), defender = ReportRole(d, true);
        ErlType lostFlourish = Str(won ? LoseFlourish(d) : 0);
        ErlType point = Str(d.CastlePoint), time = Str(Now()), flourish = Str(FlourishNow(d)), result = new ErlInt(won ? 0 : 1), defence = new ErlInt(won ? 1 : 0);
        ErlType attack = new ErlInt((int)GameBattleType.AttackPlayer), defend = new ErlInt((int)GameBattleType.PlayerDefense);
        AddBattleReport(a, a.Name, Array(attack, result, roles, lostFlourish, flourish),
            Array(attack, data, Array(attacker, Array(defender), result, damage, point, time, new ErlArray(gained.ToArray()))));
        AddBattleReport(d, a.Name, Array(defend, defence, roles, lostFlourish, flourish),
            Array(defend, data, Array(attacker, Array(defender), defence, damage, point, time, new ErlArray(lost.ToArray()))));
        if (won && FlourishNow(d) == 0)
        {
            ExileCity(d, a.CastlePoint, a.Name, a.Uid.ToString(), (int)CityExlieModel.CityExlieType.Role);
        }
        army.State = FormationServerState.March_GoBack;
        Leg(s, a, army, army.End, MarchSeconds(army.From, army.To));
        PushTo(d, "army_state", Array(ArmyInfo(a, army)));
    }

    /// <summary>
    /// The city's prosperity now: its most (Flourish) less what defeats took and has not come back, a point each UserConfig FlourishRecoveryInterval
    /// of the role's level since (as the client's FlourishModel recovers it)
    /// </summary>
    static int FlourishNow(Account a)
    {
        int interval = int.Parse(LordLevelRow(a)["FlourishRecoveryInterval"]), back = (NowSeconds() - a.FlourishAt) / interval;
        back = Math.Min(back, a.FlourishLost);
        a.FlourishLost -= back;
        a.FlourishAt += back * interval;
        return Math.Max(0, Flourish(a) - a.FlourishLost);
    }

    /// <summary>
    /// A beaten city loses GlobalConfig Flourish_DeductionAfterFail ten-thousandths of its most prosperity (rounded up, no more than it has): the points lost
    /// </summary>
    static int LoseFlourish(Account a)
    {
        int now = FlourishNow(a), share = int.Parse(Tables.Row("Game/GlobalConfig", ((int)GlobalDef.Flourish_DeductionAfterFail).ToString())["value"]);
        int lost = Math.Min(now, (Flourish(a) * share + 9999) / 10000);
        if (a.FlourishLost == 0)
        {
            a.FlourishAt = NowSeconds();
        }
        a.FlourishLost += lost;
        return lost;
    }

    /// <summary>
    /// The city is exiled (beaten with its prosperity gone, or knocked away by a guild's armament): it moves to the next founding point (castle_point
    /// to its role, map_change to all), and the record of who did it, from where, waits for its role's next login
    /// </summary>
    void ExileCity(Account city, int point, string name, string uid, int type)
    {
        int old = city.CastlePoint;
        city.CastlePoint = ++lastCastlePoint;
        city.Exile = Array(Str(point), Str(name), Str(uid), Str(type));
        PushTo(city, "castle_point", Array(Str(city.CastlePoint)));
        foreach (Account other in accounts.Values)
        {
            PushTo(other, "map_change", Array(Array(Str(old), Array(new ErlInt((int)MapInfoType.None))), CityInfo(city)));
        }
    }

    /// <summary>
    /// The castle data's exile record, as UserInfoNet reads it at login (SetCityExlieInfo): [the city's point, [attacker's point, name, uid, type]],
    /// or ["0", []] when none; sent once
    /// </summary>
    static ErlType[] TakeExile(Account a)
    {
        ErlType[] record = a.Exile == null ? new ErlType[] { Str(0), Array() } : new ErlType[] { Str(a.CastlePoint), a.Exile };
        a.Exile = null;
        return record;
    }

    /// <summary>
    /// A side's losses in a report: each hero's [uid, dead, wounded], the wounded given to the heroes in their order
    /// </summary>
    static ErlArray Damage(Account a, int gid, List<BattleRole> roles)
    {
        int wounded;
        List<ErlType> list = new List<ErlType>();
        foreach (KeyValuePair<long, int> hero in TakeSoldiersLost(a, gid, roles, out wounded))
        {
            int hurt = Math.Min(hero.Value, wounded);
            wounded -= hurt;
            list.Add(Array(Str(hero.Key), new ErlInt(hero.Value - hurt), new ErlInt(hurt)));
        }
        return new ErlArray(list.ToArray());
    }

    /// <summary>
    /// The plunder an army brings home, added to the role: army_goback's award
    /// </summary>
    static ErlArray BringPlunder(Account a, Army army)
    {
        List<ErlType> award = new List<ErlType>();
        foreach (KeyValuePair<ResType, int> item in army.Plunder)
        {
            award.Add(AddResource(a, item.Key, item.Value));
        }
        army.Plunder.Clear();
        return new ErlArray(award.ToArray());
    }

    /// <summary>
    /// A spy on the role uid's city, paid GlobalConfig SpyOnCost: the spy's report (source Investigation): theme [type, [[name, guild, level]], prosperity];
    /// detail [type, spy, [city's role], its resources [[name, have, the spy's own have]], the fight data of the formation that holds it,
    /// its city defences [[sid, level]], point, time]. Judgement: the resources' totals are the spy's own, as the client's ParseAward takes them for its counts
    /// </summary>
    [Request("/game/fight/spy")]
    ErlType Spy(Session s, ErlKVMessage req)
    {
        Account a = Role(s), d = RoleByUid(Text(req, "uid"));
        string[] cost = Tables.Row("Game/GlobalConfig", ((int)GlobalDef.SpyOnCost).ToString())["value"].Split('+');
        Pay(a, new List<long[]> { new[] { long.Parse(cost[0]), long.Parse(cost[1]) } });
        int dgid = DefendingGarray(d);
        ErlArray data = Array(Array(new ErlAtom("seed"), new ErlInt(1)),
            Array(new ErlAtom("fight_enemy"), new ErlList(new ErlType[] { CitySide(d, dgid) })));
        List<ErlType> seen = new List<ErlType>(), walls = new List<ErlType>();
        foreach (ResType type in plunderable)
        {
            seen.Add(Array(new ErlString(awardNames[type]), new ErlInt(ResourceOf(d, (long)type)), new ErlInt(ResourceOf(a, (long)type))));
        }
        Dictionary<long, int> defences;
        if (d.Studies.TryGetValue((long)BuildingSID.DefensiveWall, out defences))
        {
            foreach (KeyValuePair<long, int> defence in defences)
            {
                walls.Add(Array(Str(defence.Key), new ErlInt(defence.Value)));
            }
        }
        ErlType reportType = new ErlInt((int)GameBattleType.Investigation);
        AddBattleReport(a, a.Name, Array(reportType, Array(ReportRole(d, false)), Str(FlourishNow(d))),
            Array(reportType, ReportRole(a, true), Array(ReportRole(d, true)), new ErlArray(seen.ToArray()), data, new ErlArray(walls.ToArray()), Str(d.CastlePoint), Str(Now())),
            (int)MailSourceType.Investigation);
        return new ErlAtom(ErlKVMessage.REPLY_OK);
    }

    /// <summary>
    /// The armies marching from the points (comma-separated) to the ends, as the warning window lists them:
    /// [[start, [[state, role's head, name, country, guild, power, army sid]]]]
    /// </summary>
    [Request("/game/point_port/get_warning_role")]
    ErlType WarningRoles(Session s, ErlKVMessage req)
    {
        Account me = Role(s);
        List<string> ends = new List<string>(Text(req, "ends").Split(','));
        List<ErlType> list = new List<ErlType>();
        foreach (string start in Text(req, "points").Split(','))
        {
            List<ErlType> armies = new List<ErlType>();
            foreach (Account other in accounts.Values)
            {
                foreach (Army army in other == me ? new List<Army>() : new List<Army>(other.Armies.Values))
                {
                    if (army.From.ToString() == start && ends.Contains(army.To.ToString()))
                    {
                        armies.Add(Array(new ErlInt((int)army.State), new ErlInt(other.Style), Str(other.Name), Str(other.Country),
                            Str(other.Guild == null ? "" : other.Guild.Name), Str(FormationPower(other, army.Gid)), new ErlInt(army.Gid)));
                    }
                }
            }
            list.Add(Array(Str(start), new ErlArray(armies.ToArray())));
        }
        return new ErlArray(list.ToArray());
    }

    /// <summary>
    /// Revenge: where the role uid's city stands now, for an item of ItemChildType revenge
    /// </summary>
    [Request("/game/point_port/revenge")]
    ErlType Revenge(Session s, ErlKVMessage req)
    {
        Account a = Role(s), enemy = RoleByUid(Text(req, "uid"));
        Dictionary<string, string> item = Tables.Rows("Game/ItemConfig").Find(row => row["childType"] == ((int)ItemChildType.revenge).ToString());
        TakeGoods(a, long.Parse(item["id"]), 1);
        return Str(enemy.CastlePoint);
    }
}
