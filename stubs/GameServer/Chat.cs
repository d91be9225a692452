// Stand-in for the game's server: chat (world, country and private lines, the black list) and the horn.
using System.Collections.Generic;

public partial class Account
{
    /// <summary>
    /// Private lines with each other role (uid), oldest first
    /// </summary>
    public Dictionary<long, List<ChatLine>> PrivateChats = new Dictionary<long, List<ChatLine>>();
    public List<long> BlackList = new List<long>();
    /// <summary>
    /// Lines sent per channel (the client's free-times count)
    /// </summary>
    public Dictionary<int, int> ChatTimes = new Dictionary<int, int>();
}

public class ChatLine
{
    public int Channel;
    public Account Sender;
    public string Content;
    public long Time;
    /// <summary>
    /// The sender's chat bubble (ResSkinConfig id) when sent
    /// </summary>
    public int Skin;
}

public partial class GameWorld
{
    const int ChannelWorld = 1, ChannelCountry = 2, ChannelPrivate = 4;

    readonly List<ChatLine> publicChats = new List<ChatLine>();

    /// <summary>
    /// [频率 [[频道, 次数]], 世界, 跨服, 国家, 私聊 [[uid, 头像, 名字, 国家, 军团uid, 军团名, 等级, vip, [[发送者uid, 时间, 内容, 皮肤] 新的在前]]], 黑名单uid, 聊天皮肤, 是否禁言]
    /// (ChatModel.InitPrivateChatRecord hands the second field of a line to ChatBaseData as its time, the fourth as its skin)
    /// </summary>
    [UserSection("chat", "/game/role/get_data")]
    ErlType ChatInfo(Account a)
    {
        List<ErlType> times = new List<ErlType>();
        foreach (KeyValuePair<int, int> t in a.ChatTimes)
        {
            times.Add(Array(new ErlInt(t.Key), new ErlInt(t.Value)));
        }
        List<ErlType> world = new List<ErlType>(), country = new List<ErlType>(), privates = new List<ErlType>(), black = new List<ErlType>();
        foreach (ChatLine line in publicChats)
        {
            if (line.Channel == ChannelWorld)
            {
                world.Add(ChatMsg(line));
            }
            else if (line.Sender.Country == a.Country)
            {
                country.Add(ChatMsg(line));
            }
        }
        foreach (KeyValuePair<long, List<ChatLine>> chat in a.PrivateChats)
        {
            Account other = RoleByUid(chat.Key);
            List<ErlType> records = new List<ErlType>();
            for (int i = chat.Value.Count - 1; i >= 0; i--)
            {
                ChatLine line = chat.Value[i];
                records.Add(Array(new ErlString(line.Sender.Uid.ToString()), new ErlString(line.Time.ToString()), new ErlString(line.Content), new ErlInt(line.Skin)));
            }
            List<ErlType> user = new List<ErlType>(ChatUser(other, false).Value);
            user.Add(new ErlArray(records.ToArray()));
            privates.Add(new ErlArray(user.ToArray()));
        }
        foreach (long uid in a.BlackList)
        {
            black.Add(new ErlString(uid.ToString()));
        }
        return Array(new ErlArray(times.ToArray()), new ErlArray(world.ToArray()), Array(), new ErlArray(country.ToArray()), new ErlArray(privates.ToArray()), new ErlArray(black.ToArray()), new ErlInt(a.ChatSkin), new ErlInt(0));
    }

    /// <summary>
    /// 发言：世界频道推给在线的人，国家频道推给同国的人，私聊推给对方（uid）；推送 chat [[频道, uid, 头像, 名字, 国家, 军团uid, 军团名, 等级, vip, 时间, 内容, 皮肤]]
    /// (ChatModel.ParseOthersChatMsg hands the tenth field to ChatBaseData as its time, the twelfth as its skin)
    /// </summary>
    [Request("/game/chat")]
    ErlType Chat(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        ChatLine line = new ChatLine { Channel = Int(req, "channel"), Sender = a, Content = Text(req, "str"), Time = Now(), Skin = a.ChatSkin };
        if (line.Channel != ChannelWorld && line.Channel != ChannelCountry && line.Channel != ChannelPrivate)
        {
            throw new RefusedException("input_error");
        }
        int times;
        a.ChatTimes.TryGetValue(line.Channel, out times);
        a.ChatTimes[line.Channel] = times + 1;
        ErlType push = Array(ChatMsg(line));
        if (line.Channel == ChannelPrivate)
        {
            Account target = RoleByUid(Number(req, "uid"));
            AddPrivateLine(a, target.Uid, line);
            AddPrivateLine(target, a.Uid, line);
            if (target.Session != null && !target.BlackList.Contains(a.Uid))
            {
                PushTo(target, "chat", push);
            }
            return new ErlString("ok");
        }
        publicChats.Add(line);
        int max = int.Parse(Tables.Row("Game/ChatConfig", "1")["worldRecordNum"]);
        if (publicChats.FindAll(v => v.Channel == line.Channel).Count > max)
        {
            publicChats.Remove(publicChats.Find(v => v.Channel == line.Channel));
        }
        foreach (Account other in new List<Account>(Others(a)))
        {
            if (line.Channel == ChannelWorld || other.Country == a.Country)
            {
                PushTo(other, "chat", push);
            }
        }
        return new ErlString("ok");
    }

    /// <summary>
    /// 黑名单：[[uid, 名字, 头像, 国家, 军团uid, 军团名, 官职, vip]]
    /// </summary>
    [Request("/game/chat/get_chat_blanck")]
    ErlType BlackList(Session s, ErlKVMessage req)
    {
        List<ErlType> roles = new List<ErlType>();
        foreach (long uid in Role(s).BlackList)
        {
            Account other = RoleByUid(uid);
            CountryOfficials(other.Country);
            roles.Add(ChatUser(other, true));
        }
        return new ErlArray(roles.ToArray());
    }

    [Request("/game/chat/add_chat_blanck")]
    ErlType AddBlackList(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        Account other = RoleByUid(Number(req, "uid"));
        if (!a.BlackList.Contains(other.Uid))
        {
            a.BlackList.Add(other.Uid);
        }
        return new ErlString("ok");
    }

    [Request("/game/chat/delete_chat_blanck")]
    ErlType DeleteBlackList(Session s, ErlKVMessage req)
    {
        Role(s).BlackList.Remove(Number(req, "uid"));
        return new ErlString("ok");
    }

    /// <summary>
    /// 喇叭：用掉一个喇叭道具，推送 horn [[服务器名, 名字, 内容]] 给在线的其他人
    /// </summary>
    [Request("/game/horn_port/send_horn")]
    ErlType SendHorn(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        string content = Text(req, "str");
        long horn = 0;
        foreach (KeyValuePair<long, int> item in GoodsOf(a))
        {
            if (item.Value > 0 && Tables.Row("Game/ItemConfig", item.Key.ToString())["childType"] == ((int)ItemChildType.trumpet).ToString())
            {
                horn = item.Key;
            }
        }
        if (horn == 0)
        {
            throw new RefusedException("prop_not_enough");
        }
        GoodsOf(a)[horn]--;
        foreach (Account other in new List<Account>(Others(a)))
        {
            PushTo(other, "horn", Array(Array(new ErlString(Tables.Rows("Game/TempServerConfig")[0]["ServerName"]), new ErlString(a.Name), new ErlString(content))));
        }
        return new ErlString("ok");
    }

    /// <summary>
    /// 查找角色（名字或 uid）：[uid, 名字, 头像, 国家, 军团uid, 军团名, 军团旗帜, 官职, 战力（Rank.cs 的 Power）, vip, 等级]；这里的角色没有官职，等级记为 1
    /// </summary>
    [Request("/game/role/get_role_by_name")]
    [Request("/game/role/get_role_by_id")]
    ErlType FindRole(Session s, ErlKVMessage req)
    {
        Role(s);
        Account a = req.Cmd.EndsWith("by_id") ? RoleByUid(Number(req, "uid")) : RoleWhere(o => o.Name == Text(req, "name"));
        return Array(new ErlString(a.Uid.ToString()), new ErlString(a.Name), new ErlInt(a.Style), new ErlInt(a.Country), new ErlString(a.Guild == null ? "0" : a.Guild.Uid),
            new ErlString(a.Guild == null ? "" : a.Guild.Name), new ErlInt(a.Guild == null ? 0 : a.Guild.Banner), new ErlInt(0), new ErlInt(Power(a)), new ErlInt(0), new ErlInt(1));
    }

    static void AddPrivateLine(Account a, long with, ChatLine line)
    {
        List<ChatLine> lines;
        if (!a.PrivateChats.TryGetValue(with, out lines))
        {
            lines = new List<ChatLine>();
            a.PrivateChats.Add(with, lines);
        }
        lines.Add(line);
    }

    /// <summary>
    /// [uid, 头像, 名字, 国家, 军团uid（没有时 "0"）, 军团名, 等级, vip]，等级记为 1；黑名单的为 [uid, 名字, 头像, 国家, 军团uid, 军团名, 官职, vip]
    /// (ChatModel.OnReceiveBlackList hands its seventh field to UserData as the post, OfficialConfig id, 0 none)
    /// </summary>
    static ErlArray ChatUser(Account a, bool blackList)
    {
        ErlType uid = new ErlString(a.Uid.ToString()), head = new ErlInt(a.Style), name = new ErlString(a.Name);
        return Array(uid, blackList ? name : head, blackList ? head : name, new ErlInt(a.Country), GuildUid(a), GuildName(a),
            blackList ? new ErlString(a.OfficialPost ?? "0") : new ErlInt(1), new ErlInt(0));
    }

    static ErlType ChatMsg(ChatLine line)
    {
        Account a = line.Sender;
        return Array(new ErlInt(line.Channel), new ErlString(a.Uid.ToString()), new ErlInt(a.Style), new ErlString(a.Name), new ErlInt(a.Country),
            GuildUid(a), GuildName(a), new ErlInt(1), new ErlInt(0), new ErlString(line.Time.ToString()), new ErlString(line.Content), new ErlInt(line.Skin));
    }

    static ErlType GuildUid(Account a)
    {
        return new ErlString(a.Guild == null ? "0" : a.Guild.Uid);
    }

    static ErlType GuildName(Account a)
    {
        return new ErlString(a.Guild == null ? "" : a.Guild.Name);
    }

    Account RoleByUid(long uid)
    {
        return RoleWhere(a => a.Uid == uid);
    }

    Account RoleWhere(System.Predicate<Account> match)
    {
        foreach (Account a in accounts.Values)
        {
            if (a.HasRole && match(a))
            {
                return a;
            }
        }
        throw new RefusedException("role_not_exist");
    }
}
