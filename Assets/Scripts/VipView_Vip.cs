/*
 * Drives the VIP privilege tab. The player browses VIP levels with previous and next buttons and
 * sees the selected level's privilege text, gift bag contents and prices, and can buy the bag.
 * Init starts at the player's own VIP level. Every level change, and every completed purchase,
 * goes through RefreshCheckVIPInfo, which updates the label, arrow buttons, description and gift
 * bag. Buying the bag of a level above the player's own is refused with a prompt that leads to the
 * recharge tab through the parent view's ChangeTag.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System.Text;
using YoukiaCore;

public class VipView_Vip
{
    private GameObject m_objWgt;
    private VIPView m_kVipView;

    private Text mSelectVIPLV;
	private AorButton mPreCheckBtn;
	private AorButton mAftCheckBtn;
	private Text mPrivilegeDesc;
	private Transform mGiftBagContent;
	private GameObject mGiftBagItemPref;
	private Text mOriginPrice;
	private Text mDiscountPrice;
	private AorButton mPurchaseBtn;
	private Text mPurchaseBtnWriting;
    private AorButton mRechargeBtn;
	
	/// <summary>
	/// The level being browsed. The arrow buttons keep it between 0 and VIPModel.Inst.MaxVIPLV by
	/// hiding themselves at the ends.
	/// </summary>
	private int mSelectCheckVIPLV;

    public VipView_Vip(Transform transform, VIPView kVipView)
    {
        m_objWgt = transform.gameObject;
        m_kVipView = kVipView;
		mSelectVIPLV = transform.Find ("DownBounding/SelectVIPLV/Writing").GetComponent<Text> ();
		mPreCheckBtn = transform.Find ("DownBounding/PreCheckBtn").GetComponent<AorButton> ();
		mAftCheckBtn = transform.Find ("DownBounding/AftCheckBtn").GetComponent<AorButton> ();
		mPrivilegeDesc = transform.Find ("DownBounding/LeftBounding/PrivilegeView/Content").GetComponent<Text> ();
		mGiftBagContent = transform.Find ("DownBounding/RightBounding/GiftBagView/Content").transform;
		mOriginPrice = transform.Find ("DownBounding/RightBounding/GiftBagView/OriginPrice/Writing").GetComponent<Text> ();
		mDiscountPrice = transform.Find ("DownBounding/RightBounding/GiftBagView/DiscountPrice/Writing").GetComponent<Text> ();
		mPurchaseBtn = transform.Find ("DownBounding/RightBounding/PurchaseBtn").GetComponent<AorButton> ();
		mPurchaseBtnWriting = mPurchaseBtn.transform.Find ("Writing").GetComponent<Text> ();
		mGiftBagContent = transform.Find ("DownBounding/RightBounding/GiftBagView/Content").transform;
        mPurchaseBtn = transform.Find("DownBounding/RightBounding/PurchaseBtn").GetComponent<AorButton>();
        mRechargeBtn = GameUtils.GetChild<AorButton>(transform.gameObject, "RechargeBtn", true);

        mRechargeBtn.onClick.AddListener(OnRechargeBtn);
        mPreCheckBtn.onClick.AddListener (OnPreCheckBtn);
		mAftCheckBtn.onClick.AddListener (OnNextCheckBtn);
		mPurchaseBtn.onClick.AddListener (OnPurchaseBtn);
    }

    void OnRechargeBtn()
    {
        m_kVipView.ChangeTag();
    }

    public void Init()
    {
		// Browsing restarts from the player's current VIP level on every Init.
		mSelectCheckVIPLV = PlayerModel.Inst.VipLv;

        RefreshCheckVIPInfo();
    }

    public void Show()
    {
        m_objWgt.SetActive(true);
    }

    public void Hide()
    {
        m_objWgt.SetActive(false);
    }

    private void OnPreCheckBtn()
    {
		mSelectCheckVIPLV--;
        RefreshCheckVIPInfo();
    }
	
	private void OnNextCheckBtn ()
	{
		mSelectCheckVIPLV++;
        RefreshCheckVIPInfo();
	}
	
	private void OnPurchaseBtn ()
	{
        // A level above the player's own cannot be bought; the confirm callback opens the recharge
        // tab.
        if (mSelectCheckVIPLV > PlayerModel.Inst.VipLv)
        {
			PopViewManager.Instance.ShowConfirmView(Lang.get("SignInItem_2"), Lang.get("Common_Title"), "", 
			        (object[] obj)=>{OnRechargeBtn();});
            return;
        }
        // The gift bag is a shop goods id taken from the VIP config. Its ShopGoodsConfig maps it
        // to an item, and that item's useResult lists the bag's contents.
        long giftBagID = VIPModel.Inst.GetBaseConfigBy (mSelectCheckVIPLV).GiftBag;
        
        ShopData vipShopData = ShopModel.Instance.ShopDic[Def.ShopType.VIP];
        ShopGoodsConfig selectShopGoodsConfig = ConfigManager.Instance.GetConfigFromDic<ShopGoodsConfig>(giftBagID);
        ItemConfig conf = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(selectShopGoodsConfig.goodsId);


        int haveCount = BagManager.Inst.GetItemDataCountBySid(selectShopGoodsConfig.goodsId);

        ResType resType = (ResType)selectShopGoodsConfig.priceType;
        // The discounted cost (true) for one unit under the daily buy-times rule; it matches the
        // figure shown in mDiscountPrice.
        int cost = vipShopData.OnNeedToCost(giftBagID,true,1, ShopBoughtGoodsData.BuyTimesType.day);

        // The confirm text is the VIP_Tip3 string followed by each content item as name*count,
        // joined by 、. For example, two items give A*1、B*2.
        StringBuilder strConfirm = new StringBuilder(Lang.get("VIP_Tip3"));
        
        long ItemSid = ConfigManager.Instance.GetConfigFromDic<ShopGoodsConfig>(giftBagID).goodsId;
        ItemData itemdata = ItemData.GetNewItemData(ItemSid, null, 1);
        string[][] GoodsData = itemdata.baseData.useResult;
        List<ItemData> ItemDataS = BagManager.Inst.GetItemListForConfig(GoodsData, 1);
        for (int i = 0; i < ItemDataS.Count; i++)
        {
            strConfirm.Append(ItemDataS[i].name + "*" + ItemDataS[i].count);
            if (i < ItemDataS.Count - 1)
                strConfirm.Append("、");
        }
        
        PopViewManager.Instance.ShowPopView(strConfirm.ToString(), Lang.get("Common_Sure"), "", Lang.get("Shop_Buy"),
        (object[] _ReturnArgs) =>
        {
            // Coins are checked when the player confirms, not when the dialog opens; if the check
            // fails, no buy is sent.
            if (!PlayerModel.Inst.CheckCoinEnough(resType, cost))
                return;
            //支付开始
            ShopModel.Instance.OnShopBuyAndUse(Def.ShopType.VIP, (int)giftBagID, selectShopGoodsConfig.goodsId, 1, () =>
            {
                // Once the shop's buy-and-use callback runs, the cost is deducted locally and the
                // view is redrawn so the purchase button reflects the new state.
                PlayerModel.Inst.UseCoinResource(resType, cost);
                RefreshCheckVIPInfo();
            });
        }, null, ResType.Res_Rmb, cost);
	}
	
	public void RefreshCheckVIPInfo ()
	{
		mSelectVIPLV.text = "VIP  " + mSelectCheckVIPLV;
        RefreshCheckBtnState();
        mPrivilegeDesc.text = Lang.get(VIPModel.Inst.GetBaseConfigBy(mSelectCheckVIPLV).Description);
		RefreshGiftBag();
	}

    private void RefreshCheckBtnState()
    {
		// Previous is hidden at level 0 and next at the maximum level, which keeps
		// mSelectCheckVIPLV in range.
		mPreCheckBtn.gameObject.SetActive (mSelectCheckVIPLV > 0);
		mAftCheckBtn.gameObject.SetActive (mSelectCheckVIPLV < VIPModel.Inst.MaxVIPLV);
    }
	
	private void RefreshGiftBag ()
	{
        long giftBagID = VIPModel.Inst.GetBaseConfigBy (mSelectCheckVIPLV).GiftBag;
        ShopGoodsConfig selectShopGoodsConfig = ConfigManager.Instance.GetConfigFromDic<ShopGoodsConfig>(giftBagID);
        long ItemSid = selectShopGoodsConfig.goodsId;
        ItemData itemdata = ItemData.GetNewItemData(ItemSid, null, 1);
        string[][] GoodsData = itemdata.baseData.useResult;

		List<ItemData> resultItemDataS = BagManager.Inst.GetItemListForConfig (GoodsData,1);
		
		// Old item views are cleared first, then each content item's view is loaded through
		// ItemPref.LoadPref, which passes the loaded object to a callback.
		GameUtils.ClearChildren (mGiftBagContent);
		for (int i = 0; i < resultItemDataS.Count; i++) {
			// tempIndex copies the loop index so each callback keeps its own item instead of the
			// loop variable's final value.
			int tempIndex = i;
			ItemPref.LoadPref (go => {
				if (this == null) {
					return;
				}
				ItemPref _ItemPref = go.GetComponent<ItemPref> ();
				go.transform.localScale = Vector3.one * 0.75f;
				_ItemPref.SetData (resultItemDataS [tempIndex]);
				//物品提示
				_ItemPref.SetClick (obj => {
					// Card-type items open the info panel from their RoleConfig; every other item
					// opens the panel with its own ItemData.
					if (resultItemDataS [tempIndex] .GetBagType == ItemBagType.card) {
                        RoleConfig select = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(resultItemDataS[tempIndex].sid);
                        ItemInfoModel.Inst.OpenPanel(select, _ItemPref.transform.position, true, true);
                    } else {
						ItemInfoModel.Inst.OpenPanel (resultItemDataS [tempIndex],
						                              _ItemPref.transform.position, false, true);
					}
				});
			},mGiftBagContent, ItemPref.ItemPrefType.prop);
		}
		
        // The origin price uses the undiscounted cost (false) and the discount price the
        // discounted one (true), both for one unit under the daily rule.
        mOriginPrice.text = ShopModel.Instance.ShopDic[Def.ShopType.VIP].OnNeedToCost(giftBagID, false, 1, ShopBoughtGoodsData.BuyTimesType.day).ToString();
        mDiscountPrice.text = ShopModel.Instance.ShopDic[Def.ShopType.VIP].OnNeedToCost(giftBagID, true, 1, ShopBoughtGoodsData.BuyTimesType.day).ToString();
        // SetGrayWithInteractable gets true when the bag cannot be bought, and the label then
        // switches to the already-bought text.
        bool isAbleBuy = ShopModel.Instance.ShopDic[Def.ShopType.VIP].IsAbleToBuy(giftBagID, false);
        mPurchaseBtn.SetGrayWithInteractable(!isAbleBuy);
		mPurchaseBtnWriting.text = isAbleBuy ? Lang.get ("Shop_Buy") : Lang.get ("Shop_HasBuy");
	}
}
