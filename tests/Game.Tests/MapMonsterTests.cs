using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.WorldMapTests;

namespace Game.Tests
{
    /// <summary>
    /// The map's monsters, bosses and event stations, on the row above the resource points
    /// </summary>
    public class MapMonsterTests
    {
        /// <summary>
        /// The point of the kind given (exactly that class) nearest the role's city, among those the map has loaded around it
        /// </summary>
        static T Nearest<T>() where T : MapTileData
        {
            T found = null;
            // Play.Until retries the query until a point turns up, and the assignment keeps the
            // last result. The exact type match keeps subclasses of T out. Distance is taken in
            // tile coordinates (u, v) from the role's city.
            Play.Until(() => (found = MapModel.Inst.GetAllTileDataMap().Where(d => d.GetType() == typeof(T)).Cast<T>()
                .OrderBy(d => Vector2.Distance(MapModel.Inst.myCityMapPos, new Vector2(d.u, d.v))).FirstOrDefault()) != null, "no " + typeof(T).Name + " near the city");
            return found;
        }

        /// <summary>
        /// Formation 1 (ten soldiers) sent on the point from its menu's 攻击 (item 1 of BtnS, or the button given): it marches, fights there and comes home
        /// </summary>
        static FormationData Attack(MapTileData point, string button = "BtnS/1")
        {
            // The menu root is the button path up to its slash, so "BtnS2/0" taps the tile with
            // "BtnS2/" as its menu.
            TapTile(point.u, point.v, button.Split('/')[0] + "/");
            Assert.Equal("攻击", Play.Text("FunctionCircle/" + button + "/Writing"));
            Play.Do("click FunctionCircle/" + button);
            Play.Until(Go);
            Play.Do("click " + Go, "wait 10");
            // a new role's army short of the soldiers advised is asked whether it goes all the same
            if (GameObject.Find(PopSure) != null)
            {
                Play.Do("click " + PopSure);
            }
            // Formation 1 is the army that was sent.
            FormationData army = FormationManager.Instance.FormationDic[1];
            // Waiting for March first matters: the army is Idle before it sets out, so waiting for
            // Idle alone would pass at once.
            Play.Until(() => army.CurrentState == FormationState.March, "the army does not march");
            // 30 seconds covers the march out, the fight and the way home.
            Play.Until(() => army.CurrentState == FormationState.Idle, "the army does not come home", 30);
            return army;
        }

        /// <summary>
        /// A monster near the city: 查看 shows its level and drops (MapMonsterInfoWindow); 攻击 sends formation 1, which beats it on the map's
        /// battlefield (the formation against the monster's battle role), loses soldiers, brings home one of each drop (AwardConfig of its
        /// dropItemRes)
        /// </summary>
        [Fact]
        public void AMonsterBeatenGivesItsDrops()
        {
            OnTheMapWithAnArmy(null, 10);
            MapTileMonsterData monster = Nearest<MapTileMonsterData>();
            TapTile(monster.u, monster.v);
            Play.Do("click " + Menu + "0");
            Assert.Equal("<color=#fa4e4e>黄巾贼</color> 1级", Play.Text(Map + "MapMonsterInfoWindow/Confirm/Panel/Title/Text"));
            Play.Do("click " + Map + "MapMonsterInfoWindow/Confirm/btn_close");

            string[] drops = monster.Config.DropItemRes;
            // The counts are read before the attack, so each drop is checked against its count
            // plus one.
            int[] had = drops.Select(d => BagManager.Inst.GetItemDataCountBySid(long.Parse(d))).ToArray();
            FormationData army = Attack(monster);
            for (int i = 0; i < drops.Length; i++)
            {
                Play.Until(() => BagManager.Inst.GetItemDataCountBySid(long.Parse(drops[i])) == had[i] + 1, "the drop " + drops[i] + " is not brought home");
            }
            // At least one of the ten soldiers is lost, and the army is not wiped out.
            Assert.InRange(army.GetRoleList()[0].CurrentSoldierCount, 1, 9);

        }

        /// <summary>
        /// A boss of 讨伐首领 near the city: formation 1 fights it and kills some of its soldiers; its page (MapMonsterBossInfoWindow) then
        /// ranks the role by the soldiers killed and shows what is left of the boss; 排行奖励 lists its RankAward rows
        /// </summary>
        [Fact]
        public void ABossRanksTheRolesBySoldiersKilled()
        {
            OnTheMapWithAnArmy(null, 10);
            MapTileMonster2Data boss = Nearest<MapTileMonster2Data>();
            Attack(boss);
            TapTile(boss.u, boss.v);
            Play.Do("click " + Menu + "0");
            string page = Map + "MapMonsterBossInfoWindow/";
            Play.Until(page + "Part3/RankList/Grid/0/Name");
            Assert.Equal(RoleName, Play.Text(page + "Part3/RankList/Grid/0/Name"));
            int killed = int.Parse(Play.Text(page + "Part3/RankList/Grid/0/Info2"));
            // The boss lost at least one soldier, and no more than its whole count.
            Assert.InRange(killed, 1, boss.Config.RecommendSoliderNum);
            Assert.Equal("1", Play.Text(page + "Part3/MyOrder/Text"));
            // What is left, out of the whole: with 1000 soldiers and 120 killed this reads 880 of
            // 1000.
            Assert.Equal(Lang.get("Activity_NanManRuQin_Tip3", boss.Config.RecommendSoliderNum - killed, boss.Config.RecommendSoliderNum), Play.Text(page + "Part1/Num1"));
            // the slider reads the map's point, which the fight's map_change brought up to date
            Assert.Equal(boss.Config.RecommendSoliderNum - killed, Play.Until(page + "Part1/Slider").GetComponent<UnityEngine.UI.Slider>().value);
            Play.Do("click " + page + "Part3/ShowAwardBtn");
            // its two RankAward rows (first place; second to third), each with its place's image
            Play.Until(Map + "MapMonsterBossRankAwardWindow/AwardList/Grid/1/RankImage");
        }

        /// <summary>
        /// An event station near the city: 攻击 (its menu's first button) sends formation 1, which beats the station's garrison; the station loses
        /// the soldiers killed from its value (MapBuildingConfig hpValue), which its float (MapEventInfoPanel) shows once the map asks for its points again;
        /// the menu's float panels wake with no error
        /// </summary>
        [Fact]
        public void AStationFoughtLosesItsValue()
        {
            OnTheMapWithAnArmy(null, 10);
            MapTileYuanshaoStationData station = Nearest<MapTileYuanshaoStationData>();
            int whole = station.GetMaxHp(station.Lv);
            // A station not yet fought is whole, so any later value below this shows the fight's
            // losses.
            Assert.Equal(whole, station.BuildingValue);
            Attack(station, "BtnS2/0");
            // the camera moved away and back: the map asks for the points near it again
            Play.Do("input " + Map + "MapTopUIPanel/InputX " + (station.u + 30), "click " + Map + "MapTopUIPanel/locateBtn", "wait 60");
            TapTile(station.u, station.v, "BtnS2/");
            string shown = Play.Text("FunctionCircle/MapEventInfoPanel/BuildingValueProgress/ProgressValue");
            Assert.StartsWith(Lang.get("YuanShaoStationUI_BuildValue"), shown);
            // The text after the label splits at '/': "80/100" gives value[0] "80" (left) and
            // value[1] "100" (whole).
            string[] value = shown.Substring(Lang.get("YuanShaoStationUI_BuildValue").Length).Split('/');
            Assert.Equal(whole.ToString(), value[1]);
            // At least one garrison soldier was killed, so the value left is below the whole.
            Assert.InRange(int.Parse(value[0]), 0, whole - 1);
            // Waking the float panels logs no error.
            Assert.Equal("", Play.Errors());
        }
    }
}
