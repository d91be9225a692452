// Stand-in for the game's server: the alliance of two guilds (联盟, /game/corps/ally_*): heads search, invite, accept and end it; the pushes to both guilds.
using System.Collections.Generic;
using System.Linq;

public partial class Guild
{
    public Guild Ally;
    /// <summary>
    /// 上次解盟的时间（GlobalConfig 63 秒内不能再结盟）
    /// </summary>
    public long AllyRelievedAt;
    /// <summary>
    /// 收到的结盟邀请：邀请的军团, 时间
    /// </summary>
    public readonly List<KeyValuePair<Guild, long>> AllyInvites = new List<KeyValuePair<Guild, long>>();
}

public partial class GameWorld
{
    /// <summary>
    /// 联盟信息（SociatyAllyModel.InitAllyData）：有盟时 [[1, 盟友uid, 名, 军旗, 团长名, 等级, 城池数, 人数, 战力, 排名], [盟友成员uid], [邀请]]，
    /// 否则 [[上次解盟时间 (0 没有)], [], [邀请]]；邀请：[uid, 名, 等级, 战力, 时间]
    /// </summary>
    ErlType AllyInfo(Guild g)
    {
        Guild ally = g.Ally;
        ErlType invites = Each(g.AllyInvites, i => Array(Str(i.Key.Uid), Str(i.Key.Name), new ErlInt(i.Key.Level), new ErlInt(i.Key.Members.Sum(Power)), Str(i.Value)));
        if (ally == null)
        {
            return Array(Array(Str(g.AllyRelievedAt)), Array(), invites);
        }
        return Array(Array(new ErlInt(1), Str(ally.Uid), Str(ally.Name), new ErlInt(ally.Banner), Str(ally.President.Name), new ErlInt(ally.Level), new ErlInt(0),
            new ErlInt(ally.Members.Count), new ErlInt(ally.Members.Sum(Power)), new ErlInt(guilds.IndexOf(ally) + 1)), Each(ally.Members, m => Str(m.Uid)), invites);
    }

    [Request("/game/corps/ally_get_corps_info")]
    ErlType GuildAlly(Session s, ErlKVMessage req)
    {
        return AllyInfo(MyGuild(s));
    }

    /// <summary>
    /// 按名搜可结盟的军团：[uid, 名, 等级, 战力, 团长名, 状态 (1 已邀请, 否则其上次解盟时间)]
    /// </summary>
    [Request("/game/corps/ally_search_by_name")]
    ErlType GuildAllySearch(Session s, ErlKVMessage req)
    {
        Guild mine = MyGuild(s);
        string name = Text(req, "name");
        return Each(guilds.FindAll(g => g != mine && g.Name.Contains(name)), g => Array(Str(g.Uid), Str(g.Name), new ErlInt(g.Level),
            new ErlInt(g.Members.Sum(Power)), Str(g.President.Name), Str(g.AllyInvites.Exists(i => i.Key == mine) ? 1 : g.AllyRelievedAt)));
    }

    /// <summary>
    /// 邀请结盟 (corps_uid)：团长；两团都没有盟友；对方团长收到 ally_request [uid, 名, 等级, 战力]
    /// </summary>
    [Request("/game/corps/ally_request")]
    ErlType GuildAllyRequest(Session s, ErlKVMessage req)
    {
        Guild mine = Officer(s, 0).Guild, other = FindGuild(Text(req, "corps_uid"));
        if (other == mine || mine.Ally != null || other.Ally != null)
        {
            throw new RefusedException("corps_ally_error");
        }
        if (!other.AllyInvites.Exists(i => i.Key == mine))
        {
            other.AllyInvites.Add(new KeyValuePair<Guild, long>(mine, Now()));
            PushTo(other.President, "ally_request", Array(Str(mine.Uid), Str(mine.Name), new ErlInt(mine.Level), new ErlInt(mine.Members.Sum(Power))));
        }
        return Array();
    }

    /// <summary>
    /// 答复邀请 (corps_uid, reply 1 同意 0 拒绝)：同意时两团结盟，各自的成员收到 ally_reply（自己一方的联盟信息）与 ally_add_member [盟友成员uid]
    /// </summary>
    [Request("/game/corps/ally_reply")]
    ErlType GuildAllyReply(Session s, ErlKVMessage req)
    {
        Guild mine = Officer(s, 0).Guild, other = FindGuild(Text(req, "corps_uid"));
        if (!mine.AllyInvites.Exists(i => i.Key == other))
        {
            throw new RefusedException("corps_ally_error");
        }
        mine.AllyInvites.RemoveAll(i => i.Key == other);
        if (Int(req, "reply") == 1)
        {
            if (mine.Ally != null || other.Ally != null)
            {
                throw new RefusedException("corps_ally_error");
            }
            mine.Ally = other;
            other.Ally = mine;
            mine.AllyInvites.Clear();
            foreach (Guild g in new[] { mine, other })
            {
                foreach (Account m in g.Members)
                {
                    PushTo(m, "ally_reply", AllyInfo(g));
                    PushTo(m, "ally_add_member", Each(g.Ally.Members, a => Str(a.Uid)));
                }
            }
        }
        return Array();
    }

    /// <summary>
    /// 解盟 (corps_uid 自己军团)：团长；两团记下解盟时间，其他成员收到 ally_delete
    /// </summary>
    [Request("/game/corps/ally_delete")]
    ErlType GuildAllyDelete(Session s, ErlKVMessage req)
    {
        Account me = Officer(s, 0);
        Guild mine = me.Guild, other = mine.Ally;
        if (other == null)
        {
            throw new RefusedException("corps_ally_error");
        }
        mine.Ally = other.Ally = null;
        mine.AllyRelievedAt = other.AllyRelievedAt = Now();
        PushToGuild(mine, me, "ally_delete", Array());
        PushToGuild(other, null, "ally_delete", Array());
        return Array();
    }
}
