using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Guilds (issue 13): from the main page's guild button, a guild is made, a second player applies and is accepted,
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
        }

        [Fact]
        public void AnApplicantIsAcceptedAndBothSeeTheMemberList()
        {
            Screen.Login("guild_head", "Head");
            Screen.GuildCreated("Tigers");

            // the second account applies from a client of its own (a second launcher); the head sees the application pushed to its list
            OtherPlayer other = new OtherPlayer("guild_applicant", "Applicant", 1);
            ErlArray found = (ErlArray)other.Send("/game/corps/search_by_name", "name", "Tigers").getValue("msg");
            other.Send("/game/corps/request", "cuid", ((ErlArray)found.Value[0]).Value[0].getValueString());

            Screen.AgreeToTheApplication("Applicant");
            Assert.Contains("corps_agree_request", other.Pushes());

            Screen.ClickTag("SociatyInfoWindow/RightPageTagPref", 1);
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

            Screen.Click(info.Find("BtnLeftRoot/BtnContribution"));
            Transform up = Screen.Until("SociatyContributeWindow/Window#/Panel/RightInfo/UpInfo", "UpInfo");
            Screen.Click(up.Find("BtnOnce"));
            Screen.Wait(() => SociatySystemModel.Inst.CurrDonateNum(ResType.Res_Money) == 1);

            Screen.ClickTag("SociatyInfoWindow/RightPageTagPref", 1);
            Assert.Equal(new[] { "10" }, Screen.Texts("Panel1/ScrollList/Panel", "contribution"));
        }

        [Fact]
        public void AGuildTechIsResearchedFromItsTask()
        {
            Screen.Login("guild_scholar", "Scholar");
            Screen.GuildCreated("Owls");
            Screen.Click(Screen.Until("SociatySystemView/closeBtn", "closeBtn"));

            // forage ticked and given twice: the first tech (level 0 of 2, 20 exp to level 1) reaches level 1
            Transform info = OpenTech();
            Assert.Equal("0/20", info.Find("Sld_Exp/Lbl_Exp").GetComponent<Text>().text);
            Screen.Click(info.Find("panelResource/Grid/0/hookBack"));
            Screen.Click(info.Find("BtnResource"));
            Screen.Wait(() => info.Find("Sld_Exp/Lbl_Exp").GetComponent<Text>().text == "10/20");
            Play.UntilFloat(Lang.get("SociatyTech_Tip2", "攻击强化", 10));
            Screen.Click(info.Find("BtnResource"));
            Screen.Wait(() => info.Find("Sld_Exp/Lbl_Exp").GetComponent<Text>().text == "0/40");
            // the level reached gives the guild the tech's experience (sociatyExp 50)
            Play.UntilFloat(Lang.get("SociatyTecWindow_9") + 50);
            Assert.Equal(50, SociatySystemModel.Inst.MySociatyData.Exp);

            // the guild keeps it: logged in again, the tech shows its level and exp
            Screen.LoginAgain("guild_scholar");
            info = OpenTech();
            Assert.Equal("0/40", info.Find("Sld_Exp/Lbl_Exp").GetComponent<Text>().text);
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
            Screen.Wait(() => SociatySystemModel.Inst.MySociatyData.GetApplyList().Count == 1);
            Screen.Click(Screen.Until("SociatyInfoWindow/Panel3/back/BtnAgree", "BtnAgree"));
            Play.UntilFloat(Lang.get("Tips_CrossBattleSociaty"));

            // with no schedule (the setting's default) the war is closed: logged in again, the head accepts
            Play.Settings["crossWar"] = "";
            Screen.LoginAgain("guild_war_head");
            Screen.OpenGuild();
            Screen.AgreeToTheApplication("Waiting");
            Assert.Contains("corps_agree_request", other.Pushes());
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
            Screen.Wait(() => Row("Deputy").Find("position").GetComponent<Text>().text == "副团长");
            MemberTool("Idler", 2);
            Screen.Click(Screen.Until("PopWindow/Confirm/Op/Btn_Sure", "Btn_Sure"));
            Screen.Wait(() => Row("Idler") == null);
            Assert.Contains("corps_kickout", idler.Pushes());
            Assert.Contains("corps_set_position", deputy.Pushes());

            // the headship handed over: the info page names the new head, the old one is a member (three tabs, no rename)
            MemberTool("Deputy", 0);
            Screen.Click(Screen.Until("PopWindow/Confirm/Op/Btn_Sure", "Btn_Sure"));
            Transform info = Screen.Until("SociatyInfoWindow/Panel0", "Panel0");
            Screen.Wait(() => info.Find("infoRoot/PresidentName/Text").GetComponent<Text>().text == "Deputy");
            Assert.False(info.Find("infoRoot/Btn_ChangeName").gameObject.activeSelf);
            Assert.Equal(SociatyPositionType.Normal, SociatySystemModel.Inst.MySelf.Position);
            Assert.Contains("corps_trans_position", deputy.Pushes());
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
            Screen.Wait(() => Row(role) != null);
            Transform row = Row(role);
            int index = 0;
            foreach (Transform other in row.parent)
            {
                if (other == row)
                {
                    break;
                }
                index += other.gameObject.activeSelf && other.name == row.name ? 1 : 0;
            }
            string path = Screen.Path(row.parent) + "/" + row.name + "[" + index + "]/";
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
            OtherPlayer reader = new OtherPlayer("guild_reader", "Reader", 1);
            reader.Send("/game/corps/request", "cuid", SociatySystemModel.Inst.GetMySociatyUid());
            Screen.AgreeToTheApplication("Reader");
            Screen.ClickTag("SociatyInfoWindow/RightPageTagPref", 0);

            Screen.Click(info.Find("BtnWriteNotice"));
            Screen.Input(info.Find("InputField"), "今晚攻城");
            Screen.Click(info.Find("BtnSendNotice"));
            Play.UntilFloat(Lang.get("SociatyInfoWindow_7"));
            Assert.Equal("今晚攻城", info.Find("InputField/TextShow").GetComponent<AorTextIncSprites>().text);
            Assert.Contains("今晚攻城", reader.Pushes());
        }

        [Fact]
        public void ATakenGuildNameIsRefusedWithTheCodesMessage()
        {
            Screen.Login("guild_second", "Second");
            new OtherPlayer("guild_first", "First", 1).Send("/game/corps/create", "name", "Eagles", "banner", 111);
            Screen.CreateGuild("Eagles");

            Assert.Equal(Lang.get("Receive_error_corps_same_name"), Screen.PopText());
            Assert.False(SociatySystemModel.Inst.HasSociaty());
        }
    }
}
