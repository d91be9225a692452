using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The world map (issue 11): the map page around the role's city, bookmarks, marches that gather, towns' donations
    /// </summary>
    public class WorldMapTests
    {
        const string Main = "__AorUISystem/AorUICanvas#/AorUIStage#/MainLayer/";
        const string Map = Main + "MapViewPage/";
        const string PopContent = "__AorUISystem/AorUICanvas#/AorUIStage#/Layer1/PopWindow/Confirm/Lbl_Content";
        const string PopSure = "__AorUISystem/AorUICanvas#/AorUIStage#/Layer1/PopWindow/Confirm/Op/Btn_Sure";

        static int roles;

        /// <summary>
        /// The forage the client counts for the role (PlayerModel is internal to the game's assembly)
        /// </summary>
        static int Forage()
        {
            System.Type model = typeof(Main).Assembly.GetType("PlayerModel");
            object inst = model.GetProperty("Inst").GetValue(null);
            return System.Convert.ToInt32(model.GetMethod("GetCoinCount", new[] { typeof(ResType) }).Invoke(inst, new object[] { ResType.Res_Forage }));
        }

        /// <summary>
        /// Runs frames (the server's replies and pushes arriving between them) until the condition holds
        /// </summary>
        static void Wait(System.Func<bool> done, int seconds = 10)
        {
            System.DateTime end = System.DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(System.DateTime.Now < end, "timed out");
                EngineLoop.Step();
                System.Threading.Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Logs in a new account, names its role and picks a country, as a user clicks
        /// </summary>
        static void NewRole()
        {
            Play.Start();
            string id = (System.DateTime.Now.Ticks / 10000 % 100000000 + ++roles).ToString(), name = "";
            foreach (char c in id)
            {
                name += "零一二三四五六七八九"[c - '0'];
            }
            Play.Do("input " + Main + "TS_LoginPage/InputID map" + id, "click " + Main + "TS_LoginPage/LoginnButton");
            Play.Until(Main + "RoleSelectPage/Bottom/Btn_Sure");
            Play.Do("wait 30", "input " + Main + "RoleSelectPage/Bottom/InputField " + name, "click " + Main + "RoleSelectPage/Bottom/Btn_Sure");
            Play.Until(Main + "RoleCreatePage/okBtn");
            Play.Do("wait 30", "click " + Main + "RoleCreatePage/Country1", "click " + Main + "RoleCreatePage/okBtn");
            Wait(() => MapModel.Inst.myCityMapPos != Vector2.zero);
        }

        /// <summary>
        /// A new role on the world map
        /// </summary>
        static void OnTheMap()
        {
            NewRole();
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapViewPage);
            Play.Until(Main + "MapViewPage/MapTopUIPanel");
        }

        /// <summary>
        /// The resource point just above the role's city, as a tap on its tile fetches it
        /// </summary>
        static MapTileResourceData ResourcePointAboveTheCity()
        {
            MapTileResourceData point = null;
            GameNetBase.getNet<MapNet>().GetMapResInfo(MapUtils.UVToStr(MapModel.Inst.MyCityPosX, MapModel.Inst.MyCityPosY + 1), (object data) => point = (MapTileResourceData)data);
            Wait(() => point != null);
            return point;
        }

        [Fact]
        public void TheMapOpensAroundTheRolesCity()
        {
            OnTheMap();

            Vector2 city = MapModel.Inst.myCityMapPos;
            Assert.NotEqual(Vector2.zero, city);
            Assert.Equal(city.x.ToString(), Play.Until(Main + "MapViewPage/MapTopUIPanel/InputX").GetComponent<AorInputField>().text);
            Assert.Equal(city.y.ToString(), Play.Until(Main + "MapViewPage/MapTopUIPanel/InputY").GetComponent<AorInputField>().text);
        }
    

        [Fact]
        public void ABookmarkSavedIsListed()
        {
            OnTheMap();
            MapTileResourceData point = ResourcePointAboveTheCity();
            FavoriteWindowModel.Inst.OpenCollectePanel(point.u, point.v, new TileMapData45R { u = point.u, v = point.v, spriteId = point.spriteId }, null);
            Play.Until(Map + "CollectWindow/Confirm/Btn_Sure");
            AorInputField name = Play.Until(Map + "CollectWindow/Confirm/NameInput").GetComponent<AorInputField>();
            Wait(() => name.text != "");
            Assert.Equal(point.Config.name, name.text);
            Play.Do("input " + Map + "CollectWindow/Confirm/NameInput 北田", "click " + Map + "CollectWindow/Confirm/Btn_Sure");

            Play.Do("click " + Main + "MapViewPage/MapTopUIPanel/favoriteBtn");
            Assert.Equal("北田", Play.Until(Map + "FavoriteWindow/ListPanel/ScrollList/Grid/0/InputField").GetComponent<AorInputField>().text);
        }
    

        [Fact]
        public void AnArmyMarchedToAResourcePointGathersAndComesBackWithIt()
        {
            OnTheMap();
            MapTileResourceData point = ResourcePointAboveTheCity();
            int forage = Forage();
            FormationData army = FormationManager.Instance.FormationDic[1];

            // what the formation choice of the point's gather function sends
            GameNetBase.getNet<MapNet>().ArmyToMonsterRes(1, point.GetPosInt.ToString(), null);
            Wait(() => army.CurrentState == FormationState.March);
            Wait(() => army.CurrentState == FormationState.Collect);
            Wait(() => army.CurrentState == FormationState.March_GoBack);
            Wait(() => Forage() == forage + (int)point.Config.output[1]);
            Assert.Equal(FormationState.Idle, army.CurrentState);
        }

        [Fact]
        public void MarchesTheServerRefusesShowTheirMessage()
        {
            OnTheMap();
            MapTileResourceData point = ResourcePointAboveTheCity();

            GameNetBase.getNet<MapNet>().ArmyToMonsterRes(1, MapUtils.UVToStr(MapModel.Inst.MyCityPosX, MapModel.Inst.MyCityPosY + 2), null);
            Assert.Equal(Lang.get("Receive_error_point_error"), Play.Text(PopContent));
            Play.Do("click " + PopSure);

            GameNetBase.getNet<MapNet>().ArmyToMonsterRes(1, point.GetPosInt.ToString(), null);
            GameNetBase.getNet<MapNet>().ArmyToMonsterRes(1, point.GetPosInt.ToString(), null);
            Assert.Equal(Lang.get("Receive_error_army_out"), Play.Text(PopContent));
        }

        [Fact]
        public void DonationsToATownAreCountedUpToItsLevelsMost()
        {
            OnTheMap();
            MapTownLvConfig level = MapTownModel.Inst.TownDataS[1].GetCurrTownLvConfig();
            int done = -1, forage = Forage();
            GameNetBase.getNet<MapNet>().GetTownAllDonateNum(1, (int n) => done = n);
            Wait(() => done >= 0);

            int counted = -1;
            GameNetBase.getNet<MapTownNet>().MaprTownDonate(1, level.DonateSids[0], (object reply) => counted = int.Parse(((ErlArray)reply).Value[1].getValueString()));
            Wait(() => counted == done + 1);
            int after = -1;
            GameNetBase.getNet<MapNet>().GetTownAllDonateNum(1, (int n) => after = n);
            Wait(() => after == done + 1);

            for (int i = counted; i < level.maxDonateTime; i++)
            {
                GameNetBase.getNet<MapTownNet>().MaprTownDonate(1, level.DonateSids[0], null);
            }
            GameNetBase.getNet<MapTownNet>().MaprTownDonate(1, level.DonateSids[0], null);
            Assert.Equal(Lang.get("Receive_error_donate_max"), Play.Text(PopContent));
        }
    }
}
