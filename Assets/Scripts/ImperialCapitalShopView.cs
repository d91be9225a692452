/*
 * Runs the imperial capital shop window. Initialization reads the shop's currency from config,
 * then InitView loads a title, an exchange panel and an item template from the pool. Only when the
 * template arrives does it request shop data, start a one-second timer and subscribe to resource
 * and shop events; OnDestroy removes all three. RefreshView stores the ShopData shared by every
 * ShopItem, updates the coin label and re-renders the goods grid, reusing ShopItem wrappers.
 * ShopItem handles one goods cell and its buy popup, while ImperialCapitalShopView_Exchange drives
 * a three-slot exchange panel with single and tenfold buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;
using static Def;
using YoukiaCore;
using UnityEngine.UI;
using YoukiaUnity.App;

public class ImperialCapitalShopView : GuiTreeController
{
    /// <summary>
    /// Wraps one cloned goods cell. It keeps the last ShopData and goods entry passed to
    /// UpdateAndShowItem so the click handler and purchase callback can recheck limits and prices
    /// against them.
    /// </summary>
    private class ShopItem
    {
        private GameObject                  m_objItem;
        private ImperialCapitalShopView     m_parent;
        private ItemPref                    m_kItem;
        private AorImage                    m_imgSoldOut;
        private Text                        m_txtRemainTime;


        private ShopGoodsData               m_nData;
        private ShopData                    m_nShopData;


        /// <summary>
        /// Binds the cell's click to OnBtnItemClick once, at creation; later refreshes only swap
        /// the data, so a reused cell keeps a single listener.
        /// </summary>
        public ShopItem(GameObject obj, ImperialCapitalShopView parent)
        {
            m_objItem = obj;
            m_parent = parent;

            m_kItem = m_objItem.GetComponent<ItemPref>();
            m_kItem.SetClick(OnBtnItemClick);

            m_imgSoldOut = GameUtils.GetChild<AorImage>(m_objItem, "NoActiveMask");
            m_txtRemainTime = GameUtils.GetChild<Text>(m_objItem, "RemainTime/Txt_RemainTime");
        }

        /// <summary>
        /// The sold-out mask and grey overlay follow IsAbleToBuy. The remaining-count label is
        /// rebuilt from CanBuyCount on every call, including the redraw after a successful
        /// purchase.
        /// </summary>
        public void UpdateAndShowItem(ShopData shopData,ShopGoodsData goodData)
        {
            m_nData = goodData;
            m_nShopData = shopData;
            
            m_kItem.SetData(m_nData,false);
            if (!m_nShopData.IsAbleToBuy(m_nData.id,false))
            {
                m_kItem.ShowGaryMask(true);
                m_imgSoldOut.gameObject.SetActive(true);
                m_imgSoldOut.SetGray(false);
            }
            else
            {
                m_kItem.ShowGaryMask(false);
                m_imgSoldOut.gameObject.SetActive(false);
            }
            
            m_txtRemainTime.text = string.Format("{0}{1}",Lang.get("Common_RemainTime"), m_nShopData.CanBuyCount(m_nData.id, 99));
        }

        public void HideItem()
        {
            m_objItem.SetActive(false);
        }


        /// <summary>
        /// Rejects the click with a floating tip when the fight is not open or the goods can no
        /// longer be bought. Otherwise it opens the buy popup priced for the default quantity,
        /// labelling a card-part item as an exchange instead of a purchase.
        /// </summary>
        private void OnBtnItemClick(GameObject obj)
        {
            if (!ImperialCapitalModel.Instance.CheckImperialCapitalFightIsOpen())
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("ImperialCapitalShopWindow_Tips_CanNotBuyNow"));
                return;
            }

            if (!m_nShopData.IsAbleToBuy(m_nData.id, false))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("ImperialCapitalShopWindow_SoldOutTip"));
                return;
            }

            ShopGoodsConfig config = m_nData.Config;
            ItemData item = ItemData.GetNewItemData(config.goodsId);
            int itemHas = BagManager.Inst.GetItemDataCountBySid(config.goodsId);
            ResType type = (ResType)config.priceType;
            int priceCount = m_nShopData.OnNeedToCost(m_nData.id, true);

            string buyText = Lang.get("Shop_Buy");
            if (item.GetBagType == ItemBagType.card_part)
                buyText = Lang.get("Shop_Exchange");

            // The same CanBuyCount call used for the cell label caps the quantity the popup
            // allows.
            int maxbuy = m_nShopData.CanBuyCount(m_nData.id, 99);

            PopViewManager.Instance.ShowBuyPopView(config, itemHas, item.name, BuyPopType.Normal, maxbuy,
                type, priceCount, true, buyText, (int num, object[] array) =>
                {
                    // Recomputes the total for the chosen quantity num, because the earlier
                    // priceCount was for the default amount. The captured priceCount is
                    // overwritten so the success callback deducts this same total.
                    priceCount = m_nShopData.OnNeedToCost(m_nData.id, true, num);
                    if (!PlayerModel.Inst.CheckCoinEnough(type, priceCount))
                        return;
                    //再次判断点击购买后的限购参数
                    if(!m_nShopData.IsAbleToBuy(m_nData.id, false))
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Shop_Buy_Over"));
                        return;
                    }
                    // The sound, the local coin deduction and the redraw all run inside the
                    // callback passed to OnShopBuy, not right after the request is sent.
                    ShopModel.Instance.OnShopBuy(m_parent.m_nShopType, (int)m_nData.id, num, () =>
                     {
                         GameAudioManager.Inst.PlaySoundWithConfigID(30);
                         PlayerModel.Inst.UseCoinResource(type, priceCount);
                         UpdateAndShowItem(m_nShopData, m_nData);
                     });
                }
                 
                );
        }
    }

    private GameObject                          m_objWindow;
    private Text                                m_txtRefreshTime;
    private AorRawImage                         m_imgResIcon;
    private Text                                m_txtCoinCount;
    private GameObject                          m_objGrid;
    private GameObject                          m_objItemPref;

    /// <summary>
    /// Grows to the largest goods count seen so far; cells beyond the current count are hidden
    /// rather than destroyed.
    /// </summary>
    private List<ShopItem>                        m_kItemList = new List<ShopItem>();

    private GameObject                              m_objExchangeParent;
    private GameObject                              m_objExchange;
    private ImperialCapitalShopView_Exchange        m_kExchange;

    /// <summary>
    /// Shop type used for the config lookup, server requests and ShopItem purchases; nothing in
    /// this class reassigns it.
    /// </summary>
    private Def.ShopType                          m_nShopType = Def.ShopType.ImpierialCapital;
    private ResType                                 m_nResType;
    private ItemConfig                              m_nResItemConfig;
    /// <summary>
    /// Seconds until the next automatic refresh, seeded by RefreshView and counted down by OnTimer.
    /// </summary>
    private int                                     m_nRemainRefreshTime;



    private ShopData                                m_nShopData;

    /// <summary>
    /// The currency must be resolved before InitView runs, because InitView loads the currency icon
    /// from m_nResItemConfig.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        ShopConfig config = ShopModel.GetShopConfig(m_nShopType);
        m_nResType = (ResType)config.useResType;
        m_nResItemConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>((int)m_nResType);

        InitView();
    }

    /// <summary>
    /// Undoes what the template load callback set up: the timer and both event listeners. It also
    /// clears the shop check flag and the shop red point, and stores the current Unix time as the
    /// last-opened time.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        TimerManager.RemoveTimer(OnTimer);
        ShopModel.Instance.IsNeedCheckWithImperialShop = false;
        ImperialCapitalModel.Instance.SetRedPoint_Shop(false);
		YKApplication.Instance.GlobalEvent.RemoveEvent (eName.OnResUpdate, OnResUpdate);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnShopCheck, OnShopUpdate);
        PlayerPrefsManager.Instance.SetImperialCapitalShopOpenLastTime(TimeKit.GetNowUnixTime());
    }

    private void InitView()
    {
        m_objWindow = gameObject;
        // Each pooled load checks whether the view was destroyed in the meantime, using Unity's
        // overloaded null check on this; if so, the loaded object is destroyed instead of
        // attached.
        AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/ImperialCapitalView/ImperialCapitalShopTitle", (title) =>
        {
            if (this == null || gameObject == null)
            {
                Destroy(title);
                return;
            }
            title.transform.SetParent(transform.Find("Background"), false);

        });
        m_txtRefreshTime = GameUtils.GetChild<Text>(m_objWindow, "Txt_AutoRefreshTime");

        m_imgResIcon = GameUtils.GetChild<AorRawImage>(m_objWindow, "ResShow/Img_ResIcon");
        m_imgResIcon.LoadImage(m_nResItemConfig.alphaIcon);
        m_txtCoinCount = GameUtils.GetChild<Text>(m_objWindow, "ResShow/Txt_Num");

        m_objGrid = GameUtils.GetChild(m_objWindow, "Scroll/Grid");

        AorButton btnClose = GameUtils.GetChild<AorButton>(m_objWindow, "Btn_Close");
        btnClose.onClick.AddListener(OnBtnCloseClick);

        AorButton btnDropSource = GameUtils.GetChild<AorButton>(m_objWindow, "ResShow/Btn_DropSource");
        btnDropSource.onClick.AddListener(OnBtnDropSourceClick);

        m_objExchangeParent = GameUtils.GetChild(m_objWindow, "Exchange");
        AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/ImperialCapitalView/ImperialCapitalShop_Exchange", (title) =>
        {
            if (this == null || gameObject == null)
            {
                Destroy(title);
                return;
            }
            m_objExchange = title;
            m_objExchange.transform.SetParent(m_objExchangeParent.transform, false);
            m_kExchange = new ImperialCapitalShopView_Exchange(m_objExchange, this);
            m_kExchange.UpdateView();
        });

        // Every cell is cloned from this template, so the shop request, timer and event
        // subscriptions start only here. If the view closes before this load returns, none of them
        // are registered.
        AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/ImperialCapitalView/ImperialCapitalShop_ItemPref", (go) =>
        {
            if (this == null || gameObject == null)
            {
                Destroy(go);
                return;
            }
            m_objItemPref = go;
            // The template stays inactive under the grid and serves only as the source that
            // GameUtils.addChild clones.
            m_objItemPref.SetActive(false);
            m_objItemPref.transform.SetParent(m_objGrid.transform, false);
            ShopModel.Instance.CheckAndGetShopInfo(m_nShopType, RefreshView);

            TimerManager.AddTimer(1, OnTimer);
			YKApplication.Instance.GlobalEvent.AddEvent (eName.OnResUpdate, OnResUpdate);
            YKApplication.Instance.GlobalEvent.AddEvent(eName.OnShopCheck, OnShopUpdate);
        });
    }
    //点击购买后 更新左上角的银币
    private void OnResUpdate(params object[] _Args)
    {
        m_txtCoinCount.text = GameUtils.ResCountToString(PlayerModel.Inst.GetCoinCount(m_nResType));
    }

    /// <summary>
    /// Refetches only when ShopModel reports that this shop needs data from the server, so a
    /// shop-check event does not always cause a request.
    /// </summary>
    private void OnShopUpdate(params object[] _Args)
    {
        if (ShopModel.Instance.OnNeedToGetInfoFromServer(m_nShopType))
        {
            ShopModel.Instance.CheckAndGetShopInfo(m_nShopType, RefreshView);
        }
    }

    /// <summary>
    /// Reached through CheckAndGetShopInfo. Calling OnTimer at the end updates the refresh label at
    /// once instead of on the next tick, and that call already counts down one second: a remaining
    /// 60 becomes 59 and is shown immediately.
    /// </summary>
    private void RefreshView(ShopData data)
    {
        m_nShopData = data;
        m_nRemainRefreshTime = m_nShopData.OnGetRemainRefreshTime();

        m_txtCoinCount.text = GameUtils.ResCountToString(PlayerModel.Inst.GetCoinCount(m_nResType));

        UpdateShopItems();

        OnTimer();
    }

    /// <summary>
    /// Example: with 6 goods and 8 existing cells, cells 0 to 5 are updated and cells 6 and 7
    /// hidden. With 10 goods and 8 cells, two new cells are cloned from the template and appended
    /// before being filled.
    /// </summary>
    private void UpdateShopItems()
    {
        int itemCount = m_nShopData.GoodsList.Count;
        for (int i = 0; i < itemCount; i++)
        {
            if (m_kItemList.Count <= i)
            {
                GameObject newItem = GameUtils.addChild(m_objItemPref, m_objGrid.transform);
                ShopItem item = new ShopItem(newItem,this);
                m_kItemList.Add(item);
            }

            m_kItemList[i].UpdateAndShowItem(m_nShopData,m_nShopData.GoodsList[i]);
        }

        for (int i = itemCount; i < m_kItemList.Count; i++)
        {
            m_kItemList[i].HideItem();
        }
    }

    /// <summary>
    /// Clamps the countdown at zero and refreshes only on the tick that reaches zero. With 1 left,
    /// wasCounting is true and the value becomes 0, so refresh is allowed and new data requested.
    /// At 0, the next tick sees wasCounting false and does nothing, so no request is sent every
    /// second.
    /// </summary>
    private void OnTimer()
    {
        bool wasCounting = m_nRemainRefreshTime > 0;
        m_nRemainRefreshTime = m_nRemainRefreshTime - 1 > 0 ? m_nRemainRefreshTime - 1 : 0;
        m_txtRefreshTime.text = Lang.get("ImperialCapitalShopWindow_RefreshTime", GameUtils.ConvertSecondSTo_h_m_s(m_nRemainRefreshTime));

        if (wasCounting && m_nRemainRefreshTime == 0)
        {
            ShopModel.Instance.ShopDic[m_nShopType].OnAllowRefresh(true);
            ShopModel.Instance.CheckAndGetShopInfo(m_nShopType, RefreshView);
        }
    }

    private void OnBtnDropSourceClick()
    {
        DropSourceModel.Instance.ShowDropSourceInfo(m_nResItemConfig);
    }

    private void OnBtnCloseClick()
    {
        ShowWindowManager.Instance.CloseUI(eWindowType.ImperialCapitalShopWindow);
    }
}

/// <summary>
/// Drives the exchange panel: three fixed ItemPref slots named 0, 1 and 2, one selected item id,
/// and two buttons. The buttons send an exchange of 1 or 10 of the selected item, then UpdateView
/// recolours the costs.
/// </summary>
public class ImperialCapitalShopView_Exchange
{
    private GameObject m_objWgt;
    private ImperialCapitalShopView m_parent;
    private AorRawImage m_imgIcon;
    private List<ItemPref> m_kItemPrefs = new List<ItemPref>();
    private AorRawImage m_imgResType_Once;
    private Text m_txtOnceCost;
    private AorButton m_btnExchangeOnce;

    private AorRawImage m_imgResType_TenTimes;
    private Text m_txtTenTimesCost;
    private AorButton m_btnExchangeTenTimes;


    private long m_nCurSelectItemId;
    private long[] m_nItemIds;
    private List<ItemData> m_nItemDataList = new List<ItemData>();
    private ResType m_nResType_Once;
    private int m_nResCostNum_Once;
    private ResType m_nResType_TenTimes;
    private int m_nResCostNum_TenTimes;
    private Color m_nTextColor;


    public ImperialCapitalShopView_Exchange(GameObject obj, ImperialCapitalShopView parent)
    {
        m_objWgt = obj;
        m_parent = parent;

        InitComponent();
        InitViewShow();
    }

    private void InitComponent()
    {
        m_imgIcon = GameUtils.GetChild<AorRawImage>(m_objWgt, "Icon");
        // Slot children are found by using their index as the name; OnItemsClick later parses the
        // clicked object's name back into this same index.
        for (int i = 0; i < 3; i++)
        {
            ItemPref item = GameUtils.GetChild<ItemPref>(m_objWgt, i.ToString());
            m_kItemPrefs.Add(item);
        }

        m_imgResType_Once = GameUtils.GetChild<AorRawImage>(m_objWgt, "Once/BG/Img_ResIcon");
        m_txtOnceCost = GameUtils.GetChild<Text>(m_objWgt, "Once/BG/Txt_Num");
        m_btnExchangeOnce = GameUtils.GetChild<AorButton>(m_objWgt, "Once/Btn_Use");
        m_btnExchangeOnce.onClick.AddListener(OnBtnExchangeOnceClick);

        m_imgResType_TenTimes = GameUtils.GetChild<AorRawImage>(m_objWgt, "TenTimes/BG/Img_ResIcon");
        m_txtTenTimesCost = GameUtils.GetChild<Text>(m_objWgt, "TenTimes/BG/Txt_Num");
        m_btnExchangeTenTimes = GameUtils.GetChild<AorButton>(m_objWgt, "TenTimes/Btn_Use");
        m_btnExchangeTenTimes.onClick.AddListener(OnBtnExchangeTenTimesClick);


        // Keeps the label's original colour so UpdateView can restore it on both cost labels after
        // showing red.
        m_nTextColor = m_txtOnceCost.color;
    }


    private void InitViewShow()
    {
        m_imgIcon.LoadImage("Textures/bg/Bg_ImperialCapitalShop");

        // Fills slots in id order. There must be at least one id, since the first becomes the
        // default selection, and at most three, the number of slots.
        m_nItemIds = ImperialCapitalModel.Instance.GetImperialCapitalShopItemIds();
        for (int i = 0; i < m_nItemIds.Length; i++)
        {
            ItemData itemData = ItemData.GetNewItemData(m_nItemIds[i]);
            m_nItemDataList.Add(itemData);
            m_kItemPrefs[i].SetData(itemData);
            m_kItemPrefs[i].ShowName(false);
            m_kItemPrefs[i].SetClick(OnItemsClick);

        }
        m_nCurSelectItemId = m_nItemIds[0];
        UpdateSelectMask();

        m_nResType_Once = ImperialCapitalModel.Instance.GetImperialCapitalShopOnceCostResType();
        m_nResCostNum_Once = ImperialCapitalModel.Instance.GetImperialCapitalShopOnceCost();
        ItemConfig onceItem = ConfigManager.Instance.GetConfigFromDic<ItemConfig>((int)m_nResType_Once);
        m_imgResType_Once.LoadImage(onceItem.alphaIcon);
        m_txtOnceCost.text = m_nResCostNum_Once.ToString();

        m_nResType_TenTimes = ImperialCapitalModel.Instance.GetImperialCapitalShopTenTimesCostResType();
        m_nResCostNum_TenTimes = ImperialCapitalModel.Instance.GetImperialCapitalShopTenTimesCost();
        ItemConfig tenItem = ConfigManager.Instance.GetConfigFromDic<ItemConfig>((int)m_nResType_TenTimes);
        m_imgResType_TenTimes.LoadImage(tenItem.alphaIcon);
        m_txtTenTimesCost.text = m_nResCostNum_TenTimes.ToString();

    }

    /// <summary>
    /// Each cost label turns red when the owned amount of its currency is below its cost, e.g. 40
    /// owned against a cost of 50, and returns to the stored colour otherwise. The costs themselves
    /// are read only once, in InitViewShow.
    /// </summary>
    public void UpdateView()
    {
        long count = PlayerModel.Inst.GetCoinCount(m_nResType_Once);
        if (count >= m_nResCostNum_Once)
        {
            m_txtOnceCost.color = m_nTextColor;
        }
        else
        {
            m_txtOnceCost.color = Color.red;
        }

        long count1 = PlayerModel.Inst.GetCoinCount(m_nResType_TenTimes);
        if (count1 >= m_nResCostNum_TenTimes)
        {
            m_txtTenTimesCost.color = m_nTextColor;
        }
        else
        {
            m_txtTenTimesCost.color = Color.red;
        }
    }

    private void UpdateSelectMask()
    {
        for (int i = 0; i < m_nItemIds.Length; i++)
        {
            if (m_nItemIds[i] == m_nCurSelectItemId)
            {
                m_kItemPrefs[i].SetSelect(true);
            }
            else
            {
                m_kItemPrefs[i].SetSelect(false);
            }
        }
    }

    /// <summary>
    /// A first click on a slot only moves the selection; clicking the already selected slot again
    /// opens the item info panel for it.
    /// </summary>
    private void OnItemsClick(GameObject obj)
    {
        int itemId = GameUtils.Str2Int(obj.name);

        if (m_nCurSelectItemId == m_nItemIds[itemId])
        {
            ItemInfoModel.Inst.OpenPanel(m_nItemDataList[itemId], obj.transform.position, true, true);
            return;
        }
        else
        {
            m_nCurSelectItemId = m_nItemIds[itemId];
            UpdateSelectMask();
        }
    }

    /// <summary>
    /// Sends the currently selected id; the cost colours are refreshed through UpdateView when the
    /// model invokes it.
    /// </summary>
    private void OnBtnExchangeOnceClick()
    {
        ImperialCapitalModel.Instance.SendExchangeImperialCapitalShopItem(m_nCurSelectItemId, 1, UpdateView);
    }

    private void OnBtnExchangeTenTimesClick()
    {
        ImperialCapitalModel.Instance.SendExchangeImperialCapitalShopItem(m_nCurSelectItemId, 10, UpdateView);
    }
}
