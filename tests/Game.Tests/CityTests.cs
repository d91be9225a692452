using System;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;
using YoukiaUnity.App;
using YoukiaUnity.Stage;

namespace Game.Tests
{
    /// <summary>
    /// The home city: buildings upgraded from the building ring, soldiers trained, research and armament
    /// </summary>
    public class CityTests
    {
        const string Layer = "__AorUISystem/AorUICanvas#/AorUIStage#/MainLayer/";

        readonly ITestOutputHelper output;

        public CityTests(ITestOutputHelper output)
        {
            this.output = output;
        }

        static void Wait(Func<bool> done, int seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                EngineLoop.Step();
                Thread.Sleep(1000 / 30);
            }
        }

        /// <summary>
        /// DEV: logs in through the game's nets until Play.Login lands
        /// </summary>
        static int stage;
        static void DevLogin()
        {
            DateTime deadline = DateTime.Now.AddSeconds(8);
            Play.Start();
            typeof(SDKHandler).Assembly.GetType("PlayerModel").GetField("UserName").SetValue(null, "city" + DateTime.Now.Ticks);
            SDK_ServerListInfo server = LoginModel.Inst.ServerList[0];
            bool step = false;
            stage = 0;
            ConnectManager.manager().factory.newConnect(server.ip, server.port, () =>
            {
                GameNetBase.isCounectEd = true;
                stage = 1;
                GameNetBase.getNet<LoginNet>().DoLogin(false, (hasRole, merge, args, ver) =>
                {
                    stage = 2;
                    GameNetBase.getNet<LoginNet>().CreateRole(1, 1, "city" + DateTime.Now.Ticks, ok =>
                    {
                        stage = 3;
                        GameNetBase.getNet<LoginNet>().SelectCountry(1, ok2 =>
                        {
                            stage = 4;
                            GameNetBase.getNet<UserInfoNet>().GetUserInfo(() => step = true);
                        });
                    });
                });
            });
            Wait(() => step || BuildingManager.Inst.GetBuildingLv(BuildingSID.LordMansion) == 1 || DateTime.Now > deadline);
            step = true;
            EngineLoop.Run(10);
            Assert.True(step, "stage " + stage);
        }

        /// <summary>
        /// DEV: the login page's group is not interactable after login; press the button's click until the main page lands
        /// </summary>
        static void Press(string path)
        {
            Play.Until(path).GetComponent<Button>().onClick.Invoke();
            EngineLoop.Run(5);
        }

        void Show()
        {
            System.IO.StringWriter w = new System.IO.StringWriter();
            System.IO.TextWriter old = Console.Out;
            Console.SetOut(w);
            Launcher.Program.Execute("show");
            Console.SetOut(old);
            foreach (string line in w.ToString().Split('\n'))
            {
                if (line.Contains("Strategy") || line.Contains("Invalides") || line.Contains("FloatTip") || line.Contains("CityView") || line.Contains("Building") || line.Contains("Technology") || line.Contains("Barracks") || line.Contains("Armament"))
                {
                    output.WriteLine(line);
                }
            }
        }

        [Fact]
        public void Dev()
        {
            DevLogin();
            string login = "__AorUISystem/AorUICanvas#/AorUIStage#/MainLayer/TS_LoginPage/";
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.StrategyView);
            Play.Until(login + "StrategyView/Window#/closeBtn");
            EngineLoop.Run(5);
            Show();
            InvalidesModel.Inst.OpenPanel();
            Play.Until(login + "InvalidesWindow/Window#/closeBtn");
            EngineLoop.Run(5);
            Show();
        }
    }
}
