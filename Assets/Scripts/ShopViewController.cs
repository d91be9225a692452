/*
 * Drives the shop window: OnAwake caches child UI references, and Initialization builds the list
 * of shop types to show as tabs, loads the goods item template, then opens the first listed shop.
 * InitView records the chosen shop type and asks ShopModel for its data, with RefreshView as the
 * callback; RefreshView lays out the goods grid, restarts the once-a-second countdown to the next
 * automatic refresh, and updates the refresh cost and currency labels. Item clicks open a buy
 * popup whose confirm callback calls ShopModel.OnShopBuy, and the refresh button spends a free
 * refresh first, then a refresh item, then Res_Rmb. m_currentShopType and canBuyList are shared by
 * all these paths, and OnDestroy removes the timer and the global event listener that
 * Initialization and RefreshView set up.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using net.youkia.game;
using YoukiaUnity.GUI;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.App;
using YoukiaCore;
using System;

public class ShopViewController : GuiTreeController
{


    /// <summary>
    /// Only looks up and caches child components and wires the close button; nothing here depends
    /// on shop data, which arrives later through Initialization and InitView.
    /// </summary>
    public override void OnAwake ()
    {
        base.OnAwake ();

        m_Transform = transform;

        npcIcon = m_Transform.Find ("NpcIcon").GetComponent<AorImage> ();
        refreshText = GameUtils.GetChild<Text> (m_Transform, "AutoRefreshTime", true);


        AorButton closebtn = GameUtils.GetChild<AorButton> (m_Transform, "closeBtn", true);
        closebtn.onClick.AddListener (() => {
            ShowWindowManager.Instance.CloseUI (Def.eWindowType.ShopView);
        });

        coinCount = GameUtils.GetChild<Text> (m_Transform, "ResShow/Text", true);
        resIcon = GameUtils.GetChild<AorRawImage> (m_Transform, "ResShow/ResIcon", true);
      
        refreshPanel = GameUtils.GetChild (m_Transform, "Refresh", true);
        refreshBtn = GameUtils.GetChild<AorButton> (refreshPanel, "Btn", true);
        getResBtn = GameUtils.GetChild<AorButton> (m_Transform, "ResShow/Btn", true);
        getResText = GameUtils.GetChild<Text> (getResBtn.gameObject, "Text", true);

        tip1 = GameUtils.GetChild<Text> (refreshPanel, "Text1", true);
        tip2 = GameUtils.GetChild<Text> (refreshPanel, "Text2", true);
        tip3 = GameUtils.GetChild<Text> (refreshPanel, "Text3", true);
        m_txtRefreshItem = GameUtils.GetChild<Text> (refreshPanel, "Cost/Text", true);
    }

    protected override void Initialization ()
    {
        base.Initialization ();

        npcIcon.LoadImage("Textures/NPC/bg_shop2_RGB", "bg_shop2_RGB", null, "Textures/NPC/bg_shop2_Mat");
        AorUIAssetLoader.LoadPrefabFromPool ("TSUprefabs/ShopView/ShopTitle", 
            (GameObject title)=> {

            // A Unity object that has been destroyed compares equal to null, so if the window
            // closed while the title prefab was loading, the loaded instance is destroyed instead
            // of being parented to a dead hierarchy.
            if (this == null || base.gameObject == null)
            {
                GameObject.Destroy(title);
                return;
            }

            title.transform.SetParent (base.transform.Find("Background"), false);
        });
		
        showTypeList = new List<Def.ShopType> ();
        List<string> tabNames = new List<string> ();
        Array shopArray = Enum.GetValues (typeof(Def.ShopType));
        // Walks the ShopType values in declaration order and stops at the end marker, so any value
        // declared after it is never shown. showTypeList ends up in the same order as the tabs,
        // and RespondClick relies on that to map a tab index to a shop type.
        for (int i = 0; i < shopArray.Length; i++) {
            Def.ShopType type = (Def.ShopType)shopArray.GetValue (i);
            if (type == Def.ShopType.end) {
                break;
            }
            //披风商店在限时商店  2017.06.08
            if (type == Def.ShopType.HorseSoul || type == Def.ShopType.FlareSoul) {
                continue;
            }


            ShopConfig config = ConfigManager.Instance.GetConfigFromDic<ShopConfig> (type.GetHashCode ());

            // Only shops whose config has showType 1 get a tab; at least one must qualify, because
            // the template-loaded callback opens showTypeList[0].
            if (config.showType == 1) {
                tabNames.Add (config.title);
                showTypeList.Add (type);
            }
        }

        // Registered here and removed in OnDestroy; keeps the currency label current when
        // resources change elsewhere.
        YKApplication.Instance.GlobalEvent.AddEvent (eName.OnResUpdate, OnResUpdate);
        m_gridItemParent = m_Transform.Find("Scroll/Grid").GetComponent<GridLayoutGroup> ();
        AorUIAssetLoader.LoadPrefabFromPool ("TSUprefabs/ShopView/ShopItemPref"
            , (GameObject go) => {            
            // 销毁对象，过程中关闭
            if (this == null || base.gameObject == null)
            {
                GameObject.Destroy(go);
                return;
            }

            Transform _tra = go.transform.Find ("effectRoot/effect");

            // The loaded prefab is kept inactive under the grid as a template; RefreshView clones
            // it for each new goods slot, so nothing can be shown until this callback has run.
            m_objItemPref = go;
            m_objItemPref.SetActive (false);
            m_objItemPref.transform.SetParent (m_gridItemParent.transform, false);

            InitView(showTypeList[0]);
            // The first shop view is requested only after the template exists, and global button
            // and main-scene input are re-enabled at the same point.
            AorButton.IsDisableAllBtn = false;
            MainSceneView.IsMainSceneCanClick = true;
        });
    }

    // tab响应函数
    private void RespondClick(int index, GameObject current, GameObject last)
    {
        // index is the tab position, which matches showTypeList because both were filled in the
        // same loop.
        InitView (showTypeList [index]);
    }

    private void InitView(Def.ShopType type)
    {
        // Must be set before the async request, since RefreshView, the refresh cost properties and
        // OnResUpdate all read m_currentShopType rather than the returned data.
        m_currentShopType = type;

        ShopModel.Instance.CheckAndGetShopInfo(type, RefreshView);
    }


    // 倒计时
    private void CountDown()
    {
        // Guards against the timer firing after the window's object has been destroyed.
        if (null == this) {
            return;
        }

        System.Text.StringBuilder sb = new System.Text.StringBuilder (Lang.get ("Shop_NextRef"));            
        // Post-decrement shows the current value, then lowers it; e.g. at 0 the label shows 0, the
        // field becomes -1, and the branch below marks the shop as refreshable and fetches fresh
        // data.
        sb.Append (GameUtils.ConvertSecondSTo_h_m_s (m_remainRefreshTime--));

        refreshText.text = sb.ToString ();

        if (m_remainRefreshTime < 0) {
            ShopModel.Instance.ShopDic [m_currentShopType].OnAllowRefresh (true);
            InitView (m_currentShopType);
        }

        // Each tick schedules the next one, so the countdown is a chain of one-second timers that
        // RefreshView and OnDestroy cut by removing CountDown.
        TimerManager.AddTimer (1f, CountDown ,true);
    }

    private void RefreshView(ShopData data)
    {
        canBuyList.Clear ();
        m_remainRefreshTime = data.OnGetRemainRefreshTime ();
        // Removing the pending tick before calling CountDown directly leaves only the newly
        // scheduled tick, so repeated refreshes do not stack extra countdown chains.
        TimerManager.RemoveTimer (CountDown);
        this.CountDown ();

        if (data == null) {
            GameUtils.ClearChildren (m_gridItemParent.transform);
            return;
        }

        {
            RectTransform rt = m_gridItemParent.transform.GetComponent<RectTransform> ();
            // Grid height is rows times cell height, with rows = count / columns + 1 in integer
            // division; e.g. 7 goods in 4 columns gives 1 + 1 = 2 rows, and 0 goods still gives 1
            // row.
            rt.sizeDelta = new Vector2 (rt.sizeDelta.x, (data.GoodsList.Count / m_gridItemParent.constraintCount + 1) * m_gridItemParent.cellSize.y);
        }

        // Item views are pooled in m_kItemPref by index: a clone is made only when there are more
        // goods than existing views, and each created view gets the effect prefab once.
        for (int i = 0; i < data.GoodsList.Count; i++) {
            int index = i;
            if (index + 1 > m_kItemPref.Count) {
                GameObject go = GameUtils.addChild (m_objItemPref, m_gridItemParent.transform, true);
                ItemPref pref = go.GetComponent<ItemPref> ();    
                pref.ShowEffect (false);
                pref.AddEffect ("Effect/Ui_effect/shichangEffect/shichang_effect");
                m_kItemPref.Add (pref);
            }
            SetShopItem (data, index);
        }

        // Surplus pooled views from a larger earlier list are hidden rather than destroyed, so
        // switching tabs reuses them.
        for (int i = data.GoodsList.Count; i < m_kItemPref.Count; i++) {
            m_kItemPref [i].gameObject.SetActive (false);
        }


        // Listeners are cleared before adding so repeated RefreshView calls leave exactly one
        // handler on each button.
        refreshBtn.onClick.RemoveAllListeners ();
        refreshBtn.onClick.AddListener (this.OnRefreshBtn);

        this.RefreshCost ();

        ShopConfig shopConfig = ShopModel.GetShopConfig (m_currentShopType);
        ResType resType = (ResType)shopConfig.useResType;
        // The shop's useResType doubles as the ItemConfig key for that currency, which supplies
        // both the icon and the drop-source info opened by the get button.
        ItemConfig config = ConfigManager.Instance.GetConfigFromDic<ItemConfig> ((int)resType);
        resIcon.LoadImage (config.alphaIcon);

        coinCount.text = GameUtils.ResCountToString (PlayerModel.Inst.GetCoinCount (resType));

        getResBtn.onClick.RemoveAllListeners ();
        getResBtn.onClick.AddListener (() => {
            DropSourceModel.Instance.ShowDropSourceInfo(config);
        });

        getResText.text = Lang.get ("Shop_Btn_Get", Lang.get (resType.ToString ()));
    }


    private void SetShopItem(ShopData _data, int _index)
    {            
        // Assumes RefreshView has already created a pooled view at this index.
        Transform _go = m_kItemPref[_index].transform;
        Transform effectRoot = _go.Find("effectRoot");
        Transform effectNode = _go.Find("effectRoot/effect");


        // The particle helpers are added only if absent, so a reused view keeps the components
        // from its first use; the two fields end up holding the most recently added ones.
        if (effectNode.gameObject.GetComponent<ParticleHideController>() == null)
        {
            m_kParticleHide = effectNode.gameObject.AddComponent<ParticleHideController>();
            m_kParticleHide.UseActiveHandle();
        }

        if (effectNode.gameObject.GetComponent<UIParticleScale>() == null) {
            m_kParticleScale = effectNode.gameObject.AddComponent<UIParticleScale> ();
        }

        _go.gameObject.SetActive(true);
        ItemPref _ItemPref = _go.GetComponent<ItemPref>();
        ShopGoodsData _goodsdata = _data.GoodsList[_index];


        _ItemPref.SetData(_goodsdata, false, false);
        // canBuyList collects goods that can still be bought, leaving out card parts; OnRefreshBtn
        // uses it to decide whether to warn before refreshing.
        if (ItemData.GetNewItemData (_goodsdata.Config.goodsId).GetBagType != ItemBagType.card_part &&
            _data.IsAbleToBuy (_goodsdata.id)) {
            canBuyList.Add (_goodsdata);
        }

        _ItemPref.ShowGaryMask (!_data.IsAbleToBuy (_goodsdata.id));

        bool bCanOpenEffect = false;
        _ItemPref.ShowEffect (false);
        // Role cards always show the effect and are flagged when a hero with the same goods id is
        // in the formation; card parts are matched through their config roleId instead and never
        // show the effect.
        if (_goodsdata.IsRoleCardShopData())
        {
            _ItemPref.ShowEffect (true);
            if (FormationManager.Instance.HasSameSIDHeroInFormation (_goodsdata.goodsId)) {
                bCanOpenEffect = true;
            }
        }
        else if (_goodsdata.IsRoleCardPartShopData())
        {
            if (FormationManager.Instance.HasSameSIDHeroInFormation (_goodsdata.GoodsConfig.roleId)) {
                bCanOpenEffect = true;
            }
        }

        _ItemPref.transform.Find ("HasInFormation").gameObject.SetActive (bCanOpenEffect);

        _ItemPref.SetClick((GameObject btn) => {

            // Availability is checked again at click time because the data may have changed since
            // the item was drawn.
            if (!_data.IsAbleToBuy (_goodsdata.id, false)) {
                StringBuilder text = new StringBuilder ();
                text.Append (Lang.get ("Shop_Buy_Over"));
                PopViewManager.Instance.ShowFloatView (text.ToString (), 0.5f, 0, false);
                return;
            }
            ShopGoodsConfig goodsConfig = _goodsdata.Config;
            ItemData itemData = ItemData.GetNewItemData (goodsConfig.goodsId);
            int haveCount = BagManager.Inst.GetItemDataCountBySid (goodsConfig.goodsId);
            ResType _ResType = (ResType)goodsConfig.priceType;
            int _cost = _data.OnNeedToCost (_goodsdata.id);

            string btnText = Lang.get("Shop_Buy");
            if (itemData.GetBagType == ItemBagType.card_part) {
                btnText = Lang.get("Shop_Exchange");
            }
            // Role items are passed to the popup as the ItemData itself; everything else is passed
            // as its goods config.
            PopViewManager.Instance.ShowBuyPopView(itemData is RoleData ? (object)itemData : goodsConfig, haveCount, itemData.name, BuyPopType.Normal, 1, _ResType, _cost,
                //是否有获得通知
                false,
                btnText,
                //购买按钮回调函数
                (int num, object[] array) => {

                    // Currency and availability are checked again when the popup confirms, since
                    // the popup can stay open while either changes.
                    if (!PlayerModel.Inst.CheckCoinEnough (_ResType, _cost)) {
                        return;
                    }                
                    if (!_data.IsAbleToBuy (_goodsdata.id, false)) {
                        StringBuilder text = new StringBuilder ();
                        text.Append (Lang.get ("Shop_Buy_Over"));
                        PopViewManager.Instance.ShowFloatView (text.ToString (), 0.5f, 0, false);
                        return;
                    }
                    ShopModel.Instance.OnShopBuy (m_currentShopType , (int) _goodsdata.id , 1 , () => {

                        GameAudioManager.Inst.PlaySoundWithConfigID((long)EnumAudioConfigID.AudioConfig_UI4);
                        // The price is deducted locally only inside the success callback, after
                        // the server accepted the purchase.
                        PlayerModel.Inst.UseCoinResource (_ResType, _cost);

                        // If this purchase sold the item out, its view is grayed and it leaves
                        // canBuyList, so the refresh warning stops counting it.
                        if (!_data.IsAbleToBuy (_goodsdata.id)) {
                            _ItemPref.ShowGaryMask (true);
                            _ItemPref.ShowEffect (false);   
                            if (canBuyList.Contains (_goodsdata)) {
                                canBuyList.Remove (_goodsdata);
                            }
                        }
                    });
                });
            }, true);
    }



    private void RefreshCost()
    {
        tip2.text = Lang.get("Shop_RefTip2", CurrentRemainFreeRefreshCount, CurrentAllFreeRefreshCount);

        int count = BagManager.Inst.GetItemDataCountBySid(GetCurrentRefreshOnceCostItem.id);
        string txt;
        // When the player holds refresh items, the label shows that item's icon and the held
        // count; otherwise it shows item 90101's icon with the Res_Rmb price of the next refresh.
        if (count > 0) {            
            txt = BriefTextPicHandler.GetPicString(GetCurrentRefreshOnceCostItem.alphaIcon);
            tip3.text = GetCurrentRefreshOnceCostItem.name;
            m_txtRefreshItem.text = string.Format("{0} x{1}", txt, BagManager.Inst.GetItemDataCountBySid(GetCurrentRefreshOnceCostItem.id));
            BriefTextPicHandler.ShowLabel(m_txtRefreshItem, 1f);
        } else {
            ItemData itemData = ItemData.GetNewItemData(90101);           
            txt = BriefTextPicHandler.GetPicString(itemData.baseData.alphaIcon);
            tip3.text = itemData.name;
            m_txtRefreshItem.text = string.Format("{0} x{1}", txt, CurrentRefreshOnceCost);
            BriefTextPicHandler.ShowLabel(m_txtRefreshItem, 1f);
        }
    }

    private void OnShowBuyBack(object[] args)
    {
    }

    private void OnResUpdate (params object[] _Args)
    {        
        // Reads the currency for m_currentShopType, so it reflects whichever tab is open when the
        // event arrives.
        ShopConfig shopConfig = ShopModel.GetShopConfig (m_currentShopType);
        ResType resType = (ResType)shopConfig.useResType;
        coinCount.text = GameUtils.ResCountToString (PlayerModel.Inst.GetCoinCount (resType));
    }

    /// <summary>
    /// 破旧的刷新解决方案
    /// </summary>
    private void OnRefreshBtn()
    {
        // A confirmation is asked only while something buyable remains, since refreshing replaces
        // the current goods.
        if (canBuyList.Count > 0) {
            PopViewManager.Instance.ShowConfirmView (POP_TYPE.BazaarRefresh, Lang.get ("ShopView_5"), Lang.get ("ShopView_6"), "" , (object[] args)=>{
                this.RefreshInfo ();
            }, null);
        }
        else {
            this.RefreshInfo ();
        }
    }

    private void RefreshInfo()
    {
        // The overall refresh limit is checked first; within it, free refreshes are used before
        // refresh items, and items before Res_Rmb.
        int currRcount = this.CurrentRemainRefreshCount;
        if (currRcount > 0) { // 剩余次数大于0
            // 刷新免费次数 
            int currFreeCount = this.CurrentRemainFreeRefreshCount;
            ItemConfig itemConf = this.GetCurrentRefreshOnceCostItem;
            bool hasItemConf = null != itemConf;
            int itemCount = 0;
            if (hasItemConf) {
                itemCount = BagManager.Inst.GetItemDataCountBySid (itemConf.id);
            }
            if (currFreeCount > 0) { //剩余免费次数大于0 VIP免费次数优先
                ShopModel.Instance.OnShopRefresh (m_currentShopType, (ShopData shopData) => {
                    this.RefreshView (shopData);
                });
            }
            else if (itemCount > 0) { // 没有免费次数 道具个数足够
                ShopModel.Instance.OnShopRefresh (m_currentShopType, (ShopData shopData)=>{
                    // The item is removed locally only after the server confirms the refresh,
                    // matching how currency is handled for purchases.
                    BagManager.Inst.RemoveItemData (itemConf.id, 1);
                    this.RefreshView (shopData);
                });
            } 
            else {
                int _cost = this.CurrentRefreshOnceCost;
                int _allFreeCount = this.CurrentAllRefreshCount;

                // Stops before any request if the player lacks the Res_Rmb price.
                if (!PlayerModel.Inst.CheckCoinEnough (ResType.Res_Rmb, _cost)) {
                    return;
                }

                ShopModel.Instance.OnShopRefresh (m_currentShopType, (ShopData shopData) => {
                    PlayerModel.Inst.UseCoinResource (ResType.Res_Rmb, _cost);
                    this.RefreshView (shopData);
                });
            }
        }
        else {
            PopViewManager.Instance.ShowFloatView (Lang.get ("Shop_RefCount_noEnough"), 0.5f, 0, false);
            // Redraws the refresh labels so the tips reflect the exhausted count.
            RefreshCost ();
        }
    }
    #region 剩余可刷新次数
    private int CurrentRemainRefreshCount{
        get {
            // ShopModel computes the remaining count from how many refreshes this shop has already
            // had; the shop type must already have an entry in ShopDic.
            return ShopModel.Instance.OnRemainRefreshCount (m_currentShopType , ShopModel.Instance.ShopDic [m_currentShopType].RefreshedCount);
        }
    }
    #endregion

    #region 免费刷新次数
    /// <summary> 总的免费刷新次数 </summary>
    private int CurrentAllFreeRefreshCount
    {
        get {
            // 1. 刷新次数
            VipConfig vipConfig = ConfigManager.Instance.GetConfigFromDic<VipConfig>(PlayerModel.Inst.VipLv);
            // The free refresh total comes from the VIP config row for the player's current VIP
            // level.
            return GetAllFreeRefreshCount (m_currentShopType, vipConfig);
        }
    }
    /// <summary> 剩余免费刷新的数 </summary>
    private int CurrentRemainFreeRefreshCount
    {
        get {
            return ShopModel.Instance.OnRemainFreeRefreshCount (m_currentShopType , ShopModel.Instance.ShopDic [m_currentShopType].UseFreeRefreshCount);
        }
    }
    #endregion

    #region 总刷新次数
    private int CurrentAllRefreshCount
    {
        get {
            // 1. 刷新次数
            VipConfig vipConfig = ConfigManager.Instance.GetConfigFromDic<VipConfig> (PlayerModel.Inst.VipLv);
            return GetAllRefreshCount (m_currentShopType, vipConfig);
        }
    }
    #endregion

    #region 刷新当前花费
    private int CurrentRefreshOnceCost
    {
        get {
            ShopConfig shopConfig = ShopModel.GetShopConfig (m_currentShopType);
            // spend lists the price of each successive paid refresh, and its last entry is reused
            // once the count runs past it; e.g. spend {10, 20, 50} with RmbRefCount 5 clamps to
            // index 2 and costs 50. An empty array makes refreshing free of currency.
            if (shopConfig.spend.Length == 0) {
                return 0;
            }
            int refreshCount = ShopModel.Instance.ShopDic [m_currentShopType].RmbRefCount;

            if (shopConfig.spend.Length - 1 < refreshCount) {
                refreshCount = shopConfig.spend.Length - 1;
            }
            return shopConfig.spend [refreshCount];
        }
    }
    #endregion

    #region 获取道具时用的道具
    private ItemConfig GetCurrentRefreshOnceCostItem 
    {
        get {
            // May return null; RefreshInfo checks for that before counting the item.
            return BagManager.GetItemConfigByChildType (ItemChildType.market_refresh);
        }
    }
    #endregion
    #region 获取枚举处理
    private int GetAllRefreshCount(Def.ShopType type , VipConfig config)
    {
        // Shop types without their own VIP field fall back to 10 refreshes.
        int currRcount = 10;
        switch (type) {
        case Def.ShopType.CardSoul:
            currRcount = config.CardSoulShopRefreshCount;
            break;
        case Def.ShopType.HorseSoul:
            currRcount = config.HorseSoulShopRefreshCount;
            break;
        case Def.ShopType.FlareSoul:
            currRcount = config.FlareSoulShopRefreshCount;
            break;
        default:
            break;
        }
        return currRcount;
    }
    private int GetAllFreeRefreshCount(Def.ShopType type , VipConfig config)
    {
        // Same fallback of 10 for free refreshes on shop types without a VIP field.
        int currFreecount = 10;
        switch (type) {
        case Def.ShopType.CardSoul:
            currFreecount = config.CardSoulShopFreeRefreshCount;
            break;
        case Def.ShopType.HorseSoul:
            currFreecount = config.HorseSoulShopFreeRefreshCount;
            break;
        case Def.ShopType.FlareSoul:
            currFreecount = config.FlareSoulShopFreeRefreshCount;
            break;
        default:
            break;
        }
        return currFreecount;
    }
    #endregion

    protected override void OnDestroy ()
    {
        base.OnDestroy ();

        // Stops the countdown chain and the resource listener so neither calls back into this
        // destroyed window.
        TimerManager.RemoveTimer (CountDown);
        YKApplication.Instance.GlobalEvent.RemoveEvent (eName.OnResUpdate, OnResUpdate);

        // Records when the shop was closed, clears the soul shop check flag and dispatches
        // OnShopCheck so other listeners can re-evaluate.
        PlayerPrefsManager.Instance.SetShopOpenLastTime (TimeKit.GetNowUnixTime ());
        ShopModel.Instance.IsNeedCheckWithSoulShop = false;
        Main.Inst.GlobalEvent.DispatchEvent (eName.OnShopCheck);
    }
    //---------------------------------------------
    #region private attr
    private Transform m_Transform;
    private Text coinCount;
    private Text refreshText;
    private AorButton getResBtn;
    private Text getResText;
    private AorRawImage resIcon;
    private Transform refreshPanel;
    private AorButton refreshBtn;
    private Text tip1;
    private Text tip2;
    private Text tip3;

    Text m_txtRefreshItem;
    /// <summary>
    /// Defaults to CardSoul until InitView sets it from the first tab.
    /// </summary>
    private Def.ShopType m_currentShopType = Def.ShopType.CardSoul;

    #endregion

    #region shop item
    private List<Def.ShopType> showTypeList;
    private List<ItemPref> m_kItemPref = new List<ItemPref> ();
    private GameObject m_objItemPref;

    ParticleHideController m_kParticleHide;
    UIParticleScale m_kParticleScale;

    #endregion
    private GridLayoutGroup m_gridItemParent;

    //time
    private int m_remainRefreshTime = 0;
    private List<ShopGoodsData> canBuyList = new List<ShopGoodsData> ();

    private AorImage npcIcon;//npc头像
}
