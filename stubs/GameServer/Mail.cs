// Stand-in for the game's server: each role's mail (list, read, flag, delete, take the attachment) and mail between roles.
using System.Collections.Generic;
using ShowWindowManagerNS;

public partial class Account
{
    public List<Mail> Mails;
}

public class Mail
{
    public long Uid;
    public string Sender;
    public MailSourceType Source;
    public string Title;
    public string Content;
    public int State;
    public int Flag;
    public long Start;
    /// <summary>
    /// Attachment rows: resource (ResType) or item id, count
    /// </summary>
    public List<long[]> Attachment = new List<long[]>();
    public int AttachState;
}

public partial class GameWorld
{
    long lastMailUid;

    /// <summary>
    /// 角色的邮件；新角色先收到设置 mail 的 GM 邮件（标题|内容|附件：道具id*数量，以 + 分隔）
    /// </summary>
    List<Mail> MailsOf(Account a)
    {
        if (a.Mails == null)
        {
            string[] mail = settings["mail"].Split('|');
            List<long[]> attachment = new List<long[]>();
            foreach (string item in mail[2].Split('+', System.StringSplitOptions.RemoveEmptyEntries))
            {
                string[] sidCount = item.Split('*');
                attachment.Add(new[] { long.Parse(sidCount[0]), long.Parse(sidCount[1]) });
            }
            a.Mails = new List<Mail> { NewMail("GM", MailSourceType.GM, mail[0], mail[1], attachment) };
        }
        return a.Mails;
    }

    /// <summary>
    /// 新邮件：放进收件人的邮件，推送 mail（来源）
    /// </summary>
    void SendMail(Account to, string sender, MailSourceType source, string title, string content, List<long[]> attachment)
    {
        MailsOf(to).Add(NewMail(sender, source, title, content, attachment));
        if (to.Session != null)
        {
            PushTo(to, "mail", new ErlString(((int)source).ToString()));
        }
    }

    Mail NewMail(string sender, MailSourceType source, string title, string content, List<long[]> attachment)
    {
        Mail mail = new Mail { Uid = ++lastMailUid, Sender = sender, Source = source, Title = title, Content = content, Start = Now(), Attachment = attachment };
        mail.AttachState = attachment.Count > 0 ? (int)MailAttachState.UnTakenAttachment : (int)MailAttachState.None;
        return mail;
    }

    /// <summary>
    /// uid 大于 max 的邮件：[[uid, 发件人, 来源, [0, 标题], [0, 内容], 状态, 收藏, 发送时间, 过期时间, 附件状态]]
    /// </summary>
    [Request("/game/mail/get_mails")]
    ErlType GetMails(Session s, ErlKVMessage req)
    {
        long max = Number(req, "max");
        List<ErlType> mails = new List<ErlType>();
        foreach (Mail m in MailsOf(Role(s)))
        {
            if (m.Uid > max)
            {
                mails.Add(Array(new ErlString(m.Uid.ToString()), new ErlString(m.Sender), new ErlInt((int)m.Source), Array(new ErlInt(0), new ErlString(m.Title)),
                    Array(new ErlInt(0), new ErlString(m.Content)), new ErlInt(m.State), new ErlInt(m.Flag), new ErlString(m.Start.ToString()), new ErlString("0"), new ErlInt(m.AttachState)));
            }
        }
        return new ErlArray(mails.ToArray());
    }

    /// <summary>
    /// 读：记为已读，返回附件（奖励格式1）
    /// </summary>
    [Request("/game/mail/read")]
    ErlType ReadMail(Session s, ErlKVMessage req)
    {
        Mail mail = FindMail(Role(s), Number(req, "uid"));
        mail.State = 1;
        List<ErlType> items = new List<ErlType>();
        foreach (long[] row in mail.Attachment)
        {
            items.Add(MailAward(row[0], (int)row[1]));
        }
        return new ErlArray(items.ToArray());
    }

    /// <summary>
    /// 领附件（一次）：[[奖励（格式2）]]
    /// </summary>
    [Request("/game/mail/take")]
    ErlType TakeMail(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        List<ErlType> items = new List<ErlType>();
        foreach (string uid in Text(req, "uids").Split(','))
        {
            Mail mail = FindMail(a, Number(uid));
            if (mail.AttachState != (int)MailAttachState.UnTakenAttachment)
            {
                throw new RefusedException("mail_no_attachment");
            }
            foreach (long[] row in mail.Attachment)
            {
                items.Add(Award(a, row[0], (int)row[1]));
            }
            mail.State = 1;
            mail.AttachState = (int)MailAttachState.TraceableAttachment;
        }
        return Array(new ErlArray(items.ToArray()));
    }

    [Request("/game/mail/set_flag")]
    ErlType SetMailFlag(Session s, ErlKVMessage req)
    {
        FindMail(Role(s), Number(req, "uid")).Flag = Int(req, "flag");
        return new ErlString("ok");
    }

    [Request("/game/mail/reads")]
    ErlType SetMailsRead(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        foreach (string uid in Text(req, "uids").Split(','))
        {
            FindMail(a, Number(uid)).State = 1;
        }
        return new ErlString("ok");
    }

    /// <summary>
    /// 删除；附件未领的不删
    /// </summary>
    [Request("/game/mail/del_mails")]
    ErlType DeleteMails(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        foreach (string uid in Text(req, "uids").Split(','))
        {
            Mail mail = FindMail(a, Number(uid));
            if (mail.AttachState == (int)MailAttachState.UnTakenAttachment)
            {
                throw new RefusedException("mail_attachment_untaken");
            }
            MailsOf(a).Remove(mail);
        }
        return new ErlString("ok");
    }

    /// <summary>
    /// 写信：type 1 发给发件人联盟的全体成员（uids 为 "0"；不在军团时拒绝），否则发给 uids 里的各角色（逗号分隔）；来源为联盟邮件
    /// </summary>
    [Request("/game/mail/send_mail")]
    ErlType SendRoleMail(Session s, ErlKVMessage req)
    {
        Account a = Role(s);
        string content = Text(req, "content");
        if (content.Length == 0)
        {
            throw new RefusedException("input_error");
        }
        List<Account> to = new List<Account>();
        if (Int(req, "type") == 1)
        {
            if (a.Guild == null)
            {
                throw new RefusedException("corps_not_in_corps");
            }
            to.AddRange(a.Guild.Members.FindAll(m => m != a));
        }
        else
        {
            foreach (string uid in Text(req, "uids").Split(','))
            {
                to.Add(RoleByUid(Number(uid)));
            }
        }
        foreach (Account other in to)
        {
            SendMail(other, a.Name, MailSourceType.Sociaty, Text(req, "title"), content, new List<long[]>());
        }
        return new ErlString("ok");
    }

    /// <summary>
    /// 奖励格式1：资源 [名, 数量]，武将 [card, [id, 数量]]，道具 [goods, [id, 数量]]
    /// </summary>
    static ErlType MailAward(long id, int num)
    {
        string name = ResName(id);
        string type = Tables.Row("Game/Role/RoleConfig", id.ToString()) != null ? "card" : "goods";
        return name != null ? Array(new ErlString(name), new ErlInt(num)) : Array(new ErlString(type), Array(new ErlString(id.ToString()), new ErlInt(num)));
    }

    Mail FindMail(Account a, long uid)
    {
        Mail mail = MailsOf(a).Find(v => v.Uid == uid);
        if (mail == null)
        {
            throw new RefusedException("mail_not_exist");
        }
        return mail;
    }
}
