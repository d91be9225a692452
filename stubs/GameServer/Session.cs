// Stand-in for the game's server: one client connection, its logged-in account, its replies and pushes.
using System;
using System.IO;
using System.Net.Sockets;

public class Session
{
    readonly GameWorld world;
    readonly TcpClient client;
    readonly Stream stream;
    readonly int port;

    public Account Account;

    /// <summary>
    /// Whether the connection came to the cross-server war's address
    /// </summary>
    public bool InWar
    {
        get { return port == world.CrossPort; }
    }

    public Session(GameWorld world, TcpClient client)
    {
        this.world = world;
        this.client = client;
        stream = client.GetStream();
        port = ((System.Net.IPEndPoint)client.Client.LocalEndPoint).Port;
    }

    public void Run()
    {
        try
        {
            ErlKVMessage request;
            while ((request = ErlKVMessage.ReadFrame(stream)) != null)
            {
                ErlKVMessage reply;
                try
                {
                    reply = new ErlKVMessage(ErlKVMessage.REPLY_OK);
                    reply.addValue("msg", world.Handle(this, request));
                }
                catch (RefusedException e)
                {
                    reply = new ErlKVMessage(ErlKVMessage.REPLY_ERROR);
                    reply.addValue("msg", new ErlString(e.Message));
                }
                Console.WriteLine(request.getLogStr() + " -> " + reply.getLogStr());
                reply.Serial = request.Serial;
                Send(reply);
            }
        }
        catch (IOException)
        {
        }
        catch (ObjectDisposedException)
        {
        }
        client.Close();
    }

    /// <summary>
    /// A push: a message with no serial, named after what changed
    /// </summary>
    public void Push(string cmd, ErlType value)
    {
        ErlKVMessage push = new ErlKVMessage(cmd);
        push.addValue("msg", value);
        Send(push);
    }

    void Send(ErlKVMessage msg)
    {
        lock (stream)
        {
            ErlKVMessage.WriteFrame(stream, msg);
        }
    }
}

/// <summary>
/// A request that the server refuses; the message is the error code that the client shows
/// </summary>
public class RefusedException : Exception
{
    public RefusedException(string code) : base(code)
    {
    }
}
