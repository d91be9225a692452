/*
 * Builds a cross-battle resource panel with page tags. Tag 0 shows an "All" summary with one row
 * per resource type. Any other tag shows a scroll list of production buff goods from the
 * cross-battle mall, the player's resource buildings of the selected type, and map resource tiles.
 * The row template is loaded asynchronously in Initialization, and only that callback sets up the
 * tags, the refresh event and a one-second timer that keeps buff countdowns current. Row buttons
 * call back into the view, which uses the item or buys and uses it and then redraws. Rows read the
 * shared m_bSpeedUp flags, which ShowStuffUpIcon fills from active buff queue entries.
 */
using System.Collections.Generic;
using UnityEngine;

using System;
using System.Collections.Generic;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity;
using YoukiaUnity.Resource;
using UnityEngine.UI;
using YoukiaCore;
using FrameWork;
using YoukiaUnity.GUI.AorUI.effects;

/// <summary>
/// Rows and their helpers are cloned from a template that exists only after the load callback in
/// Initialization has run, so UpdateRes, UpdateAll and OnTimer have nothing to work on before then.
/// </summary>
public class CrossBattleResBuyUseView : GuiTreeController
{
    /// <summary>
    /// One row of the Res list whose GameObject is reused for three kinds of content: a shop buff
    /// good, an owned role resource building, or a map resource tile. The last Init, InitBuffData
    /// or InitMapRes call picks the kind, and Refresh checks the tile first, then the building,
    /// then the buff data.
    /// </summary>
    private class CrossBattleResUseBuyItem
    {
        GameObject m_objItem;
        CrossBattleResBuyUseView m_parent;

        ItemPref m_kIcon;
        Text m_txtName;
        Text m_txtNum;
        Text m_txtLimit;
        AorButton m_btnUse;
        AorButton m_btnBuyAndUse;
        Text m_txtCost;
        Transform buyLimit;

        GameObject m_objItemInfo;
        Text m_txtItemDesc;

        GameObject m_objBuffInfo;
        Text m_txtBuffTime;
        Text m_txtBuffDesc;

        /// <summary>
        /// Shop good set by InitBuffData; the parent reads its id, goodsId and Config when the
        /// buy-and-use button is pressed.
        /// </summary>
        public ShopGoodsData m_Data;
        MapBuildingConfig m_mapBuildingConfig;
        MapResourseConfig m_mapResourceConfig;
        public MapTileRoleResBuildingData m_mapRoleBuildingData;
        MapTileResourceData m_mapTileResourceData;
        public ShopGoodsConfig m_Config;
        ShopData m_ShopData;
        public ItemData itemdata;
        /// <summary>
        /// Buff granted by the item. The parent's OnTimer updates only rows where this is nonzero.
        /// </summary>
        public long m_nBuffId;

        public bool m_bIsProtectedItem;

        // Building
        GameObject m_root;
        GameObject m_rootResBuilding;
        AorText m_buildingLvTxt;
        AorText m_yieldTxt;
        public AorText m_increaseProductionBuffTxt;
        AorImage m_resIcon;
        AorRawImage m_resBuildingIcon;

        Text VectorPoint;
        AorButton PointBtn;
        AorButton SelectBtn;
        private int id;

        /// <summary>
        /// Last tile given to Init or InitMapRes. Both data types are assigned here, and PointClick
        /// uses its u and v to jump the map view to that tile.
        /// </summary>
        private MapTileData alldata;

        /// <summary>
        /// Child lookups use fixed paths under the row, so they must match the row prefab's layout.
        /// Button listeners are added once here, so reusing a row through the Init methods does not
        /// stack handlers.
        /// </summary>
        public CrossBattleResUseBuyItem(GameObject obj, CrossBattleResBuyUseView parent)
        {
            m_objItem = obj;
            m_parent = parent;

            m_root = GameUtils.GetChild(m_objItem, "root");
            m_kIcon = GameUtils.GetChild<ItemPref>(m_objItem, "ItemPref");
            m_kIcon.PrefType = ItemPref.ItemPrefType.prop;
            m_txtName = GameUtils.GetChild<Text>(m_objItem, "root/Txt_Name");
            m_txtLimit = GameUtils.GetChild<Text>(m_objItem, "root/Txt_Limit");
            m_txtNum = GameUtils.GetChild<Text>(m_objItem, "root/Btn_Use/Txt_Num");

            m_objItemInfo = GameUtils.GetChild(m_objItem, "root/Item");
            m_txtItemDesc = GameUtils.GetChild<Text>(m_objItemInfo, "Txt_Desc");
            m_objBuffInfo = GameUtils.GetChild(m_objItem, "root/Buff");
            m_txtBuffTime = GameUtils.GetChild<Text>(m_objBuffInfo, "Txt_Time");
            m_txtBuffDesc = GameUtils.GetChild<Text>(m_objBuffInfo, "Txt_Desc");

            m_txtCost = GameUtils.GetChild<Text>(m_objItem, "root/Btn_BuyAndUse/Cost");
            buyLimit = m_objItem.transform.Find("root/BuyLimit");

            m_btnUse = GameUtils.GetChild<AorButton>(m_objItem, "root/Btn_Use");
            m_btnUse.onClick.AddListener(OnBtnUseClick);
            m_btnBuyAndUse = GameUtils.GetChild<AorButton>(m_objItem, "root/Btn_BuyAndUse");
            m_btnBuyAndUse.onClick.AddListener(OnBtnBuyAndUseClick);

            // The cross-battle mall shop data is captured once per row and later used for buy
            // checks and limit counts.
            m_ShopData = ShopModel.Instance.ShopDic[Def.ShopType.CrossBattleMall];

            // Building
            m_rootResBuilding = GameUtils.GetChild(m_objItem, "rootResBuilding");
            m_buildingLvTxt = GameUtils.GetChild<AorText>(m_rootResBuilding, "BuildingLvTxt");
            m_yieldTxt = GameUtils.GetChild<AorText>(m_rootResBuilding, "YieldTxt");
            m_increaseProductionBuffTxt = GameUtils.GetChild<AorText>(m_rootResBuilding, "IncreaseProductionBuffTxt");
            // The production buff label text is set only here; Refresh and SpeedUpTextShow only
            // switch its visibility.
            m_increaseProductionBuffTxt.text = Lang.get("ResBuyUseView_22");
            m_resIcon = GameUtils.GetChild<AorImage>(m_yieldTxt.gameObject, "ResIcon", false);
            m_resBuildingIcon = GameUtils.GetChild<AorRawImage>(m_objItem, "ItemPref/ItemPref/icon");

            VectorPoint = m_rootResBuilding.transform.Find("coordinates/BG/coordinates").GetComponent<Text>();
            PointBtn = m_rootResBuilding.transform.Find("coordinates/BG").GetComponent<AorButton>();
            GameUtils.JustAddOneButtonEvent(PointBtn, PointClick);
        }

        public void Init(MapTileRoleResBuildingData data, int index)
        {
            m_mapRoleBuildingData = data;
            alldata = data;
            m_mapBuildingConfig = m_mapRoleBuildingData.Config;
            // The grid sorts alphabetically, so the name prefix sets the order: the "A_Title_1"
            // header first, then "B_" buff goods, then "D_" buildings, then "M_" map tiles.
            m_objItem.name = string.Format("D_{0}", index);
            Refresh();
        }

        public void InitBuffData(ShopGoodsData data, int index)
        {
            m_Data = data;
            m_objItem.name = string.Format("B_{0}", index);
            // A one-count ItemData is built from the good's goodsId so that the buff id and the
            // item config can be read from its baseData.
            itemdata = ItemData.GetNewItemData(data.Config.goodsId, null, 1);
            m_nBuffId = itemdata.baseData.buffId;
            Refresh();
        }

        public void InitMapRes(MapTileResourceData data, int index)
        {
            m_mapTileResourceData = data;
            alldata = data;
            m_objItem.name = string.Format("M_{0}", index);
            m_mapResourceConfig = m_mapTileResourceData.Config;
            Refresh();
        }

        void PointClick()
        {
            FunctionGuide.Instance.GuideMapView_Pos(alldata.u, alldata.v, null, MapJumpType.JustShowSelect);
        }

        /// <summary>
        /// The tile and building fields are set to null after they are drawn. Each Init or
        /// InitMapRes call is therefore rendered once, and a later Refresh on the same row goes on
        /// to the item checks.
        /// </summary>
        public void Refresh()
        {
            if (m_mapTileResourceData != null)
            {
                m_kIcon.SetData(m_mapTileResourceData, true, false);
                m_objItem.SetActive(true);
                m_kIcon.GetComponent<YoukiaUnity.GUI.AorUI.events.AorUIEventListener>().Click = false;
                m_root.gameObject.SetActive(false);
                m_rootResBuilding.SetActive(true);
                MapResourseConfig config = m_mapTileResourceData.Config;
                // The yield shown for a map tile is the second entry of the config's output array,
                // truncated to int.
                int output = (int)config.output[1];
 
                m_buildingLvTxt.text = Lang.get("ResBuyUseView_18", new object[] { m_mapResourceConfig.name, m_mapTileResourceData.Lv.ToString() });
                m_yieldTxt.text = Lang.get("ResBuyUseView_19", new object[] { output });
                // Both the tile branch and the building branch load the same forage resource icon.
                m_resIcon.LoadImage("Ui/Common_New/Common_New_RGB", "ResIcon_CB_Forage");
                m_increaseProductionBuffTxt.gameObject.SetActive(false);
                VectorPoint.text = m_mapTileResourceData.u + "," + m_mapTileResourceData.v;
                m_mapTileResourceData = null;
                return;
            }

            if (m_mapRoleBuildingData != null)
            {
                m_kIcon.SetData(m_mapRoleBuildingData, true, false);
                m_objItem.SetActive(true);
                m_kIcon.GetComponent<YoukiaUnity.GUI.AorUI.events.AorUIEventListener>().Click = false;
                m_root.gameObject.SetActive(false);
                m_rootResBuilding.SetActive(true);
                m_buildingLvTxt.text = Lang.get("ResBuyUseView_18", new object[] { m_mapBuildingConfig.name, m_mapRoleBuildingData.Lv.ToString() });
                // The building's yield is its ResOut attribute at its current level, adjusted by
                // AddAttrModel for the resource type taken from the config's effect.
                m_yieldTxt.text = Lang.get("ResBuyUseView_19", new object[] { AddAttrModel.Instance.GetFinalCollectRateAfterInfluence(m_mapBuildingConfig.GetAttrValue(m_mapRoleBuildingData.Lv, MapBuildingAttributeType.ResOut), (ResType)m_mapBuildingConfig.effect) });
                m_resIcon.LoadImage("Ui/Common_New/Common_New_RGB", "ResIcon_CB_Forage");
                // buff
                if (m_parent.m_bSpeedUp[0])
                {
                    m_increaseProductionBuffTxt.gameObject.SetActive(true);
                }
                VectorPoint.text = m_mapRoleBuildingData.u + "," + m_mapRoleBuildingData.v;
                m_mapRoleBuildingData = null;
                return;
            }
 
            // item buff
            if (m_Data == null && itemdata == null)
            {
                Hide();
                return;
            }

            ItemConfig itemData = itemdata.baseData;
            // Items that grant a buff show the buff panel, where OnTimer fills the countdown.
            // Other items show the plain description panel.
            if (m_nBuffId != 0)
            {
                m_objBuffInfo.SetActive(true);
                m_txtBuffDesc.text = itemData.desc;
                m_objItemInfo.SetActive(false);
            }
            else
            {
                m_objBuffInfo.SetActive(false);
                m_objItemInfo.SetActive(true);
                m_txtItemDesc.text = itemData.desc;
            }
            m_kIcon.SetData(itemData, true, false);

            m_objItem.SetActive(true);
            m_txtName.text = itemData.name;
            m_txtName.color = GameUtils.GetColorByQuality(itemData.quality);

            // If the player already owns the item, only the Use button shows. Otherwise the buy
            // path is taken when the row has a shop good, and the row is hidden when it does not.
            int uNum = BagManager.Inst.GetItemDataCountBySid(itemData.id);
            if (uNum > 0)
            {
                m_txtNum.text = Lang.get("Common_HasHad1", uNum);
                m_btnUse.gameObject.SetActive(true);
                m_btnBuyAndUse.gameObject.SetActive(false);
                buyLimit.gameObject.SetActive(false);
                m_txtLimit.text = "";
            }
            else
            {
                if (m_Data != null)
                {
                    m_Config = m_Data.Config;
                    m_txtNum.text = "";
                    m_btnUse.gameObject.SetActive(false);
                    // IsAbleToBuy decides whether the buy-and-use button or the buy limit marker
                    // is shown; exactly one of them is active.
                    bool bCanBuy = m_ShopData.IsAbleToBuy(m_Data.id, false, "");
                    m_btnBuyAndUse.gameObject.SetActive(bCanBuy);
                    buyLimit.gameObject.SetActive(!bCanBuy);
                    // The price shown is the cost of buying one unit, with purchases counted per
                    // day.
                    m_txtCost.text = ShopModel.Instance.ShopDic[Def.ShopType.CrossBattleMall].OnNeedToCost(m_Config.id, true, 1, ShopBoughtGoodsData.BuyTimesType.day).ToString();
                    if (m_Data.IsLimitBuy)
                    {
                        // Example: with a maximum of 5 and 2 left, the text reads "2/5" inside the
                        // Shop_TimeLimit string. With 0 left the text is cleared.
                        int maxCount = m_ShopData.MaxBuyCount(m_Data.id, 99);
                        int canBuyCount = m_ShopData.CanBuyCount(m_Data.id, 99);
                        if (canBuyCount > 0)
                        {
                            m_txtLimit.text = Lang.get("Shop_TimeLimit", string.Format("{0}/{1}", canBuyCount, maxCount));
                        }
                        else
                        {
                            m_txtLimit.text = "";
                        }
                    }
                    else
                    {
                        m_txtLimit.text = Lang.get("ShopMallItem_2");
                    }
                }
                else
                {
                    Hide();
                }
            }
        }

        /// <summary>
        /// A null entry means no active buff queue item matches this row's buff, so the countdown
        /// is hidden. Otherwise the remaining time is formatted with GetTimeDesc at precision 3.
        /// </summary>
        public void OnTimer(MSGQueueItemData data)
        {
            if (data == null)
            {
                if (m_txtBuffTime != null)
                {
                    m_txtBuffTime.gameObject.SetActive(false);
                }
            }
            else
            {
                m_txtBuffTime.gameObject.SetActive(true);
                m_txtBuffTime.text = Lang.get("InternalAffair_PersistTime", GameUtils.GetTimeDesc(data.LeftTime, 3));
            }
        }

        public void Hide()
        {
            m_objItem.SetActive(false);
        }

        void OnBtnUseClick()
        {
            m_parent.OnBtnUseClick(this);
        }

        void OnBtnBuyAndUseClick()
        {
            m_parent.OnBtnBuyAndUseClick(this);
        }
        void SpeedUpTextShow(params object[] args)
        {
            m_increaseProductionBuffTxt.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// One row of the All tab, showing stock, output, building count and capacity for a single
    /// resource type.
    /// </summary>
    private class ResAllItem
    {
        GameObject m_objItem;
        ItemPref m_kItem;
        Text m_txtName;
        Text m_txtResOut;
        Text m_txtNumAll;
        Text m_txtNumBuilding;
        Text m_txtNumAllCapacity;
        Text m_txtWarehouseCount;
        AorRawImage m_resIcon;
        GameObject m_objSpeedUp;

        private ItemConfig config;
        Text m_txtDes;
        MapBuildingConfig m_mapBuildingConfig;

        public ResAllItem(GameObject obj)
        {
            m_objItem = obj;
            m_kItem = GameUtils.GetChild<ItemPref>(m_objItem, "ItemPref");
            m_txtName = GameUtils.GetChild<Text>(m_objItem, "Txt_Name");
            m_txtResOut = GameUtils.GetChild<Text>(m_objItem, "Txt_Count");
            m_txtDes = GameUtils.GetChild<Text>(m_objItem, "Txt_Des");
            m_txtNumAll = GameUtils.GetChild<Text>(m_objItem, "Txt_Num_All");
            m_txtNumBuilding = GameUtils.GetChild<Text>(m_objItem, "Txt_Num_Building/Txt_Title_3");
            m_txtNumAllCapacity = GameUtils.GetChild<Text>(m_objItem, "Txt_Num_All_Capacity");
            m_txtWarehouseCount = GameUtils.GetChild<Text>(m_objItem, "Txt_Num_WareHorse");
            m_resIcon = GameUtils.GetChild<AorRawImage>(m_objItem, "ItemPref/ItemPref/icon");
            m_objSpeedUp = GameUtils.GetChild(m_objItem, "Img_SpeedUp");
        }

        /// <summary>
        /// Sums the counts of every entry from MapResCheckModel's TotalOutput as the warehouse
        /// total. The forage output adds this to the yield of the owned buildings. For example, a
        /// building output of 120 and warehouse entries of 30 and 20 show 170.
        /// </summary>
        public void UpdateData(ResType type, List<MapTileRoleResBuildingData> _list)
        {
            config = ConfigManager.Instance.GetConfigFromDic<ItemConfig>((long)type);
            m_kItem.SetData(config, true, false);
            m_txtName.text = config.name;
            m_txtDes.text = Lang.get("ResBuyUseView_31");
            var list = MapResCheckModel.Inst.TotalOutput();
            var totalWareHorse = 0;
            for (int i = 0; i < list.Count; i++)
            {
                totalWareHorse += list[i].count;
            }
            m_txtNumAll.text = Lang.get("ResBuyUseView_23", PlayerModel.Inst.GetCoinCount(type));
            

            if (type == ResType.Res_cb_forage)
            {
                if (_list.Count != 0)
                {
                    m_mapBuildingConfig = _list[0].Config;
                    // The first building's config picks the building sid passed to
                    // GetAllRoleBuildingResPut through SumYieldBuildingSid.
                    m_txtResOut.text = Lang.get("ResBuyUseView_16", MapRoleBuildingModel.Inst.GetAllRoleBuildingResPut((int)SumYieldBuildingSid(m_mapBuildingConfig)) + totalWareHorse);
                }
                else
                {
                    m_txtResOut.text = Lang.get("ResBuyUseView_16", totalWareHorse);
                }
                m_txtName.text = config.name + Lang.get("ResBuyUseView_30");
                m_txtDes.gameObject.SetActive(false);
                m_txtNumBuilding.gameObject.SetActive(true);
                // The building count includes the map resource tiles the player holds
                // (HaveRes2Count), not just the role buildings in the list.
                m_txtNumBuilding.text = Lang.get("ResBuyUseView_25", _list.Count + MapResCheckModel.Inst.HaveRes2Count);
                m_txtNumAllCapacity.gameObject.SetActive(false);
            }
            if (type == ResType.Res_cb_mineral)
            {
                // Mineral capacity is looked up with the fixed effect value 90013, the same value
                // SumYieldBuildingSid accepts.
                m_txtNumAllCapacity.text = Lang.get("ResBuyUseView_24", MapRoleBuildingModel.Inst.GetAllMaxCapacity(90013));
                m_txtNumBuilding.gameObject.SetActive(true);
            }
        }
        public void ShowSpeedUp(bool bShow)
        {
            m_objSpeedUp.SetActive(bShow);
        }
        
        /// <summary>
        /// Returns the config id when the effect is 90011 or 90013, and 0L for any other effect.
        /// </summary>
        public long SumYieldBuildingSid(MapBuildingConfig mapBuildingConfig)
        {
            if (mapBuildingConfig.effect == 90011)
            {
                return mapBuildingConfig.id;
            }
            if (mapBuildingConfig.effect == 90013)
            {
                return mapBuildingConfig.id;
            }
            return 0L;
        }
    }


    /// <summary>
    /// Inactive template row parented under the grid; every Res row is cloned from it with
    /// addChild.
    /// </summary>
    GameObject m_objItemTemp;

    GameObject m_objTitle_1;
    List<CrossBattleResUseBuyItem> m_dataList = new List<CrossBattleResUseBuyItem>();

    GameObject m_objRes;
    UnityEngine.UI.ScrollRect mScrollRect;
    AorButton m_btnClose;
    PageTagManager m_kPageTagManager;
    RichGrid m_kRichGrid;

    GameObject m_objAll;
    GameObject m_objAllItem;
    GameObject m_objAllItemParent;
    List<ResAllItem> m_kAllItemList = new List<ResAllItem>();
    GameObject m_noResBuildingBg;

    /// <summary>
    /// Tab indexes are shared with the page tag manager, where 0 is the All tab.
    /// </summary>
    int m_nHideTypeIndex = 0;
    List<ResType> m_nHideType = new List<ResType>() { ResType.Res_cb_forage, ResType.Res_cb_mineral };
    /// <summary>
    /// Subtracts 1 because tab 0 is All, so tab 1 maps to entry 0 of the list.
    /// </summary>
    ResType m_nNowHideType { get { return m_nHideType[m_nHideTypeIndex - 1]; } }

    int m_nShowTypeIndex = 0;

    List<MapBuildingEffectType> m_nShowType = new List<MapBuildingEffectType>() { MapBuildingEffectType.RoleRes_A};
    /// <summary>
    /// With tab 1 this yields RoleRes_A. At tab 0 the index would be -1, which is why only
    /// UpdateRes, reached for tabs other than 0, reads it.
    /// </summary>
    MapBuildingEffectType m_nNowShowType { get { return m_nShowType[m_nShowTypeIndex - 1]; } }

    /// <summary>
    /// Speed-up flags indexed by the position of a matching buff good. Res rows read entry 0, and
    /// All rows read the entry matching their own position.
    /// </summary>
    List<bool> m_bSpeedUp = new List<bool>() { false, false, false, false };

    /// <summary>
    /// Speed-up marker objects on the page tags, keyed by the numbers assigned in the load
    /// callback.
    /// </summary>
    Dictionary<int, GameObject> m_stuffIcon = new Dictionary<int, GameObject>();


    public override void OnAwake()
    {
        base.OnAwake();
        // On devices that need adapting, the main panels and buttons are re-pivoted through
        // CommonModel.
        if ( CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Background").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("closeBtn").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("LeftPageTagPref").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Btn_Help").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("All").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Res").GetComponent<RectTransform>());
        }
    }

    protected override void Initialization()
    {
        base.Initialization();
        m_kRichGrid = GameUtils.GetChild<RichGrid>(gameObject, "Res/Scroll/VisableView/Grid");
        m_kRichGrid.sorting = RichGrid.Sorting.Alphabetic;
        m_objTitle_1 = GameUtils.GetChild(gameObject, "Res/Scroll/VisableView/Grid/A_Title_1");
        m_btnClose = GameUtils.GetChild<AorButton>(gameObject, "closeBtn");
        m_kPageTagManager = GameUtils.GetChild<PageTagManager>(gameObject, "LeftPageTagPref");
        m_objRes = GameUtils.GetChild(gameObject, "Res");
        mScrollRect = GameUtils.GetChild<UnityEngine.UI.ScrollRect>(m_objRes, "Scroll");
        m_btnClose.onClick.AddListener(CloseView);
        // Closing both closes the window and dispatches OnResBuyUsePanelClose, so other listeners
        // learn the panel is gone.
        m_btnClose.onClick.AddListener(() => { Main.Inst.GlobalEvent.DispatchEvent(eNameUI.OnResBuyUsePanelClose); });

        m_objAll = GameUtils.GetChild(gameObject, "All");
        m_objAllItemParent = GameUtils.GetChild(m_objAll, "Scroll/VisableView/Grid");
        m_objAllItem = GameUtils.GetChild(m_objAllItemParent, "Item");
        m_noResBuildingBg = GameUtils.GetChild(gameObject, "NoResBuildingBG");

        int index = 0;
        object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.CrossBattleResBuyUseView);

        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/CrossBattleResBuyUseView/CrossBattleResBuyUseView_Item", (obj) =>
        {
            if (obj == null)
                return;
            // Unity's overloaded equality makes a destroyed view compare equal to null. When the
            // view has closed before the load finishes, the loaded object is destroyed instead of
            // being attached.
            if (this == null)
            {
                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }
            FResourceRefKeeper keeper = (obj as FResourceRefKeeper);
            keeper.transform.SetParent(m_kRichGrid.transform, false);
            m_objItemTemp = keeper.gameObject;
            m_objItemTemp.SetActive(false);
            m_kPageTagManager.needInitCallBack = true;
            // The tag manager is built with start index 0 and OnTagChange as the change callback.
            // Tag names and icons come from tagNameList and tagIconList, and the same icon list is
            // passed twice.
            m_kPageTagManager.InitData(tagNameList(), tagIconList(), tagIconList(), OnTagChange, null, new Vector2 (0, -100), index, false, "Ui/Common_New/Common_New_RGB");

            // Assigns keys in reverse child order over all but the last child. With one show type
            // and three children, child 0 gets key 1 and child 1 gets key 0, matching the keys
            // ShowStuffUpIcon reads.
            int j = m_nShowType.Count;
            for (int i = 0; i < m_kPageTagManager.transform.childCount - 1; i++)
            {
                GameObject stuffup = m_kPageTagManager.transform.GetChild(i).Find("StuffUp").gameObject;
                m_stuffIcon.Add(j, stuffup);
                j--;
            }

            ShowStuffUpIcon();
            // The refresh event and the one-second timer are registered only after the load
            // succeeds, and OnDestroy removes them.
            YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.ResBuyUse_Refresh, OnUpdateView);
            TimerManager.AddTimer(1f, OnTimer);
        });
    }
    /// <summary>
    /// Shows the Res panel and fills the scroll list for the current tag, reusing rows and hiding
    /// any extras.
    /// </summary>
    void UpdateRes()
    {
        m_objAll.SetActive(false);
        m_objRes.SetActive(true);

        List<ShopGoodsData> goodslist = ShopModel.Instance.GetGoodsList(Def.ShopType.CrossBattleMall, ShopGoodsType.Buff);
        List<ShopGoodsData> prolist = new List<ShopGoodsData>();


        // Keeps only goods whose item has childType 100 and whose first useResult entry is the
        // text "90011"; these become the buff rows.
        for (int i = 0; i < goodslist.Count; i++)
        {
            ItemConfig config = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(goodslist[i].Config.goodsId);
            if (100 == config.childType)
            {
                if (config.useResult[0].Length > 0)
                {
                    if (config.useResult[0][0] == 90011.ToString())
                    {
                        prolist.Add(goodslist[i]);
                        continue;
                    }
                }
            }
        }

        m_objTitle_1.SetActive(prolist.Count > 0);        
        List<MapTileRoleResBuildingData> buildinglist = GetBuildingListWithResType(m_nNowShowType);
        List<MapTileResourceData> mapresourslist = MapResCheckModel.Inst.HaveRes2List;

        if (buildinglist.Count != 0 || mapresourslist.Count != 0)
        {
            // Buildings and map tiles are each sorted by level, highest first.
            buildinglist.Sort(delegate (MapTileRoleResBuildingData _data1, MapTileRoleResBuildingData _data2)
            {
                return _data2.Lv - _data1.Lv;
            });
            mapresourslist.Sort(delegate (MapTileResourceData _data1, MapTileResourceData _data2)
            {

                return _data2.Lv - _data1.Lv;
            });

            // The row index is split into ranges: buff goods first, then buildings, then map
            // tiles. For example, with 1 good, 2 buildings and 3 tiles, row 0 is the good, rows 1
            // and 2 are buildings, and rows 3 to 5 are tiles.
            for (int i = 0; i < buildinglist.Count + prolist.Count + mapresourslist.Count; i++)
            {
                // A row is created only when the list is shorter than the index; existing rows are
                // reused in place.
                if (m_dataList.Count <= i)
                {
                    GameObject obj = GameUtils.addChild(m_objItemTemp, m_kRichGrid.transform);
                    CrossBattleResUseBuyItem temp = new CrossBattleResUseBuyItem(obj, this);
                    m_dataList.Add(temp);
                }

                if (i < prolist.Count)
                {
                    m_dataList[i].InitBuffData(prolist[i], i);
                    continue;
                }

                if (i >= prolist.Count && i < prolist.Count + buildinglist.Count && buildinglist.Count != 0)
                {
                    m_dataList[i].Init(buildinglist[i - prolist.Count], i);
                    continue;
                }

                if (i >= prolist.Count + buildinglist.Count && m_dataList.Count != 0)
                {
                    m_dataList[i].InitMapRes(mapresourslist[i - prolist.Count - buildinglist.Count], i);
                    continue;
                }
            }

            for (int i = buildinglist.Count + prolist.Count + mapresourslist.Count; i < m_dataList.Count; i++)
            {
                m_dataList[i].Hide();
            }

            m_kRichGrid.repositionNow = true;
            // Scrolls back to the top whenever the list is rebuilt.
            mScrollRect.verticalNormalizedPosition = 1f;
            m_noResBuildingBg.SetActive(false);
            // Fills buff countdowns at once instead of waiting up to a second for the next tick.
            OnTimer();
        }
        else
        {
            for (int i = 0; i < prolist.Count; i++)
            {
                if (m_dataList.Count <= i)
                {
                    GameObject obj = GameUtils.addChild(m_objItemTemp, m_kRichGrid.transform);
                    CrossBattleResUseBuyItem temp = new CrossBattleResUseBuyItem(obj, this);
                    m_dataList.Add(temp);
                }

                if (i < prolist.Count)
                {
                    m_dataList[i].InitBuffData(prolist[i], i);
                    continue;
                }
            }
            for (int i = prolist.Count; i < m_dataList.Count; i++)
            {
                m_dataList[i].Hide();
            }
            m_kRichGrid.repositionNow = true;
            mScrollRect.verticalNormalizedPosition = 1f;
            m_noResBuildingBg.SetActive(true);
            OnTimer();
        }
    }

    /// <summary>
    /// Shows the All panel with one summary row per entry in m_nHideType, creating each row lazily
    /// from the All item template.
    /// </summary>
    void UpdateAll()
    {
        m_objAll.SetActive(true);
        m_objRes.SetActive(false);

        List<MapTileRoleResBuildingData> buildinglist = new List<MapTileRoleResBuildingData>();

        for (int i = 0; i < m_nHideType.Count; i++)
        {
            if (m_kAllItemList.Count <= i)
            {
                GameObject obj = GameUtils.addChild(m_objAllItem, m_objAllItemParent.transform);
                ResAllItem resallitem = new ResAllItem(obj);
                m_kAllItemList.Add(resallitem);
            }

            buildinglist = CalculateUpdateAllData(m_nHideType[i]);

            m_kAllItemList[i].UpdateData(m_nHideType[i], buildinglist);
            m_noResBuildingBg.SetActive(false);
        }
    }

    /// <summary>
    /// Collects the buff goods whose first useResult entry equals each show type's integer value.
    /// For the good at position i, it looks for an active buff queue entry with that item's buff
    /// id, then sets marker key i and flag i-1 from whether an entry was found. Marker key 0 is
    /// always hidden, and each All row receives the flag at its own position.
    /// </summary>
    void ShowStuffUpIcon()
    {
        List<ShopGoodsData> goodslist = ShopModel.Instance.GetGoodsList(Def.ShopType.CrossBattleMall, ShopGoodsType.Buff);
        List<ShopGoodsData> prolist = new List<ShopGoodsData>();
        for (int j = 0; j < m_nShowType.Count; j++)
        {
            int restypes = (int)m_nShowType[j];

            for (int i = 0; i < goodslist.Count; i++)
            {
                ItemConfig config = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(goodslist[i].Config.goodsId);
                if (100 == config.childType)
                {
                    if (config.useResult[0].Length > 0)
                    {
                        if (config.useResult[0][0] == restypes.ToString())
                        {
                            prolist.Add(goodslist[i]);
                            continue;
                        }
                    }
                }
            }
        }

        List<MSGQueueItemData> buffList = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Buff);
        for (int i = 1; i <= prolist.Count; i++)
        {
            ItemData config = ItemData.GetNewItemData(prolist[i - 1].Config.goodsId, null, 1);
            long id = config.baseData.buffId;
            MSGQueueItemData item = GetItemByBuffId(id, buffList);
            if (item == null)
            {
                m_stuffIcon[i].SetActive(false);
                m_bSpeedUp[i - 1] = false;
            }
            else
            {
                m_stuffIcon[i].SetActive(true);
                m_bSpeedUp[i - 1] = true;
            }
        }
        m_stuffIcon[0].SetActive(false);
        for (int i = 0; i < m_kAllItemList.Count; i++)
        {
            m_kAllItemList[i].ShowSpeedUp(m_bSpeedUp[i]);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        TimerManager.RemoveTimer(OnTimer);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.ResBuyUse_Refresh, OnUpdateView);
    }

    /// <summary>
    /// Forage maps to RoleRes_A buildings and mineral to RoleRes_C; any other type returns an empty
    /// list.
    /// </summary>
    List<MapTileRoleResBuildingData> CalculateUpdateAllData(ResType resType)
    {
        List<MapTileRoleResBuildingData> _list = new List<MapTileRoleResBuildingData>();
        if (resType == ResType.Res_cb_forage)
        {

            _list = GetBuildingListWithResType(MapBuildingEffectType.RoleRes_A);
        }
        else if (resType == ResType.Res_cb_mineral)
        {
            _list = GetBuildingListWithResType(MapBuildingEffectType.RoleRes_C);
        }
        return _list;
    }

    /// <summary>
    /// Copies the personal building list and then removes non-matching entries from the end
    /// backwards, so RemoveAt does not skip elements. The parameter shadows the m_nNowShowType
    /// property.
    /// </summary>
    List<MapTileRoleResBuildingData> GetBuildingListWithResType(MapBuildingEffectType m_nNowShowType)
    {
        List<MapTileRoleResBuildingData> buildinglist = new List<MapTileRoleResBuildingData>(MapBuildingModel.Inst.GetPersonal_listdata1);
        for (int i = buildinglist.Count - 1; i >= 0; i--)
        {
            if (buildinglist[i].BuildingType != m_nNowShowType)
            {
                buildinglist.RemoveAt(i);
            }
        }
        return buildinglist;
    }

    /// <summary>
    /// Runs every second and on demand. It rescans the buff queue and passes each row with a
    /// nonzero buff id either its entry or null.
    /// </summary>
    void OnTimer()
    {
        List<MSGQueueItemData> buffList = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Buff);
        for (int i = 0; i < m_dataList.Count; i++)
        {
            if (0 != m_dataList[i].m_nBuffId)
            {
                MSGQueueItemData item = GetItemByBuffId(m_dataList[i].m_nBuffId, buffList);
                m_dataList[i].OnTimer(item);
            }
        }
    }

    void OnTagChange(int index, GameObject oldobj, GameObject newobj)
    {

        // Both indexes follow the tag, so UpdateView and the index properties stay in step.
        m_nShowTypeIndex = index;
        m_nHideTypeIndex = index;
        UpdateView();
    }

    void OnUpdateView(object[] param)
    {
        int index = 0;
        if (param != null && param.Length > 0)
        {
            // The event's first parameter is a building effect type; IndexOf plus 1 turns it into
            // a tag index. For example, RoleRes_A gives 1, and a type not in the list gives -1 + 1
            // = 0, the All tab.
            index = m_nShowType.IndexOf((MapBuildingEffectType)param[0]) + 1;
        }
        if (index < 0)
            index = 0;
        m_kPageTagManager.TagClick(index);
        ShowStuffUpIcon();
    }

    /// <summary>
    /// Tag 0 rebuilds the All summary; any other tag rebuilds the Res list.
    /// </summary>
    void UpdateView()
    {
        if (m_nShowTypeIndex != 0)
        {
            UpdateRes();
            return;
        }
        else
        {
            UpdateAll();
        }
    }

    /// <summary>
    /// Linear search of the buff queue by SID; returns null when no entry matches.
    /// </summary>
    MSGQueueItemData GetItemByBuffId(long buffId, List<MSGQueueItemData> dataList)
    {
        for (int i = 0; i < dataList.Count; i++)
        {
            if (dataList[i].SID == buffId)
            {
                return dataList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// The first tag uses ResBuyUseView_13, and each show type i uses ResBuyUseView_(26 + i), so
    /// one show type gives 13 and 26.
    /// </summary>
    List<string> tagNameList()
    {
        List<string> tags = new List<string>();
        tags.Add(Lang.get("ResBuyUseView_13"));
        for (int i = 0; i < m_nShowType.Count; i++)
        {
            tags.Add(Lang.get("ResBuyUseView_" + (26 + i)));
        }
        return tags;
    }

    /// <summary>
    /// The first tag has no icon. Each later icon comes from m_nHideType at the same position, so
    /// the two lists are paired by position.
    /// </summary>
    List<string> tagIconList()
    {
        List<string> tagIcon = new List<string>();
        tagIcon.Add("");
        for (int i = 0; i < m_nShowType.Count; i++)
        {
            tagIcon.Add(GameUtils.GetResSpriteNameByType_2(m_nHideType[i]));
        }
        return tagIcon;
    }

    /// <summary>
    /// Checks that Res_Rmb covers the first price entry and lets the check show its tip when it
    /// does not. After the server reply it plays sound 29, records one purchase in the mall data,
    /// then refreshes markers, the list and countdowns in that order.
    /// </summary>
    void OnBtnBuyAndUseClick(CrossBattleResUseBuyItem child)
    {
        if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, child.m_Config.price[0], true, ""))
        {
            return;
        }            
        SendBuyAndUseProp(child.m_Data.id, child.m_Data.goodsId, () =>
        {
            GameAudioManager.Inst.PlaySoundWithConfigID(29);
            ShopData data = ShopModel.Instance.ShopDic[Def.ShopType.CrossBattleMall];
            data.Buy(child.m_Data.id, 1);
            ShowStuffUpIcon();
            UpdateRes();
            OnTimer();
        });
    }

    /// <summary>
    /// Buys and uses a single unit. On the reply it deducts the one-unit daily cost from local
    /// Res_Rmb, shows the use result tip and then runs the callback when one was given.
    /// </summary>
    void SendBuyAndUseProp(long shopSid, long itemId, CallBack callBack)
    {
        PropUseManager.Inst.BuyAndUseProp(Def.ShopType.CrossBattleMall, shopSid, itemId, 1, delegate (ErlArray arr)
        {
            ShopGoodsConfig config = ConfigManager.Instance.GetConfigFromDic<ShopGoodsConfig>(shopSid);
            PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, ShopModel.Instance.ShopDic[Def.ShopType.CrossBattleMall].OnNeedToCost(shopSid, true, 1, ShopBoughtGoodsData.BuyTimesType.day));
            PropUseManager.Inst.ShowUsePropTip(arr, ItemData.GetNewItemData(config.goodsId, null, 1), 1);

            if (callBack != null)
            {
                callBack();
            }
        });
    }

    void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.CrossBattleResBuyUseView);
    }

    /// <summary>
    /// Uses one owned unit. If some remain, only this row and the countdowns are redrawn; if none
    /// remain, the whole view is rebuilt so the row can switch to its buy state or hide. A success
    /// float and a marker refresh follow either way.
    /// </summary>
    void OnBtnUseClick(CrossBattleResUseBuyItem child)
    {
        PropUseManager.Inst.UseProp(child.itemdata.sid, 1, () =>
        {
            int count = BagManager.Inst.GetItemDataCountBySid(child.itemdata.sid);
            if (count > 0)
            {
                child.Refresh();
                OnTimer();
            }
            else
            {
                UpdateView();
            }
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_UseSucceed"), 0.5f, 0, false);
            ShowStuffUpIcon();

        }, false);
    }
}
