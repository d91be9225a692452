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
        Dictionary<string, string> settings = ReadSettings(path);
        GameWorld world = new GameWorld(settings);
        TcpListener listener = new TcpListener(IPAddress.Parse(settings["ip"]), int.Parse(settings["port"]));
        listener.Start();
        Console.WriteLine("game server stand-in listening on " + listener.LocalEndpoint);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            Session session = new Session(world, client);
            new Thread(session.Run) { IsBackground = true }.Start();
        }
    }

    static Dictionary<string, string> ReadSettings(string path)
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
