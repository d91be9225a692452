using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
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
        /// The server stand-in's settings (what a new role starts with ...)
        /// </summary>
        public static readonly Dictionary<string, string> Settings = global::Program.ReadSettings(Path.Combine(AppContext.BaseDirectory, "gameserver.settings"));
        static readonly StringWriter log = new StringWriter();
        static readonly TextWriter output = TextWriter.Synchronized(log);

        /// <summary>
        /// Starts Main, or logs the last test's player out; the server stand-in listens on a free port (so that test runs side by side don't meet), and the
        /// local server list that the login page reads points at it
        /// </summary>
        public static void Start()
        {
            if (serverPort == 0)
            {
                Console.SetOut(output);
                Console.SetError(output);
                // Port 0 lets the system pick a free port; the real one is read back from the
                // listener's LocalEndpoint.
                Settings["port"] = "0";
                Settings["crossPort"] = "0";
                serverPort = ((IPEndPoint)global::Program.Start(Settings).LocalEndpoint).Port;
            }
            lock (output)
            {
                // Cleared on each start so that Errors reports only what this test logged.
                log.GetStringBuilder().Clear();
            }
            // Main is already there when an earlier test in this process started the scene.
            if (GameObject.Find("Main") != null)
            {
                // the last test's player logs out, as switching the account does
                Main.Inst.ReleaseGame();
            }
            else
            {
                EngineLoop.Reset();
                Launcher.Program.StartScene(typeof(Main));
            }
            Until("TS_LoginPage/LoginnButton");
            foreach (SDK_ServerListInfo server in LoginModel.Inst.ServerList)
            {
                server.port = serverPort;
            }
        }

        /// <summary>
        /// Each command gets 5 frames to take effect before the next one runs.
        /// </summary>
        public static void Do(params string[] commands)
        {
            foreach (string command in commands)
            {
                Launcher.Program.Execute(command);
                EngineLoop.Run(5);
            }
        }

        /// <summary>
        /// Runs frames (with the server's replies arriving between them) until the node at the path is active, and a few more for it to start
        /// </summary>
        public static GameObject Until(string path, int seconds = 10)
        {
            GameObject go = null;
            Until(() => (go = Launcher.Program.Node(path)) != null && go.activeInHierarchy, "not shown: " + path, seconds);
            return go;
        }

        public static void Until(Func<bool> done, string what, int seconds = 10)
        {
            // The deadline uses wall-clock time. A wait that runs out fails with the errors logged
            // so far.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(DateTime.Now < end, what + "\n" + Errors());
                EngineLoop.Step();
                // Gives the server's threads time to reply between frames.
                Thread.Sleep(5);
            }
            EngineLoop.Run(5);
        }

        /// <summary>
        /// A new account: logs in, names a role, picks a country and reaches the main page
        /// </summary>
        public static void NewRole(string account, string name, int country = 2)
        {
            Start();
            Do("input TS_LoginPage/InputID " + account, "click TS_LoginPage/LoginnButton");
            Until("RoleSelectPage/Bottom/InputField");
            Do("input RoleSelectPage/Bottom/InputField " + name, "click RoleSelectPage/Bottom/Btn_Sure");
            // the page recommends a country once the server's country awards arrive
            Until(() => GameObject.Find("RoleCreatePage/Country1/Content") != null || GameObject.Find("RoleCreatePage/Country2/Content") != null || GameObject.Find("RoleCreatePage/Country3/Content") != null, "no country recommended");
            Do("click RoleCreatePage/Country" + country, "click RoleCreatePage/okBtn");
            Until("TS_MainPage/UpMoveNode/RoleView/head/lv");
            // the main page shows under the loading screen until it closes; the game shows no award window while it is up
            Until(() => GameObject.Find("LoadingWindow") == null, "the loading screen stays");
        }

        /// <summary>
        /// The errors that the game and the server logged since this test's start
        /// </summary>
        public static string Errors()
        {
            StringBuilder errors = new StringBuilder();
            string text;
            lock (output)
            {
                text = log.ToString();
            }
            foreach (string line in text.Split('\n'))
            {
                // && binds tighter than ||, so the "   at System." exclusion applies only to stack
                // lines, not to the Error, Exception or "-> error" lines.
                if (line.StartsWith("Error") || line.StartsWith("Exception") || line.StartsWith("   at ") && !line.StartsWith("   at System.") || line.Contains("-> error"))
                {
                    errors.AppendLine(line);
                }
            }
            return errors.ToString();
        }

        /// <summary>
        /// Runs frames until a floating tip (PopViewManager.ShowFloatView, under FloatTipWindow) shows the text
        /// </summary>
        public static void UntilFloat(string text)
        {
            Until(() => Array.Exists(UnityEngine.Object.FindObjectsOfType<Text>(), t => t.text == text && t.gameObject.activeInHierarchy && Under(t.transform, "FloatTipWindow")), "no floating tip: " + text);
        }

        static bool Under(Transform t, string name)
        {
            // Walks up the parents; the root's null parent ends the walk with false.
            return t != null && (t.name == name || Under(t.parent, name));
        }

        public static string Text(string path)
        {
            return Until(path).GetComponent<Text>().text;
        }
    }
}
