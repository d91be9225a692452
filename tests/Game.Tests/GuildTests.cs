using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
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
            CreateGuild("Wolves");

            Transform info = Screen.Until("SociatyInfoWindow/Panel0", "Panel0");
            Assert.Equal("Wolves", info.Find("infoRoot/SociatyNameBg/SociatyName").GetComponent<Text>().text);
            Assert.Equal("Maker", info.Find("infoRoot/PresidentName/Text").GetComponent<Text>().text);
        }

        [Fact]
        public void AnApplicantIsAcceptedAndBothSeeTheMemberList()
        {
            Screen.Login("guild_head", "Head");
            CreateGuild("Tigers");
            Screen.Until("SociatyInfoWindow/Panel0", "Panel0");

            // the second player applies from its own client; the head sees the application pushed to its list
            using (Wire other = Wire.Player("guild_applicant", "Applicant"))
            {
                ErlArray found = (ErlArray)other.Ask("/game/corps/search_by_name", "name", "Tigers");
                other.Ask("/game/corps/request", "cuid", ((ErlArray)found.Value[0]).Value[0].getValueString());

                Screen.ClickTag("SociatyInfoWindow/RightPageTagPref", 3);
                Transform applications = Screen.Until("SociatyInfoWindow/Panel3", "Panel3");
                Screen.Wait(() => SociatySystemModel.Inst.MySociatyData.GetApplyList().Exists(a => a.name == "Applicant"));
                Screen.Click(applications.Find("back/BtnAgree"));
                Screen.Wait(() => SociatySystemModel.Inst.MySociatyData.GetApplyList().Count == 0);

                Screen.ClickTag("SociatyInfoWindow/RightPageTagPref", 1);
                Assert.Equal(new[] { "Head", "Applicant" }, Screen.Texts("Panel1/ScrollList/Panel", "name"));

                ErlArray members = (ErlArray)other.Ask("/game/corps/get_corps_member");
                Assert.Equal(2, members.Value.Length);
                Assert.Contains(other.Pushes, p => p.Cmd == "corps_agree_request");
            }
        }

        [Fact]
        public void ADonationRaisesTheContribution()
        {
            Screen.Login("guild_donor", "Donor");
            CreateGuild("Herons");
            Transform info = Screen.Until("SociatyInfoWindow/Panel0", "Panel0");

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
            using (Wire first = Wire.Player("guild_first", "First"))
            {
                first.Ask("/game/corps/create", "name", "Eagles", "banner", "111");
            }
            CreateGuild("Eagles");

            Assert.Equal(Lang.get("Receive_error_corps_same_name"), Screen.PopText());
            Assert.False(SociatySystemModel.Inst.HasSociaty());
        }

        /// <summary>
        /// From the main page's guild button (the role has no guild): the join window, its create tab, a name, create
        /// </summary>
        static void CreateGuild(string name)
        {
            Screen.OpenGuild();
            Transform join = Screen.Until("JoinSociatyWindow", "JoinSociatyWindow");
            Screen.Click(join.Find("Grid/CreateBtn"));
            Screen.Input(join.Find("Panel2/inputName/InputField"), name);
            Screen.Click(join.Find("Panel2/built/Btn"));
        }

        /// <summary>
        /// Another player's client, speaking the game's wire messages to the server stand-in
        /// </summary>
        public class Wire : System.IDisposable
        {
            readonly TcpClient client;
            readonly Stream stream;
            int serial;
            public readonly List<ErlKVMessage> Pushes = new List<ErlKVMessage>();

            /// <summary>
            /// Connects where the game (logged in) is connected
            /// </summary>
            Wire()
            {
                ErlConnect game = (ErlConnect)ConnectManager.manager().factory.current;
                client = new TcpClient(game.ip, game.port);
                stream = client.GetStream();
            }

            /// <summary>
            /// Logs in, makes a role and picks country 1
            /// </summary>
            public static Wire Player(string user, string name)
            {
                Wire w = new Wire();
                w.Ask("/game/user_login", "userid", user, "timestamp", "1");
                w.Ask("/game/create_role", "name", name, "style", "1", "sex", "0");
                w.Ask("/game/role/get_castle_point", "country", "1");
                return w;
            }

            public ErlType Ask(string cmd, params string[] keyValues)
            {
                ErlKVMessage msg = new ErlKVMessage(cmd);
                for (int i = 0; i < keyValues.Length; i += 2)
                {
                    msg.addValue(keyValues[i], new ErlString(keyValues[i + 1]));
                }
                msg.Serial = ++serial;
                ErlKVMessage.WriteFrame(stream, msg);
                ErlKVMessage reply;
                while ((reply = ErlKVMessage.ReadFrame(stream)).Serial != msg.Serial)
                {
                    Pushes.Add(reply);
                }
                Assert.Equal(ErlKVMessage.REPLY_OK, reply.Cmd);
                return reply.getValue("msg");
            }

            public void Dispose()
            {
                client.Close();
            }
        }
    }
}
