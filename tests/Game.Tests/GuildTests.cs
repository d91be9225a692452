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
            Screen.Click(info.Find("BtnResource"));
            Screen.Wait(() => info.Find("Sld_Exp/Lbl_Exp").GetComponent<Text>().text == "0/40");

            // the guild keeps it: logged in again, the tech shows its level and exp
            Screen.LoginAgain("guild_scholar");
            info = OpenTech();
            Assert.Equal("0/40", info.Find("Sld_Exp/Lbl_Exp").GetComponent<Text>().text);
            Assert.Equal(new[] { "1/2", "0/2" }, Screen.Texts("SociatyTecWindow/Window#/Panel/ScrollRect/Grid", "btn/num"));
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
