/*
 * Listens for pushed "mail" notices and wraps each mail request as one keyed message sent through
 * Access. Push notices and GetAllMail both update the shared MailModel singleton: the push counts
 * new mail and flags that the list must be fetched again, and GetAllMail fills, ranks and trims
 * the lists and then clears that flag. The other requests either call back with no data or pass
 * the reply's "msg" as an ErlArray, and only after an ok reply.
 */
using System.Linq;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;

public class MailNet : GameNetBase
{
    /// <summary>
    /// On each push this sets NeedRequesMail, increments one of two new-mail counters, plays a
    /// configured sound and dispatches NewMail.
    /// </summary>
    public void RegisterMailBroadcast()
    {
        GlobalNet.addEvent("mail", (CallBack<ErlKVMessage>)delegate (ErlKVMessage _msg)
        {
            GameUtils.PrintCmdInfo(_msg, "", default(Color));
            MailModel.Instance.NeedRequesMail = true;
            ErlType erlType = _msg.getValue("msg");
            string valueString = erlType.getValueString();
            // The pushed text is compared with the numeric text of the Sociaty and AttackCity enum
            // values; a match counts as normal mail, and every other value counts as system mail.
            if (valueString.Equals(MailSourceType.Sociaty.GetHashCode().ToString()) || valueString.Equals(MailSourceType.AttackCity.GetHashCode().ToString()))
            {
                MailModel.Instance.NewNormalMailCount++;
            }
            else
            {
                MailModel.Instance.NewSystemMailCount++;
            }
            GameAudioManager.Inst.PlaySoundWithConfigID(19L);
            YKApplication.Instance.GlobalEvent.DispatchEvent(eName.NewMail, new object[0]);
        }, false);
    }
    /// <summary>
    /// maxUid is sent under "max"; the mails that come back are merged into MailModel through
    /// AddMail, and MailList and SociatyMailList are then ranked and trimmed.
    /// </summary>
    public void GetAllMail(string maxUid, CallBack callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/mail/get_mails");
        erlKVMessage.addValue("max", new ErlString(maxUid));
        this.Access(erlKVMessage, delegate (Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg, "", default(Color));
            // A string "msg" means there is no mail array; returning here leaves the model and
            // counts unchanged, NeedRequesMail stays set, and the callback is skipped.
            if (msg.getValue("msg") is ErlString)
            {
                return;
            }
            ErlArray erlArray = msg.getValue("msg") as ErlArray;
            MailData mailData = null;
            for (int i = 0; i < erlArray.Value.Length; i++)
            {
                // Each element must be an ErlArray; a new MailData is built and parsed for every
                // element, even though the variable is declared outside the loop.
                ErlArray mailArray = erlArray.Value[i] as ErlArray;
                mailData = new MailData();
                mailData.ParseData(mailArray);
                
                MailModel.Instance.AddMail(mailData);
            }

            // Both lists are capped at 60 entries after merging.
            int normalMailSize = 60;
            int sociatyMailSize = 60;

            // OrderByDescending on a bool puts true first, giving this group order: attachment 1
            // with state 0, attachment 1 with state 1, 2 with 2, 0 with 0, 0 with 1, and then all
            // others. Ties are broken by Uid descending, and this ranking decides which mails
            // survive the cap.
            MailModel.Instance.MailList = MailModel.Instance.MailList.OrderByDescending(v => v.AttachmentState == 1 && v.State == 0).ThenByDescending(v => v.AttachmentState == 1 && v.State == 1).ThenByDescending(v => v.AttachmentState == 2 && v.State == 2).ThenByDescending(v => v.AttachmentState == 0 && v.State == 0).ThenByDescending(v => v.AttachmentState == 0 && v.State == 1).ThenByDescending(v => v.Uid).ToList();
            if (MailModel.Instance.MailList.Count > 0)
            {
                if (MailModel.Instance.MailList.Count > normalMailSize)
                {
                    // RemoveAt(j--) cancels the loop's j++, so every pass removes index 60 until
                    // the count drops to 60. For example, 75 mails means 15 removals, which drops
                    // the lowest-ranked mails.
                    for (int j = normalMailSize; j < MailModel.Instance.MailList.Count; j++)
                    {
                        MailModel.Instance.MailList.RemoveAt(j--);
                    }
                }
            }
            // After trimming, the list is reordered by Uid alone, so the ranking only decides
            // which mails are kept, not the final order.
            MailModel.Instance.MailList = MailModel.Instance.MailList.OrderByDescending(v => v.Uid).ToList();

            // SociatyMailList goes through the same rank, trim and reorder steps with its own cap.
            MailModel.Instance.SociatyMailList = MailModel.Instance.SociatyMailList.OrderByDescending(v => v.AttachmentState == 1 && v.State == 0).ThenByDescending(v => v.AttachmentState == 1 && v.State == 1).ThenByDescending(v => v.AttachmentState == 2 && v.State == 2).ThenByDescending(v => v.AttachmentState == 0 && v.State == 0).ThenByDescending(v => v.AttachmentState == 0 && v.State == 1).ThenByDescending(v => v.Uid).ToList();
            if (MailModel.Instance.SociatyMailList.Count > 0)
            {
                if (MailModel.Instance.SociatyMailList.Count > sociatyMailSize)
                {
                    for (int k = sociatyMailSize; k < MailModel.Instance.SociatyMailList.Count; k++)
                    {
                        MailModel.Instance.SociatyMailList.RemoveAt(k--);
                    }
                }
            }

            MailModel.Instance.SociatyMailList = MailModel.Instance.SociatyMailList.OrderByDescending(v => v.Uid).ToList();

            // NeedRequesMail is cleared and the unread counts are recomputed only inside this
            // check, after the callback runs; a null callback leaves both untouched.
            if (callback != null)
            {
                callback();
                MailModel.Instance.NeedRequesMail = false;
                MailModel.Instance.GetAllUnreadOrUnattachCount();
            }
        }, NetDef.SendType.block);
    }
    /// <summary>
    /// The callback receives "msg" cast to ErlArray, which is null if the reply holds anything
    /// else.
    /// </summary>
    public void ReadMail(string uid, CallBack<ErlArray> callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/mail/read");
        erlKVMessage.addValue("uid", new ErlString(uid));
        this.Access(erlKVMessage, delegate (Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg, "", default(Color));
            ErlArray arg = msg.getValue("msg") as ErlArray;
            if (callback != null)
            {
                callback(arg);
            }
        }, NetDef.SendType.block);
    }
    /// <summary>
    /// roleUids goes under "uids" as one preformatted string, and type goes as an integer.
    /// </summary>
    public void SendMail(int type, string title, string content, string roleUids, CallBack callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/mail/send_mail");
        erlKVMessage.addValue("type", new ErlInt(type));
        erlKVMessage.addValue("title", new ErlString(title));
        erlKVMessage.addValue("content", new ErlString(content));
        erlKVMessage.addValue("uids", new ErlString(roleUids));
        this.Access(erlKVMessage, delegate (Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }
            if (callback != null)
            {
                callback();
            }
        }, NetDef.SendType.block);
    }
    /// <summary>
    /// Hands back "msg" as an ErlArray, which is null when the reply is not an array.
    /// </summary>
    public void TakeMailAttachment(string uids, CallBack<ErlArray> callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/mail/take");
        erlKVMessage.addValue("uids", new ErlString(uids));
        this.Access(erlKVMessage, delegate (Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }
            ErlKVMessage msg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(msg, "", default(Color));
            ErlArray arg = msg.getValue("msg") as ErlArray;
            if (callback != null)
            {
                callback(arg);
            }
        }, NetDef.SendType.block);
    }
    /// <summary>
    /// The uids parameter is sent under the singular key "uid", unlike the "uids" key used by
    /// SetMailReaded and DeletMail.
    /// </summary>
    public void SetMailFlag(string uids, int flag, CallBack callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/mail/set_flag");
        erlKVMessage.addValue("uid", new ErlString(uids));
        erlKVMessage.addValue("flag", new ErlInt(flag));
        this.Access(erlKVMessage, delegate (Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }
            if (callback != null)
            {
                callback();
            }
        }, NetDef.SendType.block);
    }
    /// <summary>
    /// Targets the "reads" path, which is separate from ReadMail's "read", and passes no reply data
    /// back.
    /// </summary>
    public void SetMailReaded(string uids, CallBack callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/mail/reads");
        erlKVMessage.addValue("uids", new ErlString(uids));
        this.Access(erlKVMessage, delegate (Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }
            if (callback != null)
            {
                callback();
            }
        }, NetDef.SendType.block);
    }
    /// <summary>
    /// MailModel is left unchanged here; the callback is the only sign that the server accepted the
    /// delete.
    /// </summary>
    public void DeletMail(string uids, CallBack callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/mail/del_mails");
        erlKVMessage.addValue("uids", new ErlString(uids));
        this.Access(erlKVMessage, delegate (Connect c, object obj, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }
            if (callback != null)
            {
                callback();
            }
        }, NetDef.SendType.block);
    }
}
