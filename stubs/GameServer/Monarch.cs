// Stand-in for the game's server: the monarch court of each country (/game/monarch_port/*): its lord, the offices the lord gives, the national policies; the towns the guilds take (a country's capital makes its court).
using System;
using System.Collections.Generic;

/// <summary>
/// A country's court: the lord that the guild holding the country's capital (GameWorld.CapitalGuild) acclaims,
/// the offices (ChamberlainConfig id -> holder), the removed offices' times, the policies (NationalPolicyConfig id -> [state, time])
/// </summary>
public class Court
{
    public Account Lord;
    public readonly Dictionary<int, Account> Offices = new Dictionary<int, Account>();
    public readonly Dictionary<int, long> Removed = new Dictionary<int, long>();
    public readonly Dictionary<int, int[]> Policies = new Dictionary<int, int[]>();
    /// <summary>
    /// 帝都（QunXiong 的朝廷）的诏令：ImperialEdictConfig id -> 受诏的军团、开始时间（准备 readyTime 后生效）、撤回时间（其后冷却 cd，0 未撤回）
    /// </summary>
    public readonly Dictionary<int, Edict> Edicts = new Dictionary<int, Edict>();
}

public class Edict
{
    public Guild Guild;
    public long Start;
    public long Cancelled;
}

public partial class GameWorld
{
    /// <summary>
    /// MonarchQueueState.Prepare
    /// </summary>
    const int PolicyPrepare = 1;
    /// <summary>
    /// ChamberlainOffceType.Lord
    /// </summary>
    const string LordType = "2";
    readonly Dictionary<int, Court> courts = new Dictionary<int, Court>();

    /// <summary>
    /// The towns' holding guilds, by town sid (MapAreaTownConfig id)
    /// </summary>
    readonly Dictionary<long, Guild> townHolders = new Dictionary<long, Guild>();

    /// <summary>
    /// The guild that holds the country's capital (MonarchConfig city), or null
    /// </summary>
    Guild CapitalGuild(int country)
    {
        foreach (Dictionary<string, string> row in Tables.Rows("Game/Monarch/MonarchConfig"))
        {
            Guild g;
            if (row["country"] == country.ToString() && townHolders.TryGetValue(long.Parse(row["city"]), out g))
            {
                return g;
            }
        }
        return null;
    }

    /// <summary>
    /// An army (formation gid) of a guild's member marches on a town (point: one of its tiles, as MapUtils.UVToInt): when it arrives, the town
    /// passes to the guild (the towns' rows name no garrison; TakeTown) and the army stays at the town's gate to defend it (WorldMap.cs, Arrive)
    /// </summary>
    [Request("/game/fight/marching_town")]
    ErlType MarchToTown(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        int point = Int(req, "point");
        Dictionary<string, string> town = TownAt(point);
        if (town == null)
        {
            throw new RefusedException("point_error");
        }
        MyGuild(s);
        March(s, a, Int(req, "gid"), point, FormationServerState.Map_City_March, MapInfoType.mapcity, long.Parse(town["id"]));
        return new ErlAtom(ErlKVMessage.REPLY_OK);
    }

    /// <summary>
    /// get_extra_user 的 map_info：持有城池的军团 [[军团 uid, 军团名, 国家, [[城池, 经验]], [[州的首城, 经验]]], ...]，只有角色所在地图（本服或跨服战，
    /// MapAreaTownConfig 的 mapType）的城池
    /// </summary>
    [UserSection("map_info", "/game/role/get_extra_user")]
    ErlType TownHolders(Account a)
    {
        string mapType = ((int)(a.Session != null && a.Session.InWar ? MapType.CrossServer : MapType.Local)).ToString();
        List<ErlType> items = new List<ErlType>();
        foreach (Guild g in guilds)
        {
            List<ErlType> towns = new List<ErlType>();
            foreach (KeyValuePair<long, Guild> t in townHolders)
            {
                if (t.Value == g && Tables.Row("Game/Map/MapAreaTownConfig", t.Key.ToString())["mapType"] == mapType)
                {
                    towns.Add(Array(Str(t.Key), new ErlInt(0)));
                }
            }
            if (towns.Count > 0)
            {
                items.Add(Array(Str(g.Uid), Str(g.Name), new ErlInt(g.President.Country), new ErlArray(towns.ToArray()), Array()));
            }
        }
        return new ErlArray(items.ToArray());
    }

    Court CourtOf(int country)
    {
        Court c;
        if (!courts.TryGetValue(country, out c))
        {
            courts.Add(country, c = new Court());
        }
        return c;
    }

    /// <summary>
    /// The ChamberlainConfig id of the lord of a country; the emperor's (PlayerCountry.QunXiong, the court of the imperial capital) is the row of
    /// country 0, as MonarchModel.GetKingChamberConfig reads it
    /// </summary>
    static int LordOffice(int country)
    {
        foreach (Dictionary<string, string> row in Tables.Rows("Game/Monarch/ChamberlainConfig"))
        {
            if (row["type"] == LordType && row["country"] == (country == (int)PlayerCountry.QunXiong ? 0 : country).ToString())
            {
                return int.Parse(row["id"]);
            }
        }
        throw new RefusedException("monarch_no_lord_office");
    }

    /// <summary>
    /// get_data 的 monarch：[[国家, 君主 uid, [生效的国策]], ...]，帝都（QunXiong）另有 [[受诏军团 uid, 生效的诏令], ...]
    /// </summary>
    [UserSection("monarch", "/game/role/get_extra_user")]
    ErlType MonarchData(Account a)
    {
        List<ErlType> items = new List<ErlType>();
        for (int country = 1; country <= (int)PlayerCountry.QunXiong; country++)
        {
            Court c = CourtOf(country);
            List<ErlType> policies = new List<ErlType>(), edicts = new List<ErlType>();
            foreach (int sid in c.Policies.Keys)
            {
                policies.Add(new ErlInt(sid));
            }
            foreach (KeyValuePair<int, Edict> e in c.Edicts)
            {
                if (EdictState(e.Key, e.Value)[0] == (int)MonarchQueueState.Valid)
                {
                    edicts.Add(Array(Str(e.Value.Guild.Uid), new ErlInt(e.Key)));
                }
            }
            items.Add(Array(new ErlInt(country), Str(c.Lord == null ? "0" : c.Lord.Uid.ToString()), new ErlArray(policies.ToArray()), new ErlArray(edicts.ToArray())));
        }
        return new ErlArray(items.ToArray());
    }

    /// <summary>
    /// An edict's state now and since when: prepared for readyTime from its start, then valid; once cancelled, cooling down for cd, then free
    /// </summary>
    static int[] EdictState(int sid, Edict e)
    {
        Dictionary<string, string> row = Tables.Row("Game/Monarch/ImperialEdictConfig", sid.ToString());
        long ready = e.Start + int.Parse(row["readyTime"]);
        if (e.Cancelled != 0)
        {
            return new[] { (int)(Now() < e.Cancelled + int.Parse(row["cd"]) ? MonarchQueueState.ColdDown : MonarchQueueState.Free), (int)e.Cancelled };
        }
        return Now() < ready ? new[] { (int)MonarchQueueState.Prepare, (int)e.Start } : new[] { (int)MonarchQueueState.Valid, (int)ready };
    }

    /// <summary>
    /// [现在, [[uid, 名, 联盟名, 等级, 官职]], [[被罢免的官职, 罢免时间]], [[国策, 状态, 时间]], [[诏令, 状态, 状态开始时间, 军团 uid, 军团名, 国家]]]
    /// （诏令只在帝都的朝廷，ImperialEdictModel.PraseData）
    /// </summary>
    [Request("/game/monarch_port/get_monarch")]
    ErlType MonarchInfo(Session s, ErlKVMessage req)
    {
        Member(s);
        Court c = CourtOf(Int(req, "country"));
        List<ErlType> offices = new List<ErlType>(), removed = new List<ErlType>();
        foreach (KeyValuePair<int, Account> o in c.Offices)
        {
            offices.Add(Array(Str(o.Value.Uid), Str(o.Value.Name), Str(o.Value.Guild == null ? "" : o.Value.Guild.Name), new ErlInt(1), new ErlInt(o.Key)));
        }
        foreach (KeyValuePair<int, long> r in c.Removed)
        {
            removed.Add(Array(new ErlInt(r.Key), new ErlInt((int)r.Value)));
        }
        List<ErlType> edicts = new List<ErlType>();
        foreach (KeyValuePair<int, Edict> e in c.Edicts)
        {
            int[] state = EdictState(e.Key, e.Value);
            if (state[0] != (int)MonarchQueueState.Free)
            {
                edicts.Add(Array(new ErlInt(e.Key), new ErlInt(state[0]), new ErlInt(state[1]), Str(e.Value.Guild.Uid), Str(e.Value.Guild.Name),
                    new ErlInt(e.Value.Guild.President.Country)));
            }
        }
        return Array(new ErlInt((int)Now()), new ErlArray(offices.ToArray()), new ErlArray(removed.ToArray()), Policies(c), new ErlArray(edicts.ToArray()));
    }

    static ErlArray Policies(Court c)
    {
        List<ErlType> policies = new List<ErlType>();
        foreach (KeyValuePair<int, int[]> p in c.Policies)
        {
            policies.Add(Array(new ErlInt(p.Key), new ErlInt(p.Value[0]), new ErlInt(p.Value[1])));
        }
        return new ErlArray(policies.ToArray());
    }

    [Request("/game/monarch_port/get_polices")]
    ErlType MonarchPolicies(Session s, ErlKVMessage req)
    {
        return Policies(CourtOf(Member(s).Country));
    }

    /// <summary>
    /// 不可再任命者：持有都城的军团里已有官职的成员 uid（type 0 选君主，1 任官职；MonarchSelectRoleView 只让不在其中的成员可选）
    /// </summary>
    [Request("/game/monarch_port/get_passed_over_members")]
    ErlType MonarchCandidates(Session s, ErlKVMessage req)
    {
        Member(s);
        int country = Int(req, "country");
        Court c = CourtOf(country);
        List<ErlType> uids = new List<ErlType>();
        if (CapitalGuild(country) != null)
        {
            foreach (Account m in CapitalGuild(country).Members)
            {
                if (c.Offices.ContainsValue(m))
                {
                    uids.Add(Str(m.Uid));
                }
            }
        }
        return new ErlArray(uids.ToArray());
    }

    /// <summary>
    /// 拥立君主：持有都城的军团的团长，从本团成员中拥立；本国的人收到 monarch_king
    /// </summary>
    [Request("/game/monarch_port/acclaimed_king")]
    ErlType MonarchAcclaim(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        int country = Int(req, "country");
        Court c = CourtOf(country);
        Guild capital = CapitalGuild(country);
        if (capital == null || a.Guild != capital || a.GuildPosition != 0)
        {
            throw new RefusedException("monarch_not_capital_owner");
        }
        Account lord = capital.Members.Find(m => m.Uid.ToString() == Text(req, "ruid"));
        if (lord == null)
        {
            throw new RefusedException("monarch_not_member");
        }
        int office = LordOffice(country);
        c.Lord = lord;
        c.Offices[office] = lord;
        foreach (Account other in accounts.Values)
        {
            if (other.Country == country || country == (int)PlayerCountry.QunXiong)
            {
                PushTo(other, "monarch_king", Array(new ErlInt(country), Str(lord.Uid)));
            }
        }
        Broadcast("Marquee_KingNamed", lord.Name, Tables.Rows("Game/Monarch/MonarchConfig").Find(row => row["country"] == country.ToString())["name"]);
        return Array();
    }

    /// <summary>
    /// 找可任官职的人（MonarchAssignView 的其他玩家）：本国名字含所搜文字的角色 [[uid, 名, 联盟名, 等级]]
    /// </summary>
    [Request("/game/monarch_port/search_set_official")]
    ErlType MonarchSearchOfficial(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        string name = Text(req, "name");
        List<ErlType> found = new List<ErlType>();
        foreach (Account other in accounts.Values)
        {
            if (other.HasRole && other.Country == a.Country && other.Name.Contains(name))
            {
                found.Add(Array(Str(other.Uid), Str(other.Name), Str(other.Guild == null ? "" : other.Guild.Name), new ErlInt(LordLevel(other))));
            }
        }
        return new ErlArray(found.ToArray());
    }

    /// <summary>
    /// 任免官职（official 0 为罢免）：君主才可，官员为本国的角色（本团成员或搜到的其他玩家）；受任者收到 monarch_role_official
    /// </summary>
    [Request("/game/monarch_port/set_official")]
    ErlType MonarchSetOfficial(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        Court c = CourtOf(a.Country);
        if (c.Lord != a)
        {
            throw new RefusedException("monarch_not_lord");
        }
        string uid = Text(req, "ruid");
        int office = Int(req, "official");
        Account target = null;
        foreach (Account other in accounts.Values)
        {
            if (other.HasRole && other.Country == a.Country && other.Uid.ToString() == uid)
            {
                target = other;
            }
        }
        if (target == null)
        {
            throw new RefusedException("monarch_not_member");
        }
        foreach (KeyValuePair<int, Account> o in new List<KeyValuePair<int, Account>>(c.Offices))
        {
            if (o.Value == target && o.Key != LordOffice(a.Country))
            {
                c.Offices.Remove(o.Key);
                c.Removed[o.Key] = Now();
            }
        }
        if (office != 0)
        {
            if (Tables.Row("Game/Monarch/ChamberlainConfig", office.ToString()) == null)
            {
                throw new RefusedException("input_error");
            }
            c.Offices[office] = target;
            c.Removed.Remove(office);
        }
        PushTo(target, "monarch_role_official", new ErlInt(office));
        return Array();
    }

    /// <summary>
    /// 找可受诏的军团（MonarchSelectSociatyView）：名字含所搜文字的军团 [[uid, 名, 国家]]
    /// </summary>
    [Request("/game/monarch_port/search_set_police")]
    ErlType MonarchSearchGuild(Session s, ErlKVMessage req)
    {
        Member(s);
        string name = Text(req, "name");
        return Each(guilds.FindAll(g => g.Name.Contains(name)), g => Array(Str(g.Uid), Str(g.Name), new ErlInt(g.President.Country)));
    }

    /// <summary>
    /// 帝王的诏令（v 为受诏军团 uid）：帝王才可；颁布 (set_police) 进入准备，撤回 (cancel_police) 进入冷却；人人收到 monarch_corps_police [军团 uid, 诏令, 状态]
    /// </summary>
    ErlType MonarchEdict(Session s, ErlKVMessage req, bool cancel)
    {
        Account a = Member(s);
        Court c = CourtOf((int)PlayerCountry.QunXiong);
        int pid = Int(req, "pid");
        Edict e;
        if (c.Lord != a)
        {
            throw new RefusedException("monarch_not_lord");
        }
        if (Tables.Row("Game/Monarch/ImperialEdictConfig", pid.ToString()) == null)
        {
            throw new RefusedException("input_error");
        }
        if (cancel)
        {
            if (!c.Edicts.TryGetValue(pid, out e) || e.Cancelled != 0)
            {
                throw new RefusedException("input_error");
            }
            e.Cancelled = Now();
        }
        else
        {
            if (c.Edicts.TryGetValue(pid, out e) && EdictState(pid, e)[0] != (int)MonarchQueueState.Free)
            {
                throw new RefusedException("monarch_edict_used");
            }
            c.Edicts[pid] = e = new Edict { Guild = FindGuild(Text(req, "v")), Start = Now() };
        }
        foreach (Account other in accounts.Values)
        {
            PushTo(other, "monarch_corps_police", Array(Str(e.Guild.Uid), new ErlInt(pid), new ErlInt(EdictState(pid, e)[0])));
        }
        return Array();
    }

    [Request("/game/monarch_port/cancel_police")]
    ErlType MonarchCancelEdict(Session s, ErlKVMessage req)
    {
        return MonarchEdict(s, req, true);
    }

    /// <summary>
    /// 颁布国策：君主才可，进入准备；本国的人收到 monarch_country_police [状态, 国策, 国家]；受诏军团 v 不为 0 时是帝王的诏令
    /// </summary>
    [Request("/game/monarch_port/set_police")]
    ErlType MonarchSetPolicy(Session s, ErlKVMessage req)
    {
        if (Text(req, "v") != "0")
        {
            return MonarchEdict(s, req, false);
        }
        Account a = Member(s);
        Court c = CourtOf(a.Country);
        int pid = Int(req, "pid");
        if (c.Lord != a)
        {
            throw new RefusedException("monarch_not_lord");
        }
        if (Tables.Row("Game/Monarch/NationalPolicyConfig", pid.ToString()) == null)
        {
            throw new RefusedException("input_error");
        }
        c.Policies[pid] = new[] { PolicyPrepare, (int)Now() };
        foreach (Account other in accounts.Values)
        {
            if (other.Country == a.Country)
            {
                PushTo(other, "monarch_country_police", Array(new ErlInt(PolicyPrepare), new ErlInt(pid), new ErlInt(a.Country)));
            }
        }
        return Array();
    }
}
