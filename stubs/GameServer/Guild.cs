// Stand-in for the game's server: guilds (军团, /game/corps/*): create, apply and accept, members, donations, tech, the pushes to the members.
using System;
using System.Collections.Generic;
using System.Linq;

public partial class Account
{
    public Guild Guild;
    /// <summary>
    /// 职位：0 团长, 1 副团长 ... 6 普通 (SociatyPositionType)
    /// </summary>
    public int GuildPosition;
    public int GuildContribution;
    /// <summary>
    /// 军团币 (ResType.Res_SociatyCoin)：捐献、科技捐献所得，军团商店的货币
    /// </summary>
    public int CorpsMoney;
    public long GuildQuitTime;
    /// <summary>
    /// 首次入团奖励：0 未入团, 1 可领, 2 已领 (TaskState)
    /// </summary>
    public int GuildJoinAward;
    /// <summary>
    /// 领职位奖励的日子（Day(Now()).Ticks），一天一次
    /// </summary>
    public long GuildPositionAwardDay;
    /// <summary>
    /// 协助成员的次数
    /// </summary>
    public int GuildHelpsGiven;
    /// <summary>
    /// 邀请自己入团的军团
    /// </summary>
    public readonly List<Guild> GuildInvites = new List<Guild>();
    /// <summary>
    /// 今日捐献次数，按资源类型
    /// </summary>
    public Dictionary<int, int> GuildDonations = new Dictionary<int, int>();
    /// <summary>
    /// 今日科技捐献次数
    /// </summary>
    public int GuildTechTimes;
    /// <summary>
    /// The connection that the account last spoke on: where its pushes go
    /// </summary>
    public Session Session;
}

public partial class Guild
{
    public string Uid;
    public string Name;
    public int Banner;
    public int Exp;
    public string PrivateNotice = "";
    public string PublicNotice = "";
    public readonly List<Account> Members = new List<Account>();
    public readonly List<Account> Requests = new List<Account>();
    /// <summary>
    /// 科技的经验，按 SociatySystemTecConfig 的 id
    /// </summary>
    public readonly Dictionary<long, int> TechExp = new Dictionary<long, int>();
    /// <summary>
    /// 成员的求助（建筑升级队列），协助到 GlobalConfig 50 次或队列结束为止
    /// </summary>
    public readonly List<GuildHelp> Helps = new List<GuildHelp>();
    /// <summary>
    /// 招募条件 (SociatyRecruitWindow)：需要审批 1/0、条件全部满足 1/任一 0、主公等级、官邸等级（0 不限）
    /// </summary>
    public int NeedApproval = 1, AllConditions, RoleLevel, MansionLevel;
    /// <summary>
    /// 日志：[日志类型 (1 动态, 2 任务, 3 捐献, 4 城池, 5 其他), 客户端 SociatyData.ParseLog 读的一条]
    /// </summary>
    public readonly List<KeyValuePair<int, ErlArray>> Log = new List<KeyValuePair<int, ErlArray>>();
    /// <summary>
    /// 放弃中的城池：城池 sid -> [开始时间, 发起者的职位]
    /// </summary>
    public readonly Dictionary<long, int[]> Abandoning = new Dictionary<long, int[]>();
    /// <summary>
    /// 放弃城池的日子 (Day(Now()).Ticks) 与当日放弃的个数
    /// </summary>
    public long AbandonDay;
    public int AbandonedToday;

    public int AbandonedOn(long day)
    {
        return AbandonDay == day ? AbandonedToday : 0;
    }

    /// <summary>
    /// 记一条动态日志：[类型码, 各项..., 时间]
    /// </summary>
    public void Note(int code, params object[] items)
    {
        List<ErlType> entry = new List<ErlType> { new ErlInt(code) };
        foreach (object item in items)
        {
            entry.Add(new ErlString(item.ToString()));
        }
        entry.Add(new ErlString(DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString()));
        Log.Add(new KeyValuePair<int, ErlArray>(1, new ErlArray(entry.ToArray())));
    }

    public Account President
    {
        get { return Members.Find(m => m.GuildPosition == 0); }
    }

    /// <summary>
    /// 等级：经验达到第 n 行的 exp 即升过第 n 级，同客户端 SociatyData.Level
    /// </summary>
    public int Level
    {
        get
        {
            List<Dictionary<string, string>> rows = Tables.Rows("Game/SociatySystem/SociatySystemConfig");
            int lv = 1;
            foreach (Dictionary<string, string> row in rows)
            {
                if (Exp < int.Parse(row["exp"]))
                {
                    break;
                }
                lv++;
            }
            return Math.Min(lv, rows.Count);
        }
    }
}

/// <summary>
/// 一次求助：求助者的一条建筑升级队列，协助过的成员
/// </summary>
public class GuildHelp
{
    public int Id;
    public Account Asker;
    public CityQueue Queue;
    public int Level;
    public readonly List<Account> Helpers = new List<Account>();

    /// <summary>
    /// 客户端 SociatySupportModel 读的一项：[id, 求助者uid, 求助者名, 队列类型 (1 建筑升级), 建筑sid, 当前等级, 已协助次数]
    /// </summary>
    public ErlType Item()
    {
        return new ErlArray(new ErlType[] { new ErlInt(Id), new ErlString(Asker.Uid.ToString()), new ErlString(Asker.Name), new ErlInt(Queue.Type),
            new ErlString(Queue.Sid.ToString()), new ErlInt(Level), new ErlInt(Helpers.Count) });
    }
}

public partial class GameWorld
{
    const int GuildCreateCost = 500;
    const int NormalPosition = 6;
    const int ResMoney = (int)ResType.Res_Money;
    const int ResRmb = (int)ResType.Res_Rmb;
    const long MansionSid = (long)BuildingSID.LordMansion;
    const int FlagCost = 50;
    readonly List<Guild> guilds = new List<Guild>();
    long lastGuildUid = 1000;

    /// <summary>
    /// The role of the request, remembered with the connection that its pushes go to
    /// </summary>
    static Account Member(Session s)
    {
        Account a = Role(s);
        a.Session = s;
        return a;
    }

    static Guild MyGuild(Session s)
    {
        Account a = Member(s);
        if (a.Guild == null)
        {
            throw new RefusedException("corps_not_in_corps");
        }
        return a.Guild;
    }

    /// <summary>
    /// A list of the items, each as the function writes it
    /// </summary>
    static ErlArray Each<T>(List<T> items, Func<T, ErlType> item)
    {
        return new ErlArray(items.ConvertAll(x => item(x)).ToArray());
    }

    static ErlType Str(object o)
    {
        return new ErlString(o.ToString());
    }

    /// <summary>
    /// get_extra_user 的 corps：[军团uid, 军团名, 退出时间, [[交战城池], [交战城池]], 今日弃城数, 首次入团奖励状态]
    /// </summary>
    [UserSection("corps", "/game/role/get_extra_user")]
    static ErlType CorpsData(Account a)
    {
        Guild g = a.Guild;
        return Array(Str(g == null ? "0" : g.Uid), Str(g == null ? "" : g.Name), Str(a.GuildQuitTime),
            Array(Array(), Array()), new ErlInt(g == null ? 0 : g.AbandonedOn(Day(Now()).Ticks)), new ErlInt(a.GuildJoinAward));
    }

    /// <summary>
    /// 推荐、搜索的一项：[uid, 名, 等级, 军旗, 人数, 入团限制]
    /// </summary>
    static ErlType GuildItem(Guild g)
    {
        return Array(Str(g.Uid), Str(g.Name), new ErlInt(g.Level), new ErlInt(g.Banner), new ErlInt(g.Members.Count), JoinLimit(g));
    }

    /// <summary>
    /// 入团限制：[有条件限制, 官邸等级, 主公等级]（SociatyData.InitSociatyLimit）
    /// </summary>
    static ErlType JoinLimit(Guild g)
    {
        return Array(new ErlInt(g.AllConditions), new ErlInt(g.MansionLevel), new ErlInt(g.RoleLevel));
    }

    /// <summary>
    /// 申请者：[uid, 名, 等级, 坐标, 离线时间(0 在线)]
    /// </summary>
    static ErlType ApplyItem(Account a)
    {
        return Array(Str(a.Uid), Str(a.Name), new ErlInt(1), Str(a.CastlePoint), new ErlInt(0));
    }

    /// <summary>
    /// 成员：[uid, 名, 等级, 坐标, 职位, 贡献, 离线时间(0 在线), 头像]
    /// </summary>
    static ErlType MemberItem(Account a)
    {
        return Array(Str(a.Uid), Str(a.Name), new ErlInt(1), Str(a.CastlePoint), new ErlInt(a.GuildPosition),
            new ErlInt(a.GuildContribution), new ErlInt(0), new ErlInt(a.Style));
    }

    Guild FindGuild(string uid)
    {
        Guild g = guilds.Find(x => x.Uid == uid);
        if (g == null)
        {
            throw new RefusedException("corps_not_exist");
        }
        return g;
    }

    /// <summary>
    /// get_data 的 corps（在军团时）：[基本信息 (同 get_base), [成员], [[自己的求助], [他人的求助]], 联盟 (同 ally_get_corps_info)]
    /// </summary>
    [UserSection("corps", "/game/role/get_data")]
    ErlType GuildData(Account a)
    {
        if (a.Guild == null)
        {
            return null;
        }
        return Array(GuildBaseInfo(a), Each(a.Guild.Members, MemberItem), HelpInfo(a), AllyInfo(a.Guild));
    }

    [Request("/game/corps/get_base")]
    ErlType GuildBase(Session s, ErlKVMessage req)
    {
        MyGuild(s);
        return GuildBaseInfo(Member(s));
    }

    ErlType GuildBaseInfo(Account a)
    {
        Guild g = a.Guild;
        List<ErlType> times = new List<ErlType>();
        foreach (Dictionary<string, string> row in Tables.Rows("Game/SociatySystem/SociatySystemContributeConfig"))
        {
            int type = int.Parse(row["id"]);
            int n;
            a.GuildDonations.TryGetValue(type, out n);
            times.Add(Array(new ErlInt(type), new ErlInt(n)));
        }
        return Array(Str(g.Name), Str(g.President.Uid), Str(g.President.Name), new ErlInt(g.Exp), new ErlInt(g.Banner),
            new ErlInt(g.Members.Count), new ErlInt(0), Str(g.PrivateNotice), Str(g.PublicNotice), new ErlInt(guilds.IndexOf(g) + 1),
            new ErlInt(0), new ErlInt(0), new ErlArray(times.ToArray()), new ErlInt(a.GuildPositionAwardDay == Day(Now()).Ticks ? 1 : 0));
    }

    /// <summary>
    /// 别的军团：[名, 团长uid, 团长名, 等级, 军旗, 人数, 城池数, 外部公告, 排名, [申请限制]]
    /// </summary>
    [Request("/game/corps/get_other")]
    ErlType GuildOther(Session s, ErlKVMessage req)
    {
        Guild g = FindGuild(Text(req, "uid"));
        return Array(Str(g.Name), Str(g.President.Uid), Str(g.President.Name), new ErlInt(g.Level), new ErlInt(g.Banner),
            new ErlInt(g.Members.Count), new ErlInt(0), Str(g.PublicNotice), new ErlInt(guilds.IndexOf(g) + 1), JoinLimit(g));
    }

    /// <summary>
    /// [[推荐的军团], [已申请的军团uid]]
    /// </summary>
    [Request("/game/corps/get_recommends")]
    ErlType GuildRecommends(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        List<ErlType> items = new List<ErlType>(), applied = new List<ErlType>();
        foreach (Guild g in guilds)
        {
            items.Add(GuildItem(g));
            if (g.Requests.Contains(a))
            {
                applied.Add(Str(g.Uid));
            }
        }
        return Array(new ErlArray(items.ToArray()), new ErlArray(applied.ToArray()));
    }

    [Request("/game/corps/search_by_name")]
    ErlType GuildSearch(Session s, ErlKVMessage req)
    {
        string name = Text(req, "name");
        return Each(guilds.FindAll(g => g.Name.Contains(name)), GuildItem);
    }

    /// <summary>
    /// 邀请过自己的军团：[uid, 名, 等级, 军旗]
    /// </summary>
    [Request("/game/corps/get_role_invite_list")]
    ErlType GuildInvites(Session s, ErlKVMessage req)
    {
        return Each(Member(s).GuildInvites, InviteItem);
    }

    static ErlType InviteItem(Guild g)
    {
        return Array(Str(g.Uid), Str(g.Name), new ErlInt(g.Level), new ErlInt(g.Banner));
    }

    /// <summary>
    /// 可邀请的角色 (name 名字含它的，空为全部)：没有军团、未被本团邀请的角色，同申请者 [uid, 名, 等级, 坐标, 离线时间]，至多 20 个
    /// </summary>
    [Request("/game/corps/get_invite_role_list")]
    ErlType GuildInviteRoles(Session s, ErlKVMessage req)
    {
        Guild g = MyGuild(s);
        string name = Text(req, "name");
        return Each(accounts.Values.Where(a => a.HasRole && a.Guild == null && !a.GuildInvites.Contains(g) && a.Name.Contains(name)).Take(20).ToList(), ApplyItem);
    }

    /// <summary>
    /// 邀请入团 (ruids 逗号分隔)：成员以上的职位；没有军团的角色收到 corps_invite [uid, 名, 等级, 军旗]；回邀请到的 uid
    /// </summary>
    [Request("/game/corps/invite")]
    ErlType GuildInvite(Session s, ErlKVMessage req)
    {
        Guild g = Officer(s, NormalPosition - 1).Guild;
        List<ErlType> done = new List<ErlType>();
        foreach (string uid in Text(req, "ruids").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            Account a = accounts.Values.FirstOrDefault(x => x.HasRole && x.Uid.ToString() == uid.Trim());
            if (a != null && a.Guild == null && !a.GuildInvites.Contains(g))
            {
                a.GuildInvites.Add(g);
                PushTo(a, "corps_invite", InviteItem(g));
                done.Add(Str(a.Uid));
            }
        }
        return new ErlArray(done.ToArray());
    }

    /// <summary>
    /// 答复邀请 (cuid, type 1 加入 0 拒绝)：加入时成员收到 corps_agree_invite [军团uid, uid]；回交战城池 []
    /// </summary>
    [Request("/game/corps/check_invite")]
    ErlType GuildCheckInvite(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        Guild g = FindGuild(Text(req, "cuid"));
        if (!a.GuildInvites.Remove(g))
        {
            throw new RefusedException("corps_not_invite");
        }
        if (Int(req, "type") == 1)
        {
            if (a.Guild != null)
            {
                throw new RefusedException("corps_have_corps");
            }
            if (g.Members.Count >= int.Parse(Tables.Row("Game/SociatySystem/SociatySystemConfig", g.Level.ToString())["maxMember"]))
            {
                throw new RefusedException("corps_member_full");
            }
            a.GuildInvites.Clear();
            PushToGuild(g, null, "corps_agree_invite", Array(Str(g.Uid), Str(a.Uid)));
            Enter(g, a, NormalPosition);
        }
        return Array();
    }

    /// <summary>
    /// 建团：花 500 元宝，名字不可重复；回军团 uid
    /// </summary>
    [Request("/game/corps/create")]
    ErlType GuildCreate(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        string name = Text(req, "name");
        if (a.Guild != null)
        {
            throw new RefusedException("corps_have_corps");
        }
        if (guilds.Exists(g => g.Name == name))
        {
            throw new RefusedException("corps_same_name");
        }
        if (a.Rmb < GuildCreateCost)
        {
            throw new RefusedException("rmb_not_enough");
        }
        a.Rmb -= GuildCreateCost;
        Guild guild = new Guild { Uid = (++lastGuildUid).ToString(), Name = name, Banner = Int(req, "banner") };
        Enter(guild, a, 0);
        guilds.Add(guild);
        return Str(guild.Uid);
    }

    void Enter(Guild g, Account a, int position)
    {
        foreach (Guild other in guilds)
        {
            other.Requests.Remove(a);
        }
        a.Guild = g;
        a.GuildPosition = position;
        a.GuildContribution = 0;
        a.GuildJoinAward = Math.Max(a.GuildJoinAward, (int)TaskState.FinishButNotAward);
        g.Members.Add(a);
        g.Note(101, a.Name);
    }

    /// <summary>
    /// 申请入团：军团要求全部条件时主公等级、官邸等级不够的拒绝；无需审批的军团直接加入，回 [1, [军团uid, [交战城池]]]，成员收到 corps_request_enter；
    /// 否则 [0] 等待审批（团长、副团长收到 corps_request）
    /// </summary>
    [Request("/game/corps/request")]
    ErlType GuildRequest(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        Guild g = FindGuild(Text(req, "cuid"));
        if (a.Guild != null)
        {
            throw new RefusedException("corps_have_corps");
        }
        if (g.AllConditions == 1 && (LordLevel(a) < g.RoleLevel || BuildingLevel(a, MansionSid) < g.MansionLevel))
        {
            throw new RefusedException("corps_condition_limit");
        }
        if (g.NeedApproval == 0)
        {
            PushToGuild(g, null, "corps_request_enter", Array(Str(g.Uid), Str(a.Uid)));
            Enter(g, a, NormalPosition);
            return Array(new ErlInt(1), Array(Str(g.Uid), Array()));
        }
        if (!g.Requests.Contains(a))
        {
            g.Requests.Add(a);
            foreach (Account m in g.Members)
            {
                if (m.GuildPosition <= 1)
                {
                    PushTo(m, "corps_request", ApplyItem(a));
                }
            }
        }
        return Array(new ErlInt(0));
    }

    [Request("/game/corps/cancel_request")]
    ErlType GuildCancelRequest(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        Guild g = FindGuild(Text(req, "cuid"));
        if (g.Requests.Remove(a))
        {
            foreach (Account m in g.Members)
            {
                PushTo(m, "corps_cancel_request", Str(a.Uid));
            }
        }
        return Array();
    }

    [Request("/game/corps/get_corps_requests")]
    ErlType GuildRequests(Session s, ErlKVMessage req)
    {
        return Each(MyGuild(s).Requests, ApplyItem);
    }

    /// <summary>
    /// 审批申请（type 1 同意, 0 拒绝）：回处理了的申请者 uid；同意时申请者收到 corps_agree_request，其他成员 corps_agree_request_member
    /// </summary>
    [Request("/game/corps/check_request")]
    ErlType GuildCheckRequest(Session s, ErlKVMessage req)
    {
        Account me = Officer(s, 1);
        Guild g = me.Guild;
        bool agree = Int(req, "type") == 1;
        List<ErlType> done = new List<ErlType>();
        foreach (string uid in Text(req, "ruids").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            Account a = g.Requests.Find(x => x.Uid.ToString() == uid.Trim());
            if (a == null)
            {
                continue;
            }
            g.Requests.Remove(a);
            if (!agree)
            {
                PushTo(a, "corps_refuse_request", Array(Str(g.Uid), Str(a.Uid)));
            }
            else
            {
                if (a.Guild != null || g.Members.Count >= int.Parse(Tables.Row("Game/SociatySystem/SociatySystemConfig", g.Level.ToString())["maxMember"]))
                {
                    continue;
                }
                foreach (Account m in g.Members)
                {
                    if (m != me)
                    {
                        PushTo(m, "corps_agree_request_member", Array(Str(a.Uid)));
                    }
                }
                Enter(g, a, NormalPosition);
                PushTo(a, "corps_agree_request", Array(Str(g.Uid), Array()));
            }
            done.Add(Str(a.Uid));
        }
        return new ErlArray(done.ToArray());
    }

    [Request("/game/corps/get_corps_member")]
    ErlType GuildMembers(Session s, ErlKVMessage req)
    {
        return Each(MyGuild(s).Members, MemberItem);
    }

    /// <summary>
    /// 退团：团长在还有成员时不可退；其他成员收到 corps_quit
    /// </summary>
    [Request("/game/corps/quit")]
    ErlType GuildQuit(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        Guild g = MyGuild(s);
        if (a.GuildPosition == 0 && g.Members.Count > 1)
        {
            throw new RefusedException("corps_owner_cannot_quit");
        }
        g.Members.Remove(a);
        a.Guild = null;
        a.GuildQuitTime = Now();
        g.Note(103, a.Name);
        if (g.Members.Count == 0)
        {
            guilds.Remove(g);
        }
        foreach (Account m in g.Members)
        {
            PushTo(m, "corps_quit", Str(a.Uid));
        }
        return Array();
    }

    /// <summary>
    /// The role of the request, in a guild at the position or a higher one (a lower number); others are refused
    /// </summary>
    static Account Officer(Session s, int maxPosition)
    {
        Account me = Member(s);
        MyGuild(s);
        if (me.GuildPosition > maxPosition)
        {
            throw new RefusedException("corps_position_limit");
        }
        return me;
    }

    /// <summary>
    /// 军团里职位低于自己的成员 ruid（团长、副团长才可管）
    /// </summary>
    static Account Subordinate(Session s, ErlKVMessage req, int maxPosition)
    {
        Account me = Officer(s, maxPosition);
        Account a = me.Guild.Members.Find(m => m.Uid.ToString() == Text(req, "ruid"));
        if (a == null)
        {
            throw new RefusedException("corps_not_member");
        }
        if (a.GuildPosition <= me.GuildPosition)
        {
            throw new RefusedException("corps_position_limit");
        }
        return a;
    }

    /// <summary>
    /// A push to the guild's members but the one who acted
    /// </summary>
    static void PushToGuild(Guild g, Account actor, string cmd, ErlType value)
    {
        foreach (Account m in g.Members)
        {
            if (m != actor)
            {
                PushTo(m, cmd, value);
            }
        }
    }

    /// <summary>
    /// 踢出：团长、副团长踢职位低的成员；其他成员（被踢者在内）收到 corps_kickout
    /// </summary>
    [Request("/game/corps/kickout")]
    ErlType GuildKickOut(Session s, ErlKVMessage req)
    {
        Account a = Subordinate(s, req, 1);
        Guild g = a.Guild;
        PushToGuild(g, Member(s), "corps_kickout", Str(a.Uid));
        g.Members.Remove(a);
        a.Guild = null;
        a.GuildQuitTime = Now();
        g.Note(104, a.Name, Member(s).GuildPosition, NormalPosition);
        return Array();
    }

    /// <summary>
    /// 任命 (pos 副团长 1 或成员 6)：团长才可；副团长不超过本级 maxFuHuiZhang；其他成员收到 corps_set_position [uid, 职位]
    /// </summary>
    [Request("/game/corps/set_position")]
    ErlType GuildSetPosition(Session s, ErlKVMessage req)
    {
        Account a = Subordinate(s, req, 0);
        Guild g = a.Guild;
        int pos = Int(req, "pos");
        if (pos < 1 || pos > NormalPosition)
        {
            throw new RefusedException("input_error");
        }
        if (pos == 1 && g.Members.FindAll(m => m.GuildPosition == 1).Count >= int.Parse(Tables.Row("Game/SociatySystem/SociatySystemConfig", g.Level.ToString())["maxFuHuiZhang"]))
        {
            throw new RefusedException("corps_position_limit");
        }
        a.GuildPosition = pos;
        g.Note(102, Member(s).Name, pos, a.Name);
        PushToGuild(g, Member(s), "corps_set_position", Array(Str(a.Uid), new ErlInt(pos)));
        return Array();
    }

    /// <summary>
    /// 转让：团长把团长之位给成员 ruid，自己成为成员；其他成员收到 corps_trans_position [uid, 0]
    /// </summary>
    [Request("/game/corps/trans_position")]
    ErlType GuildTransPosition(Session s, ErlKVMessage req)
    {
        Account a = Subordinate(s, req, 0);
        Member(s).GuildPosition = NormalPosition;
        a.GuildPosition = 0;
        a.Guild.Note(102, Member(s).Name, 0, a.Name);
        PushToGuild(a.Guild, Member(s), "corps_trans_position", Array(Str(a.Uid), new ErlInt(0)));
        return Array();
    }

    /// <summary>
    /// 改名：团长花一张军团改名卡 (ItemConfig 子分类 change_sociaty_name)，名字不可重复；成员收到 corps_change_name [军团uid, 新名]
    /// </summary>
    [Request("/game/corps/change_name")]
    ErlType GuildChangeName(Session s, ErlKVMessage req)
    {
        Account me = Officer(s, 0);
        Guild g = me.Guild;
        string name = Text(req, "name");
        if (guilds.Exists(x => x.Name == name))
        {
            throw new RefusedException("corps_same_name");
        }
        Dictionary<string, string> card = Tables.Rows("Game/ItemConfig").Find(r => r["childType"] == ((int)ItemChildType.change_sociaty_name).ToString());
        TakeGoods(me, long.Parse(card["id"]), 1);
        g.Name = name;
        foreach (Account m in g.Members)
        {
            PushTo(m, "corps_change_name", Array(Str(g.Uid), Str(name)));
        }
        return Array();
    }

    /// <summary>
    /// 公告 (type 0 内部通讯, 1 军团简介; context)：成员以上的职位写；其他成员收到 corps_private_notice_time / corps_public_notice_time [时间, 公告]
    /// </summary>
    [Request("/game/corps/set_notice")]
    ErlType GuildSetNotice(Session s, ErlKVMessage req)
    {
        Account a = Officer(s, NormalPosition - 1);
        Guild g = a.Guild;
        string notice = Text(req, "context");
        bool inner = Int(req, "type") == 0;
        if (inner)
        {
            g.PrivateNotice = notice;
        }
        else
        {
            g.PublicNotice = notice;
        }
        PushToGuild(g, a, inner ? "corps_private_notice_time" : "corps_public_notice_time", Array(Str(Now()), Str(notice)));
        return Array();
    }

    /// <summary>
    /// 招募条件：[需要审批, 全部条件, 主公等级, 官邸等级]
    /// </summary>
    [Request("/game/corps/get_condition")]
    ErlType GuildCondition(Session s, ErlKVMessage req)
    {
        Guild g = FindGuild(Text(req, "cuid"));
        return Array(new ErlInt(g.NeedApproval), new ErlInt(g.AllConditions), new ErlInt(g.RoleLevel), new ErlInt(g.MansionLevel));
    }

    /// <summary>
    /// 设招募条件 (ef 需要审批, rf 全部条件, rlv 主公等级, clv 官邸等级)：成员以上的职位
    /// </summary>
    [Request("/game/corps/set_condition")]
    ErlType GuildSetCondition(Session s, ErlKVMessage req)
    {
        Guild g = Officer(s, NormalPosition - 1).Guild;
        g.NeedApproval = Int(req, "ef");
        g.AllConditions = Int(req, "rf");
        g.RoleLevel = Int(req, "rlv");
        g.MansionLevel = Int(req, "clv");
        return Array();
    }

    /// <summary>
    /// 换军旗 (banner)：成员以上的职位花 50 元宝（SociatyEditFlagWindow 所示）；其他成员收到 corps_change_banner
    /// </summary>
    [Request("/game/corps/change_banner")]
    ErlType GuildChangeBanner(Session s, ErlKVMessage req)
    {
        Account a = Officer(s, NormalPosition - 1);
        Spend(a, ResType.Res_Rmb, FlagCost);
        a.Guild.Banner = Int(req, "banner");
        PushToGuild(a.Guild, a, "corps_change_banner", new ErlInt(a.Guild.Banner));
        return Array();
    }

    /// <summary>
    /// 日志 (type 1 动态 ... 5 其他)：该类的各条，新的在前
    /// </summary>
    [Request("/game/corps/get_corps_log")]
    ErlType GuildLog(Session s, ErlKVMessage req)
    {
        int type = Int(req, "type");
        List<ErlType> entries = MyGuild(s).Log.FindAll(e => e.Key == type).ConvertAll(e => (ErlType)e.Value);
        entries.Reverse();
        return new ErlArray(entries.ToArray());
    }

    /// <summary>
    /// 成员信息 (ruid)：[VIP 等级, 贡献, 协助次数, 拥立, [[资源, 城池捐献]], 城战]（这里没有拥立、城池捐献与城战的记录）
    /// </summary>
    [Request("/game/corps/get_corps_show")]
    ErlType GuildMemberShow(Session s, ErlKVMessage req)
    {
        Account a = MyGuild(s).Members.Find(m => m.Uid.ToString() == Text(req, "ruid"));
        if (a == null)
        {
            throw new RefusedException("corps_not_member");
        }
        int vip = Tables.Rows("Game/VipConfig").FindAll(v => int.Parse(v["VipExp"]) <= a.VipExp).Max(v => int.Parse(v["id"]));
        return Array(new ErlInt(vip), new ErlInt(a.GuildContribution), new ErlInt(a.GuildHelpsGiven), new ErlInt(0), Array(), new ErlInt(0));
    }

    /// <summary>
    /// 按名搜军团的势力排行（同 get_rank type 3）：[[名次], [军团行]]
    /// </summary>
    [Request("/game/corps/search_rank")]
    ErlType GuildSearchRank(Session s, ErlKVMessage req)
    {
        string name = Text(req, "name");
        List<Guild> ranked = guilds.OrderByDescending(g => g.Members.Count).ToList();
        List<Guild> found = ranked.FindAll(g => g.Name.Contains(name));
        return Array(Each(found, g => new ErlInt(ranked.IndexOf(g) + 1)), Each(found, GuildRankRow));
    }

    /// <summary>
    /// 首次入团奖励：入团后领一次 GlobalConfig 47 的奖励 (AwardConfig)，回奖励（格式 2）
    /// </summary>
    [Request("/game/corps/award_first_enter_corps")]
    ErlType GuildJoinAward(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        if (a.GuildJoinAward != (int)TaskState.FinishButNotAward)
        {
            throw new RefusedException("award_not_finish");
        }
        a.GuildJoinAward = (int)TaskState.FinishAndGetAward;
        return Awards(a, Tables.Row("Game/AwardConfig", Tables.Row("Game/GlobalConfig", ((int)GlobalDef.FirstJoinSocityAwaedSid).ToString())["value"])["awards"]);
    }

    /// <summary>
    /// 职位奖励：每天一次，自己职位的 SociatySystemPositionConfig.AwardArray，回奖励（格式 2）
    /// </summary>
    [Request("/game/corps/position_award")]
    ErlType GuildPositionAward(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        MyGuild(s);
        if (a.GuildPositionAwardDay == Day(Now()).Ticks)
        {
            throw new RefusedException("award_have_get");
        }
        a.GuildPositionAwardDay = Day(Now()).Ticks;
        return Awards(a, Tables.Row("Game/SociatySystem/SociatySystemPositionConfig", a.GuildPosition.ToString())["AwardArray"]);
    }

    /// <summary>
    /// Gives the awards of a cell (id+count, joined by '|'): the awards as the client reads them (format 2)
    /// </summary>
    ErlArray Awards(Account a, string cell)
    {
        List<ErlType> awards = new List<ErlType>();
        foreach (string item in cell.Split('|', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] pair = item.Split('+');
            awards.Add(Award(a, long.Parse(pair[0]), int.Parse(pair[1])));
        }
        return new ErlArray(awards.ToArray());
    }

    /// <summary>
    /// 捐献 (type 资源类型 ResType, 同 SociatySystemContributeConfig 的 id)：[奖励, 今日已捐次数]；贡献、军团币、军团经验按军团等级的一列增加
    /// </summary>
    [Request("/game/corps/donate")]
    ErlType GuildDonate(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        Guild g = MyGuild(s);
        int type = Int(req, "type");
        Dictionary<string, string> row = Tables.Row("Game/SociatySystem/SociatySystemContributeConfig", type.ToString());
        if (row == null)
        {
            throw new RefusedException("input_error");
        }
        int level = g.Level;
        int done;
        a.GuildDonations.TryGetValue(type, out done);
        if (done >= Column(row["ContributeTimesMax"], level))
        {
            throw new RefusedException("corps_donate_max");
        }
        int cost = Column(row["Cost"], level);
        if (type == ResRmb ? a.Rmb < cost : a.Money < cost)
        {
            throw new RefusedException("consume_enough");
        }
        if (type == ResRmb)
        {
            a.Rmb -= cost;
        }
        else
        {
            a.Money -= cost;
        }
        a.GuildDonations[type] = done + 1;
        a.GuildContribution += Column(row["getContribution"], level);
        a.CorpsMoney += Column(row["getCoin"], level);
        g.Exp += Column(row["getExp"], level);
        foreach (Account m in g.Members)
        {
            if (m != a)
            {
                PushTo(m, "corps_exp", new ErlInt(g.Exp));
            }
        }
        return Array(Array(), new ErlInt(done + 1));
    }

    /// <summary>
    /// 今日捐献次数：[铜钱, 元宝]
    /// </summary>
    [Request("/game/corps/get_corps_donate_num")]
    ErlType GuildDonateNum(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        int money, rmb;
        a.GuildDonations.TryGetValue(ResMoney, out money);
        a.GuildDonations.TryGetValue(ResRmb, out rmb);
        return Array(new ErlInt(money), new ErlInt(rmb));
    }

    /// <summary>
    /// 军团科技：[[[sid, 经验]...], 今日科技捐献次数]
    /// </summary>
    [Request("/game/corps/get_skill")]
    ErlType GuildSkills(Session s, ErlKVMessage req)
    {
        Guild g = MyGuild(s);
        return Array(Each(new List<KeyValuePair<long, int>>(g.TechExp), t => Array(Str(t.Key), new ErlInt(t.Value))),
            new ErlInt(Member(s).GuildTechTimes));
    }

    /// <summary>
    /// 科技捐献 (type 0-3 粮草、木材、矿石、精铁, 4 元宝)：花本级的 CostResource/CostRMB，科技得经验，自己得贡献、军团币；
    /// 科技升级时军团得经验，其他成员收到 corps_skill_up [sid, 经验]、corps_exp；推送 achieve 为势力科技的任务。回 [sid, 经验]
    /// </summary>
    [Request("/game/corps/skill_up")]
    ErlType GuildSkillUp(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        Guild g = MyGuild(s);
        Dictionary<string, string> row = Tables.Row("Game/SociatySystem/SociatySystemTecConfig", Text(req, "sid"));
        int type = Int(req, "type");
        if (row == null || type < 0 || type > 4)
        {
            throw new RefusedException("input_error");
        }
        long sid = long.Parse(row["id"]);
        int exp;
        g.TechExp.TryGetValue(sid, out exp);
        int level = TechLevel(row, exp);
        if (level >= int.Parse(row["MaxLevel"]) || g.Level < Column(row["LevelLimit"], level))
        {
            throw new RefusedException("corps_level_limit");
        }
        bool rmb = type == 4;
        Spend(a, rmb ? ResType.Res_Rmb : ResType.Res_Forage + type, Column(row[rmb ? "CostRMB" : "CostResource"], level));
        exp += Column(row[rmb ? "getExpByRMB" : "getExpByResource"], level);
        g.TechExp[sid] = exp;
        a.GuildContribution += Column(row[rmb ? "getContributionByRMB" : "getContributionByResource"], level);
        a.CorpsMoney += Column(row[rmb ? "getCoinByRMB" : "getCoinByResource"], level);
        a.GuildTechTimes++;
        s.Push("achieve", Each(Tables.Rows("Game/TaskSystemConfig").FindAll(IsTechTask), row => TaskData(a, row)));
        int newLevel = TechLevel(row, exp);
        if (newLevel != level)
        {
            g.Exp += Column(row["sociatyExp"], newLevel - 1);
            foreach (Account m in g.Members)
            {
                if (m != a)
                {
                    PushTo(m, "corps_skill_up", Array(Str(sid), new ErlInt(exp)));
                    PushTo(m, "corps_exp", new ErlInt(g.Exp));
                }
            }
        }
        return Array(Str(sid), new ErlInt(exp));
    }

    /// <summary>
    /// 科技等级：经验达到的 exp 列项数，同客户端 SociatyTecData.CurrentLevel
    /// </summary>
    static int TechLevel(Dictionary<string, string> row, int exp)
    {
        int level = 0;
        foreach (string need in row["exp"].Split('+'))
        {
            if (exp < int.Parse(need))
            {
                break;
            }
            level++;
        }
        return level;
    }

    int lastHelpId;

    /// <summary>
    /// 军团里还开着的求助：求助者仍在团里、队列还在、协助未满
    /// </summary>
    static List<GuildHelp> OpenHelps(Guild g)
    {
        int max = int.Parse(Tables.Row("Game/GlobalConfig", "50")["value"]);
        g.Helps.RemoveAll(h => h.Asker.Guild != g || !h.Asker.CityQueues.Contains(h.Queue) || h.Helpers.Count >= max);
        return g.Helps;
    }

    /// <summary>
    /// 求助信息：[[自己求助的 [id, 队列类型, 建筑sid]], [可协助的与自己的求助 (GuildHelp.Item)]]（自己协助过的不在其中）
    /// </summary>
    [Request("/game/corps/get_help")]
    ErlType GuildHelps(Session s, ErlKVMessage req)
    {
        MyGuild(s);
        return HelpInfo(Member(s));
    }

    static ErlType HelpInfo(Account a)
    {
        List<GuildHelp> helps = OpenHelps(a.Guild);
        return Array(Each(helps.FindAll(h => h.Asker == a), h => Array(new ErlInt(h.Id), new ErlInt(h.Queue.Type), Str(h.Queue.Sid))),
            Each(helps.FindAll(h => !h.Helpers.Contains(a)), h => h.Item()));
    }

    /// <summary>
    /// 求助 (bsid 建筑sid)：为该建筑的升级队列求助一次；成员（自己在内）收到 request_help [GuildHelp.Item]
    /// </summary>
    [Request("/game/corps/request_help")]
    ErlType GuildRequestHelp(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        Guild g = MyGuild(s);
        long sid = Int(req, "bsid");
        CityQueue queue = QueueOf(a, BuildingUpgradeQueue, sid);
        if (queue == null || OpenHelps(g).Exists(h => h.Queue == queue))
        {
            throw new RefusedException("no_queue");
        }
        GuildHelp help = new GuildHelp { Id = ++lastHelpId, Asker = a, Queue = queue, Level = BuildingLevel(a, sid) };
        g.Helps.Add(help);
        foreach (Account m in g.Members)
        {
            PushTo(m, "request_help", Array(help.Item()));
        }
        return Array();
    }

    /// <summary>
    /// 协助 (id 求助的 id，逗号分隔)：每次让求助者的队列少 GlobalConfig 51 秒；成员收到 complete_help [1, [id], 协助者uid, 协助者名]
    /// </summary>
    [Request("/game/corps/help_other")]
    ErlType GuildHelpOther(Session s, ErlKVMessage req)
    {
        Account a = Member(s);
        Guild g = MyGuild(s);
        int speed = int.Parse(Tables.Row("Game/GlobalConfig", "51")["value"]);
        List<ErlType> done = new List<ErlType>();
        foreach (string id in Text(req, "id").Split(','))
        {
            GuildHelp help = OpenHelps(g).Find(h => h.Id.ToString() == id.Trim());
            if (help != null && help.Asker != a && !help.Helpers.Contains(a))
            {
                help.Helpers.Add(a);
                a.GuildHelpsGiven++;
                help.Queue.Need -= speed;
                done.Add(new ErlInt(help.Id));
            }
        }
        foreach (Account m in g.Members)
        {
            PushTo(m, "complete_help", Array(new ErlInt(1), new ErlArray(done.ToArray()), Str(a.Uid), Str(a.Name)));
        }
        return Array();
    }

    /// <summary>
    /// 军团放弃中的城池：[[sid, 开始时间, 发起者职位]]
    /// </summary>
    [Request("/game/corps/get_corps_town")]
    ErlType GuildTowns(Session s, ErlKVMessage req)
    {
        return Each(MyGuild(s).Abandoning.ToList(), t => Array(Str(t.Key), new ErlInt(t.Value[0]), new ErlInt(t.Value[1])));
    }

    /// <summary>
    /// 军团持有的城池 town_sid (团长、副团长)；放弃中的与否按 abandoning
    /// </summary>
    long HeldTown(Session s, ErlKVMessage req, bool abandoning)
    {
        Guild g = Officer(s, 1).Guild;
        long sid = Int(req, "town_sid");
        Guild holder;
        if (!townHolders.TryGetValue(sid, out holder) || holder != g || g.Abandoning.ContainsKey(sid) != abandoning)
        {
            throw new RefusedException("town_error");
        }
        return sid;
    }

    /// <summary>
    /// 放弃城池：本级每日可弃数 (DayGiveUpCityCount) 之内；GiveUpCityTime 秒后由客户端 abandon_town_assist 结束；
    /// 成员收到 corps_abandoning_town [1, sid, 开始时间, 职位]
    /// </summary>
    [Request("/game/corps/abandon_town")]
    ErlType GuildAbandonTown(Session s, ErlKVMessage req)
    {
        long sid = HeldTown(s, req, false);
        Account a = Member(s);
        Guild g = a.Guild;
        if (g.AbandonedOn(Day(Now()).Ticks) + g.Abandoning.Count >= int.Parse(Tables.Row("Game/SociatySystem/SociatySystemConfig", g.Level.ToString())["DayGiveUpCityCount"]))
        {
            throw new RefusedException("corps_abandon_limit");
        }
        g.Abandoning[sid] = new[] { NowSeconds(), a.GuildPosition };
        PushToGuild(g, null, "corps_abandoning_town", Array(new ErlInt(1), Str(sid), new ErlInt(NowSeconds()), new ErlInt(a.GuildPosition)));
        return Array();
    }

    /// <summary>
    /// 取消放弃：发起者的职位或更高；成员收到 corps_abandoning_town [2, sid]
    /// </summary>
    [Request("/game/corps/cancel_abandon_town")]
    ErlType GuildCancelAbandonTown(Session s, ErlKVMessage req)
    {
        long sid = HeldTown(s, req, true);
        Account a = Member(s);
        if (a.GuildPosition > a.Guild.Abandoning[sid][1])
        {
            throw new RefusedException("corps_position_limit");
        }
        a.Guild.Abandoning.Remove(sid);
        PushToGuild(a.Guild, null, "corps_abandoning_town", Array(new ErlInt(2), Str(sid)));
        return Array();
    }

    /// <summary>
    /// 放弃到时 (town_sid, corps_sid)：城池不再归军团，成员收到 corps_abandon_town [军团uid, sid, 0]，别的角色 town_change（无军团）
    /// </summary>
    [Request("/game/corps/abandon_town_assist")]
    ErlType GuildAbandonTownOver(Session s, ErlKVMessage req)
    {
        Guild g = FindGuild(Text(req, "corps_sid"));
        long sid = Int(req, "town_sid");
        int[] abandoning;
        if (!g.Abandoning.TryGetValue(sid, out abandoning) || NowSeconds() + 1 < abandoning[0] + int.Parse(Tables.Row("Game/SociatySystem/SociatySystemConfig", g.Level.ToString())["GiveUpCityTime"]))
        {
            throw new RefusedException("town_error");
        }
        g.Abandoning.Remove(sid);
        townHolders.Remove(sid);
        g.AbandonedToday = g.AbandonedOn(Day(Now()).Ticks) + 1;
        g.AbandonDay = Day(Now()).Ticks;
        foreach (Account other in accounts.Values)
        {
            if (g.Members.Contains(other))
            {
                PushTo(other, "corps_abandon_town", Array(Str(g.Uid), Str(sid), new ErlInt(0)));
            }
            else
            {
                PushTo(other, "town_change", Array(Str(sid), new ErlInt(0), Str(0), Str(""), new ErlInt(0), TownState(sid)));
            }
        }
        return Array();
    }


    /// <summary>
    /// The cell of an int[] column for a level (items joined by '+', the first for level 1... as the client indexes by level)
    /// </summary>
    static int Column(string cell, int level)
    {
        string[] items = cell.Split('+');
        return int.Parse(items[Math.Min(level, items.Length - 1)]);
    }
}
