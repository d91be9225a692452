// Stand-in for the game's server: the imperial capital's fight (京都战, the town of MonarchConfig's emperor row) on the server's clock, and its exchange shop.
using System;
using System.Collections.Generic;
using System.Threading;

public partial class GameWorld
{
    /// <summary>
    /// Pushes cycle_town_change when the fight's state changes (started at the first get_cycle_town_info, held so that it runs)
    /// </summary>
    Timer cycleTownTimer;
    int[] cycleTownLast;

    /// <summary>
    /// The imperial capital: the town of the emperor's MonarchConfig row (country PlayerCountry.QunXiong), with the row
    /// </summary>
    static Dictionary<string, string> EmperorRow()
    {
        return Tables.Rows("Game/Monarch/MonarchConfig").Find(row => row["country"] == ((int)PlayerCountry.QunXiong).ToString());
    }

    /// <summary>
    /// The fight's state and when it ends: the emperor's terms (MonarchConfig time) run from the server's start, and each ends with the fight
    /// (ImperialCapitalConfig fightTime, ImperialCapitalCityState.Fighing) and the holder's upgrading (upgradeTime); the rest of a term is free,
    /// ending when the next fight opens
    /// </summary>
    int[] CycleTownState()
    {
        Dictionary<string, string> config = Tables.Row("Game/ImperialCapital/ImperialCapitalConfig", "1");
        long term = long.Parse(EmperorRow()["time"]), fight = long.Parse(config["fightTime"]), upgrade = long.Parse(config["upgradeTime"]);
        long termEnd = startTime + ((Now() - startTime) / term + 1) * term;
        if (Now() >= termEnd - upgrade)
        {
            return new[] { (int)ImperialCapitalCityState.Upgrading, (int)termEnd };
        }
        if (Now() >= termEnd - upgrade - fight)
        {
            return new[] { (int)ImperialCapitalCityState.Fighing, (int)(termEnd - upgrade) };
        }
        return new[] { (int)ImperialCapitalCityState.Free, (int)(termEnd - upgrade - fight) };
    }

    /// <summary>
    /// 京都战：[[城池, 状态结束时间, 占领军团名, 状态 (ImperialCapitalCityState), 占领国家]]
    /// </summary>
    [Request("/game/town_port/get_cycle_town_info")]
    ErlType CycleTownInfo(Session s, ErlKVMessage req)
    {
        Role(s);
        if (cycleTownTimer == null)
        {
            cycleTownLast = CycleTownState();
            cycleTownTimer = new Timer(_ => PushCycleTownChange(), null, 1000, 1000);
        }
        long sid = long.Parse(EmperorRow()["city"]);
        Guild holder;
        townHolders.TryGetValue(sid, out holder);
        int[] state = CycleTownState();
        return Array(Array(Str(sid), new ErlInt(state[1]), Str(holder == null ? "" : holder.Name), new ErlInt(state[0]),
            new ErlInt(holder == null ? 0 : holder.President.Country)));
    }

    /// <summary>
    /// cycle_town_change [城池, 状态结束时间, 状态, 占领军团名] to every role, when the state has changed
    /// </summary>
    void PushCycleTownChange()
    {
        lock (accounts)
        {
            int[] state = CycleTownState();
            if (state[0] == cycleTownLast[0])
            {
                return;
            }
            cycleTownLast = state;
            long sid = long.Parse(EmperorRow()["city"]);
            Guild holder;
            townHolders.TryGetValue(sid, out holder);
            foreach (Account a in accounts.Values)
            {
                PushTo(a, "cycle_town_change", Array(Str(sid), new ErlInt(state[1]), new ErlInt(state[0]), Str(holder == null ? "" : holder.Name)));
            }
        }
    }

    /// <summary>
    /// 京都战商店的兑换：战斗或升级中才可；物品 (sid) 为 ImperialCapitalShopConfig 的 itemIds 之一，次数 1 或 10，分别花 onceCost、tenTimesCost；
    /// 回奖励（格式2；花费由客户端自己扣）
    /// </summary>
    [Request("/game/town_port/shop_cycle_town_exchange")]
    ErlType CycleTownExchange(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Dictionary<string, string> shop = Tables.Row("Game/ImperialCapital/ImperialCapitalShopConfig", "1");
        long sid = Int(req, "sid");
        int number = Int(req, "number");
        if (CycleTownState()[0] == (int)ImperialCapitalCityState.Free)
        {
            throw new RefusedException("cycle_town_not_open");
        }
        if (!System.Array.Exists(shop["itemIds"].Split('+'), id => id == sid.ToString()) || number != 1 && number != 10)
        {
            throw new RefusedException("input_error");
        }
        string[] cost = shop[number == 1 ? "onceCost" : "tenTimesCost"].Split('+');
        Spend(a, (ResType)int.Parse(cost[0]), int.Parse(cost[1]));
        return Array(Award(a, sid, number));
    }
}
