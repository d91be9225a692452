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

        static int roles;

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
    }
}
