using UnityEngine;
using Xunit;
using static Game.Tests.WorldMapTests;

namespace Game.Tests
{
    /// <summary>
    /// Another role's city on the world map: the attack on it, the spy's report, the defender's warning (a class of its own: its two
    /// roles' cities stand side by side, so that the marches stay short)
    /// </summary>
    public class RoleCityTests
    {
        /// <summary>
        /// Counts neighbours across the tests in this class, so that each one gets a different
        /// name.
        /// </summary>
        static int others;

        /// <summary>
        /// A second role (its city founded next to the last one) made while the first is on the main page
        /// </summary>
        static OtherPlayer Neighbour(out string name)
        {
            // A digit character from the counter plus the last five digits of the ticks. For
            // example, the third neighbour at ticks ending in 12345 is named 邻三12345.
            name = "邻" + "零一二三四五六七八九"[++others % 10] + System.DateTime.Now.Ticks % 100000;
            return new OtherPlayer("rolecity" + System.DateTime.Now.Ticks, name, 2);
        }

        /// <summary>
        /// The newest report in the mail's report list, opened from the map page: the path of its report window
        /// </summary>
        static string NewestReport()
        {
            Play.Do("click " + Map + "TS_MainButtomView/DownMoveNode/ChatView/Button");
            Play.Until("MailView/Window#/Scroll/Grid/0");
            Play.Do("click MailView/Window#/Scroll/Grid/0");
            Play.Until("BattleReportView/Window#/Panel");
            return "BattleReportView/Window#/Panel/";
        }

        /// <summary>
        /// 出征 on another role's city: the army fights the city (it holds no formation, so it falls), the defender is warned of the army and gets its
        /// report, the attacker's report shows the win over the city's owner, and the army brings home a tenth of each of its resources
        /// </summary>
        [Fact]
        public void AnArmyMarchedOnAnotherRolesCityBeatsItAndBringsItsPlunderHome()
        {
            OtherPlayer enemy = null;
            string name = null;
            OnTheMapWithAnArmy(() => enemy = Neighbour(out name));
            int forage = Have(ResType.Res_Forage);
            // A point packs x + y * 1000. For example, 45123 is the tile at x 123, y 45.
            TapTile(enemy.CastlePoint % 1000, enemy.CastlePoint / 1000);
            Assert.Equal(Lang.get("Map_Func_Name_" + (int)PlayerMapFunc.ChuZheng), Play.Text(Menu + "2/Writing"));
            Play.Do("click " + Menu + "2");
            Play.Until(Go);
            Play.Do("click " + Go);
            Play.Until(() => Have(ResType.Res_Forage) > forage, "no plunder is brought home", 20);
            // The plunder is a tenth of the enemy's forage, which starts at the settings' value.
            // With forage at 5000, the army brings home 500.
            Assert.Equal(int.Parse(Play.Settings["forage"]) / 10, Have(ResType.Res_Forage) - forage);
            Assert.Contains("army_state", enemy.Pushes());
            Assert.Contains("battle_report", enemy.Pushes());
            string report = NewestReport() + "BattleReport/";
            Assert.Equal(name, Play.Text(report + "root/Right/Role/name"));
            Assert.Contains(name, Play.Text(report + "ThemeRoot/Coord"));
            Assert.Equal("", Play.Errors());
        }

        /// <summary>
        /// 出征 on a city whose owner has a formation at home with soldiers (10 recruited, its first hero in formation 1, by requests): the two
        /// formations fight, each loses soldiers, and each role has its report of the fight
        /// </summary>
        [Fact]
        public void AnArmyFightsTheFormationThatHoldsTheCityAndBothLoseSoldiers()
        {
            OtherPlayer enemy = null;
            string name = null;
            OnTheMapWithAnArmy(() =>
            {
                enemy = Neighbour(out name);
                // Finds the "storage" entry in get_user's reply; the card uid used below is read
                // from inside it.
                ErlArray storage = (ErlArray)System.Array.Find(((ErlArray)enemy.Send("/game/role/get_user").getValue("msg")).Value, v => ((ErlArray)v).Value[0].getValueString() == "storage");
                string card = ((ErlArray)((ErlArray)((ErlArray)storage.Value[1]).Value[2]).Value[0]).Value[1].getValueString();
                enemy.Send("/game/building_port/barracks", "building_sid", "32401", "num", 10, "type", 1);
                enemy.Send("/game/garray_port/change_card", "card_uid", card, "gid", 1, "index", 1);
            });
            FormationData formation = FormationManager.Instance.FormationDic[1];
            int soldiers = formation.GetSoldierInFormation();
            TapTile(enemy.CastlePoint % 1000, enemy.CastlePoint / 1000);
            Play.Do("click " + Menu + "2");
            Play.Until(Go);
            Play.Do("click " + Go);
            Play.Until(() => formation.GetSoldierInFormation() < soldiers, "the army loses no soldiers", 20);
            Assert.Contains("garray_change", enemy.Pushes());
            Assert.Contains("battle_report", enemy.Pushes());
            string report = NewestReport() + "BattleReport/";
            Assert.Equal(name, Play.Text(report + "root/Right/Role/name"));
            // The defender had 10 soldiers, so anything other than 10/10 means it lost some.
            Assert.NotEqual("10/10", Play.Text(report + "root/Right/Role/Sld_Exp/soldierCount"));
            Assert.Equal("", Play.Errors());
        }

        /// <summary>
        /// 侦查 on another role's city, paid in gold: the spy's report shows the city's owner and what it holds
        /// </summary>
        [Fact]
        public void ASpyOnAnotherRolesCityReportsItsOwnerAndResources()
        {
            OtherPlayer enemy = null;
            string name = null;
            OnTheMap(() => enemy = Neighbour(out name));
            int gold = Have(ResType.Res_Rmb);
            TapTile(enemy.CastlePoint % 1000, enemy.CastlePoint / 1000);
            Play.Do("click " + Menu + "1");
            Play.Until(PopSure);
            Play.Do("click " + PopSure);
            // SpyOnCost is written as parts joined by '+', and the amount paid is the part after
            // the '+'.
            Play.Until(() => Have(ResType.Res_Rmb) == gold - int.Parse(GameUtils.GetGlobalDef(GlobalDef.SpyOnCost).Split('+')[1]), "the spy is not paid for");
            string report = NewestReport() + "InvestigationReport/";
            Assert.Equal(name, Play.Text(report + "root/Right/Role/name"));
            // The enemy has spent no forage, so the report shows the settings' starting value.
            Assert.Equal(Play.Settings["forage"], Play.Text(report + "AwardScroll/ResourcePanel/ResourceGrid/ResourcePrefab(Clone)/Value"));
            Assert.Equal("", Play.Errors());
        }

        /// <summary>
        /// An army marching on the role's city shows the top bar's warning: CityEarlyWarningWindow lists it with its role (get_warning_role); the city
        /// falls (it holds no formation) and its report's 复仇, once the enemy's city has moved, finds where it went for a 复仇令
        /// </summary>
        [Fact]
        public void TheDefenderIsWarnedOfTheArmyAndItsReportsRevengeFindsTheEnemysMovedCity()
        {
            OtherPlayer enemy = null;
            string name = null;
            // New roles start with the settings' goods, so this must come before the roles are
            // made: each one starts with one 5243, the 复仇令 that revenge uses.
            Play.Settings["goods"] += "+5243*1";
            OnTheMap(() => enemy = Neighbour(out name));
            int home = MapModel.Inst.MyCityPosInt;
            // Keeps home's x and sets y to 10. For example, home 45123 sends the enemy's city to
            // 10123.
            enemy.Send("/game/role/move_castle", "point", (home % 1000 + 10 * 1000).ToString());
            enemy.Send("/game/fight/marching_role", "gid", 1, "point", home.ToString());
            Play.Until(Map + "MapTopUIPanel/activeBtns/Button3");
            Play.Do("click " + Map + "MapTopUIPanel/activeBtns/Button3");
            Assert.Equal(name, Play.Text(Map + "CityEarlyWarningWindow/ListPanel/ScrollList/Grid/0/root/Txt_1/Text"));
            Play.Do("click " + Map + "CityEarlyWarningWindow/closeBtn");

            // The enemy's report list shows when the fight has happened.
            Play.Until(() => ((ErlArray)enemy.Send("/game/battle_report/get_reports", "max", "0").getValue("msg")).Value.Length > 0, "the army does not fight", 20);
            // The 复仇令 is still unused before the revenge.
            Assert.Equal(1, BagManager.Inst.GetItemDataCountBySid(5243));
            RevengeFindsTheMovedCity(enemy, home, NewestReport() + "BattleReport/BtnGrid/BtnRevenge");
        }

        /// <summary>
        /// The enemy's city moves away from home; the 复仇 button, confirmed, uses the role's 复仇令 to find it
        /// </summary>
        static void RevengeFindsTheMovedCity(OtherPlayer enemy, int home, string revenge)
        {
            // Keeps home's x and sets y to 20, so the enemy's city is no longer where the report
            // saw it.
            enemy.Send("/game/role/move_castle", "point", (home % 1000 + 20 * 1000).ToString());
            Play.Do("click " + revenge);
            Play.Until(PopSure, 20);
            Play.Do("click " + PopSure);
            Play.Until(() => BagManager.Inst.GetItemDataCountBySid(5243) == 0, "the revenge item is not used");
            Assert.Equal("", Play.Errors());
        }

        /// <summary>
        /// A city beaten until its prosperity is gone (each defeat takes GlobalConfig Flourish_DeductionAfterFail of it) is exiled to another point; at
        /// its role's next login MapExlieWindow names the attacker and its point, and its 复仇, once the enemy's city has moved, finds it for a 复仇令
        /// </summary>
        [Fact]
        public void ACityBeatenUntilItsProsperityIsGoneIsExiledAndTheNextLoginShowsWhoDidIt()
        {
            OtherPlayer enemy = null;
            string name = null;
            Play.Settings["goods"] += "+5243*1";
            string user = NewRole();
            enemy = Neighbour(out name);
            int home = MapModel.Inst.MyCityPosInt, steps = 0;
            // both of the enemy's formations march on the city again and again (refused while out) until it moves
            Play.Until(() =>
            {
                // The marches are sent again on every 20th pass; marches sent while an army is
                // still out are refused.
                if (steps++ % 20 == 0)
                {
                    enemy.Send("/game/fight/marching_role", "gid", 1, "point", home.ToString());
                    enemy.Send("/game/fight/marching_role", "gid", 2, "point", home.ToString());
                }
                return MapModel.Inst.MyCityPosInt != home;
            }, "the city is not exiled", 60);

            // the login's windows (SpecialWindowModel) come once the tutorial is over: the role has gone through it (the server keeps its last step,
            // the map's introduction, which ends it again at each login), and comes back with the scene's teaching switch on
            GameNetBase.getNet<GuideNet>().SetStep(10012);
            try
            {
                StoryTests.ComeBackTaught(user);
                // An exiled city's prosperity is 0.
                Assert.Equal(0, Have(ResType.Res_Flourish));
                string window = "MapExlieWindow/Panel/";
                Play.Until(window + "Btn2", 20);
                Assert.Equal(name, Play.Text(window + "Tip/name"));
                // The attacker's point is shown as x, y unpacked from CastlePoint.
                Assert.Equal("(" + Lang.get("Common_PositionShow", enemy.CastlePoint % 1000, enemy.CastlePoint / 1000) + ")", Play.Text(window + "Tip/pos"));
                RevengeFindsTheMovedCity(enemy, home, window + "Btn2");
            }
            finally
            {
                // The teaching switch is turned off even when an assertion fails, so the next test
                // does not start with it on.
                Main.Inst.IsShowTeach = false;
            }
        }
    }
}
