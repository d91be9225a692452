// Stand-in for the game's server: listens where its settings say, reads the client's messages with the client's wire encoding, answers them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public static class Program
{
    public static int Main(string[] args)
    {
        string path = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "gameserver.settings");
        TcpListener listener = Start(ReadSettings(path));
        Console.WriteLine("game server stand-in listening on " + listener.LocalEndpoint);
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    /// <summary>
    /// Listens where the settings say and answers every connection on its own thread
    /// </summary>
    public static TcpListener Start(Dictionary<string, string> settings)
    {
        GameWorld world = new GameWorld(settings);
        TcpListener listener = Serve(world, settings["port"]);
        // the cross-server war's server: the same world at a second address (get_battle_server points the client there)
        world.CrossPort = ((IPEndPoint)Serve(world, settings["crossPort"]).LocalEndpoint).Port;
        return listener;
    }

    static TcpListener Serve(GameWorld world, string port)
    {
        TcpListener listener = new TcpListener(IPAddress.Parse(world.Ip), int.Parse(port));
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                Session session = new Session(world, listener.AcceptTcpClient());
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    public static Dictionary<string, string> ReadSettings(string path)
    {
        Dictionary<string, string> settings = new Dictionary<string, string>();
        foreach (string line in File.ReadAllLines(path))
        {
            int eq = line.IndexOf('=');
            if (line.StartsWith("#") || eq < 0)
            {
                continue;
            }
            settings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
        }
        return settings;
    }
}
