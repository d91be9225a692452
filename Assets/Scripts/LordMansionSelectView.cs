/// <summary>
/// 武将选择界面
/// </summary>
using static Def;
using YoukiaCore;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.App;

public class LordMansionSelectView : GuiTreeController
{
    private AorWindowBase m_kAorWindowBase;

    // UI
    private AorButton m_btnClose;
    private GameObject m_ListPanelForHero;
    private GameObject m_ItemPanelRoot;
    /// <summary>
    /// Current and last-shown sort orders both start at end, which serves as a "nothing shown yet"
    /// value, so the first ShowRole call always passes its unchanged-order guard.
    /// </summary>
    private RoleSortOrder m_curretnSortOrder = RoleSortOrder.end;
    private RoleSortOrder m_lastSortOrder = RoleSortOrder.end;
    /// <summary>
    /// True while the sort menu is expanded into one button per order; InitBtnList and RefreshItem
    /// flip it.
    /// </summary>
    private bool m_showBtnList;
    private GameObject _back;                                             //菜单背景 
    private Transform _panel;                                                  //菜单内容
    private Text m_ownCount;                                        //拥有武将个数

    // 滚动列表
    private MyScrollList m_MyScrollList;

    // 数据
    private CallBack m_callBack;
    /// <summary>
    /// Sorted roles backing the scroll list; the indexes handed to RefreshItem address this list,
    /// so it must match the count given to StartUpdataDragInfo.
    /// </summary>
    private List<RoleData> nowRoleDataList;
    /// <summary>
    /// Slot position taken from the first start argument; it selects the hero to exclude and the
    /// slot that SendChangeHero changes.
    /// </summary>
    private int m_nPos;

    /// <summary>
    /// 重写适配方法
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();
        // Only on devices flagged for adaptation are the listed panels given a centered pivot.
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Background").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("OutLine").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("ListPanelForHero").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("OwnCount").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("ItemPanelRoot").GetComponent<RectTransform>());
        }
    }
    protected override void Initialization()
    {
        base.Initialization();
        m_kAorWindowBase = GetComponent<AorWindowBase>();
        m_ownCount = transform.Find("OwnCount").GetComponent<Text>();
        m_btnClose = GameUtils.GetChild<AorButton>(transform, "closeBtn");
        m_btnClose.onClick.AddListener(CloseView);

        m_ListPanelForHero = transform.Find("ListPanelForHero").gameObject;
        m_ListPanelForHero.SetActive(true);
        m_MyScrollList = m_ListPanelForHero.transform.Find("ScrollList").GetComponent<MyScrollList>();
        // The scroll list stays hidden until ShowRole activates it with data.
        m_MyScrollList.gameObject.SetActive(false);

        m_ItemPanelRoot = transform.Find("ItemPanelRoot").gameObject;
        _back = m_ItemPanelRoot.transform.Find("back").gameObject;
        _panel = m_ItemPanelRoot.transform.Find("Panel");

        // The unboxing cast requires StartArgs[0] to be a boxed int. StartArgs[1] is the callback
        // that is later handed back to CloseUI.
        m_nPos = (int)m_kAorWindowBase.StartArgs[0];
        m_callBack = m_kAorWindowBase.StartArgs[1] as CallBack;

        // 首次初始化，排序要刷新数据
        m_curretnSortOrder = RoleSortOrder.Level;
        // Setting Level here makes the first load sorted by level, and the collapsed menu button
        // is labelled with it.
        ShowRole(m_curretnSortOrder);

        InitBtnList();
    }

    /// <summary>
    /// Rebuilds the sort menu from scratch each time. Collapsed, it shows one button labelled with
    /// the current order, and clicking it expands the menu. Expanded, it shows one button per
    /// order; clicking one stores that order, collapses the menu and reloads the list.
    /// </summary>
    private void InitBtnList()
    {
        GameObject objBtn = m_ItemPanelRoot.transform.Find("itemPrefab").gameObject;
        GameUtils.ClearChildren(_panel);

        if (!m_showBtnList)
        {
            _back.SetActive(false);
            GameObject item = GameUtils.addChild(objBtn, _panel);
            Text txt = item.transform.Find("Text").GetComponent<Text>();
            if (m_curretnSortOrder == RoleSortOrder.Quality)
            {
                txt.text = Lang.get("IllustrateHandBook_SortQuality");
            }
            if (m_curretnSortOrder == RoleSortOrder.Level)
            {
                txt.text = Lang.get("FormationSelectRoleView_1");
            }
            if (m_curretnSortOrder == RoleSortOrder.SoldierType)
            {
                txt.text = Lang.get("IllustrateHandBook_SortSoldier");
            }
            AorButton btn = item.GetComponent<AorButton>();
            GameUtils.JustAddOneButtonEvent(btn, () =>
            {
                m_showBtnList = true;
                InitBtnList();
            });
        }
        else
        {
            _back.SetActive(true);
            Vector2 v = (_back.transform as RectTransform).sizeDelta;
            // The expanded menu background gets a fixed height of 188, and its width is kept.
            v.y = 188;
            (_back.transform as RectTransform).sizeDelta = v;
            // For an enum, GetHashCode returns its underlying integer value, so this loops over
            // every order value below end, assuming the values run from 0 upward.
            for (int i = 0; i < RoleSortOrder.end.GetHashCode(); ++i)
            {
                // A copy per iteration is needed because a C# for-loop shares one variable across
                // iterations; capturing i would give every button the value left after the loop.
                int _index = i;
                GameObject item = GameUtils.addChild(objBtn, _panel);

                Transform fanzhuan = item.transform.Find("arrow");
                // Only the first entry keeps its arrow, flipped 180 degrees; the others hide it.
                if (i == 0)
                {
                    fanzhuan.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
                }
                else
                {
                    fanzhuan.gameObject.SetActive(false);
                }
                Text txt = item.transform.Find("Text").GetComponent<Text>();
                if (i == 0)
                {
                    txt.text = Lang.get("FormationSelectRoleView_1");
                }
                if (1 == i)
                    txt.text = Lang.get("IllustrateHandBook_SortQuality");
                if (2 == i)
                    txt.text = Lang.get("IllustrateHandBook_SortSoldier");
                if (3 == i)
                    txt.text = Lang.get("FormationSelectRoleView_2");
                AorButton btn = item.GetComponent<AorButton>();
                GameUtils.JustAddOneButtonEvent(btn, () =>
                {
                    m_showBtnList = false;
                    m_curretnSortOrder = (RoleSortOrder)_index;
                    InitBtnList();
                    ShowRole(m_curretnSortOrder);
                });
            }
        }
    }

    #region 事件处理
    /// <summary>
    /// Forces a reload with the current order, bypassing the unchanged-order guard in ShowRole.
    /// </summary>
    void OnReceiveHeroWindowClose(params object[] objs)
    {
        RefreshView();
    }

    void OnReceiveRoleUpdate(params object[] objs)
    {
        // Counts every role under the PlayerCountry.None query. ShowRole's count excludes the hero
        // already in this slot, so with 10 roles and one in the slot this shows 10 where ShowRole
        // shows 9.
        int count = BagManager.Inst.GetRoleDataByCountry(PlayerCountry.None).Count;
        m_ownCount.text = Lang.get("Common_HasHad1", count) + "/" + BagManager.Inst.GetBag(ItemBagType.card).Capacity;
    }

    void CloseView()
    {
        // The callback received at open is passed back when the window closes.
        ShowWindowManager.Instance.CloseUI(eWindowType.LordMansionSelectView, m_callBack);
    }

    public void RefreshView()
    {
        ShowRole(m_curretnSortOrder, true);
    }

    #endregion

    #region 武将列表
    /// <summary>
    /// Returns early when the requested order is already shown, unless forceRefresh is set.
    /// Otherwise it re-sorts all roles, drops the slot's current hero and restarts the scroll list
    /// with the new count.
    /// </summary>
    void ShowRole(RoleSortOrder order, bool forceRefresh = false)
    {
        if (m_lastSortOrder == order && !forceRefresh)
        {
            return;
        }

        // This stores m_curretnSortOrder rather than the order parameter; every caller passes
        // m_curretnSortOrder, so the two match.
        m_lastSortOrder = m_curretnSortOrder;

        nowRoleDataList = LordMansionModel.Instance.HeroSortOrder(BagManager.Inst.GetRoleDataByCountry(PlayerCountry.None), order);

        // The hero already in this slot is removed so it cannot be picked again; if the slot is
        // empty, the full list is shown.
        LordMansionHero hero = LordMansionModel.Instance.GetHero(m_nPos);
        if (hero != null)
        {
            RoleData roleData = BagManager.Inst.GetRoleDataByUid(hero.m_nUid);
            nowRoleDataList.Remove(roleData);
        }

        m_MyScrollList.gameObject.SetActive(true);
        // The same child looked up in Initialization is fetched again before the list is
        // restarted.
        m_MyScrollList = m_ListPanelForHero.transform.Find("ScrollList").GetComponent<MyScrollList>();
        // Each visible row is created from the LordMansionHeroItem prefab and then bound through
        // RefreshItem with its index into nowRoleDataList.
        m_MyScrollList.StartUpdataDragInfo(nowRoleDataList.Count,
                                                                        RefreshItem,
                                                                        "TSUprefabs/Common/LordMansionHeroItem");
        m_ownCount.text = Lang.get("Common_HasHad1", nowRoleDataList.Count) + "/" + BagManager.Inst.GetBag(ItemBagType.card).Capacity;
    }

    // 上下拉滑动列表回调
    private void RefreshItem(Transform t, int index)
    {
        // Any row refresh, such as one caused by scrolling, collapses an open sort menu.
        if (m_showBtnList)
        {
            m_showBtnList = false;
            InitBtnList();
        }
        LordMansionHeroItem item = t.GetComponent<LordMansionHeroItem>();
        // The component is added when the prefab instance lacks it, so binding never gets a null
        // item.
        if (null == item)
            item = t.gameObject.AddComponent<LordMansionHeroItem>();
        // The list and index are read inside the lambda when the button is clicked, so the sid and
        // uid sent for the slot come from nowRoleDataList as it is at that moment. The view closes
        // once SendChangeHero invokes its completion callback.
        item.InitRole(nowRoleDataList[index], m_nPos,
                                        new CallBack(() =>
                                            {
                                                LordMansionModel.Instance.SendChangeHero(
                                                      m_nPos,
                                                      nowRoleDataList[index].sid,
                                                      nowRoleDataList[index].uid,
                                                      () =>
                                                      {
                                                          CloseView();
                                                      });
                                            }));
    }
    #endregion

    /// <summary>
    /// 释放时候调用
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
