using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Plays the game as a user of the launcher does: the server stand-in beside it, Main started as the launcher starts it,
    /// the launcher's commands (click PATH, input PATH TEXT, wait N), and the frames run until what is awaited shows.
    /// </summary>
    public static class Play
    {
        static int serverPort;

        /// <summary>
        /// Starts Main; the server stand-in listens on a free port (so that test runs side by side don't meet), and the
        /// local server list that the login page reads points at it
        /// </summary>
        public static void Start()
        {
            if (serverPort == 0)
            {
                Dictionary<string, string> settings = global::Program.ReadSettings(Path.Combine(AppContext.BaseDirectory, "gameserver.settings"));
                settings["port"] = "0";
                serverPort = ((IPEndPoint)global::Program.Start(settings).LocalEndpoint).Port;
            }
            if (Main.Inst != null)
            {
                // a second start: the window manager is let go (as logging out does) so that the new Main's one
                // listens to the new application's events
                ShowWindowManager.Instance.Dispose();
            }
            EngineLoop.Reset();
            YoukiaCore.TimerManager.Dispose();
            Launcher.Program.StartScene(typeof(Main));
            EngineLoop.Run(30);
            foreach (SDK_ServerListInfo server in LoginModel.Inst.ServerList)
            {
                server.port = serverPort;
            }
        }

        public static void Do(params string[] commands)
        {
            foreach (string command in commands)
            {
                Launcher.Program.Execute(command);
                EngineLoop.Run(5);
            }
        }

        /// <summary>
        /// Runs frames (with the server's replies arriving between them) until the node at the path is active
        /// </summary>
        public static GameObject Until(string path, int seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            GameObject go;
            while ((go = GameObject.Find(path)) == null || !go.activeInHierarchy)
            {
                Assert.True(DateTime.Now < end, "not shown: " + path);
                EngineLoop.Step();
                Thread.Sleep(5);
            }
            return go;
        }

        public static string Text(string path)
        {
            return Until(path).GetComponent<Text>().text;
        }
    }
}
