using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The cross-server war's pages: its season, buildings, goods moved in and out, spies and end, from inside the war
    /// </summary>
    public class CrossBattleTests
    {
        /// <summary>
        /// Ready for the war (Screen.ReadyForTheWar), the role enters it from the map's button
        /// </summary>
        internal static void InTheWar(string user, string name, string guild)
        {
            Screen.ReadyForTheWar(user, name, guild);
            Screen.ClickOnMap("activeBtns/Btn_CrossBattle");
            Screen.Entered();
        }

        /// <summary>
        /// The bag's 加速5分钟 (ItemConfig 5201, movable) moved by PropRemovalWindow: its slider set to the count, BtnOK
        /// </summary>
        static void MoveSpeedUps(int count)
        {
            Transform bag = Screen.Until("BagWindow", "BagWindow");
            Screen.Click(ShopTests.Item(Screen.Path(bag) + "/", "加速5分钟"));
            Screen.Click(Screen.Until("BagWindow/BagItemInfoPanel/Btn", "Btn"));
            Screen.Input(Screen.Until("PropRemovalWindow/Slider", "Slider"), count.ToString());
            Screen.Click(Screen.Until("PropRemovalWindow/BtnOK", "BtnOK"));
            Play.UntilFloat(Lang.get("RemovalSuccessTip"));
        }

        [Fact]
        public void GoodsMovedTowardTheWarAreTakenInThere()
        {
            // at home, while the war is open, two of the five speed-ups leave the bag for the war
            Screen.ReadyForTheWar("goods_mover", "GoodsMover", "Movers");
            Screen.OpenBag();
            MoveSpeedUps(2);
            Assert.Equal(3, BagManager.Inst.GetItemDataCountBySid(5201));

            // in the war, the two waiting are taken into the bag
            Screen.Click(Screen.Until("BagWindow/closeBtn", "closeBtn"));
            Screen.ClickOnMap("activeBtns/Btn_CrossBattle");
            Screen.Entered();
            Screen.Click(Screen.Until("TS_MainButtomView/DownMoveNode/ShowBtn", "ShowBtn"));
            Screen.OpenBag();
            Screen.Wait(() => Screen.Shown("BagWindow"));
            MoveSpeedUps(2);
            Assert.Equal(5, BagManager.Inst.GetItemDataCountBySid(5201));
        }

        [Fact]
        public void AForageBoostBoughtInTheWarRunsForItsPrice()
        {
            InTheWar("forage_booster", "ForageBooster", "Boosters");

            // the map page's war resource bar opens the war's resource page; its forage tab sells 屯田令 (ShopGoodsConfig 701) of the war's shop
            int rmb = WorldMapTests.Have(ResType.Res_Rmb);
            Screen.Click(Screen.Until("ResTitle/CrossResTitleN/ResBtn", "ResBtn"));
            Screen.ClickTag("CrossBattleResBuyUseView/LeftPageTagPref", 1);
            Transform row = Screen.Until("CrossBattleResBuyUseView/Res/Scroll/VisableView/Grid/B_0", "B_0");
            Assert.Equal("屯田令", row.Find("root/Txt_Name").GetComponent<Text>().text);

            // bought and used: its buff (BuffConfig 703, an hour) runs, shown on the row, for its 50 元宝
            Screen.Click(row.Find("root/Btn_BuyAndUse"));
            Transform time = row.Find("root/Buff/Txt_Time");
            Screen.Wait(() => time.gameObject.activeSelf);
            Assert.StartsWith(Lang.get("InternalAffair_PersistTime", ""), time.GetComponent<Text>().text);
            Assert.True(MSGQuequeManager.Inst.IsInMSGQueue(703, MSGQueueType.Buff));
            Assert.Equal(rmb - 50, WorldMapTests.Have(ResType.Res_Rmb));
        }

        [Fact]
        public void TheSeasonAndBuildingPagesShowTheGroup()
        {
            InTheWar("season_ranked", "SeasonRanked", "Hawks");

            // the season: round 1 of season 1, the group's roles ranked by their score
            Screen.Click(Screen.Until("RightView/SeasonBtn", "SeasonBtn"));
            Transform season = Screen.Until("CrossBattleSeasonWindow/Window#", "Window#");
            Assert.Equal("1", season.Find("Info/Txt_Round").GetComponent<Text>().text);
            Assert.Contains("SeasonRanked", Screen.Texts("GroupRank/PersonalRank/ScrollList/Grid", "Txt_Name"));

            // the group ranking gives the role's own place; the award page lists the tables' awards
            Screen.Click(season.Find("RightBtns/Btn_PersonalScore"));
            Text rank = Screen.Until("CrossBattleSeasonGroupRankWindow/Window#/Panel/Personal/Txt_Rank", "Txt_Rank").GetComponent<Text>();
            Screen.Wait(() => rank.text != "");
            Assert.Equal((1 + System.Array.IndexOf(Screen.Texts("Personal/RankScroll/Grid", "Txt_Name").ToArray(), "SeasonRanked")).ToString(), rank.text);
            Screen.Click(Screen.Until("CrossBattleSeasonGroupRankWindow/Window#/Panel/closeBtn", "closeBtn"));
            Screen.Click(season.Find("RightBtns/Btn_Award"));
            Assert.Equal(new[] { "第1名", "第2-3名" }, Screen.Texts("SingleRound/UnionRank/RankScroll/Grid", "Txt_Rank"));
            Screen.Click(Screen.Until("CrossBattleSeasonAwardWindow/Window#/Panel/closeBtn", "closeBtn"));
            Screen.Click(season.Find("closeBtn"));

            // the war's buildings: the guild's tab asks the guild's (none built yet)
            Screen.Click(Screen.Until("RightView/BuildButton", "BuildButton"));
            Screen.ClickTag("CrossServeraWarBuildingView/PageTag", 1);
            Text none = Screen.Until("CrossServeraWarBuildingView/NoBuild/NoBuilddes", "NoBuilddes").GetComponent<Text>();
            Screen.Wait(() => none.text == Lang.get("CrossServeraWarBuildingViewdes2"));
        }

        /// <summary>
        /// A ranking reply of the war's server (CrossBattleSeasonData): [the role's rank, [[rank, name, score, server, uid]]]
        /// </summary>
        static ErlArray RankReply(int mine)
        {
            return new ErlArray(new ErlType[] { new ErlInt(mine), new ErlArray(new ErlType[0]) });
        }

        [Fact]
        public void TheUnionMembersRankingLeavesThePersonalRank()
        {
            // a past round's group ranking: the personal list, then the guild members' list (the toggle of CrossBattleSeasonGroupRankWindow)
            CrossBattleSeasonData data = new CrossBattleSeasonData(CrossBattleRankType.Score, 1, 3);
            data.InitPersonalInfo(RankReply(7));
            data.InitUnionMemberInfo(RankReply(2));
            Assert.Equal(7, data.PersonalRank);
            Assert.Equal(2, data.UnionMemberRank);
        }

        [Fact]
        public void SpiesRecruitedFromTheQuickQueueSpyOnAPoint()
        {
            InTheWar("spy_master", "SpyMaster", "Spymasters");

            // the quick queue's spy item: a recruiting of 1000 spies cancelled gives its 1000 forage back
            Screen.Click(Screen.Until("MapViewPage/TS_MainButtomView/LeftView/QuickQueueView/QuikQueuePanel/Grid/2", "2"));
            Transform spies = Screen.Until("MapCrossServerSpyWindow/Window#", "Window#");
            int forage = WorldMapTests.Have(ResType.Res_Forage);
            Screen.Input(spies.Find("Before/Slider"), "1000");
            Screen.Click(spies.Find("Before/rightBtn"));
            Screen.Click(Screen.Until("After/Btn_Cancel", "Btn_Cancel"));
            Screen.Click(Screen.Until("PopWindow/Confirm/Op/Btn_Sure", "Btn_Sure"));
            Screen.Wait(() => spies.Find("Before").gameObject.activeSelf && WorldMapTests.Have(ResType.Res_Forage) == forage);

            // recruited, they count once the recruiting is over; the forage is spent
            Screen.Click(spies.Find("Before/rightBtn"));
            Text count = spies.Find("infoPanel/InfoGrid/Text1").GetComponent<Text>();
            Screen.Wait(() => count.text == Lang.get("SpyWindow_Info_1", 1000, 4000), 30);
            Assert.Equal(forage - 1000, WorldMapTests.Have(ResType.Res_Forage));

            // sent to spy on an empty point of the war's map (its menu's 侦查), they march there: a spy point, the fog lifted around it
            Screen.Click(spies.Find("closeBtn"));
            WorldMapTests.TapTile(5, 5);
            Play.Do("click " + WorldMapTests.Menu + "0");
            Screen.Click(Screen.Until("PopWindow/Confirm/Op/Btn_Sure", "Btn_Sure"));
            Screen.Wait(() => MapCrossServerSpyModel.Inst.SpyStationgDic.ContainsKey(5005), 20);
            Assert.Equal(0, MapCrossServerSpyModel.Inst.TotalSpyNum);
            Assert.True(MapModel.Inst.IsNotFogPoint(5006));
        }

        [Fact]
        public void TheRoundsEndTakesTheRoleHomeToItsResult()
        {
            InTheWar("round_ender", "RoundEnder", "RoundEnders");

            // the server's clock moves to the end of the round's war: the end's effect, the way home, the round's result
            long end = CrossBattleModel.Inst.CurOpenTime + CrossBattleModel.Inst.CurDurationTime;
            Play.Settings["clock"] = (end - System.DateTimeOffset.UtcNow.ToUnixTimeSeconds()).ToString();
            try
            {
                Screen.Until("CrossBattleEndWindow", "CrossBattleEndWindow");
                Transform info = Screen.Until("CrossBattleResultWindow/Panel/Info", "Info", 20);
                Screen.Wait(() => info.Find("Txt_PersonalScore/Rank").GetComponent<Text>().text != "");
                Assert.False(CrossBattleModel.Inst.IsInServer);
                Assert.Equal(new[] { "第一轮" }, Screen.Texts("CrossBattleResultWindow/Panel/TopPageTagPref", "Select/Text"));
                Assert.Equal("0", info.Find("Txt_PersonalScore/Rank").GetComponent<Text>().text);
                Assert.True(int.Parse(info.Find("Txt_UnionRank/Rank").GetComponent<Text>().text) >= 1);
                Assert.True(int.Parse(info.Find("Txt_PersonalRank/Rank").GetComponent<Text>().text) >= 1);
            }
            finally
            {
                Play.Settings["clock"] = "";
            }
        }

        /// <summary>
        /// In the war, on an empty tile in the city's horizon, 选择建筑 (MapBuildingCrossServerView's personal page) 建造 and the placing build
        /// the role's 军屯 (MapBuildingConfig 1301) for 100 wood; the role's building once finished, else null
        /// </summary>
        internal static MapTileRoleResBuildingData TheRoleBuilds(string user, string name, string guild)
        {
            InTheWar(user, name, guild);
            return TheRoleBuildsAt(MapModel.Inst.MyCityPosX + 1, MapModel.Inst.MyCityPosY + 4);
        }

        /// <summary>
        /// The role in the war builds at (u, v) the personal page's building of the list's place given (0: 军屯, 1: 矿场) for 100 wood
        /// </summary>
        internal static MapTileRoleResBuildingData TheRoleBuildsAt(int u, int v, int listed = 0)
        {
            WorldMapTests.TapTile(u, v);
            Assert.Equal("选择建筑", Play.Text(WorldMapTests.Menu + "1/Writing"));
            Play.Do("click " + WorldMapTests.Menu + "1");
            string item = "MapBuildingCrossServerView/PersonalPanel/InfoPanel/InfoList/scrollList/Grid/" + listed;
            Play.Until(item);
            Play.Do("click " + item);
            Play.Until(() => Play.Text("MapBuildingCrossServerView/PersonalPanel/InfoPanel/InfoPanel/Tip1") == "已建造：0/1", "the role's buildings are not counted");
            int wood = WorldMapTests.Have(ResType.Res_Wood);
            Play.Do("click MapBuildingCrossServerView/PersonalPanel/InfoPanel/InfoPanel/Part3/btnGrid/Btn1", "wait 30", "click MapBuildAndMoveView/moveNode/SureButton");
            Play.Until(() => MapModel.Inst.GetMapTileData(MapUtils.UVToInt(u, v), true) is MapTileRoleResBuildingData, "the building does not stand on the map");
            MapTileRoleResBuildingData building = (MapTileRoleResBuildingData)MapModel.Inst.GetMapTileData(MapUtils.UVToInt(u, v), true);
            Play.Until(() => building.Lv == 1, "the building is not finished", 15);
            Assert.Equal(wood - 100, WorldMapTests.Have(ResType.Res_Wood));
            // the client's clock may run a second ahead of the server's
            Play.Do("wait 60");
            return building;
        }

        [Fact]
        public void TheRoleBuildsItsOwnBuildingInTheWar()
        {
            MapTileRoleResBuildingData building = TheRoleBuilds("war_farmer", "WarFarmer", "Farmers");
            Assert.True(building.IsMineBuilding);
            Assert.Equal(1301, building.InfoSid);
        }

        /// <summary>
        /// The role building's menu 升级: RoleBuildingLvUpWindow's BtnLvUp pays the next level's 200 wood, and the building reaches level 2
        /// </summary>
        [Fact]
        public void TheRolesBuildingIsUpgradedInTheWar()
        {
            MapTileRoleResBuildingData building = TheRoleBuilds("war_grower", "WarGrower", "Growers");
            WorldMapTests.TapTile(building.u, building.v, "BtnS2/");
            MapTownTests.ClickMenuItem(PlayerMapFunc.Shengji_DiTuJianZhu);
            Assert.Equal("2000/天", Play.Text("RoleBuildingLvUpWindow/LvUpPanel/OutputCount"));
            int wood = WorldMapTests.Have(ResType.Res_Wood);
            Play.Do("click RoleBuildingLvUpWindow/BtnLvUp");
            Play.Until(() => WorldMapTests.Have(ResType.Res_Wood) == wood - 200, "the upgrade is not paid");
            Play.Until(() => ((MapTileBuildingData)MapModel.Inst.GetMapTileData(building.GetPosInt, true)).Lv == 2, "the upgrade does not end at level 2", 15);
            Assert.Equal("", Play.Errors());
        }
    }
}
