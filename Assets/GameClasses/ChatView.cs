/*
 * Runs the chat window. It wires each tab button to a channel and subscribes to global chat
 * events. It then sends each one on to the message list, the input bar, the blacklist panel or the
 * union-join prompt. m_CurChannel and m_CurUser hold the open channel and the private-chat
 * partner; ShowChannel sets them, and ShowMsg, the send callbacks and the incoming-message filter
 * read them. Initialization must run first: it builds the sub-views, registers the events that
 * OnDestroy removes, and opens the channel from the window's start arguments. Sends go through
 * ChatModel, and OnSendSucceed adds the returned message to the list and refreshes the input bar.
 */
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;

/// <summary>
/// 聊天界面：频道页（Tabs/0..：世界 国家 联盟 私聊，跨服时 跨服 联盟）、消息列表（Msg）、输入栏（Op）、
/// 黑名单（BlackList）、无联盟时的加入提示（JoinSociaty）。打开参数：频道[, 私聊对象]
/// </summary>
public class ChatView : GuiTreeController
{
    /// <summary>
    /// The button at Tabs/i opens the channel at index i of the array in use, so reordering an
    /// array changes which tab opens which channel.
    /// </summary>
    static readonly ChatChannel[] NormalChannels = { ChatChannel.World, ChatChannel.Country, ChatChannel.Union, ChatChannel.Private };
    /// <summary>
    /// Only two entries here, so in cross-server mode only Tabs/0 and Tabs/1 get listeners.
    /// </summary>
    static readonly ChatChannel[] CrossChannels = { ChatChannel.Cross, ChatChannel.Union };

    ChatView_Msg m_kMsg;
    ChatView_Op m_kOp;
    ChatView_BlackList m_kBlackList;
    ChatView_JoinSociaty m_kJoinSociaty;

    ChatChannel m_CurChannel;
    UserData m_CurUser;

    protected override void Initialization()
    {
        base.Initialization();
        m_kMsg = GameUtils.GetChild<ChatView_Msg>(gameObject, "Msg", true);
        m_kOp = new ChatView_Op(GameUtils.GetChild(gameObject, "Op", true), this);
        m_kBlackList = new ChatView_BlackList(GameUtils.GetChild(gameObject, "BlackList", true));
        m_kJoinSociaty = new ChatView_JoinSociaty(GameUtils.GetChild(gameObject, "JoinSociaty", true), this);
        GameUtils.GetChild<AorButton>(gameObject, "CloseBtn", true).onClick.AddListener(() => CloseView(null));
        GameUtils.GetChild<AorButton>(gameObject, "Btn_BlackList", true).onClick.AddListener(ShowBlackList);

        // Chosen once at initialization; the same choice supplies the default channel when no
        // start arguments are given.
        ChatChannel[] channels = CrossBattleModel.Inst.IsInServer ? CrossChannels : NormalChannels;
        for (int i = 0; i < channels.Length; i++)
        {
            // Copied into a local so that each lambda captures its own channel rather than the
            // shared loop variable.
            ChatChannel channel = channels[i];
            GameUtils.GetChild<AorButton>(gameObject, "Tabs/" + i, true).onClick.AddListener(() => ShowChannel(channel, null, false));
        }

        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.ChatView_MsgUpdate, OnReceiveMsgUpdate);
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.ChatView_PrivateChat, OnReceivePrivateChat);
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.ChatView_RecordSucceed, OnReceiveRecordSucceed);
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.ChatView_RecordFail, OnReceiveRecordFail);
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.ChatView_Close, OnReceiveClose);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.OnTickOut, OnTickOut);

        object[] args = GetComponent<AorWindowBase>().StartArgs;
        // With no start arguments, the first tab's channel opens. Given only Private and no user,
        // ShowChannel falls back to the most recent partner.
        ChatChannel first = args != null && args.Length > 0 ? (ChatChannel)args[0] : channels[0];
        // The as cast yields null when the second argument is not UserData, which ShowChannel
        // treats the same as no partner.
        UserData user = args != null && args.Length > 1 ? args[1] as UserData : null;
        ShowChannel(first, user, true);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.ChatView_MsgUpdate, OnReceiveMsgUpdate);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.ChatView_PrivateChat, OnReceivePrivateChat);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.ChatView_RecordSucceed, OnReceiveRecordSucceed);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.ChatView_RecordFail, OnReceiveRecordFail);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.ChatView_Close, OnReceiveClose);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnTickOut, OnTickOut);
    }

    /// <summary>
    /// 切到频道；私聊没有指定对象时取最近聊天的玩家。没有联盟时联盟频道显示加入提示
    /// </summary>
    void ShowChannel(ChatChannel channel, UserData user, bool firstOpen)
    {
        if (channel == ChatChannel.Private && user == null)
        {
            // Can still be null when there is no recent partner; ShowMsg then records the open
            // time under an empty uid.
            user = ChatModel.Instance.GetNewestRecentlyChatUser();
        }
        m_CurChannel = channel;
        m_CurUser = user;
        m_kBlackList.Hide();
        // m_CurChannel is already Union at this point, so while the join prompt shows, incoming
        // messages are still filtered against the Union channel.
        if (channel == ChatChannel.Union && !SociatySystemModel.Inst.HasSociaty())
        {
            m_kMsg.Hide();
            m_kOp.Hide();
            m_kJoinSociaty.UpdateView();
            return;
        }
        m_kJoinSociaty.Hide();
        m_kOp.UpdateData(channel, user, firstOpen);
        ShowMsg();
    }

    void ShowMsg()
    {
        // Non-private channels have no partner, so the open time is saved under the channel with
        // an empty uid.
        string uid = m_CurUser == null ? "" : m_CurUser.Uid;
        m_kMsg.Show(m_CurChannel, m_CurUser);
        ChatModel.Instance.SaveChatLastOpenTime(TimeKit.GetNowUnixTime(), m_CurChannel, uid);
    }

    void ShowBlackList()
    {
        m_kMsg.Hide();
        m_kOp.Hide();
        m_kJoinSociaty.Hide();
        // The list is filled by the callback when the request answers. The current channel is
        // kept, so clicking a tab restores the chat views.
        ChatModel.Instance.SendGetBlackList(m_kBlackList.UpdateView);
    }

    /// <summary>
    /// 在当前频道发文字（私聊时发给 targetUid），发出后显示在列表里并清空输入
    /// </summary>
    public void SendTextChatData(string text, string targetUid)
    {
        // Sends on whatever channel is open, unlike SendAudioChatData, which takes its channel as
        // an argument.
        ChatModel.Instance.SendChatData(m_CurChannel, ChatMsgType.Text, text, targetUid, true, OnSendSucceed);
    }

    /// <summary>
    /// 录音上传成功后发语音
    /// </summary>
    public void SendAudioChatData(ChatChannel channel, string url, int time, string targetUid)
    {
        ChatModel.Instance.SendAuidoMsg(channel, targetUid, url, time, OnSendSucceed);
    }

    void OnSendSucceed(object data)
    {
        m_kMsg.AddChatData(data as ChatBaseData, true);
        // Rebuilds the input bar for the current channel and partner with firstOpen false.
        m_kOp.UpdateData(m_CurChannel, m_CurUser, false);
    }

    /// <summary>
    /// 私聊选中了另一个玩家
    /// </summary>
    public void UpdatePrivateChatPlayer(UserData role)
    {
        m_CurUser = role;
        ShowMsg();
    }

    /// <summary>
    /// 关闭聊天界面，关完后调用 callBack
    /// </summary>
    public void CloseView(CallBack callBack)
    {
        ChatModel.Instance.ClosePanel();
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.ChatView, callBack);
    }

    /// <summary>
    /// 新消息：属于当前频道（私聊为当前对象发来）的加到列表；没有参数时整个刷新
    /// </summary>
    void OnReceiveMsgUpdate(params object[] args)
    {
        // A call without a list, or with an argument of another type, refreshes the whole message
        // list.
        List<ChatBaseData> msgs = args.Length > 0 ? args[0] as List<ChatBaseData> : null;
        if (msgs == null)
        {
            ShowMsg();
            return;
        }
        for (int i = 0; i < msgs.Count; i++)
        {
            ChatBaseData msg = msgs[i];
            // Example: with Private open and partner A, a private message from B is skipped. When
            // no partner is set, every private message is skipped.
            if (msg.Channel == m_CurChannel && (m_CurChannel != ChatChannel.Private || (m_CurUser != null && msg.UserInfo.Uid == m_CurUser.Uid)))
            {
                m_kMsg.AddChatData(msg);
            }
        }
    }

    void OnReceivePrivateChat(params object[] args)
    {
        ShowChannel(ChatChannel.Private, args[0] as UserData, false);
    }

    void OnReceiveRecordSucceed(params object[] args)
    {
        // The arguments are expected in the order string, int, string; other types make the casts
        // throw.
        m_kOp.OnReceiveRecordSucceed((string)args[0], (int)args[1], (string)args[2]);
    }

    void OnReceiveRecordFail(params object[] args)
    {
        m_kOp.OnReceiveRecordFail();
    }

    void OnReceiveClose(params object[] args)
    {
        CloseView(null);
    }

    void OnTickOut(params object[] args)
    {
        // Runs on every OnTickOut, whether or not the join prompt is shown.
        m_kJoinSociaty.OnTimer();
    }
}
