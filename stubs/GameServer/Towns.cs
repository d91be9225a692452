// Stand-in for the game's server: the towns' states, their fights and their events (/game/town_port/*), from the towns the guilds take.
using System;
using System.Collections.Generic;

public partial class Account
{
    /// <summary>
    /// The town tasks taken (TaskSystemConfig rows of TaskType.MapTownTask): task sid -> [town sid, end time]; how many were given up
    /// </summary>
    public readonly Dictionary<long, long[]> TownTasks = new Dictionary<long, long[]>();
    public int TownTasksGivenUp;
}

public partial class GameWorld
{
    /// <summary>
    /// A town's event as TownEventMSG reads it: [time, type (TownEventType), country, guild name, town sid, town level]
    /// </summary>
    readonly List<ErlArray> townEvents = new List<ErlArray>();

    /// <summary>
    /// The town (MapAreaTownConfig row) that covers the point (its UVCoord and the type × type tiles below it to the right, as
    /// MapTileTownData.GetCityAllPos), or null
    /// </summary>
    static Dictionary<string, string> TownAt(int point)
    {
        return Tables.Rows("Game/Map/MapAreaTownConfig").Find(row =>
        {
            string[] uv = row["UVCoord"].Split('+');
            int du = point % 1000 - int.Parse(uv[0]), dv = int.Parse(uv[1]) - point / 1000, size = int.Parse(row["type"]);
            return du >= 0 && dv >= 0 && du < size && dv < size;
        });
    }

    /// <summary>
    /// Each town's first taking, as MapTileTownData.InitFirstOccupyData reads it: [country, guild name, who broke most wall, how much, who beat most army, how much]
    /// </summary>
    readonly Dictionary<long, ErlArray> firstTakings = new Dictionary<long, ErlArray>();

    /// <summary>
    /// The role's army takes the town for the role's guild: every role gets town_change [sid, country, guild uid, guild name, exp, {state, start, end}], the
    /// towns' events keep it; a town's first taking is kept with what the army broke (the town's wall, MapTownLvConfig Town3WallHP/Town4WallHP) and beat
    /// (its soldiers; judgement: the towns have no garrison, so the taking army's strength stands for it)
    /// </summary>
    void TakeTown(long sid, Account a, Army army)
    {
        Guild g = a.Guild;
        if (!firstTakings.ContainsKey(sid))
        {
            Dictionary<string, string> town = Tables.Row("Game/Map/MapAreaTownConfig", sid.ToString());
            int wall = int.Parse(Tables.Row("Game/Map/MapTownLvConfig", town["minlevel"])[town["type"] == "3" ? "Town3WallHP" : "Town4WallHP"]);
            Garray garray;
            long soldiers = 0;
            foreach (long[] position in a.Garrays.TryGetValue(army.Gid, out garray) ? garray.Positions : new long[0][])
            {
                soldiers += position[1];
            }
            firstTakings[sid] = Array(new ErlInt(a.Country), Str(g.Name), Str(a.Name), new ErlInt(wall), Str(a.Name), new ErlInt((int)soldiers));
        }
        // the armies of other guilds holding the town's gates are beaten and go home
        foreach (Account other in accounts.Values)
        {
            foreach (Army defender in other.Armies.Values)
            {
                if (defender.State == FormationServerState.Mapcity_Defense && defender.ResSid == sid && other.Guild != g)
                {
                    defender.State = FormationServerState.Map_City_GoBack;
                    defender.Start = (int)Now();
                    defender.End = defender.Start + MarchSeconds(defender.From, defender.To);
                    PushTo(other, "army_state", Array(ArmyInfo(other, defender)));
                    WhenLegEnds(other.Session, other, defender);
                }
            }
        }
        townHolders[sid] = g;
        int country = g.President.Country;
        townEvents.Add(Array(new ErlInt((int)Now()), new ErlInt((int)TownEventType.BelongChange), new ErlInt(country), Str(g.Name), new ErlInt((int)sid),
            new ErlInt(int.Parse(Tables.Row("Game/Map/MapAreaTownConfig", sid.ToString())["minlevel"]))));
        foreach (Account other in accounts.Values)
        {
            PushTo(other, "town_change", Array(Str(sid), new ErlInt(country), Str(g.Uid), Str(g.Name), new ErlInt(0), TownState(sid)));
        }
        Broadcast("Marquee_TownTaken", g.Name, Tables.Row("Game/Map/MapAreaTownConfig", sid.ToString())["name"]);
    }

    /// <summary>
    /// The towns that armies march on (MapCityState.Fighting from the first march's start to the last one's end), by sid
    /// </summary>
    Dictionary<long, int[]> FightingTowns()
    {
        Dictionary<long, int[]> fighting = new Dictionary<long, int[]>();
        foreach (Account a in accounts.Values)
        {
            foreach (Army army in a.Armies.Values)
            {
                int[] time;
                if (army.State == FormationServerState.Map_City_March)
                {
                    fighting[army.ResSid] = fighting.TryGetValue(army.ResSid, out time) ? new[] { Math.Min(time[0], army.Start), Math.Max(time[1], army.End) } : new[] { army.Start, army.End };
                }
            }
        }
        return fighting;
    }

    /// <summary>
    /// A town's state: {state, start, end}
    /// </summary>
    ErlArray TownState(long sid)
    {
        int[] time;
        return FightingTowns().TryGetValue(sid, out time) ? Array(new ErlInt((int)MapCityState.Fighting), new ErlInt(time[0]), new ErlInt(time[1]))
            : Array(new ErlInt((int)MapCityState.Normalcy), new ErlInt(0), new ErlInt(0));
    }

    /// <summary>
    /// The states of the towns asked for: [{sid, {state, start, end}}]
    /// </summary>
    [Request("/game/town_port/get_towns_state")]
    ErlType TownsState(Session s, ErlKVMessage req)
    {
        ErlArray sids = req.getValue("sids") as ErlArray;
        if (sids == null)
        {
            throw new RefusedException("input_error");
        }
        List<ErlType> list = new List<ErlType>();
        foreach (ErlType sid in sids.Value)
        {
            list.Add(Array(Str(sid.getValueString()), TownState(Number(sid.getValueString()))));
        }
        return new ErlArray(list.ToArray());
    }

    /// <summary>
    /// The towns being fought over: [sid]
    /// </summary>
    [Request("/game/town_port/get_fighting_towns")]
    ErlType TownsFighting(Session s, ErlKVMessage req)
    {
        List<ErlType> list = new List<ErlType>();
        foreach (long sid in FightingTowns().Keys)
        {
            list.Add(Str(sid));
        }
        return new ErlArray(list.ToArray());
    }

    /// <summary>
    /// The events of a state's towns (state -1: all), the latest first: [state, [event]]; a town's state is its area's StateBelong (the client's map
    /// areas, tilesViewRes/TileDataArea, by the town's point)
    /// </summary>
    [Request("/game/town_port/get_state_events")]
    ErlType StateEvents(Session s, ErlKVMessage req)
    {
        int state = Int(req, "state");
        Int(req, "type");
        List<ErlType> list = new List<ErlType>();
        for (int i = townEvents.Count - 1; i >= 0; i--)
        {
            if (state < 0 || StateOf(townEvents[i].Value[4].getValueString()) == state.ToString())
            {
                list.Add(townEvents[i]);
            }
        }
        return Array(new ErlInt(state), new ErlArray(list.ToArray()));
    }

    static string StateOf(string townSid)
    {
        string[] uv = Tables.Row("Game/Map/MapAreaTownConfig", townSid)["UVCoord"].Split('+');
        byte[] areas = System.IO.File.ReadAllBytes(System.IO.Path.Combine(Tables.Root(), "tilesViewRes", "TileDataArea.bytes"));
        int index = Math.Min(int.Parse(uv[1]) * 1000 + int.Parse(uv[0]), areas.Length - 1);
        Dictionary<string, string> area = Tables.Row("Game/Map/MapAreaConfig", areas[index].ToString());
        return area == null ? "" : area["StateBelong"];
    }

    static bool IsTownTask(Dictionary<string, string> row)
    {
        return row["TaskType"] == ((int)TaskType.MapTownTask).ToString();
    }

    /// <summary>
    /// A town task as TaskSystemModel.ParseServerData reads it: the task's [sid, type, step, [progress], state] and [end time, town sid]
    /// </summary>
    static ErlArray TownTaskData(Account a, ErlArray task)
    {
        long[] taken;
        a.TownTasks.TryGetValue(long.Parse(task.Value[0].getValueString()), out taken);
        List<ErlType> items = new List<ErlType>(task.Value) { new ErlInt(taken == null ? 0 : (int)taken[1]), new ErlInt(taken == null ? 0 : (int)taken[0]) };
        return new ErlArray(items.ToArray());
    }

    /// <summary>
    /// The tasks that a town held by the role's guild offers (every MapTownTask row): [[not taken], [taken there]]
    /// </summary>
    [Request("/game/achieve/town_achieve")]
    ErlType TownTasks(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        long town = HeldTown(a, Text(req, "town_sid"));
        List<ErlType> open = new List<ErlType>(), taken = new List<ErlType>();
        foreach (Dictionary<string, string> row in Tables.Rows("Game/TaskSystemConfig").FindAll(IsTownTask))
        {
            long[] task;
            if (!a.TownTasks.TryGetValue(long.Parse(row["id"]), out task))
            {
                open.Add(Str(row["id"]));
            }
            else if (task[0] == town)
            {
                taken.Add(Str(row["id"]));
            }
        }
        return Array(new ErlArray(open.ToArray()), new ErlArray(taken.ToArray()));
    }

    /// <summary>
    /// Takes a town's task until the day ends, within the day's count (UserConfig.MapTownTaskCount of the role's level, and its VIP level's addition)
    /// </summary>
    [Request("/game/achieve/accept")]
    ErlType TakeTownTask(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        long town = HeldTown(a, Text(req, "town_sid"));
        Dictionary<string, string> row = Tables.Row("Game/TaskSystemConfig", Text(req, "m_sid"));
        if (row == null || !IsTownTask(row) || a.TownTasks.ContainsKey(long.Parse(row["id"])))
        {
            throw new RefusedException("achieve_error");
        }
        if (a.TownTasks.Count >= int.Parse(LordLevelRow(a)["MapTownTaskCount"]) + int.Parse(Tables.Row("Game/VipConfig", "0")["MapTownTaskCountAddition"]))
        {
            throw new RefusedException("achieve_max");
        }
        long now = Now();
        a.TownTasks.Add(long.Parse(row["id"]), new[] { town, now - (now + TimeZoneOffset) % 86400 + 86400 });
        return Array();
    }

    /// <summary>
    /// Gives up a town task taken and not yet rewarded, within the day's count (UserConfig.MapTownTaskAbandonCount)
    /// </summary>
    [Request("/game/achieve/give_up")]
    ErlType GiveUpTownTask(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        long sid = Number(req, "asid");
        if (!a.TownTasks.ContainsKey(sid) || a.ClaimedTasks.Contains(sid) || a.TownTasks[sid][0] != Number(req, "tsid"))
        {
            throw new RefusedException("achieve_error");
        }
        if (a.TownTasksGivenUp >= int.Parse(LordLevelRow(a)["MapTownTaskAbandonCount"]))
        {
            throw new RefusedException("achieve_give_up_max");
        }
        a.TownTasks.Remove(sid);
        a.TownTasksGivenUp++;
        return Array();
    }

    /// <summary>
    /// The UserConfig row of the role's level (Tasks.cs's LordLevel)
    /// </summary>
    static Dictionary<string, string> LordLevelRow(Account a)
    {
        return Tables.Row("Game/UserConfig", LordLevel(a).ToString());
    }

    /// <summary>
    /// The town of the sid, which the role's guild must hold
    /// </summary>
    long HeldTown(Account a, string sid)
    {
        Guild holder;
        if (!townHolders.TryGetValue(Number(sid), out holder) || holder != a.Guild)
        {
            throw new RefusedException("town_not_mine");
        }
        return Number(sid);
    }

    /// <summary>
    /// An explore's events come one each ExploreEventSeconds while the army explores; each finds ExploreFind of the resource that its
    /// ExploreEventConfig row's type names (judgement: the table has no column for the amount)
    /// </summary>
    const int ExploreEventSeconds = 5, ExploreFind = 100;

    /// <summary>
    /// The events of an exploring army until the time given: [event row, time]
    /// </summary>
    static List<KeyValuePair<Dictionary<string, string>, int>> ExploreEvents(Army army, int until)
    {
        List<Dictionary<string, string>> rows = Tables.Rows("Game/Map/ExploreEventConfig");
        List<KeyValuePair<Dictionary<string, string>, int>> events = new List<KeyValuePair<Dictionary<string, string>, int>>();
        for (int k = 1; army.State == FormationServerState.Map_Explore1 && army.Start + k * ExploreEventSeconds <= Math.Min(until, army.End); k++)
        {
            events.Add(new KeyValuePair<Dictionary<string, string>, int>(rows[(k - 1) % rows.Count], army.Start + k * ExploreEventSeconds));
        }
        return events;
    }

    /// <summary>
    /// Each event of an exploring army is pushed to its role (army_state), whose client then asks for the events' count (explore_event) that
    /// the explore's recall page shows
    /// </summary>
    void ExploreEventsPushed(Session s, Account a, Army army)
    {
        for (int at = army.Start + ExploreEventSeconds; at < army.End; at += ExploreEventSeconds)
        {
            At(at, () =>
            {
                if (army.State == FormationServerState.Map_Explore1 && a.Armies.ContainsValue(army))
                {
                    s.Push("army_state", Array(ArmyInfo(a, army)));
                }
            });
        }
    }

    /// <summary>
    /// An exploring army turns home at the time given with what its events found
    /// </summary>
    void ExploreGoBack(Session s, Account a, Army army, int at)
    {
        List<KeyValuePair<Dictionary<string, string>, int>> events = ExploreEvents(army, at);
        army.Bear = events.Count * ExploreFind;
        army.Carries = events.Count == 0 ? ResType.Res_Forage : (ResType)int.Parse(events[0].Key["type"]);
        army.State = FormationServerState.Map_Explore_GoBack1;
        Leg(s, a, army, at, MarchSeconds(army.From, army.To));
    }

    /// <summary>
    /// The point of a town (its UVCoord, as MapUtils.UVToInt)
    /// </summary>
    static int TownPoint(long sid)
    {
        string[] uv = Tables.Row("Game/Map/MapAreaTownConfig", sid.ToString())["UVCoord"].Split('+');
        return MapUtils.UVToInt(int.Parse(uv[0]), int.Parse(uv[1]));
    }

    /// <summary>
    /// An army (formation gid) marches to explore a town that the role's guild holds
    /// </summary>
    [Request("/game/fight/marching_explore")]
    ErlType MarchToExplore(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        long town = HeldTown(a, Text(req, "sid"));
        March(s, a, Int(req, "gid"), TownPoint(town), FormationServerState.Map_Explore_March, MapInfoType.mapcity, town);
        return new ErlAtom(ErlKVMessage.REPLY_OK);
    }

    /// <summary>
    /// The armies exploring a town: [army]
    /// </summary>
    [Request("/game/town_port/get_explore_roles")]
    ErlType TownExplorers(Session s, ErlKVMessage req)
    {
        AdvanceArmies(s, Role(s));
        long town = Number(req, "sid");
        List<ErlType> list = new List<ErlType>();
        foreach (Account a in accounts.Values)
        {
            foreach (Army army in a.Armies.Values)
            {
                if (army.State == FormationServerState.Map_Explore1 && army.ResSid == town)
                {
                    list.Add(ArmyInfo(a, army));
                }
            }
        }
        return new ErlArray(list.ToArray());
    }

    /// <summary>
    /// The role's army exploring the town: refused when there is none
    /// </summary>
    static Army Explorer(Account a, ErlKVMessage req)
    {
        Army army;
        if (!a.Armies.TryGetValue(Int(req, "aid"), out army) || army.State != FormationServerState.Map_Explore1 || army.ResSid != Number(req, "sid"))
        {
            throw new RefusedException("army_not_explore");
        }
        return army;
    }

    /// <summary>
    /// The client's explore timer: how many events the army has had
    /// </summary>
    [Request("/game/town_port/explore_event")]
    ErlType ExploreEventCount(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        AdvanceArmies(s, a);
        return new ErlInt(ExploreEvents(Explorer(a, req), (int)Now()).Count);
    }

    /// <summary>
    /// An explore's details: [events from the index (1 the first): {event sid, time, won, [info], cost, award, exp}, the town's explorers, cost, found so far]
    /// </summary>
    [Request("/game/town_port/explore_check")]
    ErlType ExploreCheck(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        AdvanceArmies(s, a);
        Army army = Explorer(a, req);
        List<KeyValuePair<Dictionary<string, string>, int>> events = ExploreEvents(army, (int)Now());
        List<ErlType> list = new List<ErlType>();
        for (int i = Math.Max(1, Int(req, "index")) - 1; i < events.Count; i++)
        {
            ResType found = (ResType)int.Parse(events[i].Key["type"]);
            list.Add(Array(Str(events[i].Key["id"]), new ErlInt(events[i].Value - army.Start), new ErlInt(1), Array(), Array(),
                Array(Array(new ErlString(awardNames[found]), new ErlInt(ExploreFind), new ErlInt(ResourceOf(a, (long)found)))), new ErlInt(0)));
        }
        ErlArray award = events.Count == 0 ? Array() : Array(Array(new ErlString(awardNames[(ResType)int.Parse(events[0].Key["type"])]), new ErlInt(events.Count * ExploreFind),
            new ErlInt(ResourceOf(a, long.Parse(events[0].Key["type"])))));
        return Array(new ErlArray(list.ToArray()), TownExplorers(s, req), Array(), award);
    }

    /// <summary>
    /// An army defending a town's gate is called back home
    /// </summary>
    [Request("/game/fight/town_recall")]
    ErlType RecallFromTown(Session s, ErlKVMessage req)
    {
        return CallHome(s, req, FormationServerState.Mapcity_Defense, FormationServerState.Map_City_GoBack, "army_not_defense", true);
    }

    /// <summary>
    /// A town's first taking ([] before it), as get_town writes it
    /// </summary>
    ErlArray FirstTaking(long sid)
    {
        ErlArray taking;
        return firstTakings.TryGetValue(sid, out taking) ? taking : Array();
    }

    /// <summary>
    /// A town's first taking's ranks (CityFirstOccupyRank): [[{wall broken, name}], [{army beaten, name}]]
    /// </summary>
    [Request("/game/town_port/first_occupy_rank")]
    ErlType FirstTakingRank(Session s, ErlKVMessage req)
    {
        ErlArray taking = FirstTaking(Number(req, "sid"));
        if (taking.Value.Length == 0)
        {
            throw new RefusedException("town_not_occupied");
        }
        return Array(Array(Array(taking.Value[3], taking.Value[2])), Array(Array(taking.Value[5], taking.Value[4])));
    }

    /// <summary>
    /// The armies defending a town's gates (Mapcity_Defense), by the gate's point
    /// </summary>
    Dictionary<int, List<ErlType>> TownGates(long sid)
    {
        Dictionary<int, List<ErlType>> gates = new Dictionary<int, List<ErlType>>();
        foreach (Account a in accounts.Values)
        {
            foreach (Army army in a.Armies.Values)
            {
                if (army.State == FormationServerState.Mapcity_Defense && army.ResSid == sid)
                {
                    List<ErlType> list;
                    if (!gates.TryGetValue(army.To, out list))
                    {
                        gates.Add(army.To, list = new List<ErlType>());
                    }
                    list.Add(ArmyInfo(a, army));
                }
            }
        }
        return gates;
    }
}
