/*
 * Base for the network modules. getNet keeps one instance per module type in a static map until
 * Dispose empties it. Access sends a message through DataAccess on the factory's current
 * connection. Connection, login and debug state are shared through static flags.
 */
using System;
using System.Collections.Generic;
using YoukiaUnity.Resource;

/// <summary>
/// 各网络模块的基类：每个模块一个实例（getNet），请求经 DataAccess 发往当前连接
/// </summary>
public class GameNetBase : NetDef
{
    static readonly Dictionary<Type, GameNetBase> nets = new Dictionary<Type, GameNetBase>();

    /// <summary>已连上服务器</summary>
    public static bool isCounectEd;
    /// <summary>已登录</summary>
    public static bool isLogin;
    /// <summary>正在断线重连</summary>
    public static bool isReCounecting;
    /// <summary>服务器已认可账号</summary>
    public static bool isUidOk;
    /// <summary>调试：丢弃收到的消息</summary>
    public static bool isDropRecv;
    /// <summary>调试：不发出请求</summary>
    public static bool isDropSend;

    /// <summary>
    /// The first call for a type creates and stores an instance. Later calls return that same
    /// instance until Dispose runs.
    /// </summary>
    public static T getNet<T>() where T : GameNetBase, new()
    {
        GameNetBase net;
        if (!nets.TryGetValue(typeof(T), out net))
        {
            net = new T();
            nets.Add(typeof(T), net);
        }
        return (T)net;
    }

    public void Access(ErlKVMessage msg, ReceiveFun callback, SendType sendType = SendType.block)
    {
        // current is null when no connection is active, and it is passed on as it is.
        DataAccess.getInstance().access(ConnectManager.manager().factory.current, msg, callback, sendType);
    }

    /// <summary>
    /// 退出登录：丢掉各模块实例
    /// </summary>
    public static void Dispose()
    {
        // The next getNet call after this creates a fresh module. Among the flags, only isUidOk is
        // reset here.
        nets.Clear();
        isUidOk = false;
    }
}
