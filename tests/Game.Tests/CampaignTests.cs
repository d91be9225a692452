using System.Collections.Generic;
using System.Net.Sockets;
using BattleSystem;
using UnityEngine;
using Xunit;
using YoukiaCore;
using YoukiaUnity.App;

namespace Game.Tests
{
    /// <summary>
    /// Campaign levels and the battle's flow: soldiers recruited in the barracks, a hero put in the formation from the
    /// formation choice takes them (a formation marches only with soldiers); the server stand-in builds the level's battle from the
    /// level's rows, the battle page runs it, the server replays the orders for the result. Level 2 has one attempt a day.
    /// </summary>
    public class CampaignTests
    {
        /// <summary>
        /// Each path ends with '/' so a child's name is appended directly. Choice and the other
        /// short paths carry no Stage prefix.
        /// </summary>
        const string Stage = "__AorUISystem/AorUICanvas#/AorUIStage#/";
        const string Level = Stage + "MainLayer/LevelView/";
        internal const string Detail = Level + "LevelDetailWindow/Window#/";
        internal const string Choice = "SelectFormationWindow_Info/Op/Self/";
        const string Pop = Stage + "Layer1/PopWindow/Confirm/";

        /// <summary>
        /// Waits for the node before clicking, so the click is never sent while the window holding
        /// it is still opening.
        /// </summary>
        internal static void Click(string path)
        {
            Play.Until(path);
            Play.Do("click " + path);
        }

        /// <summary>
        /// A new role recruits soldiers at once in the barracks (the bubble over the idle barracks), opens the campaign from the main
        /// page and the level's detail on the level page
        /// </summary>
        internal static void LevelDetail(string account, int soldiers, long level)
        {
            LevelPage(account, soldiers);
            // The level's id is the child's name under levelRoot, so a level is reached by its id
            // rather than by its place in the list.
            Click(Level + "fbdi/lastRoot/levelRoot/" + level + "/icon");
        }

        /// <summary>
        /// A new role recruits soldiers at once in the barracks and opens the level page from the main page
        /// </summary>
        static void LevelPage(string account, int soldiers)
        {
            Recruit(account, soldiers);
            Click("TS_MainButtomView/RightView/FbButton");
        }

        /// <summary>
        /// A new role recruits soldiers at once in the barracks (the bubble over the idle barracks)
        /// </summary>
        internal static void Recruit(string account, int soldiers)
        {
            Play.NewRole(account, account);
            // The barracks' bubble is tapped only after the loading window over the main page has
            // gone, with a limit of 20.
            Play.Until(() => !LoadingController.IsShowLoading, "the loading window over the main page", 20);
            Click("FloatUIBackLayer#/10002/ActiveNode/BuildingFunctionHint/Tip/BuildingFunctionHint");
            Play.Until("BarracksWindow/Window#/Before/leftBtn");
            // The count is typed before the button is clicked in the same step, so the recruit
            // takes the number asked.
            Play.Do("input BarracksWindow/Window#/Before/chooseCount/InputField " + soldiers, "click BarracksWindow/Window#/Before/leftBtn");
            Click(Pop + "Op/Btn_Sure");
            // Waits on the model, not the window. The role is new, so its idle count reaches
            // exactly the number asked only once the recruit is answered.
            Play.Until(() => BarracksModel.Inst.Data.IdleSoldierCount == soldiers, "no soldiers recruited");
            Click("BarracksWindow/Window#/closeBtn");
        }

        /// <summary>
        /// On the formation choice, the first hero goes into formation 1 through its edit page
        /// </summary>
        internal static void HeroIntoTheFormation()
        {
            Click(Choice + "Btn_Edit");
            Click("FormationView/Panel/ShowFormationPanel/root/0/item(Clone)/0");
            Click("FormationSelectRoleView/ListPanelForHero/ScrollList/Content/0/BtnGet");
            Click("FormationView/closeBtn");
            // the formation choice shows the hero's soldiers once the formation's change is answered, as a user sees before marching
            Play.Until(() => Play.Text("SelectFormationWindow_Info/Army/FightValue/InfoRoot/soldierCountBg/soldierCount") != "0", "no soldiers shown in the formation");
        }

        /// <summary>
        /// A new role recruits soldiers, opens the level from the main page and fights it with its first hero in formation 1
        /// </summary>
        internal static void FightFromTheMainPage(string account, long levelId)
        {
            // Always 10 soldiers, as the other tests that use this helper expect.
            LevelDetail(account, 10, levelId);
            Click(Detail + "FightBtn");
            HeroIntoTheFormation();
            // The hero is already in the formation here, so marching raises no Formation_Tip1
            // prompt.
            Click(Choice + "Btn_Go");
        }

        [Fact]
        public void ALevelFoughtFromTheLevelPageEndsInTheResultOfTheSimulationAndShowsPassed()
        {
            LevelDetail("campaign", 10, 2);
            Assert.Equal("2.广宗之战", Play.Text(Detail + "UpNode/Title/Text"));
            Assert.Equal("1/1", Play.Text(Detail + "UpNode/FightNumBack/FightNum"));
            Click(Detail + "FightBtn");
            // Marching before any hero is placed must raise the Formation_Tip1 prompt. It is
            // dismissed before the hero goes in.
            Click(Choice + "Btn_Go");
            Assert.Equal(Lang.get("Formation_Tip1"), Play.Text(Pop + "Lbl_Content"));
            Play.Do("click " + Pop + "Op/Btn_Sure");

            HeroIntoTheFormation();
            Assert.Contains("关羽", Play.Text("SelectFormationWindow_Info/Army/0/Army/down/name"));
            Assert.Equal("10", Play.Text("SelectFormationWindow_Info/Army/FightValue/InfoRoot/soldierCountBg/soldierCount"));
            // All 10 recruited soldiers went with the hero, so none stay idle.
            Assert.Equal(0, BarracksModel.Inst.Data.IdleSoldierCount);
            Click(Choice + "Btn_Go");
            string over = Stage + "MainLayer/TS_BattlePage/GameOverView/Window#/";
            Play.Until(over + "BtnRoot/closeBtn", 60);
            ThreeKingdomsBattle battle = YKApplication.Instance.GetManager<BattleManager>().Battle;
            Assert.True(battle.IsEnd);
            // Camp 0 is the one whose win shows WinRoot, as the skip test also requires.
            Assert.Equal(0, battle.VictorCamp);
            // the attackers are formation 1: its hero with the soldiers he took; those who fell are gone from the formation
            BattleRole hero = Assert.Single(battle.Attackers);
            Assert.Equal("关羽", hero.Name);
            Assert.Equal(10, hero.Data[ERoleProperty.MaxTroops]);
            int left = (int)System.Math.Floor(hero.Data[ERoleProperty.Hp] / 100); // a rider's hp (SoldierConfig)
            // At least one soldier fell and at least one survived. For example, hp 735 gives
            // floor(7.35) = 7 left.
            Assert.InRange(left, 1, 9);
            // The formation's count changes only once the server's result is answered, so this
            // waits rather than reading it at once.
            Play.Until(() => FormationManager.Instance.FormationDic[1].GetRoleList()[0].CurrentSoldierCount == left, "the soldiers lost stay in the formation");
            Play.Until(over + "WinRoot");
            Assert.Null(GameObject.Find(over + "LoseRoot"));
            // the win shows the stars (no hero fell: three) and the hero's share of the level's experience (LevelConfig.Exp)
            Play.Until(over + "WinRoot/panelDown/grid/ItemPrefab(Clone)/exp_add_info", 20);
            Assert.Equal(3, GameObject.Find(over + "WinRoot/tittle/starRoot").transform.childCount);
            // The text carries a prefix before the amount, so only its end is compared.
            Assert.EndsWith("10", Play.Text(over + "WinRoot/panelDown/grid/ItemPrefab(Clone)/exp_add_info"));
            // the battle page showed the hero's box; the result's 战绩 tab lists his damage
            Assert.Equal("关羽", Play.Text(Stage + "MainLayer/TS_BattlePage/Content/MoveDownNode/RoleInfoGroup/RoleInfoBox0/Box/Name"));
            Play.Do("click " + over + "Btn2");
            Assert.Equal("关羽", Play.Text(over + "DataRoot/panelDown/grid/prefab(Clone)/name"));
            Assert.NotEqual("0", Play.Text(over + "DataRoot/panelDown/grid/prefab(Clone)/attackHurt"));

            // back on the level page the level shows its stars, its detail no attempt left
            Play.Do("click " + over + "BtnRoot/closeBtn");
            string stars = Level + "fbdi/lastRoot/levelRoot/2/starRoot/StarGrid";
            Play.Until(stars, 20);
            LevelItemData level = LevelModel.Instance.GetLevelItemData(2);
            Assert.Equal(LevelState.Passed, level.state);
            // The level's star grid has one child per star got.
            Assert.Equal(level.GotStarCount, GameObject.Find(stars).transform.childCount);
            // the chapter's first box opens with the stars won and gives its award (ChapterStarAwardsConfig)
            Click(Level + "LevelDownBox/BoxRoot/Box1");
            Assert.Equal("500", Play.Text(Stage + "Layer1/GetAwardWindow/Window#/Sv/grid/90005/bottonRightTextBG/Text"));
            Play.Do("click " + Stage + "Layer1/GetAwardWindow/Window#/sureBtn");
            // Chapter 1's claimed boxes now hold box 1.
            Assert.True(LevelModel.Instance.StarAwardDic[1].Contains(1));
            Click(Level + "fbdi/lastRoot/levelRoot/2/icon");
            // The day's single attempt is used.
            Assert.Equal("0/1", Play.Text(Detail + "UpNode/FightNumBack/FightNum"));
        }

        [Fact]
        public void AWonLevelIsResetForRmbAndThenSweptForItsExperienceWithoutABattle()
        {
            // Each test logs in its own account, so one test's attempts and gold do not carry into
            // another.
            FightFromTheMainPage("campaign3", 2);
            string over = Stage + "MainLayer/TS_BattlePage/GameOverView/Window#/";
            Play.Until(over + "BtnRoot/closeBtn", 60);
            Assert.Equal(0, YKApplication.Instance.GetManager<BattleManager>().Battle.VictorCamp);
            Play.Do("click " + over + "BtnRoot/closeBtn");
            Click(Level + "fbdi/lastRoot/levelRoot/2/icon");
            Assert.Equal("0/1", Play.Text(Detail + "UpNode/FightNumBack/FightNum"));

            // the reset costs the level's first price (LevelConfig.cost) and gives the day's attempts back
            Click(Detail + "ResetBtn");
            Click(Pop + "Op/Btn_Sure");
            Play.Until(() => Play.Text(Detail + "UpNode/FightNumBack/FightNum") == "1/1", "not reset");

            // three stars: the sweep takes the attempt with formation 1, no battle, and its heroes get the level's experience
            RoleData hero = FormationManager.Instance.FormationDic[1].GetRoleList()[0];
            long exp = hero.Exp;
            Click(Detail + "SweepBtn");
            Click(Choice + "Btn_Go");
            Click(Level + "LevelSweepWindow/Window#/Op/BtnSweep");
            Play.Until(Stage + "Layer1/GetAwardWindow/Window#/Sv/grid/90701");
            Assert.Equal("10", Play.Text(Stage + "Layer1/GetAwardWindow/Window#/Sv/grid/90701/bottonRightTextBG/Text"));
            Assert.Equal(exp + 10, hero.Exp);
            Assert.Equal("0/1", Play.Text(Detail + "UpNode/FightNumBack/FightNum"));
            // A sweep opens no battle page.
            Assert.Null(GameObject.Find(Stage + "MainLayer/TS_BattlePage"));
            Play.Do("click " + Stage + "Layer1/GetAwardWindow/Window#/sureBtn", "click " + Detail + "closeBtn");
            Click("LevelView/TopRight/closeBtn");
            // the gold that the barracks' recruit of 10 took (as CityTests counts it), and the reset's 20
            int recruit = GameUtils.GetTimeAndResChangeRmb(10, new List<ItemData> { ItemData.GetNewItemData((long)ResType.Res_Forage, null, 10) });
            Assert.Equal((int.Parse(Play.Settings["rmb"]) - recruit - 20).ToString(), Play.Text("TS_MainPage/UpMoveNode/MoneyTitle/Res1"));
        }

        [Fact]
        public void ABattleIsSpedUpPausedAndContinuedAndOnceTheLevelIsPassedSkippedToItsEnd()
        {
            FightFromTheMainPage("campaign4", 2);
            string buttons = Stage + "MainLayer/TS_BattlePage/Content/MoveUpNode/RightUpBtnS/";
            // There is no skip button while the level has not been passed.
            Assert.Null(GameObject.Find(buttons + "Pass"));
            // the battle starts at the speed that the player left the last one at (PlayerPrefs)
            Click(buttons + "Accelerate");
            // The speed at the start is not fixed. If one click left it at x1, a second click
            // brings it to x2.
            if (Play.Text(buttons + "Accelerate/Writing") == "x1")
            {
                Click(buttons + "Accelerate");
            }
            Assert.Equal("x2", Play.Text(buttons + "Accelerate/Writing"));
            // x2 is a time scale of 1.5.
            Assert.Equal(1.5f, Time.timeScale);
            Click(buttons + "PlayOrPause");
            Play.Until(Stage + "MainLayer/TS_BattlePage/PauseWindow/level/btn_continue");
            Assert.Equal(0f, Time.timeScale);
            Play.Do("click " + Stage + "MainLayer/TS_BattlePage/PauseWindow/level/btn_continue");
            // Continuing restores the speed the battle had before the pause, not 1.
            Assert.Equal(1.5f, Time.timeScale);
            Assert.Null(GameObject.Find(Stage + "MainLayer/TS_BattlePage/PauseWindow"));
            string over = Stage + "MainLayer/TS_BattlePage/GameOverView/Window#/";
            Play.Until(over + "BtnRoot/closeBtn", 60);
            Play.Do("click " + over + "BtnRoot/closeBtn");
            Click(Level + "fbdi/lastRoot/levelRoot/2/icon");
            // The win used the day's attempt, so the level is reset before it can be fought again.
            Click(Detail + "ResetBtn");
            Click(Pop + "Op/Btn_Sure");

            // the level passed, its battle can be skipped: the rest of the battle is simulated at once and its result answered
            Click(Detail + "FightBtn");
            Click(Choice + "Btn_Go");
            ThreeKingdomsBattle battle = null;
            // The battle is kept from inside the wait so it can be read after the skip. Skipping
            // is possible only once the battle has started.
            Play.Until(() => (battle = YKApplication.Instance.GetManager<BattleManager>().Battle) != null && battle.IsStart, "the battle does not start", 20);
            Click(buttons + "Pass");
            // Checked without waiting: the skip simulates the rest at once.
            Assert.True(battle.IsEnd);
            // The simulated rest may end in a win or a loss. The test follows whichever it gave.
            Play.Until(over + (battle.VictorCamp == 0 ? "WinRoot" : "LoseRoot"), 10);
            Assert.Equal(battle.VictorCamp == 0, GameObject.Find(over + "WinRoot") != null);
            Play.Do("click " + over + "BtnRoot/closeBtn");
            Click(Level + "fbdi/lastRoot/levelRoot/2/icon");
            // Only a win takes the day's attempt.
            Assert.Equal(battle.VictorCamp == 0 ? "0/1" : "1/1", Play.Text(Detail + "UpNode/FightNumBack/FightNum"));
        }

        [Fact]
        public void AFightAfterTheDaysAttemptWasUsedOnAnotherDeviceIsRefusedWithItsMessage()
        {
            LevelDetail("campaign2", 10, 2);
            Assert.Equal("1/1", Play.Text(Detail + "UpNode/FightNumBack/FightNum"));
            Click(Detail + "FightBtn");
            HeroIntoTheFormation();

            // the same account wins level 2 on another device meanwhile
            using (TcpClient device = new TcpClient("127.0.0.1", LoginModel.Inst.ServerList[0].port))
            {
                NetworkStream stream = device.GetStream();
                Send(stream, new ErlKVMessage("/game/user_login"), "userid", new ErlString("campaign2"), "timestamp", new ErlString("0"), "login_type", new ErlInt(0));
                Send(stream, new ErlKVMessage("/game/duplicate_port/fight"), "sid", new ErlInt(2), "gid", new ErlInt(1));
                ByteBuffer orders = new ByteBuffer();
                orders.writeShort(0);
                ErlArray result = (ErlArray)Send(stream, new ErlKVMessage("/game/match_port/result"), "orders", new ErlByteArray(orders), "version", new ErlString("1.1"));
                Assert.Equal("0", result.Value[0].getValueString());
            }

            // The client still shows 1/1 here, so only the server's answer refuses the march.
            Click(Choice + "Btn_Go");
            Assert.Equal(Lang.get("Receive_error_duplicate_num_limit"), Play.Text(Pop + "Lbl_Content"));
            Assert.Null(GameObject.Find(Stage + "MainLayer/TS_BattlePage"));
        }

        [Fact]
        public void TheDaysFamousGeneralIsChangedForRmbAndBeatenForHisDrops()
        {
            LevelPage("famous", 20);
            // the black market and the treasury stand in the city: the purgatory tab shows the day's generals that the server chose
            Click(Level + "TopLeft/purgatory");
            Assert.Equal(Lang.get("LevelDetailHeroView_6", 5, 5), Play.Text(Level + "Top/timesbgback/times"));
            LevelItemData level = LevelModel.Instance.GetLevelItemData(3);
            // The day's general is the entry at the level's indexPoint. A change moves indexPoint,
            // so the name is read again afterwards.
            int[] generals = LevelModel.Instance.GetWillChallengeConfig(3, 1);
            string general = new RoleData(generals[level.indexPoint]).name;
            string item = Level + "fbdi/lastRoot/levelRoot/3/";
            Assert.Contains(general, Play.Text(item + "back/Text"));
            Click(item + "icon");
            string detail = Level + "LevelDetailHeroView/Window#/";
            Assert.Contains(general, Play.Text(detail + "HeroName"));
            Assert.Equal(FirstDrop(level), Play.Text(detail + "HeroAward/Awaroot/AwardContent/BagItem/nameBG/Text"));

            // the change: the price of the first change (LevelConfig.cost), another general of the level
            Click(detail + "Replacehero");
            Assert.Equal(Lang.get("LevelDetailHeroView_5", 20), Play.Text(Pop + "Lbl_Content"));
            Play.Do("click " + Pop + "Op/Btn_Sure");
            // Waits on the model, since the change is known only once the server answers.
            Play.Until(() => level.ChangeHeroTimes == 1, "the general not changed");
            general = new RoleData(generals[level.indexPoint]).name;
            Assert.Contains(general, Play.Text(item + "back/Text"));

            // the fight: the formation against the general; his drops (AwardConfig of his cell) come with the win
            Click(item + "icon");
            Click(detail + "FightBtn");
            HeroIntoTheFormation();
            Click(Choice + "Btn_Go");
            string over = Stage + "MainLayer/TS_BattlePage/GameOverView/Window#/", solo = Stage + "MainLayer/TS_BattlePage/Content/BattleSoloView/Pass";
            // A duel may show during the battle. Its skip button is clicked whenever it appears,
            // so the battle reaches its result within the limit.
            Play.Until(() =>
            {
                if (GameObject.Find(solo) != null)
                {
                    Play.Do("click " + solo);
                }
                return GameObject.Find(over + "BtnRoot/closeBtn") != null;
            }, "no result", 60);
            ThreeKingdomsBattle battle = YKApplication.Instance.GetManager<BattleManager>().Battle;
            // The general is the first defender of the first group.
            Assert.Equal(general, battle.Defensers[0][0].Name);
            Assert.Equal(0, battle.VictorCamp);
            Play.Until(over + "WinRoot/panelUp/grid/ResourcePrefab(Clone)", 20);
            Assert.Equal(FirstDrop(level), Play.Text(over + "WinRoot/panelUp/grid/ResourcePrefab(Clone)/nameBG/Text"));
            Play.Do("click " + over + "BtnRoot/closeBtn");
            // The fight takes one of the day's 5 counts.
            Play.Until(() => Play.Text(Level + "Top/timesbgback/times") == Lang.get("LevelDetailHeroView_6", 4, 5), "the day's count not taken");
        }

        /// <summary>
        /// The name of the first drop of the general that the first purgatory level has today (WillChallengeConfig's award cell, an AwardConfig drop list)
        /// </summary>
        static string FirstDrop(LevelItemData level)
        {
            // The first item of the first award row, its id parsed from text.
            string[] drops = ConfigManager.Instance.GetConfigFromDic<AwardConfig>(LevelModel.Instance.GetWillChallengeAwardConfig(3, 1)[level.indexPoint]).awards[0];
            return ConfigManager.Instance.GetConfigFromDic<ItemConfig>(long.Parse(drops[0])).name;
        }

        static ErlType Send(NetworkStream stream, ErlKVMessage msg, params object[] pairs)
        {
            // Pairs alternate key and value. An odd count would fail reading the missing value.
            for (int i = 0; i < pairs.Length; i += 2)
            {
                msg.addValue((string)pairs[i], (ErlType)pairs[i + 1]);
            }
            msg.Serial = 1;
            ErlKVMessage.WriteFrame(stream, msg);
            ErlKVMessage reply;
            // Frames other than a reply are skipped until one is OK. An error reply fails the
            // test, and with no reply the read blocks.
            while ((reply = ErlKVMessage.ReadFrame(stream)).Cmd != ErlKVMessage.REPLY_OK)
            {
                Assert.NotEqual(ErlKVMessage.REPLY_ERROR, reply.Cmd);
            }
            return reply.getValue("msg");
        }
    }
}
