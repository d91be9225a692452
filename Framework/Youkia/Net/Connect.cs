/*
 * Keeps TCP connections to the server. ErlConnect connects in the background. Its connect result,
 * each frame read by its own receive thread, and its final close-and-remove step are all posted to
 * ConnectManager, so they run on the frame loop. ConnectFactory keeps a connection only after it
 * opens successfully, and it gives out the first active one for sending.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using YoukiaCore;
using YoukiaUnity.Resource;

/// <summary>
/// 连上之后的回调
/// </summary>
public delegate void CallBackHandle();

/// <summary>
/// 到服务器的一条连接
/// </summary>
public abstract class Connect
{
    public string ip;
    public int port;

    public abstract bool isActive { get; }

    public abstract void send(ErlKVMessage msg);

    public abstract void close();
}

/// <summary>
/// TCP 连接：收线程读出的消息交给 ConnectManager，在帧循环里派发
/// </summary>
public class ErlConnect : Connect
{
    TcpClient client;
    NetworkStream stream;
    volatile bool closed;

    public override bool isActive
    {
        get { return !closed && stream != null; }
    }

    public ErlConnect(string ip, int port)
    {
        this.ip = ip;
        this.port = port;
    }

    /// <summary>
    /// 在后台连接；结果在帧循环里回调
    /// </summary>
    public void open(CallBack<bool> onOpen)
    {
        client = new TcpClient();
        client.NoDelay = true;
        client.ConnectAsync(ip, port).ContinueWith(t =>
        {
            // If close ran before the connect finished, the connection counts as failed even when
            // the socket did connect.
            bool ok = !t.IsFaulted && !t.IsCanceled && !closed;
            if (ok)
            {
                stream = client.GetStream();
                // Because this is a background thread, a connection that is still reading does not
                // keep the process alive.
                new Thread(receiveLoop) { IsBackground = true, Name = "ErlConnect " + ip + ":" + port }.Start();
            }
            else
            {
                Log.Error("connect " + ip + ":" + port + " failed: " + (t.Exception == null ? "closed" : t.Exception.GetBaseException().Message));
            }
            // The continuation runs on a thread-pool thread, so onOpen is queued for the frame
            // loop and not called here.
            ConnectManager.manager().post(() => onOpen(ok));
        });
    }

    void receiveLoop()
    {
        try
        {
            ErlKVMessage msg;
            while ((msg = ErlKVMessage.ReadFrame(stream)) != null)
            {
                // The message is copied into a local inside the loop so that each posted lambda
                // captures its own message. Capturing msg would hand every lambda the variable
                // that the next read overwrites.
                ErlKVMessage m = msg;
                ConnectManager.manager().post(() => DataAccess.getInstance().receive(this, m));
            }
        }
        catch (Exception e)
        {
            // close() sets closed before closing the client, so a read that fails because the
            // connection was closed locally is not logged as lost.
            if (!closed)
            {
                Log.Warning("connect " + ip + ":" + port + " lost: " + e.Message);
            }
        }
        // This runs whether the loop ended because the stream ended or because a read or decode
        // threw. Removal from the list is posted so that connectArray is only changed on the frame
        // loop.
        ConnectManager.manager().post(() =>
        {
            close();
            ConnectManager.manager().factory.connectArray.Remove(this);
        });
    }

    public override void send(ErlKVMessage msg)
    {
        if (!isActive)
        {
            return;
        }
        try
        {
            // Locking the stream keeps one frame's length and body together if send is called from
            // more than one thread.
            lock (stream)
            {
                ErlKVMessage.WriteFrame(stream, msg);
            }
        }
        catch (Exception e)
        {
            Log.Warning("send " + msg.Cmd + " failed: " + e.Message);
            // A failed write closes the client, which also makes the receive loop's reads stop and
            // queues the removal of this connection.
            close();
        }
    }

    public override void close()
    {
        closed = true;
        if (client != null)
        {
            client.Close();
        }
    }
}

/// <summary>
/// 建立与关闭连接
/// </summary>
public class ConnectFactory
{
    public List<Connect> connectArray = new List<Connect>();

    public void newConnect(string ip, int port, CallBackHandle callback)
    {
        ErlConnect connect = new ErlConnect(ip, port);
        // On failure the connection is dropped: it is not added to connectArray and callback is
        // not called.
        connect.open(ok =>
        {
            if (!ok)
            {
                return;
            }
            connectArray.Add(connect);
            if (callback != null)
            {
                callback();
            }
        });
    }

    public void closeAllConnects()
    {
        foreach (Connect c in connectArray)
        {
            c.close();
        }
        connectArray.Clear();
    }

    /// <summary>
    /// 发送用的连接，没有时为 null
    /// </summary>
    public Connect current
    {
        // Returns the first connection in the list that is still active, or null when there is
        // none.
        get { return connectArray.Find(c => c.isActive); }
    }
}
