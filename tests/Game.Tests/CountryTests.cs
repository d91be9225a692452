using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Country, monarch court, imperial capital and cross-server war, from the main page
    /// </summary>
    public class CountryTests
    {
        [Fact]
        public void ARoleChangesItsCountry()
        {
            Screen.Login("country_mover", "Mover");

            Play.Do("click RightTopView/Mask/activeBtns/Btn_ChangeCountry");
            Transform change = Screen.Until("ChangeCountry", "ChangeCountry");
            // Before any choice the grid's first entry is hidden. The third entry (Gird/2) is then
            // picked, and the court afterwards is Wu's.
            Assert.False(change.Find("Gird/0").gameObject.activeSelf);
            Screen.Click(change.Find("Gird/2"));
            Screen.Click(change.Find("Btn_Confirm"));
            Screen.Click(Screen.Until("PopWindow/Confirm/Op/Btn_Sure", "Btn_Sure"));
            // The court and the button checks below only make sense once the change has gone
            // through, so this waits for the window to close first.
            Screen.Wait(() => !ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.ChangeCountry));

            // the one free change is spent: its button goes; the court is Wu's, its capital 建业 waiting for a king
            Screen.Wait(() => !Screen.Shown("Btn_ChangeCountry"));
            Screen.OpenCourt();
            // Monarch_Tip_2 is filled with the capital's name and then the country's name. The
            // same order is used wherever the waiting court is checked.
            Assert.Equal(Lang.get("Monarch_Tip_2", "建业", GameUtils.GetCountryName(PlayerCountry.Wu)), Screen.Until("Back/1/Txt_Tip_2", "Txt_Tip_2").GetComponent<Text>().text);

            // on the map, the near list's tab of cities shows the role's city under Wu's flag
            Screen.ClickOnMap("nearBtn");
            Screen.ClickTag("NearMapWindow/RightPageTagPref", 2);
            // The cities' tab fills its rows after the click, so this waits up to 10 seconds for
            // the role's city to be listed.
            Screen.Wait(() => Screen.Texts("NearMapWindow/SrollLsit/Grid", "CityInfo/Name").Contains("Mover"), 10, "the role's city is not listed");
            // Only active rows count, since the grid may hold hidden rows. First cannot throw here
            // because the wait above has seen the name.
            Transform city = Screen.Until("NearMapWindow/SrollLsit/Grid", "Grid").Cast<Transform>().First(row => row.gameObject.activeSelf && row.Find("CityInfo/Name").GetComponent<Text>().text == "Mover");
            Assert.Equal(GameUtils.GetCountryFlagSpriteName(PlayerCountry.Wu), city.Find("CityInfo/Flag").GetComponent<AorImage>().sprite.name);

            // the server keeps it: logged in again, the role is of Wu
            Screen.LoginAgain("country_mover");
            Screen.OpenCourt();
            Assert.Equal(Lang.get("Monarch_Tip_2", "建业", GameUtils.GetCountryName(PlayerCountry.Wu)), Screen.Until("Back/1/Txt_Tip_2", "Txt_Tip_2").GetComponent<Text>().text);
        }

        [Fact]
        public void TheOfficialPostsAreListedAndOneIsGiven()
        {
            Screen.Login("country_official", "Official");

            // the profile shows the post the role is given, its help lists the posts with their holders
            Play.Do("click TS_MainPage/UpMoveNode/RoleView/head");
            Transform left = Screen.Until("PlayerInfoView/Window#/Left", "Left");
            Assert.Equal("校尉", left.Find("Txt_Official").GetComponent<Text>().text);
            Screen.Click(left.Find("Btn_SalaryHelp"));
            Screen.Until("Official2rdWindow/ScrollView", "ScrollView");

            List<string> posts = Screen.Texts("ScrollView/Grid", "Title/Writing");
            // The message carries the posts read and any logged errors, so a short list explains
            // itself.
            Assert.True(posts.Count >= 2, string.Join(",", posts) + Play.Errors());
            Assert.Contains("校尉", posts[0]);
            Assert.Contains("将军", posts[1]);
            // The holders of the first post read as "n/100". The role holds that post, so n is
            // never 0.
            string holders = Screen.Texts("ScrollView/Grid", "Top/Condition2/Value")[0];
            Assert.EndsWith("/100", holders);
            Assert.NotEqual("0/100", holders);
            // each post lists its bonuses (AddAttrConfig of its attr) and its salary goods; the next post up shows its promotion award
            Assert.Equal(" +5%", Screen.Texts("ScrollView/Grid", "Down/Reward2/Value")[1]);
            Transform general = Screen.Until("ScrollView/Grid", "Grid").GetChild(1);
            Assert.Equal(2, general.Find("Down/Salary/Content").childCount);
            Assert.True(general.Find("Down/UpAwardBtn").gameObject.activeSelf);
            // An empty error log means the posts' window drew without errors.
            Assert.Equal("", Play.Errors());

            // the salary is the post's award, once a day
            Screen.Click(Screen.Until("Official2rdWindow/CloseBtn", "CloseBtn"));
            Screen.Click(left.Find("Btn_Salary"));
            // In the award window the good's cell is the node named 90005, and it shows 1000.
            Assert.Equal("1000", Screen.Until("GetAwardWindow/Window#/Sv/grid/90005/bottonRightTextBG/Text", "Text").GetComponent<Text>().text);
            Screen.Click(Screen.Until("GetAwardWindow/Window#/sureBtn", "sureBtn"));
            // A second claim on the same day is refused with the pop window's message.
            Screen.Click(left.Find("Btn_Salary"));
            Assert.Equal(Lang.get("PlayerInfo_HadGotSalary"), Screen.PopText());
        }

        [Fact]
        public void TheNationPageCountsTheTownsOfTheCountry()
        {
            // With its defaults CapitalTaken marches on 洛阳 at point 2*1000+6 = 2006, town sid 4.
            Screen.CapitalTaken("nation_head", "NationHead", "Eagles", "nation_member", "NationMarcher");

            // the minimap's country detail: Wei holds one town (洛阳, of type 3: not a capital, MapAreaTownConfig.IsCapital), held by the guild
            Screen.ClickOnMap("miniMapBtn");
            Screen.Click(Screen.Until("MapMiniWindow/NationalPower/DetailBtn", "DetailBtn"));
            Transform nation = Screen.Until("National_2Window", "National_2Window");
            Assert.Equal("1", nation.Find("NationalSummary/OccupyTown/Writing").GetComponent<Text>().text);
            Assert.Equal("100", nation.Find("NationalSummary/Power/Writing").GetComponent<Text>().text);
            Assert.Contains("Eagles", nation.Find("NationalInfo/TownSociaty1").GetComponent<Text>().text);

            // Shu's tab: nothing held
            Screen.ClickTag("National_2Window/RightPageTagPref", 1);
            // The tab's click refills the same window, so the transform found above is read again.
            Assert.Equal("0", nation.Find("NationalSummary/OccupyTown/Writing").GetComponent<Text>().text);
        }

        [Fact]
        public void ChangingCountryInAGuildIsRefused()
        {
            Screen.Login("country_member", "Member");
            Screen.GuildCreated("Oxen");

            Play.Do("click RightTopView/Mask/activeBtns/Btn_ChangeCountry");
            Transform change = Screen.Until("ChangeCountry", "ChangeCountry");
            Screen.Click(change.Find("Gird/2"));
            Screen.Click(change.Find("Btn_Confirm"));

            // the code's check (ChangeCountryModel.CheckChangeCountryEnable) keeps the role in Wei
            Play.UntilFloat(Lang.get("ChangeCountry_Tip_5"));
            Assert.True(ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.ChangeCountry));
            Assert.False(change.Find("Gird/0").gameObject.activeSelf);
            Assert.True(Screen.Shown("Btn_ChangeCountry"));
        }

        [Fact]
        public void TheGuildHoldingTheCapitalAcclaimsTheKingOfTheCourt()
        {
            // The member's client is kept so the pushes it receives can be read.
            OtherPlayer member = Screen.CapitalTaken("court_head", "Head", "Dragons", "court_member", "Marcher");

            // the court waits for its king; the head of the guild holding the capital acclaims one of its members
            Screen.OpenCourt();
            Text waiting = Screen.Until("Back/1/Txt_Tip_2", "Txt_Tip_2").GetComponent<Text>();
            Assert.Equal(Lang.get("Monarch_Tip_2", "洛阳", GameUtils.GetCountryName(PlayerCountry.Wei)), waiting.text);
            // The first seat in the court is the king's.
            Screen.Click(Screen.Until("MonarchView/Info", "Info").GetChild(0).Find("Back"));
            Screen.Click(Screen.Until("Empty/Btn_Assign", "Btn_Assign"));
            // Candidates are the guild's members, head first, then the marcher.
            Assert.Equal(new[] { "Head", "Marcher" }, Screen.Texts("MonarchSelectRoleView/ScrollList/Grid", "root/Txt_2"));
            Screen.Click(Screen.Until("MonarchSelectRoleView/ScrollList/Grid", "Grid").GetChild(0).Find("root/Btn"));

            Text king = Screen.Until("NotEmpty/Txt_Name", "Txt_Name").GetComponent<Text>();
            // The name fills only once the server answers, so this waits for it to be non-empty.
            Screen.Wait(() => king.text != "");
            Assert.Equal("Head", king.text);
            // Once a king is set, the waiting tip is cleared.
            Assert.Equal("", waiting.text);
            Assert.Contains("monarch_king", member.Pushes());

            // the king names a minister: 魏丞相's empty seat opens the assignment; the member of the guild takes it
            Transform minister = Screen.Until("ChamberlainView/Left/Panel", "Panel").GetChild(0);
            Screen.Click(minister.Find("EmptyTip/Add"));
            Assert.Equal(new[] { "Head", "Marcher" }, Screen.Texts("MonarchAssignView/SociatyMember/Grid", "root/Txt_Name"));
            // Child 1 is the marcher, second in the list just read.
            Screen.Click(Screen.Until("MonarchAssignView/SociatyMember/Grid", "Grid").GetChild(1).Find("root/Btn_Go"));
            Screen.Wait(() => minister.Find("Txt_Name").GetComponent<Text>().text == "Marcher");
            Assert.Contains("monarch_role_official", member.Pushes());

            // another role of Wei is found by its name on the other tab
            new OtherPlayer("court_other", "Stranger", 1);
            Screen.Click(minister.parent.GetChild(1).Find("EmptyTip/Add"));
            Screen.ClickTag("MonarchAssignView/TopPageTagPref", 1);
            // Part of a name is enough for the search: "Strang" finds only Stranger.
            Screen.Input(Screen.Until("Other/Top/InputField", "InputField"), "Strang");
            Screen.Click(Screen.Until("Other/Top/Btn_Search", "Btn_Search"));
            Assert.Equal(new[] { "Stranger" }, Screen.Texts("MonarchAssignView/Other/Player/Grid", "root/Txt_Name"));
            Screen.Click(Screen.Until("MonarchAssignView/closeBtn", "closeBtn"));

            // the king's policy: 屯田 is prepared for its readyTime
            Screen.Click(Screen.Until("Policy/Btn_PolicyImplement", "Btn_PolicyImplement"));
            Screen.Click(Screen.Until("MonarchNationPolicyView_Item(Clone)/Btn_Use", "Btn_Use"));
            Text time = Screen.Until("MonarchNationPolicyView_Item(Clone)/Txt_Time", "Txt_Time").GetComponent<Text>();
            // The countdown reads 00:59:xx just after the start, which bears out a readyTime of an
            // hour.
            Screen.Wait(() => time.text.StartsWith("准备中 00:59:"));
        }

        [Fact]
        public void TheEmperorGivesAGuildAnEdict()
        {
            // the guild takes the imperial capital 长安 (sid 5, the 5x5 town at 14,6); its tile's menu offers the emperor's map (HanDi)
            Screen.CapitalTaken("edict_head", "EdictHead", "Ravens", "edict_member", "EdictMarcher", 6 * 1000 + 14, 5);
            Play.Do("click TS_MainPage/TS_MainButtomView/DownMoveNode/mapViewBtn");
            // Tiles can only be tapped once the map view has been initialised.
            Screen.Wait(() => MapModel.Inst.GetMapViewCotroller()?.mapView?.isInit == true, 10, "the map is not drawn");
            WorldMapTests.TapTile(14, 6, "BtnS2/");
            MapTownTests.ClickMenuItem(PlayerMapFunc.HanDi);

            // no emperor yet: the head of the guild holding it acclaims himself
            Transform map = Screen.Until("MonarchMapView", "MonarchMapView");
            // With the seat empty, the confirm button opens the choice of role, and the head picks
            // the first entry.
            Screen.Click(map.Find("Part_M/ComfireBtn"));
            Screen.Click(Screen.Until("MonarchSelectRoleView/ScrollList/Grid", "Grid").GetChild(0).Find("root/Btn"));
            Screen.Wait(() => map.Find("Part_M/Name").GetComponent<Text>().text == "EdictHead");

            // the emperor's edict 赏赐 goes to a guild found by its name: it is prepared, then withdrawn (cooling down)
            Transform reward = Screen.Until("MonarchMapView/Part_L/Grid", "Grid").GetChild(0);
            Screen.Click(reward.Find("ComfireBtn"));
            Screen.Input(Screen.Until("MonarchSelectSociatyView/search/InputField", "InputField"), "Rave");
            Screen.Click(Screen.Until("MonarchSelectSociatyView/search/Btn", "Btn"));
            // "Rave" returns only the guild that took the capital.
            Assert.Equal(new[] { "Ravens" }, Screen.Texts("MonarchSelectSociatyView/SociatyMember/Grid", "root/Txt_1"));
            Screen.Click(Screen.Until("MonarchSelectSociatyView/SociatyMember/Grid", "Grid").GetChild(0).Find("root/Btn"));
            Screen.Wait(() => reward.Find("State1/NameBG/Value").GetComponent<Text>().text == "Ravens" && reward.Find("State1/TimerTip").GetComponent<Text>().text.StartsWith("准备中"));
            Screen.Click(reward.Find("State1/CancelBtn"));
            // Cancelling the edict puts it into cooldown rather than back to ready.
            Screen.Wait(() => reward.Find("ColdDownTip").GetComponent<Text>().text.StartsWith("冷却中"));
        }

        [Fact]
        public void TheImperialCapitalsShopExchangesWhileItsFightIsOpen()
        {
            // the fight closes the emperor's term (a week from the server's start): not open now, the shop's button hides
            Screen.Login("capital_early", "Early");
            Play.Do("click TS_MainPage/TS_MainButtomView/DownMoveNode/mapViewBtn");
            Screen.Until("MapTopUIPanel/activeBtns", "activeBtns");
            // This role logged in at the real clock, before the fight opens, so the button is
            // hidden.
            Assert.False(Screen.Shown("Btn_ImperialCapitalShop"));

            // the server's clock 6 days 21 hours on: the fight is open, the shop exchanges a good for 元宝
            Play.Settings["clock"] = "594000";
            try
            {
                Screen.Login("capital_shopper", "Shopper");
                Screen.ClickOnMap("activeBtns/Btn_ImperialCapitalShop");
                Transform exchange = Screen.Until("ImperialCapitalShopWindow/Exchange/ImperialCapitalShop_Exchange", "ImperialCapitalShop_Exchange");
                int rmb = WorldMapTests.Have(ResType.Res_Rmb);
                Screen.Click(exchange.Find("1"));
                Screen.Click(exchange.Find("Once/Btn_Use"));
                Screen.Click(Screen.Until("PopIconWindow/Confirm/Op/Btn_Sure", "Btn_Sure"));
                Assert.Equal("喇叭", Screen.Until("GetAwardWindow/Window#/Sv/grid/5002/nameBG/Text", "Text").GetComponent<Text>().text);
                // One exchange of the good costs 10 元宝.
                Assert.Equal(rmb - 10, WorldMapTests.Have(ResType.Res_Rmb));
                // The role is new, so the single 5002 in the bag is the one just exchanged.
                Assert.Equal(1, BagManager.Inst.GetItemDataCountBySid(5002));

                // the grid's first good (木箱), two at once (the pop's +): two come, and two are paid for
                Transform grid = Screen.Until("ImperialCapitalShopWindow/Scroll/Grid", "Grid");
                // The grid fills after the window opens, so this waits until a second child
                // exists.
                Screen.Wait(() => grid.childCount > 1);
                Screen.Click(grid.GetChild(1));
                // The slider starts at one, and a single click on + makes it two.
                Screen.Click(Screen.Until("PopIconWindow/Confirm/Buy_Sld/Btn_Add", "Btn_Add"));
                Screen.Click(Screen.Until("PopIconWindow/Confirm/Op/Btn_Sure", "Btn_Sure"));
                // The bag updates after the reply, so this waits for it before checking exact
                // counts.
                Screen.Wait(() => BagManager.Inst.GetItemDataCountBySid(5001) > 0);
                Assert.Equal(2, BagManager.Inst.GetItemDataCountBySid(5001));
                // That is 30 in all: 10 for the first exchange plus 2 × 10 for the two 木箱.
                Assert.Equal(rmb - 30, WorldMapTests.Have(ResType.Res_Rmb));
            }
            finally
            {
                // The offset is cleared even if an assertion fails, so later tests run at the real
                // clock.
                Play.Settings["clock"] = "";
            }
        }

        [Fact]
        public void TheCrossServerWarInfoListsTheGuildsOfTheGroup()
        {
            // the war in its first round, as the setting crossWar opens it
            Play.Settings["crossWar"] = "3*24*12";
            Screen.Login("cross_viewer", "Viewer");
            // A second client creates the guild, so the group has a guild besides none of the
            // viewer's own.
            new OtherPlayer("cross_guild_head", "Lion", 1).Send("/game/corps/create", "name", "Lions", "banner", 111);

            // a role with no guild cannot join: the war's button opens its information
            Screen.ClickOnMap("activeBtns/Btn_CrossBattle");
            Screen.Until("CrossBattleInfoWindow/InfoPanel", "InfoPanel");
            Assert.Contains("Lions", Screen.Texts("InfoPanel/Grid", "Sociaty"));
            // The information window has three Ground tabs.
            Assert.Equal(3, Screen.Texts("TagPanel/Grid", "Ground").Count);
        }

        [Fact]
        public void TheCrossServerWarIsEnteredAndItsRankingRead()
        {
            Screen.ReadyForTheWar("cross_ranked", "Ranked", "Foxes");

            Screen.ClickOnMap("activeBtns/Btn_CrossBattleRank");
            Screen.Until("CrossBattleRankWindow/Window#/Panel/PersonalRank", "PersonalRank");
            Assert.Contains("Ranked", Screen.Texts("PersonalRank/ScrollList/Grid", "Name"));

            // with a guild the role joins: the connection moves to the war's server, and the map shows there
            Screen.Click(Screen.Until("CrossBattleRankWindow/Window#/closeBtn", "closeBtn"));
            Screen.Click(Screen.Until("MapTopUIPanel/activeBtns/Btn_CrossBattle", "Btn_CrossBattle"));
            Screen.Entered();
        }
    }

    /// <summary>
    /// What a user of the launcher does: the login, clicks, typing; and what shows
    /// </summary>
    public static class Screen
    {
        /// <summary>
        /// A new role of the name in Wei (country 1), on the main page
        /// </summary>
        public static void Login(string user, string name)
        {
            // Country 1 is Wei, and every helper here starts its roles there.
            Play.NewRole(user, name, 1);
        }

        /// <summary>
        /// On the head's guild window: the applications' tab, once the application of the role shows, agree to all
        /// </summary>
        public static void AgreeToTheApplication(string role)
        {
            ClickTag("SociatyInfoWindow/RightPageTagPref", 3);
            // The application comes from another client, so this waits for it. Agreeing to all
            // earlier would act on an empty list.
            Wait(() => SociatySystemModel.Inst.MySociatyData.GetApplyList().Exists(a => a.name == role));
            Click(Until("SociatyInfoWindow/Panel3/back/BtnAgree", "BtnAgree"));
            // An empty list means the server has taken the member in.
            Wait(() => SociatySystemModel.Inst.MySociatyData.GetApplyList().Count == 0);
        }

        /// <summary>
        /// A new role of Wei heads a new guild; a member, from a client of its own, marches on Wei's capital 洛阳 (6,2; or the town of the sid
        /// whose tile is at the point given) and takes it for the guild
        /// </summary>
        public static OtherPlayer CapitalTaken(string user, string name, string guild, string memberUser, string memberName, int point = 2 * 1000 + 6, long town = 4)
        {
            Login(user, name);
            GuildCreated(guild);
            OtherPlayer member = new OtherPlayer(memberUser, memberName, 1);
            // The member applies with the head's guild uid, so the guild must be created before
            // this line.
            member.Send("/game/corps/request", "cuid", SociatySystemModel.Inst.GetMySociatyUid());
            AgreeToTheApplication(memberName);
            // The march takes time, which is why the wait below allows 20 seconds.
            member.Send("/game/fight/marching_town", "gid", 1, "point", point);
            Wait(() => MapTownModel.Inst.TownDataS[town].SociatyUid == SociatySystemModel.Inst.GetMySociatyUid(), 20, "the town is not taken");
            return member;
        }

        /// <summary>
        /// The main page's country button: the monarch court
        /// </summary>
        public static void OpenCourt()
        {
            Play.Do("click TS_MainPage/TS_MainButtomView/DownMoveNode/Mask/node/countryBtn");
            Until("MonarchView/Info", "Info");
        }

        /// <summary>
        /// Whether an active node of the name shows
        /// </summary>
        public static bool Shown(string name)
        {
            // An empty path end matches every path, so this finds an active node of the name
            // anywhere.
            return Find("", name) != null;
        }

        /// <summary>
        /// The account logs in again (its role exists): logout, the login page, the main page
        /// </summary>
        public static void LoginAgain(string user)
        {
            Play.Start();
            Play.Do("input TS_LoginPage/InputID " + user, "click TS_LoginPage/LoginnButton");
            // The level under the head only shows on the main page, once the role is loaded.
            Play.Until("TS_MainPage/UpMoveNode/RoleView/head/lv");
        }

        /// <summary>
        /// The main page's map button, then a button of the map's top panel
        /// </summary>
        public static void ClickOnMap(string button)
        {
            Play.Do("click TS_MainPage/TS_MainButtomView/DownMoveNode/mapViewBtn");
            // The node's name is the button path's last part, e.g. "activeBtns/Btn_CrossBattle"
            // gives "Btn_CrossBattle". With no '/', LastIndexOf gives -1 and the whole string is
            // kept.
            Click(Until("MapTopUIPanel/" + button, button.Substring(button.LastIndexOf('/') + 1)));
        }

        /// <summary>
        /// From the main page's guild button (the role has no guild): the join window, its create tab, a name, create
        /// </summary>
        public static void CreateGuild(string name)
        {
            OpenGuild();
            Transform join = Until("JoinSociatyWindow", "JoinSociatyWindow");
            Click(join.Find("Grid/CreateBtn"));
            Input(join.Find("Panel2/inputName/InputField"), name);
            Click(join.Find("Panel2/built/Btn"));
        }

        /// <summary>
        /// A guild of the name created from the main page: its info page that shows then
        /// </summary>
        public static Transform GuildCreated(string name)
        {
            CreateGuild(name);
            return Until("SociatyInfoWindow/Panel0", "Panel0");
        }

        /// <summary>
        /// The war in its first round, as the setting crossWar opens it: a new role of Wei heads a new guild and logs in again (who may join is
        /// settled with the season's state, which the login brings)
        /// </summary>
        public static void ReadyForTheWar(string user, string name, string guild)
        {
            Play.Settings["crossWar"] = "3*24*12";
            Login(user, name);
            GuildCreated(guild);
            // Logging in again after the guild exists brings a season state in which the role may
            // join.
            LoginAgain(user);
        }

        /// <summary>
        /// Once the war's button is clicked: the connection moves to the war's server, and the map shows there
        /// </summary>
        public static void Entered()
        {
            // Both are required: the model's flag, and the exit button on the war's map.
            Wait(() => CrossBattleModel.Inst.IsInServer && GameObject.Find("MapViewPage/MapTopUIPanel/activeBtns/Btn_ExitCrossBattle") != null, 20, "not in the cross-server war");
        }

        /// <summary>
        /// The bottom bar's bag button
        /// </summary>
        public static void OpenBag()
        {
            Click(Until("DownMoveNode/Mask/node/bagBtn", "bagBtn"));
        }

        /// <summary>
        /// The main page's guild button
        /// </summary>
        public static void OpenGuild()
        {
            Play.Do("click TS_MainButtomView/DownMoveNode/Mask/node/guildBtn");
        }

        /// <summary>
        /// Runs frames until an active node whose path ends with the given part shows (name: its last part), and a few more
        /// for its controller to start
        /// </summary>
        public static Transform Until(string pathEnd, string name, int seconds = 10)
        {
            Transform found = null;
            // The lambda assigns the captured variable, so the node found on the last check is the
            // one returned.
            Wait(() => (found = Find(pathEnd, name)) != null, seconds, "not shown: " + pathEnd);
            // These are the few extra frames that let the node's controller start before it is
            // used.
            Play.Do("wait 10");
            return found;
        }

        static Transform Find(string pathEnd, string name)
        {
            // FindObjectsOfType returns only active objects, in no set order. If several nodes
            // match, any one of them may be returned.
            foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                // The name must match exactly. The path end is a plain string suffix of the full
                // path.
                if (t.name == name && t.gameObject.activeInHierarchy && Path(t).EndsWith(pathEnd))
                {
                    return t;
                }
            }
            return null;
        }

        public static void Wait(Func<bool> done, int seconds = 10, string what = "not reached in time")
        {
            // Play.Until takes the message before the seconds.
            Play.Until(done, what, seconds);
        }

        public static string Path(Transform t)
        {
            // This builds the path from the root, e.g. root "TS_MainPage" down to
            // "TS_MainPage/UpMoveNode/RoleView/head".
            return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
        }

        public static void Click(Transform t)
        {
            // The node is clicked by its full path, so the player finds it again by that path.
            Play.Do("click " + Path(t));
        }

        public static void Input(Transform t, string text)
        {
            Play.Do("input " + Path(t) + " " + text);
        }

        /// <summary>
        /// Clicks the tag of the index on a PageTagManager (its tags are named 0, 1 ...)
        /// </summary>
        public static void ClickTag(string pathEnd, int index)
        {
            Transform tags = Until(pathEnd, pathEnd.Substring(pathEnd.LastIndexOf('/') + 1));
            // Tags are named by their index, and the UnSelect child is what gets clicked.
            Click(tags.Find(index + "/UnSelect"));
        }

        /// <summary>
        /// The texts of a child of each shown row of a list (rows under the node at the path end)
        /// </summary>
        public static List<string> Texts(string pathEnd, string child)
        {
            Transform list = Until(pathEnd, pathEnd.Substring(pathEnd.LastIndexOf('/') + 1));
            // This gives the rows a few frames to fill after the list node shows.
            Play.Do("wait 10");
            List<string> texts = new List<string>();
            foreach (Transform row in list)
            {
                // Hidden rows are skipped, and the texts keep the rows' order. An active row
                // without the child throws.
                if (row.gameObject.activeSelf)
                {
                    texts.Add(row.Find(child).GetComponent<Text>().text);
                }
            }
            return texts;
        }

        /// <summary>
        /// The message of the pop window (PopViewManager.ShowPopView)
        /// </summary>
        public static string PopText()
        {
            return Until("PopWindow/Confirm/Lbl_Content", "Lbl_Content").GetComponent<Text>().text;
        }
    }
}
