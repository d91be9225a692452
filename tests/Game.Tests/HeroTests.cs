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
        const string Page = "TS_MainPage/";

        /// <summary>
        /// A new role on the main page, with the data that the login chain's later parts bring (get_extra_user)
        /// </summary>
        static void NewRole(string account)
        {
            Play.NewRole(account, account);
            GameNetBase.getNet<UserInfoNet>().GetUserExtraInfo(null);
            Play.Do("wait 30");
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
        static string UseABookOnTheFirstHero(string levelBefore)
        {
            Click(Page + "TS_MainButtomView/DownMoveNode/Mask/node/heroBtn");
            Click(Page + "HeroView/ListPanelForHero/ScrollList/Grid/0/Btn");
            string info = Page + "HeroWindow/HeroWindow_Info/HeroWindow_Info/";
            Assert.EndsWith(levelBefore, Play.Text(info + "Attr/Level/Lbl_Level"));
            Click(info + "Attr/Level/Btn_LevelUp");
            Click(info + "AddEXPPanel/Panel/root/ListPanel/Grid/BagItem");
            Click(Page + "UseExperienceBookView/Confirm/Btn_Sure");
            return info;
        }

        [Fact]
        public void AHeroLevelledUpWithExperienceBooksShowsItsNewLevel()
        {
            NewRole("levelup");
            string info = UseABookOnTheFirstHero("1");
            Assert.EndsWith("2", Play.Text(info + "Attr/Level/Lbl_Level"));
        }

        [Fact]
        public void AHeroRecruitedInTheTavernJoinsTheRosterAndTheHandbook()
        {
            NewRole("recruit");
            int heroes = Roster().Count;
            WineShopModel.Instance.OpenPanel();
            Click(Page + "WineShopWindow/Bottom/WineShopWindow_Info/Hero/Hero/Info/Sv/1/Once/Button");
            Play.Until(Page + "WineShopAwardWindow/Info/Once/Btn_Cancel", 20);

            Assert.Equal(heroes + 1, Roster().Count);
            RoleData recruited = Roster().Find(r => r.baseData.name == "刘备");
            Assert.NotNull(recruited);
            Click(Page + "WineShopAwardWindow/Info/Once/Btn_Cancel");

            Click(Page + "UpMoveNode/RightTopView/Mask/activeBtns/Btn_HeroGuide");
            string handbook = Page + "IllustrationView/GeneralIllustrateBG/GeneralIllustrateHandebook/";
            Play.Until(handbook + "TopPageTag/0");
            Assert.Equal("武将收集：3/4", Play.Text(handbook + "CollectDesc"));
        }

        [Fact]
        public void TheHandbooksCollectionCountsTheHeroesOwned()
        {
            NewRole("handbook");
            Click(Page + "UpMoveNode/RightTopView/Mask/activeBtns/Btn_HeroGuide");
            Click(Page + "IllustrationView/GeneralIllustrateBG/GeneralIllustrateHandebook/CollectArrsBtn");
            Assert.Equal("已收集武将：2/4", Play.Text(Page + "HeroCollectWindow/TopPanel/HasCollectDesc"));
        }

        [Fact]
        public void TenRecruitsWithoutEnoughGoldAreRefusedWithTheGamesMessage()
        {
            NewRole("poor");
            int heroes = Roster().Count;
            WineShopModel.Instance.OpenPanel();
            Click(Page + "WineShopWindow/Bottom/WineShopWindow_Info/Hero/Hero/Info/Sv/2/Ten/Button");
            Assert.Equal("元宝不足，是否前往充值？", Play.Text("Layer1/PopWindow/Confirm/Lbl_Content"));
            Assert.Equal(heroes, Roster().Count);
        }

        [Fact]
        public void AHerosNewLevelIsThereAtTheNextLogin()
        {
            NewRole("again");
            UseABookOnTheFirstHero("1");
            Play.Do("wait 30");

            Play.Start();
            Play.Do("input TS_LoginPage/InputID again", "click TS_LoginPage/LoginnButton");
            Play.Until(Page + "UpMoveNode/RoleView/head/lv");
            Assert.Contains(Roster(), r => r.Lv == 2);
        }

        [Fact]
        public void AStageCellActivatedOnTheRiseStagePageShowsActiveWhenTheServerAgrees()
        {
            NewRole("stagecell");
            Click(Page + "TS_MainButtomView/DownMoveNode/Mask/node/heroBtn");
            Click(Page + "HeroView/ListPanelForHero/ScrollList/Grid/0/Btn");
            Click(Page + "HeroWindow/HeroWindow_Info/RightPageTagPref/1/UnSelect");
            string cell = Page + "HeroWindow/HeroWindow_Info/HeroWindow_RiseStage/StageCellRoot/Grid/0/StageCellPrefab(Clone)/";
            Play.Until(cell + "CanActive");
            Assert.Null(UnityEngine.GameObject.Find(cell + "Actived"));

            Click(cell);
            Click(Page + "ActiveStageCellWindow/Window#/Confirm/Op/Btn_Sure");
            Play.Until(cell + "Actived");
        }
    }
}
