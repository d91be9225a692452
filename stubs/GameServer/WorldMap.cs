// Stand-in for the game's server: the world map (resource points and the marches to them over time, bookmarks, towns: their holders, explorers and donations).
using System;
using System.Collections.Generic;
using System.Threading;

public partial class Account
{
    public readonly List<Bookmark> Bookmarks = new List<Bookmark>();

    /// <summary>
    /// The armies out on the map, by formation id (the army's sid)
    /// </summary>
    public readonly Dictionary<int, Army> Armies = new Dictionary<int, Army>();

    /// <summary>
    /// Marching orders (Res_Pvp) spent by marches, and when the last was
    /// </summary>
    public int PvpSpent, PvpSpentAt;
}

public class Bookmark
{
    public int Type;
    public string Name;
    public string Point;
    public int PosType;
    public int PosLv;
    public string Info;
}

public partial class Army
{
    public int Gid;
    public FormationServerState State;
    public int From;
    public int To;
    public int Start;
    /// <summary>
    /// When the present leg ends; -1 while the army stays (a town's defence, a garrison)
    /// </summary>
    public int End;
    /// <summary>
    /// What stands at the march's end, and its sid there: a resource point's MapResourseConfig id, a town's sid, a role's uid
    /// </summary>
    public MapInfoType EndType = MapInfoType.resource;
    public long ResSid;
    /// <summary>
    /// What the army brings home, and of which resource
    /// </summary>
    public int Bear;
    public ResType Carries;
    public int SpeedUps;
    /// <summary>
    /// The goods the army brings home (a monster's drops), one of each
    /// </summary>
    public readonly List<long> Drops = new List<long>();
}

public partial class GameWorld
{
    /// <summary>
    /// Donations each town has had, by town sid
    /// </summary>
    readonly Dictionary<long, int> townDonations = new Dictionary<long, int>();

    /// <summary>
    /// Seconds an army takes a tile; seconds it gathers at a resource point
    /// </summary>
    const int MarchSecondsPerTile = 1, GatherSeconds = 2;

    /// <summary>
    /// How far around a point the map's near list (/game/point_port/get_extra) reaches, in tiles
    /// </summary>
    const int NearTiles = 20;

    /// <summary>
    /// The map's resource points, point -> MapResourseConfig id (point = v * 1000 + u): a row just above the cities, which are
    /// founded at 1, 2, 3 ..., farms (51) and lumber yards (52) by turns
    /// </summary>
    static readonly Dictionary<int, long> resourcePoints = ResourcePoints();

    static Dictionary<int, long> ResourcePoints()
    {
        Dictionary<int, long> points = new Dictionary<int, long>();
        for (int u = 1; u <= 1000; u++)
        {
            points[1000 + u] = u % 2 == 1 ? 51 : 52;
        }
        return points;
    }

    /// <summary>
    /// The timers that move armies on when their time comes (held so that they run)
    /// </summary>
    readonly List<Timer> armyTimers = new List<Timer>();

    /// <summary>
    /// Moves the account's armies on when the army's present leg ends, and pushes what changed to the session
    /// </summary>
    void WhenLegEnds(Session s, Account a, Army army)
    {
        At(army.End, () => AdvanceArmies(s, a));
    }

    /// <summary>
    /// Does what is given (under the accounts' lock) at the time given
    /// </summary>
    void At(long time, Action action)
    {
        Timer timer = null;
        timer = new Timer(_ =>
        {
            lock (accounts)
            {
                armyTimers.Remove(timer);
                try
                {
                    action();
                }
                catch (Exception)
                {
                    // the session has gone: the armies move on at its next request
                }
            }
        }, null, Math.Max(0, time - Now()) * 1000 + 100, Timeout.Infinite);
        armyTimers.Add(timer);
    }

    static int Distance(int from, int to)
    {
        return Math.Max(1, Math.Abs(from % 1000 - to % 1000) + Math.Abs(from / 1000 - to / 1000));
    }

    /// <summary>
    /// A march's seconds: MarchSecondsPerTile a tile of the straight way (as the client's MapArmyData.MoveDistance measures it), at least one tile
    /// </summary>
    static int MarchSeconds(int from, int to)
    {
        int du = from % 1000 - to % 1000, dv = from / 1000 - to / 1000;
        return Math.Max(1, (int)Math.Ceiling(Math.Sqrt(du * du + dv * dv))) * MarchSecondsPerTile;
    }

    /// <summary>
    /// An army as the client's MapNet.HandleMapArmyInfo reads it: [uid, sid, state, start, end, speed, startTime, endTime, speedItems, endPosType, endPosInfo, role's name, bear, power];
    /// its speed, a tile's pixels (GlobalConfig MapNorSize) each MarchSecondsPerTile, is how the client moves it on the map
    /// </summary>
    static ErlArray ArmyInfo(Account a, Army army)
    {
        return Array(new ErlString(a.Uid.ToString()), new ErlInt(army.Gid), new ErlInt((int)army.State), new ErlString(army.From.ToString()),
            new ErlString(army.To.ToString()), new ErlInt(int.Parse(Tables.Row("Game/GlobalConfig", ((int)GlobalDef.MapNorSize).ToString())["value"]) / MarchSecondsPerTile), new ErlInt(army.Start), new ErlInt(army.End), new ErlInt(army.SpeedUps),
            new ErlInt((int)army.EndType), new ErlString(army.ResSid.ToString()), new ErlString(a.Name), new ErlInt(army.Bear), Str(FormationPower(a, army.Gid)));
    }

    static string[] Output(long resSid, out int amount)
    {
        string[] output = Tables.Row("Game/Map/MapResourseConfig", resSid.ToString())["output"].Split('+');
        amount = int.Parse(output[1]);
        return output;
    }

    /// <summary>
    /// Moves the account's armies on to where the time has brought them (at their timers, and at the role's requests)
    /// </summary>
    void AdvanceArmies(Session s, Account a)
    {
        int now = (int)Now();
        foreach (Army army in new List<Army>(a.Armies.Values))
        {
            while (army.End >= 0 && army.End <= now && a.Armies.ContainsKey(army.Gid))
            {
                Arrive(s, a, army);
            }
        }
    }

    /// <summary>
    /// An army's leg has ended: a march on a resource point ends in gathering, gathering in the way back; a march on a town takes it for the guild if
    /// another holds it, and the army stays at its gate (Mapcity_Defense); a march to help defend a city stays there (HelpDefense); a way back ends at home with what it brings (push army_goback [armies, award])
    /// </summary>
    void Arrive(Session s, Account a, Army army)
    {
        int amount;
        switch (army.State)
        {
            case FormationServerState.March when army.EndType == MapInfoType.role_show:
                AttackCity(s, a, army);
                break;
            case FormationServerState.March when army.EndType != MapInfoType.resource:
                FightMonster(s, a, army);
                break;
            case FormationServerState.March:
                army.State = FormationServerState.Collect;
                Leg(s, a, army, army.End, GatherSeconds);
                break;
            case FormationServerState.Collect:
                Output(army.ResSid, out amount);
                GoBack(s, a, army, army.End, amount);
                break;
            case FormationServerState.Map_City_March:
                // at its gate the army marches no more: the town that it takes is no longer fought over (TownState)
                army.State = FormationServerState.Mapcity_Defense;
                Guild holder;
                if (a.Guild != null && (!townHolders.TryGetValue(army.ResSid, out holder) || holder != a.Guild))
                {
                    TakeTown(army.ResSid, a, army);
                }
                Leg(s, a, army, army.End, -1);
                break;
            case FormationServerState.Map_Explore_March:
                army.State = FormationServerState.Map_Explore1;
                Leg(s, a, army, army.End, int.Parse(Tables.Row("Game/Map/MapAreaTownConfig", army.ResSid.ToString())["exploreMaxTime"]));
                ExploreEventsPushed(s, a, army);
                break;
            case FormationServerState.Map_Explore1:
                ExploreGoBack(s, a, army, army.End);
                break;
            case FormationServerState.Spy_March:
                SpiesArrive(s, a, army);
                break;
            case FormationServerState.HelpDefense_March:
                army.State = FormationServerState.HelpDefense;
                Leg(s, a, army, army.End, -1);
                break;
            default:
                a.Armies.Remove(army.Gid);
                army.State = FormationServerState.Idle;
                List<ErlType> award = army.Drops.ConvertAll(id => Award(a, id, 1));
                if (army.Bear > 0)
                {
                    award.Add(AddResource(a, army.Carries, army.Bear));
                }
                award.AddRange(BringPlunder(a, army).Value);
                s.Push("army_goback", Array(Array(ArmyInfo(a, army)), new ErlArray(award.ToArray())));
                break;
        }
    }

    /// <summary>
    /// The army's next leg from start, seconds long (-1: it stays until called back), pushed to the role (army_state)
    /// </summary>
    void Leg(Session s, Account a, Army army, int start, int seconds)
    {
        army.Start = start;
        army.End = seconds < 0 ? -1 : start + seconds;
        s.Push("army_state", Array(ArmyInfo(a, army)));
        if (seconds >= 0)
        {
            WhenLegEnds(s, a, army);
        }
    }

    /// <summary>
    /// An army (formation gid) leaves the role's city for the point in the state given, for a marching order
    /// </summary>
    void March(Session s, Account a, int gid, int point, FormationServerState state, MapInfoType endType, long endSid)
    {
        AdvanceArmies(s, a);
        if (a.Armies.ContainsKey(gid))
        {
            throw new RefusedException("army_out");
        }
        int now = (int)Now();
        Army army = new Army { Gid = gid, State = state, From = a.CastlePoint, To = point, EndType = endType, ResSid = endSid };
        a.Armies.Add(gid, army);
        a.PvpSpent++;
        a.PvpSpentAt = now;
        Leg(s, a, army, now, MarchSeconds(a.CastlePoint, point));
    }

    void GoBack(Session s, Account a, Army army, int start, int bear)
    {
        army.State = FormationServerState.Collect_GoBack;
        army.Bear = bear;
        int amount;
        army.Carries = (ResType)int.Parse(Output(army.ResSid, out amount)[0]);
        Leg(s, a, army, start, MarchSeconds(army.From, army.To));
    }

    /// <summary>
    /// The award names of the resources (GameUtils.GetResourceSid)
    /// </summary>
    static readonly Dictionary<ResType, string> awardNames = new Dictionary<ResType, string>
    {
        { ResType.Res_Forage, "forage" }, { ResType.Res_Wood, "wood" }, { ResType.Res_Mineral, "mineral" }, { ResType.Res_Iron, "iron" }, { ResType.Res_Money, "money" },
        { ResType.Res_cb_forage, "cb_forage" }, { ResType.Res_cb_wood, "cb_wood" }, { ResType.Res_cb_mineral, "cb_mineral" }, { ResType.Res_cb_iron, "cb_iron" },
    };

    /// <summary>
    /// Adds a resource to the role; the award item as the client's PlayerModel.ParseAward (format 2) reads it: [type, num, total]
    /// </summary>
    static ErlArray AddResource(Account a, ResType type, int num)
    {
        ref int have = ref ResourceOf(a, (long)type);
        have += num;
        return Array(new ErlString(awardNames[type]), new ErlInt(num), new ErlInt(have));
    }

    /// <summary>
    /// The server's time and its start, from which the client counts the map's season and its day and night: [now, start]
    /// </summary>
    [UserSection("time", "/game/role/get_data")]
    ErlType ServerTime(Account a)
    {
        return Array(new ErlInt((int)Now()), new ErlInt((int)startTime));
    }

    /// <summary>
    /// The territories the role holds (MapResCheckModel.Init): [time of the last yield, [[point, MapResourseConfig id]]]; the stand-in's roles
    /// gather resource points but hold none
    /// </summary>
    [UserSection("res")]
    static ErlType Territories(Account a)
    {
        return Array(new ErlInt((int)Now()), Array());
    }

    /// <summary>
    /// The role's marching orders and prosperity as UserInfoNet.HanlderPvpSomeInfo reads them: [["pvp", orders, time of the last change],
    /// ["flourish", points (RoleCities.cs's FlourishNow), time of the last recovery (0: at its most)], ["pve", 体力, time of the last recovery]]; a role has its VIP level's TokenLimit,
    /// less one a march, and its VIP level's StaminaLimit of 体力 (nothing costs it: LevelConfig's strength and costPve are 0)
    /// </summary>
    [UserSection("restore")]
    static ErlType Restore(Account a)
    {
        int most = int.Parse(Tables.Row("Game/VipConfig", "0")["TokenLimit"]);
        return Array(Array(new ErlString("pvp"), new ErlInt(most - a.PvpSpent), new ErlInt(a.PvpSpentAt)), Array(new ErlString("flourish"), new ErlInt(FlourishNow(a)), new ErlInt(a.FlourishLost == 0 ? 0 : a.FlourishAt)), Array(new ErlString("pve"), new ErlInt(int.Parse(Vip(a)["StaminaLimit"])), new ErlInt(0)));
    }

    /// <summary>
    /// An army (formation gid) marches from the role's city to a resource point to gather it, or to a monster or a boss to fight it (MapMonsters.cs), for a marching order
    /// </summary>
    [Request("/game/fight/marching_monster")]
    ErlType MarchToResource(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        AdvanceArmies(s, a);
        int gid = Int(req, "gid"), point = Int(req, "point");
        MapInfoType monster = MapPointAt(point);
        if (monster == MapInfoType.monster || monster == MapInfoType.monster2)
        {
            March(s, a, gid, point, FormationServerState.March, monster, MonsterUid(point, monster));
            return new ErlAtom(ErlKVMessage.REPLY_OK);
        }
        long resSid;
        if (!resourcePoints.TryGetValue(point, out resSid))
        {
            throw new RefusedException("point_error");
        }
        foreach (Army other in a.Armies.Values)
        {
            if (other.To == point)
            {
                throw new RefusedException("point_occupied");
            }
        }
        March(s, a, gid, point, FormationServerState.March, MapInfoType.resource, resSid);
        return new ErlAtom(ErlKVMessage.REPLY_OK);
    }

    /// <summary>
    /// The client's timer for an army ran out (town_goback: one coming home from a town): the army moves on if its time has come
    /// </summary>
    [Request("/game/fight/arrive")]
    [Request("/game/fight/town_goback")]
    ErlType ArmyArrive(Session s, ErlKVMessage req)
    {
        Text(req, "point");
        AdvanceArmies(s, Role(s));
        return new ErlAtom(ErlKVMessage.REPLY_OK);
    }

    /// <summary>
    /// A gathering army is called back early with what it has gathered so far
    /// </summary>
    [Request("/game/fight/occ_recall")]
    ErlType RecallGathering(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        AdvanceArmies(s, a);
        Army army;
        if (a.Armies.TryGetValue(Int(req, "aid"), out army) && army.State == FormationServerState.Map_Explore1)
        {
            ExploreGoBack(s, a, army, (int)Now());
            return new ErlAtom(ErlKVMessage.REPLY_OK);
        }
        if (army == null || army.State != FormationServerState.Collect)
        {
            throw new RefusedException("army_not_collect");
        }
        int amount, now = (int)Now();
        Output(army.ResSid, out amount);
        int gathered = amount * (now - army.Start) / Math.Max(1, army.End - army.Start);
        GoBack(s, a, army, now, gathered);
        return new ErlAtom(ErlKVMessage.REPLY_OK);
    }

    /// <summary>
    /// An order to an army of the role (its formation aid) on its way out (a state named …March), or for a speed-up also on its way back (…GoBack),
    /// paid for (res 1: the mall's price of the goods of the order's ItemChildType, ShopGoodsConfig; else one such item); refused else
    /// </summary>
    Army ArmyOrder(Session s, Account a, ErlKVMessage req, ItemChildType type)
    {
        AdvanceArmies(s, a);
        Army army;
        string state = a.Armies.TryGetValue(Int(req, "aid"), out army) ? army.State.ToString() : "";
        if (!state.EndsWith("March") && !(type == ItemChildType.army_speedup && state.ToLower().Contains("goback")))
        {
            throw new RefusedException("army_not_march");
        }
        Dictionary<string, string> goods = Tables.Rows("Game/ShopGoodsConfig").Find(g =>
        {
            Dictionary<string, string> item = Tables.Row("Game/ItemConfig", g["goodsId"]);
            return item != null && item["childType"] == ((int)type).ToString();
        });
        if (Int(req, "res") == 1)
        {
            Pay(a, new List<long[]> { new[] { long.Parse(goods["priceType"]), long.Parse(goods["price"].Split('+')[0]) } });
        }
        else
        {
            TakeGoods(a, long.Parse(goods["goodsId"]), 1);
        }
        return army;
    }

    /// <summary>
    /// A marching army turns home from where it has come to (its march's end is that point now), taking as long as it has marched
    /// </summary>
    [Request("/game/fight/recall")]
    ErlType RecallMarch(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Army army = ArmyOrder(s, a, req, ItemChildType.army_callback);
        int now = (int)Now();
        float done = (float)(now - army.Start) / Math.Max(1, army.End - army.Start);
        army.To = MapUtils.UVToInt((int)Math.Round(army.From % 1000 + (army.To % 1000 - army.From % 1000) * done), (int)Math.Round(army.From / 1000 + (army.To / 1000 - army.From / 1000) * done));
        army.State = FormationServerState.March_GoBack;
        Leg(s, a, army, now, now - army.Start);
        return new ErlAtom(ErlKVMessage.REPLY_OK);
    }

    /// <summary>
    /// An army (formation gid) marches to help defend the city (at the point) of a role of the guild or its ally (the client's OtherPlayerInfoData.IsFriend);
    /// there it stays (HelpDefense) until called back
    /// </summary>
    [Request("/game/fight/marching_garrison")]
    ErlType MarchToGarrison(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        int point = Int(req, "point");
        Account host = new List<Account>(accounts.Values).Find(o => o != a && o.HasRole && o.CastlePoint == point);
        if (host == null || a.Guild == null || host.Guild != a.Guild && host.Guild != a.Guild.Ally)
        {
            throw new RefusedException("point_error");
        }
        March(s, a, Int(req, "gid"), point, FormationServerState.HelpDefense_March, MapInfoType.role_show, host.Uid);
        return new ErlAtom(ErlKVMessage.REPLY_OK);
    }

    /// <summary>
    /// An army helping to defend a city is called back home
    /// </summary>
    [Request("/game/fight/garrison_recall")]
    ErlType RecallGarrison(Session s, ErlKVMessage req)
    {
        return CallHome(s, req, FormationServerState.HelpDefense, FormationServerState.HelpDefense_GoBack, "army_not_garrison", false);
    }

    /// <summary>
    /// An army of the role (aid) that stays where it went (in the state given; atPoint: at the request's point) turns home in the state given
    /// </summary>
    ErlType CallHome(Session s, ErlKVMessage req, FormationServerState staying, FormationServerState back, string refusal, bool atPoint)
    {
        Account a = Role(s);
        AdvanceArmies(s, a);
        Army army;
        if (!a.Armies.TryGetValue(Int(req, "aid"), out army) || army.State != staying || atPoint && army.To != Int(req, "point"))
        {
            throw new RefusedException(refusal);
        }
        army.State = back;
        Leg(s, a, army, (int)Now(), MarchSeconds(army.From, army.To));
        return new ErlAtom(ErlKVMessage.REPLY_OK);
    }

    /// <summary>
    /// A marching army goes twice as fast: what is left of its leg halves
    /// </summary>
    [Request("/game/fight/speed_up")]
    ErlType SpeedUpMarch(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Army army = ArmyOrder(s, a, req, ItemChildType.army_speedup);
        int now = (int)Now();
        army.SpeedUps++;
        Leg(s, a, army, army.Start, army.End - army.Start - (army.End - now) / 2);
        return new ErlAtom(ErlKVMessage.REPLY_OK);
    }

    /// <summary>
    /// The other roles' armies out on the map: [army]
    /// </summary>
    [Request("/game/point_port/get_other_server")]
    ErlType OtherArmies(Session s, ErlKVMessage req)
    {
        Account me = Role(s);
        List<ErlType> list = new List<ErlType>();
        foreach (Account other in accounts.Values)
        {
            if (other != me)
            {
                foreach (Army army in other.Armies.Values)
                {
                    list.Add(ArmyInfo(other, army));
                }
            }
        }
        return new ErlArray(list.ToArray());
    }

    /// <summary>
    /// A resource point: [[point, {resource, sid, {uid, armySid, start, end, bear}}]] (the army gathering there, or none)
    /// </summary>
    [Request("/game/point_port/get_res")]
    ErlType ResourcePoint(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        AdvanceArmies(s, a);
        int point = Int(req, "point");
        long resSid;
        if (!resourcePoints.TryGetValue(point, out resSid))
        {
            throw new RefusedException("point_error");
        }
        ErlArray gathering = Array(new ErlString(""), new ErlInt(0), new ErlInt(0), new ErlInt(0), new ErlInt(0));
        foreach (Account other in accounts.Values)
        {
            foreach (Army army in other.Armies.Values)
            {
                if (army.To == point && army.State == FormationServerState.Collect)
                {
                    gathering = Array(new ErlString(other.Uid.ToString()), new ErlInt(army.Gid), new ErlInt(army.Start), new ErlInt(army.End), new ErlInt(army.Bear));
                }
            }
        }
        return Array(Array(new ErlString(point.ToString()), Array(new ErlInt((int)MapInfoType.resource), new ErlInt((int)resSid), gathering)));
    }

    /// <summary>
    /// The roles' cities near a point (within NearTiles tiles), as MapTileRoleData reads them:
    /// [[point, {role_show, uid, name, city level, guild uid, guild banner, {protected, until}, country, guild name, chamberlain, skin}]], then the monsters, bosses and event stations near it (MapMonsters.cs)
    /// and the map buildings there (MapBuildings.cs); the map's public view, asked also before a role exists (the tutorial's opening map)
    /// </summary>
    [Request("/game/point_port/get_extra")]
    ErlType CitiesNear(Session s, ErlKVMessage req)
    {
        int point = Int(req, "point");
        List<ErlType> list = new List<ErlType>();
        foreach (Account a in accounts.Values)
        {
            if (a.HasRole && a.CastlePoint != 0 && Distance(a.CastlePoint, point) <= NearTiles)
            {
                list.Add(CityInfo(a));
            }
        }
        list.AddRange(MapPointsNear(point));
        BuildingsNear(s, point, list);
        return new ErlArray(list.ToArray());
    }

    static ErlArray CityInfo(Account a)
    {
        return Array(Str(a.CastlePoint), Array(new ErlInt((int)MapInfoType.role_show), Str(a.Uid), Str(a.Name),
            Str(BuildingLevel(a, (long)BuildingSID.LordMansion)), Str(a.Guild == null ? "" : a.Guild.Uid), Str(a.Guild == null ? 0 : a.Guild.Banner),
            Array(new ErlInt(0), new ErlInt(0)), Str(a.Country), Str(a.Guild == null ? "" : a.Guild.Name), Str(0), Str(SkinWorn(a, ResSkinType.MapCity))));
    }

    /// <summary>
    /// The tiles of a city at the point: it and the tiles above and to the right of it (2×2, as MapCityMoveView checks them)
    /// </summary>
    static int[] CityTiles(int point)
    {
        return new[] { point, point - 1000, point + 1, point - 1000 + 1 };
    }

    /// <summary>
    /// Moves the role's city to the point, whose tiles must lie on the map clear of the other cities, the resource points and the towns,
    /// for an adv_city_move item if the role has one, else GlobalConfig Advance_CityMoveCost gold ("0": the next founding point); the new point
    /// </summary>
    [Request("/game/role/move_castle")]
    ErlType MoveCastle(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        int point = Text(req, "point") == "0" ? ++lastCastlePoint : Int(req, "point");
        foreach (int tile in CityTiles(point))
        {
            if (tile < 0 || tile % 1000 == 999 || resourcePoints.ContainsKey(tile) || TownAt(tile) != null
                || new List<Account>(accounts.Values).Exists(other => other != a && other.CastlePoint != 0 && System.Array.IndexOf(CityTiles(other.CastlePoint), tile) >= 0))
            {
                throw new RefusedException("point_error");
            }
        }
        Dictionary<string, string> item = Tables.Rows("Game/ItemConfig").Find(row => row["childType"] == ((int)ItemChildType.adv_city_move).ToString());
        int have = 0;
        if (item != null && GoodsOf(a).TryGetValue(long.Parse(item["id"]), out have) && have > 0)
        {
            TakeGoods(a, long.Parse(item["id"]), 1);
        }
        else
        {
            Pay(a, new List<long[]> { new[] { (long)ResType.Res_Rmb, long.Parse(Tables.Row("Game/GlobalConfig", ((int)GlobalDef.Advance_CityMoveCost).ToString())["value"]) } });
        }
        a.CastlePoint = point;
        return Str(point);
    }

    /// <summary>
    /// Saves a bookmark; one a point
    /// </summary>
    [Request("/game/favorite/set")]
    ErlType SetBookmark(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        string point = Text(req, "point");
        if (a.Bookmarks.Exists(b => b.Point == point))
        {
            throw new RefusedException("favorite_exist");
        }
        a.Bookmarks.Add(new Bookmark { Type = Int(req, "type"), Name = Text(req, "name"), Point = point, PosType = Int(req, "ptype"), PosLv = Int(req, "plv"), Info = Text(req, "info") });
        return new ErlAtom(ErlKVMessage.REPLY_OK);
    }

    /// <summary>
    /// The bookmarks: [{type, name, point, posType, posLv, info}]
    /// </summary>
    [Request("/game/favorite/get")]
    ErlType Bookmarks(Session s, ErlKVMessage req)
    {
        List<ErlType> list = new List<ErlType>();
        foreach (Bookmark b in Role(s).Bookmarks)
        {
            list.Add(Array(new ErlInt(b.Type), new ErlString(b.Name), new ErlString(b.Point), new ErlInt(b.PosType), new ErlInt(b.PosLv), new ErlString(b.Info)));
        }
        return new ErlArray(list.ToArray());
    }

    [Request("/game/favorite/del")]
    ErlType DeleteBookmark(Session s, ErlKVMessage req)
    {
        Bookmark(Role(s), Text(req, "point"));
        Role(s).Bookmarks.RemoveAll(b => b.Point == Text(req, "point"));
        return new ErlAtom(ErlKVMessage.REPLY_OK);
    }

    [Request("/game/favorite/rename")]
    ErlType RenameBookmark(Session s, ErlKVMessage req)
    {
        Bookmark(Role(s), Text(req, "point")).Name = Text(req, "name");
        return new ErlAtom(ErlKVMessage.REPLY_OK);
    }

    static Bookmark Bookmark(Account a, string point)
    {
        Bookmark bookmark = a.Bookmarks.Find(b => b.Point == point);
        if (bookmark == null)
        {
            throw new RefusedException("favorite_not_exist");
        }
        return bookmark;
    }

    /// <summary>
    /// A donation to a town (dsid: one of its level's DonateSids): takes that donation's resource, counts it, gives its award (AwardConfig); [award, the town's donations]
    /// </summary>
    [Request("/game/town_port/donate")]
    ErlType DonateToTown(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        long sid = long.Parse(Text(req, "sid"));
        Dictionary<string, string> town = Tables.Row("Game/Map/MapAreaTownConfig", sid.ToString());
        if (town == null)
        {
            throw new RefusedException("town_error");
        }
        Dictionary<string, string> level = Tables.Row("Game/Map/MapTownLvConfig", town["minlevel"]);
        int index = System.Array.IndexOf(level["DonateSids"].Split('+'), Text(req, "dsid"));
        if (index < 0)
        {
            throw new RefusedException("input_error");
        }
        int done;
        townDonations.TryGetValue(sid, out done);
        if (done >= int.Parse(level["maxDonateTime"]))
        {
            throw new RefusedException("donate_max");
        }
        Pay(a, new List<long[]> { new long[] { long.Parse(level["DonateResType"].Split('+')[index]), long.Parse(level["DonateResNum"].Split('+')[index]) } });
        townDonations[sid] = ++done;
        if (done == int.Parse(level["maxDonateTime"]))
        {
            s.Push("donate_max", Array(new ErlString(sid.ToString())));
        }
        List<ErlType> award = new List<ErlType>();
        foreach (string item in Tables.Row("Game/AwardConfig", level["DonateAwardIds"].Split('+')[index])["awards"].Split('|'))
        {
            string[] parts = item.Split('+');
            award.Add(AddResource(a, (ResType)int.Parse(parts[0]), int.Parse(parts[1])));
        }
        return Array(new ErlArray(award.ToArray()), new ErlInt(done));
    }

    /// <summary>
    /// A town as MapNet.HandleMapCityInfo reads it: [sid, {type, country, guild uid, banner, {state, start, end}, gates' holders, guild name, wall hp,
    /// first taking, exp, gates' army counts [[point, count]], most wall hp, abandon time}, the armies at the point asked] (its guild from the towns
    /// the guilds took; the towns' rows name no garrison, so the roles' armies hold its gates)
    /// </summary>
    [Request("/game/town_port/get_town")]
    ErlType Town(Session s, ErlKVMessage req)
    {
        int point = Int(req, "point");
        long sid = long.Parse(Text(req, "sid"));
        Guild g;
        townHolders.TryGetValue(sid, out g);
        Dictionary<int, List<ErlType>> gates = TownGates(sid);
        List<ErlType> counts = new List<ErlType>();
        foreach (KeyValuePair<int, List<ErlType>> gate in gates)
        {
            counts.Add(Array(Str(gate.Key), new ErlInt(gate.Value.Count)));
        }
        return Array(Str(sid), Array(new ErlInt((int)MapInfoType.mapcity), new ErlInt(g == null ? 0 : g.President.Country), Str(g == null ? "" : g.Uid), new ErlInt(g == null ? 0 : g.Banner),
            TownState(sid), Array(), Str(g == null ? "" : g.Name), new ErlInt(0), FirstTaking(sid), new ErlInt(0), new ErlArray(counts.ToArray()), new ErlInt(0), new ErlInt(0)),
            new ErlArray(gates.ContainsKey(point) ? gates[point].ToArray() : new ErlType[0]));
    }

    [Request("/game/town_port/get_donate_num")]
    ErlType TownDonations(Session s, ErlKVMessage req)
    {
        int done;
        townDonations.TryGetValue(long.Parse(Text(req, "sid")), out done);
        return new ErlInt(done);
    }
}
