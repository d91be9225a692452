using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.WorldMapTests;

namespace Game.Tests
{
    /// <summary>
    /// The world map's towns: a guild's town, its armies, donations and tasks (a class of its own, so that its roles' cities stand
    /// near the town and its marches stay short)
    /// </summary>
    public class MapTownTests
    {
        /// <summary>
        /// The town 洛阳 (6,2), sid 4, and its tile's point
        /// </summary>
        internal const long Town = 4;
        /// <summary>
        /// A tile's point is v * 1000 + u: (6,2) gives 2006, the same form as
        /// OtherPlayer.CastlePoint.
        /// </summary>
        internal const int TownPoint = 2 * 1000 + 6;

        /// <summary>
        /// A new role makes a guild (of the name given); its army marches on 洛阳 from the town's menu (its attack item) and takes it for the guild
        /// </summary>
        internal static void TheGuildTakesTheTown(string guild)
        {
            // The guild is made before the map opens, so the army marches as a guild member.
            OnTheMapWithAnArmy(() => Screen.GuildCreated(guild));
            TapTile(6, 2, "BtnS2/");
            // Item 1 of the town's BtnS2 menu is its attack.
            Play.Do("click FunctionCircle/BtnS2/1");
            Play.Until(Go);
            Play.Do("click " + Go);
            // the march takes a second a tile of the way
            Screen.Wait(() => MapTownModel.Inst.IsMineTown(Town), 10 + (int)Vector2.Distance(MapModel.Inst.myCityMapPos, new Vector2(6, 2)), "the town is not taken");
        }

        /// <summary>
        /// The item of the tile's menu (town's, building's ... under BtnS2) that bears the function's name
        /// </summary>
        internal static void ClickMenuItem(PlayerMapFunc func)
        {
            // The item is found by its shown name (Map_Func_Name_ and the function's number), so
            // its place in the menu does not matter. The name is a Text inside the button, so its
            // parent is clicked. With no item of that name, Find gives null and the click fails.
            string name = Lang.get("Map_Func_Name_" + (int)func);
            Screen.Click(System.Array.Find(Screen.Until("FunctionCircle/BtnS2", "BtnS2").GetComponentsInChildren<Text>(), t => t.text == name).transform.parent);
        }

        /// <summary>
        /// A new role in its guild's town 洛阳: the town taken, its menu's 进入城池 shows the town's page (MapTownView)
        /// </summary>
        internal static void InTheGuildsTown(string guild)
        {
            TheGuildTakesTheTown(guild);
            EnterTheTown();
        }

        /// <summary>
        /// The town's menu's 进入城池, once its page shows
        /// </summary>
        static void EnterTheTown()
        {
            TapTile(6, 2, "BtnS2/");
            ClickMenuItem(PlayerMapFunc.JingRuChengChi);
            // Waiting for Button2 means callers find the town's page already drawn.
            Screen.Until("MapTownView/RightPanel/BtnPanel/Button2", "Button2");
        }

        /// <summary>
        /// The guild (of the name given) takes the town, whose army stays at its gate; the menu's 城池战召回 (VisitRecallView) sends it home: the army, once home
        /// </summary>
        static FormationData TheTownsArmyCalledHome(string guild)
        {
            TheGuildTakesTheTown(guild);
            FormationData army = FormationManager.Instance.FormationDic[1];
            // A taking leaves the army at the gate. Only then does the town's menu offer 城池战召回.
            Play.Until(() => army.CurrentState == FormationState.Mapcity_Defense, "the army does not stay at the town");
            TapTile(6, 2, "BtnS2/");
            ClickMenuItem(PlayerMapFunc.ChengChiZhaohui);
            Play.Do("click " + Map + "VisitRecallView/Garrison/Op/Self/Btn_Recall", "click " + PopSure);
            // Waiting for March_GoBack before Idle keeps the army's earlier state from passing the
            // check.
            Play.Until(() => army.CurrentState == FormationState.March_GoBack, "the army is not called back");
            Play.Until(() => army.CurrentState == FormationState.Idle, "the army does not come home", 20);
            return army;
        }

        /// <summary>
        /// A guild's town and a donation to it: the town's page opens the donations, one is given, and the page counts it
        /// </summary>
        [Fact]
        public void ADonationToTheGuildsTownIsCounted()
        {
            InTheGuildsTown("Towners");
            Screen.Click(Screen.Until("MapTownView/RightPanel/BtnPanel/Button2", "Button2"));
            // The most donations the town's current level allows, read before giving one.
            int most = MapTownModel.Inst.TownDataS[Town].GetCurrTownLvConfig().maxDonateTime;

            Screen.Click(Screen.Until("DonationList/Grid/0/Btn1", "Btn1"));
            // A newly taken town starts at zero donations, so one donation makes it 1.
            Screen.Wait(() => ((MapTileTownData)MapModel.Inst.GetMapTileData(TownPoint)).CurrDonateNum == 1, 10, "the donation is not counted");
            Screen.Click(Screen.Until("MapTownTaskWindow/Confirm/btn_close", "btn_close"));
            Text left = Screen.Until("MapTownView/RightPanel/BtnPanel/Button2/Info", "Info").GetComponent<Text>();
            // The first run of digits in the button's text is the donations left. With a most of
            // 10, it reads 9.
            Screen.Wait(() => System.Text.RegularExpressions.Regex.Match(left.text, "[0-9]+").Value == (most - 1).ToString(), 10, "the town's page does not count the donation: " + left.text);
        }

        /// <summary>
        /// A town's tasks (its page's task button): both are taken, then shown on the map's top bar (Button8): the finished one gives its reward,
        /// the other is given up
        /// </summary>
        [Fact]
        public void ATownsTasksAreTakenRewardedAndGivenUp()
        {
            InTheGuildsTown("Taskers");
            Play.Do("click " + Map + "MapTownView/RightPanel/BtnPanel/Button1");
            // Waiting for row 1 means both tasks are listed before either is taken.
            Play.Until(Map + "MapTownTaskWindow/Confirm/TaskList/Grid/1");
            Play.Do("click " + Map + "MapTownTaskWindow/Confirm/TaskList/Grid/0/BtnRoot/Btn1");
            // The day's count of tasks taken rises by one for each taking.
            Play.Until(() => MapTownTaskModel.Inst.TodayGetTaskNum() == 1, "the first task is not taken");
            Play.Do("click " + Map + "MapTownTaskWindow/Confirm/TaskList/Grid/1/BtnRoot/Btn1");
            Play.Until(() => MapTownTaskModel.Inst.TodayGetTaskNum() == 2, "the second task is not taken");
            Play.Do("click " + Map + "MapTownTaskWindow/Confirm/btn_close", "click " + Map + "MapTownView/closeBtn", "click " + Map + "MapTopUIPanel/activeBtns/Button8");

            const string Check = Map + "TownTaskCheckWindow/Confirm/TaskList/Grid/0/";
            // 安民 (2401: the lord at level 1) is finished, 练兵 (2402: level 5) is not
            TaskSystemConfig finished = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<TaskSystemConfig>(2401);
            Assert.Equal(finished.TaskName, Play.Text(Check + "TaskTitle/Writing"));
            int forage = Have(ResType.Res_Forage);
            Play.Do("click " + Check + "BtnRoot/Btn1");
            // The first reward's amount (rewardArr[0][1]) is taken to be forage.
            Play.Until(() => Have(ResType.Res_Forage) == forage + finished.rewardArr[0][1], "the task's reward is not given");
            // Once the rewarded task leaves, 练兵 moves up into row 0, under the same button.
            Play.Until(() => Play.Text(Check + "TaskTitle/Writing") == "练兵", "the rewarded task stays listed");
            // On the unfinished task the same button gives it up, after a confirmation.
            Play.Do("click " + Check + "BtnRoot/Btn1");
            Play.Do("click " + PopSure);
            Play.Until(() => MapTownTaskModel.Inst.GetTaskList().Count == 0, "the task is not given up");
        }

        /// <summary>
        /// The army that took the town stays at its gate: the menu's 城池战召回 (VisitRecallView) sends it home; from the town's page 寻访 sends it
        /// to explore, the explore's page (查看) lists its events, and 召回 brings home what they found
        /// </summary>
        [Fact]
        public void TheTownsArmyIsCalledBackThenExploresTheTown()
        {
            FormationData army = TheTownsArmyCalledHome("Guards");

            EnterTheTown();
            Play.Do("click " + Map + "MapTownView/LeftPanel/BtnPanel/Button2");
            Play.Until(Go);
            Play.Do("click " + Go);
            Play.Until(() => army.CurrentState == FormationState.Map_Explore, "the army does not explore", 20);
            // the explore's first event comes after its first few seconds there
            System.DateTime start = System.DateTime.Now;
            // Used only as a wait: the condition turns true six seconds on.
            Play.Until(() => System.DateTime.Now > start.AddSeconds(6), "no time for an event");
            Play.Do("click " + Map + "MapTownView/closeBtn");
            EnterTheTown();
            Play.Do("click " + Map + "MapTownView/LeftPanel/BtnPanel/Button1");
            Assert.Contains("寻得一批粮草", Play.Text(Map + "XunFangInfoWindow/Background/EventList/Content/0"));

            int forage = WorldMapTests.Have(ResType.Res_Forage);
            Play.Do("click " + Map + "XunFangInfoWindow/Background/closeBtn", "click " + Map + "MapTownView/LeftPanel/BtnPanel/Button3");
            // each find is pushed (army_state), and the recall page counts it (explore_event)
            Play.Until(() => ((MapArmyData)MSGQuequeManager.Inst.GetMSGQueue(1, MSGQueueType.Formation).Arg).ExploreAwardCount > 0, "the finds are not counted");
            Play.Do("click " + Map + "VisitRecallView/Garrison/Op/Self/Btn_Recall", "click " + PopSure);
            Play.Until(() => army.CurrentState == FormationState.Idle, "the explorers do not come home", 20);
            // The finds brought home add at least 100 forage.
            Assert.True(WorldMapTests.Have(ResType.Res_Forage) >= forage + 100, "nothing found is brought home");
        }

        /// <summary>
        /// 驻防 on the guild's own town: its army, called home from the gate, marches back with the menu's 驻防 and stays at the gate (no taking: the
        /// guild holds the town)
        /// </summary>
        [Fact]
        public void AnArmyGarrisonsTheGuildsTown()
        {
            FormationData army = TheTownsArmyCalledHome("Garrisons");

            TapTile(6, 2, "BtnS2/");
            ClickMenuItem(PlayerMapFunc.ZhuFangChengChi);
            Play.Until(Go);
            Play.Do("click " + Go);
            Play.Until(() => army.CurrentState == FormationState.Mapcity_Defense, "the army does not garrison the town", 20);
            Assert.True(MapTownModel.Inst.IsMineTown(Town));
        }

        /// <summary>
        /// 协防: the city of a member of the role's guild (a client of its own, its city founded beside the role's) offers it; the role's army
        /// marches there and stays (its menu then offers 驻防召回), and 驻防召回 (VisitRecallView) brings it home
        /// </summary>
        [Fact]
        public void AnArmyHelpsDefendAMembersCityAndIsCalledBack()
        {
            OtherPlayer host = null;
            OnTheMapWithAnArmy(() =>
            {
                Screen.GuildCreated("Helpers");
                // The user name carries the role's name, so each test's host is a new user.
                host = new OtherPlayer("town_helped" + RoleName, "Helped", 1);
                // The host applies to the role's guild by its uid, and the role then accepts the
                // application.
                host.Send("/game/corps/request", "cuid", SociatySystemModel.Inst.GetMySociatyUid());
                Screen.AgreeToTheApplication("Helped");
            });
            FormationData army = FormationManager.Instance.FormationDic[1];
            // The city's point splits back into its tile: 12034 gives u = 34 and v = 12.
            TapTile(host.CastlePoint % 1000, host.CastlePoint / 1000);
            Assert.Equal("协防", Play.Text(Menu + "1/Writing"));
            Play.Do("click " + Menu + "1");
            Play.Until(Go);
            Play.Do("click " + Go);
            Play.Until(() => army.CurrentState == FormationState.HelpDefense, "the army does not stay at the member's city", 20);

            TapTile(host.CastlePoint % 1000, host.CastlePoint / 1000);
            Assert.Equal("驻防召回", Play.Text(Menu + "1/Writing"));
            Play.Do("click " + Menu + "1", "click " + Map + "VisitRecallView/Garrison/Op/Self/Btn_Recall", "click " + PopSure);
            Play.Until(() => army.CurrentState == FormationState.March_GoBack, "the army is not called back");
            Play.Until(() => army.CurrentState == FormationState.Idle, "the army does not come home", 20);
        }

        /// <summary>
        /// A town's pages: before a first taking its menu's 首占奖励 lists the ranks' awards (许县, which no test takes); after the guild takes 洛阳, its
        /// menu's 查看 (MapCityInfoView) shows the guild holding it and the army at the gate, and the first taking's rank lists its taker
        /// </summary>
        [Fact]
        public void ATownsPagesShowItsHolderItsGateAndItsFirstTaking()
        {
            TheGuildTakesTheTown("Viewers");
            // 许县 at (10,12) has never been taken, so its menu still offers 首占奖励.
            TapTile(10, 12, "BtnS2/");
            Play.Do("click FunctionCircle/CityInfoPanel/Info1/Grid/BtnS/OccupyFirst");
            Assert.Equal("第一名", Play.Text(Map + "FirstOccupyAwardInfoWindow/InfoPanel/LeftPanel/ScrollList/Grid/0/Title"));
            Play.Do("click " + Map + "FirstOccupyAwardInfoWindow/BG/btn_close");

            TapTile(6, 2, "BtnS2/");
            ClickMenuItem(PlayerMapFunc.ChaKan);
            Play.Until(() => Play.Text(Map + "MapCityInfoView/Info/Panel/Occupy/Name") == "Viewers", "the town's holder is not shown");
            // The gate's army list numbers its entries, and the role's army is the first.
            Assert.Equal("1." + RoleName, Play.Text(Map + "MapCityInfoView/Info/Panel/Army/Grid/Item(Clone)/Name"));
            Play.Do("click " + Map + "MapCityInfoView/closeBtn");
            TapTile(6, 2, "BtnS2/");
            Play.Do("click FunctionCircle/CityInfoPanel/FirstOccupy/Btn");
            // the first taking is whoever's took the town first (another test's role, when they run in one process)
            MapTileTownData.FirstOccupyData first = ((MapTileTownData)MapModel.Inst.GetMapTileData(TownPoint, true)).OccupyData;
            Assert.Equal(first.m_strPlayerName_MaxHurtArmyHp, Play.Text(Map + "FirstOccupyRankWindow/InfoPanel/LeftPanel/ScrollList/Grid/0/Name"));
        }
    }
}
