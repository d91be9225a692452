using System;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The home city (J05-J08): from the main page a building is tapped, its ring menu opens its upgrade or its function's
    /// window; the server stand-in keeps the city (buildings, queues, soldiers, research) and finishes the queues
    /// </summary>
    public class CityTests
    {
        static int accounts;

        static void NewRole()
        {
            string name = "city" + DateTime.Now.Ticks % 1000000 + accounts++;
            Play.NewRole(name, name);
            SyncTime();
        }

        /// <summary>
        /// A tap on a building of the city, where the scene's camera shows it, once the camera has stopped (the city takes no
        /// touch while it moves): its ring menu opens
        /// </summary>
        static void Tap(long buildingArea)
        {
            Play.Until(() => !MainSceneView.IsInCameraMove, "the city's camera still moves");
            Play.Do("tap devel/" + buildingArea);
            Play.Until("BuildingFunctionCircle/BtnS/Btn1");
        }

        /// <summary>
        /// Waits in real time (30 frames a second), as the queues run on the server's clock; the frames that the commands
        /// run after them go faster than the clock, so the game's own time check sets the server time again first
        /// </summary>
        internal static void Wait(Func<bool> done, string what)
        {
            SyncTime();
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!done())
            {
                Assert.True(DateTime.Now < end, what + "\n" + Play.Errors());
                EngineLoop.Step();
                Thread.Sleep(1000 / 30);
            }
        }

        static void SyncTime()
        {
            long before = YoukiaCore.TimeKit.LastModifyServerTime;
            Main.Inst.ModifyTime();
            Play.Until(() => YoukiaCore.TimeKit.LastModifyServerTime != before, "no server time");
        }

        /// <summary>
        /// The bubble over an idle building on the main page, that opens its function's window
        /// </summary>
        static void ClickIdleBubble(long buildingArea)
        {
            string bubble = "FloatUIBackLayer#/" + buildingArea + "/ActiveNode/BuildingFunctionHint/Tip/BuildingFunctionHint";
            Play.Until(() => Shown(bubble + "/Writing") == Lang.get("MSGQueue_Idle"), "no idle bubble over " + buildingArea);
            Play.Do("click " + bubble);
        }

        /// <summary>
        /// The level over a building of the city
        /// </summary>
        static string Level(long buildingArea)
        {
            return "FloatUIBackLayer#/" + buildingArea + "/ActiveNode/Name/LV/Writing";
        }

        static string Shown(string path)
        {
            GameObject go = GameObject.Find(path);
            return go != null && go.activeInHierarchy ? go.GetComponent<Text>().text : null;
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
        public void BuildingUpgradedFromItsRingShowsItsNewLevelWhenItsQueueEnds()
        {
            NewRole();
            Play.Until(() => Shown(Level(10001)) == "1", "no level over the lord's mansion");
            Tap(10001);
            Play.Do("click BuildingFunctionCircle/BtnS/Btn3");
            Play.Until("BuildingUpgradeView/BtnS/UpgradeBtn");
            Assert.Equal(Lang.get("BuildingUpgrade_LV") + 1, Play.Text("BuildingUpgradeView/TopPanel/Description/LV/Writing"));
            Play.Do("click BuildingUpgradeView/BtnS/UpgradeBtn");
            Play.Until(() => MSGQuequeManager.Inst.GetMSGQueue(30001, MSGQueueType.BuildingUpgrade) != null, "the upgrade did not start");
            Wait(() => Shown(Level(10001)) == "2", "the upgrade did not end");
            Tap(10001);
            Play.Do("click BuildingFunctionCircle/BtnS/Btn3");
            Play.Until("BuildingUpgradeView/BtnS/UpgradeBtn");
            Assert.Equal(Lang.get("BuildingUpgrade_LV") + 2, Play.Text("BuildingUpgradeView/TopPanel/Description/LV/Writing"));
        }

        [Fact]
        public void SoldiersTrainedInTheBarracksAreCountedAfter()
        {
            NewRole();
            ClickIdleBubble(10002);
            Play.Until("BarracksWindow/Window#/Before/rightBtn");
            Play.Do("input BarracksWindow/Window#/Before/chooseCount/InputField 3", "click BarracksWindow/Window#/Before/rightBtn");
            Assert.Equal(Lang.get("Barrack_RecruitingTip", 3), Play.Text("BarracksWindow/Window#/After/Tip"));
            Wait(() => GameObject.Find("BarracksWindow/Window#/Before") != null, "the recruitment did not end");
            Assert.Equal(3, BarracksModel.Inst.Data.IdleSoldierCount);
            Assert.Equal(Lang.get("Barrack_Capacity") + ":3/2000", Play.Text("BarracksWindow/Window#/infoPanel/InfoGrid/Text1"));
        }

        [Fact]
        public void ResearchStartedShowsInTheTechnologyView()
        {
            NewRole();
            ClickIdleBubble(10004);
            string item = "TechnologyView/Window#/ListPanel/ScrollList/Panel/1/Grid/1001/1001";
            Play.Until(item);
            Play.Do("click " + item, "click TechnologyView_Info/Info/Free/Btn_Upgrade");
            Assert.Equal("农耕 Lv.0", Play.Text("TechnologyView/Window#/Upgrading/Sld_Progress/Txt_Name"));
            Wait(() => Play.Text(item + "/bottonRightTextBG/Text") == "1/3", "the research did not end");
        }

        [Fact]
        public void ArmamentBuiltInTheArmouryGainsItsFirstStar()
        {
            NewRole();
            ClickIdleBubble(10005);
            Play.Until("ArmamentView/Window#/Free/Btn_Upgrade");
            Play.Do("click ArmamentView/Window#/Free/Btn_Upgrade");
            Play.Until("ArmamentView/Window#/Upgrading");
            Wait(() => Play.Text("ArmamentView/Window#/ItemInfoPanel/Txt_Name") == "冲车+1", "the armament did not end");
        }

        /// <summary>
        /// A resource building (the farm, area 20002) gives from its ring what it made since the role began, at its level's rate
        /// (3600 forage an hour), and the main page's forage shows it
        /// </summary>
        [Fact]
        public void ResourceBuildingHarvestedFromItsRingAddsWhatItMade()
        {
            NewRole();
            string forage = "UpMoveNode/RightTopView/ResTitle/Res4";
            string before = "<color=#ffb56c>" + Play.Settings["forage"] + "</color>";
            Assert.Equal(before, Play.Text(forage));
            Tap(20002);
            Play.Until(() => Play.Until("BuildingFunctionCircle/BtnS/Btn5").GetComponent<Button>().interactable, "no harvest in the ring", 15);
            Play.Do("click BuildingFunctionCircle/BtnS/Btn5");
            Play.Until(() => Play.Text(forage) != before, "nothing harvested");
            int gained = int.Parse(Play.Text(forage).Split('>', '<')[2]) - int.Parse(Play.Settings["forage"]);
            Assert.InRange(gained, 1, 30);
            // the harvest's icons fly to the forage on the page
            Play.Until(() => Array.TrueForAll(UnityEngine.Object.FindObjectsOfType<HarvestAninationUnit>(), u => !u.gameObject.activeInHierarchy), "the harvest still flies");
        }

        /// <summary>
        /// The main page's quick queue: 城建 opens CityQuickQueue, whose upgrade button starts the selected building's upgrade; the
        /// quick queue then counts the busy building queue
        /// </summary>
        [Fact]
        public void BuildingUpgradedFromTheQuickQueueFillsItsQueue()
        {
            NewRole();
            string city = "TS_MainButtomView/LeftView/QuickQueueView/QuikQueuePanel/Grid/0";
            Assert.Equal("<color=#ffb56c>0/1</color>", Play.Text(city + "/Desc"));
            Play.Do("click " + city);
            Play.Until("CityQuickQueue/CityQuickQueueBtnS/UpgradeBtn");
            Assert.Equal("君主府 <color=#90d564>Lv.1</color>", Play.Text("CityQuickQueueLeftPanel/Content/0/Name"));
            Play.Do("click CityQuickQueue/CityQuickQueueBtnS/UpgradeBtn");
            Play.Until("CityQuickQueue/CityQuickQueueBtnS/CancleBtn");
            Assert.NotNull(MSGQuequeManager.Inst.GetMSGQueue(30001, MSGQueueType.BuildingUpgrade));
            Play.Do("click CityQuickQueue/CloseBtn");
            Play.Until(() => Play.Text(city + "/Desc") == "1/1", "the quick queue does not count the upgrade");
        }

        [Fact]
        public void UpgradeRefusedWithTheCodesMessageWithoutResourcesOrAFreeQueue()
        {
            NewRole();
            Tap(10002);
            Play.Do("click BuildingFunctionCircle/BtnS/Btn3");
            Play.Until("BuildingUpgradeView/BtnS/UpgradeBtn");
            Play.Do("click BuildingUpgradeView/BtnS/UpgradeBtn");
            Play.Until(() => Shows(Lang.get("BuildingUpgrade_ResourceCostNotEnough")), "no message");
            Assert.Null(MSGQuequeManager.Inst.GetMSGQueue(32401, MSGQueueType.BuildingUpgrade));
            Play.Do("click BuildingUpgradeView/CloseBtn");

            Tap(10004);
            Play.Do("click BuildingFunctionCircle/BtnS/Btn3");
            Play.Until("BuildingUpgradeView/BtnS/UpgradeBtn");
            Play.Do("click BuildingUpgradeView/BtnS/UpgradeBtn");
            Play.Until(() => MSGQuequeManager.Inst.GetMSGQueue(32201, MSGQueueType.BuildingUpgrade) != null, "the upgrade did not start");
            Tap(10005);
            Play.Do("click BuildingFunctionCircle/BtnS/Btn3");
            Play.Until("BuildingUpgradeView/BtnS/UpgradeBtn");
            Play.Do("click BuildingUpgradeView/BtnS/UpgradeBtn");
            Play.Until(() => Shows(Lang.get("Vip_Tip16", 1)), "no message");
            Assert.Null(MSGQuequeManager.Inst.GetMSGQueue(32301, MSGQueueType.BuildingUpgrade));
        }

        [Fact]
        public void RecruitAndResearchRefusedWithTheCodesMessageBelowTheirNeeds()
        {
            NewRole();
            Tap(10002);
            Play.Do("click BuildingFunctionCircle/BtnS/Btn5");
            Play.Until("BarracksWindow/Window#/Before/rightBtn");
            Play.Do("input BarracksWindow/Window#/Before/chooseCount/InputField 0", "click BarracksWindow/Window#/Before/rightBtn");
            Play.Until(() => Shows(Lang.get("Barrack_Tip4")), "no message");
            Assert.False(BarracksModel.Inst.IsRecruit);
            Play.Do("click BarracksWindow/Window#/closeBtn");

            Tap(10004);
            Play.Do("click BuildingFunctionCircle/BtnS/Btn5");
            string item = "TechnologyView/Window#/ListPanel/ScrollList/Panel/2/Grid/1002/1002";
            Play.Until(item);
            Play.Do("click " + item, "click TechnologyView_Info/Info/Free/Btn_Upgrade");
            Play.Until(() => Shows(Lang.get("Technology_NeedLvTip", 2)), "no message");
            Assert.Equal(0L, TechnologyModel.Instance.CurUpgradeTechId);
        }

        /// <summary>
        /// Soldiers taken from a hero in the formation's soldier window go back to the barracks' idle soldiers (kept by the server:
        /// they are there after logging in again); a hero given more than the idle soldiers gets only these, and as many by the one-click
        /// supplement
        /// </summary>
        [Fact]
        public void SoldiersTakenFromAHeroGoBackToTheIdleOnesAndNoMoreThanTheseGoToHim()
        {
            const string Allocate = "AllocateSoldierCountWindow/Window#/";
            const string Hero = Allocate + "Panel/grid/AllocateSoldierItem/soldierCount";
            string name = "soldiers" + DateTime.Now.Ticks % 1000000;
            Play.NewRole(name, name);
            ClickIdleBubble(10002);
            Play.Until("BarracksWindow/Window#/Before/leftBtn");
            Play.Do("input BarracksWindow/Window#/Before/chooseCount/InputField 10", "click BarracksWindow/Window#/Before/leftBtn");
            Play.Until("PopWindow/Confirm/Op/Btn_Sure");
            Play.Do("click PopWindow/Confirm/Op/Btn_Sure");
            Play.Until(() => BarracksModel.Inst.Data.IdleSoldierCount == 10, "no soldiers recruited");
            Play.Do("click BarracksWindow/Window#/closeBtn", "click TS_MainButtomView/DownMoveNode/Mask/node/formatBtn");
            Play.Until("FormationView/Panel/ShowFormationPanel/root/0/item(Clone)/0");
            Play.Do("click FormationView/Panel/ShowFormationPanel/root/0/item(Clone)/0");
            Play.Until("FormationSelectRoleView/ListPanelForHero/ScrollList/Content/0/BtnGet");
            Play.Do("click FormationSelectRoleView/ListPanelForHero/ScrollList/Content/0/BtnGet", "wait 10", "click FormationView/BtnAllocate");
            Play.Until(Hero);
            Assert.Equal("10", Play.Until(Hero).GetComponent<InputField>().text);
            Play.Do("input " + Hero + " 4");
            Assert.Equal("6", Play.Text(Allocate + "soldierCount/Text"));
            Play.Do("click " + Allocate + "BtnOK");
            Play.Until(() => GameObject.Find("AllocateSoldierCountWindow") == null, "the soldier window stays");

            Play.Start();
            Play.Do("input TS_LoginPage/InputID " + name, "click TS_LoginPage/LoginnButton");
            Play.Until("TS_MainButtomView/DownMoveNode/Mask/node/formatBtn");
            Play.Do("click TS_MainButtomView/DownMoveNode/Mask/node/formatBtn");
            Play.Until("FormationView/BtnAllocate");
            Play.Do("click FormationView/BtnAllocate");
            Assert.Equal("4", Play.Until(Hero).GetComponent<InputField>().text);
            Assert.Equal("6", Play.Text(Allocate + "soldierCount/Text"));
            Play.Do("input " + Hero + " 999");
            Assert.Equal("10", Play.Until(Hero).GetComponent<InputField>().text);
            Assert.Equal("0", Play.Text(Allocate + "soldierCount/Text"));

            // the one-click supplement, kept by the server: the hero takes the idle soldiers up to what he leads
            Play.Do("click " + Allocate + "closeBtn", "click FormationView/BtnOneKeyAllocate");
            Play.Until(() => Shown("FormationView/Panel/ShowFormationPanel/root/0/item(Clone)/info/soldierCount/back/Text") == "<color=#ffb56c>10</color>", "no soldiers supplemented");
            Assert.Equal(0, BarracksModel.Inst.Data.IdleSoldierCount);
        }
    }
}
