// Stand-in for the game's server: map buildings (/game/map_build_port/*): a guild's buildings on empty tiles and its towns' buildings,
// built from the resources that the guild's members donate, upgraded, destroyed, and drawn on the map where the client reads points.
using System;
using System.Collections.Generic;

/// <summary>
/// A map building: its MapBuildingConfig row, its town (0: a guild building), its guild, its level and its state ({state, since}),
/// the state before a destroy, what has been donated to its next level, and the guild post of who began to destroy it
/// </summary>
public class MapBuilding
{
    public int Point;
    public long Sid;
    public long Town;
    public Guild Guild;
    public int Level;
    public MapBuildingState State;
    public int Since;
    public MapBuildingState StateBefore;
    public int SinceBefore;
    public int Donated;
    public int DestroyerPosition;
    /// <summary>
    /// An armament's uses (MapBuildingAttributeType.Times a level) and its last use (then its CD)
    /// </summary>
    public int Uses, LastUse;
    /// <summary>
    /// A role building's (MapInfoType.RoleResBuilding, in the war) role, and when its output was last gained
    /// </summary>
    public Account Owner;
    public int Gained;
    /// <summary>
    /// The durability that attacks took (hpValue of its level less it stands), what has been donated to repair it, and a repair's
    /// seconds and the durability it gives back
    /// </summary>
    public int Lost, RepairDonated, RepairSeconds, RepairHp;
    /// <summary>
    /// Built in the cross-server war's map (else the home map): the building is drawn on that map only
    /// </summary>
    public bool InWar;
}

public partial class Account
{
    /// <summary>
    /// The war's resources (Res_cb_forage, Res_cb_wood, Res_cb_mineral, Res_cb_iron): what the role's buildings have yielded
    /// </summary>
    public int CrossForage, CrossWood, CrossMineral, CrossIron;
}

public partial class GameWorld
{
    /// <summary>
    /// The map's buildings, by point
    /// </summary>
    readonly Dictionary<int, MapBuilding> mapBuildings = new Dictionary<int, MapBuilding>();

    /// <summary>
    /// What a guild (or a town, for its buildings) has donated to build a building of a sid: [guild uid or town sid, building sid] -> value
    /// </summary>
    readonly Dictionary<string, int> buildingDonations = new Dictionary<string, int>();

    static Dictionary<string, string> BuildingRow(long sid)
    {
        Dictionary<string, string> row = Tables.Row("Game/Map/MapBuildingConfig", sid.ToString());
        if (row == null)
        {
            throw new RefusedException("input_error");
        }
        return row;
    }

    /// <summary>
    /// An int of an array column's item (the last one past its end), as MapTileBuildingData reads them
    /// </summary>
    static int Item(Dictionary<string, string> row, string column, int index)
    {
        string[] items = row[column].Split('+');
        return int.Parse(items[Math.Max(0, Math.Min(index, items.Length - 1))]);
    }

    /// <summary>
    /// The building as time has brought it: a building or upgrade ends after its level's upLvTimeCost, a destroy after its destoryTimeCost
    /// (the building is gone then); null when there is none at the point
    /// </summary>
    MapBuilding BuildingAt(int point)
    {
        MapBuilding b;
        if (!mapBuildings.TryGetValue(point, out b))
        {
            return null;
        }
        Dictionary<string, string> row = BuildingRow(b.Sid);
        int now = (int)Now();
        if ((b.State == MapBuildingState.Building || b.State == MapBuildingState.Upgrade) && now >= b.Since + Item(row, "upLvTimeCost", b.Level))
        {
            b.Since += Item(row, "upLvTimeCost", b.Level);
            b.Level++;
            b.State = MapBuildingState.Idle;
        }
        if (b.State == MapBuildingState.Repairing && now >= b.Since + b.RepairSeconds)
        {
            b.Since += b.RepairSeconds;
            b.Lost = Math.Max(0, b.Lost - b.RepairHp);
            b.RepairSeconds = b.RepairHp = 0;
            b.State = MapBuildingState.Idle;
        }
        if (b.State == MapBuildingState.Destory && now >= b.Since + Item(row, "destoryTimeCost", b.Level))
        {
            mapBuildings.Remove(point);
            return null;
        }
        return b;
    }

    /// <summary>
    /// The guild's building at the point, of a member with the post given or higher
    /// </summary>
    MapBuilding OwnBuilding(Session s, ErlKVMessage req, int maxPosition)
    {
        Account a = Officer(s, maxPosition);
        MapBuilding b = BuildingAt(Int(req, "puid"));
        if (b == null || b.Guild != a.Guild || (b.Owner != null && b.Owner != a))
        {
            throw new RefusedException("map_build_not_exist");
        }
        return b;
    }

    /// <summary>
    /// A building as MapTileSocBuildingData / MapTileTownBuildingData / MapTileRoleResBuildingData read it: [point, {type, guild uid, town sid or
    /// role uid, sid, hp, level, speed, start, {state, since}, {state before, since}, {uses, last use, repair's seconds, its durability, 0},
    /// {guild uid, guild name, country, role name}, defenders}]
    /// </summary>
    static ErlArray BuildingInfo(MapBuilding b)
    {
        Dictionary<string, string> row = BuildingRow(b.Sid);
        Guild g = b.Guild;
        return Array(Str(b.Point), Array(new ErlInt(int.Parse(row["type"])), Str(b.Owner != null ? b.Owner.Uid.ToString() : b.Town == 0 ? g.Uid : b.Town.ToString()), Str(b.Sid),
            new ErlInt(b.Level == 0 ? 0 : Item(row, "hpValue", b.Level - 1) - b.Lost), new ErlInt(b.Level), new ErlInt(0), new ErlInt(b.Since),
            Array(new ErlInt((int)b.State), new ErlInt(b.Since)), Array(new ErlInt((int)b.StateBefore), new ErlInt(b.SinceBefore)),
            Array(new ErlInt(b.Uses), new ErlInt(b.LastUse), new ErlInt(b.RepairSeconds), new ErlInt(b.RepairHp), new ErlInt(0)),
            Array(Str(g.Uid), Str(g.Name), new ErlInt(g.President == null ? 0 : g.President.Country), Str(b.Owner == null ? "" : b.Owner.Name)),
            new ErlInt(0)));
    }

    /// <summary>
    /// The buildings of the map that the connection is on near a point (within NearTiles tiles), for the map's near list (get_extra)
    /// </summary>
    void BuildingsNear(Session s, int point, List<ErlType> list)
    {
        foreach (int at in new List<int>(mapBuildings.Keys))
        {
            MapBuilding b = BuildingAt(at);
            if (b != null && b.InWar == s.InWar && Distance(at, point) <= NearTiles)
            {
                list.Add(BuildingInfo(b));
            }
        }
    }

    /// <summary>
    /// A building's change is pushed to every role on its map, whose map draws it
    /// </summary>
    void PushBuilding(MapBuilding b)
    {
        PushMapChange(b.InWar, Array(BuildingInfo(b)));
    }

    /// <summary>
    /// Points' changes ([[point, info]...]) pushed to every role on that map (home or war) as map_change
    /// </summary>
    void PushMapChange(bool inWar, ErlArray points)
    {
        foreach (Account a in accounts.Values)
        {
            if (a.Session != null && a.Session.InWar == inWar)
            {
                PushTo(a, "map_change", points);
            }
        }
    }

    /// <summary>
    /// The key of the donations to build a sid: the town's (tsid) or else the guild's
    /// </summary>
    static string DonationKey(Guild g, long tsid, long bsid)
    {
        return (tsid == 0 ? g.Uid : "town" + tsid) + "/" + bsid;
    }

    /// <summary>
    /// The town of tsid must be the guild's (0: none, a guild building)
    /// </summary>
    long BuildingTown(Account a, long tsid)
    {
        return tsid == 0 ? 0 : HeldTown(a, tsid.ToString());
    }

    /// <summary>
    /// The guild's (or its town's) buildings of a sid: [donated, [[point, level, {state, since}]]]
    /// </summary>
    [Request("/game/map_build_port/get_map_build")]
    ErlType GuildBuildings(Session s, ErlKVMessage req)
    {
        Guild g = MyGuild(s);
        long tsid = Number(req, "tsid"), bsid = Number(req, "bsid");
        List<ErlType> list = new List<ErlType>();
        foreach (int at in new List<int>(mapBuildings.Keys))
        {
            MapBuilding b = BuildingAt(at);
            if (b != null && b.Guild == g && b.Sid == bsid && b.Town == tsid)
            {
                list.Add(Array(Str(b.Point), new ErlInt(b.Level), Array(new ErlInt((int)b.State), new ErlInt(b.Since))));
            }
        }
        int donated;
        buildingDonations.TryGetValue(DonationKey(g, tsid, bsid), out donated);
        return Array(new ErlInt(donated), new ErlArray(list.ToArray()));
    }

    /// <summary>
    /// Takes the wood, mineral and iron donated (wnum, mnum, inum) from the role (the war's, the repair's: 修复 is offered in the war only); their sum
    /// </summary>
    static int TakeDonation(Account a, ErlKVMessage req, bool war = false)
    {
        int w = req.getValue("wnum") == null ? 0 : Int(req, "wnum"), m = req.getValue("mnum") == null ? 0 : Int(req, "mnum"), i = Int(req, "inum");
        if (w < 0 || m < 0 || i < 0 || w + m + i == 0)
        {
            throw new RefusedException("input_error");
        }
        Pay(a, new List<long[]> { new long[] { (long)(war ? ResType.Res_cb_wood : ResType.Res_Wood), w }, new long[] { (long)(war ? ResType.Res_cb_mineral : ResType.Res_Mineral), m },
            new long[] { (long)(war ? ResType.Res_cb_iron : ResType.Res_Iron), i } });
        return w + m + i;
    }

    /// <summary>
    /// A member's donation to build the guild's (or its town's) buildings of a sid: what has been donated
    /// </summary>
    [Request("/game/map_build_port/donate")]
    ErlType DonateToBuild(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        Guild g = MyGuild(s);
        long bsid = Number(req, "bsid"), tsid = BuildingTown(a, Number(req, "tsid"));
        BuildingRow(bsid);
        string key = DonationKey(g, tsid, bsid);
        int donated;
        buildingDonations.TryGetValue(key, out donated);
        buildingDonations[key] = donated + TakeDonation(a, req);
        return new ErlInt(buildingDonations[key]);
    }

    /// <summary>
    /// The most buildings of a sid that the guild (its level's SociatyBuildingUnlockConfig row) or the town (TownBuildingUnlockConfig) may have
    /// </summary>
    int MostBuildings(Guild g, long tsid, long bsid)
    {
        Dictionary<string, string> row = tsid == 0 ? Tables.Row("Game/Map/SociatyBuildingUnlockConfig", g.Level.ToString())
            : Tables.Row("Game/Map/TownBuildingUnlockConfig", Tables.Row("Game/Map/MapAreaTownConfig", tsid.ToString())["minlevel"]);
        foreach (string unlock in row == null ? new string[0] : row["unlockBuilding"].Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] parts = unlock.Split('+');
            if (long.Parse(parts[0]) == bsid)
            {
                return int.Parse(parts[1]);
            }
        }
        return 0;
    }

    /// <summary>
    /// The guild's head or deputy builds at an empty point (not a resource point, a town or a city) a building of a sid that its donations pay
    /// for (the row's first upLvCost), within the guild's (or town's) most; it stands at level 0 while it is built
    /// </summary>
    [Request("/game/map_build_port/create")]
    ErlType CreateBuilding(Session s, ErlKVMessage req)
    {
        int point = Int(req, "puid");
        long bsid = Number(req, "bsid");
        Dictionary<string, string> row = BuildingRow(bsid);
        if (BuildingAt(point) != null || resourcePoints.ContainsKey(point) || TownAt(point) != null
            || new List<Account>(accounts.Values).Exists(other => other.CastlePoint != 0 && System.Array.IndexOf(CityTiles(other.CastlePoint), point) >= 0))
        {
            throw new RefusedException("point_error");
        }
        if (row["type"] == ((int)MapInfoType.RoleResBuilding).ToString())
        {
            return CreateRoleBuilding(Member(s), point, bsid, row);
        }
        Account a = Officer(s, 1);
        Guild g = a.Guild;
        long tsid = BuildingTown(a, Number(req, "tsid"));
        int built = 0;
        foreach (MapBuilding other in mapBuildings.Values)
        {
            built += other.Guild == g && other.Sid == bsid && other.Town == tsid ? 1 : 0;
        }
        if (built >= MostBuildings(g, tsid, bsid))
        {
            throw new RefusedException("map_build_max");
        }
        string key = DonationKey(g, tsid, bsid);
        int donated, cost = Item(row, "upLvCost", 0);
        buildingDonations.TryGetValue(key, out donated);
        if (donated < cost)
        {
            throw new RefusedException("map_build_donate_lack");
        }
        buildingDonations[key] = donated - cost;
        MapBuilding b = new MapBuilding { Point = point, Sid = bsid, Town = tsid, Guild = g, State = MapBuildingState.Building, Since = (int)Now(), InWar = s.InWar };
        mapBuildings[point] = b;
        PushBuilding(b);
        return Array();
    }

    /// <summary>
    /// A building's defenders and donations as MapBuildingModel.CheckMapBuilding reads them: [[defender], destroyer's post, defenders, pages,
    /// donated to its next level, donated to its repair]
    /// </summary>
    [Request("/game/map_build_port/view")]
    ErlType ViewBuilding(Session s, ErlKVMessage req)
    {
        Role(s);
        MapBuilding b = BuildingAt(Int(req, "puid"));
        if (b == null)
        {
            throw new RefusedException("map_build_not_exist");
        }
        return Array(Array(), new ErlInt(b.DestroyerPosition), new ErlInt(0), new ErlInt(0), new ErlInt(b.Donated), new ErlInt(b.RepairDonated));
    }

    /// <summary>
    /// A member's donation to a standing building's next level (its upLvCost there): once it is paid the upgrade begins; [donated, {state, since}]
    /// </summary>
    [Request("/game/map_build_port/uplevel_donate")]
    ErlType DonateToUpgrade(Session s, ErlKVMessage req)
    {
        MapBuilding b = OwnBuilding(s, req, NormalPosition);
        Dictionary<string, string> row = BuildingRow(b.Sid);
        if (b.State != MapBuildingState.Idle || b.Level >= int.Parse(row["openMaxLv"]))
        {
            throw new RefusedException("map_build_busy");
        }
        b.Donated += TakeDonation(Role(s), req);
        if (b.Donated >= Item(row, "upLvCost", b.Level))
        {
            b.Donated = 0;
            b.State = MapBuildingState.Upgrade;
            b.Since = (int)Now();
            PushBuilding(b);
        }
        return Array(new ErlInt(b.Donated), Array(new ErlInt((int)b.State), new ErlInt(b.Since)));
    }

    /// <summary>
    /// A member's donation to repair an idle building that attacks damaged (the war's wood, mineral and iron): what its lost durability costs
    /// (H_resource a hundredth of a resource a point) once paid, the repair begins, giving the durability back at repair_coefficient (ten-thousandths
    /// of its durability a second); [donated, {state, since}, the repair's seconds, its durability]
    /// </summary>
    [Request("/game/map_build_port/repair_bvalue")]
    ErlType DonateToRepair(Session s, ErlKVMessage req)
    {
        MapBuilding b = OwnBuilding(s, req, NormalPosition);
        Dictionary<string, string> row = BuildingRow(b.Sid);
        if (b.State != MapBuildingState.Idle || b.Lost == 0)
        {
            throw new RefusedException("map_build_busy");
        }
        b.RepairDonated += TakeDonation(Role(s), req, true);
        if (b.RepairDonated >= b.Lost * int.Parse(row["H_resource"]) / 100)
        {
            int perSecond = Math.Max(1, Item(row, "hpValue", b.Level - 1) * int.Parse(row["repair_coefficient"]) / 10000);
            b.RepairDonated = 0;
            b.State = MapBuildingState.Repairing;
            b.Since = (int)Now();
            b.RepairHp = b.Lost;
            b.RepairSeconds = (b.Lost + perSecond - 1) / perSecond;
            PushBuilding(b);
        }
        return Array(new ErlInt(b.RepairDonated), Array(new ErlInt((int)b.State), new ErlInt(b.Since)), new ErlInt(b.RepairSeconds), new ErlInt(b.RepairHp));
    }

    /// <summary>
    /// An attack won at a building takes as much of its durability as the garrison's soldiers killed (down to none); its change is pushed
    /// </summary>
    void BuildingAttacked(int point, int killed)
    {
        MapBuilding b = BuildingAt(point);
        if (b != null && b.Level > 0)
        {
            b.Lost = Math.Min(Item(BuildingRow(b.Sid), "hpValue", b.Level - 1), b.Lost + killed);
            PushBuilding(b);
        }
    }

    /// <summary>
    /// A member begins to destroy the guild's building: it is gone after its destoryTimeCost unless the destroy is called off
    /// </summary>
    [Request("/game/map_build_port/destroy")]
    ErlType DestroyBuilding(Session s, ErlKVMessage req)
    {
        MapBuilding b = OwnBuilding(s, req, NormalPosition);
        if (b.State == MapBuildingState.Destory)
        {
            throw new RefusedException("map_build_busy");
        }
        b.StateBefore = b.State;
        b.SinceBefore = b.Since;
        b.State = MapBuildingState.Destory;
        b.Since = (int)Now();
        b.DestroyerPosition = Role(s).GuildPosition;
        PushBuilding(b);
        return Array();
    }

    /// <summary>
    /// A destroy is called off by a member of the post of who began it or higher: the building is as it was (a building or upgrade goes on
    /// from where it stood)
    /// </summary>
    [Request("/game/map_build_port/cancel_destroy")]
    ErlType CancelDestroyBuilding(Session s, ErlKVMessage req)
    {
        MapBuilding b = OwnBuilding(s, req, NormalPosition);
        if (b.State != MapBuildingState.Destory || Role(s).GuildPosition > b.DestroyerPosition)
        {
            throw new RefusedException("map_build_not_destroy");
        }
        int stopped = (int)Now() - b.Since;
        b.State = b.StateBefore;
        b.Since = b.SinceBefore + (b.StateBefore == MapBuildingState.Idle ? 0 : stopped);
        PushBuilding(b);
        return Array();
    }

    /// <summary>
    /// A level's attribute of a building's row (attrValue: a level a row of "type,value" items), 0 when it has none
    /// </summary>
    static int Attribute(Dictionary<string, string> row, int level, MapBuildingAttributeType type)
    {
        string[] levels = row["attrValue"].Split('|');
        foreach (string item in levels[Math.Max(0, Math.Min(level - 1, levels.Length - 1))].Split('+'))
        {
            string[] pair = item.Split(',');
            if (int.Parse(pair[0]) == (int)type)
            {
                return int.Parse(pair[1]);
            }
        }
        return 0;
    }

    /// <summary>
    /// The guild's armament (MapBuildingEffectType.SocArmament, mb_puid), standing, with a use left and its CD over, knocks away the city of
    /// another guild's role (puid) within its area: that city is exiled (RoleCities.cs's ExileCity), by the guild
    /// </summary>
    [Request("/game/map_build_port/fly")]
    ErlType KnockAwayCity(Session s, ErlKVMessage req)
    {
        Account a = Officer(s, NormalPosition);
        MapBuilding b = BuildingAt(Int(req, "mb_puid"));
        int target = Int(req, "puid"), now = (int)Now();
        Dictionary<string, string> row = b == null ? null : BuildingRow(b.Sid);
        if (b == null || b.Guild != a.Guild || row["effect"] != ((int)MapBuildingEffectType.SocArmament).ToString() || b.Level == 0
            || (b.State != MapBuildingState.Idle && b.State != MapBuildingState.Upgrade))
        {
            throw new RefusedException("map_build_not_exist");
        }
        if (b.Uses >= Attribute(row, b.Level, MapBuildingAttributeType.Times) || now < b.LastUse + Attribute(row, b.Level, MapBuildingAttributeType.CD))
        {
            throw new RefusedException("map_build_cd");
        }
        Account city = new List<Account>(accounts.Values).Find(other => other.CastlePoint == target && other.HasRole);
        int area = Attribute(row, b.Level, MapBuildingAttributeType.Area);
        if (city == null || city.Guild == a.Guild || Math.Abs(target % 1000 - b.Point % 1000) > area || Math.Abs(target / 1000 - b.Point / 1000) > area)
        {
            throw new RefusedException("point_error");
        }
        b.Uses++;
        b.LastUse = now;
        ExileCity(city, b.Point, a.Guild.Name, a.Guild.Uid, (int)CityExlieModel.CityExlieType.Sociaty);
        PushBuilding(b);
        return Array();
    }

    /// <summary>
    /// The most role buildings of a sid that the role may have: its lord mansion's MapPlayerCityConfig row's RoleBuildingMaxNum
    /// </summary>
    static int MostRoleBuildings(Account a)
    {
        return int.Parse(CityConfig(a)["RoleBuildingMaxNum"]);
    }

    /// <summary>
    /// A role builds its own building (MapInfoType.RoleResBuilding, in the war) within its most, paid from its resources (the row's first
    /// repairOrUpLvUseId, upLvCost); it stands at level 0 while it is built
    /// </summary>
    ErlType CreateRoleBuilding(Account a, int point, long bsid, Dictionary<string, string> row)
    {
        MyGuild(a.Session);
        if (new List<MapBuilding>(mapBuildings.Values).FindAll(b => b.Owner == a && b.Sid == bsid).Count >= MostRoleBuildings(a))
        {
            throw new RefusedException("map_build_max");
        }
        Pay(a, new List<long[]> { new long[] { Item(row, "repairOrUpLvUseId", 0), Item(row, "upLvCost", 0) } });
        MapBuilding built = new MapBuilding { Point = point, Sid = bsid, Guild = a.Guild, Owner = a, State = MapBuildingState.Building, Since = (int)Now(), InWar = a.Session.InWar };
        built.Gained = built.Since;
        mapBuildings[point] = built;
        PushBuilding(built);
        return Array();
    }

    /// <summary>
    /// The role's buildings, as MapRoleBuildingModel.InitData reads them: [[point, sid, level, {state, since}]]
    /// </summary>
    [UserSection("map_build")]
    ErlType RoleBuildings(Account a)
    {
        List<ErlType> list = new List<ErlType>();
        foreach (int at in new List<int>(mapBuildings.Keys))
        {
            MapBuilding b = BuildingAt(at);
            if (b != null && b.Owner == a)
            {
                list.Add(Array(Str(b.Point), Str(b.Sid), new ErlInt(b.Level), Array(new ErlInt((int)b.State), new ErlInt(b.Since))));
            }
        }
        return new ErlArray(list.ToArray());
    }

    /// <summary>
    /// The role's standing buildings yield their level's ResOut a day (the row's effect: the war's resource) since their last gain, up to their
    /// level's CurCapacity; the client asks it every minute in the war: what each yielded, as awards (format 2) that enter the role's count
    /// </summary>
    [Request("/game/point_port/role_building_gain")]
    ErlType GainRoleBuildings(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        int now = (int)Now();
        List<ErlType> award = new List<ErlType>();
        foreach (int at in new List<int>(mapBuildings.Keys))
        {
            MapBuilding b = BuildingAt(at);
            if (b == null || b.Owner != a || b.Level == 0)
            {
                continue;
            }
            Dictionary<string, string> row = BuildingRow(b.Sid);
            ResType res = (ResType)int.Parse(row["effect"]);
            int had = ResourceOf(a, (long)res);
            long perDay = Attribute(row, b.Level, MapBuildingAttributeType.ResOut), yielded = perDay * (now - b.Gained) / 86400;
            int gained = (int)Math.Min(had + yielded, Math.Max(had, Attribute(row, b.Level, MapBuildingAttributeType.CurCapacity))) - had;
            // the time of a part yield stays for the next gain, unless the capacity stopped the yield
            b.Gained = gained < yielded ? now : b.Gained + (int)(yielded * 86400 / Math.Max(1, perDay));
            if (gained > 0)
            {
                award.Add(AddResource(a, res, gained));
            }
        }
        return new ErlArray(award.ToArray());
    }
}
