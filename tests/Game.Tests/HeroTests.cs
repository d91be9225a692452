/*
 * Runs end-to-end tests of the game's hero features by driving its live UI. Each test makes a
 * fresh role with Play.NewRole, then walks the interface through Play: Until waits for a node, Do
 * sends script commands such as wait, click, tap and input, and Text reads a label. The helpers
 * build node paths by joining segments under Page, each ending in "/". Click waits for a node
 * before clicking it, and Shown finds a list item by its label text. Assertions check both the
 * labels shown and the client's bag and roster data in BagManager.
 */
using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Heroes, recruiting and handbooks: a new role's heroes and experience books are the server's settings
    /// (cards, goods); the tavern's lotteries and the handbook's rows are the client's tables
    /// </summary>
    public class HeroTests
    {
        /// <summary>
        /// Root of most UI paths; segments are appended directly, so every prefix built on it must
        /// end in "/".
        /// </summary>
        const string Page = "TS_MainPage/";

        /// <summary>
        /// Waits for the node to exist before sending the click, so a click is never sent to a
        /// window still loading; the trailing wait gives the UI time to react before the next step.
        /// </summary>
        static void Click(string path)
        {
            Play.Until(path);
            Play.Do("wait 1", "click " + path, "wait 10");
        }

        /// <summary>
        /// The path (ending in /) of the list's item whose text at the given place holds the text
        /// </summary>
        static string Shown(string list, string place, string text, string item = null)
        {
            // Waits for the list's first item before scanning: "0" for lists of numbered children,
            // or the given item name for lists of same-named clones.
            Play.Until(list + (item ?? "0"));
            for (int i = 0; ; i++)
            {
                // Children are addressed as 0, 1, 2… when item is null, otherwise as item,
                // item[1], item[2]…; for example, item "RoleItemNew" with i = 2 gives
                // "RoleItemNew[2]".
                string name = item == null ? i.ToString() : i == 0 ? item : item + "[" + i + "]";
                // A missing child or place returns null here and is skipped, so gaps in the list
                // do not stop the scan.
                UnityEngine.GameObject label = Launcher.Program.Node(list + name + "/" + place);
                // Matches by substring, so the first item whose label contains the text wins; "张飞"
                // would also match a label that merely contains those characters.
                if (label != null && label.GetComponent<UnityEngine.UI.Text>().text.Contains(text))
                {
                    return list + name + "/";
                }
                // Checked after each miss, so indices 0 through 20 are tried, 21 items in all,
                // before the test fails naming the text and list.
                Assert.True(i < 20, text + " not in " + list);
            }
        }

        /// <summary>
        /// The tavern's building in the city, tapped: with the treasure lottery open, its ring menu offers recruiting (taken here) and treasure hunting
        /// </summary>
        static void OpenTheTavern()
        {
            Play.Do("tap devel/10009");
            // The tap is sent without waiting, but Click waits for the ring menu's button, which
            // appears only after the tap has taken effect.
            Click("BuildingFunctionCircle/BtnS/Btn2");
        }

        /// <summary>
        /// The hero handbook from the main page; its page's path
        /// </summary>
        static string OpenTheHandbook()
        {
            // Returns only the path and does not wait for the page; callers that already hold the
            // path may discard the result.
            Click(Page + "UpMoveNode/RightTopView/Mask/activeBtns/Btn_HeroGuide");
            return Page + "IllustrationView/GeneralIllustrateBG/GeneralIllustrateHandebook/";
        }

        static List<RoleData> Roster()
        {
            // Tests take this list's count before and after a recruit and compare them, so they
            // rely on it reflecting roles added by the server's replies.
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
            // Checks the starting level first, so the caller's later level check measures the
            // book's effect alone.
            Assert.Equal("Lv." + levelBefore, Play.Text(info + "Attr/Level/Lbl_Level"));
            Click(info + "Attr/Level/Btn_LevelUp");
            // Takes the first experience book in the panel's grid; the confirm window that follows
            // uses its default count.
            Click(info + "AddEXPPanel/Panel/root/ListPanel/Grid/BagItem");
            Click(Page + "UseExperienceBookView/Confirm/Btn_Sure");
            return info;
        }

        [Fact]
        public void AHeroLevelledUpWithExperienceBooksShowsItsNewLevel()
        {
            // The first argument is the login ID (see the relogin test); the second is the name
            // the ranking later shows.
            Play.NewRole("hero_levelup", "herolevelup");
            string info = UseABookOnTheFirstHero("1");
            // One book from Lv.1 gives Lv.2 with this role's settings.
            Assert.Equal("Lv.2", Play.Text(info + "Attr/Level/Lbl_Level"));
        }

        [Fact]
        public void AHeroRecruitedInTheTavernJoinsTheRosterAndTheHandbook()
        {
            Play.NewRole("hero_recruit", "herorecruit");
            string handbook = OpenTheHandbook();
            // Collection count before the recruit: 2 of 4, rising to 3 of 4 after it.
            Assert.Equal("武将收集：2/4", Play.Text(handbook + "CollectDesc"));
            // The handbook is closed so the city's tavern building can be tapped.
            Click(Page + "IllustrationView/HandBookBG/GeneralIllustrateHandebookBG/CloseBtn");

            OpenTheTavern();
            // Single draw of the lottery at index 1 in the tavern's list.
            Click(Page + "WineShopWindow/Bottom/WineShopWindow_Info/Hero/Hero/Info/Sv/1/Once/Button");
            Click(Page + "WineShopAwardWindow/Info/Once/Btn_Cancel");
            // The tavern is closed so the main page's hero button is reachable again.
            Click(Page + "WineShopWindow/ViewTop/closeBtn");

            Click(Page + "TS_MainButtomView/DownMoveNode/Mask/node/heroBtn");
            // The result is unused; finding the hero is the check, and a miss fails inside Shown.
            Shown(Page + "HeroView/ListPanelForHero/ScrollList/Grid/", "nameBack/Text", "刘备");
            Click(Page + "HeroView/closeBtn");

            // The page path is the same one stored above, so the return is dropped.
            OpenTheHandbook();
            Assert.Equal("武将收集：3/4", Play.Text(handbook + "CollectDesc"));
            // The recruited hero's handbook item must show its new-entry hint.
            Play.Until(Shown(handbook + "HeroPanel/ScrollList/Grid/", "nameBG/Text", "刘备") + "IsNewHint");
            Click(handbook + "CollectArrsBtn");
            // The collection window repeats the same count with its own wording.
            Assert.Equal("已收集武将：3/4", Play.Text(Page + "HeroCollectWindow/TopPanel/HasCollectDesc"));
        }

        /// <summary>
        /// Waits until the button takes clicks (the recruit result's buttons do at the end of their fade-in)
        /// </summary>
        static void Ready(string path)
        {
            // The outer Until polls the condition; the inner Until first waits for the node, so a
            // missing node and a disabled button are both retried until the timeout message is
            // raised.
            Play.Until(() => Play.Until(path).GetComponent<UnityEngine.UI.Button>().IsInteractable(), "not interactable: " + path);
        }

        [Fact]
        public void TheRecruitResultRecruitsAgainAndCloses()
        {
            Play.NewRole("hero_again_result", "heroagainresult");
            // Roster size before the two draws below.
            int heroes = Roster().Count;
            OpenTheTavern();
            Click(Page + "WineShopWindow/Bottom/WineShopWindow_Info/Hero/Hero/Info/Sv/1/Once/Button");
            string result = Page + "WineShopAwardWindow/Info/";
            Assert.Equal("刘备", Play.Text(result + "CardRoot/Card(Clone)/Info/Txt_Name"));
            Ready(result + "Once/Btn_Sure");
            // Ten one-wait checks: the result must stay up and clickable rather than closing or
            // replaying on its own.
            for (int i = 0; i < 10; i++)
            {
                // once shown, the result stays (its buttons take clicks while the user reads it)
                Play.Do("wait 1");
                Assert.True(Play.Until(result + "Once/Btn_Sure").GetComponent<UnityEngine.UI.Button>().IsInteractable(), "the result shows again");
            }
            // Here Btn_Sure draws again; Ready above has already shown that it takes clicks.
            Play.Do("click " + result + "Once/Btn_Sure", "wait 10");
            // The ?. covers the moment between cards when the name node is gone; the condition
            // holds only once the second draw's card shows its hero.
            Play.Until(() => UnityEngine.GameObject.Find(result + "CardRoot/Card(Clone)/Info/Txt_Name")?.GetComponent<UnityEngine.UI.Text>().text == "张飞", "no second recruit");
            Ready(result + "Once/Btn_Cancel");
            Play.Do("click " + result + "Once/Btn_Cancel", "wait 10");
            // Found by bare name, so this waits until no object of that name is left anywhere in
            // the scene.
            Play.Until(() => UnityEngine.GameObject.Find("WineShopAwardWindow") == null, "the recruit result stays");
            Play.Until(Page + "WineShopWindow/ViewTop/closeBtn");
            // Two draws give two new roles, hence heroes + 2.
            Assert.Equal(heroes + 2, Roster().Count);
        }

        [Fact]
        public void ATreasureHuntInTheTavernGivesATreasure()
        {
            Play.NewRole("hero_treasure", "herotreasure");
            // Treasure bag size before the hunt; one hunt adds one.
            int treasures = BagManager.Inst.GetBag(ItemBagType.treasure).GetAllList.Count;
            OpenTheTavern();
            string tavern = Page + "WineShopWindow/Bottom/WineShopWindow_Info/";
            // Switches the tavern from hero recruiting to its treasure tab.
            Click(tavern + "Tags/Btn_Right");
            Click(tavern + "Treasure/Left/Once/Button");
            Assert.Equal("玉玺", Play.Text(Page + "WineShopAwardWindow/Info/CardRoot/TreasureCard(Clone)/Info/Txt_Name"));
            Assert.Equal(treasures + 1, BagManager.Inst.GetBag(ItemBagType.treasure).GetAllList.Count);
        }

        [Fact]
        public void TheTreasureHandbookShowsTheTreasuresOwnedAndTheirTips()
        {
            Play.NewRole("hero_treasurebook", "herotreasurebook");
            OpenTheHandbook();
            // The handbook's second page tab holds treasures.
            Click(Page + "IllustrationView/RightPageTagPref/1/UnSelect");
            string handbook = Page + "IllustrationView/TreasureIllustrateBG/TreasureIllustrateView/";
            // The treasure page reuses the hero collection label's wording; one of one treasure is
            // owned.
            Assert.Equal("武将收集：1/1", Play.Text(handbook + "CollectDesc"));
            // TrimEnd clicks the item node itself, since Shown returns the path with a trailing
            // "/".
            Click(Shown(handbook + "HeroPanel/ScrollList/Grid/", "nameBG/Text", "玉玺").TrimEnd('/'));
            Assert.Equal("玉玺", Play.Text(Page + "EquipTipView/Info/CurEquip/Item/itemPos/nameBG/Text"));
        }

        [Fact]
        public void ALimitedTimeRecruitScoresAndRanksTheRecruiter()
        {
            Play.NewRole("hero_limited", "herolimited");
            Click(Page + "UpMoveNode/RightTopView/Mask/activeBtns/Button10");
            string view = Page + "LimitTimeRecruitView/";
            // Before any draw the role is not on the ranking.
            Assert.Equal("我的排名：未上榜", Play.Text(view + "LeftPanel/Info1/Text"));
            Click(view + "RightPanel/Panel1/Btn");
            Assert.Equal("刘备", Play.Text(Page + "WineShopAwardWindow/Info/CardRoot/Card(Clone)/Info/Txt_Name"));
            Ready(Page + "WineShopAwardWindow/Info/Once/Btn_Cancel");
            // Clicked directly, since Ready has already waited for the button.
            Play.Do("click " + Page + "WineShopAwardWindow/Info/Once/Btn_Cancel");
            // The rank label updates after the server replies, so it is polled rather than read
            // once.
            Play.Until(() => Play.Text(view + "LeftPanel/Info1/Text") == "我的排名：1", "no rank after the recruit");
            // One draw scores 10 points with this event's settings.
            Assert.Equal("我的积分：10", Play.Text(view + "LeftPanel/Info2/Text"));

            // the ranking lists the recruiter with the score; the rank awards list their bands; the first score box gives its award
            Click(view + "RightPanel/Panel2/ScrollList/Grid/0");
            // The ranking shows the role's name, the second argument of NewRole.
            Assert.Equal("herolimited", Play.Text(Page + "LimitTimeRecruiteRankWindow/ScrollList/Grid/0/Name"));
            Assert.Equal("10", Play.Text(Page + "LimitTimeRecruiteRankWindow/ScrollList/Grid/0/Info"));
            Click(Page + "LimitTimeRecruiteRankWindow/closeBtn");
            Click(view + "RightPanel/Panel1/ScrollList/Grid/1");
            // The award list's second row covers ranks 2 to 3.
            Assert.Equal("2-3", Play.Text(Page + "LimitTimeRecruiteAwardCheckWindow/ScrollList/Grid/1/Index/Text"));
            Click(Page + "LimitTimeRecruiteAwardCheckWindow/closeBtn");
            Click(view + "BottonPanel/Grid/Item(Clone)");
            // The award window lies outside Page, and its item node is named by the item's number.
            Assert.Equal("1000", Play.Text("GetAwardWindow/Window#/Sv/grid/90005/bottonRightTextBG/Text"));
        }

        [Fact]
        public void TenRecruitsWithoutEnoughGoldAreRefusedWithTheGamesMessage()
        {
            Play.NewRole("hero_poor", "heropoor");
            int heroes = Roster().Count;
            OpenTheTavern();
            // Ten-draw button of the lottery at index 2; the role lacks the gold it costs.
            Click(Page + "WineShopWindow/Bottom/WineShopWindow_Info/Hero/Hero/Info/Sv/2/Ten/Button");
            Assert.Equal("元宝不足，是否前往充值？", Play.Text("Layer1/PopWindow/Confirm/Lbl_Content"));
            // A refused draw leaves the roster unchanged.
            Assert.Equal(heroes, Roster().Count);
        }

        [Fact]
        public void TheLastExperienceBooksUsedCloseTheBookWindowAndLeaveTheBookEmpty()
        {
            Play.NewRole("hero_lastbook", "herolastbook");
            Click(Page + "TS_MainButtomView/DownMoveNode/Mask/node/heroBtn");
            Click(Page + "HeroView/ListPanelForHero/ScrollList/Grid/0/Btn");
            string info = Page + "HeroWindow/HeroWindow_Info/HeroWindow_Info/";
            Click(info + "Attr/Level/Btn_LevelUp");
            string book = info + "AddEXPPanel/Panel/root/ListPanel/Grid/BagItem";
            Click(book);
            // Reads the owned count after the book window opens, so that exactly all owned books
            // are used.
            int books = BagManager.Inst.GetItemDataCountBySid(20101);
            // The input command types the count into the window's count field.
            Play.Do("input " + Page + "UseExperienceBookView/Confirm/Buy_Sld/ChooseCount " + books);
            Click(Page + "UseExperienceBookView/Confirm/Btn_Sure");
            // With no books left, the book window closes itself.
            Play.Until(() => UnityEngine.GameObject.Find("UseExperienceBookView") == null, "the book window stays");
            // Using every book lifts the hero to Lv.3 with this role's settings.
            Assert.Equal("Lv.3", Play.Text(info + "Attr/Level/Lbl_Level"));
            Click(book);
            // Clicking the emptied book shows a floating message instead of reopening the window.
            Play.UntilFloat("经验书不足");
        }

        [Fact]
        public void HeroPiecesSummonTheirHero()
        {
            Play.NewRole("hero_pieces", "heropieces");
            Click(Page + "TS_MainButtomView/DownMoveNode/Mask/node/heroBtn");
            // The second tab lists pieces, in ScrollList1 rather than ScrollList.
            Click(Page + "HeroView/RightPageTagPref/1/UnSelect");
            string piece = Shown(Page + "HeroView/ListPanelForHero/ScrollList1/Grid/", "nameBack/Text", "张飞碎片");
            // The level label reads owned over needed with the owned part coloured; for example
            // "<color=…>10</color>/10", so only its end is compared.
            Assert.EndsWith("10</color>/10", Play.Text(piece + "level"));
            Click(piece + "BtnGet");
            // The summon result window lies outside Page.
            Assert.Equal("张飞", Play.Text("ChiefAwardWindow/CardRoot/Card/Info/Txt_Name"));
            Click("ChiefAwardWindow/Btn_Sure");
            Click(Page + "HeroView/RightPageTagPref/0/UnSelect");
            Shown(Page + "HeroView/ListPanelForHero/ScrollList/Grid/", "nameBack/Text", "张飞");
            // The summon leaves no item with sid 110103 in the bag.
            Assert.Equal(0, BagManager.Inst.GetItemDataCountBySid(110103));
        }

        [Fact]
        public void ABoxHoldingAHeroShowsTheHeroWhenOpenedFromTheBag()
        {
            Play.NewRole("hero_box", "herobox");
            Click(Page + "TS_MainButtomView/DownMoveNode/Mask/node/bagBtn");
            // The bag lists items as numbered children; the box is found by its name label.
            Click(Shown(Page + "BagWindow/ListPanel/ScrollList/Grid/", "nameBG/Text", "将令匣").TrimEnd('/'));
            Click(Page + "BagWindow/BagItemInfoPanel/Btn");
            Assert.Equal("刘备", Play.Text("ChiefAwardWindow/CardRoot/Card/Info/Txt_Name"));
            Assert.Contains(Roster(), r => r.name == "刘备");
        }

        [Fact]
        public void AHerosNewLevelIsThereAtTheNextLogin()
        {
            Play.NewRole("hero_again", "heroagain");
            UseABookOnTheFirstHero("1");
            // Gives the level-up time to complete before the client restarts.
            Play.Do("wait 30");

            Play.Start();
            // Logs in with the same ID that NewRole took, so the same role is loaded.
            Play.Do("input TS_LoginPage/InputID hero_again", "click TS_LoginPage/LoginnButton");
            Click(Page + "TS_MainButtomView/DownMoveNode/Mask/node/heroBtn");
            Click(Page + "HeroView/ListPanelForHero/ScrollList/Grid/0/Btn");
            Assert.Equal("Lv.2", Play.Text(Page + "HeroWindow/HeroWindow_Info/HeroWindow_Info/Attr/Level/Lbl_Level"));
        }

        /// <summary>
        /// A new role's first hero's rise stage page (its window's second tab); the page's path
        /// </summary>
        static string RiseStagePage(string account)
        {
            // The role name is the account without underscores, for example "hero_stagecell" gives
            // "herostagecell".
            Play.NewRole(account, account.Replace("_", ""));
            Click(Page + "TS_MainButtomView/DownMoveNode/Mask/node/heroBtn");
            Click(Page + "HeroView/ListPanelForHero/ScrollList/Grid/0/Btn");
            Click(Page + "HeroWindow/HeroWindow_Info/RightPageTagPref/1/UnSelect");
            return Page + "HeroWindow/HeroWindow_Info/HeroWindow_RiseStage/";
        }

        /// <summary>
        /// Activates the page's stage cell through its window; the cell's path
        /// </summary>
        static string ActivateStageCell(string page, int index)
        {
            // Each stage cell is a clone under its numbered grid slot.
            string cell = page + "StageCellRoot/Grid/" + index + "/StageCellPrefab(Clone)/";
            Click(cell);
            Click(Page + "ActiveStageCellWindow/Window#/Confirm/Op/Btn_Sure");
            return cell;
        }

        [Fact]
        public void AStageCellActivatedOnTheRiseStagePageShowsActiveWhenTheServerAgrees()
        {
            string page = RiseStagePage("hero_stagecell");
            // Before activation the cell can be activated but does not yet show as active.
            Play.Until(page + "StageCellRoot/Grid/0/StageCellPrefab(Clone)/CanActive");
            Assert.Null(UnityEngine.GameObject.Find(page + "StageCellRoot/Grid/0/StageCellPrefab(Clone)/Actived"));
            // Actived appears only after the server confirms, so it is waited for.
            Play.Until(ActivateStageCell(page, 0) + "Actived");
        }

        [Fact]
        public void AHeroWithAllItsStageCellsRisesAStage()
        {
            string page = RiseStagePage("hero_risestage");
            // Both cells are activated in order, each confirmed before the next.
            Play.Until(ActivateStageCell(page, 0) + "Actived");
            Play.Until(ActivateStageCell(page, 1) + "Actived");
            // With every cell active, the rise button under the page's bottom becomes usable.
            Click(page + "buttom/RiseStageRoot/StageCellPrefab(Clone)");
            Click(Page + "RiseStageWindow/Window#/Confirm/Op/Btn_Sure");
            // The stage shown on the card updates after the server's reply.
            Play.Do("wait 30");
            Assert.Contains("+1", Play.Text(Page + "HeroWindow/HeroWindow_Card/Root/Info/Lbl_Name/stage"));

            // all the stages' bonuses: the first one reached, the second not yet
            Click(page + "buttom/LookOverGiftBtn");
            string stages = Page + "LookOverAllRisedStageWindow/Window#/ScrollPanel/Grid/";
            Assert.Equal("关羽+2", Play.Text(stages + "1/StarRoot/rankLevel"));
            // Stage states are told apart only by their sprite names.
            Assert.Equal("starCellActivied", Play.Until(stages + "0/State").GetComponent<AorImage>().sprite.name);
            Assert.Equal("starCellUnActivied", Play.Until(stages + "1/State").GetComponent<AorImage>().sprite.name);
        }

        [Fact]
        public void AHeroRisesAStarOnItsRiseStarPage()
        {
            Play.NewRole("hero_risestar", "herorisestar");
            Click(Page + "TS_MainButtomView/DownMoveNode/Mask/node/heroBtn");
            Click(Page + "HeroView/ListPanelForHero/ScrollList/Grid/0/Btn");
            // The rise-star tab is found by its label rather than by index, and its UnSelect child
            // is clicked.
            Click(Shown(Page + "HeroWindow/HeroWindow_Info/RightPageTagPref/", "UnSelect/Text", "升星") + "UnSelect");
            string page = Page + "HeroWindow/HeroWindow_Info/HeroWindow_RiseStar/";
            Assert.Equal("Lv.2", Play.Text(page + "RiseStarIconRoot/nameRoot/now/Title/Text/lv"));
            Click(page + "BtnRiseStar");
            // Waits for the card's second star to appear before reading the new level.
            Play.Until(Page + "HeroWindow/HeroWindow_Card/Root/Info/Rank/Star/1");
            // One rise moves the star level from Lv.2 to Lv.3.
            Assert.Equal("Lv.3", Play.Text(page + "RiseStarIconRoot/nameRoot/now/Title/Text/lv"));
        }

        [Fact]
        public void AFetterCompletedByARecruitShowsActiveOnItsHerosFetterPage()
        {
            Play.NewRole("hero_fetter", "herofetter");
            OpenTheTavern();
            // The recruit brings in the hero that completes the fetter checked below.
            Click(Page + "WineShopWindow/Bottom/WineShopWindow_Info/Hero/Hero/Info/Sv/1/Once/Button");
            Click(Page + "WineShopAwardWindow/Info/Once/Btn_Cancel");
            Click(Page + "WineShopWindow/ViewTop/closeBtn");

            Click(Page + "TS_MainButtomView/DownMoveNode/Mask/node/heroBtn");
            Click(Shown(Page + "HeroView/ListPanelForHero/ScrollList/Grid/", "nameBack/Text", "关羽") + "Btn");
            Click(Shown(Page + "HeroWindow/HeroWindow_Info/RightPageTagPref/", "UnSelect/Text", "缘分") + "UnSelect");
            // The fetter's state node appears only once the fetter data has loaded.
            Play.Until(Page + "HeroWindow/HeroWindow_Info/HeroWindow_Entangle/EntangleItem/VisibleView/Grid/Item(Clone)/state");

            // a hero of the fetter opens his handbook entry
            Click(Shown(Page + "HeroWindow/HeroWindow_Info/HeroWindow_Entangle/GridItem/", "nameBG/Text", "刘备", "RoleItemNew").TrimEnd('/'));
            Assert.Equal("刘备", Play.Text(Page + "HeroIllustrateInfoWindow/HeroInfo/Info/Title/Text"));
        }

        [Fact]
        public void AHandbookHeroOpensItsEntryWithItsSkillAndFetters()
        {
            Play.NewRole("hero_entry", "heroentry");
            string handbook = OpenTheHandbook();
            // Clicking the handbook item itself opens its entry window.
            Click(Shown(handbook + "HeroPanel/ScrollList/Grid/", "nameBG/Text", "关羽").TrimEnd('/'));
            string info = Page + "HeroIllustrateInfoWindow/HeroInfo/Info/";
            Assert.Equal("关羽", Play.Text(info + "Title/Text"));
            Assert.Equal("武圣", Play.Text(info + "Attribute/Skill/Title/Text"));
            Assert.Equal("桃园结义:", Play.Text(info + "Attribute/Entangle/ScrollRect/Content/DescriptionItem(Clone)/Title"));
        }

        [Fact]
        public void TheHerosStoryAndSkillsOpenFromItsInfoPage()
        {
            Play.NewRole("hero_story", "herostory");
            Click(Page + "TS_MainButtomView/DownMoveNode/Mask/node/heroBtn");
            Click(Shown(Page + "HeroView/ListPanelForHero/ScrollList/Grid/", "nameBack/Text", "关羽") + "Btn");
            string info = Page + "HeroWindow/HeroWindow_Info/HeroWindow_Info/";
            Click(info + "BtnStory");
            Assert.Equal("关羽", Play.Text(Page + "BiographyWindow/LeftPanel/Name/Writing"));
            // The story window must be closed before the info page's skill button can be reached.
            Click(Page + "BiographyWindow/FreeBtn");

            Click(info + "Attr/Skill/Title/Text/Lbl_Level/Btn_Summary");
            // The summary's first row names the hero's skill.
            Assert.Equal("武圣", Play.Text(Page + "HeroSkillSummaryWindow/ScrollRect/Grid/0/SkillName/Text"));
            // a row for each star the hero can reach, from none to its most
            Assert.Equal("Lv.6", Play.Text(Page + "HeroSkillSummaryWindow/ScrollRect/Grid/5/SkillLV"));
        }
    }
}
