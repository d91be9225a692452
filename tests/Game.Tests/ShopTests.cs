using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Shop (J35), bag and rewards (J34), recharge (J36): what is bought costs its price and arrives; what is used has its effect; no payment passes
    /// </summary>
    public class ShopTests
    {
        public const string BagButton = "TS_MainButtomView/DownMoveNode/Mask/node/bagBtn";

        [Fact]
        public void MarketPurchaseLowersTheMoneyAndTheItemArrivesInTheBag()
        {
            string shop = OpenMarket("Buyer1");
            string money = Play.Text(shop + "ResShow/Text");

            Buy(shop, 1);

            SocialPlay.Wait(() => Play.Text(shop + "ResShow/Text") != money);
            Assert.Equal("木箱", Play.Text(SocialPlay.Window("GetAwardWindow") + "Window#/Sv/grid/5001/nameBG/Text"));
            Play.Do("click " + SocialPlay.Window("GetAwardWindow") + "Window#/sureBtn", "click " + shop + "closeBtn");
            Assert.NotNull(Item(SocialPlay.Open(BagButton, "BagWindow"), "木箱"));
        }

        [Fact]
        public void BoxUsedFromTheBagGivesItsGoldAndLeavesTheBag()
        {
            string shop = OpenMarket("Opener1");
            Buy(shop, 4);
            Play.Do("click " + SocialPlay.Window("GetAwardWindow") + "Window#/sureBtn", "click " + shop + "closeBtn");

            string bag = SocialPlay.Open(BagButton, "BagWindow");
            Item(bag, "锦盒").name = "Box";
            Play.Do("click " + bag + "ListPanel/ScrollList/Grid/Box", "click " + bag + "BagItemInfoPanel/Btn");

            Assert.Equal("90101", Play.Until(SocialPlay.Window("GetAwardWindow") + "Window#/Sv/grid").transform.GetChild(0).name);
            Assert.Null(Item(bag, "锦盒"));
        }

        [Fact]
        public void PurchaseWithoutEnoughMoneyIsNotMade()
        {
            string shop = OpenMarket("Buyer2");
            string money = Play.Text(shop + "ResShow/Text");
            Buy(shop, 3);
            Play.Do("wait 30");

            Assert.Equal(money, Play.Text(shop + "ResShow/Text"));
            Assert.Null(UnityEngine.GameObject.Find(SocialPlay.Stage + "Layer1/GetAwardWindow"));
        }

        [Fact]
        public void PurchaseBeyondThePersonalLimitIsNotOffered()
        {
            string shop = OpenMarket("Buyer3");
            for (int i = 0; i < 2; i++)
            {
                Buy(shop, 2);
                Play.Do("click " + SocialPlay.Window("GetAwardWindow") + "Window#/sureBtn");
            }

            Play.Do("click " + shop + "Scroll/Grid/Goods2");

            Play.Do("wait 30");
            Assert.Null(UnityEngine.GameObject.Find(SocialPlay.Stage + "Layer1/PopIconWindow"));
            Assert.DoesNotContain("/game/shop/buy", Play.Errors());
        }

        [Fact]
        public void MonthCardPurchaseAnswersUnpaidAndChangesNothing()
        {
            Play.Start();
            // the platform's SDK opens recharge to the game; the SDK stand-in does not
            Main.Inst.SetIsOpenRecharge(true);
            SocialPlay.Enter("Payer1");
            string cards = SocialPlay.Open("UpMoveNode/RightTopView/Mask/activeBtns/Btn_MonthCard", "MonthCardView");

            Play.Do("click " + cards + "1/Btn_Buy", "wait 30");

            UnityEngine.Transform card = Play.Until(cards + "1").transform;
            Assert.True(card.Find("Btn_Buy").gameObject.activeSelf);
            Assert.False(card.Find("Btn_Get").gameObject.activeSelf);
        }

        /// <summary>
        /// The market opened by the role; returns its path
        /// </summary>
        static string OpenMarket(string role)
        {
            SocialPlay.Enter(role);
            return SocialPlay.Open("TS_MainButtomView/RightView/ShopBtn", "ShopView");
        }

        /// <summary>
        /// Clicks the market's goods at the place (1 the first; the goods as the server lists them: 木箱, 喇叭, 金锦盒, 锦盒) and buys one
        /// </summary>
        public static void Buy(string shop, int place)
        {
            UnityEngine.Transform goods = Play.Until(shop + "Scroll/Grid").transform.GetChild(place);
            goods.name = "Goods" + place;
            Play.Do("click " + shop + "Scroll/Grid/" + goods.name);
            Play.Do("click " + SocialPlay.Window("PopIconWindow") + "Confirm/Op/Btn_Sure");
        }

        /// <summary>
        /// The bag's entry of the item so named, or null
        /// </summary>
        public static UnityEngine.Transform Item(string bag, string name)
        {
            UnityEngine.Transform grid = Play.Until(bag + "ListPanel/ScrollList/Grid").transform;
            for (int i = 0; i < grid.childCount; i++)
            {
                UnityEngine.Transform text = grid.GetChild(i).Find("nameBG/Text");
                if (grid.GetChild(i).gameObject.activeSelf && text != null && text.GetComponent<UnityEngine.UI.Text>().text == name)
                {
                    return grid.GetChild(i);
                }
            }
            return null;
        }
    }
}
