// Stand-in for the game's server: the rankings (the roles' feats ranking, all countries).
using System.Collections.Generic;

public partial class GameWorld
{
    /// <summary>
    /// 排行：[[自己的名次, 昨日名次, 自己的值], [[uid, 名字, 国家, 军团名, 值, 军团旗], ...]]，名次 start_rank 到 end_rank（从 1 起）；
    /// 只有武功榜（type 0）：按武功从高到低，同值先建角色的在前
    /// </summary>
    [Request("/game/rank/get_rank")]
    ErlType GetRank(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        if (Int(req, "type") != (int)RankPersonalReferType.Feats)
        {
            throw new RefusedException("input_error");
        }
        List<Account> roles = new List<Account>();
        foreach (Account other in accounts.Values)
        {
            if (other.HasRole)
            {
                roles.Add(other);
            }
        }
        roles.Sort((x, y) => x.Feats != y.Feats ? y.Feats.CompareTo(x.Feats) : x.Uid.CompareTo(y.Uid));
        int start = System.Math.Max(Int(req, "start_rank"), 1), end = System.Math.Min(Int(req, "end_rank"), roles.Count);
        List<Account> shown = start <= end ? roles.GetRange(start - 1, end - start + 1) : new List<Account>();
        return Array(Array(new ErlInt(roles.IndexOf(a) + 1), new ErlInt(0), new ErlInt(a.Feats)),
            Each(shown, r => Array(Str(r.Uid), Str(r.Name), new ErlInt(r.Country), Str(r.Guild == null ? "" : r.Guild.Name), new ErlInt(r.Feats), new ErlInt(r.Guild == null ? 0 : r.Guild.Banner))));
    }
}
