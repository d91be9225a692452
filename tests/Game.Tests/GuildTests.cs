using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Guilds: from the main page's guild button, a guild is made, a second player applies and is accepted,
    /// members are listed, donations raise the contribution, a tech is researched; refused requests show their message
    /// </summary>
    public class GuildTests
    {
        [Fact]
        public void AGuildIsCreatedAndItsInfoShowsItsName()
        {
            Screen.Login("guild_maker", "Maker");
            Transform info = Screen.GuildCreated("Wolves");
            Assert.Equal("Wolves", info.Find("infoRoot/SociatyNameBg/SociatyName").GetComponent<Text>().text);
            Assert.Equal("Maker", info.Find("infoRoot/PresidentName/Text").GetComponent<Text>().text);
            // the head's five tabs show words, not their keys (Guild_name9 ...)
            Assert.Equal(new[] { "信息", "成员", "城池", "申请", "邀请" }, new[] { 0, 1, 2, 3, 4 }.Select(i => Screen.Until("SociatyInfoWindow/RightPageTagPref/" + i, i.ToString()).GetComponentsInChildren<Text>()[0].text));
        }

        [Fact]
        public void AnApplicantIsAcceptedAndBothSeeTheMemberList()
        {
            Screen.Login("guild_head", "Head");
            Screen.GuildCreated("Tigers");

            // the second account applies from a client of its own (a second launcher); the head sees the application pushed to its list
            OtherPlayer other = new OtherPlayer("guild_applicant", "Applicant", 1);
            // The reply's first element is the first guild found, and that guild's first element
            // is its cuid.
            ErlArray found = (ErlArray)other.Send("/game/corps/search_by_name", "name", "Tigers").getValue("msg");
            other.Send("/game/corps/request", "cuid", ((ErlArray)found.Value[0]).Value[0].getValueString());

            Screen.AgreeToTheApplication("Applicant");
            Assert.Contains("corps_agree_request", other.Pushes());

            Screen.ClickTag("SociatyInfoWindow/RightPageTagPref", 1);
            // The head is listed first, then the accepted applicant.
            Assert.Equal(new[] { "Head", "Applicant" }, Screen.Texts("Panel1/ScrollList/Panel", "name"));

            // the applicant, in the launcher now, sees the same members from its guild button
            Screen.LoginAgain("guild_applicant");
            Screen.OpenGuild();
            Screen.ClickTag("SociatyInfoWindow/RightPageTagPref", 1);
            Assert.Equal(new[] { "Head", "Applicant" }, Screen.Texts("Panel1/ScrollList/Panel", "name"));
        }

        [Fact]
        public void ADonationRaisesTheContribution()
        {
            Screen.Login("guild_donor", "Donor");
            Transform info = Screen.GuildCreated("Herons");

            Donate(info, 1);

            Screen.ClickTag("SociatyInfoWindow/RightPageTagPref", 1);
            // One donation gives the head 10 contribution.
            Assert.Equal(new[] { "10" }, Screen.Texts("Panel1/ScrollList/Panel", "contribution"));
        }

        /// <summary>
        /// The info page's contribution button: copper given the times, the window closed
        /// </summary>
        static void Donate(Transform info, int times)
        {
            Screen.Click(info.Find("BtnLeftRoot/BtnContribution"));
            Transform up = Screen.Until("SociatyContributeWindow/Window#/Panel/RightInfo/UpInfo", "UpInfo");
            for (int i = 0; i < times; i++)
            {
                Screen.Click(up.Find("BtnOnce"));
            }
            // The clicks go out before the server answers. This waits until the model counts all
            // of them, which relies on a new guild starting at zero copper donations.
            Screen.Wait(() => SociatySystemModel.Inst.CurrDonateNum(ResType.Res_Money) == times);
            Screen.Click(Screen.Until("SociatyContributeWindow/Window#/closeBtn", "closeBtn"));
        }

        [Fact]
        public void AGuildTechIsResearchedFromItsTask()
        {
            Screen.Login("guild_scholar", "Scholar");
            Screen.GuildCreated("Owls");
            new OtherPlayer("guild_pupil", "Pupil", 1).Send("/game/corps/request", "cuid", SociatySystemModel.Inst.GetMySociatyUid());
            Screen.AgreeToTheApplication("Pupil");
            // The guild window is closed so the main page's quest button can be reached.
            Screen.Click(Screen.Until("SociatySystemView/closeBtn", "closeBtn"));

            // forage ticked and given twice: the first tech (level 0 of 2, 20 exp to level 1) reaches level 1
            Transform info = OpenTech();
            Assert.Equal("0/20", info.Find("Sld_Exp/Lbl_Exp").GetComponent<Text>().text);
            Screen.Click(info.Find("panelResource/Grid/0/hookBack"));
            Screen.Click(info.Find("BtnResource"));
            // One donation gives 10 experience: 0/20 becomes 10/20.
            Screen.Wait(() => info.Find("Sld_Exp/Lbl_Exp").GetComponent<Text>().text == "10/20");
            Play.UntilFloat(Lang.get("SociatyTech_Tip2", "攻击强化", 10));
            // the task 势力科技 (TaskSystemConfig 103: one tech donation) is done
            Screen.Wait(() => TaskSystemModel.Inst.IsTaskFinishByTaskId(103));
            Screen.Click(info.Find("BtnResource"));
            // The second donation of 10 fills the 20 needed, so the tech is at level 1 and its bar
            // restarts at 0 of the next level's 40.
            Screen.Wait(() => info.Find("Sld_Exp/Lbl_Exp").GetComponent<Text>().text == "0/40");
            // the level reached gives the guild the tech's experience (sociatyExp 50)
            Play.UntilFloat(Lang.get("SociatyTecWindow_9") + 50);
            // The guild's experience is read from the model, not only from the float.
            Assert.Equal(50, SociatySystemModel.Inst.MySociatyData.Exp);

            // the guild keeps it: its other member (whose task is not done) logs in, the tech shows its level and exp
            Screen.LoginAgain("guild_pupil");
            info = OpenTech();
            Assert.Equal("0/40", info.Find("Sld_Exp/Lbl_Exp").GetComponent<Text>().text);
            // Only the first tech has a level (1 of 2). The other four are still at 0.
            Assert.Equal(new[] { "1/2", "0/2", "0/2", "0/2", "0/2" }, Screen.Texts("SociatyTecWindow/Window#/Panel/ScrollRect/Grid", "btn/num"));
        }

        /// <summary>
        /// The main page's tasks: the guild tech task's go button opens the guild with its tech window
        /// </summary>
        static Transform OpenTech()
        {
            Play.Do("click TS_MainButtomView/RightView/QuestBtn");
            Transform tasks = Screen.Until("TaskWindow/TaskPanel/TaskShowNode/ScrollList/Content", "Content");
            foreach (Transform task in tasks)
            {
                // Every active task titled 势力科技 is clicked, with no break, so the last such row is
                // the one selected when GoToBtn is pressed.
                if (task.gameObject.activeSelf && task.Find("Title/Writing").GetComponent<Text>().text == "势力科技")
                {
                    Screen.Click(task);
                }
            }
            Screen.Click(Screen.Until("TaskWindow/AwardPanel/GoToBtn", "GoToBtn"));
            return Screen.Until("SociatyTecWindow/Window#/Panel/ShowInfoBg", "ShowInfoBg");
        }

        [Fact]
        public void AHeadLoggedInAgainAcceptsWhileTheWarIsClosedOnly()
        {
            // the war's schedule opens it at the server's start: in its hours a head who logs in may not accept (CrossBattleModel.IsCanSociaty)
            Play.Settings["crossWar"] = "3*24*12";
            Screen.Login("guild_war_head", "WarHead");
            Screen.GuildCreated("Hawks");
            OtherPlayer other = new OtherPlayer("guild_war_applicant", "Waiting", 1);
            other.Send("/game/corps/request", "cuid", SociatySystemModel.Inst.GetMySociatyUid());
            Screen.LoginAgain("guild_war_head");
            Screen.OpenGuild();
            Screen.ClickTag("SociatyInfoWindow/RightPageTagPref", 3);
            // The applications arrive after the tab opens. Agreeing before the list holds the one
            // request would find no row.
            Screen.Wait(() => SociatySystemModel.Inst.MySociatyData.GetApplyList().Count == 1);
            Screen.Click(Screen.Until("SociatyInfoWindow/Panel3/back/BtnAgree", "BtnAgree"));
            Play.UntilFloat(Lang.get("Tips_CrossBattleSociaty"));

            // with no schedule (the setting's default) the war is closed: logged in again, the head accepts
            Play.Settings["crossWar"] = "";
            Screen.LoginAgain("guild_war_head");
            Screen.OpenGuild();
            Screen.AgreeToTheApplication("Waiting");
            Assert.Contains("corps_agree_request", other.Pushes());
            // a login in a closed war reads no canJoin (CrossBattleModel.InitCrossBattleData), so the model keeps the open war's: the next
            // tests of this process start as a new player does
            CrossBattleModel.Inst.canJoin = false;
        }

        [Fact]
        public void TheHeadPromotesKicksAndHandsOverTheGuild()
        {
            Screen.Login("guild_boss", "Boss");
            Screen.GuildCreated("Bears");
            OtherPlayer deputy = new OtherPlayer("guild_deputy", "Deputy", 1), idler = new OtherPlayer("guild_idler", "Idler", 1);
            deputy.Send("/game/corps/request", "cuid", SociatySystemModel.Inst.GetMySociatyUid());
            idler.Send("/game/corps/request", "cuid", SociatySystemModel.Inst.GetMySociatyUid());
            Screen.AgreeToTheApplication("Idler");
            Screen.ClickTag("SociatyInfoWindow/RightPageTagPref", 1);

            // a member row's tools: promote (副团长), kick out
            MemberTool("Deputy", 1);
            // The row's position text changes once the server confirms the promotion.
            Screen.Wait(() => Row("Deputy").Find("position").GetComponent<Text>().text == "副团长");
            MemberTool("Idler", 2);
            Screen.Click(Screen.Until("PopWindow/Confirm/Op/Btn_Sure", "Btn_Sure"));
            // Row gives null once the kicked member's row is gone from the active list.
            Screen.Wait(() => Row("Idler") == null);
            Assert.Contains("corps_kickout", idler.Pushes());
            Assert.Contains("corps_set_position", deputy.Pushes());

            // the headship handed over: the info page names the new head, the old one is a member (three tabs, no rename)
            MemberTool("Deputy", 0);
            Screen.Click(Screen.Until("PopWindow/Confirm/Op/Btn_Sure", "Btn_Sure"));
            Transform info = Screen.Until("SociatyInfoWindow/Panel0", "Panel0");
            Screen.Wait(() => info.Find("infoRoot/PresidentName/Text").GetComponent<Text>().text == "Deputy");
            // Only the head may rename, so the old head's info page no longer shows the rename
            // button.
            Assert.False(info.Find("infoRoot/Btn_ChangeName").gameObject.activeSelf);
            Assert.Equal(SociatyPositionType.Normal, SociatySystemModel.Inst.MySelf.Position);
            Assert.Contains("corps_trans_position", deputy.Pushes());
        }

        /// <summary>
        /// A second player (a client of its own) who applies to the head's guild and is accepted on the applications' tab
        /// </summary>
        static OtherPlayer NewMember(string user, string name)
        {
            OtherPlayer member = new OtherPlayer(user, name, 1);
            member.Send("/game/corps/request", "cuid", SociatySystemModel.Inst.GetMySociatyUid());
            Screen.AgreeToTheApplication(name);
            return member;
        }

        /// <summary>
        /// The members' tab: the row of the role (null when it is gone)
        /// </summary>
        static Transform Row(string role)
        {
            foreach (Transform row in Screen.Until("Panel1/ScrollList/Panel", "Panel"))
            {
                if (row.gameObject.activeSelf && row.Find("name").GetComponent<Text>().text == role)
                {
                    return row;
                }
            }
            return null;
        }

        /// <summary>
        /// A member row's BtnSetPosition opens its tools (0 transfer, 1 promote, 2 kick out), unless they are open: one is clicked (the rows share a name:
        /// the row's path is name[N], as the launcher takes it)
        /// </summary>
        static void MemberTool(string role, int tool)
        {
            // The members list may still be loading, so the row is waited on before it is read.
            Screen.Wait(() => Row(role) != null);
            Transform row = Row(role);
            int index = 0;
            foreach (Transform other in row.parent)
            {
                if (other == row)
                {
                    break;
                }
                // Only active rows with the same name that come before this one are counted.
                // Hidden pooled rows would otherwise shift N, and the launcher's name[N] would
                // point at another member.
                index += other.gameObject.activeSelf && other.name == row.name ? 1 : 0;
            }
            string path = Screen.Path(row.parent) + "/" + row.name + "[" + index + "]/";
            // BtnSetPosition is clicked only while BtnRoot is hidden. A row whose tools are still
            // open from an earlier call is not clicked again, and the tool is clicked straight
            // away.
            if (!row.Find("BtnRoot").gameObject.activeSelf)
            {
                Play.Do("click " + path + "BtnSetPosition");
            }
            Play.Do("click " + path + "BtnRoot/" + tool);
        }

        [Fact]
        public void TheNoticeWrittenReachesTheMembers()
        {
            Screen.Login("guild_writer", "Writer");
            Transform info = Screen.GuildCreated("Storks");
            OtherPlayer reader = NewMember("guild_reader", "Reader");
            Screen.ClickTag("SociatyInfoWindow/RightPageTagPref", 0);

            Screen.Click(info.Find("BtnWriteNotice"));
            Screen.Input(info.Find("InputField"), "今晚攻城");
            Screen.Click(info.Find("BtnSendNotice"));
            Play.UntilFloat(Lang.get("SociatyInfoWindow_7"));
            Assert.Equal("今晚攻城", info.Find("InputField/TextShow").GetComponent<AorTextIncSprites>().text);
            Assert.Contains("今晚攻城", reader.Pushes());
        }

        [Fact]
        public void TheGuildIsRenamedWithACardFromTheGuildShop()
        {
            Screen.Login("guild_renamer", "Renamer");
            Transform info = Screen.GuildCreated("Moles");
            // two donations give 20 guild coins, the guild shop's price of a rename card
            Donate(info, 2);

            Screen.Click(Screen.Until("SociatySystemView/BtnShop", "BtnShop"));
            Text coins = Screen.Until("SociatyShopWindow/Window/ResShow/Text", "Text").GetComponent<Text>();
            Assert.Equal(Lang.get("SociatyShopWindow_1") + 20, coins.text);
            Screen.Click(Screen.Until("SociatyShopWindow/Window/scrollView/Grid/0/Btn", "Btn"));
            Screen.Click(Screen.Until("PopIconWindow/Confirm/Op/Btn_Sure", "Btn_Sure"));
            // Buying the card spends all 20 coins, so the balance reads 0.
            Screen.Wait(() => coins.text == Lang.get("SociatyShopWindow_1") + 0);
            Screen.Click(Screen.Until("GetAwardWindow/Window#/sureBtn", "sureBtn"));
            Screen.Click(Screen.Until("SociatyShopWindow/Window/closeBtn", "closeBtn"));

            Screen.Click(info.Find("infoRoot/Btn_ChangeName"));
            Screen.Input(Screen.Until("ChangeNickNameWindow/Confirm/InputField", "InputField"), "Voles");
            Screen.Click(Screen.Until("ChangeNickNameWindow/Confirm/EnsureBtn", "EnsureBtn"));
            Screen.Wait(() => info.Find("infoRoot/SociatyNameBg/SociatyName").GetComponent<Text>().text == "Voles");

            // the card is spent: a second rename is refused by the code's own check
            Screen.Click(info.Find("infoRoot/Btn_ChangeName"));
            // This float comes from the client's own check, before any request reaches the server.
            Play.UntilFloat(Lang.get("ChangeNickName_Tip10", "军团改名卡"));
        }

        [Fact]
        public void TheGuildsWindowsShowWhatItsMembersDid()
        {
            Screen.Login("guild_chronicler", "Chronicler");
            Transform info = Screen.GuildCreated("Ravens");
            Donate(info, 1);

            // the flag: the next of the bottoms (the editor wraps past its fourth) for 50 gold
            int flag = SociatySystemModel.Inst.MySociatyData.Icon;
            Screen.Click(info.Find("infoRoot/BtnChangeFlag"));
            Screen.Click(Screen.Until("SociatyEditFlagWindow/EditIconPanel/item0/BtnUp", "BtnUp"));
            Screen.Click(Screen.Until("SociatyEditFlagWindow/EditIconPanel/BtnOk", "BtnOk"));
            Screen.Click(Screen.Until("PopWindow/Confirm/Op/Btn_Sure", "Btn_Sure"));
            // The flag's hundreds digit is its bottom and the rest is kept: BtnUp moves the bottom
            // one on and wraps from 4 back to 1. For example 111 becomes 211, and 411 becomes 111
            // (11 + 1 * 100).
            Screen.Wait(() => SociatySystemModel.Inst.MySociatyData.Icon == flag % 100 + (flag / 100 + 1 >= 5 ? 1 : flag / 100 + 1) * 100);
            Assert.Equal("450", Play.Text("TS_MainPage/UpMoveNode/MoneyTitle/Res1"));

            // the ranking finds the guild by its name, the log lists its head's joining, the head's row its contribution
            Screen.Click(Screen.Until("SociatySystemView/BtnRank", "BtnRank"));
            Screen.Input(Screen.Until("SociatyRankWindow/Panel/search/InputField", "InputField"), "Ravens");
            Screen.Click(Screen.Until("SociatyRankWindow/Panel/search/Btn", "Btn"));
            Screen.Wait(() => Screen.Texts("SociatyRankWindow/Panel/ScrollList/Grid", "name").SequenceEqual(new[] { "Ravens" }));
            Screen.Click(Screen.Until("SociatyRankWindow/closeBtn", "closeBtn"));
            Screen.Click(Screen.Until("SociatySystemView/BtnLog", "BtnLog"));
            // A new guild's log holds only its head's joining.
            Assert.Equal(new[] { Lang.get("SociatyData_2", "Chronicler") }, Screen.Texts("SociatyLogWindow/Window#/Panel/ScrollList/Panel", "name"));
            Screen.Click(Screen.Until("SociatyLogWindow/Window#/closeBtn", "closeBtn"));
            Screen.ClickTag("SociatyInfoWindow/RightPageTagPref", 1);
            Screen.Wait(() => Row("Chronicler") != null);
            Screen.Click(Row("Chronicler").Find("BtnInformation"));
            // The head's own row shows the 10 from the one donation.
            Assert.Equal("10", Screen.Texts("SociatyMemberInfoView/Info/root/ScrollList/Grid", "Num")[0]);
        }

        [Fact]
        public void AGuildWithoutApprovalTakesAnApplicantWhoMeetsItsConditions()
        {
            Screen.Login("guild_recruiter", "Recruiter");
            Transform info = Screen.GuildCreated("Cranes");
            Screen.Click(info.Find("infoRoot/recruitBtn"));
            Screen.Click(Screen.Until("SociatyRecruitWindow/Window#/Panel/UpRoot/Item0", "Item0"));
            Screen.Click(Screen.Until("SociatyRecruitWindow/Window#/Panel/DownRoot/Item1", "Item1"));
            Screen.Click(Screen.Until("SociatyRecruitWindow/Window#/Panel/DownRoot/Item1_1", "Item1_1"));
            Screen.Click(Screen.Until("SociatyRecruitWindow/Window#/closeBtn", "closeBtn"));
            // The recruit window must be gone before anyone applies, so that the closed window has
            // applied its conditions first.
            Screen.Wait(() => !ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.SociatyRecruitWindow));

            // the lord's mansion at level 1 meets the condition (官邸 1): the applicant is a member at once
            OtherPlayer joiner = new OtherPlayer("guild_joiner", "Joiner", 1);
            ErlArray reply = (ErlArray)joiner.Send("/game/corps/request", "cuid", SociatySystemModel.Inst.GetMySociatyUid()).getValue("msg");
            // The reply's first element 1 means the request joined the guild at once, with no
            // application.
            Assert.Equal("1", reply.Value[0].getValueString());
            Screen.ClickTag("SociatyInfoWindow/RightPageTagPref", 1);
            Screen.Wait(() => Row("Joiner") != null);

            // the head asks for the lord's level 5 too: a new role (level 1) is refused
            Screen.ClickTag("SociatyInfoWindow/RightPageTagPref", 0);
            Screen.Click(Screen.Until("SociatyInfoWindow/Panel0/infoRoot/recruitBtn", "recruitBtn"));
            Screen.Click(Screen.Until("SociatyRecruitWindow/Window#/Panel/DownRoot/Item1_0", "Item1_0"));
            Assert.Equal("5", Screen.Until("SociatyRecruitWindow/Window#/Panel/DownRoot/root1_0/TextBg/Text", "Text").GetComponent<Text>().text);
            Screen.Click(Screen.Until("SociatyRecruitWindow/Window#/closeBtn", "closeBtn"));
            Screen.Wait(() => !ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.SociatyRecruitWindow));
            // The refusal is found by its code in the log of the reply.
            Assert.Contains("corps_condition_limit", new OtherPlayer("guild_novice", "Novice", 1).Send("/game/corps/request", "cuid", SociatySystemModel.Inst.GetMySociatyUid()).getLogStr());
        }

        [Fact]
        public void TheFirstJoiningIsAwardedOnce()
        {
            Screen.Login("guild_newcomer", "Newcomer");
            Screen.GuildCreated("Finches");
            // The guild window is closed so the top-right activity button can be reached.
            Screen.Click(Screen.Until("SociatySystemView/closeBtn", "closeBtn"));

            Play.Do("click RightTopView/Mask/activeBtns/Button9");
            Screen.Click(Screen.Until("JoinSociatyAwardWindow/SubmitBtn", "SubmitBtn"));
            Assert.Equal("铜钱", Play.Text(SocialPlay.Window("GetAwardWindow") + "Window#/Sv/grid/90005/nameBG/Text"));
            Screen.Wait(() => Play.Text("TS_MainPage/UpMoveNode/MoneyTitle/Res1") == "550");
            // The button goes away once the award is taken, so it cannot be taken twice.
            Screen.Wait(() => !Screen.Shown("Button9"));
        }

        [Fact]
        public void AMembersRequestForHelpIsAnsweredFromTheSupportWindow()
        {
            Screen.Login("guild_helper", "Helper");
            Transform info = Screen.GuildCreated("Beavers");
            // a member upgrades the lord's mansion and asks the guild for help (from a client of its own: a new role's upgrades end within
            // the free speed-up, before the building's bubble offers to ask)
            OtherPlayer builder = NewMember("guild_builder", "Builder");
            // The builder upgrades its own mansion, building 30001 at position 10001, so that
            // request_help has a building to name.
            builder.Send("/game/building_port/up", "building_sid", "30001", "type", 1, "pos", 10001, "qid", 0);
            builder.Send("/game/corps/request_help", "bsid", 30001);

            Screen.ClickTag("SociatyInfoWindow/RightPageTagPref", 0);
            Screen.Click(Screen.Until("SociatyInfoWindow/Panel0/BtnLeftRoot/BtnSociatySupport", "BtnSociatySupport"));
            Assert.Equal(new[] { "Builder" }, Screen.Texts("SociatySupportWindow/AskInfoPanel/ScrollRect/Grid", "Name"));
            Screen.Click(Screen.Until("SociatySupportWindow/AllSpeedBtn", "AllSpeedBtn"));
            Play.UntilFloat(Lang.get("SociatySupport_Tip2"));
            // complete_help reaches the builder once the head's speed-up is done. The asks list is
            // then empty.
            Screen.Wait(() => builder.Pushes().Contains("complete_help"));
            Assert.Empty(Screen.Texts("SociatySupportWindow/AskInfoPanel/ScrollRect/Grid", "Name"));
        }

        /// <summary>
        /// The lord's mansion upgraded to 3 (600 s, past the VIP's free 300 s) offers the guild's help in its bubble: the head asks by
        /// clicks; a member's help (from a client of its own) takes a minute (GlobalConfig 51) off the head's countdown
        /// </summary>
        [Fact]
        public void AnUpgradePastTheFreeSpeedUpAsksTheGuildForHelpFromItsBubble()
        {
            Screen.Login("guild_asker", "Asker");
            Screen.GuildCreated("Helpers");
            OtherPlayer aider = NewMember("guild_aider", "Aider");
            Play.Do("click SociatySystemView/closeBtn");
            string mansion = "FloatUIBackLayer#/10001/ActiveNode/";
            UpgradeTheMansion();
            ClickBubble(mansion, Lang.get("SpeedQueue"));
            // The first upgrade ends inside the free speed-up, so its bubble offers only the
            // speed-up. The second upgrade, to 3, is longer than the free time, so its bubble
            // offers the guild's help.
            Screen.Wait(() => Play.Text(mansion + "Name/LV/Writing") == "2");
            UpgradeTheMansion();
            ClickBubble(mansion, Lang.get("AskSociatyHelp"));
            Play.UntilFloat(Lang.get("SociatySupport_Tip1"));

            // The reply's second element lists the open helps. The first help's first element is
            // the id that help_other takes.
            ErlArray helps = (aider.Send("/game/corps/get_help").getValue("msg") as ErlArray).Value[1] as ErlArray;
            aider.Send("/game/corps/help_other", "id", (helps.Value[0] as ErlArray).Value[0].getValueString());
            // The countdown is zero-padded HH:MM:SS, so ordinal string order is time order. The
            // 600 s upgrade less one minute of help is 00:09:00. The clock keeps ticking, so the
            // test asks for at most that value, not exactly it.
            Screen.Wait(() => string.CompareOrdinal(Play.Text(mansion + "BuildingUpgradeBar/CountDown/Writing"), "00:09:00") <= 0);
        }

        /// <summary>
        /// The lord's mansion's ring (devel/10001), its upgrade
        /// </summary>
        static void UpgradeTheMansion()
        {
            // The tap on devel/10001 waits until the city's camera no longer moves.
            Play.Until(() => !MainSceneView.IsInCameraMove, "the city's camera still moves");
            Play.Do("tap devel/10001");
            Play.Until("BuildingFunctionCircle/BtnS/Btn3");
            Play.Do("click BuildingFunctionCircle/BtnS/Btn3");
            Play.Until("BuildingUpgradeView/BtnS/UpgradeBtn");
            Play.Do("click BuildingUpgradeView/BtnS/UpgradeBtn");
        }

        static void ClickBubble(string building, string text)
        {
            // The bubble's text is waited on first. The same node shows the speed-up and the help
            // offer, and clicking before the text changes would pick the wrong one.
            Screen.Wait(() => Play.Text(building + "BuildingFunctionHint/Tip/BuildingFunctionHint/Writing") == text);
            Play.Do("click " + building + "BuildingFunctionHint/Tip/BuildingFunctionHint");
        }

        [Fact]
        public void ThePositionAwardIsTakenOnce()
        {
            Screen.Login("guild_officer", "Officer");
            Transform info = Screen.GuildCreated("Jays");
            Screen.Click(info.Find("BtnGetAward"));
            Transform window = Screen.Until("SociatyPositionAwardWindow/Window", "Window");
            Assert.Equal("团长", window.Find("UpRoot/Title/position").GetComponent<Text>().text);
            Screen.Click(window.Find("BtnGetAward"));
            Assert.Equal("元宝", Play.Text(SocialPlay.Window("GetAwardWindow") + "Window#/Sv/grid/90101/nameBG/Text"));
            Screen.Wait(() => Play.Text("TS_MainPage/UpMoveNode/MoneyTitle/Res1") == "520");
            // After the award is taken its button stays shown but can no longer be pressed.
            Assert.False(window.Find("BtnGetAward").GetComponent<AorButton>().interactable);
        }

        [Fact]
        public void TwoGuildsBecomeAlliesAndPart()
        {
            Screen.Login("guild_ally_head", "Ally");
            Transform info = Screen.GuildCreated("Otters");
            OtherPlayer other = new OtherPlayer("guild_ally_other", "Suitor", 1);
            other.Send("/game/corps/create", "name", "Minks", "banner", 111);
            other.Send("/game/corps/ally_request", "corps_uid", SociatySystemModel.Inst.GetMySociatyUid());

            // the head's alliance window: the invitation, accepted; the info page names the ally
            Screen.Click(info.Find("BtnManagement"));
            Screen.ClickTag("SociatyAlly/window/TopPageTagPref", 1);
            // The invitations' tag lists the other guild's request by its name.
            Assert.Equal(new[] { "Minks" }, Screen.Texts("SociatyAlly/window/Panel/panel1/panel/ScrollList/Grid", "name"));
            Screen.Click(Screen.Until("panel1/panel/ScrollList/Grid/0/BtnAgree", "BtnAgree"));
            Screen.Click(Screen.Until("PopWindow/Confirm/Op/Btn_Sure", "Btn_Sure"));
            Assert.Equal("Minks", Screen.Until("SociatyAlly/window/Panel/panel0/infoRoot/SociatyName", "SociatyName").GetComponent<Text>().text);
            Assert.Contains("ally_reply", other.Pushes());

            // ended: the alliance's countdown starts, the other guild hears of it
            Screen.Click(Screen.Until("panel0/infoRoot/RelieveAlly", "RelieveAlly"));
            Screen.Click(Screen.Until("PopWindow/Confirm/Op/Btn_Sure", "Btn_Sure"));
            // Ending the alliance does not remove it at once. The model first enters the countdown
            // state.
            Screen.Wait(() => SociatyAllyModel.Instance.AllyState == SociatyAllyModel.EAllyState.Time);
            Screen.Wait(() => other.Pushes().Contains("ally_delete"));
        }

        [Fact]
        public void TheHeadInvitesARoleWhoJoins()
        {
            Screen.Login("guild_inviter", "Inviter");
            Screen.GuildCreated("Wrens");
            OtherPlayer invitee = new OtherPlayer("guild_invitee", "Invitee", 1);

            // the invitations' tab lists the roles with no guild; the one invited leaves the list
            Screen.ClickTag("SociatyInfoWindow/RightPageTagPref", 4);
            Transform row = null;
            // The row is assigned inside the condition so the last lookup that finds Invitee is
            // kept. FirstOrDefault gives null until the list shows that role.
            Screen.Wait(() => (row = Screen.Until("Panel4/ScrollList/Grid", "Grid").Cast<Transform>().FirstOrDefault(r => r.gameObject.activeSelf && r.Find("name").GetComponent<Text>().text == "Invitee")) != null);
            Screen.Click(row.Find("BtnInvite"));
            Screen.Wait(() => invitee.Pushes().Contains("corps_invite"));
            // The invited role leaves the list of roles with no guild.
            Screen.Wait(() => !Screen.Texts("Panel4/ScrollList/Grid", "name").Contains("Invitee"));

            invitee.Send("/game/corps/check_invite", "cuid", SociatySystemModel.Inst.GetMySociatyUid(), "type", 1);
            Screen.ClickTag("SociatyInfoWindow/RightPageTagPref", 1);
            Screen.Wait(() => Row("Invitee") != null);
        }

        [Fact]
        public void AnInvitationIsAcceptedFromTheJoinWindow()
        {
            Screen.Login("guild_guest", "Guest");
            OtherPlayer head = new OtherPlayer("guild_host", "Host", 1);
            head.Send("/game/corps/create", "name", "Larks", "banner", 111);
            ErlArray found = (ErlArray)head.Send("/game/corps/get_invite_role_list", "name", "Guest").getValue("msg");
            head.Send("/game/corps/invite", "ruids", ((ErlArray)found.Value[0]).Value[0].getValueString());

            Screen.OpenGuild();
            Screen.Click(Screen.Until("JoinSociatyWindow/Grid/CheckInvatationBtn", "CheckInvatationBtn"));
            Assert.Equal(new[] { "Larks" }, Screen.Texts("JoinSociatyWindow/Panel1/ScrollList/Grid", "name"));
            Screen.Click(Screen.Until("Panel1/ScrollList/Grid/0/BtnAgree", "BtnAgree"));
            // Agreeing to the invitation replaces the join window with the guild's info page.
            Assert.Equal("Larks", Screen.Until("SociatyInfoWindow/Panel0", "Panel0").Find("infoRoot/SociatyNameBg/SociatyName").GetComponent<Text>().text);
            Assert.Contains("corps_agree_invite", head.Pushes());
        }

        [Fact]
        public void TheHeadAbandonsAGuildsTown()
        {
            const long town = 4;
            Screen.Login("guild_lord", "Lord");
            Screen.GuildCreated("Stags");
            // a member's army takes 洛阳 (6,2) for the guild
            NewMember("guild_taker", "Taker").Send("/game/fight/marching_town", "gid", 1, "point", 2 * 1000 + 6);
            Screen.Wait(() => MapTownModel.Inst.IsMineTown(town), 20, "the town is not taken");

            // the towns' tab: its second tag lists the guild's towns; the abandon button starts the guild level's GiveUpCityTime (a queue on the
            // server's clock: waited in real time), at its end the town goes
            Screen.ClickTag("SociatyInfoWindow/RightPageTagPref", 2);
            Screen.ClickTag("SociatyInfoWindow/Panel2/RightPageTagPref", 1);
            Assert.Equal(new[] { "洛阳" }, Screen.Texts("Panel2/ScrollList/Grid", "name"));
            Screen.Click(Screen.Until("Panel2/ScrollList/Grid/0/FightType", "FightType"));
            Screen.Click(Screen.Until("PopWindow/Confirm/Op/Btn_Sure", "Btn_Sure"));
            // A non-empty timer means the abandon countdown has started. The town is then waited
            // on in real time.
            Screen.Wait(() => Screen.Texts("Panel2/ScrollList/Grid", "giveUpTimer")[0] != "");
            CityTests.Wait(() => !MapTownModel.Inst.IsMineTown(town), "the town is not abandoned");
            // Once the town is gone, the tab's list of the guild's towns is empty.
            Screen.Wait(() => Screen.Texts("Panel2/ScrollList/Grid", "name").Count == 0);
        }

        [Fact]
        public void ATakenGuildNameIsRefusedWithTheCodesMessage()
        {
            Screen.Login("guild_second", "Second");
            new OtherPlayer("guild_first", "First", 1).Send("/game/corps/create", "name", "Eagles", "banner", 111);
            Screen.CreateGuild("Eagles");

            // The refusal's pop text is the localized message for the server's same-name code.
            Assert.Equal(Lang.get("Receive_error_corps_same_name"), Screen.PopText());
            // The refused name leaves the role without a guild.
            Assert.False(SociatySystemModel.Inst.HasSociaty());
        }
    }
}
