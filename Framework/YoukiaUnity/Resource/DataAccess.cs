/*
 * Matches requests to replies by serial number through one shared instance. access numbers a
 * message, keeps it waiting, raises net events and sends it. receive routes serial 0 to GlobalNet
 * as a push; otherwise it finds the waiting request, removes it and calls its callback with ok or
 * error. reaccess moves waiting requests to a new connection and resends them, and clear forgets
 * them all.
 */
using System.Collections.Generic;

namespace YoukiaUnity.Resource
{
    /// <summary>
    /// 请求与回复：给请求编序号，保存到回复为止，回复按序号交给请求的回调；断线重连后重发未回复的请求
    /// </summary>
    public class DataAccess
    {
        class Request
        {
            public Connect connect;
            public ErlKVMessage msg;
            public ReceiveFun fun;
            public NetDef.SendType sendType;
        }

        static DataAccess instance;

        readonly List<Request> waiting = new List<Request>();
        int serial;

        public static DataAccess getInstance()
        {
            if (instance == null)
            {
                instance = new DataAccess();
            }
            return instance;
        }

        public void access(Connect connect, ErlKVMessage msg, ReceiveFun fun, NetDef.SendType sendType)
        {
            // Pre-increment makes the first serial 1, so 0 stays free for pushes from the server.
            msg.Serial = ++serial;
            waiting.Add(new Request { connect = connect, msg = msg, fun = fun, sendType = sendType });
            YoukiaCore.YKEvent netEvent = ConnectManager.manager().NetEvent;
            if (sendType == NetDef.SendType.block)
            {
                netEvent.DispatchEvent(eYKNetEvent.ReqMsg, msg);
            }
            netEvent.DispatchEvent(eYKNetEvent.Access, msg);
            // The request stays waiting even if it is not sent here; with a null connect, reaccess
            // later sends it on the new connection.
            if (connect != null && !GameNetBase.isDropSend)
            {
                connect.send(msg);
            }
        }

        /// <summary>
        /// 帧循环里收到一条消息：回复交给请求的回调，推送交给 GlobalNet
        /// </summary>
        public void receive(Connect connect, ErlKVMessage msg)
        {
            if (GameNetBase.isDropRecv)
            {
                return;
            }
            if (msg.Serial == 0)
            {
                GlobalNet.receive(msg);
                return;
            }
            // A reply whose request was already answered or cleared is dropped.
            Request req = waiting.Find(r => r.msg.Serial == msg.Serial);
            if (req == null)
            {
                return;
            }
            waiting.Remove(req);
            YoukiaCore.YKEvent netEvent = ConnectManager.manager().NetEvent;
            if (req.sendType == NetDef.SendType.block)
            {
                netEvent.DispatchEvent(eYKNetEvent.SucceedMsg, msg);
            }
            // Any command other than REPLY_OK counts as an error for the callback.
            NetDef.ReceiveFunState state = msg.Cmd == ErlKVMessage.REPLY_OK ? NetDef.ReceiveFunState.ok : NetDef.ReceiveFunState.TIP_WORDS_ERROR;
            if (req.fun != null)
            {
                req.fun(connect, msg, state);
            }
            if (state != NetDef.ReceiveFunState.ok && msg.IsErrorTips)
            {
                ErlType code = msg.getValue("msg");
                // The error text is read from the reply's msg value; without one, an empty string
                // is sent.
                netEvent.DispatchEvent(eYKNetEvent.ReceiveMsgError, code == null ? "" : code.getValueString());
            }
        }

        /// <summary>
        /// 在新连接上重发未回复的请求，再在网络事件与全局事件上派发 ReConnected
        /// </summary>
        public void reaccess(Connect connect)
        {
            foreach (Request req in waiting.ToArray())
            {
                // Requests already on this connection are not sent again.
                if (req.connect != connect)
                {
                    req.connect = connect;
                    connect.send(req.msg);
                }
            }
            ConnectManager.manager().NetEvent.DispatchEvent(eYKNetEvent.ReConnected);
            YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eYKNetEvent.ReConnected);
        }

        public void clear()
        {
            waiting.Clear();
        }
    }
}
