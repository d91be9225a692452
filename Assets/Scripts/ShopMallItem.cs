/*
 * Renders one goods entry in a shop list and wires its buy button. RefreshItem builds a fresh
 * ItemData from the goods config and fills in the name, rebate, hot marker, limits, description,
 * price and item icon. It then asks shop.IsAbleToBuy whether to show the button and price or the
 * inactive mask. A click checks the VIP level and the purchase rules and opens a quantity pop-up,
 * and a confirmed buy is sent through ShopModel. On success the coins are deducted locally and
 * RefreshItem runs again with the same arguments. OnAwake must run first, because RefreshItem uses
 * the children it caches.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using YoukiaUnity.App;
using UnityEngine.UI;

public class ShopMallItem : MonoSwitch
{
    /// <summary>
    /// словлом
    /// </summary>
    Transform itemPos;

    /// <summary>
    /// items
    /// </summary>
    Transform itemPre;

    /// <summary>
    /// ЯрЮѓ
    /// </summary>
    Text nameLabel;

    /// <summary>
    /// ЗЕРЁ
    /// </summary>
    Transform rebateObj;
    Text rebateLabel;

    /// <summary>
    /// ЭщМв
    /// </summary>
    Text state;

    /// <summary>
    /// ЛёЕУЕФЮяЦЗ
    /// </summary>
    Text value1;

    /// <summary>
    /// дЄЫЙЕФЕРОп
    /// </summary>
    Text value2;

    /// <summary>
    /// ВцЖюЗЕЛи
    /// </summary>
    Text value3;

    /// <summary>
    /// МлИё
    /// </summary>
    Text cost;

    /// <summary>
    /// ШШЮХ
    /// </summary>
    GameObject hotTip;

    /// <summary>
    /// АДХЅ
    /// </summary>
    AorButton selectbtn;

    /// <summary>
    /// ЙКТђАДХЅЮФзж
    /// </summary>
    Text selectbtnLabel;

    /// <summary>
    /// ВЛПЩГмжЕБГОА
    /// </summary>
    GameObject NoActiveMask;

    /// <summary>
    /// VIP ЯожЦ
    /// </summary>
    private Text VIPCtrl;

    /// <summary>
    /// УХЕъЕШМЖЯожЦ
    /// </summary>
    private Text levelLimit;

    public override void OnAwake()
    {
        base.OnAwake();
        itemPos = this.transform.Find("itemPos");
        // If the prefab has no "item" child, itemPre stays null and RefreshItem loads an icon
        // asynchronously instead.
        itemPre = itemPos.Find("item");
        hotTip = this.transform.Find("Hot").gameObject;
        nameLabel = GameUtils.GetChild<Text>(this.transform, "nameBG/Text");

        rebateObj = itemPos.Find("rebate");
        rebateLabel = GameUtils.GetChild<Text>(rebateObj, "Text");

        state = GameUtils.GetChild<Text>(this.transform, "State");

        value1 = GameUtils.GetChild<Text>(this.transform, "value1");
        value2 = GameUtils.GetChild<Text>(this.transform, "value2");
        value3 = GameUtils.GetChild<Text>(this.transform, "value3");
        cost = GameUtils.GetChild<Text>(this.transform, "price");
        selectbtn = GameUtils.GetChild<AorButton>(this.transform, "Btn");
        selectbtnLabel = GameUtils.GetChild<Text>(selectbtn.transform, "Text");
        NoActiveMask = this.transform.Find("NoActiveMask").gameObject;
        // VIPCtrl and levelLimit may be missing from some prefabs, which is why RefreshItem
        // null-checks both before use.
        VIPCtrl = GameUtils.GetChild<Text>(this.transform, "VIPCtr");
        levelLimit = GameUtils.GetChild<Text>(this.transform, "levelLimit");
    }

    protected override void Initialization()
    {
        base.Initialization();
    }

    public void RefreshItem(ShopData shop, ShopGoodsData goodData, string btnName)
    {
        // A new ItemData with count 1 is made on every refresh; its count is overwritten further
        // down with the bag quantity.
        ItemData data = ItemData.GetNewItemData(goodData.Config.goodsId, null, 1);
        SetTextValue(nameLabel, data.name);
        nameLabel.color = GameUtils.GetColorByQuality(data.baseData.quality);

        //ЫЂаТзДЬЌ
        rebateObj.gameObject.SetActive(goodData.IsInRebate);
        SetTextValue(rebateLabel, goodData.GetRebateStr);
        hotTip.SetActive(goodData.hot);

        // The level-limit label starts hidden and shows only when a VIP requirement exists and the
        // player is below it; e.g. requirement 5 with VIP 3 shows it, while VIP 5 hides it.
        if (levelLimit != null)
            levelLimit.gameObject.SetActive(false);
        //МЖБ№ЯожЦ
        if (levelLimit != null && goodData.VipLevelLimitBuy > 0)
        {
            if (PlayerModel.Inst.VipLv < goodData.VipLevelLimitBuy)
            {
                levelLimit.gameObject.SetActive(true);
                levelLimit.text = Lang.get("Shop_LevelLimit", goodData.VipLevelLimitBuy);
            }
            else
            {
                levelLimit.gameObject.SetActive(false);
            }
        }

        // Limited goods show remaining over maximum purchases; when the maximum is 0 and the goods
        // are VIP-limited, the VIP level needed replaces that text.
        if (goodData.IsLimitBuy)
        {
            state.text = Lang.get("ShopMallItem_1", shop.CanBuyCount(goodData.id), shop.MaxBuyCount(goodData.id));
            if (shop.MaxBuyCount(goodData.id) == 0 && goodData.IsVipLimitBuy)
            {
                state.text = Lang.get("ShopCanBuyVipLv", goodData.CanBuyVipLv);
            }
        }
        else
        {
            state.text = Lang.get("ShopMallItem_2");
        }

        // Sets the held quantity from the bag, although the icon's count display is turned off
        // below.
        data.count = BagManager.Inst.GetItemDataCountBySid(data.sid);

        // With no icon yet, LoadPref creates one under itemPos asynchronously. The callback stores
        // it in itemPre and names it "item", so later refreshes reuse it instead of loading again.
        // The this == null check skips setup if this component was destroyed before loading
        // finished.
        if (itemPre == null)
        {
            ItemPref.LoadPref((item) =>
            {
                if (this == null)
                    return;
                itemPre = item.transform;
                item.name = "item";
                ItemPref itemPref = item.GetComponent<ItemPref>();
                itemPref.SetData(data, true, true);
                itemPref.ShowCount(false);
                itemPref.ShowName(false);
            }, itemPos, ItemPref.ItemPrefType.prop);
          
        }
        else
        {
            ItemPref itemPref = itemPre.GetComponent<ItemPref>();
            itemPref.SetData(data, true, true);
            itemPref.ShowCount(false);
            itemPref.ShowName(false);
        }

        // The shop type picks both the description line and the pop-up kind passed to
        // ShowBuyPopView; any other type leaves value1 unchanged and keeps Mall.
        BuyPopType _BuyPopType = BuyPopType.Mall;
        switch (shop.shopType)
        {
            case Def.ShopType.Mall:
                value1.text = data.baseData.desc;
                _BuyPopType = BuyPopType.Mall;
                break;
            case Def.ShopType.CrossBattleMall:
                value1.text = data.baseData.desc;
                _BuyPopType = BuyPopType.CrossBattleMall;
                break;
            case Def.ShopType.ArmyGroup:
                // The per-service remainder is the limit minus what was bought; e.g. a limit of 5
                // with 2 bought shows 3. When both the limit and the remainder are 0, the full
                // text replaces the number.
                int timesLimit = goodData.times_Service_Limit - shop.BoughtCount(goodData.id, ShopBoughtGoodsData.BuyTimesType.service);
                value1.text = Lang.get("ShopMallItem_3") + ((timesLimit == 0 && goodData.times_Service_Limit == 0) ? Lang.get("ShopMallItem_Full") : timesLimit.ToString());
                _BuyPopType = BuyPopType.ArmyGroup;
                break;
        }

        // The price line joins the icon string for the price resource with the cost of one unit,
        // and ShowLabel then renders that combined string.
        cost.text = BriefTextPicHandler.GetPicString((ResType)goodData.Config.priceType) + " " + shop.OnNeedToCost(goodData.id, true, 1); 
        BriefTextPicHandler.ShowLabel(cost,1.21f);


        SetTextValue(selectbtnLabel, btnName);

        // IsAbleToBuy is called with false here and with true in the click handler. The button and
        // the price appear only when buying is possible; otherwise the inactive mask shows.
        bool active = shop.IsAbleToBuy(goodData.id, false);
        selectbtn.gameObject.SetActive(active );
        NoActiveMask.SetActive(!active);

        if (VIPCtrl != null)
        {
            KeyValuePair<int, int> nextPair;
            bool haveNext = goodData.GetNextVipLimit(out nextPair);
            // The VIP hint is visible only when the goods can't be bought, are VIP-limited and
            // have a next VIP tier. Its text is set whenever a next tier exists and is emptied
            // otherwise.
            VIPCtrl.gameObject.SetActive(!active && goodData.IsVipLimitBuy && haveNext);
            if (haveNext)
                VIPCtrl.text = ColorTools.HandlerTextAddColor(Def.RedColor, Lang.get("ShopModel_4", nextPair.Key, nextPair.Value));
            else
                VIPCtrl.text = "";
        }
 

        cost.gameObject.SetActive(active);

        // Replacing the whole click event drops listeners from earlier refreshes, so exactly one
        // handler stays bound to the current shop and goodData.
        selectbtn.onClick = new Button.ButtonClickedEvent();
        selectbtn.onClick.AddListener(delegate ()
        { 
            //limit
            if (PlayerModel.Inst.VipLv < goodData.VipLevelLimitBuy)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("VIP_Tip4"), 0.5f);
                return;
            }

            //IsAbleToBuy такЕезаЙКТЫЧв
            if(!shop.IsAbleToBuy(goodData.id,true))
            {
                return;
            }
            
            // The bag count of the goods item is passed to the buy pop-up along with the remaining
            // purchase count and the unit cost.
            int count = BagManager.Inst.GetItemDataCountBySid(goodData.Config.goodsId);

            ResType priceType = (ResType)goodData.Config.priceType;
            int _cost = shop.OnNeedToCost(goodData.Config.id, true, 1);

            PopViewManager.Instance.ShowBuyPopView(goodData.Config, count, data.baseData.name, _BuyPopType, shop.CanBuyCount(goodData.id), priceType, _cost, true, Lang.get("Shop_Buy"), delegate (int num, object[] array)
            {
                // The cost is recomputed for the chosen quantity num. This overwrites the captured
                // _cost, so the success callback deducts the amount for num units rather than for
                // one.
                _cost = shop.OnNeedToCost(goodData.id, true, num); 
                
                if (!PlayerModel.Inst.CheckCoinEnough(priceType, _cost))
                {
                    return;
                }
                // Availability is checked again at confirm time, since the pop-up stays open
                // between the click and this callback.
                if (shop.IsAbleToBuy(goodData.id, false) == false)
                {
                    StringBuilder stb = new StringBuilder();
                    stb.Append(Lang.get("Shop_Buy_Over"));
                    //еЙЪО
                    PopViewManager.Instance.ShowFloatView(stb.ToString(), 0.5f);
                    return;
                }
                //ЛЈЕєаъГЩЕФЭјТчЗўЮёЦї
                ShopModel.Instance.OnShopBuy(shop.shopType, (int)goodData.id, num, delegate()
                {
                    // Runs only on server success: a sound plays, the spent coins are deducted
                    // from the local player model, and the item refreshes itself.
                    GameAudioManager.Inst.PlaySoundWithConfigID(30);
                    PlayerModel.Inst.UseCoinResource(priceType, _cost);
                    RefreshItem(shop, goodData, btnName);
                });
            });
        });
    }

    /// <summary>
    /// ЩшжУ ЮФЬѕ
    /// </summary>
    public void SetTextValue(Text t, string value)
    {
        // A missing label is skipped silently, so RefreshItem can fill optional texts without its
        // own null checks.
        if (t == null)
            return;
        t.text = value;
    }
}
