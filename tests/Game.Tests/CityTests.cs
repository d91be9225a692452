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
        static bool loggedIn;

        static void DevLogin()
        {
            if (loggedIn && GameObject.Find("__AorUISystem/AorUICanvas#/AorUIStage#/MainLayer/TS_LoginPage") != null)
            {
                return;
            }
            loggedIn = true;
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

        static string Page
        {
            get { return "__AorUISystem/AorUICanvas#/AorUIStage#/MainLayer/TS_LoginPage/"; }
        }

        /// <summary>
        /// Waits until the window's node shows and the window has started (its buttons listen from its first frame on)
        /// </summary>
        static void Opened(string path)
        {
            Play.Until(Page + path);
            Play.Do("wait 2");
        }

        static bool Shows(string text)
        {
            foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
            {
                if (t.gameObject.activeInHierarchy && t.text == text)
                {
                    return true;
                }
            }
            return false;
        }

        [Fact]
        public void BuildingUpgradedShowsItsNewLevelWhenItsQueueEnds()
        {
            DevLogin();
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.BuildingUpgradeView, 10001L);
            Opened("BuildingUpgradeView/BtnS/UpgradeBtn");
            Assert.Equal(Lang.get("BuildingUpgrade_LV") + 1, Play.Text(Page + "BuildingUpgradeView/TopPanel/Description/LV/Writing"));
            Play.Do("click " + Page + "BuildingUpgradeView/BtnS/UpgradeBtn");
            Wait(() => BuildingManager.Inst.GetBuildingLv(BuildingSID.LordMansion) == 2);
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.BuildingUpgradeView, 10001L);
            Opened("BuildingUpgradeView/BtnS/UpgradeBtn");
            Assert.Equal(Lang.get("BuildingUpgrade_LV") + 2, Play.Text(Page + "BuildingUpgradeView/TopPanel/Description/LV/Writing"));
            Play.Do("click " + Page + "BuildingUpgradeView/CloseBtn");
        }

        [Fact]
        public void SoldiersTrainedInTheBarracksAreCountedAfter()
        {
            DevLogin();
            BarracksModel.Inst.OpenPanel();
            Opened("BarracksWindow/Window#/Before/rightBtn");
            Play.Do("input " + Page + "BarracksWindow/Window#/Before/chooseCount/InputField 3", "click " + Page + "BarracksWindow/Window#/Before/rightBtn");
            Assert.Equal(Lang.get("Barrack_RecruitingTip", 3), Play.Text(Page + "BarracksWindow/Window#/After/Tip"));
            int idle = BarracksModel.Inst.Data.IdleSoldierCount;
            Play.Until(Page + "BarracksWindow/Window#/Before/rightBtn");
            Assert.Equal(idle + 3, BarracksModel.Inst.Data.IdleSoldierCount);
            Assert.Equal(Lang.get("Barrack_Capacity") + ":" + (idle + 3) + "/2000", Play.Text(Page + "BarracksWindow/Window#/infoPanel/InfoGrid/Text1"));
            Play.Do("click " + Page + "BarracksWindow/Window#/closeBtn");
        }

        [Fact]
        public void ResearchStartedShowsInTheTechnologyView()
        {
            DevLogin();
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.TechnologyView);
            string list = "TechnologyView/Window#/ListPanel/ScrollList/Panel/1/Grid/1001/1001";
            Opened(list);
            Play.Do("click " + Page + list, "click " + Page + "TechnologyView/Window#/Info/TechnologyView_Info/Info/Free/Btn_Upgrade");
            Assert.Equal("农耕 Lv.0", Play.Text(Page + "TechnologyView/Window#/Upgrading/Sld_Progress/Txt_Name"));
            Wait(() => Play.Text(Page + list + "/bottonRightTextBG/Text") == "1/3");
            Play.Do("click " + Page + "TechnologyView/Window#/closeBtn");
        }

        [Fact]
        public void ArmamentBuiltInTheArmouryGainsItsFirstStar()
        {
            DevLogin();
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ArmamentView);
            Opened("ArmamentView/Window#/Free/Btn_Upgrade");
            Play.Do("click " + Page + "ArmamentView/Window#/Free/Btn_Upgrade");
            Assert.True(Play.Until(Page + "ArmamentView/Window#/Upgrading").activeInHierarchy);
            Wait(() => Play.Text(Page + "ArmamentView/Window#/ItemInfoPanel/Txt_Name") == "冲车+1");
            Play.Do("click " + Page + "ArmamentView/Window#/closeBtn");
        }

        [Fact]
        public void UpgradeRefusedWithTheCodesMessageWithoutResourcesOrAFreeQueue()
        {
            DevLogin();
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.BuildingUpgradeView, 10002L);
            Opened("BuildingUpgradeView/BtnS/UpgradeBtn");
            Play.Do("click " + Page + "BuildingUpgradeView/BtnS/UpgradeBtn");
            Wait(() => Shows(Lang.get("BuildingUpgrade_ResourceCostNotEnough")));
            Assert.Null(MSGQuequeManager.Inst.GetMSGQueue(32401, MSGQueueType.BuildingUpgrade));
            Play.Do("click " + Page + "BuildingUpgradeView/CloseBtn");

            ShowWindowManager.Instance.OpenUI(Def.eWindowType.BuildingUpgradeView, 10004L);
            Opened("BuildingUpgradeView/BtnS/UpgradeBtn");
            Play.Do("click " + Page + "BuildingUpgradeView/BtnS/UpgradeBtn");
            Wait(() => MSGQuequeManager.Inst.GetMSGQueue(32201, MSGQueueType.BuildingUpgrade) != null);
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.BuildingUpgradeView, 10005L);
            Opened("BuildingUpgradeView/BtnS/UpgradeBtn");
            Play.Do("click " + Page + "BuildingUpgradeView/BtnS/UpgradeBtn");
            Wait(() => Shows(Lang.get("Vip_Tip16", 1)));
            Assert.Null(MSGQuequeManager.Inst.GetMSGQueue(32301, MSGQueueType.BuildingUpgrade));
            Play.Do("click " + Page + "BuildingUpgradeView/CloseBtn");
            Wait(() => MSGQuequeManager.Inst.GetMSGQueue(32201, MSGQueueType.BuildingUpgrade) == null);
        }

        [Fact]
        public void RecruitAndResearchRefusedWithTheCodesMessageBelowTheirNeeds()
        {
            DevLogin();
            BarracksModel.Inst.OpenPanel();
            Opened("BarracksWindow/Window#/Before/rightBtn");
            Play.Do("input " + Page + "BarracksWindow/Window#/Before/chooseCount/InputField 0", "click " + Page + "BarracksWindow/Window#/Before/rightBtn");
            Wait(() => Shows(Lang.get("Barrack_Tip4")));
            Assert.False(BarracksModel.Inst.IsRecruit);
            Play.Do("click " + Page + "BarracksWindow/Window#/closeBtn");

            ShowWindowManager.Instance.OpenUI(Def.eWindowType.TechnologyView);
            string item = "TechnologyView/Window#/ListPanel/ScrollList/Panel/2/Grid/1002/1002";
            Opened(item);
            Play.Do("click " + Page + item, "click " + Page + "TechnologyView/Window#/Info/TechnologyView_Info/Info/Free/Btn_Upgrade");
            Wait(() => Shows(Lang.get("Technology_NeedLvTip", 2)));
            Assert.Equal(0L, TechnologyModel.Instance.CurUpgradeTechId);
            Play.Do("click " + Page + "TechnologyView/Window#/closeBtn");
        }
    }
}
