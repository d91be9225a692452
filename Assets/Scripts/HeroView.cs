/*
 * Drives a two-tab roster screen: one tab lists the player's heroes, the other lists hero pieces
 * built from bag items, and both share one panel with two scroll lists, of which only the current
 * tab's is active. RefreshView reads the tab's saved sort and filter settings from UISortModel and
 * hands them to ShowRole or ShowPiece, which sort the data and restart the matching scroll list;
 * that list then calls RefreshItem for each row it shows. m_RightBtnType decides which tab each
 * refresh, sort label and row callback serves, and m_lastSortOrder lets refreshes without the
 * force flag skip rebuilding when the order is unchanged. Global events for bag, role and window
 * changes trigger refreshes, and every subscription and the LevelView lock are set in
 * Initialization and released in OnDestroy.
 */
using UnityEngine;
using YoukiaUnity.App;
using System.Collections.Generic;
using System;
using Commons;
using YoukiaUnity.GUI;
using YoukiaCore;
using YoukiaCore.Platform;
using UnityEngine.UI;
using YoukiaGame;
using YoukiaGame.Network;
using YoukiaGame.DataSystem;
using YoukiaGame.DataSystem.Config;
using YoukiaGame.Huodong;
using Youkia;

public class HeroView : GuiTreeController
{ 
    private AorButton m_btnClose;
    //排序动态文字相关
    private PageTagManager m_PageTagManager;
    RoleSortOrder m_currentSortOrder = RoleSortOrder.end;
    /// <summary>
    /// Order used by the last rebuilt list; OnTagChange resets it to RoleSortOrder.end so the first
    /// refresh after a tab switch is not skipped by the unchanged-order check.
    /// </summary>
    RoleSortOrder m_lastSortOrder = RoleSortOrder.end;
    private GameObject m_ListPanelForHero;
    private Text m_ownCount;
    /// <summary>
    /// Selected tab, 武将 for heroes and 武将碎片 for hero pieces; the refresh, sort and row methods
    /// branch on this, while DeleteRole branches on m_currentIndex instead.
    /// </summary>
    private ItemType m_RightBtnType = ItemType.武将;
    private List<ItemPref> m_list = new List<ItemPref>();
    /// <summary>
    /// One red-point marker per tab in tab order, so index i matches the tab index OnTagChange
    /// receives.
    /// </summary>
    private List<RedPointPref> m_kRedPointPref = new List<RedPointPref>();

    private int m_currentIndex = 0;
    private MyScrollList m_MyScrollList;
    private MyScrollList m_MyScrollList1;
    /// <summary>
    /// Rows behind the hero and piece lists; RefreshItem indexes into whichever one the current tab
    /// uses, so each must match the count given to its scroll list.
    /// </summary>
    List<RoleData> m_nowRoleDataList;
    List<HeroPieceData> nowPieceDataList;
    /// <summary>
    /// Guide flags read by ShowRole to pick a sort hint; when both are set the star guide wins.
    /// </summary>
    public static bool IsGuideHeroRiseStar = false;
    public static bool IsGuideHeroRiseStage = false;

    //排序相关
    private AorButton m_btnSort;
    private Text m_txtSortDesc;
    private UISortData m_nSortData;
    /// <summary>
    /// Sort popup labels: heroes offer level, quality and soldier type, pieces only quality and
    /// soldier type, which is why piece sort indices are shifted by one.
    /// </summary>
    List<string> sortDesc_1 = new List<string>();
    List<string> sortDesc_2 = new List<string>();
    /// <summary>
    /// Filter labels for the hero and piece popups; selectAllDesc labels the show-all option shared
    /// by both.
    /// </summary>
    List<string> selectDesc_1 = new List<string>();
    List<string> selectDesc_2 = new List<string>();
    string selectAllDesc;

    int m_nowCount = 0;

    #region 初始化

    /// <summary>
    /// When the screen needs adapting, each of the six named top-level children gets its pivot
    /// adjusted through SetFakeCenterPiovot.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();

        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Background").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("RightPageTagPref").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("OutLine").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("ListPanelForHero").GetComponent<RectTransform>());
                CommonModel.Inst.SetFakeCenterPiovot(transform.Find("OwnCount").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Btn_Sort").GetComponent<RectTransform>());
        }
    }

    protected override void Initialization()
    {
        base.Initialization();

        // Set here and cleared in OnDestroy, so the lock lasts as long as this screen exists.
        LevelView.m_lock = true;

        // Role additions and deletions both go to DeleteRole; each subscription below has a
        // matching RemoveEvent in OnDestroy.
        YKApplication.Instance.GlobalEvent.AddEvent(eName.AddRole, DeleteRole);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.DeleteRole, DeleteRole);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.OnPropUpdate, OnReceiveRoleUpdate);
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.HeroWindow_Close, OnReceiveHeroWindowClose);
        Main.Inst.GlobalEvent.AddEvent(GameEvent.UIOpened, OnUIOpened);
        Main.Inst.GlobalEvent.AddEvent(GameEvent.UIClosed, OnUIClosed);
        Main.Inst.GlobalEvent.AddEvent(eName.OnBagItemAdd, RefreshNowListAllItem);
        Main.Inst.GlobalEvent.AddEvent(eName.OnBagItemDel, RefreshNowListAllItem);
        // Fetched before WidgetInit because WidgetInit ends with RefreshView, which writes this
        // text.
        m_ownCount = transform.Find("OwnCount").GetComponent<Text>();

        WidgetInit();
    }

    /// <summary>
    /// Bag add and delete handler: forces a rebuild of whichever tab is showing, since an item
    /// change can alter either list; any other tab type does nothing.
    /// </summary>
    public void RefreshNowListAllItem(params object[] objs)
    {
        if (m_RightBtnType == ItemType.武将)
        {
            RefreshView(true);
        }
        else if (m_RightBtnType == ItemType.武将碎片)
        {
            RefreshView(true);
        }
    }

    private void WidgetInit()
    {
        m_btnClose = GameUtils.GetChild<AorButton>(transform, "closeBtn", true);
        m_btnClose.onClick.AddListener(CloseView);

        // In a cross-server battle only the hero tab label is passed, while both icon lists still
        // hold two entries.
        List<string> tagDesc1 = new List<string>();
        if (CrossBattleModel.Inst.IsInServer)
        {
            tagDesc1.Add(Lang.get("BagScreenName_9"));
        }
        else
        {
            tagDesc1.Add(Lang.get("BagScreenName_9"));
            tagDesc1.Add(Lang.get("BagScreenName_10"));
        }
        List<string> tagNorIcons = new List<string>()
        {
            GameUtils.GetTagIconName(TagIconType.Hero, TagState.UnSelect),
            GameUtils.GetTagIconName(TagIconType.Sense, TagState.UnSelect)
        };
        List<string> tagSelIcons = new List<string>()
        {
            GameUtils.GetTagIconName(TagIconType.Hero, TagState.Select),
            GameUtils.GetTagIconName(TagIconType.Sense, TagState.Select)
        };
        m_PageTagManager = GameUtils.GetChild<PageTagManager>(transform, "RightPageTagPref", true);
        m_PageTagManager.IconAtlasMatPath = "Ui/TagIcon/TagIcon4";
        // OnTagChange is registered here as the tab-switch callback.
        m_PageTagManager.InitData(tagDesc1, tagNorIcons, tagSelIcons, OnTagChange,
           null, new Vector2(0, -100.0f), 0, false, "Ui/TagIcon/TagIcon2_RGB");
        List<GameObject> tagObjs = m_PageTagManager.GetTagObjects();
        for (int i = 0; i < tagObjs.Count; ++i)
        {
            RedPointPref refreshRp = GameUtils.GetChild<RedPointPref>(tagObjs[i], "RedPointPref", true);
            if (i == 0)
            {
                refreshRp.Init(RedPointType.Hero_All);
                // The hero tab starts selected, so its red point starts hidden, matching what
                // OnTagChange does for the selected tab.
                refreshRp.Hide();
            }
            if (i == 1)
            {
                refreshRp.Init(RedPointType.Item_HeroPart_All);
            }
            m_kRedPointPref.Add(refreshRp);
        }

        m_ListPanelForHero = transform.Find("ListPanelForHero").gameObject;
        m_ListPanelForHero.SetActive(true);
        m_MyScrollList = m_ListPanelForHero.transform.Find("ScrollList").GetComponent<MyScrollList>();
        m_MyScrollList1 = m_ListPanelForHero.transform.Find("ScrollList1").GetComponent<MyScrollList>();
        // Both lists start active; ShowRole and ShowPiece each turn off the list their tab does
        // not use.
        m_MyScrollList.gameObject.SetActive(true);
        m_MyScrollList1.gameObject.SetActive(true);

        sortDesc_1.Add(Lang.get("RoleSortOrder_Lv"));
        sortDesc_1.Add(Lang.get("RoleSortOrder_Quality"));
        sortDesc_1.Add(Lang.get("RoleSortOrder_SoldierType"));

        sortDesc_2.Add(Lang.get("RoleSortOrder_Quality"));
        sortDesc_2.Add(Lang.get("RoleSortOrder_SoldierType"));

        selectAllDesc = Lang.get("RoleExcludeOrder_All");
        selectDesc_1.Add(Lang.get("RoleExcludeOrder_InFormation"));
        selectDesc_1.Add(Lang.get("RoleExcludeOrder_Assgined"));
        selectDesc_1.Add(Lang.get("RoleExcludeOrder_Dispatch"));

        selectDesc_2.Add(Lang.get("RoleExcludeOrder_InFormation_1"));
        selectDesc_2.Add(Lang.get("RoleExcludeOrder_Assgined_1"));
        selectDesc_2.Add(Lang.get("RoleExcludeOrder_Dispatch_1"));

        m_btnSort = transform.Find("Btn_Sort").GetComponent<AorButton>();
        m_btnSort.onClick.AddListener(OnBtnSortClick);
        m_txtSortDesc = m_btnSort.transform.Find("Text").GetComponent<Text>();
        // The label is set before RefreshView so the button text and the list come from the same
        // saved sort data.
        UpdateSortDesc();

        RefreshView();
    }
    /// <summary>
    /// Sets the sort button text by turning the current tab's sort order name into the key
    /// RoleSortOrder_&lt;name&gt; and looking it up in Lang.
    /// </summary>
    private void UpdateSortDesc()
    {
        if (m_RightBtnType == ItemType.武将)
        {
            m_nSortData = UISortModel.Instance.GetUISortData(UISortType.HeroView);
            m_currentSortOrder = (RoleSortOrder)m_nSortData.m_nSortIndex;
            string currentSortDesc = string.Format("RoleSortOrder_{0}", m_currentSortOrder.ToString());
            m_txtSortDesc.text = Lang.get(currentSortDesc);
        }
        else if (m_RightBtnType == ItemType.武将碎片)
        {
            m_nSortData = UISortModel.Instance.GetUISortData(UISortType.HeroPiece);
            // Example: piece index 0, quality in sortDesc_2, becomes RoleSortOrder 1, the same
            // value the hero tab gets from index 1, which sortDesc_1 also labels quality.
            m_currentSortOrder = (RoleSortOrder)(m_nSortData.m_nSortIndex + 1); //让碎片的排序默认是品质 2 所以武将模块是品质 1
            string currentSortDesc = string.Format("RoleSortOrder_{0}", m_currentSortOrder.ToString());
            m_txtSortDesc.text = Lang.get(currentSortDesc);
        }
    }
    /// <summary>
    /// Opens the shared sort popup with the current tab's sort type and labels; on confirm the
    /// label is updated and the list rebuilt with force, so a change to filters alone is not
    /// skipped by the order check.
    /// </summary>
    private void OnBtnSortClick()
    {
        if (m_RightBtnType == ItemType.武将)
        {
            UISortModel.Instance.OpenSortView(UISortType.HeroView, sortDesc_1, selectAllDesc, selectDesc_1, (UISortData data) =>
            {
                UpdateSortDesc();
                RefreshView(true);
            });
        }
        else if (m_RightBtnType == ItemType.武将碎片)
        {
            UISortModel.Instance.OpenSortView(UISortType.HeroPiece, sortDesc_2, selectAllDesc, selectDesc_2, (UISortData data) =>
            {
                UpdateSortDesc();
                RefreshView(true);
            });
        }
    }
    #endregion

    void OnReceiveHeroWindowClose(params object[] objs)
    {
        //只需要刷新页面就行了
        RefreshView();
    }
    /// <summary>
    /// The window name is the second argument; when the hero detail window closes, this forces the
    /// rebuild that DeleteRole holds back while that window is open.
    /// </summary>
    void OnUIClosed(params object[] args)
    {
        string uiName = args[1] as string;
        if (uiName.Equals(Def.eWindowType.HeroWindow.ToString()))
        {
            RefreshView(true);
        }
    }

    void OnUIOpened(params object[] args)
    {
        string uiName = args[1] as string;
    } 

    /// <summary>
    /// Rewrites the owned-count label as owned heroes over card-bag capacity, e.g. 12 heroes and
    /// capacity 50 give the Common_HasHad1 text for 12 followed by "/50".
    /// </summary>
    void OnReceiveRoleUpdate(params object[] objs)
    {
        int roleCount = BagManager.Inst.GetRoleDataByCountry(PlayerCountry.None).Count;
        m_ownCount.text = Lang.get("Common_HasHad1", roleCount) + "/" + BagManager.Inst.GetBag(ItemBagType.card).Capacity;
    }

   
    #region 页面跳转

    private void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.HeroView, null);
    }

    #endregion

    #region 刷新界面

    /// <summary>
    /// Reads the tab's saved sort order, show-all flag and selected filter indices, casts each
    /// index to RoleExcludeOrder and passes them on; without bForceFresh the rebuild is skipped
    /// when the order equals the last one used.
    /// </summary>
    public void RefreshView(bool bForceFresh = false)
    {
        if (m_RightBtnType == ItemType.武将)
        {
            m_nSortData = UISortModel.Instance.GetUISortData(UISortType.HeroView);
            m_currentSortOrder = (RoleSortOrder)m_nSortData.m_nSortIndex;
            bool bShowAll = m_nSortData.m_bSelctAll;
            List<int> selectOrders = m_nSortData.m_nSelectIndex;
            List<RoleExcludeOrder> excludeOrder = new List<RoleExcludeOrder>();
            for (int i = 0; i < selectOrders.Count; ++i)
            {
                excludeOrder.Add((RoleExcludeOrder)selectOrders[i]);
            }
            ShowRole(m_currentSortOrder, bShowAll, excludeOrder, bForceFresh);
        }
        else if (m_RightBtnType == ItemType.武将碎片)
        {
            m_nSortData = UISortModel.Instance.GetUISortData(UISortType.HeroPiece);
            m_currentSortOrder = (RoleSortOrder)(m_nSortData.m_nSortIndex + 1); //让碎片的排序默认是品质 2 所以武将模块是品质 1
            bool bShowAll = m_nSortData.m_bSelctAll;
            List<int> selectOrders = m_nSortData.m_nSelectIndex;
            List<RoleExcludeOrder> excludeOrder = new List<RoleExcludeOrder>();
            for (int i = 0; i < selectOrders.Count; ++i)
            {
                excludeOrder.Add((RoleExcludeOrder)selectOrders[i]);
            }
            ShowPiece(m_currentSortOrder, bShowAll, excludeOrder, bForceFresh);
        }
    }

    /// <summary>
    /// Takes every hero regardless of country, sorts and filters it with GameUtils.HeroSortOrder,
    /// turns on only the hero list and restarts it with the new row count.
    /// </summary>
    private void ShowRole(RoleSortOrder order, bool bShowAll, List<RoleExcludeOrder> excludeOrder, bool forceRefresh = false)
    {
        if (m_lastSortOrder == order && forceRefresh == false)
        {
            return;
        }
        m_lastSortOrder = m_currentSortOrder;

        // Example: the star guide flag gives 1, only the stage guide gives 2, neither gives 0.
        int hintType = IsGuideHeroRiseStar ? 1 : (IsGuideHeroRiseStage ? 2 : 0);
        m_nowRoleDataList = GameUtils.HeroSortOrder(BagManager.Inst.GetRoleDataByCountry(PlayerCountry.None), order, false, hintType, bShowAll, excludeOrder);
        m_MyScrollList.gameObject.SetActive(true);
        m_MyScrollList1.gameObject.SetActive(false);
        m_MyScrollList = m_ListPanelForHero.transform.Find("ScrollList").GetComponent<MyScrollList>();
        m_MyScrollList.StartUpdataDragInfo(m_nowRoleDataList.Count, RefreshItem, "TSUprefabs/Common/HeroViewItem");
        // Uses the filtered count, so an active filter lowers the number shown against the
        // card-bag capacity.
        m_ownCount.text = Lang.get("Common_HasHad1", m_nowRoleDataList.Count) + "/" + BagManager.Inst.GetBag(ItemBagType.card).Capacity;
    }

    /// <summary>
    /// Row callback shared by both scroll lists; the row component is added on first use. Hero rows
    /// open the detail panel with the whole sorted list and current order, and piece rows get a
    /// non-forced RefreshView as their callback.
    /// </summary>
    void RefreshItem(Transform t, int index)
    {
        HeroViewItem script = t.GetComponent<HeroViewItem>();
        if (null == script)
        {
            script = t.gameObject.AddComponent<HeroViewItem>();
        }
        if (m_RightBtnType == ItemType.武将)
        {
            script.InitHeroView(m_nowRoleDataList[index], delegate
            {
                HeroInfoModel.Instance.OpenPanel(m_nowRoleDataList, m_nowRoleDataList[index], m_currentSortOrder, false);
            });
        }
        else if (m_RightBtnType == ItemType.武将碎片)
        {
            script.InitPieceView(nowPieceDataList[index].baseData, delegate
            {
                RefreshView();
            });
        }
    }

    /// <summary>
    /// Wraps each bag item from GetItemDatasByCountry in a HeroPieceData built from its sid, uid
    /// and count, sorts and filters them with GameUtils.HeroPieceSortOrder, then shows only the
    /// piece list. The hero list is reloaded too, because the count label here counts heroes, not
    /// pieces.
    /// </summary>
    private void ShowPiece(RoleSortOrder order, bool bShowAll, List<RoleExcludeOrder> excludeOrder, bool forceRefresh = false)
    {
        if (m_lastSortOrder == order && forceRefresh == false)
        {
            return;
        }
        m_lastSortOrder = m_currentSortOrder;

        m_nowRoleDataList = BagManager.Inst.GetRoleDataByCountry(PlayerCountry.None);
        List<ItemData> tList = BagManager.Inst.GetItemDatasByCountry(PlayerCountry.None);
        nowPieceDataList = new List<HeroPieceData>();
        for (int i = 0; i < tList.Count; i++)
        {
            HeroPieceData roleData = new HeroPieceData(tList[i].sid, tList[i].uid, tList[i].count);
            nowPieceDataList.Add(roleData);
        }
        nowPieceDataList = GameUtils.HeroPieceSortOrder(nowPieceDataList, order, bShowAll, excludeOrder);
        m_MyScrollList.gameObject.SetActive(false);
        m_MyScrollList1.gameObject.SetActive(true);
        m_MyScrollList1 = m_ListPanelForHero.transform.Find("ScrollList1").GetComponent<MyScrollList>();
        m_MyScrollList1.StartUpdataDragInfo(nowPieceDataList.Count, RefreshItem, "TSUprefabs/HeroView/Item/HeroPieceItem");
        m_ownCount.text = Lang.get("Common_HasHad1", m_nowRoleDataList.Count) + "/" + BagManager.Inst.GetBag(ItemBagType.card).Capacity;
    }
    #endregion

    #region 按钮修改
    /// <summary>
    /// m_lastSortOrder is reset before refreshing so the new tab always builds, even when its saved
    /// order equals the previous tab's; the button text follows afterwards. Index 0 selects heroes
    /// and 1 selects pieces.
    /// </summary>
    private void OnTagChange(int index, GameObject newObj, GameObject oldObj)
    {
        m_lastSortOrder = RoleSortOrder.end;
        if (index == 0)
        {
            m_RightBtnType = ItemType.武将;
            RefreshView();
        }
        else if (index == 1)
        {
            m_RightBtnType = ItemType.武将碎片;
            RefreshView();
        }
        UpdateSortDesc();
        // Hides the selected tab's red point and shows the others.
        for (int i = 0; i < m_kRedPointPref.Count; i++)
        {
            if (i == index)
            {
                m_kRedPointPref[i].Hide();
            }
            else
            {
                m_kRedPointPref[i].Show();
            }
        }
        m_currentIndex = index;
    }
    #endregion

    /// <summary>
    /// On the hero tab, removes the role given as first argument and rebuilds only when the hero
    /// detail window is not open; OnUIClosed rebuilds once it closes. On the piece tab the refresh
    /// is not forced, so it only rebuilds if the sort order changed.
    /// </summary>
    private void DeleteRole(params object[] args)
    {
        if (m_currentIndex == 0)
        {
            m_nowRoleDataList.Remove(args[0] as RoleData);
            if (!ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.HeroWindow))
                RefreshView(true);
        }
        else if (m_currentIndex == 1)
        {
            RefreshView();
        }
    }

    #region 销毁窗口

    /// <summary>
    /// Undoes every subscription made in Initialization and releases the LevelView lock.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.AddRole, DeleteRole);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.DeleteRole, DeleteRole);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnPropUpdate, OnReceiveRoleUpdate);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.HeroWindow_Close, OnReceiveHeroWindowClose);
        Main.Inst.GlobalEvent.RemoveEvent(GameEvent.UIOpened, OnUIOpened);
        Main.Inst.GlobalEvent.RemoveEvent(GameEvent.UIClosed, OnUIClosed);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnBagItemAdd, RefreshNowListAllItem);
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnBagItemDel, RefreshNowListAllItem);
        LevelView.m_lock = false;
    }
    #endregion
}
