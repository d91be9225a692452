// Stand-in for the game's server: worship at the altar (祭坛), four kinds of resources a day, answered from the account's state.
using System.Collections.Generic;

public partial class Account
{
    /// <summary>
    /// 祭祀的资源种类（WorshipConfig id）-> [已祭祀次数, 其中免费的次数]
    /// </summary>
    public Dictionary<int, int[]> Worships = new Dictionary<int, int[]>();
}

public partial class GameWorld
{
    /// <summary>
    /// 祭祀次数：[[种类, 已祭祀次数, 免费次数, 总次数]]，每种 WorshipConfig 一行
    /// </summary>
    [Request("/game/fete/get_info")]
    ErlType WorshipInfo(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        List<ErlType> kinds = new List<ErlType>();
        foreach (Dictionary<string, string> row in Tables.Rows("Game/WorshipConfig"))
        {
            int[] done = Worshipped(a, int.Parse(row["id"]));
            kinds.Add(Array(new ErlInt(int.Parse(row["id"])), new ErlInt(done[0]), new ErlInt(done[1]), new ErlInt(int.Parse(Vip(a)["WorshipCount"]))));
        }
        return new ErlArray(kinds.ToArray());
    }

    /// <summary>
    /// 祭祀一次（id 为种类）：VIP 等级的 WorshipCount 次，其中 WorshipIngotCount 次免费，此后按已付费的次数花 WorshipConfig.cost 的元宝；
    /// 得到主公等级的基础产量（baseMount：等级+产量）的资源（种类依次为粮草、木材、石料、铁矿，同 WorshipResType），倍数为 1：[倍数, [资源奖励]]
    /// </summary>
    [Request("/game/fete/execute")]
    ErlType Worship(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        int kind = Int(req, "id");
        Dictionary<string, string> config = Tables.Row("Game/WorshipConfig", kind.ToString());
        if (config == null)
        {
            throw new RefusedException("input_error");
        }
        int[] done = Worshipped(a, kind);
        Dictionary<string, string> vip = Vip(a);
        if (done[0] >= int.Parse(vip["WorshipCount"]))
        {
            throw new RefusedException("fete_num_limit");
        }
        if (done[1] < int.Parse(vip["WorshipIngotCount"]))
        {
            done[1]++;
        }
        else
        {
            Pay(a, Cost(config["cost"], done[0] - done[1]));
        }
        done[0]++;
        int amount = 0;
        foreach (string level in config["baseMount"].Split('|'))
        {
            string[] cells = level.Split('+');
            if (int.Parse(cells[0]) <= LordLevel(a))
            {
                amount = int.Parse(cells[1]);
            }
        }
        return Array(new ErlInt(1), Array(Award(a, (long)ResType.Res_Forage + kind, amount)));
    }

    static int[] Worshipped(Account a, int kind)
    {
        int[] done;
        if (!a.Worships.TryGetValue(kind, out done))
        {
            a.Worships[kind] = done = new int[2];
        }
        return done;
    }
}
