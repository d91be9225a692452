/*
 * Sends chat requests to the server and registers handlers for chat messages the server pushes.
 * Each request method stores the caller's callback in its own field, then calls Access with a
 * named handler and the block send type. Each handler returns early unless the state is ok, feeds
 * array replies into ChatModel.Instance, and then calls the stored callback. The two Listner
 * methods instead register closures with GlobalNet.addEvent, and they must be called for pushed
 * chat data to reach ChatModel.
 */
using Youkia;
using UnityEngine;

public class ChatNet : GameNetBase
{


    /// <summary>
    /// m_callBack0 is overwritten on every call, so when a reply arrives the handler runs whichever
    /// callback was stored last.
    /// </summary>
    public void SendGetChatInfo(YoukiaCore.CallBack back)
    {
        ErlKVMessage sendMessage = new ErlKVMessage("/game/chat/get_chat_info");
        m_callBack0 = back;
        Access(sendMessage, new ReceiveFun(this.OnReceiveAllChatInfo), NetDef.SendType.block);
    }
    private YoukiaCore.CallBack m_callBack0 = null;
    private void OnReceiveAllChatInfo(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        if (state != NetDef.ReceiveFunState.ok)
            return;
        ErlKVMessage message = obj as ErlKVMessage;

        GameUtils.PrintCmdInfo(message);

        if (message != null)
        {
            if (message.getValue("msg") is ErlArray)
            {
                ErlArray args = message.getValue("msg") as ErlArray;
                // The model is updated before the callback fires, so the callback can read the new
                // chat state.
                ChatModel.Instance.OnReceiveAllChatInfo(args);
                if (m_callBack0 != null)
                {
                    m_callBack0();
                }
            }
        }
    }
    #region 聊天发送
    /// <summary>
    /// Channel, text and uid are sent together. The reply only needs to be a key-value message for
    /// m_callBack1 to run, and its contents are ignored.
    /// </summary>
    public void SendChatInfo(int chatChannel, string content, string uid, YoukiaCore.CallBack back)
    {
        ErlKVMessage sendMessage = new ErlKVMessage("/game/chat");
        sendMessage.addValue("channel", new ErlInt(chatChannel));
        sendMessage.addValue("str", new ErlString(content));
        sendMessage.addValue("uid", new ErlString(uid));
        m_callBack1 = back;
        Access(sendMessage, new ReceiveFun(this.OnReceiveSendChatInfo), NetDef.SendType.block);
    }
    private YoukiaCore.CallBack m_callBack1 = null;
    private void OnReceiveSendChatInfo(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        if (state != NetDef.ReceiveFunState.ok)
            return;
        ErlKVMessage message = obj as ErlKVMessage;
        if (message != null)
        {
            if (m_callBack1 != null)
            {
                m_callBack1();
            }
        }
    }
    #endregion


    #region /chat_alone 才开始登陆完成后，监听这个
    //已经开始登陆完成后，监听这个
    //{是否限制聊天 0不成限制 1限制}
    public void ChatLimitListner()
    {
        // A pushed chat_alone message whose msg is not an ErlByte is ignored without notice.
        GlobalNet.addEvent("chat_alone", new YoukiaCore.CallBack<ErlKVMessage>((ErlKVMessage msg) =>
        {
            ErlByte results = msg.getValue("msg") as ErlByte;
            if (results == null)
                return;
            ChatModel.Instance.OnReceiveChatLimit(results);
        }));

    }

    #endregion


    #region /game/chat 聊天列表
    /// <summary>
    /// Pushed chat messages are logged first, then passed to ChatModel only when msg is an array.
    /// </summary>
    public void ChatInfoListner()
    {
        GlobalNet.addEvent("chat", new YoukiaCore.CallBack<ErlKVMessage>((ErlKVMessage msg) =>
       {
           GameUtils.PrintCmdInfo(msg);
           ErlArray args = msg.getValue("msg") as ErlArray;
           if (args == null)
               return;
           ChatModel.Instance.OnReceiveOthersChatData(args);

       }));
    }

    #endregion

    #region 黑名单
    /// <summary>
    /// 获取黑名单
    /// </summary>
    /// <param name="back"></param>
    public void SendGetBlackList(YoukiaCore.CallBack back)
    {
        // As with the chat info fetch, the blacklist array goes to ChatModel before m_callBack2
        // runs, and a reply without an array skips both.
        ErlKVMessage sendMessage = new ErlKVMessage("/game/chat/get_chat_blanck");
        m_callBack2 = back;
        Access(sendMessage, new ReceiveFun(this.OnReceiveGetBlackList), NetDef.SendType.block);
    }
    private YoukiaCore.CallBack m_callBack2 = null;
    private void OnReceiveGetBlackList(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        if (state != NetDef.ReceiveFunState.ok)
            return;
        ErlKVMessage message = obj as ErlKVMessage;
        GameUtils.PrintCmdInfo(message);
        if (message != null)
        {
            if (message.getValue("msg") is ErlArray)
            {
                ErlArray args = message.getValue("msg") as ErlArray;
                ChatModel.Instance.OnReceiveBlackList(args);
                if (m_callBack2 != null)
                {
                    m_callBack2();
                }
            }
        }
    }


    /// <summary>
    /// 加入黑名单
    /// </summary>
    /// <param name="back"></param>
    public void SendBlackList_Add(string roleUid, YoukiaCore.CallBack back)
    {
        // Add and remove each keep their own callback field, so a pending add and a pending remove
        // do not overwrite each other. Neither handler reads the reply body.
        ErlKVMessage sendMessage = new ErlKVMessage("/game/chat/add_chat_blanck");
        sendMessage.addValue("uid", new ErlString(roleUid));
        m_callBack3 = back;
        Access(sendMessage, new ReceiveFun(this.OnReceiveBlackList_Add), NetDef.SendType.block);
    }
    private YoukiaCore.CallBack m_callBack3 = null;
    private void OnReceiveBlackList_Add(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        if (state != NetDef.ReceiveFunState.ok)
            return;
        ErlKVMessage message = obj as ErlKVMessage;
        if (message != null)
        {
            if (m_callBack3 != null)
            {
                m_callBack3();
            }
        }
    }

    /// <summary>
    /// Sends the uid to delete_chat_blanck, and its handler never touches ChatModel.
    /// </summary>
    public void SendBlackList_Remove(string roleUid, YoukiaCore.CallBack back)
    {
        ErlKVMessage sendMessage = new ErlKVMessage("/game/chat/delete_chat_blanck");
        sendMessage.addValue("uid", new ErlString(roleUid));
        m_callBack4 = back;
        Access(sendMessage, new ReceiveFun(this.OnReceiveBlackList_Remove), NetDef.SendType.block);
    }
    private YoukiaCore.CallBack m_callBack4 = null;
    private void OnReceiveBlackList_Remove(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        if (state != NetDef.ReceiveFunState.ok)
            return;
        ErlKVMessage message = obj as ErlKVMessage;
        if (message != null)
        {
            if (m_callBack4 != null)
            {
                m_callBack4();
            }
        }
    }


    #endregion

}
