/*
 * Drives the running game's UI to test the shop, bag, rewards and recharge. Each test enters a new
 * role through SocialPlay and opens windows by their hierarchy path. It then clicks through
 * Play.Do and waits with Play.Until or SocialPlay.Wait, and checks the shown money, window texts
 * and bag entries. OpenMarket, Buy and Item are the shared steps: Buy renames the goods node it
 * clicks, and Item finds a bag entry by its shown name. EnterWithRecharge turns
 * Main.Inst.IsOpenRecharge on only for the body it runs and turns it off again, even on failure.
 */
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Shop, bag and rewards, recharge: what is bought costs its price and arrives; what is used has its effect; no payment passes
    /// </summary>
    public class ShopTests
    {
        /// <summary>
        /// Path of the main page's bag button, passed to SocialPlay.Open to reach BagWindow.
        /// </summary>
        public const string BagButton = "TS_MainButtomView/DownMoveNode/Mask/node/bagBtn";

        [Fact]
        public void MarketPurchaseLowersTheMoneyAndTheItemArrivesInTheBag()
        {
            string shop = OpenMarket("Buyer1");
            // The money text from before the purchase; the wait below compares against it, since
            // the purchase's answer arrives later.
            string money = Play.Text(shop + "ResShow/Text");

            Buy(shop, 1);

            SocialPlay.Wait(() => Play.Text(shop + "ResShow/Text") != money);
            // The award window lists the bought goods under the grid entry named 5001.
            Assert.Equal("木箱", Play.Text(SocialPlay.Window("GetAwardWindow") + "Window#/Sv/grid/5001/nameBG/Text"));
            Play.Do("click " + SocialPlay.Window("GetAwardWindow") + "Window#/sureBtn", "click " + shop + "closeBtn");
            // Item returns null when no active entry shows 木箱, so NotNull proves the box reached
            // the bag.
            Assert.NotNull(Item(SocialPlay.Open(BagButton, "BagWindow"), "木箱"));
        }

        [Fact]
        public void AnItemsIconTellsWhatItIsAndHowManyTheRoleHas()
        {
            string shop = OpenMarket("Looker1");
            Buy(shop, 1);

            // Clicking the award's icon opens ItemInfoWindow for that item.
            Play.Do("click " + SocialPlay.Window("GetAwardWindow") + "Window#/Sv/grid/5001");

            string info = SocialPlay.Window("ItemInfoWindow") + "Panel/";
            Assert.Equal("木箱", Play.Text(info + "NameBG/Name"));
            // After one purchase the owned count reads 拥有：1.
            Assert.Equal("拥有：1", Play.Text(info + "Count"));
            Assert.Equal("木箱：打开得 1000 铜钱", Play.Text(info + "Desc"));
        }

        [Fact]
        public void AnEquipmentsDropSourceLeadsToTheCampaign()
        {
            SocialPlay.Enter("Seeker1");
            string bag = SocialPlay.Open(BagButton, "BagWindow");
            // Bag tab 4 selects 青龙刀 as its first item.
            Play.Do("click " + bag + "RightPageTagPref/4/UnSelect");
            Assert.Equal("青龙刀", Play.Text(bag + "BagItemInfoPanel/itemPos/nameBG/Text"));

            // Btn1 of the item panel opens the drop sources; Btn_Go of the first row leads to the
            // level page.
            Play.Do("click " + bag + "BagItemInfoPanel/BtnGrid/Btn1");
            string row = SocialPlay.Window("DropSourceWindow") + "Scroll/Grid/Item(Clone)/root/";
            Assert.Equal("征战各关卡获得", Play.Text(row + "Txt_Content"));
            Play.Do("click " + row + "Btn_Go");

            Play.Until(SocialPlay.Stage + "MainLayer/LevelView");
            // Reaching LevelView is not enough: DropSourceWindow must also have closed.
            Play.Until(() => UnityEngine.GameObject.Find("DropSourceWindow") == null, "the drop sources stay over the level page");
        }

        [Fact]
        public void BoxUsedFromTheBagGivesItsGoldAndLeavesTheBag()
        {
            string shop = OpenMarket("Opener1");
            // Place 4 of the list buys 锦盒.
            Buy(shop, 4);
            Play.Do("click " + SocialPlay.Window("GetAwardWindow") + "Window#/sureBtn", "click " + shop + "closeBtn");

            string bag = SocialPlay.Open(BagButton, "BagWindow");
            // a bag item's node is named by its place in the bag, which the click reads
            string box = Item(bag, "锦盒").name;
            // Gold is read before use so that the +50 can be checked afterwards.
            int gold = int.Parse(Play.Text(SocialPlay.MainPage + "UpMoveNode/MoneyTitle/Res1"));
            Play.Do("click " + bag + "ListPanel/ScrollList/Grid/" + box, "click " + bag + "BagItemInfoPanel/Btn");

            // The first award entry is named 90101.
            Assert.Equal("90101", Play.Until(SocialPlay.Window("GetAwardWindow") + "Window#/Sv/grid").transform.GetChild(0).name);
            Assert.Equal((gold + 50).ToString(), Play.Text(SocialPlay.MainPage + "UpMoveNode/MoneyTitle/Res1"));
            Assert.Null(Item(bag, "锦盒"));
        }

        [Fact]
        public void AnActivityPropThatCannotBeSoldShowsNoButtonAfterAnItemInUse()
        {
            // The goods setting gets an extra "+5806*1" only while this role is created. finally
            // restores it, so later roles start without the prop.
            string goods = Play.Settings["goods"];
            Play.Settings["goods"] = goods + "+5806*1";
            try
            {
                SocialPlay.Enter("Holder1");
            }
            finally
            {
                Play.Settings["goods"] = goods;
            }
            string bag = SocialPlay.Open(BagButton, "BagWindow");
            // Tab 4 lists both 攻击令 and 灯笼. 攻击令 is selected first so that its 使用 button is shown
            // before 灯笼 is picked.
            Play.Do("click " + bag + "TopPageTagPref/4/UnSelect");
            Play.Do("click " + bag + "ListPanel/ScrollList/Grid/" + Item(bag, "攻击令").name);
            Assert.Equal("使用", Play.Text(bag + "BagItemInfoPanel/Btn/Text"));

            // 灯笼 (an activity prop with no selling value) has nothing to offer
            Play.Do("click " + bag + "ListPanel/ScrollList/Grid/" + Item(bag, "灯笼").name);
            Assert.Equal("灯笼", Play.Text(bag + "BagItemInfoPanel/itemPos/nameBG/Text"));
            // After 攻击令 showed a button, 灯笼's panel must have none at all.
            Assert.Null(UnityEngine.GameObject.Find(bag + "BagItemInfoPanel/Btn"));
        }

        [Fact]
        public void PurchaseWithoutEnoughMoneyIsNotMade()
        {
            string shop = OpenMarket("Buyer2");
            string money = Play.Text(shop + "ResShow/Text");
            // Place 3 (金锦盒) costs more than the role has; the 30-frame wait gives any answer time
            // to arrive.
            Buy(shop, 3);
            Play.Do("wait 30");

            // the code's answer: the buy box's sure button is greyed and takes no click
            Assert.False(Play.Until(SocialPlay.Window("PopIconWindow") + "Confirm/Op/Btn_Sure").GetComponent<AorButton>().interactable);
            // The money is unchanged and no award window opened.
            Assert.Equal(money, Play.Text(shop + "ResShow/Text"));
            Assert.Null(UnityEngine.GameObject.Find(SocialPlay.Stage + "Layer1/GetAwardWindow"));
        }

        [Fact]
        public void PurchaseBeyondThePersonalLimitIsNotOffered()
        {
            string shop = OpenMarket("Buyer3");
            // Buys place 2 twice, which reaches the personal limit, and closes each award window.
            for (int i = 0; i < 2; i++)
            {
                Buy(shop, 2);
                Play.Do("click " + SocialPlay.Window("GetAwardWindow") + "Window#/sureBtn");
            }

            // Goods2 exists under that name because Buy renamed the node.
            Play.Do("click " + shop + "Scroll/Grid/Goods2");

            Play.Do("wait 30");
            // No buy box opens for a third purchase, and no /game/shop/buy request is logged as an
            // error.
            Assert.Null(UnityEngine.GameObject.Find(SocialPlay.Stage + "Layer1/PopIconWindow"));
            Assert.DoesNotContain("/game/shop/buy", Play.Errors());
        }

        [Fact]
        public void ResourcesBoughtFromTheResourceButtonArriveForTheirPrice()
        {
            SocialPlay.Enter("Grocer1");
            string view = SocialPlay.Open("UpMoveNode/RightTopView/ResTitle/ResBtn", "ResBuyUseView");
            // Tab 1 of ResBuyUseView lists 粮草箱 in row D_0.
            Play.Do("click " + view + "LeftPageTagPref/1/UnSelect");
            Assert.Equal("粮草箱", Play.Text(view + "Res/Scroll/VisableView/Grid/D_0/root/Txt_Name"));

            Play.Do("click " + view + "Res/Scroll/VisableView/Grid/D_0/root/Btn_BuyAndUse");

            // The award shows 1000 under entry 90001; gold falls to 990 and the resource title
            // shows 6000.
            Assert.Equal("1000", Play.Text(SocialPlay.Window("GetAwardWindow") + "Window#/Sv/grid/90001/bottonRightTextBG/Text"));
            Assert.Equal("990", Play.Text(SocialPlay.MainPage + "UpMoveNode/MoneyTitle/Res1"));
            Assert.Contains(">6000<", Play.Text(SocialPlay.MainPage + "UpMoveNode/RightTopView/ResTitle/Res4"));
        }

        [Fact]
        public void TheVipGiftsGoldShowsTheTotalLessThePrice()
        {
            SocialPlay.Enter("Patron1");
            string vip = SocialPlay.Open("UpMoveNode/RoleView/vipBtn", "VIPView");

            Play.Do("click " + vip + "Info/VipView_Info/Vip/DownBounding/RightBounding/PurchaseBtn");
            Play.Do("click " + SocialPlay.Window("PopWindow") + "Confirm/Op/Btn_Sure");

            SocialPlay.Window("GetAwardWindow");
            // Buying the VIP gift leaves 1040 gold shown.
            Assert.Equal("1040", Play.Text(SocialPlay.MainPage + "UpMoveNode/MoneyTitle/Res1"));
        }

        [Fact]
        public void RechargeFromTheVipButtonAnswersUnpaidAndChangesNothing()
        {
            SocialPlay.Enter("Payer2");
            // Gold and the VIP progress are read first so that the unpaid answer can be shown to
            // change neither.
            string rmb = Play.Text(SocialPlay.MainPage + "UpMoveNode/MoneyTitle/Res1");
            string vip = SocialPlay.Open("UpMoveNode/RoleView/vipBtn", "VIPView");
            string progress = Play.Text(vip + "TopBounding/UpgradeProgressBar/CountDown");
            Play.Do("click " + vip + "Info/VipView_Info/Vip/RechargeBtn");

            // The first recharge item; the expected answer is the not-paid pop text.
            Play.Do("click " + vip + "Info/VipView_Info/Recharge/ScrollList/Grid/Item/Item(Clone)");

            Assert.Equal(Lang.get("Receive_error_not_paid"), Screen.PopText());
            Assert.Equal(progress, Play.Text(vip + "TopBounding/UpgradeProgressBar/CountDown"));
            Assert.Equal(rmb, Play.Text(SocialPlay.MainPage + "UpMoveNode/MoneyTitle/Res1"));
            Assert.Equal("VIP0", Play.Text(SocialPlay.MainPage + "UpMoveNode/RoleView/vipBtn/Text"));
        }

        [Fact]
        public void TheRechargePagesOfTheMainPageAnswerEveryPaymentUnpaid()
        {
            // The recharge buttons are used with the switch on, inside EnterWithRecharge.
            EnterWithRecharge("Payer3", () =>
            {
                string buttons = "UpMoveNode/RightTopView/Mask/activeBtns/";
                string first = SocialPlay.Open(buttons + "Btn_FirstRecharge", "FirstRechargeView");
                Assert.Equal("张飞", Play.Text(first + "Role/Name/Txt_Name"));
                // The first-recharge page's Btn_Recharge leads into VIPView's recharge list.
                Play.Do("click " + first + "Item/Btn_Recharge");
                string vip = SocialPlay.Window("VIPView");
                Play.Do("click " + vip + "Info/VipView_Info/Recharge/ScrollList/Grid/Item/Item(Clone)");
                AnswersUnpaid();
                Play.Do("click " + vip + "CloseBtn");

                string month = SocialPlay.Open(buttons + "Btn_MonthCard", "MonthCardView");
                Play.Do("click " + month + "1/Btn_Buy");
                AnswersUnpaid();
                Play.Do("click " + month + "closeBtn");

                string gift = SocialPlay.Open(buttons + "Btn_LimitTimeGift", "LimitTimeGiftView") + "Window#/";
                // The limited-time gift shows 60.
                Assert.Equal("60", Play.Text(gift + "ImgBg/Img_Bg/Txt_Num"));
                Play.Do("click " + gift + "Btn_Buy");
                AnswersUnpaid();

                // After all three unpaid answers the gold is still 1000 and the VIP level is VIP0.
                Assert.Equal("1000", Play.Text(SocialPlay.MainPage + "UpMoveNode/MoneyTitle/Res1"));
                Assert.Equal("VIP0", Play.Text(SocialPlay.MainPage + "UpMoveNode/RoleView/vipBtn/Text"));
            });
        }

        [Fact]
        public void TheGrowthFundIsBoughtWithGoldAndGivesItsAwardsBack()
        {
            EnterWithRecharge("Investor1", () =>
            {
                string funds = SocialPlay.Open("UpMoveNode/RightTopView/Mask/activeBtns/Button1", "GrowUpFundsView") + "Window#/";
                string gold = SocialPlay.MainPage + "UpMoveNode/MoneyTitle/Res1";

                Play.Do("click " + funds + "GrowUpFund/Buy/buyBtn");
                // Buying the fund brings gold to 500; claiming the first award then brings it to
                // 700.
                SocialPlay.Wait(() => Play.Text(gold) == "500");
                Play.Do("click " + funds + "Scroll/Grid/0/Root/GrowUpFund/btn");

                SocialPlay.Wait(() => Play.Text(gold) == "700");
                Play.Do("click " + SocialPlay.Window("GetAwardWindow") + "Window#/sureBtn", "click " + funds + "Tab/TopPageTagPref/1/UnSelect");
                // The server fund tab counts one purchase.
                Assert.Equal("1", Play.Text(funds + "ServerFund/Text_BuyNum"));
            });
        }

        /// <summary>
        /// A new role with the scene's recharge switch on (Main.IsOpenRecharge, as the launcher's argument recharge sets it), the switch off again after
        /// </summary>
        static void EnterWithRecharge(string role, System.Action then)
        {
            Play.Start();
            // Set after Play.Start and before the role enters.
            Main.Inst.IsOpenRecharge = true;
            try
            {
                SocialPlay.Enter(role);
                then();
            }
            finally
            {
                // Cleared in finally so that a failing body does not leave recharge open for later
                // tests.
                Main.Inst.IsOpenRecharge = false;
            }
        }

        /// <summary>
        /// The pop window says the payment is not made; closes it
        /// </summary>
        static void AnswersUnpaid()
        {
            // PopText is the pop window's message; its sure button then closes it.
            Assert.Equal(Lang.get("Receive_error_not_paid"), Screen.PopText());
            Play.Do("click " + SocialPlay.Window("PopWindow") + "Confirm/Op/Btn_Sure");
        }

        /// <summary>
        /// The market opened by the role; returns its path
        /// </summary>
        static string OpenMarket(string role)
        {
            SocialPlay.Enter(role);
            // Returns ShopView's path, to which the callers append child paths.
            return SocialPlay.Open("TS_MainButtomView/RightView/ShopBtn", "ShopView");
        }

        /// <summary>
        /// Clicks the market's goods at the place (1 the first; the goods as the server lists them: 木箱, 喇叭, 金锦盒, 锦盒) and buys one
        /// </summary>
        public static void Buy(string shop, int place)
        {
            // Waits for the grid, then takes the child at index place.
            UnityEngine.Transform goods = Play.Until(shop + "Scroll/Grid").transform.GetChild(place);
            // The node is renamed so that the click path, and later clicks such as Goods2, can
            // address it by name.
            goods.name = "Goods" + place;
            Play.Do("click " + shop + "Scroll/Grid/" + goods.name);
            // Confirms the buy box for one item.
            Play.Do("click " + SocialPlay.Window("PopIconWindow") + "Confirm/Op/Btn_Sure");
        }

        /// <summary>
        /// The bag's entry of the item so named, or null
        /// </summary>
        public static UnityEngine.Transform Item(string bag, string name)
        {
            // Waits for the bag's grid before scanning its children.
            UnityEngine.Transform grid = Play.Until(bag + "ListPanel/ScrollList/Grid").transform;
            for (int i = 0; i < grid.childCount; i++)
            {
                UnityEngine.Transform text = grid.GetChild(i).Find("nameBG/Text");
                // Skips inactive entries and entries without nameBG/Text, and returns the first
                // entry whose text equals name.
                if (grid.GetChild(i).gameObject.activeSelf && text != null && text.GetComponent<UnityEngine.UI.Text>().text == name)
                {
                    return grid.GetChild(i);
                }
            }
            // No active entry has that name.
            return null;
        }
    }
}
