using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The world map: the map page around the role's city, bookmarks, marches that gather, towns' donations
    /// </summary>
    public class WorldMapTests
    {
        internal const string Map = "MapViewPage/";
        internal const string PopContent = "PopWindow/Confirm/Lbl_Content";
        internal const string Menu = "FunctionCircle/BtnS/";
        internal const string Go = "SelectFormationWindow_Info/Op/Self/Btn_Go";
        internal const string PopSure = "PopWindow/Confirm/Op/Btn_Sure";

        static int roles;

        /// <summary>
        /// The resource the client counts for the role (PlayerModel is internal to the game's assembly)
        /// </summary>
        internal static int Have(ResType type)
        {
            // PlayerModel can only be reached by reflection. If the type or its members are
            // renamed, GetType, GetProperty or GetMethod return null and this throws.
            System.Type model = typeof(Main).Assembly.GetType("PlayerModel");
            // Inst is static, so it is read with a null target.
            object inst = model.GetProperty("Inst").GetValue(null);
            // The explicit parameter types pick the overload taking a ResType. Convert.ToInt32
            // accepts whatever numeric type the call boxes.
            return System.Convert.ToInt32(model.GetMethod("GetCoinCount", new[] { typeof(ResType) }).Invoke(inst, new object[] { type }));
        }

        /// <summary>
        /// The message of the pop-up window, once it shows one
        /// </summary>
        internal static string PopMessage()
        {
            Text content = Play.Until(PopContent).GetComponent<Text>();
            // The window can show before its text is set, so an empty text is not yet the message.
            Play.Until(() => content.text != "", "no message");
            return content.text;
        }

        /// <summary>
        /// A new role on the world map, reached from the main page's map button (after the clicks given on the main page), once the map is drawn
        /// </summary>
        internal static void OnTheMap(params string[] clicksOnTheMainPage)
        {
            OnTheMap(null, clicksOnTheMainPage);
        }

        internal static void OnTheMap(System.Action first, params string[] clicksOnTheMainPage)
        {
            NewRole();
            // This runs on the main page, before the clicks and before the map opens.
            first?.Invoke();
            foreach (string path in clicksOnTheMainPage)
            {
                Play.Until(path);
                // Each click gets ten waits so the page it opens can settle before the next path
                // is looked for.
                Play.Do("click " + path, "wait 10");
            }
            Play.Do("click TS_MainPage/TS_MainButtomView/DownMoveNode/mapViewBtn");
            Play.Until(Map + "MapTopUIPanel");
            // The top panel can exist before the tiles are loaded. GetDataForUV and logicIndexU/V
            // are only read after isInit.
            Play.Until(() => MapModel.Inst.GetMapViewCotroller().mapView.isInit, "the map is not drawn");
        }

        /// <summary>
        /// The name of the last role that NewRole made
        /// </summary>
        internal static string RoleName;

        /// <summary>
        /// The account of the last role that NewRole made
        /// </summary>
        internal static string LastAccount;

        /// <summary>
        /// A new account's role (in the country given) on the main page: its account's name
        /// </summary>
        internal static string NewRole(int country = 2)
        {
            // Ticks / 10000 is milliseconds, and % 100000000 keeps at most eight digits. The
            // ++roles makes two roles made in the same millisecond of one run differ. For example,
            // 12345678 with roles becoming 1 gives "12345679". The sum is never negative, so every
            // char is a digit.
            string id = (System.DateTime.Now.Ticks / 10000 % 100000000 + ++roles).ToString(), name = "";
            foreach (char c in id)
            {
                // Each digit indexes the ten-character string, so the name has one character per
                // digit of the id.
                name += "零一二三四五六七八九"[c - '0'];
            }
            Play.NewRole("map" + id, name, country);
            RoleName = name;
            return LastAccount = "map" + id;
        }

        /// <summary>
        /// A new role on the world map with an army: (after what first does on the main page) soldiers recruited in the barracks (by its idle
        /// bubble on the main page; three unless told), the first hero put in formation 1
        /// </summary>
        internal static void OnTheMapWithAnArmy(System.Action first, int soldiers = 3)
        {
            // After the recruitment, the clicks close the barracks, open formation 1's first slot
            // and take the first hero listed.
            OnTheMap(() =>
            {
                first?.Invoke();
                string bubble = "FloatUIBackLayer#/10002/ActiveNode/BuildingFunctionHint/Tip/BuildingFunctionHint";
                // The bubble must both exist and read the idle text. A barracks already busy would
                // refuse the recruitment.
                Play.Until(() => GameObject.Find(bubble + "/Writing") != null && GameObject.Find(bubble + "/Writing").GetComponent<Text>().text == Lang.get("MSGQueue_Idle"), "no idle bubble over the barracks");
                Play.Do("click " + bubble);
                Play.Until("BarracksWindow/Window#/Before/rightBtn");
                Play.Do("input BarracksWindow/Window#/Before/chooseCount/InputField " + soldiers, "click BarracksWindow/Window#/Before/rightBtn");
                Play.Until("BarracksWindow/Window#/After/Tip");
                Main.Inst.ModifyTime();
                // Before/rightBtn showing again marks the recruitment as ended. It is given 20
                // rather than Until's default.
                Play.Until("BarracksWindow/Window#/Before/rightBtn", 20);
            }, "BarracksWindow/Window#/closeBtn", "TS_MainButtomView/DownMoveNode/Mask/node/formatBtn", "FormationView/Panel/ShowFormationPanel/root/0/item(Clone)/0",
                "FormationSelectRoleView/ListPanelForHero/ScrollList/Content/0/BtnGet", "FormationView/closeBtn");
        }

        /// <summary>
        /// The menu of the tile (u, v), as a player brings it up: the coordinates typed in the top bar, the locate button (the tile flashes a
        /// moment), then a tap on the map where its camera looks; its buttons show under BtnS, a town's, a building's ... under BtnS2
        /// </summary>
        internal static void TapTile(int u, int v, string buttons = "BtnS/")
        {
            // The wait lets the locate button's flash pass, so the tap lands on the tile and not
            // on its effect.
            Play.Do("input " + Map + "MapTopUIPanel/InputX " + u, "input " + Map + "MapTopUIPanel/InputY " + v, "click " + Map + "MapTopUIPanel/locateBtn", "wait 90");
            // After locating, the camera looks at the tile, so tapping the camera's point taps
            // that tile.
            Play.Do("tap TileMap2DView45R/CameraPos#");
            Play.Until("FunctionCircle/" + buttons + "0");
            // This lets the menu finish opening before its buttons are read or clicked.
            Play.Do("wait 10");
        }

        /// <summary>
        /// The resource point just above the role's city: its menu (查看, 采集)
        /// </summary>
        internal static MapResourseConfig TapTheResourcePointAboveTheCity()
        {
            // The tile one row above the city must be a resource point. Otherwise button 1 is not
            // 采集 and the assert fails.
            TapTile(MapModel.Inst.MyCityPosX, MapModel.Inst.MyCityPosY + 1);
            Assert.Equal("采集", Play.Text(Menu + "1/Writing"));
            // The config is read from the same tile that was tapped, so the checks compare against
            // that point's own table row.
            return TileMapData.GetResConfig(MapModel.Inst.GetMapViewCotroller().mapView.GetDataForUV(MapModel.Inst.MyCityPosX, MapModel.Inst.MyCityPosY + 1));
        }

        [Fact]
        public void TheMapOpensAroundTheRolesCity()
        {
            OnTheMap();

            Vector2 city = MapModel.Inst.myCityMapPos;
            // A zero position means the city's position has not arrived yet.
            Assert.NotEqual(Vector2.zero, city);
            MapTileView map = MapModel.Inst.GetMapViewCotroller().mapView;
            Assert.Equal(city, new Vector2(map.logicIndexU, map.logicIndexV));
            Assert.Equal(city.x.ToString(), Play.Until(Map + "MapTopUIPanel/InputX").GetComponent<AorInputField>().text);
            Assert.Equal(city.y.ToString(), Play.Until(Map + "MapTopUIPanel/InputY").GetComponent<AorInputField>().text);
        }

        [Fact]
        public void AResourcePointsInfoShowsWhatItGives()
        {
            OnTheMap();
            MapResourseConfig point = TapTheResourcePointAboveTheCity();
            Play.Do("click " + Menu + "0");
            Assert.Contains(point.name, Play.Text(Map + "MapResouresInfoWindow/Confirm/Title/Text"));
            Assert.Equal(point.desc, Play.Text(Map + "MapResouresInfoWindow/Confirm/Panel/IconInfo/ScrollRecet/Info"));
            // output[1] is the amount gathered, and output[0] is its ResType.
            Assert.Contains(point.output[1].ToString(), Play.Text(Map + "MapResouresInfoWindow/Confirm/Panel/Output"));
        }

        [Fact]
        public void ABookmarkSavedIsListed()
        {
            OnTheMap();
            MapResourseConfig point = TapTheResourcePointAboveTheCity();
            Play.Do("click FunctionCircle/InfoPanel/Collect");
            Play.Until(Map + "CollectWindow/Confirm/Btn_Sure");
            AorInputField name = Play.Until(Map + "CollectWindow/Confirm/NameInput").GetComponent<AorInputField>();
            // The window fills the default name after it opens. Typing before that could be
            // overwritten.
            Play.Until(() => name.text != "", "no name");
            Assert.Equal(point.name, name.text);
            Play.Do("input " + Map + "CollectWindow/Confirm/NameInput 北田", "click " + Map + "CollectWindow/Confirm/Btn_Sure");
            int u = MapModel.Inst.MyCityPosX, v = MapModel.Inst.MyCityPosY + 1;
            // the list shows what the server's answers added, as a user opens it once the save is answered
            Play.Until(() => FavoriteWindowModel.Inst.PosInFavorite(u, v), "not saved");

            Play.Do("click " + Map + "MapTopUIPanel/favoriteBtn");
            GameObject list = Play.Until(Map + "FavoriteWindow/ListPanel/ScrollList");
            // Each bookmark row shows its name in an AorInputField. Rows are built after the list
            // opens, so it is polled.
            Play.Until(() => System.Array.Exists(list.GetComponentsInChildren<AorInputField>(), f => f.text == "北田"), "the bookmark is not listed");
            Assert.Contains(FavoriteWindowModel.Inst.FavoriteDataList, b => b.name == "北田" && b.u == u && b.v == v);
        }

        [Fact]
        public void AMarchWithNoHeroesIsRefusedWithItsMessage()
        {
            OnTheMap();
            TapTheResourcePointAboveTheCity();
            Play.Do("click " + Menu + "1");
            Play.Until(Go);
            Play.Do("click " + Go);
            Assert.Equal(Lang.get("Formation_Tip1"), PopMessage());
            // A refused march must leave formation 1 untouched.
            Assert.Equal(FormationState.NotEdited, FormationManager.Instance.FormationDic[1].CurrentState);
        }

        [Fact]
        public void AnArmyMarchedToAResourcePointGathersAndComesBackWithIt()
        {
            OnTheMapWithAnArmy(null);
            MapResourseConfig point = TapTheResourcePointAboveTheCity();
            // the point's resource: farms (odd u) give forage, lumber yards wood
            ResType gathered = (ResType)(int)point.output[0];
            int had = Have(gathered);
            FormationData army = FormationManager.Instance.FormationDic[1];
            Play.Do("click " + Menu + "1");
            Play.Until(Go);
            Play.Do("click " + Go);
            Play.Until(() => army.CurrentState == FormationState.March, "the army does not march");
            Play.Until(() => army.CurrentState == FormationState.Collect, "the army does not gather");
            // The equality is exact. Any other income of this resource during the march would stop
            // it from ever holding.
            Play.Until(() => Have(gathered) == had + (int)point.output[1], "the resource is not brought home");
            // The resource is only credited once the army is home, so by then it must be Idle.
            Assert.Equal(FormationState.Idle, army.CurrentState);
        }

        /// <summary>
        /// A guild member's login asks the states of the guild's towns (SociatyData.InitMySociatyTown): it is answered, with no error shown
        /// </summary>
        [Fact]
        public void AGuildMembersLoginIsAnsweredTheTownsStates()
        {
            string user = NewRole();
            Screen.GuildCreated("Logins");
            Screen.LoginAgain(user);
            // This gives the login's requests time to be answered before errors and pop-ups are
            // checked.
            Play.Do("wait 60");
            Assert.DoesNotContain("get_towns_state", Play.Errors());
            // Any pop-up message would show under Lbl_Content.
            Assert.False(Screen.Shown("Lbl_Content"));
        }

        /// <summary>
        /// The top bar's windows: the minimap names the capital of the area where the map looks and takes the map to the coordinates typed in it;
        /// day and night shows the time of day that the server's time gives; the town equipment lists a row for each of its table's
        /// </summary>
        [Fact]
        public void TheTopBarsMinimapDayAndNightAndTownEquipment()
        {
            OnTheMap();
            Play.Do("click " + Map + "MapTopUIPanel/miniMapBtn");
            MapAreaConfig area = MapModel.Inst.GetAreaForUV(MapModel.Inst.MyCityPosX, MapModel.Inst.MyCityPosY);
            // The minimap names the area's capital town by the area's CapitalID.
            Assert.Equal(MapTownModel.Inst.TownDataS[area.CapitalID].config.name, Play.Text(Map + "MapMiniWindow/TopPanel/WritingSizeFitter/AreaName"));
            Play.Do("input " + Map + "MapMiniWindow/TopPanel/InputX 6", "input " + Map + "MapMiniWindow/TopPanel/InputY 2", "click " + Map + "MapMiniWindow/TopPanel/GoToBtn");
            MapTileView map = MapModel.Inst.GetMapViewCotroller().mapView;
            // logicIndexU/V is the tile the map looks at, so it changes once the jump is done.
            Play.Until(() => map.logicIndexU == 6 && map.logicIndexV == 2, "the map does not go to 6, 2");

            Play.Do("click " + Map + "MapTopUIPanel/activeBtns/DayAndNightBtn");
            Assert.Equal(DayAndNightModel.Inst.GetCurrConfig().name, Play.Text(Map + "MapDayAndNightWindow/Panel/Info/Bg_Value/Txt_Value"));
            Play.Do("click " + Map + "MapDayAndNightWindow/Mask", "click " + Map + "MapTopUIPanel/activeBtns/Btn_MapTownEquip");
            Assert.Equal(YoukiaCore.ConfigManager.Instance.GetConfigDic<MapTownEquipConfig>().Length, Play.Until(Map + "MapTownEquipShowWindow/AllCitys").transform.childCount);
        }

        /// <summary>
        /// The role's own city on the map: its menu's 更改外观 lists the city's skins; a locked one is unlocked for what its row asks and worn
        /// </summary>
        [Fact]
        public void TheOwnCitysMenuUnlocksAndWearsASkin()
        {
            OnTheMap();
            MapTileView map = MapModel.Inst.GetMapViewCotroller().mapView;
            // Tapping before the city's tile is drawn would bring up an empty tile's menu.
            Play.Until(() => TileMapData.IsPlayerCity(map.GetDataForUV(MapModel.Inst.MyCityPosX, MapModel.Inst.MyCityPosY)), "the city is not on the map");
            TapTile(MapModel.Inst.MyCityPosX, MapModel.Inst.MyCityPosY);
            Assert.Equal("更改外观", Play.Text(Menu + "0/Writing"));
            Play.Do("click " + Menu + "0");
            Play.Until(Map + "MapCitySkinView/Scrolllist/Grid/1");
            int money = Have(ResType.Res_Money);
            // A locked skin is bought with the first press of Button. The second press, below,
            // wears it.
            Play.Do("click " + Map + "MapCitySkinView/Scrolllist/Grid/1", "click " + Map + "MapCitySkinView/Button");
            Play.Until(() => Have(ResType.Res_Money) == money - 2000, "the skin is not paid for");
            Play.Do("click " + Map + "MapCitySkinView/Button");
            Play.Until(() => ResSkinModel.Inst.mineCitySkinSid == 1002, "the skin is not worn");
            Assert.True(Play.Until(Map + "MapCitySkinView/Scrolllist/Grid/1/GrayPanel/UsingTag").activeInHierarchy);
        }

        /// <summary>
        /// A marching army tapped on the map (its army object) shows its menu: 部队查看 shows its formation, 加速 (MapArmyFuncWindow, at the mall's
        /// price) halves the time left, 行军召回 turns it home
        /// </summary>
        [Fact]
        public void AMarchingArmysMenuShowsItSpeedsItUpAndCallsItBack()
        {
            OnTheMapWithAnArmy(null);
            // a resource point far along the row above the cities
            TapTile(999, 1);
            Play.Do("click " + Menu + "1");
            Play.Until(Go);
            Play.Do("click " + Go);
            FormationData formation = FormationManager.Instance.FormationDic[1];
            Play.Until(() => formation.CurrentState == FormationState.March, "the army does not march");
            // This is read through a function so each call sees the queue's current data,
            // including the end time after a speed-up.
            System.Func<MapArmyData> army = () => (MapArmyData)MSGQuequeManager.Inst.GetMSGQueue(1, MSGQueueType.Formation).Arg;
            // Going back to the city brings the army that just left on screen, so armyObj can be
            // found and tapped.
            Play.Do("input " + Map + "MapTopUIPanel/InputX " + MapModel.Inst.MyCityPosX, "input " + Map + "MapTopUIPanel/InputY " + MapModel.Inst.MyCityPosY,
                "click " + Map + "MapTopUIPanel/locateBtn", "wait 30");
            Play.Until("armyObj");
            Play.Do("tap armyObj");
            Assert.Equal(Lang.get("Map_Func_Name_" + (int)PlayerMapFunc.BuDuiChaKan), Play.Text(Menu + "0/Writing"));
            // its float's power: the role's (get_role_by_id), its heroes' in formation
            Play.Until(() => Play.Text("FunctionCircle/MarchInfoPanel/Txt_power") == Lang.get("MarchInfoPanel_1", FormationManager.Instance.GetAllFightingInFormation()), "the march's power is not the role's");

            Play.Do("click " + Menu + "0");
            Assert.Contains(formation.PositionDataArray[0].roleData.baseConfig.name, Play.Text(Map + "CheckFormationWindow/Army/0/Army/down/name"));
            Play.Do("click " + Map + "CheckFormationWindow/btn_close");

            // Both values are taken before the speed-up, to measure its effect.
            int rmb = Have(ResType.Res_Rmb), left = army().endTime - YoukiaCore.TimeKit.GetSecondTime();
            Play.Do("click " + Menu + "2", "click " + Map + "MapArmyFuncWindow/Confirm/Btn_Sure");
            Play.Until(() => army().UseSpeedItemCount == 1, "the army is not sped up");
            // The ±3 seconds cover the time between reading left and the server's answer. For
            // example, left = 600 gives 297..303.
            Assert.InRange(army().endTime - YoukiaCore.TimeKit.GetSecondTime(), left / 2 - 3, left / 2 + 3);
            // Each speed-up is expected to cost exactly 10 Res_Rmb.
            Assert.Equal(rmb - 10, Have(ResType.Res_Rmb));

            // Button 1 of the army's menu is the call-back. It is confirmed in the same window.
            Play.Do("click " + Map + "MapArmyFuncWindow/Confirm/btn_close", "click " + Menu + "1", "click " + Map + "MapArmyFuncWindow/Confirm/Btn_Sure");
            Play.Until(() => formation.CurrentState == FormationState.March_GoBack, "the army is not called back");
        }

        /// <summary>
        /// An empty tile's 迁城 (MapCityMoveWin) moves the city there for its cost in gold: the city stands at the new point on the map
        /// </summary>
        [Fact]
        public void TheCityMovesToAnEmptyTile()
        {
            OnTheMap();
            // Row 300 in the city's column is expected to be empty, so the menu's first button is
            // 迁城.
            int u = MapModel.Inst.MyCityPosX, v = 300, gold = Have(ResType.Res_Rmb);
            TapTile(u, v);
            Assert.Equal(Lang.get("Map_Func_Name_" + (int)PlayerMapFunc.QianCheng), Play.Text(Menu + "0/Writing"));
            Play.Do("click " + Menu + "0", "click " + Map + "MapCityMoveWin/moveNode/SureButton");
            // MyCityPosY changes only after the move is answered, so the cost is checked after
            // this.
            Play.Until(() => MapModel.Inst.MyCityPosY == v, "the city is not moved");
            // The cost is kept as a string in the global definitions and parsed here.
            Assert.Equal(gold - int.Parse(GameUtils.GetGlobalDef(GlobalDef.Advance_CityMoveCost)), Have(ResType.Res_Rmb));
            MapTileView map = MapModel.Inst.GetMapViewCotroller().mapView;
            Play.Until(() => TileMapData.IsPlayerCity(map.GetDataForUV(u, v)), "the city is not drawn at its new point");
        }
    }
}
