// Stand-in for the game's server: the map's monsters, the boss of the activity 讨伐首领 (active_corps_boss) and the event stations, on the
// row above the resource points, and the fights of the armies sent on them (Level.cs's battle of the role's formation against the battle table).
using System;
using System.Collections.Generic;
using BattleSystem;

/// <summary>
/// A boss at its point: the soldiers it has left (of its MapMonsterConfig RecommendSoliderNum), the soldiers each role has killed
/// </summary>
public class MapBoss
{
    public int Left;
    public readonly Dictionary<Account, int> Damage = new Dictionary<Account, int>();
}

public partial class GameWorld
{
    /// <summary>
    /// The row (v) of the monsters, two above the cities' row
    /// </summary>
    const int MonsterRow = 3;

    /// <summary>
    /// The battlefield (BattleConfig, BattleViewConfig) of the map's fights
    /// </summary>
    const int MapBattlefield = 550000;

    /// <summary>
    /// The bosses by point
    /// </summary>
    readonly Dictionary<int, MapBoss> bosses = new Dictionary<int, MapBoss>();

    /// <summary>
    /// The event stations' values left, by point (a station not fought has its whole value)
    /// </summary>
    readonly Dictionary<int, int> stationValues = new Dictionary<int, int>();

    /// <summary>
    /// What stands at a point: on the monsters' row the odd tiles clear of the towns, u ending in 3 a boss (monster2), in 7 an event station,
    /// the others a monster; None elsewhere
    /// </summary>
    static MapInfoType MapPointAt(int point)
    {
        int u = point % 1000;
        if (point / 1000 != MonsterRow || u % 2 == 0 || TownAt(point) != null)
        {
            return MapInfoType.None;
        }
        return u % 10 == 3 ? MapInfoType.monster2 : u % 10 == 7 ? MapInfoType.CrossServerYuanshaoStation : MapInfoType.monster;
    }

    /// <summary>
    /// The MapMonsterConfig row of a monster (the first common one, quality 1) or a boss (quality 3)
    /// </summary>
    static Dictionary<string, string> MonsterOf(MapInfoType type)
    {
        return Tables.Rows("Game/Map/MapMonsterConfig").Find(r => r["quality"] == (type == MapInfoType.monster2 ? "3" : "1"));
    }

    /// <summary>
    /// A monster's uid: its point above 32 bits, its sid less 550000 in bits 16 to 31 (as GameUtils.GetMonsterSidForUid reads it)
    /// </summary>
    static long MonsterUid(int point, MapInfoType type)
    {
        return ((long)point << 32) + ((long.Parse(MonsterOf(type)["id"]) - 550000) << 16);
    }

    MapBoss BossAt(int point)
    {
        MapBoss boss;
        if (!bosses.TryGetValue(point, out boss))
        {
            bosses.Add(point, boss = new MapBoss { Left = int.Parse(MonsterOf(MapInfoType.monster2)["RecommendSoliderNum"]) });
        }
        return boss;
    }

    /// <summary>
    /// The activity 讨伐首领's row (the bosses are its)
    /// </summary>
    static Dictionary<string, string> BossActive()
    {
        return ServerActives().Find(r => r["ScripeType"] == "active_corps_boss");
    }

    /// <summary>
    /// The monsters, bosses and event stations within NearTiles of a point, as MapTileMonsterData, MapTileMonster2Data and
    /// MapTileYuanshaoStationData read them: [point, {monster, uid}], [point, {monster2, uid, {soldiers, soldiers left, activity sid}}],
    /// [point, {station, 0, level * 5, value, its time, wave's attacks, defenders, last wave's end}]; a station's waves come each
    /// Yusnshao_WheelTime (MapBuildingConfig of GlobalConfig 68, level 1) from the server's start
    /// </summary>
    List<ErlType> MapPointsNear(int point)
    {
        List<ErlType> list = new List<ErlType>();
        for (int u = Math.Max(0, point % 1000 - NearTiles); u <= Math.Min(999, point % 1000 + NearTiles); u++)
        {
            int at = MonsterRow * 1000 + u;
            MapInfoType type = MapPointAt(at);
            if (type == MapInfoType.None || Distance(at, point) > NearTiles)
            {
                continue;
            }
            ErlType info;
            if (type == MapInfoType.CrossServerYuanshaoStation)
            {
                int wave = StationAttr(MapBuildingAttributeType.Yusnshao_WheelTime), now = (int)Now();
                info = Array(new ErlInt((int)type), Str(0), Str(5), Str(StationValue(at)), Str(now), Str(0), Str(0), Str(now - (now - (int)startTime) % Math.Max(1, wave)));
            }
            else
            {
                info = type == MapInfoType.monster2 ? BossInfo(at) : Array(new ErlInt((int)type), Str(MonsterUid(at, type)));
            }
            list.Add(Array(Str(at), info));
        }
        return list;
    }

    /// <summary>
    /// A boss's point as MapTileMonster2Data reads it: {monster2, uid, {soldiers, soldiers left, activity sid}}
    /// </summary>
    ErlArray BossInfo(int at)
    {
        return Array(new ErlInt((int)MapInfoType.monster2), Str(MonsterUid(at, MapInfoType.monster2)), Array(Str(MonsterOf(MapInfoType.monster2)["RecommendSoliderNum"]), Str(BossAt(at).Left), Str(BossActive()["id"])));
    }

    /// <summary>
    /// An attribute (MapBuildingAttributeType's number) of the event station's level 1: MapBuildingConfig of GlobalConfig 68, attrValue [[type,value]...]
    /// </summary>
    static int StationAttr(MapBuildingAttributeType type)
    {
        foreach (string pair in Station()["attrValue"].Split('|')[0].Split('+'))
        {
            if (pair.Split(',')[0] == ((int)type).ToString())
            {
                return int.Parse(pair.Split(',')[1]);
            }
        }
        return 0;
    }

    /// <summary>
    /// The event station's row: MapBuildingConfig of GlobalConfig 68
    /// </summary>
    static Dictionary<string, string> Station()
    {
        return Tables.Row("Game/Map/MapBuildingConfig", Tables.Row("Game/GlobalConfig", "68")["value"]);
    }

    /// <summary>
    /// What is left of an event station's value (its level 1 hpValue whole)
    /// </summary>
    int StationValue(int point)
    {
        int left;
        return stationValues.TryGetValue(point, out left) ? left : int.Parse(Station()["hpValue"].Split('+')[0]);
    }

    /// <summary>
    /// An army (formation gid) marches on an event station, or on another guild's map building, to attack it (attack 1), for a marching order;
    /// it fights the garrison there (FightMonster)
    /// </summary>
    [Request("/game/fight/marching_build")]
    ErlType MarchToStation(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        int point = Int(req, "point");
        MapBuilding b = BuildingAt(point);
        MapInfoType target = b == null ? MapPointAt(point) : (MapInfoType)int.Parse(BuildingRow(b.Sid)["type"]);
        if ((b == null ? target != MapInfoType.CrossServerYuanshaoStation : b.Guild == a.Guild) || Int(req, "attack") != 1)
        {
            throw new RefusedException("point_error");
        }
        March(s, a, Int(req, "gid"), point, FormationServerState.March, target, 0);
        return new ErlAtom(ErlKVMessage.REPLY_OK);
    }

    /// <summary>
    /// An army has reached a monster or a boss: it fights it (automatic, on the map's battlefield: Level.cs's battle of its formation against the
    /// monster's battle role, the BattleRoleConfig row of the monster's id, at its level), loses its soldiers (Level.cs), and turns home. A monster beaten, or a
    /// boss that lost soldiers, gives its drops (the AwardConfig type 1 row of dropItemRes, one of each) when the army is home; a boss keeps the
    /// soldiers each role killed, and stands again whole once it has none left. A report (AttackWildMonster) and army_fight [point, time].
    /// An event station's or a map building's garrison is the common monster's battle role, named after the station or building (StationFought)
    /// </summary>
    void FightMonster(Session s, Account a, Army army)
    {
        Dictionary<string, string> monster = MonsterOf(army.EndType);
        int seed, killed = 0, now = (int)Now();
        bool station = army.EndType != MapInfoType.monster && army.EndType != MapInfoType.monster2;
        MapBuilding building = army.EndType == MapInfoType.CrossServerYuanshaoStation ? null : BuildingAt(army.To);
        string name = building != null ? BuildingRow(building.Sid)["name"] : station ? Station()["name"] : monster["name"];
        ErlArray data = FightData(FormationSide(a, Garray(a, army.Gid)), Side(1, monster["id"], int.Parse(monster["Lv"]), name), 1, EBattleType.Level, out seed,
            Array(new ErlAtom("duplicate_sid"), new ErlInt(MapBattlefield)));
        ThreeKingdomsBattle battle = Simulate(data, new List<string>());
        TakeSoldiersLost(a, army.Gid, battle.Attackers, out _);
        foreach (BattleRole role in battle.Defensers[0])
        {
            killed += (int)role.Data[ERoleProperty.MaxTroops] - (int)Math.Floor(Math.Max(0, role.Data[ERoleProperty.Hp]) / SoldierHp(role.Data.ArmsType));
        }
        if (army.EndType == MapInfoType.monster2 && killed > 0)
        {
            MapBoss boss = BossAt(army.To);
            int done;
            boss.Damage.TryGetValue(a, out done);
            boss.Damage[a] = done + killed;
            boss.Left -= killed;
            if (boss.Left <= 0)
            {
                bosses.Remove(army.To);
            }
            // the soldiers it has left, on the map of every role at home, whose boss page's slider reads them
            PushMapChange(false, Array(Array(Str(army.To), BossInfo(army.To))));
        }
        bool won = battle.VictorCamp == 0;
        if (station)
        {
            StationFought(a, army, data, won, killed, now);
        }
        else
        {
            List<ErlType> shown = new List<ErlType>();
            if (won || army.EndType == MapInfoType.monster2 && killed > 0)
            {
                foreach (string item in Tables.Row("Game/AwardConfig", monster["dropItemRes"])["awards"].Split('+'))
                {
                    army.Drops.Add(long.Parse(item));
                    shown.Add(ShownAward(a, long.Parse(item), 1));
                }
            }
            ErlType type = new ErlInt((int)GameBattleType.AttackWildMonster), result = new ErlInt(won ? 0 : 1), sid = Str(monster["id"]);
            AddBattleReport(a, a.Name, Array(type, result, Array(Array(Str(a.Name), Str(""), new ErlInt(1))), sid),
                Array(type, data, Array(ReportSide(a), Array(), result, Array(), Str(army.To), Str(now), Array(Array(), new ErlArray(shown.ToArray())), sid)));
        }
        s.Push("army_fight", Array(Str(army.To), new ErlInt(now)));
        army.State = FormationServerState.March_GoBack;
        Leg(s, a, army, army.End, MarchSeconds(army.From, army.To));
    }

    /// <summary>
    /// An event station fought: won, it loses as much of its value as the garrison's soldiers killed, and stands again whole once it has none left
    /// (report AttackMapEventValue: theme [type, result, [[attacker]], level, value lost]); lost, the garrison holds (AttackMapEventNpc: theme [type, result,
    /// [[attacker]], level, waves beaten 0]); detail [type, battle data, [attacker, [], result, [], point, time, award]]. No drops: MapBuildingConfig names none.
    /// A map building won loses as much durability (BuildingAttacked) and leaves no report (AttackBuildingValue's theme is read with a resource point's
    /// row, MailData.cs:410)
    /// </summary>
    void StationFought(Account a, Army army, ErlArray data, bool won, int killed, int now)
    {
        if (army.EndType != MapInfoType.CrossServerYuanshaoStation)
        {
            if (won)
            {
                BuildingAttacked(army.To, killed);
            }
            return;
        }
        if (won)
        {
            int left = StationValue(army.To) - killed;
            if (left > 0)
            {
                stationValues[army.To] = left;
            }
            else
            {
                stationValues.Remove(army.To);
            }
        }
        ErlType type = new ErlInt((int)(won ? GameBattleType.AttackMapEventValue : GameBattleType.AttackMapEventNpc)), result = new ErlInt(won ? 0 : 1);
        AddBattleReport(a, a.Name, Array(type, result, Array(Array(Str(a.Name), Str(""), new ErlInt(1))), Str(1), Str(won ? killed : 0)),
            Array(type, data, Array(ReportSide(a), Array(), result, Array(), Str(army.To), Str(now), Array(Array(), Array()))));
    }

    /// <summary>
    /// A boss's page (get_active_extra of 讨伐首领, type 1, monster_uid): [soldiers left, soldiers, those the role killed, those all killed,
    /// [[uid, name, guild, country, soldiers killed]] by soldiers killed]
    /// </summary>
    ErlType BossRanking(Account a, ErlKVMessage req)
    {
        MapBoss boss = BossAt((int)(long.Parse(Text(req, "monster_uid")) >> 32));
        List<KeyValuePair<Account, int>> ranks = new List<KeyValuePair<Account, int>>(boss.Damage);
        ranks.Sort((x, y) => y.Value.CompareTo(x.Value));
        int mine;
        boss.Damage.TryGetValue(a, out mine);
        return Array(new ErlInt(boss.Left), new ErlInt(int.Parse(MonsterOf(MapInfoType.monster2)["RecommendSoliderNum"])), new ErlInt(mine), new ErlInt(System.Linq.Enumerable.Sum(boss.Damage.Values)),
            new ErlArray(ranks.ConvertAll(r => (ErlType)Array(Str(r.Key.Uid), Str(r.Key.Name), Str(r.Key.Guild == null ? "" : r.Key.Guild.Name), Str(r.Key.Country), new ErlInt(r.Value))).ToArray()));
    }
}
