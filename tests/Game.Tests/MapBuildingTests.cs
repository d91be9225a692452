using UnityEngine.UI;
using Xunit;
using static Game.Tests.WorldMapTests;

namespace Game.Tests
{
    /// <summary>
    /// Map buildings: a guild's building on an empty tile, built and upgraded from its members' donations, destroyed and kept
    /// </summary>
    public class MapBuildingTests
    {
        const string Panel = Map + "MapBuildingSelectBuildWindow/InfoPanel/InfoPanel/Part3/";
        const string Upgrade = Map + "MapBuildingUpgradeView/Part2/";

        /// <summary>
        /// The guild building 军团箭塔 (MapBuildingConfig 1101) at the tile's point once it is built, else null
        /// </summary>
        static MapTileSocBuildingData BuildingAt(int u, int v)
        {
            // The tile is read with 'as', so this returns null while the tile holds anything other
            // than a guild building.
            return MapModel.Inst.GetMapTileData(MapUtils.UVToInt(u, v), true) as MapTileSocBuildingData;
        }

        static MapBuildingData BuildData(int listed)
        {
            // The listed index goes into the guild's open building list, and that entry's id picks
            // the build data.
            return MapBuildingModel.Inst.GetBuildData((int)SociatySystemModel.Inst.MySociatyData.GetOpenBuildingList()[listed].id);
        }

        /// <summary>
        /// A new role makes a guild and, on the empty tile (u, v), its 选择建筑 opens the guild's buildings: 100 wood donated (the building's
        /// cost) let 建造 place 军团箭塔 there
        /// </summary>
        static void TheGuildBuilds(string guild, int u, int v, int listed = 0)
        {
            OnTheMap(() => Screen.GuildCreated(guild));
            TapTile(u, v);
            Assert.Equal("选择建筑", Play.Text(Menu + "0/Writing"));
            // the window asks for the first building's data and the list's click for the listed one's: the donation waits for both replies, as each
            // fills the panel again and sets its sliders back to 0
            MapBuildingData first = BuildData(0);
            Play.Do("click " + Menu + "0");
            // This compares references: each reply replaces the data object, so a new object means
            // the reply has come.
            Play.Until(() => BuildData(0) != first, "the guild's buildings are not listed");
            MapBuildingData shown = BuildData(listed);
            Play.Do("click " + Map + "MapBuildingSelectBuildWindow/InfoPanel/InfoList/scrollList/Grid/" + listed);
            Play.Until(() => BuildData(listed) != shown, "the listed building's data does not come");
            Play.Until(() => Play.Text(Panel + "tip2") == "已建造：0/1", "the guild's buildings are not listed");
            // Wood is read before the donation so the payment of exactly 100 can be checked.
            int wood = Have(ResType.Res_Wood);
            Play.Do("input " + Panel + "Grid/resSlider1/Slider 100", "click " + Panel + "btnGrid/Btn1");
            Play.Until(() => Play.Text(Panel + "tip1") == "可建造：0/1", "the donation does not pay for a building");
            Assert.Equal(wood - 100, Have(ResType.Res_Wood));
            Play.Do("click " + Panel + "btnGrid/Btn2");
            Play.Do("click " + Map + "MapBuildAndMoveView/moveNode/SureButton");
            Play.Until(() => BuildingAt(u, v) != null, "the building does not stand on the map");
            Play.Until(() => BuildingAt(u, v).Lv == 1, "the building is not finished", 15);
            // finished by the server's clock too (the client's may run ahead)
            MapTileSocBuildingData built = BuildingAt(u, v);
            // The building is finished once the server's clock passes the build's start plus the
            // level-0 upgrade time.
            Play.Until(() => System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() > built.buildingServceStateTime + built.GetUpgradeCostTime(0), "the building is not finished", 15);
        }

        [Fact]
        public void TheGuildsDonationsBuildABuildingOnAnEmptyTile()
        {
            TheGuildBuilds("Masons", 10, 5);
            MapTileSocBuildingData building = BuildingAt(10, 5);
            Assert.Equal(SociatySystemModel.Inst.GetMySociatyUid(), building.SocUid);
            Assert.Equal(1101, building.InfoSid);
            // No errors may be logged during the build.
            Assert.Equal("", Play.Errors());
        }

        /// <summary>
        /// 升级 (MapBuildingUpgradeView) counts a donation towards the next level's 200 and starts the upgrade once it is paid; 拆除 starts the
        /// building's destroy, and the float's cancel gives it back
        /// </summary>
        [Fact]
        public void AGuildBuildingIsUpgradedFromDonationsAndItsDestroyIsCalledOff()
        {
            TheGuildBuilds("Wrights", 10, 7);
            TapTile(10, 7, "BtnS2/");
            MapTownTests.ClickMenuItem(PlayerMapFunc.Shengji_DiTuJianZhu);
            // 150 is donated first and 50 more after it. 150 + 50 pays the next level's 200, and
            // only then does the upgrade start.
            Play.Do("input " + Upgrade + "Grid/resSlider1/Slider 150", "click " + Upgrade + "SureBtn");
            Play.Until(() => Play.Text(Upgrade + "Slider/Text") == "150/200", "the donation is not counted");
            Play.Do("input " + Upgrade + "Grid/resSlider2/Slider 50", "click " + Upgrade + "SureBtn");
            Play.Until(() => BuildingAt(10, 7).buildingServceState == MapBuildingState.Upgrade, "the paid upgrade does not start");
            Play.Until(() => BuildingAt(10, 7).Lv == 2, "the upgrade does not end at level 2", 15);
            Play.Do("wait 60");

            Play.Do("wait 30");
            TapTile(10, 7, "BtnS2/");
            MapTownTests.ClickMenuItem(PlayerMapFunc.CuiHui_DiTuJianZhu);
            Play.Do("click " + PopSure);
            Play.Until(() => BuildingAt(10, 7).buildingServceState == MapBuildingState.Destory, "the destroy does not start");
            TapTile(10, 7, "BtnS2/");
            Play.Do("click FunctionCircle/TestShowItem/StateLabel/Btn", "click " + PopSure);
            Play.Until(() => BuildingAt(10, 7).buildingServceState == MapBuildingState.Idle, "the destroy is not called off");
            Assert.Equal("", Play.Errors());
        }

        /// <summary>
        /// A guild's 军械厂 (the list's second building) near another role's city: its menu's 击飞, then a tap on that city and the confirm,
        /// knock the city away from its point
        /// </summary>
        [Fact]
        public void AnArmamentKnocksAnotherRolesCityAway()
        {
            NewRole();
            int u = MapModel.Inst.MyCityPosX, v = MapModel.Inst.MyCityPosY;
            TheGuildBuilds("Catapults", u, v + 4, 1);
            // Another role's city stands at the point before the knock.
            Assert.IsType<MapTileRoleData>(MapModel.Inst.GetMapTileData(MapUtils.UVToInt(u, v), true));
            TapTile(u, v + 4, "BtnS2/");
            MapTownTests.ClickMenuItem(PlayerMapFunc.JiFei_RoleCity);
            // The view is moved to that city's point. The long wait lets the camera and tiles
            // settle.
            Play.Do("input " + Map + "MapTopUIPanel/InputX " + u, "input " + Map + "MapTopUIPanel/InputY " + v, "click " + Map + "MapTopUIPanel/locateBtn", "wait 90");
            // The tap at the camera's centre hits the located city.
            Play.Do("tap TileMap2DView45R/CameraPos#");
            const string Knock = "确定击飞该主城吗？";
            // (a pop-up of the city's own menu may come first)
            if (Play.Text(PopContent) != Knock)
            {
                Play.Do("click PopWindow/Confirm/btn_close");
            }
            Play.Until(() => Play.Text(PopContent) == Knock, "no confirm of the knock");
            Play.Do("click " + PopSure);
            // The knock has worked once no role's city remains at the point.
            Play.Until(() => !(MapModel.Inst.GetMapTileData(MapUtils.UVToInt(u, v), true) is MapTileRoleData), "the city stays at its point");
        }

        /// <summary>
        /// The guild's town: its menu's 选择建筑 lists the town's buildings (城池箭塔, TownBuildingUnlockConfig), a donation to it is counted
        /// for the town, and 建造 places it where MapBuildAndMoveView is dragged within the town's area
        /// </summary>
        [Fact]
        public void TheGuildsTownBuildsInItsAreaFromItsDonations()
        {
            MapTownTests.TheGuildTakesTheTown("Burghers");
            TapTile(6, 2, "BtnS2/");
            MapTownTests.ClickMenuItem(PlayerMapFunc.XuanZe_DiTuJianZhu);
            Assert.Equal("城池建筑", Play.Text(Map + "MapBuildingSelectBuildWindow/Title/Text"));
            Play.Until(() => Play.Text(Panel + "tip2") == "已建造：0/1", "the town's buildings are not listed");
            Play.Do("input " + Panel + "Grid/resSlider3/Slider 100", "click " + Panel + "btnGrid/Btn1");
            Play.Until(() => Play.Text(Panel + "tip1") == "可建造：0/1", "the donation does not pay for the town's building");
            Assert.Equal(100, MapBuildingModel.Inst.GetBuildData(MapTownTests.Town, 1201).currDonateValue);
            // 建造 opens the placing at the town's tile; a drag a tile right and up (a tile is 146 by 72 pixels on the map's screen) puts it
            // on (6,3), in the town's build area (MapTownLvConfig canBuildAreaSize) and clear of the town
            Play.Do("click " + Panel + "btnGrid/Btn2", "drag " + Map + "MapBuildAndMoveView/moveNode/image 140 -70", "click " + Map + "MapBuildAndMoveView/moveNode/SureButton");
            Play.Until(() => MapModel.Inst.GetMapTileData(MapUtils.UVToInt(6, 3), true) is MapTileTownBuildingData, "the town's building does not stand in its area");
            Assert.Equal(1201, MapModel.Inst.GetMapTileData(MapUtils.UVToInt(6, 3), true).InfoSid);
            Assert.Equal("", Play.Errors());
        }

        /// <summary>
        /// In the war, the role's 军屯 yields its 1000 a day: an hour on (the server's clock), the minute's gain (role_building_gain) brings the
        /// yield to the war's resource bar (跨服粮草)
        /// </summary>
        [Fact]
        public void TheWarsBuildingYieldsToTheResourceBar()
        {
            CrossBattleTests.TheRoleBuilds("war_reaper", "WarReaper", "Reapers");
            Play.Settings["clock"] = "3600";
            try
            {
                // The digits are taken from between the rich text's tags. 1000 a day over one hour
                // is 1000 × 3600 / 86400 ≈ 41.7, so the bar reaches at least 41.
                Play.Until(() => int.Parse(System.Text.RegularExpressions.Regex.Match(Play.Text(Map + "ResTitle/CrossResTitleN/Res1"), ">(\\d+)<").Groups[1].Value) >= 41,
                    "the yield does not reach the resource bar", 40);
            }
            finally
            {
                Play.Settings["clock"] = "";
            }
            Assert.Equal("", Play.Errors());
        }

        /// <summary>
        /// In the war, a role's 军屯 attacked by another guild's army (whose march the war's forage pays) loses the durability of the garrison's
        /// soldiers killed; its owner's 修复 (MapBuildingRepairView) pays the repair with the war's mineral (from the role's 矿场), and the
        /// durability comes back
        /// </summary>
        [Fact]
        public void AnAttackedBuildingIsRepairedWithTheWarsMineral()
        {
            MapTileRoleResBuildingData kept = CrossBattleTests.TheRoleBuilds("war_keeper", "WarKeeper", "Keepers");
            int u = kept.u, v = kept.v;
            CrossBattleTests.TheRoleBuildsAt(u + 1, v, 1);

            OnTheMapWithAnArmy(() => Screen.GuildCreated("Raiders"), 10);
            Screen.LoginAgain(LastAccount);
            Screen.ClickOnMap("activeBtns/Btn_CrossBattle");
            Screen.Entered();
            // (the raider's city stands beside the keeper's: its 军屯 goes left of the keeper's)
            CrossBattleTests.TheRoleBuildsAt(u - 1, v);
            Play.Settings["clock"] = "3600";
            try
            {
                // The march is paid in forage, which the hour's yield supplies.
                Play.Until(() => Have(ResType.Res_cb_forage) > 0, "no forage for the march", 40);
                TapTile(u, v, "BtnS2/");
                MapTownTests.ClickMenuItem(PlayerMapFunc.JingGong_DiTuJianZhu);
                Play.Until(Go);
                Play.Do("click " + Go);
                // Durability drops below the full 1000 once the attack has killed garrison
                // soldiers.
                Play.Until(() => BuildingOnTheMap(u, v).GetCurrentHP() < 1000, "the attack does not damage the building", 30);

                // The keeper logs back in to repair their own building.
                Screen.LoginAgain("war_keeper");
                Screen.ClickOnMap("activeBtns/Btn_CrossBattle");
                Screen.Entered();
                Play.Until(() => Have(ResType.Res_cb_mineral) > 0, "the 矿场 yields no mineral", 40);
                TapTile(u, v, "BtnS2/");
                int hp = BuildingOnTheMap(u, v).GetCurrentHP();
                MapTownTests.ClickMenuItem(PlayerMapFunc.MapBuildXiuFu);
                const string Repair = Map + "MapBuildingRepairView/";
                Play.Until(() => Play.Text(Repair + "Part1/AttrInfo/Attr0/aValue").EndsWith(hp + "</color>/1000"), "the window does not show the damage");
                // The repair costs a tenth of the lost durability, with integer division. For
                // example, hp 800 gives (200 × 10) / 100 = 20, and hp 995 gives 0.
                int cost = (1000 - hp) * 10 / 100;
                Assert.Equal("0/" + cost, Play.Text(Repair + "Part2/Slider/Text"));
                Play.Do("input " + Repair + "Part2/Grid/resSlider2/Slider " + cost, "click " + Repair + "Part2/SureBtn");
                Play.Until(() => BuildingOnTheMap(u, v).GetBuildingState() == MapBuildingState.Repairing, "the repair does not start");
                MapTileRoleResBuildingData repairing = BuildingOnTheMap(u, v);
                // the repair's seconds by the server's clock (its durability back at repair_coefficient; the client's may run ahead)
                Play.Until(() => System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600 > repairing.buildingServceStateTime + repairing.RepairNeedTimes, "the repair does not end", 30);
                TapTile(u, v, "BtnS2/");
                Assert.Equal("耐久度1000/1000", Play.Text("FunctionCircle/ProgressInfoPanel/ProgressValue"));
            }
            finally
            {
                Play.Settings["clock"] = "";
            }
            Assert.Equal("", Play.Errors());
        }

        static MapTileRoleResBuildingData BuildingOnTheMap(int u, int v)
        {
            // The cast throws when the tile holds anything else, unlike the 'as' in BuildingAt.
            return (MapTileRoleResBuildingData)MapModel.Inst.GetMapTileData(MapUtils.UVToInt(u, v), true);
        }
    }
}
