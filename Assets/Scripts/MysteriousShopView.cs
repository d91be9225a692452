/*
 * Runs the mysterious shop window: a grid of goods bought with the currency named in the shop
 * config, a refresh countdown, and a separate exchange panel. Initialization resolves the currency
 * before InitView builds the UI. Two prefabs load asynchronously. The goods-row callback fetches
 * shop data, starts a repeating timer and subscribes to resource and shop events; OnDestroy
 * removes those same registrations. RefreshView stores the ShopData and restarts the countdown,
 * and OnTimer requests fresh data when the countdown reaches zero. ShopItem rows reuse one
 * template. A click opens a buy popup, re-checks cost and stock, sends the purchase, and deducts
 * currency locally on success.
 */
using YoukiaCore;

using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using AorBaseUtility;
using static Def;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.App;
using LitJson;
using YoukiaCore.FMODAudio;

/// <summary>
/// 神秘商店界面。
/// </summary>
public class MysteriousShopView:GuiTreeController {

    #region 变量;

    /// <summary>
    /// Row pool that only grows; rows beyond the current goods count are hidden instead of
    /// destroyed.
    /// </summary>
    private readonly  List<ShopItem>        m_kItemList                 = new  List<ShopItem>();         //物品左表

    private GameObject                              m_objWindow;                                                        //窗口对象
    private AorRawImage                            m_imgResIcon;                                                      //货币图标
    private Text                                            m_txtCoinCount;                                                 //货币数量
    private GameObject                              m_objGrid;                                                             //物品列表
    private GameObject                              m_objItemPref;                          //物品

    private GameObject                              m_objExchangeParent;                                     //兑换区根节点
    private GameObject                              m_objExchange;   //兑换区
    private MysteriousShopView_Exchange m_kExchange;                                         //神秘商店专用功能区



    private ResType                                     m_nResType;                                                            //消耗货币类型
    private ItemConfig                               m_nResItemConfig;                                              //消耗品Config
    /// <summary>
    /// Decremented once per OnTimer call and clamped at 0.
    /// </summary>
    private int                                                 m_nRemainRefreshTime = 0;                           //剩余刷新时间
    

    /// <summary>
    /// Every ShopModel lookup in this window uses this value, and ShopItem also reads it through
    /// its parent when buying.
    /// </summary>
    private Def.ShopType                           m_nShopType = Def.ShopType.Mysterious;//神秘商店。
    private ShopData                                  m_nShopData;                                                      //商店数据

    #endregion

    #region 公共方法


    #endregion


    #region 私有方法

    /// <summary>
    /// 初始化窗口UI状态
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();

        ShopConfig sc = ShopModel.GetShopConfig(m_nShopType);
        m_nResType = (ResType)sc.useResType;
        // The currency ResType value doubles as the ItemConfig id, giving its icon and drop-source
        // data.
        m_nResItemConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>((long)m_nResType);

        // Must come after the lookups above, because InitView uses m_nResItemConfig for the
        // currency icon.
        InitView();
    }

    /// <summary>
    /// 关闭窗口时进行的逻辑
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Undoes the timer and the two event subscriptions added in the item-prefab load callback.
        TimerManager.RemoveTimer(OnTimer);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, OnResUpdate);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnShopCheck, OnShopUpdate);
    }

    /// <summary>
    /// 初始化界面
    /// </summary>
    private void InitView()
    {
        //----神秘商店查看商品之后Main图标红点消失----
        if (!PlayerPrefsManager.Instance.GetMysteriousShopHasLooked())
        {
            // Marking the shop as seen and then dispatching the red-point event lets listeners
            // clear the indicator; this happens only on the first open.
            PlayerPrefsManager.Instance.SetMysteriousShopHasLooked();

            //红点提示
           YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.MysteriousShop_RedPointUpdate);
        }
        //----end----

        m_objWindow = gameObject;

        m_imgResIcon = GameUtils.GetChild<AorRawImage>(m_objWindow, "ResShow/ResIcon", true);
        m_imgResIcon.LoadImage(m_nResItemConfig.alphaIcon);
        m_txtCoinCount = GameUtils.GetChild<Text>(m_objWindow, "ResShow/Text", true);
        m_objGrid = GameUtils.GetChild(m_objWindow, "Scroll/Grid", true);

        AorButton btnClose = GameUtils.GetChild<AorButton>(m_objWindow, "closeBtn", true);
        btnClose.onClick.AddListener(OnBtnCloseClick);

        AorButton btnTip = GameUtils.GetChild<AorButton>(m_objWindow, "ResShow/Btn", true);
        btnTip.onClick.AddListener(OnBtnDropSourceClick);


        m_objExchangeParent= GameUtils.GetChild(m_objWindow, "left", true);
        AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/MysteriousShopView/MysteriousShop_Exchange", (title) =>
        {
            // Loading is asynchronous, and the window may already be destroyed when the callback
            // runs. The loaded instance is then destroyed so it is not left orphaned.
            if (this == null || gameObject == null)
            {
                GameObject.Destroy(title);
                return;
            }
            m_objExchange = title;
            m_objExchange.transform.SetParent(m_objExchangeParent.transform, false);
            // The exchange panel takes this view as parent; UpdateView runs once right away, which
            // also applies its remaining-count decrement.
            m_kExchange = new MysteriousShopView_Exchange(m_objExchange, this);
            m_kExchange.UpdateView();

        });
      

        AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/MysteriousShopView/MysteriousShopItem",(go =>
        {
            if (this == null || gameObject == null)
            {
                GameObject.Destroy(go);
                return;
            }
            m_objItemPref = go;
            // Kept inactive as a template inside the grid; UpdateShopItems clones it for each row.
            m_objItemPref.SetActive(false);
            m_objItemPref.transform.SetParent(m_objGrid.transform, false);

            // The data fetch, timer and event hooks start only once the template exists, since
            // RefreshView builds rows from it.
            ShopModel.Instance.CheckAndGetShopInfo(m_nShopType, RefreshView);

            TimerManager.AddTimer(1, OnTimer);

            YKApplication.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, OnResUpdate);
            YKApplication.Instance.GlobalEvent.AddEvent(eName.OnShopCheck, OnShopUpdate);
        }));

        int  asa = MysteriousShopModel.Instance.CheckLevel();

    }

    /// <summary>
    /// 资源数目更新通知
    /// </summary>
    private void OnResUpdate(params object[] _Args)
    {
        m_txtCoinCount.text = GameUtils.ResCountToString(PlayerModel.Inst.GetCoinCount(m_nResType),false);
    }

    /// <summary>
    /// 商店更新通知
    /// </summary>
    private void OnShopUpdate(params object[] _Args)
    {
        // Refetches only when the model reports the cached shop data as stale.
        if (ShopModel.Instance.OnNeedToGetInfoFromServer(m_nShopType))
        {
            ShopModel.Instance.CheckAndGetShopInfo(m_nShopType, RefreshView);
        }
    }

    //刷新界面
    private void RefreshView(ShopData data)
    {
        m_nShopData = data;
        // The countdown restarts from the value carried in the fresh data.
        m_nRemainRefreshTime = m_nShopData.OnGetRemainRefreshTime();
        m_txtCoinCount.text = GameUtils.ResCountToString(PlayerModel.Inst.GetCoinCount(m_nResType), false);

        UpdateShopItems();

        // Runs one tick immediately: a remaining time of 1 drops to 0 and triggers another fetch,
        // while 0 stays idle.
        OnTimer();
    }

    /// <summary>
    /// 更新商品列表
    /// </summary>
    private void UpdateShopItems()
    {
        // Example: 6 goods with 8 pooled rows updates rows 0-5 and hides 6-7; 10 goods with 8 rows
        // clones 2 new rows first.
        int count = m_nShopData.GoodsList.Count;
        for (int i = 0; i < count; i++)
        {
            if (m_kItemList.Count <= i)
            {
                GameObject obj = GameUtils.addChild(m_objItemPref, m_objGrid.transform, true);
                ShopItem mi = new ShopItem(obj, this);
                m_kItemList.Add(mi);
            }

            m_kItemList[i].UpdateAndShowItem(m_nShopData, m_nShopData.GoodsList[i]);
        }

        for (int i = count; i < m_kItemList.Count; i++)
        {
            m_kItemList[i].HideItem();
        }
    }

    /// <summary>
    /// 计时器
    /// </summary>
    private void OnTimer()
    {
        // Only the transition from positive to zero triggers a fetch. Example: 2 → 1 → 0 fires
        // once, and later ticks at 0 stay at 0 without firing again.
        bool wasCounting = m_nRemainRefreshTime > 0;
        m_nRemainRefreshTime = (m_nRemainRefreshTime - 1) > 0 ? (m_nRemainRefreshTime - 1) : 0;
        if (wasCounting && m_nRemainRefreshTime == 0)
        {
            //通知商店数据需要更新
            ShopModel.Instance.ShopDic[m_nShopType].OnAllowRefresh(true);
            ShopModel.Instance.CheckAndGetShopInfo(m_nShopType, RefreshView);
        }
    }

    /// <summary>
    /// 按钮被点击
    /// </summary>
    private void OnBtnDropSourceClick()
    {
        DropSourceModel.Instance.ShowDropSourceInfo(m_nResItemConfig);
    }

    /// <summary>
    /// 按钮被点击
    /// </summary>
    private void OnBtnCloseClick()
    {
        ShowWindowManager.Instance.CloseUI(eWindowType.MysteriousShopView);
    }
    #endregion
    //----------ShopItem类----------
    /// <summary>
    /// 商店物品类
    /// </summary>
    private class ShopItem
    {
        private GameObject m_objItem;
        private MysteriousShopView m_parent;


        private ItemPref m_kItem;
        private AorImage m_imgSoldOut;

        private ShopGoodsData m_nData;
        private ShopData m_nShopData;

    

        /// <summary>
        /// The object must carry an ItemPref component and a "NoActiveMask" child.
        /// </summary>
        public ShopItem(GameObject obj, MysteriousShopView parent)
        {
            m_objItem = obj;
            m_parent = parent;
            m_kItem = m_objItem.GetComponent<ItemPref>();
            m_kItem.SetClick(OnBtnItemClick, true);

            m_imgSoldOut = GameUtils.GetChild<AorImage>(m_objItem, "NoActiveMask", true);
        }

        public void UpdateAndShowItem(ShopData shopData, ShopGoodsData goodData)
        {
            m_nData = goodData;
            m_nShopData = shopData;
            m_objItem.SetActive(true);
            // The row keeps both the goods entry and its ShopData so the click handler can check
            // stock and price.
            m_kItem.SetData(m_nData, false, false);
        }

        public void HideItem()
        {
            m_objItem.SetActive(false);
        }

        private void OnBtnItemClick(GameObject obj)
        {
            // Early stock check before any popup opens.
            if (!m_nShopData.IsAbleToBuy(m_nData.id))
            {
                //已经不能购买，被售罄
                PopViewManager.Instance.ShowFloatView(Lang.get("ImperialCapitalShopWindow_SoldOutTip"));
                return;
            }

            ShopGoodsConfig config = m_nData.Config;
            ItemData _itemData = ItemData.GetNewItemData(config.goodsId);
            int _itemHad = BagManager.Inst.GetItemDataCountBySid(config.goodsId);
            ResType _resType = (ResType)config.priceType;
            // Cost shown when the popup first opens.
            int _cost = m_nShopData.OnNeedToCost(m_nData.id, true);


            string buyword = Lang.get("Shop_Buy");
            //----特殊功能----
            if (_itemData.GetBagType == ItemBagType.card_part)
            {
                buyword = Lang.get("Shop_Exchange");
            }

            //----------
            PopViewManager.Instance.ShowBuyPopView(config, _itemHad, _itemData.name, BuyPopType.Normal, 99, _resType,
                                                                  _cost, true, buyword, (int num, object[] array) =>
                                                                  {
                                                                      // The price is recomputed for the chosen quantity.
                                                                      // Funds and stock are checked again because either
                                                                      // may have changed while the popup was open.
                                                                      _cost = m_nShopData.OnNeedToCost(m_nData.id, true, num);
                                                                      if (!PlayerModel.Inst.CheckCoinEnough(_resType, _cost, true))
                                                                          return;
                                                                      if (!m_nShopData.IsAbleToBuy(m_nData.id))
                                                                      {
                                                                          //已经不能购买，被售罄
                                                                          PopViewManager.Instance.ShowFloatView(Lang.get("Shop_Buy_Over"));
                                                                          return;
                                                                      }


                                                                      //发送购买信息给服务器
                                                                      ShopModel.Instance.OnShopBuy(m_parent.m_nShopType, (int)m_nData.id, num, () =>
                                                                      {
                                                                          GameAudioManager.Inst.PlaySoundWithConfigID(30);
                                                                          PlayerModel.Inst.UseCoinResource(_resType, _cost);
                                                                          UpdateAndShowItem(m_nShopData, m_nData);
                                                                      });

                                                                  });
        }
    }

    //----------ShopItem类End----------
}


/// <summary>
/// Exchange panel with half-price, single and ten-times options, bought with currencies from
/// MysteriousShopModel. It tracks a remaining count in restTime that each successful exchange
/// lowers, switching to the half-price option alone once the count drops below 1.
/// </summary>
public class MysteriousShopView_Exchange                      //神秘商店专用兑换区域
{
    //----神秘商店兑换区域----
    private GameObject  m_objWgt;
    private MysteriousShopView m_parent;

    private AorRawImage m_imgIcon;
    private AorRawImage m_imgResType_Half;                                //选中区消耗品图片半价
    private AorRawImage m_imgResType_Half1;                               //选中区消耗品图片原价
    private Text m_txtHalfNoCost;                                    //选中区消耗品数量原价
    private Text m_txtHalfCost;                                      //选中区消耗品数量半价

    private AorButton m_btnExchangeHalf;                                  //选中区兑换按钮半价

    private AorRawImage m_imgResType_Once;                                //选中区消耗品图片
    private Text m_txtOnceCost;                                      //选中区消耗品数量
    private AorButton m_btnExchangeOnce;                                  //选中区兑换按钮


    private AorRawImage m_imgResType_TenTimes;                            //选中区消耗品图片
    private Text m_txtTenTimesCost;                                  //选中区消耗品数量
    private AorButton m_btnExchangeTenTimes;                              //选中区兑换按钮

    private ResType m_nResType_Half;                                      //兑换hang消耗品
    private int m_nResCostNum_Half;                                     //兑换hanf消耗品数量
    private ResType m_nResType_Once;                                      //兑换1次消耗品
    private int m_nResCostNum_Once;                                     //兑换1次消耗品数量
    private ResType m_nResType_TenTimes;                                  //兑换10次消耗品
    private int m_nResCostNum_TenTimes;                                 //兑换10次消耗品数量

    /// <summary>
    /// Captured from the single-exchange cost text so UpdateView can restore it after painting a
    /// cost red.
    /// </summary>
    private Color m_nTextColor;                                    //记录原始字符色


    public MysteriousShopView_Exchange(GameObject obj, MysteriousShopView parent)
    {
        m_objWgt = obj;
        m_parent = parent;

        // InitViewShow writes to the widgets found here, so this order is required.
        InitComponent();
        InitViewShow();
    }

    //个人信息
    private   long                                          m_nCurSelectItemId;                             //选中物品必须和商店数据表匹配
    private   int                                             m_nItemIds;

    private AorRawImage lvBuIcon;

    private GameObject halfObject;
    private GameObject onceObject;
    private GameObject tenObject;

    /// <summary>
    /// 实例化各组件脚本
    /// </summary>
    private void InitComponent()
    {

        halfObject = GameUtils.GetChild(m_objWgt, "Half", true);
        onceObject = GameUtils.GetChild(m_objWgt, "Once", true);
        tenObject = GameUtils.GetChild(m_objWgt, "TenTimes", true);
        m_imgIcon = GameUtils.GetChild<AorRawImage>(m_objWgt, "lbIcon", true);

        m_imgResType_Half = GameUtils.GetChild<AorRawImage>(m_objWgt, "Half/BG/Img_ResIcon", true);
        m_imgResType_Half1 = GameUtils.GetChild<AorRawImage>(m_objWgt, "Half/BGhalf/Img_ResIcon", true);
        m_txtHalfNoCost = GameUtils.GetChild<Text>(m_objWgt, "Half/BG/Txt_Num", true);
        m_txtHalfCost = GameUtils.GetChild<Text>(m_objWgt, "Half/BGhalf/Txt_Num", true);
        m_btnExchangeHalf = GameUtils.GetChild<AorButton>(m_objWgt, "Half/Btn_Use", true);
        m_btnExchangeHalf.onClick.AddListener(OnBtnExchangeHalfClick);


        m_imgResType_Once = GameUtils.GetChild<AorRawImage>(m_objWgt, "Once/BG/Img_ResIcon", true);
        m_txtOnceCost = GameUtils.GetChild<Text>(m_objWgt, "Once/BG/Txt_Num", true);
        m_btnExchangeOnce = GameUtils.GetChild<AorButton>(m_objWgt, "Once/Btn_Use", true);
        m_btnExchangeOnce.onClick.AddListener(OnBtnExchangeOnceClick);

        m_imgResType_TenTimes = GameUtils.GetChild<AorRawImage>(m_objWgt, "TenTimes/BG/Img_ResIcon", true);
        m_txtTenTimesCost = GameUtils.GetChild<Text>(m_objWgt, "TenTimes/BG/Txt_Num", true);
        m_btnExchangeTenTimes = GameUtils.GetChild<AorButton>(m_objWgt, "TenTimes/Btn_Use", true);
        m_btnExchangeTenTimes.onClick.AddListener(OnBtnExchangeTenTimesClick);

        // resText and the info-help fields are declared further down but assigned here.
        resText = GameUtils.GetChild<AorText>(m_objWgt, "Text", true);

        m_nTextColor = m_txtOnceCost.color;

        lvBuIcon = GameUtils.GetChild<AorRawImage>(m_objWgt, "0/ItemPref/icon", true);

        infoHelpBtn = GameUtils.GetChild<AorButton>(m_objWgt, "InfoBtn", true);
        infoHelpCloseBtn = GameUtils.GetChild<AorButton>(m_objWgt, "InfoHelp/closeBtn", true);
        // Help panel opened and closed by the two buttons wired below.
        infoHelpPanel = GameUtils.GetChild(m_objWgt, "InfoHelp", true); 

        infoHelpBtn.onClick.AddListener(InfoBtnClick);

        infoHelpCloseBtn.onClick.AddListener(CloseInfoBtnClick);
    }

    /// <summary>
    /// 初始化界面显示
    /// </summary>
    private void InitViewShow()
    {
        // The request is sent with a null callback, and the data is read right away from the
        // model's current state.
        MysteriousShopModel.Instance.SendGetMysteriousShopInfo(null);
        msData = MysteriousShopModel.Instance.GetMysteriousShopData();
        // Example: getNum 4 shows 5; getNum -1 gives 0, which shows only the half-price option.
        restTime = msData.getNum+1;
        resText.text = Lang.get("Common_RemainTime")+ restTime;
        if (restTime < 1)
        {
            halfObject.SetActive(true);
            onceObject.SetActive(false);
            tenObject.SetActive(false);
        }
        else
        {            
            halfObject.SetActive(false);
            onceObject.SetActive(true);
            tenObject.SetActive(true);
        }

        m_imgIcon.LoadImage("Textures/bg/lvback");
        lvBuIcon.LoadImage("Textures/RoleIcon/10604");

        m_nItemIds = MysteriousShopModel.Instance.GetShopItemIds();
        // Passed as the selected item to every exchange request below.
        m_nCurSelectItemId = m_nItemIds;     

        m_nResType_Half = MysteriousShopModel.Instance.GetShopOnceCostResType();
        // The half-price option reads the same currency and cost as the single exchange.
        m_nResCostNum_Half= MysteriousShopModel.Instance.GetShopOnceCost();

        
        ItemConfig _configResType = ConfigManager.Instance.GetConfigFromDic<ItemConfig>((long)m_nResType_Half);
        m_imgResType_Half.LoadImage(_configResType.alphaIcon);
        m_imgResType_Half1.LoadImage(_configResType.alphaIcon);
        m_txtHalfNoCost.text = m_nResCostNum_Half.ToString();
        // Integer division: a cost of 25 displays 12.
        m_txtHalfCost.text = (m_nResCostNum_Half/2).ToString();

        m_nResType_Once= MysteriousShopModel.Instance.GetShopOnceCostResType();
        m_nResCostNum_Once  = MysteriousShopModel.Instance.GetShopOnceCost();

        ItemConfig _configOnceCost = ConfigManager.Instance.GetConfigFromDic<ItemConfig>((long)m_nResType_Once);
        m_imgResType_Once.LoadImage(_configOnceCost.alphaIcon);
        m_txtOnceCost.text = m_nResCostNum_Once.ToString();
     
        m_nResType_TenTimes = MysteriousShopModel.Instance.GetShopTenTimesCostResType();
        m_nResCostNum_TenTimes = MysteriousShopModel.Instance.GetShopTenTimesCost();

        ItemConfig _configTenTimesCost= ConfigManager.Instance.GetConfigFromDic<ItemConfig>((long)m_nResType_TenTimes);
        m_imgResType_TenTimes.LoadImage(_configTenTimesCost.alphaIcon);
        m_txtTenTimesCost.text = m_nResCostNum_TenTimes.ToString();
    
    }

    /// <summary>
    /// Runs as the success callback of every exchange request, and once when the panel prefab
    /// loads. It turns a cost red when the player's balance is below it.
    /// </summary>
    public void UpdateView()
    {
        long _onceCoinCount = PlayerModel.Inst.GetCoinCount(m_nResType_Once);
        if(_onceCoinCount >= m_nResCostNum_Once)
        {
            m_txtOnceCost.color = m_nTextColor;
            
        }
        else
        {
            m_txtOnceCost.color = Color.red;
            

        }

        long _tenTimesCoinCount = PlayerModel.Inst.GetCoinCount(m_nResType_TenTimes);
        if (_tenTimesCoinCount >= m_nResCostNum_TenTimes)
        {
            m_txtTenTimesCost.color = m_nTextColor;
        }
        else
        {
            m_txtTenTimesCost.color = Color.red;

        }
        // Half and single exchanges subtract 1 and ten-times subtracts 10. Example: restTime 12
        // becomes 2 after a ten-times exchange.
        if (isOneTime == true)
        {
            restTime= restTime-1;
        }
        else {
            restTime= restTime-10;
        }
      
        CheckTime();
    }
    /// <summary>
    /// Defaults to true, so the UpdateView made on panel load subtracts 1.
    /// </summary>
    bool isOneTime = true;
    private void OnBtnExchangeHalfClick()
    {
        // The flags are set before the request so UpdateView, called from its callback, knows
        // which amount to subtract.
        isHalfTime = true;
        isOneTime = true;
        MysteriousShopModel.Instance.SendHalfExchangeShopItem(2, m_nCurSelectItemId, UpdateView);
     }
    private void OnBtnExchangeOnceClick()
    {
        isHalfTime = false;
        isOneTime = true;
        MysteriousShopModel.Instance.SendExchangeShopItem(2, m_nCurSelectItemId, UpdateView);
    }

    private void OnBtnExchangeTenTimesClick()
    {
        isHalfTime = false;
        isOneTime = false;
        MysteriousShopModel.Instance.SendExchangeShopItem(3, m_nCurSelectItemId, UpdateView);
    }
    private MysteriousShopData msData;
    private int restTime;
    private bool isHalfTime;
    private AorText resText;
    /// <summary>
    /// Below 1 this switches to the half-price option alone. Only InitViewShow re-enables the
    /// single and ten-times options.
    /// </summary>
    private void CheckTime()
    {
        if (restTime < 1)
        {
            halfObject.SetActive(true);
            onceObject.SetActive(false);
            tenObject.SetActive(false);
            resText.text = Lang.get("Common_RemainTime")+ restTime;
        }
        else
        {
            resText.text =Lang.get("Common_RemainTime")+ restTime;
        }
    }

    private AorButton  infoHelpBtn;
    private AorButton infoHelpCloseBtn;
    private GameObject infoHelpPanel;
    /// <summary>
    /// Shows the help panel; CloseInfoBtnClick hides it again.
    /// </summary>
    private void InfoBtnClick() {
        infoHelpPanel.SetActive(true);
    }
    private void CloseInfoBtnClick()
    {
        infoHelpPanel.SetActive(false);
    }
}
