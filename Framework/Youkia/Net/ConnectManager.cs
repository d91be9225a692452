/*
 * Runs network work on the main thread for the lazily created singleton. init creates a persistent
 * GameObject whose ConnectUpdater calls update once per frame. post can be called from any thread
 * and adds actions to a locked list. update takes those actions in the order they were posted,
 * runs them, and then sends an echo on the current connection every ECHO_TIME seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.Resource;

/// <summary>
/// 网络管理：连接工厂、网络事件，在帧循环里派发收线程交来的消息并发送心跳
/// </summary>
public class ConnectManager
{
    /// <summary>心跳间隔（秒）</summary>
    public const float ECHO_TIME = 10f;

    static ConnectManager instance;

    public ConnectFactory factory = new ConnectFactory();
    public YKEvent NetEvent = new YKEvent();

    /// <summary>
    /// This queue is shared between background threads and the frame loop, and is only accessed
    /// under its own lock.
    /// </summary>
    readonly List<Action> posted = new List<Action>();
    float lastEcho;

    public static ConnectManager manager()
    {
        if (instance == null)
        {
            instance = new ConnectManager();
        }
        return instance;
    }

    public void init()
    {
        GameObject go = new GameObject("ConnectManager");
        go.AddComponent<ConnectUpdater>();
        UnityEngine.Object.DontDestroyOnLoad(go);
    }

    /// <summary>
    /// 交给帧循环执行（任意线程可调）
    /// </summary>
    public void post(Action action)
    {
        lock (posted)
        {
            posted.Add(action);
        }
    }

    public void update()
    {
        Action[] actions;
        lock (posted)
        {
            // Taking a snapshot and clearing under the lock means the actions run outside the
            // lock. Anything an action posts is kept for the next frame.
            actions = posted.ToArray();
            posted.Clear();
        }
        foreach (Action a in actions)
        {
            a();
        }

        Connect c = factory.current;
        // lastEcho starts at 0, so the first echo goes out once ten seconds have passed since
        // startup. No echo is sent while there is no active connection.
        if (c != null && Time.realtimeSinceStartup - lastEcho >= ECHO_TIME)
        {
            lastEcho = Time.realtimeSinceStartup;
            DataAccess.getInstance().access(c, new ErlKVMessage("echo"), (conn, obj, state) =>
            {
                ErlKVMessage m = obj as ErlKVMessage;
                if (state == NetDef.ReceiveFunState.ok)
                {
                    // The echo reply's "msg" must parse as a long; otherwise long.Parse throws
                    // inside this callback.
                    NetEvent.DispatchEvent(eYKNetEvent.UpdatePingValue, long.Parse(m.getValue("msg").getValueString()));
                }
            }, NetDef.SendType.nonblock);
        }
    }
}

public class ConnectUpdater : MonoBehaviour
{
    void Update()
    {
        ConnectManager.manager().update();
    }
}
