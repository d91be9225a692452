using System.Linq;
using BattleSystem;
using UnityEngine;
using Xunit;
using YoukiaUnity.App;

namespace Game.Tests
{
    /// <summary>
    /// The duel show, battle reports, story scenes and the tutorial
    /// </summary>
    public class StoryTests
    {
        const string Chat = "Layer1/GameStoryChatWindow/Window#";
        const string Solo = "TS_BattlePage/Content/BattleSoloView";

        const string Talk = "Layer1/GuideTalkView";

        /// <summary>
        /// The player comes back with the scene's teaching switch (Main.IsShowTeach) on, as the launcher started with "teach" sets it: logs out, then in again
        /// </summary>
        internal static void ComeBackTaught(string account)
        {
            Play.Start();
            Main.Inst.IsShowTeach = true;
            Play.Do("input TS_LoginPage/InputID " + account, "click TS_LoginPage/LoginnButton");
            Play.Until("TS_MainPage/UpMoveNode/RoleView/head/lv");
        }

        [Fact]
        public void TheTutorialsFirstStepsAdvanceAndTheServerKeepsTheStep()
        {
            Play.NewRole("guide21", "学徒");
            try
            {
            ComeBackTaught("guide21");
            Assert.Equal("主公，欢迎来到城中！", Play.Text(Talk + "/context/Text"));
            Assert.Equal("军师", Play.Text(Talk + "/context/npc_left/name"));
            Play.Do("wait 5", "click " + Talk);
            UntilTalk(HeroTalk);

            // the server kept the step reached: the next time the tutorial goes on from there
            ComeBackTaught("guide21");
            UntilTalk(HeroTalk);
            Assert.DoesNotContain("GuideView", Play.Errors());
            }
            finally
            {
                Main.Inst.IsShowTeach = false;
            }
        }

        /// <summary>
        /// 张飞's talk once he has ridden into the city (GuideGetRoleView)
        /// </summary>
        const string HeroTalk = "俺乃燕人张飞，愿随主公征战天下！";

        static void UntilTalk(string text, int seconds = 10)
        {
            Play.Until(() => GameObject.Find(Talk + "/context/Text")?.GetComponent<UnityEngine.UI.Text>().text == text, "no talk: " + text, seconds);
        }

        [Fact]
        public void TheTutorialGivesAHeroAndFightsTheGuideBattleThenEndsOnTheMap()
        {
            Play.NewRole("guide29", "学徒二");
            try
            {
            ComeBackTaught("guide29");
            UntilTalk("主公，欢迎来到城中！");
            Play.Do("wait 5", "click " + Talk);
            // the hero rides in and speaks; riding on, the tutorial's award gives him to the role (once)
            UntilTalk(HeroTalk);
            Play.Do("click " + Talk);
            Assert.Equal("张飞", Play.Text("WineShopAwardWindow/Info/CardRoot/Card(Clone)/Info/Txt_Name"));
            Play.Until(() => BagManager.Inst.GetRoleDataByCountry(PlayerCountry.None).FindAll(r => r.sid == 10103).Count == 1, "张飞 not given");
            UntilTalk("先去关卡里立些战功吧。");

            // the guide battle: the guide level's helpers against its enemies, to the simulation's end and the result from the server
            Play.Do("click " + Talk);
            Play.Until(Over + "BtnRoot/closeBtn", 60);
            BattleManager bm = YKApplication.Instance.GetManager<BattleManager>();
            Assert.Equal(EBattleType.TUTORIAL, bm.Battle.BattleType);
            Assert.Equal(new[] { "刘备", "关羽", "张飞" }, bm.Battle.Attackers.ConvertAll(r => r.Name).ToArray());
            Play.Until(Over + (bm.Battle.VictorCamp == 0 ? "WinRoot" : "LoseRoot"));
            Assert.Equal(bm.Battle.VictorCamp == 0, GameObject.Find(Over + "WinRoot") != null);
            Play.Do("click " + Over + "BtnRoot/closeBtn");

            // back at the levels, a talk sends the player to the map, where the map's introduction ends the tutorial
            UntilTalk("此战告捷！天下之大，主公再去地图上看看吧。", 20);
            Play.Do("click " + Talk, "click LevelView/TopRight/closeBtn", "wait 30", "click TS_MainButtomView/DownMoveNode/mapViewBtn");
            Assert.Equal(Lang.get("GuideMapView_1"), Play.Text("GuideMapView/left/Text"));
            Play.Until(() => !GuideView.Inst.IsInGuide(), "the tutorial did not end");
            ComeBackTaught("guide29");
            // the tutorial ended once: the guide's check on the main page finds it over, with no map's introduction again
            bool over = false;
            Main.Inst.GlobalEvent.AddEvent(eNameUI.RookieGuideFinish, args => over = true, true);
            Play.Until(() => over, "the tutorial came back");
            Assert.Null(GameObject.Find("GuideMapView"));
            Play.Until(() => !AorButton.IsDisableAllBtn, "the main page's opening");
            Play.Do("wait 10");
            Assert.Null(GameObject.Find(Talk));
            Assert.Equal(1, BagManager.Inst.GetRoleDataByCountry(PlayerCountry.None).FindAll(r => r.sid == 10103).Count);
            Assert.DoesNotContain("Exception", Play.Errors());
            }
            finally
            {
                Main.Inst.IsShowTeach = false;
            }
        }

        [Fact]
        public void ANewAccountWithTheSwitchGoesThroughTheFirstStepsAndTheServerKeepsTheStep()
        {
            Play.Start();
            Main.Inst.IsShowTeach = true;
            try
            {
            // before a role: the opening talk over the world map, then the role's creation that the guide opens
            Play.Do("input TS_LoginPage/InputID guide21n", "click TS_LoginPage/LoginnButton");
            Assert.Equal("主公，天下大乱，先定下名号吧。", Play.Text(Talk + "/context/Text"));
            Play.Do("wait 5", "click " + Talk);
            Play.Until("RoleSelectPage/Bottom/InputField");
            Play.Do("input RoleSelectPage/Bottom/InputField 新徒", "click RoleSelectPage/Bottom/Btn_Sure");
            Play.Until(() => GameObject.Find("RoleCreatePage/Country1/Content") != null || GameObject.Find("RoleCreatePage/Country2/Content") != null || GameObject.Find("RoleCreatePage/Country3/Content") != null, "no country recommended");
            Play.Do("click RoleCreatePage/Country2", "click RoleCreatePage/okBtn");

            // the new role comes to the opening map: its army beats the dummy monster (the server's ok takes the map back to the city's point)
            UntilTalk("城外有黄巾贼劫掠百姓，主公速派兵击退！", 30);
            Play.Do("click " + Talk);
            UntilTalk("贼兵已退，主公回城看看吧。", 20);
            Assert.False(MapModel.Inst.DummyMap);
            // its city goes on with the server's step
            Play.Do("click " + Talk, "wait 5", "click MapViewPage/TS_MainButtomView/DownMoveNode/mapViewBtn");
            Assert.Equal("主公，欢迎来到城中！", Play.Until(Talk + "/context/Text", 30).GetComponent<UnityEngine.UI.Text>().text);
            Assert.DoesNotContain("Exception", Play.Errors());
            Play.Do("wait 5", "click " + Talk);
            UntilTalk(HeroTalk);
            ComeBackTaught("guide21n");
            UntilTalk(HeroTalk);
            Assert.DoesNotContain("GuideView", Play.Errors());
            }
            finally
            {
                Main.Inst.IsShowTeach = false;
            }
        }

        [Fact]
        public void AStoryDialogueShowsBeforeTheCampaignBattleThatTriggersIt()
        {
            CampaignTests.FightFromTheMainPage("story20", 1);
            Assert.Equal("黄巾贼众来势汹汹，诸位随我迎敌！", Play.Until(Chat + "/TextBack/Text/Text", 30).GetComponent<UnityEngine.UI.Text>().text);
            Play.Do("wait 1", "click " + Chat + "/nextBtn", "click " + Chat + "/nextBtn");
            Assert.Equal("末将领命！", Play.Text(Chat + "/TextBack/Text/Text"));
            Play.Do("click " + Chat + "/nextBtn", "click " + Chat + "/nextBtn");
            Assert.False(GameStoryManager.s_instanc.IsPlayStory);
            Assert.Null(GameObject.Find(Chat));
        }

        [Fact]
        public void AStoryOnAHerosHealthPlaysOnlyAtOrBelowItsShare()
        {
            CampaignTests.FightFromTheMainPage("storyhp", 1);
            Play.Until(Chat + "/TextBack/Text/Text", 30);
            Play.Do("wait 1", "click " + Chat + "/nextBtn", "click " + Chat + "/nextBtn", "click " + Chat + "/nextBtn", "click " + Chat + "/nextBtn");
            Assert.False(GameStoryManager.s_instanc.IsPlayStory);
            BattleManager bm = YKApplication.Instance.GetManager<BattleManager>();
            BattleRole hero = bm.Battle.Attackers[0];
            Assert.True(hero.Data[ERoleProperty.Hp] > hero.Data[ERoleProperty.MaxHp] / 2);

            // two talks on the hero's health in this level: the first below half of it, the second at any share of it
            string wave = bm.Battle.BattleIndex.ToString(), on = "4+" + wave + "+" + hero.Data.Sid + "+" + hero.Camp + "+";
            YoukiaCore.ConfigManager.Instance.ImportStrInfo<GameStoryConfig>("id\tLevelId\tBoutId\tWaveIndex\tTriggerCondition\tStoryItemList\n" + string.Concat(Enumerable.Repeat("\t\t\t\t\t\n", 3))
                + "801\t1\t1\t" + wave + "\t" + on + "50\t1\r\n802\t1\t1\t" + wave + "\t" + on + "100\t2\r\n");
            bm.Battle.Scene.DispatchEvent(StoryTriggerCondition.HpPercent, hero);
            Assert.Equal(802, GameStoryManager.s_instanc.CurGameStoryConfigID);
            Assert.Equal("末将领命！", Play.Until(Chat + "/TextBack/Text/Text").GetComponent<UnityEngine.UI.Text>().text);
            Play.Do("wait 1", "click " + Chat + "/nextBtn", "click " + Chat + "/nextBtn");
            Play.Until(() => bm.Battle.IsEnd, "the battle did not end", 60);
        }

        [Fact]
        public void AStoryRoleMovesAlongASplineAgainAfterAMoveWithTheViewsOwnSplineAnimation()
        {
            GameObject path = new GameObject("path");
            YoukiaUnity.Splines.Spline spline = path.AddComponent<YoukiaUnity.Splines.Spline>();
            new GameObject("from").transform.SetParent(path.transform);
            GameObject to = new GameObject("to");
            to.transform.SetParent(path.transform);
            to.transform.position = new Vector3(3f, 0f, 0f);
            GameObject role = new GameObject("role");
            role.AddComponent<YoukiaUnity.Splines.SplineAnimation>();
            Demo.StroyRoleController controller = new Demo.StroyRoleController { View = role.AddComponent<YoukiaUnity.View.ObjectView>() };
            int ends = 0;
            for (int i = 0; i < 2; i++)
            {
                controller.MoveWithSpline(spline, YoukiaUnity.Splines.SplineWalkerMode.Once, Vector3.zero, false, false, false, 0f, false, e => ends++);
                EngineLoop.Run(10);
                Assert.Equal(i + 1, ends);
                Assert.Equal(3f, role.transform.position.x);
                role.transform.position = Vector3.zero;
            }
            Object.Destroy(role);
            Object.Destroy(path);
        }

        [Fact]
        public void ALevelsStoriesPlayBeforeItsBattleAfterTheWinAndAfterTheResult()
        {
            CampaignTests.FightFromTheMainPage("story29s", 2);
            // before the fight: the preface's lines (then its talk, chained to the preface's end)
            Play.Until("Layer1/GameStoryPrefaceWindow/Window#/TextBack/Grid/Text(Clone)", 30);
            Assert.Equal("苍天已死，黄天当立。", Play.Text("Layer1/GameStoryPrefaceWindow/Window#/TextBack/Grid/Text(Clone)"));

            // after the win, before the result: the talk, tapped through
            Play.Until(() => GameObject.Find(Chat + "/TextBack/Text/Text")?.GetComponent<UnityEngine.UI.Text>()?.text == "张角已死，黄巾大势去矣。", "no talk after the win", 120);
            Assert.Null(GameObject.Find(Over + "BtnRoot/closeBtn"));
            Play.Do("click " + Chat + "/nextBtn", "click " + Chat + "/nextBtn");

            // closing the result: the description, then back to the levels once it has played to its end
            Play.Until(Over + "BtnRoot/closeBtn", 20);
            Play.Do("wait 60", "click " + Over + "BtnRoot/closeBtn");
            Assert.Equal("张角既死，黄巾渐平；董卓入京专权，天下诸侯起兵讨之。", Play.Until("Layer1/GameStoryDescWindow/Window#/TextBack/Text").GetComponent<UnityEngine.UI.Text>().text);
            Play.Until("LevelView/TopRight/closeBtn", 20);
            Assert.False(GameStoryManager.s_instanc.IsPlayStory);
            Assert.DoesNotContain("Exception", Play.Errors());
        }

        [Fact]
        public void ADuelInsideABattleIsDecidedByTheSimulation()
        {
            CampaignTests.FightFromTheMainPage("story18", 4);
            BattleManager bm = null;
            Play.Until(() => (bm = YKApplication.Instance.GetManager<BattleManager>()) != null && bm.Battle != null, "no battle");
            bool? simulated = null;
            bm.Battle.Scene.AddEvent(EBattleEvent.DuelStart, args => simulated = (bool)args[3]);
            // the duel's show: the solo panel over the clip; passing it ends the clip and shows who won
            Play.Until(Solo + "/Top", 60);
            Assert.NotNull(simulated);
            Assert.Contains("关羽", Play.Text(Solo + "/Top/LeftRoleInfo/RoleInfoBox/Name"));
            Assert.Contains("黄巾力士", Play.Text(Solo + "/Top/RightRoleInfo/RoleInfoBox/Name"));
            Play.Do("click " + Solo + "/Pass");
            Play.Until(Solo + "/Result");
            Assert.Equal(simulated.Value, GameObject.Find(Solo + "/Result/Top/win") != null);
            Assert.Equal(!simulated.Value, GameObject.Find(Solo + "/Result/Top/lose") != null);
            Assert.False(bm.Pause);
            // the fight goes on to its end, before which no player leaves it: the next test's logout clears no battle with bullets in flight
            Play.Until(() => bm.Battle.IsEnd, "the battle did not end", 60);
        }

        [Fact]
        public void AFightWithADuelIsReplayedFromItsResultToTheSameEnd()
        {
            // after level 2 in the same session (its stories seen): the story after the duel starts inside the battle's frame
            FightLevelTwo("story29d");
            CampaignTests.Click("LevelView/fbdi/lastRoot/levelRoot/4/icon");
            CampaignTests.Click(CampaignTests.Detail + "FightBtn");
            CampaignTests.Click(CampaignTests.Choice + "Btn_Go");
            Play.Until(Solo + "/Top", 60);
            Play.Do("click " + Solo + "/Pass");
            Play.Until(Over + "BtnRoot/BtnReview", 60);
            BattleManager bm = YKApplication.Instance.GetManager<BattleManager>();
            ThreeKingdomsBattle fought = bm.Battle;
            // the battle page's end (its slow motion and a second after) has run, as the result's animations take
            Play.Do("wait 60", "click " + Over + "BtnRoot/BtnReview");

            // the replay plays the duel again: its show passes, the battle goes on to the same end
            Play.Until(Solo + "/Top", 60);
            Play.Do("click " + Solo + "/Pass");
            Play.Until(() => bm.Battle != fought && bm.Battle.IsEnd, "the replay did not end", 60);
            Assert.Equal(fought.VictorCamp, bm.Battle.VictorCamp);
            Assert.Equal(fought.Frame, bm.Battle.Frame);
            Assert.Null(GameObject.Find("Layer1/Dantiao_effect"));
        }

        const string Over = "TS_BattlePage/GameOverView/Window#/";

        /// <summary>
        /// A role fights level 2 from the main page and closes the result, back to the level page; the winner of the fight
        /// </summary>
        static int FightLevelTwo(string account)
        {
            CampaignTests.FightFromTheMainPage(account, 2);
            Play.Until(Over + "BtnRoot/closeBtn", 60);
            int winner = YKApplication.Instance.GetManager<BattleManager>().Battle.VictorCamp;
            // the result's animations have run (level 2's story after the result keeps the battle's page a while)
            Play.Do("wait 150", "click " + Over + "BtnRoot/closeBtn");
            Play.Until("LevelView/TopRight/closeBtn", 20);
            return winner;
        }

        /// <summary>
        /// A role fights level 2 from the main page, goes back to the main page and opens the fight's report from the mail's report list;
        /// the winner of the fight and the path of the report window
        /// </summary>
        static string FightAndOpenItsReport(string account, out int winner)
        {
            winner = FightLevelTwo(account);
            Play.Do("click LevelView/TopRight/closeBtn");
            string mail = SocialPlay.Open("TS_MainButtomView/DownMoveNode/ChatView/Button", "MailView") + "Window#/";
            Play.Do("click " + mail + "Tab/RightPageTagPref/0/UnSelect");
            Play.Until(mail + "Scroll/Grid/0");
            Play.Do("click " + mail + "Scroll/Grid/0");
            return SocialPlay.Window("BattleReportView") + "Window#/";
        }

        [Fact]
        public void ABattleReportOpenedAfterAFightReplaysToTheSameWinner()
        {
            int winner;
            string report = FightAndOpenItsReport("story19r", out winner) + "Panel/BattleReport/";
            Assert.Equal("广宗之战", Play.Text(report + "root/Right/Role/name"));
            // filed as a fight against the level's army, not a player's city: the report type that reads its name and level from a row
            Assert.Equal(GameBattleType.AttackWildMonster, BattleReportView.CurrentMailData.m_battleType);

            // its replay: the battle page plays the report's battle again, to the same end
            Play.Do("click " + report + "BtnGrid/BtnReview");
            BattleManager bm = YKApplication.Instance.GetManager<BattleManager>();
            ThreeKingdomsBattle replay = null;
            Play.Until(() => (replay = SGGame.IsBattleReport ? bm.Battle : replay) != null && replay.IsEnd, "the replay did not end", 60);
            Assert.Equal(winner, replay.VictorCamp);
            // a level's replay has no result window (GameOverView closes at once for a level battle without a result): back to the levels
            Play.Until("LevelView/TopRight/closeBtn", 20);
        }

        [Fact]
        public void AReportSharedInChatOpensFromItsLine()
        {
            string report = FightAndOpenItsReport("story19s", out _);
            Play.Do("click " + report + "Panel/BattleReport/BtnGrid/BtnShare");
            Play.Do("click " + SocialPlay.Window("BattleReportShareWindow") + "Btn_Share");
            Play.Do("click " + report + "UIFrameRoot/BattleReportBackRoot/closeBtn", "click MailView/Window#/closeBtn");

            // the world channel's line of the report opens it
            string chat = SocialPlay.Open("MainGameChat/spr", "ChatView");
            GameObject line = null;
            Play.Until(() => (line = System.Array.Find(GameObject.Find(chat + "Msg/ScrollView/Panel").GetComponentsInChildren<Transform>(), t => t.name == "Img_Report")?.gameObject) != null, "no report line");
            Play.Do("click " + chat + "Msg/ScrollView/Panel/" + line.transform.parent.parent.parent.parent.name + "/Self/Content/Txt_Content/Img_Report");
            Assert.Equal("广宗之战", Play.Text(SocialPlay.Window("BattleReportView") + "Window#/Panel/BattleReport/root/Right/Role/name"));
        }

        [Fact]
        public void AReportsStatisticsListTheHeroesDamageAndItIsSharedPrivatelyWithARoleFound()
        {
            string report = FightAndOpenItsReport("story29p", out _);
            OtherPlayer other = new OtherPlayer("story29p2", "Otto29", 2);
            // the report's totals of the soldiers each side lost are the ones its statistics count
            BattleReportData data = new BattleReportData();
            data.InitBattleData(BattleReportView.CurrentMailData.Uid, (ErlArray)BattleReportView.CurrentMailData.Attachment, BattleReportView.CurrentMailData);
            var counted = GameUtils.GenerateBattleRecord(data.BattleData).Values;
            Assert.Equal((counted.Where(r => r.Camp == 0).Sum(r => r.LossTroopNum), counted.Where(r => r.Camp == 0).Sum(r => r.InjuredTroopNum)),
                (data.AttackerBattleDamageList.Sum(d => d.DeadCount), data.AttackerBattleDamageList.Sum(d => d.HurtCount)));
            Assert.Equal((counted.Where(r => r.Camp == 1).Sum(r => r.LossTroopNum), counted.Where(r => r.Camp == 1).Sum(r => r.InjuredTroopNum)),
                (data.DefenderBattleDamageList.Sum(d => d.DeadCount), data.DefenderBattleDamageList.Sum(d => d.HurtCount)));
            Play.Do("click " + report + "Panel/BattleReport/BtnGrid/BtnStatistics");
            string statistics = SocialPlay.Window("BattleReportStatisticsWindow") + "Window#/";
            Play.Until(statistics + "MyPanel/ScrollList/Grid/0/Content/name");
            Assert.Contains("关羽", Play.Text(statistics + "MyPanel/ScrollList/Grid/0/Content/name"));
            Assert.NotEqual("0", Play.Text(statistics + "MyPanel/ScrollList/Grid/0/Content/normalHurt"));
            Assert.Contains("黄巾弓手", Play.Text(statistics + "EnemyPanel/ScrollList/Grid/0/Content/name"));
            Play.Do("click " + statistics + "closeBtn");

            // the private tab: no one chatted with yet, the player button finds the role by name; the share reaches that role alone
            Play.Do("click " + report + "Panel/BattleReport/BtnGrid/BtnShare");
            string share = SocialPlay.Window("BattleReportShareWindow");
            Play.Do("click " + share + "Tab/Toggle_4", "click " + share + "Player/Item");
            string search = SocialPlay.Window("SearchUserWindow");
            Play.Do("input " + search + "InputField Otto29", "click " + search + "Btn_Find");
            Play.Until(() => Play.Text(share + "Player/Item/Name") == "Otto29", "the role found is not the one chosen");
            Play.Do("click " + share + "Btn_Share");
            Play.UntilFloat(Lang.get("Tips_ShareSucceed"));
            SocialPlay.Wait(() => other.Pushes().Contains("{battle:"));
            Assert.DoesNotContain("Exception", Play.Errors());
        }
    }
}
