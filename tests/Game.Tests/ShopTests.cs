using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Shop (J35), bag and rewards (J34), recharge (J36): what is bought costs its price and arrives; what is used has its effect; no payment passes
    /// </summary>
    public class ShopTests
    {
        [Fact]
        public void MarketPurchaseLowersTheMoneyAndTheItemArrivesInTheBag()
        {
            string shop = OpenMarket("Buyer1");
            string money = Play.Text(shop + "ResShow/Text");

            Play.Do("click " + shop + "Scroll/Grid/" + Play.Until(shop + "Scroll/Grid").transform.GetChild(1).name);
            Play.Do("click " + SocialPlay.Window("PopIconWindow") + "Confirm/Op/Btn_Sure");

            SocialPlay.Wait(() => Play.Text(shop + "ResShow/Text") != money);
            Assert.Equal("木箱", Play.Text(SocialPlay.Window("GetAwardWindow") + "Window#/Sv/grid/5001/nameBG/Text"));
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.ShopView);
            BagViewModel.Inst.OpenViewInChild();
            Assert.Equal("木箱", Play.Text(SocialPlay.Window("BagWindow") + "ListPanel/ScrollList/Grid/0/nameBG/Text"));
        }

        [Fact]
        public void BoxUsedFromTheBagGivesItsGoldAndLeavesTheBag()
        {
            SocialPlay.Enter("Opener1");
            bool bought = false;
            ShopModel.Instance.OnGetShopInfoFromServer(Def.ShopType.Mall, data => ShopModel.Instance.OnShopBuy(Def.ShopType.Mall, 101, 1, () => bought = true));
            SocialPlay.Wait(() => bought);
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.GetAwardWindow);

            BagViewModel.Inst.OpenViewInChild();
            string bag = SocialPlay.Window("BagWindow");
            Item(bag, "锦盒").name = "Box";
            Play.Do("click " + bag + "ListPanel/ScrollList/Grid/Box", "click " + bag + "BagItemInfoPanel/Btn");

            Assert.Equal("90101", Play.Until(SocialPlay.Window("GetAwardWindow") + "Window#/Sv/grid").transform.GetChild(0).name);
            Assert.Null(Item(bag, "锦盒"));
        }

        /// <summary>
        /// The market opened by the role; returns its path
        /// </summary>
        static string OpenMarket(string role)
        {
            SocialPlay.Enter(role);
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ShopView);
            return SocialPlay.Window("ShopView");
        }

        /// <summary>
        /// The bag's entry of the item so named, or null
        /// </summary>
        static UnityEngine.Transform Item(string bag, string name)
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

        [Fact]
        public void PurchaseWithoutEnoughMoneyIsNotMade()
        {
            string shop = OpenMarket("Buyer2");
            string money = Play.Text(shop + "ResShow/Text");
            UnityEngine.Transform grid = Play.Until(shop + "Scroll/Grid").transform;

            grid.GetChild(3).name = "Goods203";
            Play.Do("click " + shop + "Scroll/Grid/Goods203");
            Play.Do("click " + SocialPlay.Window("PopIconWindow") + "Confirm/Op/Btn_Sure", "wait 30");

            Assert.Equal(money, Play.Text(shop + "ResShow/Text"));
            Assert.Null(UnityEngine.GameObject.Find(SocialPlay.Stage + "Layer1/GetAwardWindow"));
        }

        [Fact]
        public void MonthCardPurchaseAnswersUnpaidAndChangesNothing()
        {
            SocialPlay.Enter("Payer1");
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MonthCardView);
            string cards = SocialPlay.Window("MonthCardView");

            Play.Do("click " + cards + "1/Btn_Buy", "wait 30");

            UnityEngine.Transform card = Play.Until(cards + "1").transform;
            Assert.True(card.Find("Btn_Buy").gameObject.activeSelf);
            Assert.False(card.Find("Btn_Get").gameObject.activeSelf);
        }
    }
}
