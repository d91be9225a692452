using System;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// What the chat, mail, bag, shop and recharge tests share: a player who logs in with a new role, and the paths of their windows
    /// </summary>
    public static class SocialPlay
    {
        public const string Stage = "__AorUISystem/AorUICanvas#/AorUIStage#/";
        const string Main = Stage + "MainLayer/";

        static readonly Def.eWindowType[] windows =
        {
            Def.eWindowType.ChatView, Def.eWindowType.ReadMailWindow, Def.eWindowType.MailView, Def.eWindowType.GetAwardWindow, Def.eWindowType.PopIconWindow,
            Def.eWindowType.ShopView, Def.eWindowType.BagWindow, Def.eWindowType.MonthCardView,
        };

        static string entered;

        /// <summary>
        /// Logs in as a new user, names the role, picks the first country and waits for the role's data (chat, storage, cash ...);
        /// while that role is still in the game, it plays on, its windows closed
        /// </summary>
        public static void Enter(string name)
        {
            if (entered != null && GameObject.Find(Main + entered) != null)
            {
                ChatModel.Instance.ClosePanel();
                foreach (Def.eWindowType window in windows)
                {
                    ShowWindowManager.Instance.CloseUI(window);
                }
                Play.Do("wait 10");
                return;
            }
            Play.Start();
            string user = name.ToLower() + DateTime.Now.Ticks;
            Play.Do("input " + Main + "TS_LoginPage/InputID " + user, "click " + Main + "TS_LoginPage/LoginnButton", "wait 30");
            Play.Until(Main + "RoleSelectPage/Bottom/Btn_Sure");
            Play.Do("input " + Main + "RoleSelectPage/Bottom/InputField " + name, "click " + Main + "RoleSelectPage/Bottom/Btn_Sure", "wait 30");
            Play.Until(Main + "RoleCreatePage/okBtn");
            Play.Do("click " + Main + "RoleCreatePage/Country1", "click " + Main + "RoleCreatePage/okBtn", "wait 30");
            // Until the main page opens after the role's data, the data the pages read and the listeners are fetched here as PlayerNetController does
            bool done = false;
            GameNetBase.getNet<UserInfoNet>().GetUserExtraInfo(() => GameNetBase.getNet<UserInfoNet>().GetUserAfterExtraInfo(() => done = true));
            Wait(() => done);
            GameNetBase.getNet<ChatNet>().ChatInfoListner();
            GameNetBase.getNet<MailNet>().RegisterMailBroadcast();
            FunctionModel.Instance.Init();
            entered = "RoleCreatePage";
        }

        /// <summary>
        /// The path of a window opened over the current page, or on the top layer
        /// </summary>
        public static string Window(string name)
        {
            Play.Do("wait 30");
            GameObject top = GameObject.Find(Stage + "Layer1/" + name);
            if (top != null && top.activeInHierarchy)
            {
                return Stage + "Layer1/" + name + "/";
            }
            Transform main = GameObject.Find(Stage + "MainLayer").transform;
            for (int i = main.childCount - 1; i >= 0; i--)
            {
                Transform window = main.GetChild(i).Find(name);
                if (window != null && window.gameObject.activeInHierarchy)
                {
                    return Main + main.GetChild(i).name + "/" + name + "/";
                }
            }
            Assert.Fail("no window " + name);
            return null;
        }

        /// <summary>
        /// Runs frames until the condition holds
        /// </summary>
        public static void Wait(Func<bool> condition, int seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                EngineLoop.Step();
                Thread.Sleep(5);
            }
        }
    }
}
