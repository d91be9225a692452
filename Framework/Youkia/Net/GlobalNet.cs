/*
 * Routes server pushes by command name. Callbacks are kept in a dictionary with one delegate per
 * command, and receive calls that delegate or logs a warning when none is registered.
 */
using System.Collections.Generic;
using YoukiaCore;

/// <summary>
/// 服务器推送：按推送的命令名登记回调
/// </summary>
public static class GlobalNet
{
    static readonly Dictionary<string, CallBack<ErlKVMessage>> events = new Dictionary<string, CallBack<ErlKVMessage>>();

    public static void init()
    {
        events.Clear();
    }

    /// <param name="isCover">为 true 时替换该命令已登记的回调，否则与之并存</param>
    public static void addEvent(string cmd, CallBack<ErlKVMessage> callback, bool isCover = true)
    {
        CallBack<ErlKVMessage> old;
        if (!isCover && events.TryGetValue(cmd, out old))
        {
            // Combining delegates makes the callback already registered run first, followed by the
            // new one.
            callback = old + callback;
        }
        // With isCover true, or when nothing is registered yet, this replaces the entry.
        events[cmd] = callback;
    }

    public static void clear()
    {
        events.Clear();
    }

    /// <summary>
    /// 帧循环里收到一条推送
    /// </summary>
    public static void receive(ErlKVMessage msg)
    {
        CallBack<ErlKVMessage> callback;
        if (events.TryGetValue(msg.Cmd, out callback))
        {
            callback(msg);
        }
        else
        {
            // A push with no registered callback is logged and dropped.
            Log.Warning("push without listener: " + msg.Cmd);
        }
    }
}
