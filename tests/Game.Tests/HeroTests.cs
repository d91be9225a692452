using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Heroes, recruiting and handbooks (J09-J11): a new role's heroes and experience books are the server's settings
    /// (cards, goods); the tavern's lotteries and the handbook's rows are the client's tables
    /// </summary>
    public class HeroTests
    {
        const string Stage = "__AorUISystem/AorUICanvas#/AorUIStage#/MainLayer/";

        /// <summary>
        /// Logs a new account in (its bag empty, as in a new client) and creates its role, then waits for the role's
        /// heroes; until the main page is there the windows open on the last page
        /// </summary>
        static string NewRole(string account)
        {
            Play.Start();
            BagManager.Inst.Dispose();
            Play.Do("input " + Stage + "TS_LoginPage/InputID " + account, "click " + Stage + "TS_LoginPage/LoginnButton");
            try { Play.Until(Stage + "RoleSelectPage/Bottom/Btn_Sure"); } catch { Scratch.Dump("/tmp/heroes/t3.txt"); throw; }
            Play.Do("wait 30", "input " + Stage + "RoleSelectPage/Bottom/InputField " + account, "click " + Stage + "RoleSelectPage/Bottom/Btn_Sure");
            Play.Until(Stage + "RoleCreatePage/okBtn");
            Play.Do("wait 30", "click " + Stage + "RoleCreatePage/Country1", "click " + Stage + "RoleCreatePage/okBtn", "wait 60");
            if (Roster().Count == 0)
            {
                // the role's data is fetched after role creation once a process (PlayerModel.InitFinish stays set
                // until logging out, which these tests can't run yet): fetch it as the role creation page does
                new PlayerNetController().InitData(null);
            }
            for (int i = 0; i < 30 && Roster().Count == 0; i++)
            {
                Play.Do("wait 5");
            }
            return Stage + "RoleCreatePage/";
        }

        static void Click(string path)
        {
            Play.Until(path);
            Play.Do("wait 1", "click " + path, "wait 10");
        }

        static List<RoleData> Roster()
        {
            return BagManager.Inst.GetRoleDataByCountry(PlayerCountry.None);
        }

        /// <summary>
        /// The hero list's first hero uses one experience book from its window's info page; the page's path
        /// </summary>
        static string UseABookOnTheFirstHero(string page, string levelBefore)
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroView);
            Click(page + "HeroView/ListPanelForHero/ScrollList/Grid/0/Btn");
            string info = page + "HeroWindow/HeroWindow_Info/HeroWindow_Info/";
            Assert.EndsWith(levelBefore, Play.Text(info + "Attr/Level/Lbl_Level"));
            Click(info + "Attr/Level/Btn_LevelUp");
            Click(info + "AddEXPPanel/Panel/root/ListPanel/Grid/BagItem");
            Click(page + "UseExperienceBookView/Confirm/Btn_Sure");
            return info;
        }

        [Fact]
        public void AHeroLevelledUpWithExperienceBooksShowsItsNewLevel()
        {
            string info = UseABookOnTheFirstHero(NewRole("levelup"), "1");
            Assert.EndsWith("2", Play.Text(info + "Attr/Level/Lbl_Level"));
        }

        [Fact]
        public void AHeroRecruitedInTheTavernJoinsTheRosterAndTheHandbook()
        {
            string page = NewRole("recruit");
            GameNetBase.getNet<UserInfoNet>().GetUserExtraInfo(null);
            Play.Do("wait 30");
            int heroes = Roster().Count;
            WineShopModel.Instance.OpenPanel();
            Click(page + "WineShopWindow/Bottom/WineShopWindow_Info/Hero/Hero/Info/Sv/1/Once/Button");
            Play.Until(page + "WineShopAwardWindow/Info/Once/Btn_Cancel", 20);

            Assert.Equal(heroes + 1, Roster().Count);
            RoleData recruited = Roster().Find(r => r.baseData.name == "刘备");
            Assert.NotNull(recruited);
            Click(page + "WineShopAwardWindow/Info/Once/Btn_Cancel");

            ShowWindowManager.Instance.OpenUI(Def.eWindowType.IllustrationView);
            string handbook = page + "IllustrationView/GeneralIllustrateBG/GeneralIllustrateHandebook/";
            Play.Until(handbook + "TopPageTag/0");
            Assert.Equal("武将收集：3/4", Play.Text(handbook + "CollectDesc"));
        }

        [Fact]
        public void TheHandbooksCollectionCountsTheHeroesOwned()
        {
            string page = NewRole("handbook");
            GameNetBase.getNet<UserInfoNet>().GetUserExtraInfo(null);
            Play.Do("wait 30");
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.IllustrationView);
            Click(page + "IllustrationView/GeneralIllustrateBG/GeneralIllustrateHandebook/CollectArrsBtn");
            Assert.Equal("已收集武将：2/4", Play.Text(page + "HeroCollectWindow/TopPanel/HasCollectDesc"));
        }

        [Fact]
        public void TenRecruitsWithoutEnoughGoldAreRefusedWithTheGamesMessage()
        {
            string page = NewRole("poor");
            int heroes = Roster().Count;
            WineShopModel.Instance.OpenPanel();
            Click(page + "WineShopWindow/Bottom/WineShopWindow_Info/Hero/Hero/Info/Sv/2/Ten/Button");
            Assert.Equal("元宝不足，是否前往充值？", Play.Text("__AorUISystem/AorUICanvas#/AorUIStage#/Layer1/PopWindow/Confirm/Lbl_Content"));
            Assert.Equal(heroes, Roster().Count);
        }

        [Fact]
        public void AHerosNewLevelIsThereAtTheNextLogin()
        {
            UseABookOnTheFirstHero(NewRole("again"), "1");
            Play.Do("wait 30");

            Play.Start();
            Play.Do("input " + Stage + "TS_LoginPage/InputID again", "click " + Stage + "TS_LoginPage/LoginnButton", "wait 90");
            Assert.Contains(Roster(), r => r.Lv == 2);
        }
    }
}
