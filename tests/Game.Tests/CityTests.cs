using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The home city: from the main page a building is tapped, its ring menu opens its upgrade or its function's
    /// window; the server stand-in keeps the city (buildings, queues, soldiers, research) and finishes the queues
    /// </summary>
    public class CityTests
    {
        static int accounts;

        internal static void NewRole()
        {
            string name = "city" + DateTime.Now.Ticks % 1000000 + accounts++;
            Play.NewRole(name, name);
            SyncTime();
        }

        /// <summary>
        /// A tap on a building of the city, where the scene's camera shows it, once the camera has stopped (the city takes no
        /// touch while it moves): its ring menu opens
        /// </summary>
        internal static void Tap(long buildingArea)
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
        internal static void ClickIdleBubble(long buildingArea)
        {
            string bubble = "FloatUIBackLayer#/" + buildingArea + "/ActiveNode/BuildingFunctionHint/Tip/BuildingFunctionHint";
            Play.Until(() => Shown(bubble + "/Writing") == Lang.get("MSGQueue_Idle"), "no idle bubble over " + buildingArea);
            Play.Do("click " + bubble);
        }

        /// <summary>
        /// Ten soldiers recruited at once for gold from the barracks' idle bubble, the barracks window then closed
        /// </summary>
        static void BuyTenSoldiers()
        {
            ClickIdleBubble(10002);
            Play.Until("BarracksWindow/Window#/Before/leftBtn");
            Play.Do("input BarracksWindow/Window#/Before/chooseCount/InputField 10", "click BarracksWindow/Window#/Before/leftBtn");
            Play.Until("PopWindow/Confirm/Op/Btn_Sure");
            Play.Do("click PopWindow/Confirm/Op/Btn_Sure");
            Play.Until(() => BarracksModel.Inst.Data.IdleSoldierCount == 10, "no soldiers recruited");
            Play.Do("click BarracksWindow/Window#/closeBtn");
        }

        /// <summary>
        /// The level over a building of the city
        /// </summary>
        internal static string Level(long buildingArea)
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
            Play.Until(() => MSGQuequeManager.Inst.GetMSGQueue((long)BuildingSID.LordMansion, MSGQueueType.BuildingUpgrade) != null, "the upgrade did not start");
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
        public void TheRecruitsEndTipShowsTheRecruitSpriteOfItsAtlas()
        {
            NewRole();
            ClickIdleBubble(10002);
            Play.Until("BarracksWindow/Window#/Before/leftBtn");
            Play.Do("input BarracksWindow/Window#/Before/chooseCount/InputField 10", "click BarracksWindow/Window#/Before/leftBtn");
            Play.Until("PopWindow/Confirm/Op/Btn_Sure");
            Play.Do("click PopWindow/Confirm/Op/Btn_Sure");
            Transform tip = null;
            Play.Until(() => (tip = Array.Find(UnityEngine.Object.FindObjectsOfType<Text>(), t => t.gameObject.activeInHierarchy && t.text.EndsWith(Lang.get("Barrack_Finish", "", 10)))?.transform) != null, "no tip of the recruits");
            Assert.Equal("Recruit", tip.Find("BriefPic").GetComponent<AorImage>()?.sprite.name);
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
            Assert.NotNull(MSGQuequeManager.Inst.GetMSGQueue((long)BuildingSID.LordMansion, MSGQueueType.BuildingUpgrade));
            Play.Do("click CityQuickQueue/CloseBtn");
            Play.Until(() => Play.Text(city + "/Desc") == "1/1", "the quick queue does not count the upgrade");
        }

        /// <summary>
        /// The quick queue's 军事 opens MilitaryQuickQueue (barracks, wounded camp, weapon factory on the left, the barracks' panel on
        /// the right): a recruitment from it runs, the barracks' item shows it and the quick queue counts it
        /// </summary>
        [Fact]
        public void SoldiersRecruitedFromTheMilitaryQuickQueueAreCounted()
        {
            const string Barracks = "MilitaryQuickQueue/MilitaryQuickQueueRightPanel/BarrackPanel/Window#/";
            NewRole();
            string military = "TS_MainButtomView/LeftView/QuickQueueView/QuikQueuePanel/Grid/2";
            Assert.Equal("军事", Play.Text(military + "/Text"));
            Play.Do("click " + military);
            Play.Until(Barracks + "Before/rightBtn");
            string item = "MilitaryQuickQueueLeftPanel/Content/MilitaryItemPref(Clone)";
            Assert.StartsWith("兵营 ", Play.Text(item + "/Name"));
            Play.Do("input " + Barracks + "Before/chooseCount/InputField 5", "click " + Barracks + "Before/rightBtn");
            Play.Until(() => Play.Text(item + "/Descr").Contains(Lang.get("InRecruit")), "the barracks' item does not show the recruitment");
            Play.Do("click MilitaryQuickQueue/CloseBtn");
            Play.Until(() => Play.Text(military + "/Desc") == "<color=#ffb56c>1/3</color>", "the quick queue does not count the recruitment");
            Wait(() => BarracksModel.Inst.Data.IdleSoldierCount == 5, "the recruitment did not end");
        }

        /// <summary>
        /// The quick queue's 部队 opens FormationQuickQueue with the team that has a hero (put in with no soldiers, then soldiers
        /// bought): its one-click supplement gives him the idle soldiers, as its slot and the team's count show
        /// </summary>
        [Fact]
        public void TeamSupplementedFromTheFormationQuickQueueTakesTheIdleSoldiers()
        {
            const string Window = "FormationQuickQueue/";
            const string Slot = Window + "FormationQuickQueueRightPanel/FormationQuickQueueFormation/0/";
            NewRole();
            Play.Do("click TS_MainButtomView/DownMoveNode/Mask/node/formatBtn");
            Play.Until("FormationView/Panel/ShowFormationPanel/root/0/item(Clone)/0");
            Play.Do("click FormationView/Panel/ShowFormationPanel/root/0/item(Clone)/0");
            Play.Until("FormationSelectRoleView/ListPanelForHero/ScrollList/Content/0/BtnGet");
            Play.Do("click FormationSelectRoleView/ListPanelForHero/ScrollList/Content/0/BtnGet", "wait 10", "click FormationView/closeBtn");
            BuyTenSoldiers();
            Play.Do("click TS_MainButtomView/LeftView/QuickQueueView/QuikQueuePanel/Grid/1");
            Play.Until(Window + "FormationQuickQueueBtnS/OneKeySupplementBtn");
            Assert.Equal("0", Play.Text(Slot + "Slider/Text"));
            Assert.Equal(Lang.get("HeroView_MaxSoldierCountHasSpace", 0), Play.Text(Window + "FormationQuickQueueRightPanel/Info/SoldierCount"));
            Play.Do("click " + Window + "FormationQuickQueueBtnS/OneKeySupplementBtn");
            Play.Until(() => Shown(Slot + "Slider/Text") == "10", "the hero got no soldiers");
            Assert.Equal(Lang.get("HeroView_MaxSoldierCountHasSpace", 10), Play.Text(Window + "FormationQuickQueueRightPanel/Info/SoldierCount"));
            Assert.Equal(0, BarracksModel.Inst.Data.IdleSoldierCount);
        }

        /// <summary>
        /// Soldiers lost in a campaign fight become wounded (the wounded camp has room for them): after a new login the wounded camp's
        /// window shows them, and healing them brings them back to the barracks' idle soldiers
        /// </summary>
        [Fact]
        public void SoldiersLostInAFightAreWoundedAndHealedBackToTheBarracks()
        {
            const string Window = "InvalidesWindow/Window#/";
            string name = "wounded" + DateTime.Now.Ticks % 1000000;
            CampaignTests.FightFromTheMainPage(name, 2);
            Play.Until("TS_BattlePage/GameOverView/Window#/BtnRoot/closeBtn", 60);
            Play.Until(() => FormationManager.Instance.FormationDic[1].GetRoleList()[0].CurrentSoldierCount < 10, "no soldiers lost");
            int lost = 10 - FormationManager.Instance.FormationDic[1].GetRoleList()[0].CurrentSoldierCount;

            Play.Start();
            Play.Do("input TS_LoginPage/InputID " + name, "click TS_LoginPage/LoginnButton");
            Play.Until("TS_MainPage/UpMoveNode/RoleView/head/lv");
            Play.Until(() => GameObject.Find("LoadingWindow") == null, "the loading screen stays");
            Tap(10003);
            Play.Do("click BuildingFunctionCircle/BtnS/Btn5");
            Play.Until(Window + "Before/rightBtn");
            Assert.Equal(lost, InvalidesModel.Inst.Data.NowWoundedCount);
            Assert.Equal(Lang.get("Invalides_Capacity") + ":" + lost + "/2000", Play.Text(Window + "infoPanel/InfoGrid/Text1"));
            Play.Do("click " + Window + "Before/rightBtn");
            Play.Until(Window + "After/surplusTime");
            Wait(() => BarracksModel.Inst.Data.IdleSoldierCount == lost, "the wounded were not healed");
            Assert.Equal(0, InvalidesModel.Inst.Data.NowWoundedCount);
        }

        /// <summary>
        /// A gold recruit in the barracks costs what the client's tables make of its time and forage (TimeResChangeConfig): the button
        /// shows it, the server takes it, and the main page shows the same gold before and after a new login
        /// </summary>
        [Fact]
        public void GoldRecruitCostsWhatItShowsOnTheServerToo()
        {
            string name = "gold" + DateTime.Now.Ticks % 1000000;
            Play.NewRole(name, name);
            ClickIdleBubble(10002);
            Play.Until("BarracksWindow/Window#/Before/leftBtn");
            Play.Do("input BarracksWindow/Window#/Before/chooseCount/InputField 10");
            int cost = GameUtils.GetTimeAndResChangeRmb(10, new List<ItemData> { ItemData.GetNewItemData((long)ResType.Res_Forage, null, 10) });
            Assert.True(cost > 0);
            Assert.EndsWith(cost.ToString(), Play.Text("BarracksWindow/Window#/Before/leftBtn/Cost"));
            Play.Do("click BarracksWindow/Window#/Before/leftBtn");
            Play.Until("PopWindow/Confirm/Op/Btn_Sure");
            Play.Do("click PopWindow/Confirm/Op/Btn_Sure");
            string rmb = (int.Parse(Play.Settings["rmb"]) - cost).ToString();
            Play.Until(() => BarracksModel.Inst.Data.IdleSoldierCount == 10, "no soldiers recruited");
            Assert.Equal(rmb, Play.Text("TS_MainPage/UpMoveNode/MoneyTitle/Res1"));

            Play.Start();
            Play.Do("input TS_LoginPage/InputID " + name, "click TS_LoginPage/LoginnButton");
            Assert.Equal(rmb, Play.Text("TS_MainPage/UpMoveNode/MoneyTitle/Res1"));
        }

        /// <summary>
        /// A running recruitment sped up with goods: the barracks' item speed-up opens QueueSpeedWindow with the new role's speed-up goods,
        /// the one nearest to the time left is chosen (5 minutes for 100 seconds) and ends the queue, one of them used
        /// </summary>
        [Fact]
        public void RecruitmentSpedUpWithAGoodEndsAtOnce()
        {
            NewRole();
            ClickIdleBubble(10002);
            Play.Until("BarracksWindow/Window#/Before/rightBtn");
            Play.Do("input BarracksWindow/Window#/Before/chooseCount/InputField 100", "click BarracksWindow/Window#/Before/rightBtn");
            Play.Until("BarracksWindow/Window#/After/Btn_UpgradeItemSpeed");
            Play.Do("click BarracksWindow/Window#/After/Btn_UpgradeItemSpeed");
            Play.Until("QueueSpeedWindow/UpgradeSpeedPanel/ScrollRect/Grid/1/select");
            Assert.Equal("5", Play.Text("QueueSpeedWindow/UpgradeSpeedPanel/ScrollRect/Grid/1/bottonRightTextBG/Text"));
            Play.Do("click QueueSpeedWindow/SpeedBtn");
            Play.Until(() => BarracksModel.Inst.Data.IdleSoldierCount == 100, "the recruitment did not end");
            Assert.Equal(4, BagManager.Inst.GetItemDataCountBySid(5201));
        }

        /// <summary>
        /// Heroes given city posts: an office of the lord's mansion (its ring's function; the empty seat opens the hero choice; the hero
        /// dragged to the next seat moves there) and a building's post (any ring's first button), each then showing the hero; the server
        /// keeps both for the next login
        /// </summary>
        [Fact]
        public void HeroesTakeOfficesAndBuildingPosts()
        {
            const string Seat = "LordMansionView/ListPanel/ScrollList/Panel/1/Grid/0/Root/ItemPref";
            const string Seat2 = "LordMansionView/ListPanel/ScrollList/Panel/1/Grid/1/Root/ItemPref";
            const string Post = "BuildingLinkRoleView/ScrollList/Grid/0/";
            string name = "posts" + DateTime.Now.Ticks % 1000000;
            Play.NewRole(name, name);
            Tap(10001);
            Play.Do("click BuildingFunctionCircle/BtnS/Btn5");
            Play.Until(Seat);
            Assert.Equal("", Play.Text(Seat + "/Txt_Name"));
            Play.Do("click " + Seat);
            Play.Until("LordMansionSelectView/ListPanelForHero/ScrollList/Grid/0/BtnAssign");
            string hero = Play.Text("LordMansionSelectView/ListPanelForHero/ScrollList/Grid/0/RoleItemNew/nameBG/Text");
            Play.Do("click LordMansionSelectView/ListPanelForHero/ScrollList/Grid/0/BtnAssign");
            Play.Until(() => Play.Text(Seat + "/Txt_Name") == hero, "no hero in office");
            Play.Do("drag " + Seat + " 300 0");
            Play.Until(() => Play.Text(Seat2 + "/Txt_Name") == hero, "the hero did not move to the next office");
            Assert.Equal("", Play.Text(Seat + "/Txt_Name"));
            Play.Do("click LordMansionView/Btn_Close");

            Tap(10002);
            Play.Do("click BuildingFunctionCircle/BtnS/Btn1");
            Play.Until(Post + "RoleItem");
            Assert.Equal("兵营 Lv.1", Play.Text(Post + "Title/Writing"));
            Play.Do("click " + Post + "RoleItem");
            Play.Until("BuildingLinkSelectRoleWindow/SureBtn");
            Play.Do("click BuildingLinkSelectRoleWindow/SureBtn");
            Play.Until(() => Play.Text(Post + "Condition1/Value") != Lang.get("BuildingLinkRole_BuildingFunctionDesc_51"), "no hero posted");
            string posted = Play.Text(Post + "Condition1/Value");

            Play.Start();
            Play.Do("input TS_LoginPage/InputID " + name, "click TS_LoginPage/LoginnButton");
            Play.Until("TS_MainPage/UpMoveNode/RoleView/head/lv");
            Assert.Equal(hero, BagManager.Inst.GetRoleDataByUid(LordMansionModel.Instance.GetHero(2).m_nUid).baseConfig.name);
            Assert.Equal(posted, BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.Barrack).LinkRole.name);
        }

        /// <summary>
        /// A hero's soldiers (the hero window's army icon): SoldierInfoWindow shows his soldier type at the level his stars give
        /// (star + 1) and the next level, from SoldierConfig
        /// </summary>
        [Fact]
        public void AHerosSoldierInfoShowsItsLevelAndTheNext()
        {
            NewRole();
            Play.Do("click TS_MainButtomView/DownMoveNode/Mask/node/heroBtn");
            Play.Until("HeroView/ListPanelForHero/ScrollList/Grid/0/Btn");
            Play.Do("click HeroView/ListPanelForHero/ScrollList/Grid/0/Btn");
            Play.Until("HeroWindow_Card/Root/Info/Army");
            Play.Do("click HeroWindow_Card/Root/Info/Army");
            RoleData hero = (RoleData)Play.Until("SoldierInfoWindow").GetComponent<YoukiaUnity.GUI.AorUI.layout.AorWindowBase>().StartArgs[0];
            string soldier = GameUtils.SoldierTypeToName(hero.baseConfig.commanderType);
            Assert.Equal(soldier + " " + Lang.get("Common_Level", hero.Star + 1), Play.Text("SoldierInfoWindow/Army/Grid/OldArmy/Txt_Name"));
            Assert.Equal(soldier + " " + Lang.get("Common_Level", hero.Star + 2), Play.Text("SoldierInfoWindow/Army/Grid/NewArmy/Txt_Name"));
            Assert.Equal(Lang.get("hp") + " <color=#7fb05e>100</color>", Play.Text("SoldierInfoWindow/Army/Grid/OldArmy/Txt_Hp"));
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
            Assert.Null(MSGQuequeManager.Inst.GetMSGQueue((long)BuildingSID.Barrack, MSGQueueType.BuildingUpgrade));
            Play.Do("click BuildingUpgradeView/CloseBtn");

            Tap(10004);
            Play.Do("click BuildingFunctionCircle/BtnS/Btn3");
            Play.Until("BuildingUpgradeView/BtnS/UpgradeBtn");
            Play.Do("click BuildingUpgradeView/BtnS/UpgradeBtn");
            Play.Until(() => MSGQuequeManager.Inst.GetMSGQueue((long)BuildingSID.TechnologyAcademy, MSGQueueType.BuildingUpgrade) != null, "the upgrade did not start");
            Tap(10005);
            Play.Do("click BuildingFunctionCircle/BtnS/Btn3");
            Play.Until("BuildingUpgradeView/BtnS/UpgradeBtn");
            Play.Do("click BuildingUpgradeView/BtnS/UpgradeBtn");
            Play.Until(() => Shows(Lang.get("Vip_Tip16", 1)), "no message");
            Assert.Null(MSGQuequeManager.Inst.GetMSGQueue((long)BuildingSID.Armoury, MSGQueueType.BuildingUpgrade));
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
            BuyTenSoldiers();
            Play.Do("click TS_MainButtomView/DownMoveNode/Mask/node/formatBtn");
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
