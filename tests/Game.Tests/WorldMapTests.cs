using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The world map (issue 11): the map page around the role's city, bookmarks, marches that gather, towns' donations
    /// </summary>
    public class WorldMapTests
    {
                const string Map = "MapViewPage/";
        const string PopContent = "PopWindow/Confirm/Lbl_Content";
        const string PopSure = "PopWindow/Confirm/Op/Btn_Sure";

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
        /// The message of the pop-up window, once it shows one
        /// </summary>
        static string PopMessage()
        {
            Text content = Play.Until(PopContent).GetComponent<Text>();
            Play.Until(() => content.text != "", "no message");
            return content.text;
        }

        /// <summary>
        /// A new role on the world map, reached from the main page's map button
        /// </summary>
        static void OnTheMap()
        {
            string id = (System.DateTime.Now.Ticks / 10000 % 100000000 + ++roles).ToString(), name = "";
            foreach (char c in id)
            {
                name += "零一二三四五六七八九"[c - '0'];
            }
            Play.NewRole("map" + id, name);
            Play.Do("click TS_MainPage/TS_MainButtomView/DownMoveNode/mapViewBtn");
            Play.Until(Map + "MapTopUIPanel");
        }

        /// <summary>
        /// The resource point just above the role's city, as a tap on its tile fetches it
        /// </summary>
        static MapTileResourceData ResourcePointAboveTheCity()
        {
            MapTileResourceData point = null;
            GameNetBase.getNet<MapNet>().GetMapResInfo(MapUtils.UVToStr(MapModel.Inst.MyCityPosX, MapModel.Inst.MyCityPosY + 1), (object data) => point = (MapTileResourceData)data);
            Play.Until(() => point != null, "no resource point");
            return point;
        }

        [Fact]
        public void TheMapOpensAroundTheRolesCity()
        {
            OnTheMap();

            Vector2 city = MapModel.Inst.myCityMapPos;
            Assert.NotEqual(Vector2.zero, city);
            Assert.Equal(city.x.ToString(), Play.Until(Map + "MapTopUIPanel/InputX").GetComponent<AorInputField>().text);
            Assert.Equal(city.y.ToString(), Play.Until(Map + "MapTopUIPanel/InputY").GetComponent<AorInputField>().text);
        }


        [Fact]
        public void ABookmarkSavedIsListed()
        {
            OnTheMap();
            MapTileResourceData point = ResourcePointAboveTheCity();
            FavoriteWindowModel.Inst.OpenCollectePanel(point.u, point.v, new TileMapData45R { u = point.u, v = point.v, spriteId = point.spriteId }, null);
            Play.Until(Map + "CollectWindow/Confirm/Btn_Sure");
            AorInputField name = Play.Until(Map + "CollectWindow/Confirm/NameInput").GetComponent<AorInputField>();
            Play.Until(() => name.text != "", "no name");
            Assert.Equal(point.Config.name, name.text);
            Play.Do("input " + Map + "CollectWindow/Confirm/NameInput 北田", "click " + Map + "CollectWindow/Confirm/Btn_Sure");

            Play.Do("click " + Map + "MapTopUIPanel/favoriteBtn");
            Play.Until(Map + "FavoriteWindow/ListPanel/ScrollList");
            Assert.Contains(FavoriteWindowModel.Inst.FavoriteDataList, b => b.name == "北田" && b.u == point.u && b.v == point.v);

            // the server keeps it: the list fetched anew holds it
            FavoriteWindowModel.Inst.FavoriteDataList.Clear();
            bool fetched = false;
            GameNetBase.getNet<MapNet>().GetFavoriteInfo(() => fetched = true);
            Play.Until(() => fetched, "no bookmarks fetched");
            Assert.Contains(FavoriteWindowModel.Inst.FavoriteDataList, b => b.name == "北田" && b.u == point.u && b.v == point.v);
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
            Play.Until(() => army.CurrentState == FormationState.March, "the army does not march");
            Play.Until(() => army.CurrentState == FormationState.Collect, "the army does not gather");
            Play.Until(() => army.CurrentState == FormationState.March_GoBack, "the army does not come back");
            Play.Until(() => Forage() == forage + (int)point.Config.output[1], "the forage is not brought home");
            Assert.Equal(FormationState.Idle, army.CurrentState);
        }

        [Fact]
        public void MarchesTheServerRefusesShowTheirMessage()
        {
            OnTheMap();
            MapTileResourceData point = ResourcePointAboveTheCity();

            GameNetBase.getNet<MapNet>().ArmyToMonsterRes(1, MapUtils.UVToStr(MapModel.Inst.MyCityPosX, MapModel.Inst.MyCityPosY + 2), null);
            Assert.Equal(Lang.get("Receive_error_point_error"), PopMessage());
            Play.Do("click " + PopSure);

            GameNetBase.getNet<MapNet>().ArmyToMonsterRes(1, point.GetPosInt.ToString(), null);
            GameNetBase.getNet<MapNet>().ArmyToMonsterRes(1, point.GetPosInt.ToString(), null);
            Assert.Equal(Lang.get("Receive_error_army_out"), PopMessage());
        }

        [Fact]
        public void DonationsToATownAreCountedUpToItsLevelsMost()
        {
            OnTheMap();
            MapTownLvConfig level = MapTownModel.Inst.TownDataS[1].GetCurrTownLvConfig();
            int done = -1, forage = Forage();
            GameNetBase.getNet<MapNet>().GetTownAllDonateNum(1, (int n) => done = n);
            Play.Until(() => done >= 0, "no donation count");

            int counted = -1;
            GameNetBase.getNet<MapTownNet>().MaprTownDonate(1, level.DonateSids[0], (object reply) => counted = int.Parse(((ErlArray)reply).Value[1].getValueString()));
            Play.Until(() => counted == done + 1, "the donation is not counted");
            int after = -1;
            GameNetBase.getNet<MapNet>().GetTownAllDonateNum(1, (int n) => after = n);
            Play.Until(() => after == done + 1, "the count does not show the donation");

            for (int i = counted; i < level.maxDonateTime; i++)
            {
                GameNetBase.getNet<MapTownNet>().MaprTownDonate(1, level.DonateSids[0], null);
            }
            GameNetBase.getNet<MapTownNet>().MaprTownDonate(1, level.DonateSids[0], null);
            Assert.Equal(Lang.get("Receive_error_donate_max"), PopMessage());
        }
    }
}
