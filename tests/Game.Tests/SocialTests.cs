/*
 * Chat, horn, marquee and mail tests in which a new role drives the UI through Play.Do clicks and
 * inputs on scene paths while an OtherPlayer of another account sends requests and collects
 * pushes. Each test checks both sides: the texts the windows show, read through Lines or
 * Play.Text, and the other role's Pushes or server replies. Helpers such as OpenChat,
 * FindFromThePrivateTab and OpenSystemMail return window paths that the later clicks build on.
 * Pushes and redraws arrive over frames, so checks wait with SocialPlay.Wait or Play.Until rather
 * than asserting at once.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Chat and mail: what a player sends reaches another role
    /// </summary>
    public class SocialTests
    {
        [Fact]
        public void ChatLinesGoBothWaysInTheWorldChannel()
        {
            OtherPlayer other = OpenChat("Chatter1", "Otto1");
            // OpenChat has already clicked the chat open, so this only waits for ChatView and
            // returns its path under the main page or Layer1.
            string chat = SocialPlay.Window("ChatView");

            // The world channel names no receiver, so uid is empty; the private test at the bottom
            // passes a real uid instead.
            other.Send("/game/chat", "channel", (int)ChatChannel.World, "str", "hello from Otto", "uid", "");
            SocialPlay.Wait(() => Lines(chat, "Other").Contains("hello from Otto"));
            // Play.Do runs its commands in order, so the text is typed before Btn_Send is clicked.
            Play.Do("input " + chat + "Op/Common/Text/InputField hi Otto", "click " + chat + "Op/Common/Text/Btn_Send");

            SocialPlay.Wait(() => Lines(chat, "Self").Contains("hi Otto"));
            // The role's own line reaches the other account as a push, which proves it went
            // through the server and not just into the local list.
            SocialPlay.Wait(() => other.Pushes().Contains("hi Otto"));
        }

        /// <summary>
        /// More world lines than the chat keeps items for (40) arrive while it is closed; opened, it shows them up to the newest, a face code in it drawn as the face
        /// </summary>
        [Fact]
        public void ManyLinesReceivedWhileTheChatIsClosedShowWhenItOpens()
        {
            SocialPlay.Enter("Chatter4");
            OtherPlayer other = new OtherPlayer("otto" + System.DateTime.Now.Ticks, "Otto12", 1);
            // Forty-one lines plus the face line exceed the 40 items the chat keeps, so only the
            // newest ones can be shown.
            for (int i = 1; i <= 41; i++)
            {
                other.Send("/game/chat", "channel", (int)ChatChannel.World, "str", "line " + i, "uid", "");
            }
            other.Send("/game/chat", "channel", (int)ChatChannel.World, "str", "{face:1} bye", "uid", "");
            // Waiting for " bye" on the main page's chat bar makes sure every line has arrived
            // before ChatView is opened; opening earlier could show a partial list.
            SocialPlay.Wait(() => System.Array.Exists(GameObject.Find(SocialPlay.MainPage + "MainGameChat").GetComponentsInChildren<Text>(), t => t.text.Contains(" bye")));

            string chat = SocialPlay.Open("MainGameChat/spr", "ChatView");

            // Lines ends every text with "\n", so the expected tail is the last plain line
            // followed by the face line, with {face:1} drawn as the emoji quad tag.
            Assert.EndsWith("line 41\n<quad name=emoji (1) size=32 /> bye\n", Lines(chat, "Other"));
        }

        [Fact]
        public void BlackListedRolesLinesAreHidden()
        {
            OtherPlayer other = OpenChat("Chatter2", "Otto2");
            string chat = SocialPlay.Window("ChatView");
            string info = FindFromThePrivateTab(chat, "Otto2");
            Assert.Equal("Otto2", Play.Text(info + "root/Txt_Name_Other"));
            Play.Do("click " + info + "Op/Btn_Shield");
            Play.UntilFloat(Lang.get("Chat_ShieldSucceed"));
            // Closing the info panel and clicking Tabs/0 brings the world lines back into view for
            // the check below.
            Play.Do("click " + info + "btn_close", "click " + chat + "Tabs/0");

            other.Send("/game/chat", "channel", (int)ChatChannel.World, "str", "spam from Otto", "uid", "");
            other.Send("/game/chat", "channel", (int)ChatChannel.Country, "str", "more spam", "uid", "");
            // Nothing shows up to wait for when lines are hidden, so a fixed 30-frame wait gives
            // both pushes time to arrive before the absence is asserted.
            Play.Do("wait 30");

            // Both sent lines contain "spam", so this single check covers the world and country
            // channels.
            Assert.DoesNotContain("spam", Lines(chat, "Other"));

            // the black list names the role; taken off it, its lines show again
            Play.Do("click " + chat + "Btn_BlackList");
            string row = chat + "BlackList/Panel/Grid/ChatView_BlackListItem(Clone)/root/";
            Assert.Equal("Otto2", Play.Text(row + "Txt_Name"));
            Play.Do("click " + row + "Btn_Remove");
            Play.UntilFloat("已移出黑名单");
            // The row being gone after removal shows the black list was emptied, not merely
            // relabelled.
            Assert.Null(GameObject.Find(row + "Txt_Name"));
            Play.Do("click " + chat + "Tabs/0");
            other.Send("/game/chat", "channel", (int)ChatChannel.World, "str", "friends again", "uid", "");
            SocialPlay.Wait(() => Lines(chat, "Other").Contains("friends again"));
        }

        [Fact]
        public void PrivateLinesGoBothWaysWithTheContactedRole()
        {
            OtherPlayer other = OpenChat("Whisper1", "Otto8");
            string chat = SocialPlay.Window("ChatView");
            Play.Do("click " + FindFromThePrivateTab(chat, "Otto8") + "Op/Btn_Contact");
            Assert.Equal("Otto8", Play.Text(chat + "Op/Private/Player/Item/Name"));

            Play.Do("input " + chat + "Op/Private/Text/InputField psst", "click " + chat + "Op/Private/Text/Btn_Send");
            SocialPlay.Wait(() => other.Pushes().Contains("psst"));
            // The other's pushes carry the role's private line after "chat msg=[[4,"; the text up
            // to the next comma is taken as the role's uid, so a push of "chat msg=[[4,abc,…"
            // gives "abc".
            string uid = other.Pushes().Split("chat msg=[[4,")[1].Split(',')[0];
            other.Send("/game/chat", "channel", (int)ChatChannel.Private, "str", "psst back", "uid", uid);

            // Equality rather than Contains proves exactly one line came from the other side.
            SocialPlay.Wait(() => Lines(chat, "Other") == "psst back\n");
            Assert.Equal("psst\n", Lines(chat, "Self"));
        }

        [Fact]
        public void AChatBubbleUnlockedAndWornGoesWithTheLinesToOthers()
        {
            OtherPlayer other = OpenChat("Dandy1", "Otto10");
            string chat = SocialPlay.Window("ChatView");
            Play.Do("click " + chat + "Op/Common/Text/SkinBtn");
            string skins = SocialPlay.Window("ChatSkinView");

            // Picking the second grid item and pressing Button unlocks that bubble; 900 on Res1 is
            // the balance expected after paying for it.
            Play.Do("click " + skins + "Scrolllist/Grid/1", "click " + skins + "Button");
            Play.UntilFloat("已解锁金边");
            Assert.Equal("900", Play.Text(SocialPlay.MainPage + "UpMoveNode/MoneyTitle/Res1"));
            // The second press of Button wears the unlocked bubble; the 10-frame wait lets that
            // take effect before the window closes.
            Play.Do("click " + skins + "Button", "wait 10", "click " + skins + "closeBtn");
            Play.Do("input " + chat + "Op/Common/Text/InputField in gold", "click " + chat + "Op/Common/Text/Btn_Send");

            SocialPlay.Wait(() => other.Pushes().Contains("in gold"));
            // The pushed line ends with the text and then 2002, the value this test expects the
            // worn bubble to add.
            Assert.EndsWith(",in gold,2002]]", other.Pushes());
        }

        [Fact]
        public void AnEmptyLineIsNotSent()
        {
            OtherPlayer other = OpenChat("Chatter3", "Otto4");
            string chat = SocialPlay.Window("ChatView");

            // The input command gives no text, so Send is pressed with an empty field.
            Play.Do("input " + chat + "Op/Common/Text/InputField", "click " + chat + "Op/Common/Text/Btn_Send", "wait 30");

            Assert.DoesNotContain("chat msg", other.Pushes());
            // Lines adds a "\n" per line, so no "\n" at all means the role's side shows no line.
            Assert.DoesNotContain("\n", Lines(chat, "Self"));
        }

        [Fact]
        public void HornUsedFromTheBagReachesTheOthersAndLeavesTheBag()
        {
            SocialPlay.Enter("Crier1");
            OtherPlayer other = new OtherPlayer("otto" + System.DateTime.Now.Ticks, "Otto5", 2);
            string shop = SocialPlay.Open("TS_MainButtomView/RightView/ShopBtn", "ShopView");
            // The item bought from the shop is confirmed in GetAwardWindow before the shop closes,
            // so the bag already holds it.
            ShopTests.Buy(shop, 2);
            Play.Do("click " + SocialPlay.Window("GetAwardWindow") + "Window#/sureBtn", "click " + shop + "closeBtn");
            string bag = SocialPlay.Open(ShopTests.BagButton, "BagWindow");
            // The name of the object ShopTests.Item returns is the child name used to click the
            // horn in the bag's grid.
            string horn = ShopTests.Item(bag, "喇叭").name;

            Play.Do("click " + bag + "ListPanel/ScrollList/Grid/" + horn, "click " + bag + "BagItemInfoPanel/Btn");
            string window = SocialPlay.Window("HornWindow") + "Window#/";
            Play.Do("input " + window + "Content/InputField hear ye", "click " + window + "BtnSend");

            SocialPlay.Wait(() => other.Pushes().Contains("hear ye"));
            // Reopening the bag and finding no 喇叭 shows that sending used the horn up.
            Assert.Null(ShopTests.Item(SocialPlay.Open(ShopTests.BagButton, "BagWindow"), "喇叭"));
        }

        [Fact]
        public void AnotherRolesHornRunsOnTheMainPage()
        {
            SocialPlay.Enter("Listener1");
            OtherPlayer other = new OtherPlayer("otto" + System.DateTime.Now.Ticks, "Otto9", 2);
            // The other role buys from the common shop first, so it has what send_horn needs.
            other.Send("/game/shop/buy", "sname", "common", "sid", 202, "number", 1);

            other.Send("/game/horn_port/send_horn", "str", "hear ye all");

            Play.Until(SocialPlay.MainPage + "MainGameHornInfo/Info/Mask/Text");
            Assert.EndsWith("<color=#7fb05e>Otto9</color>:hear ye all", Play.Text(SocialPlay.MainPage + "MainGameHornInfo/Info/Mask/Text"));
        }

        [Fact]
        public void ATownTakenRunsOnTheMarqueeOfEveryRole()
        {
            SocialPlay.Enter("Watcher1");
            OtherPlayer other = new OtherPlayer("otto" + System.DateTime.Now.Ticks, "Otto11", 2);
            other.Send("/game/corps/create", "name", "Hawks", "banner", 1);
            // the town nearest the other's city, whose march is the shortest
            MapAreaTownConfig town = System.Linq.Enumerable.First(System.Linq.Enumerable.OrderBy(YoukiaCore.ConfigManager.Instance.GetConfigDic<MapAreaTownConfig>(),
                t => System.Math.Abs(t.TownPosInt % 1000 - other.CastlePoint % 1000) + System.Math.Abs(t.TownPosInt / 1000 - other.CastlePoint / 1000)));

            // Distance is |dx|+|dy| with x = pos % 1000 and y = pos / 1000; a TownPosInt of 123045
            // is x 45, y 123, and the nearest town by this measure is marched on.
            other.Send("/game/fight/marching_town", "gid", 1, "point", town.TownPosInt);

            // The marquee names the corps created above, so it must exist before the march.
            Assert.Equal("Hawks攻占了" + town.name, Play.Until("MarqueeView/Info/Mask/Text", 40).GetComponent<Text>().text);
        }

        [Fact]
        public void MailFromAnotherRoleIsListedAndRead()
        {
            OtherPlayer other = OpenChat("Reader1", "Otto3");
            string chat = SocialPlay.Window("ChatView");
            Play.Do("input " + chat + "Op/Common/Text/InputField hello", "click " + chat + "Op/Common/Text/Btn_Send");
            SocialPlay.Wait(() => other.Pushes().Contains("hello"));
            // Here the role's line is a world one, so the uid follows "chat msg=[[1," instead.
            string uid = other.Pushes().Split("chat msg=[[1,")[1].Split(',')[0];
            Play.Do("click " + chat + "CloseBtn");

            other.Send("/game/mail/send_mail", "type", 0, "title", "null", "content", "a letter from Otto", "uids", uid);
            // A short wait lets the mail reach the server before the mail window loads its list.
            Play.Do("wait 10");

            string mail = SocialPlay.Open("TS_MainButtomView/DownMoveNode/ChatView/Button", "MailView") + "Window#/";
            Play.Do("click " + mail + "Tab/RightPageTagPref/2/UnSelect");
            Assert.Equal("Otto3", Play.Text(mail + "Scroll/Grid/0/SenderName"));
            Play.Do("click " + mail + "Scroll/Grid/0");

            string read = SocialPlay.Window("ReadMailWindow") + "Window#/";
            Assert.Equal("Otto3", Play.Text(read + "SenderName"));
            Assert.Equal("a letter from Otto", Play.Text(read + "Rect/view/Content"));
        }

        [Fact]
        public void AGuildMailReachesTheMembersAndAnEmptyOneIsRefused()
        {
            SocialPlay.Enter("Head1");
            Screen.CreateGuild("Ravens");
            UnityEngine.Transform info = Screen.Until("SociatyInfoWindow/Panel0", "Panel0");
            OtherPlayer other = new OtherPlayer("otto" + System.DateTime.Now.Ticks, "Otto6", 1);
            ErlArray found = (ErlArray)other.Send("/game/corps/search_by_name", "name", "Ravens").getValue("msg");
            // The search reply's first entry has the guild's uid first; the request made with it
            // then shows in Panel3 for the head to agree to.
            other.Send("/game/corps/request", "cuid", ((ErlArray)found.Value[0]).Value[0].getValueString());
            Screen.ClickTag("SociatyInfoWindow/RightPageTagPref", 3);
            Screen.Click(Screen.Until("SociatyInfoWindow/Panel3", "Panel3").Find("back/BtnAgree"));
            Screen.ClickTag("SociatyInfoWindow/RightPageTagPref", 0);

            Screen.Click(Screen.Until("SociatyInfoWindow/Panel0", "Panel0").Find("BtnRoot/BtnWriteMail"));
            string write = SocialPlay.Window("WriteMailWindow") + "Window#/";
            // Sending with no theme or content is refused with a float message, and the member
            // gets no mail push.
            Play.Do("click " + write + "BtnSend");
            Play.UntilFloat(Lang.Get("WriteMailWindow_3"));
            Assert.DoesNotContain("mail", other.Pushes());

            Play.Do("input " + write + "Theme/InputField muster", "input " + write + "Content/InputField to arms", "click " + write + "BtnSend");
            SocialPlay.Wait(() => other.Pushes().Contains("mail"));
            ErlArray mails = (ErlArray)other.Send("/game/mail/get_mails", "max", "0").getValue("msg");
            // Each mail is turned into "sender: title: content" from Value[1], Value[3][1] and
            // Value[4][1], and one of them must be the head's mail.
            Assert.Contains(System.Array.ConvertAll(mails.Value, m => ((ErlArray)m).Value[1].getValueString() + ": " + ((ErlArray)((ErlArray)m).Value[3]).Value[1].getValueString() + ": " + ((ErlArray)((ErlArray)m).Value[4]).Value[1].getValueString()), m => m == "Head1: muster: to arms");
        }

        [Fact]
        public void AGmMailsAttachmentIsTakenOnce()
        {
            SocialPlay.Enter("Taker1");
            string read = OpenSystemMail();
            Assert.Equal("主公初临，略备薄礼", Play.Text(read + "Rect/view/Content"));
            // The attachment grid's first child shows the item's name under nameBG/Text.
            Assert.Equal("木箱", Play.Until(read + "Rect/view/Panel/Scroll/Grid").transform.GetChild(0).Find("nameBG/Text").GetComponent<Text>().text);

            Play.Do("click " + read + "Rect/view/Panel/BtnGet");
            // Taking the attachment shows it in GetAwardWindow under grid/5001, the sid counted in
            // the bag below.
            Assert.Equal("木箱", Play.Text(SocialPlay.Window("GetAwardWindow") + "Window#/Sv/grid/5001/nameBG/Text"));
            Play.Do("click " + SocialPlay.Window("GetAwardWindow") + "Window#/sureBtn", "click " + SocialPlay.Window("MailView") + "Window#/closeBtn");

            read = OpenSystemMail();
            Play.Do("click " + read + "Rect/view/Panel/BtnGet");
            // A second take on the same mail gives the ReadMailWindow_5 float, and the bag still
            // holds a single 5001, so the attachment paid out once.
            Play.UntilFloat(Lang.get("ReadMailWindow_5"));
            Assert.Equal(1, BagManager.Inst.GetItemDataCountBySid(5001));
        }

        /// <summary>
        /// The first mail of the mail window's system tab, opened from the main page; returns the path of the read window
        /// </summary>
        static string OpenSystemMail()
        {
            string mail = SocialPlay.Open("TS_MainButtomView/DownMoveNode/ChatView/Button", "MailView") + "Window#/";
            // The tab at index 1 is the system tab, and Grid/0 its first mail.
            Play.Do("click " + mail + "Tab/RightPageTagPref/1/UnSelect", "click " + mail + "Scroll/Grid/0");
            return SocialPlay.Window("ReadMailWindow") + "Window#/";
        }

        /// <summary>
        /// The private channel's player button, with no player chosen yet, opens the search; the role so named is found. Returns the path of its info
        /// </summary>
        static string FindFromThePrivateTab(string chat, string name)
        {
            // Tabs/3 is the private tab; with no player chosen, its player item opens
            // SearchUserWindow.
            Play.Do("click " + chat + "Tabs/3", "click " + chat + "Op/Private/Player/Item");
            string search = SocialPlay.Window("SearchUserWindow");
            Play.Do("input " + search + "InputField " + name, "click " + search + "Btn_Find");
            return SocialPlay.Window("OtherUserInfoView") + "Info/";
        }

        /// <summary>
        /// The role opens the chat from the main page's chat bar; another role of the same country comes online
        /// </summary>
        static OtherPlayer OpenChat(string role, string other)
        {
            SocialPlay.Enter(role);
            SocialPlay.Open("MainGameChat/spr", "ChatView");
            // The other account joins country 1, the same as Enter's role, so both see the world
            // lines and find each other.
            return new OtherPlayer(other.ToLower() + System.DateTime.Now.Ticks, other, 1);
        }

        /// <summary>
        /// The texts of the chat lines shown, of one side ("Self" or "Other")
        /// </summary>
        static string Lines(string chat, string side)
        {
            string lines = "";
            // Walks every Text under the chat's panel and keeps only those named Txt_Content whose
            // grandparent is named side, so "Self" and "Other" lines stay apart.
            foreach (Text text in GameObject.Find(chat + "Msg/ScrollView/Panel").GetComponentsInChildren<Text>())
            {
                if (text.name == "Txt_Content" && text.transform.parent.parent.name == side)
                {
                    // Each kept line gets a trailing "\n", so lines "a" and "b" give "a\nb\n", and
                    // no lines give "".
                    lines += text.text + "\n";
                }
            }
            return lines;
        }
    }
}
