/*
 * Keeps the player's mail in three lists by type, along with the unread-or-unclaimed counts behind
 * the mail red dots. Net replies enter through AddMail. Reading, marking, flagging and deleting
 * change local state only after the server call succeeds. While a kind has not been fetched (its
 * NeedReques flag is true), its count keeps the value set from pushes; once fetched,
 * GetAllUnreadOrUnattachCount recounts it from the list. Dispose empties everything and marks both
 * kinds as needing a fetch.
 */
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.App;

/// <summary>
/// 邮件：系统邮件（MailList）、联盟/攻城邮件（SociatyMailList）、战报（BattleReportList），
/// 各类未读或附件未领的数目（列表未取到前用服务器推送的数目）
/// </summary>
public class MailModel : ModelBase
{
    /// <summary>
    /// Created on first use of Instance.
    /// </summary>
    static MailModel m_Instance;
    public static MailModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new MailModel();
            }
            return m_Instance;
        }
    }

    public List<MailData> MailList = new List<MailData>();

    public List<MailData> SociatyMailList = new List<MailData>();

    public List<MailData> BattleReportList = new List<MailData>();

    /// <summary>
    /// 邮件有更新，打开邮件界面时要重新取
    /// </summary>
    public bool NeedRequesMail = true;

    /// <summary>
    /// Battle-report counterpart of NeedRequesMail; while true, NewBattleReportCount is not
    /// recomputed from the list.
    /// </summary>
    public bool NeedRequesBattleReport = true;

    /// <summary>
    /// Counts shown per kind; NewAllMailCount adds up all three.
    /// </summary>
    public int NewNormalMailCount;

    public int NewSystemMailCount;

    public int NewBattleReportCount;

    public int NewAllMailCount
    {
        get { return NewNormalMailCount + NewSystemMailCount + NewBattleReportCount; }
    }

    /// <summary>
    /// 已取到的邮件中最大的uid（取邮件时只取更新的）
    /// </summary>
    public long MailMaxUid
    {
        // Zero when both lists are empty; system uids 4 and 10 with alliance uid 7 give 10.
        get { return System.Math.Max(MaxUid(MailList), MaxUid(SociatyMailList)); }
    }

    public long BattleReportMaxUid
    {
        get { return MaxUid(BattleReportList); }
    }

    /// <summary>
    /// 按类型放入对应列表；uid 已有的替换
    /// </summary>
    public void AddMail(MailData mail)
    {
        // A mail whose uid is already present keeps its position; a new one goes to the end, so
        // callers sort afterwards when order matters.
        List<MailData> list = GetMailList(mail.m_Type);
        int index = list.FindIndex(v => v.Uid == mail.Uid);
        if (index >= 0)
        {
            list[index] = mail;
        }
        else
        {
            list.Add(mail);
        }
    }

    public List<MailData> GetMailListByType(MailBtnType type)
    {
        // Normal maps to SociatyMailList; every type other than BattleReport and Normal maps to
        // MailList.
        switch (type)
        {
            case MailBtnType.BattleReport:
                return BattleReportList;
            case MailBtnType.Normal:
                return SociatyMailList;
        }
        return MailList;
    }

    /// <summary>
    /// 打开一封邮件：系统与普通邮件向服务器读取（返回附件），战报在本地记为已读
    /// </summary>
    public void Read(MailData mail, CallBack callBack)
    {
        // Battle reports already hold their battle data as attachment, so no server read is made.
        if (mail.m_Type == MailType.BattleReport)
        {
            OnRead(mail, callBack);
            return;
        }
        // The server's reply becomes the mail's attachment before it is marked read.
        GameNetBase.getNet<MailNet>().ReadMail(mail.Uid.ToString(), (ErlArray attachment) =>
        {
            mail.Attachment = attachment;
            OnRead(mail, callBack);
        });
    }

    void OnRead(MailData mail, CallBack callBack)
    {
        // Only unread mail changes state; a read mail keeps its state, but the counts are still
        // refreshed and the callback still runs.
        if (!mail.Readed)
        {
            mail.State = MailMessageState.ReadedAndTakeAttachment;
        }
        GetAllUnreadOrUnattachCount();
        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// 把所选中未读的设为已读
    /// </summary>
    public void SetReaded(List<MailData> mails, CallBack callBack)
    {
        // Only unread mails are sent; with none, the callback runs without a request.
        List<MailData> unread = mails.FindAll(v => !v.Readed);
        if (unread.Count == 0)
        {
            if (callBack != null)
            {
                callBack();
            }
            return;
        }
        GameNetBase.getNet<MailNet>().SetMailReaded(JoinUids(unread), () =>
        {
            for (int i = 0; i < unread.Count; i++)
            {
                // Each mail is marked and announced only after the server confirms.
                unread[i].State = MailMessageState.ReadedAndTakeAttachment;
                YKApplication.Instance.GlobalEvent.DispatchEvent(eName.ReadMail, unread[i]);
            }
            GetAllUnreadOrUnattachCount();
            if (callBack != null)
            {
                callBack();
            }
        });
    }

    /// <summary>
    /// 收藏/取消收藏
    /// </summary>
    public void SetFlag(MailData mail, CallBack callBack)
    {
        // The new flag is the opposite of the current collected state and is stored only after the
        // server answers.
        int flag = mail.Collected ? 0 : 1;
        GameNetBase.getNet<MailNet>().SetMailFlag(mail.Uid.ToString(), flag, () =>
        {
            mail.Flag = flag;
            if (callBack != null)
            {
                callBack();
            }
        });
    }

    public void Delet(List<MailData> mails, CallBack callBack)
    {
        // Lists change only after the server confirms; each mail is removed from the list for its
        // own type.
        GameNetBase.getNet<MailNet>().DeletMail(JoinUids(mails), () =>
        {
            for (int i = 0; i < mails.Count; i++)
            {
                GetMailList(mails[i].m_Type).Remove(mails[i]);
            }
            GetAllUnreadOrUnattachCount();
            if (callBack != null)
            {
                callBack();
            }
        });
    }

    /// <summary>
    /// 按已取到的列表重算各类未读或未领附件的数目，通知红点；返回总数
    /// </summary>
    public int GetAllUnreadOrUnattachCount()
    {
        // Lists not yet fetched keep their pushed counts, because recounting an empty unfetched
        // list would reset them to zero.
        if (!NeedRequesMail)
        {
            NewSystemMailCount = CountUnread(MailList);
            NewNormalMailCount = CountUnread(SociatyMailList);
        }
        if (!NeedRequesBattleReport)
        {
            NewBattleReportCount = CountUnread(BattleReportList);
        }
        // ShowMailCount goes out on every call, even when no count changed.
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.ShowMailCount);
        return NewAllMailCount;
    }

    public int GetUnreadOrUnattachCountByType(MailBtnType type)
    {
        switch (type)
        {
            case MailBtnType.BattleReport:
                return NewBattleReportCount;
            case MailBtnType.Normal:
                return NewNormalMailCount;
        }
        return NewSystemMailCount;
    }

    List<MailData> GetMailList(MailType type)
    {
        // Same routing as GetMailListByType but keyed by MailType: BattleReport and Normal have
        // their own lists, and every other type shares MailList.
        if (type == MailType.BattleReport)
        {
            return BattleReportList;
        }
        return type == MailType.Normal ? SociatyMailList : MailList;
    }

    static int CountUnread(List<MailData> list)
    {
        // A mail counts when CheckIsUnreadOrUnattached holds for it, that is, it is unread or
        // still has an attachment to take.
        return list.FindAll(v => v.CheckIsUnreadOrUnattached()).Count;
    }

    static long MaxUid(List<MailData> list)
    {
        long max = 0;
        for (int i = 0; i < list.Count; i++)
        {
            max = System.Math.Max(max, list[i].Uid);
        }
        return max;
    }

    static string JoinUids(List<MailData> mails)
    {
        // Uids 3 and 8 become "3,8"; an empty list gives an empty string.
        return string.Join(",", mails.ConvertAll(v => v.Uid.ToString()).ToArray());
    }

    public override void Dispose()
    {
        base.Dispose();
        MailList.Clear();
        SociatyMailList.Clear();
        BattleReportList.Clear();
        // Set back to true so the next opening fetches again, with counts coming from pushes until
        // then.
        NeedRequesMail = true;
        NeedRequesBattleReport = true;
        NewNormalMailCount = 0;
        NewSystemMailCount = 0;
        NewBattleReportCount = 0;
    }
}
