using UnityEngine.UI;
using Xunit;
using static Game.Tests.WorldMapTests;

namespace Game.Tests
{
    /// <summary>
    /// Map buildings (issue 24 item 10): a guild's building on an empty tile, built and upgraded from its members' donations, destroyed and kept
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
            return MapModel.Inst.GetMapTileData(MapUtils.UVToInt(u, v), true) as MapTileSocBuildingData;
        }

        /// <summary>
        /// A new role makes a guild and, on the empty tile (u, v), its 选择建筑 opens the guild's buildings: 100 wood donated (the building's
        /// cost) let 建造 place 军团箭塔 there
        /// </summary>
        static void TheGuildBuilds(string guild, int u, int v)
        {
            OnTheMap(() => Screen.GuildCreated(guild));
            TapTile(u, v);
            Assert.Equal("选择建筑", Play.Text(Menu + "0/Writing"));
            Play.Do("click " + Menu + "0");
            Assert.Equal("已建造：0/1", Play.Text(Panel + "tip2"));
            int wood = Have(ResType.Res_Wood);
            Play.Do("input " + Panel + "Grid/resSlider1/Slider 100", "click " + Panel + "btnGrid/Btn1");
            Play.Until(() => Play.Text(Panel + "tip1") == "可建造：0/1", "the donation does not pay for a building");
            Assert.Equal(wood - 100, Have(ResType.Res_Wood));
            Play.Do("click " + Panel + "btnGrid/Btn2");
            Play.Do("click " + Map + "MapBuildAndMoveView/moveNode/SureButton");
            Play.Until(() => BuildingAt(u, v) != null, "the building does not stand on the map");
        }

        [Fact]
        public void TheGuildsDonationsBuildABuildingOnAnEmptyTile()
        {
            TheGuildBuilds("Masons", 10, 5);
            MapTileSocBuildingData building = BuildingAt(10, 5);
            Assert.Equal(SociatySystemModel.Inst.GetMySociatyUid(), building.SocUid);
            Assert.Equal(1101, building.InfoSid);
            // its 5 seconds of building over, it stands at level 1
            Play.Until(() => BuildingAt(10, 5).Lv == 1, "the building is not finished");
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
            Play.Until(() => BuildingAt(10, 7).Lv == 1, "the building is not finished", 15);
            // the client's clock may run a second ahead of the server's
            Play.Do("wait 60");
            TapTile(10, 7, "BtnS2/");
            MapTownTests.ClickMenuItem(PlayerMapFunc.Shengji_DiTuJianZhu);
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
    }
}
