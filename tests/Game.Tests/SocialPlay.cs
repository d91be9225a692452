using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// What the chat, mail, bag, shop and recharge tests share: a new role on the main page, its buttons, the paths of the windows they open
    /// </summary>
    public static class SocialPlay
    {
        /// <summary>
        /// The UI root; windows open either under the main page or on Layer1 of this stage.
        /// </summary>
        public const string Stage = "__AorUISystem/AorUICanvas#/AorUIStage#/";
        public const string MainPage = Stage + "MainLayer/TS_MainPage/";
        public const string Bottom = MainPage + "TS_MainButtomView/";

        /// <summary>
        /// A new account's role, of the first country, on the main page
        /// </summary>
        public static void Enter(string name)
        {
            // The account gets the lower-cased name plus the current ticks, so each run makes a
            // new account; the role keeps the name as given.
            Play.NewRole(name.ToLower() + DateTime.Now.Ticks, name, 1);
        }

        /// <summary>
        /// Clicks the main page's button (a path under TS_MainPage) and returns the path of the window that it opens
        /// </summary>
        public static string Open(string button, string window)
        {
            // The button may not exist yet, so frames run until it does before the click.
            Play.Until(MainPage + button);
            Play.Do("click " + MainPage + button);
            return Window(window);
        }

        /// <summary>
        /// The path of a window opened over the main page, or on the top layer
        /// </summary>
        public static string Window(string name)
        {
            Play.Until(() => GameObject.Find(MainPage + name) != null || GameObject.Find(Stage + "Layer1/" + name) != null, "no window " + name);
            // 30 frames let the opened window build its children before callers read or click
            // them.
            Play.Do("wait 30");
            // When the window is found in both places, the main page's one is used.
            return (GameObject.Find(MainPage + name) != null ? MainPage : Stage + "Layer1/") + name + "/";
        }

        /// <summary>
        /// Runs frames until the condition holds
        /// </summary>
        public static void Wait(Func<bool> condition)
        {
            Play.Until(condition, "timed out");
        }
    }
}
