using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Guilds (issue 13): from the main page's guild button, a guild is made, a second player applies and is accepted,
    /// members are listed, donations raise the contribution; refused requests show their message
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
