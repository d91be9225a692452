/*
 * Shows the discount shop item for one first-week day config. SetPanel reads the goods config and
 * shows the item, its original price and its discounted price, then RefreshBuy sets up the buy
 * button. On click, the button checks the shop limit, the day window and the currency before
 * sending the purchase. On success it deducts the currency locally, refreshes its own state and
 * broadcasts a refresh to the task panel.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;

internal class FirstWeekShopPanel : MonoSwitch
{
    ItemPref itemShow;
    Text nowPrice;
    Text oldPrice;
    Text timer;
    Transform buyLimit;
    AorButton buyBtn;

    FirstWeekActivityConfig curConfig;
    public override void OnAwake()
    {
        base.OnAwake();
        itemShow = transform.Find("BagItem").GetComponent<ItemPref>();
        nowPrice = transform.Find("NowPrice").GetComponent<Text>();
        oldPrice = transform.Find("OldPrice").GetComponent<Text>();
        timer = transform.Find("Timer").GetComponent<Text>();
        buyLimit = transform.Find("BuyLimit");
        buyBtn = transform.Find("BuyBtn").GetComponent<AorButton>();
    }

    protected override void Initialization()
    {
        base.Initialization();
    }
    public void SetPanel(FirstWeekActivityConfig config)
    {
        curConfig = config;
        ShopGoodsConfig confi = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<ShopGoodsConfig>(curConfig.goodsId);
        itemShow.SetData(confi);
        ResType priceType = (ResType)confi.priceType;
        // Only price[0] is used, followed by the currency name looked up from the ResType name.
        oldPrice.text = Lang.get("Shop_OldPrice",confi.price[0] + Lang.get(priceType.ToString()));
        // The discounted price is truncated to an int: price 100 with Discount 0.5 gives 50, and
        // 99 with 0.5 gives 49.
        int newPrice = (int)(confi.price[0] *confi.Discount);
        nowPrice.text = Lang.get("Shop_NowPrice", newPrice + Lang.get(priceType.ToString()));
        RefreshBuy(config.goodsId,priceType,newPrice);
    }

    private void RefreshBuy(long goodsid,ResType priceType,int price)
    {
        bool canBuy = ShopModel.Instance.ShopDic[Def.ShopType.HalfPrice].IsAbleToBuy(goodsid,false);
        int curDay = CommonModel.Inst.GetCreatPlayerPassDay();
        // Buyable days run from after startTime up to endTime inclusive; startTime 2 and endTime 4
        // allow days 3 and 4.
        bool inBuyTime = curConfig.startTime < curDay && curConfig.endTime >= curDay;
        // The limit marker shows when the shop refuses the goods, and the button greys for that or
        // when the day is outside the window.
        buyLimit.gameObject.SetActive(!canBuy);
        buyBtn.SetGray(!canBuy || !inBuyTime);
        // Replacing the event drops the listener bound by an earlier RefreshBuy call, so only one
        // click handler remains.
        buyBtn.onClick = new Button.ButtonClickedEvent();
        buyBtn.onClick.AddListener(() =>
        {
            // Checks run in order (shop limit, not yet started, ended, coin balance), and the
            // first one that fails stops the click.
            if(!ShopModel.Instance.ShopDic[Def.ShopType.HalfPrice].IsAbleToBuy(goodsid,true))
                return;
            if(curConfig.startTime >= curDay)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("FirstWeek_Activity_UnStart"),0.5f);
                return;
            }
            if(curConfig.endTime < curDay)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("FirstWeek_Activity_End"), 0.5f);
                return;
            }
            if(!PlayerModel.Inst.CheckCoinEnough(priceType,price))
                return;
            ShopModel.Instance.OnShopBuy(Def.ShopType.HalfPrice, (int)goodsid, 1, () =>
            {
                // On success the cost is deducted locally, and the button state is rebuilt with
                // the same goods and price.
                PlayerModel.Inst.UseCoinResource(priceType, price);
                RefreshBuy(goodsid, priceType, price);
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshFirstWeeksTaskPanel);
            });
        }) ;
    }
    private void OnTimmer()
    { }
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
