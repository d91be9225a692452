/*
 * Drives a hero detail window made of a role card, a scrollable role list and a row of page tags
 * that switch between child panels. Initialization reads the current role, role list, sort order
 * and show-only flag from HeroInfoModel, builds the card and the list, sets up the tags and,
 * outside show-only mode, subscribes to global events. Clicking a list item calls OnShowRole,
 * which reloads the card, the tag red points and the tags. A tag switch calls OnTagChange, which
 * loads the matching panel prefab on first use, caches it in m_TagViewDic and shows it while
 * hiding the others. OnDestroy exits the panels and the card, turns shadow alpha mode off and
 * removes the event handlers.
 */
using DG.Tweening;
using FrameWork;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaGame;
using YoukiaUnity.App;
using YoukiaUnity.Graphics;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.Resource;

/// <summary>
/// Each child panel receives this controller in its constructor; ShowCard, HideCard and
/// ShowRiseStarEffect are the public entry points that forward to the card.
/// </summary>
public class HeroWindowController : GuiTreeController
{
    /// <summary>
    /// Sort order that DeleteRole uses when it rebuilds the role list; Initialization overwrites
    /// the default with HeroInfoModel's value.
    /// </summary>
    private RoleSortOrder m_curretnSortOrder = RoleSortOrder.Quality;
    private AorButton m_btnClose;
    private AorWindowBase m_AorWindowBase;
    private PageTagManager m_PageTagManager;
    /// <summary>
    /// Position of the selected tag, used both in m_TagList and in the page tag row; OnTagChange
    /// writes it, and refreshTab, UpdateRedPoint and OnShowRole read it.
    /// </summary>
    private int m_currentBtnIndex = 0;
    private HeroViewCard m_card;
    private HeroWindowInfo m_HeroWindowInfo;
    private HeroWindowRiseStage m_HeroWindowRiseStage;
    private HeroWindowRiseStar m_HeroWindowRiseStar;
    private HeroWindowEntangle m_HeroWindowEntangle;
    private HeroWindowTreasure m_HeroWindowTreasure;
    private HeroWindowMount m_HeroWindowMount;
    /// <summary>
    /// Red point markers on the tag buttons; any of them may stay null when its tag is not built,
    /// so every use checks for null first.
    /// </summary>
    private RedPointPref m_kRedPoint_RiseStage;
    private RedPointPref m_kRedPoint_RiseStar;
    private RedPointPref m_kRedPoint_Equip;
    private RedPointPref m_kRedPoint_Treasure;
    private RedPointPref m_kRedPoint_Mount;
    /// <summary>
    /// In show-only mode only the Information tag exists, the list is not filled, no events are
    /// subscribed, and a list click replaces m_RoleData directly instead of going through
    /// OnShowRole.
    /// </summary>
    private bool m_onlyShow = false;
    /// <summary>
    /// Roles in display order; the item index the scroll list passes to RefreshItem is a position
    /// in this list.
    /// </summary>
    private List<RoleData> m_roleList;
    private RoleData m_RoleData;
    private MyScrollList scrollList;
    /// <summary>
    /// Position in m_roleList of the highlighted role, or 0 when the role's uid is not in the list.
    /// </summary>
    private int m_currentIndex = 0;
    /// <summary>
    /// Becomes true on the first OnShowRole call, so that call runs even when its uid matches the
    /// role already held.
    /// </summary>
    private bool m_inited = false;
    private AorButton mHistoryBtn;
    private GameObject m_objRiseStarEffectRoot;
    private GameObject m_objRiseStarEffect;
    /// <summary>
    /// Filled with seven offsets spaced 26.5 apart along x, from 0 to 159.
    /// </summary>
    private List<Vector2> m_nPos_RiseStarEffect = new List<Vector2>();
    private Transform m_Mask;
    /// <summary>
    /// Child panels cached by tag; a null value means the prefab load has started but has not
    /// produced a panel; entries are never removed.
    /// </summary>
    private Dictionary<TagIconType, HeroChildPanel> m_TagViewDic = new Dictionary<TagIconType, HeroChildPanel>();
    /// <summary>
    /// Unselected and selected tag icon paths, built parallel to m_TagList so that index i in each
    /// list refers to the same tag.
    /// </summary>
    private List<string> m_norIconPath;
    private List<string> m_SelectIconPath;

    private List<TagIconType> m_TagList;

    public override void OnAwake()
    {
        base.OnAwake();

        // Re-pivots the five main rect transforms when CommonModel reports that adaptation is
        // needed; each named child must exist, or the chained GetComponent call throws a
        // NullReferenceException.
        if(CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Background").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("LeftButtonRoot").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("HeroWindow_Card").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("ListPanel").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("HeroWindow_Info").GetComponent<RectTransform>());
        }
    }

    protected override void Initialization()
    {
        base.Initialization();

        // Shadow alpha mode stays on while this window is open; OnDestroy switches it back off.
        YKApplication.Instance.GetManager<GraphicsManager>().ShadowMgr.AlphaMode = true;

        m_Mask = transform.Find("Mask");
        WidgetInit();
        m_AorWindowBase = GetComponent<AorWindowBase>();
        m_RoleData = HeroInfoModel.Instance .CurRoleData;
        m_roleList = HeroInfoModel.Instance.RoleList;
        m_curretnSortOrder = HeroInfoModel.Instance.SortOrder;
        m_onlyShow = HeroInfoModel.Instance.OnlyShow;

        GameObject heroViewCardgo = transform.Find("HeroWindow_Card").gameObject;

        m_card = new HeroViewCard(heroViewCardgo);

        m_PageTagManager = GameUtils.GetChild<PageTagManager>(transform, "HeroWindow_Info/RightPageTagPref");

        // Falls back to the first card in the bag when the model holds no current role; the uid
        // lookups below dereference m_RoleData, so one of the two sources must yield a role.
        if (m_RoleData == null)
        {
            m_RoleData = BagManager.Inst.GetItemByIndex(ItemBagType.card, 0) as RoleData;
        }

        // Linear search by uid for the role's list position; for example, with roles [A, B, C] and
        // B current, index becomes 1, and an unmatched uid leaves it at 0.
        int index = 0;

        for (int i = 0; i < m_roleList.Count; i++)
        {
            if (m_roleList[i].uid.Equals(m_RoleData.uid))
            {
                index = i;
                break;
            }
        }

        m_currentIndex = index;

        scrollList = transform.Find("ListPanel").GetComponent<MyScrollList>();

        if (!m_onlyShow)
        {
            // The scroll list creates m_roleList.Count items from the item prefab path through
            // RefreshItem, and is also given m_currentIndex.
            scrollList.StartUpdataDragInfo(
                 m_roleList.Count,
                 RefreshItem, "TSUprefabs/HeroView/HeroWindow_HeroItem", this.m_currentIndex);
        }

        m_objRiseStarEffectRoot = GameUtils.GetChild(this.gameObject, "RiseStarEffectRoot");

        // Offsets are 26.5 × i on x for i from 0 to 6.
        for (int i = 0; i < 7; ++i)
        {
            m_nPos_RiseStarEffect.Add(new Vector2(26.5f * i, 0f));
        }

        if (!m_onlyShow)
        {
            // Tag order is Information, then StageRise and StarRise outside the cross server, then
            // Treasure and Mount when IsOpenGM reports them open, and Fetter always last; for
            // example, with Treasure open and Mount closed on a normal server the positions are
            // Information 0, StageRise 1, StarRise 2, Treasure 3, Fetter 4.
            m_TagList = new List<TagIconType>();
            m_TagList.Add(TagIconType.Information);
            if (!CrossBattleModel.Inst.IsInServer)
            {
                m_TagList.Add(TagIconType.StageRise);
                m_TagList.Add(TagIconType.StarRise);
            }
            if (PlayerModel.Inst.IsOpenGM(Def.GMType.WineShop_Treasure))
            {
                m_TagList.Add(TagIconType.Treasure);
            }
            if (PlayerModel.Inst.IsOpenGM(Def.GMType.Mount))
            {
                m_TagList.Add(TagIconType.Mount);
            }
            m_TagList.Add(TagIconType.Fetter);

            // OnTagChange indexes m_TagList with the page tag manager's index, so these icon lists
            // and the tab labels in refreshTab have to follow this same order.
            m_norIconPath = new List<string>();
            for (int i = 0; i < m_TagList.Count; ++i)
            {
                m_norIconPath.Add(GameUtils.GetTagIconName(m_TagList[i], TagState.UnSelect));
            }
            m_SelectIconPath = new List<string>();
            for (int i = 0; i < m_TagList.Count; ++i)
            {
                m_SelectIconPath.Add(GameUtils.GetTagIconName(m_TagList[i], TagState.Select));
            }

            // refreshTab fills the page tag manager that InitRedPoint then reads tag objects from,
            // so it has to run first.
            refreshTab(m_currentBtnIndex);
            InitRedPoint();

            // m_inited is still false at this point, so OnShowRole does not take its early return
            // even though the uid matches m_RoleData.
            OnShowRole(m_RoleData.sid, m_RoleData.uid);

            Main.Inst.GlobalEvent.AddEvent(eName.RoleExpUpdate, OnReceiveRoleExpUpdate);
            Main.Inst.GlobalEvent.AddEvent(eName.RoleStageCellUpdate, OnReceiveRoleStageCellUpdate);
            Main.Inst.GlobalEvent.AddEvent(GameEvent.UIOpened, OnReceiveUIOpen);
            Main.Inst.GlobalEvent.AddEvent(GameEvent.UIClosed, OnReceiveUIClose);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.RoleStageRefresh, OnReceiveRoleStageRefresh);
            Main.Inst.GlobalEvent.AddEvent(eName.AddRole, DeleteRole);
            Main.Inst.GlobalEvent.AddEvent(eName.DeleteRole, DeleteRole);
            Main.Inst.GlobalEvent.AddEvent(eName.RoleUpdateStageOrStar, RoleUpdateStageOrStar);
            Main.Inst.GlobalEvent.AddEvent(eName.ShowRoleWithBtn, ShowRoleWithBtn, false, true);
        }
        else
        {
            // Show-only mode has the Information tag alone; m_norIconPath and m_SelectIconPath
            // stay null and are passed to InitData as null.
            m_TagList = new List<TagIconType>();
            m_TagList.Add(TagIconType.Information);

            // OnShowRole is not used on this path, so the card is filled directly and m_inited
            // stays false.
            m_card.OnShowRole(m_RoleData.sid, m_RoleData.uid);

            refreshTab(m_currentBtnIndex);

            // Hides the currency titles and the left button column, which are not needed when the
            // window is only showing a role.
            transform.Find("ResTitle").gameObject.SetActive(false);
            transform.Find("MoneyTitle").gameObject.SetActive(false);
            transform.Find("LeftButtonRoot").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Finds the red point under each tag's UnSelect child by tag position, following the order of
    /// m_TagList; on the cross server the StageRise and StarRise tags are absent, so Treasure sits
    /// at 1 and Mount at 1 or 2. Fetter never gets a red point. For example, on a normal server
    /// with Treasure closed and Mount open, Mount is read from position 3.
    /// </summary>
    void InitRedPoint()
    {
        if (CrossBattleModel.Inst.IsInServer)
        {
            List<GameObject> list = m_PageTagManager.GetTagObjects();
            m_kRedPoint_Equip = GameUtils.GetChild<RedPointPref>(list[0], "UnSelect/RedPointPref");
            if (PlayerModel.Inst.IsOpenGM(Def.GMType.WineShop_Treasure))
            {
                m_kRedPoint_Treasure = GameUtils.GetChild<RedPointPref>(list[1], "UnSelect/RedPointPref");
                if (PlayerModel.Inst.IsOpenGM(Def.GMType.Mount))
                {
                    m_kRedPoint_Mount = GameUtils.GetChild<RedPointPref>(list[2], "UnSelect/RedPointPref");
                }
            }
            else
            {
                if (PlayerModel.Inst.IsOpenGM(Def.GMType.Mount))
                {
                    m_kRedPoint_Mount = GameUtils.GetChild<RedPointPref>(list[1], "UnSelect/RedPointPref");
                }
            }
        }
        else
        {
            //装备，进阶，励星, 法宝, 坐骑
            List<GameObject> list = m_PageTagManager.GetTagObjects();
            m_kRedPoint_Equip = GameUtils.GetChild<RedPointPref>(list[0], "UnSelect/RedPointPref");
            m_kRedPoint_RiseStage = GameUtils.GetChild<RedPointPref>(list[1], "UnSelect/RedPointPref");
            m_kRedPoint_RiseStar = GameUtils.GetChild<RedPointPref>(list[2], "UnSelect/RedPointPref");
            if (PlayerModel.Inst.IsOpenGM(Def.GMType.WineShop_Treasure))
            {
                m_kRedPoint_Treasure = GameUtils.GetChild<RedPointPref>(list[3], "UnSelect/RedPointPref");
                if (PlayerModel.Inst.IsOpenGM(Def.GMType.Mount))
                {
                    m_kRedPoint_Mount = GameUtils.GetChild<RedPointPref>(list[4], "UnSelect/RedPointPref");
                }
            }
            else if (PlayerModel.Inst.IsOpenGM(Def.GMType.Mount))
            {
                m_kRedPoint_Mount = GameUtils.GetChild<RedPointPref>(list[3], "UnSelect/RedPointPref");
            }
        }
    }

    private void OnReceiveRoleExpUpdate(params object[] args)
    {
        // Relies on the Information panel having loaded, since m_HeroWindowInfo is assigned only
        // in InitChildView.
        m_HeroWindowInfo.RoleExpUpdate();
    }

    private void OnReceiveRoleStageRefresh(params object[] args)
    {
        // Relies on the StageRise panel having loaded, since m_HeroWindowRiseStage is assigned
        // only in InitChildView.
        m_HeroWindowRiseStage.OnReceiveRoleStageCellRefresh();
    }

    private void OnReceiveRoleStageCellUpdate(params object[] args)
    {
        // Refreshes the info panel and the card before passing the event arguments on to the stage
        // panel.
        m_HeroWindowInfo.UpdateView();
        m_card.UpdateView();
        m_HeroWindowRiseStage.OnReceiveRoleStageCellUpdate(args);
    }

    private void OnReceiveUIOpen(params object[] args)
    {
        // The stage panel is created only after its tag is first opened, so UI open and close
        // events that arrive before then are dropped.
        if (m_HeroWindowRiseStage != null)
        {
            m_HeroWindowRiseStage.OnUIOpened(args);
        }
    }

    private void OnReceiveUIClose(params object[] args)
    {
        if (m_HeroWindowRiseStage != null)
        {
            m_HeroWindowRiseStage.OnUIClosed(args);
        }
    }

    private void RoleUpdateStageOrStar(params object[] args)
    {
        // args[0] must box an int; the mask is shown exactly when it is 0 and hidden for any other
        // value.
        int type = (int)args[0];

        m_Mask.gameObject.SetActive(type == 0);
    }

    private void ShowRoleWithBtn(params object[] args)
    {
        // Expects args[0] to box a long sid and args[1] to hold the uid string; an unboxing
        // mismatch throws InvalidCastException.
        long sid = (long)args[0];
        string uid = args[1] as string;

        int index = 0;

        for (int i = 0; i < m_roleList.Count; i++)
        {
            if (m_roleList[i].uid.Equals(uid))
            {
                index = i;
                break;
            }
        }

        m_currentIndex = index;

        // Rebuilds the list at the found position before showing the role, so the highlight and
        // the card agree.
        scrollList.StartUpdataDragInfo(
               m_roleList.Count,
               RefreshItem, "TSUprefabs/HeroView/HeroWindow_HeroItem", this.m_currentIndex);

        OnShowRole(sid, uid);
    }

    private void DeleteRole(params object[] args)
    {
        // Handles both AddRole and DeleteRole: it re-sorts every role from the bag using the
        // current sort order and the HeroView filter from UISortModel, then looks for the event
        // role's position. A role that is no longer listed leaves the index at 0. m_RoleData is
        // not changed here.
        RoleData role = args[0] as RoleData;

        UISortData uiSortData = UISortModel.Instance.GetUISortData(UISortType.HeroView);
        bool m_bSelctAll = uiSortData.m_bSelctAll;
        List<int> m_nSelectIndex = uiSortData.m_nSelectIndex;

        // Converts the stored int selections into RoleExcludeOrder values for HeroSortOrder.
        List<RoleExcludeOrder> tempList = new List<RoleExcludeOrder>();
        for (int i = 0; i < m_nSelectIndex.Count; i++)
        {
            tempList.Add((RoleExcludeOrder)m_nSelectIndex[i]);
        }

        m_roleList = GameUtils.HeroSortOrder(BagManager.Inst.GetRoleDataByCountry(PlayerCountry.None), m_curretnSortOrder, false, 0, m_bSelctAll, tempList);

        int index = 0;

        for (int i = 0; i < m_roleList.Count; i++)
        {
            if (m_roleList[i].uid.Equals(role.uid))
            {
                index = i;
                break;
            }
        }

        this.m_currentIndex = index;

        // Passes null as the prefab path, unlike the calls made in Initialization and
        // ShowRoleWithBtn.
        scrollList.StartUpdataDragInfo(
            m_roleList.Count,
            RefreshItem, null, this.m_currentIndex);
    }

    private void SetAllItemUnselected()
    {
        // List items sit under the scroll list's first child; selection is cleared on every item
        // that has an ItemPref.
        Transform b = scrollList.transform.GetChild(0);

        for (int i = 0; i < b.childCount; i++)
        {
            ItemPref item = b.GetChild(i).GetComponent<ItemPref>();

            if (null != item)
            {
                item.SetSelect(false);
            }
        }
    }

    private void RefreshItem(Transform t, int index)
    {
        // The scroll list calls this for each item index; it binds the role without a name or
        // count and highlights only the item at m_currentIndex.
        ItemPref _ItemPref = t.GetComponent<ItemPref>();

        _ItemPref.SetData(m_roleList[index], false);
        _ItemPref.SetName(string.Empty);
        _ItemPref.ShowCount(false);

        _ItemPref.SetSelect(m_currentIndex == index);

        _ItemPref.SetClick(go =>
        {
            // Clicks are ignored until the card reports IsFinished; the current role's voice is
            // stopped before the selection moves.
            if (m_card.IsFinished())
            {
                //把角色语音暂停
                if (!string.IsNullOrEmpty(m_RoleData.baseConfig.Voice))
                {
                    GameAudioManager.Inst.StopSound(m_RoleData.baseConfig.Voice);
                }        
                SetAllItemUnselected();

                _ItemPref.SetSelect(true);
                m_currentIndex = index;
                // In show-only mode the new role is applied to the card and the info panel
                // directly; otherwise OnShowRole reloads the role from the bag by uid.
                if (m_onlyShow)
                {
                    m_RoleData = this.m_roleList[index];
                    onlyShowRole();
                }
                else
                    OnShowRole(m_roleList[index].baseData.id, m_roleList[index].uid);

            }
        });

        // Each item prefab must contain a RedPointPref child, which is switched on and set up for
        // that item's role.
        RedPointPref _RedPointPref = _ItemPref.transform.Find("RedPointPref").GetComponent<RedPointPref>();
        _RedPointPref.gameObject.SetActive(true);
        RoleData role = m_roleList[index];
        _RedPointPref.InitHeroWindowTip(role);
    }

    private void WidgetInit()
    {
        m_btnClose = GameUtils.GetChild<AorButton>(transform, "closeBtn");
        GameUtils.JustAddOneButtonEvent(m_btnClose, CloseView);
    }

    private void CloseView()
    {
        // Closing is also blocked until the card reports IsFinished, and is skipped once m_card
        // has been cleared.
        if (m_card != null && m_card.IsFinished())
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.HeroWindow);
        }
    }

    private void refreshTab(int currentIndex)
    {
        // Labels follow the order of m_TagList, except that the Fetter label is added only when
        // the role HasFetterRelationship; without it the label list is one entry shorter than
        // m_TagList, which always ends with Fetter. Each call rebuilds the whole tag row and
        // selects currentIndex.
        List<string> m_TabList = new List<string>();

        m_TabList.Add(Lang.get("HeroView_Tab1"));

        if (!m_onlyShow)
        {
            if (!CrossBattleModel.Inst.IsInServer)
            {
                m_TabList.Add(Lang.get("HeroView_Tab2"));
                m_TabList.Add(Lang.get("HeroView_Tab5"));
            }

            if (PlayerModel.Inst.IsOpenGM(Def.GMType.WineShop_Treasure))
            {
                m_TabList.Add(Lang.get("HeroView_Tab4"));
            }
            if (PlayerModel.Inst.IsOpenGM(Def.GMType.Mount))
            {
                m_TabList.Add(Lang.get("HeroView_Tab6"));
            }

            if (m_RoleData.HasFetterRelationship)
            {
                m_TabList.Add(Lang.get("HeroView_Tab3"));
            }
        }

        m_PageTagManager.needInitCallBack = true;
        m_PageTagManager.IconAtlasMatPath = "Ui/TagIcon/TagIcon4";
        m_PageTagManager.InitData(m_TabList, m_norIconPath, m_SelectIconPath, OnTagChange, null, new Vector2(0, -100f), currentIndex, false, "Ui/TagIcon/TagIcon2_RGB");
    }

    public void OnShowRole(long sid, string uid)
    {
        // Selecting the role already shown does nothing after the first call; sid is passed only
        // to the card, and the role itself is fetched from the bag by uid.
        if (m_RoleData.uid.Equals(uid) && m_inited)
            return;

        m_inited = true;

        m_RoleData = BagManager.Inst.GetRoleDataByUid(uid);

        int tagIndex = m_currentBtnIndex;

        bool useTreasure = PlayerModel.Inst.IsOpenGM(Def.GMType.WineShop_Treasure);
        bool useStage = PlayerModel.Inst.IsOpenGM(Def.GMType.Mount);
        bool useFetter = m_RoleData.HasFetterRelationship;

        if (useTreasure && useStage)
        {
            tagIndex = m_currentBtnIndex;
        }
        else if (useTreasure && !useStage)
        {
            tagIndex = 3;
        }
        else if (!useTreasure && useStage)
        {
            tagIndex = 3;
        }

        // If the new role has no fetter relationship and the Fetter tag is selected, the selection
        // falls back to 0; for example, with tags [Information, StageRise, StarRise, Fetter] and
        // index 3, the index becomes 0 before refreshTab rebuilds the tags.
        if (!useFetter && m_currentBtnIndex.Equals(m_TagList.IndexOf(TagIconType.Fetter)))
        {
            m_currentBtnIndex = 0;
        }

        // Updates the card first, then each built tag red point for the new role; while a guide is
        // running, each of them also gets the guide tip.
        m_card.OnShowRole(sid, uid);

        if (m_kRedPoint_RiseStage != null)
        {
            m_kRedPoint_RiseStage.InitHeroRiseStage_Tag(m_RoleData);
            if (GuideView.Inst.IsInGuide())
            {
                m_kRedPoint_RiseStage.AddGuideShowTip();
            }
        }

        if (m_kRedPoint_RiseStar != null)
        {
            m_kRedPoint_RiseStar.InitHeroRiseStar_Tag(m_RoleData);
            if (GuideView.Inst.IsInGuide())
            {
                m_kRedPoint_RiseStar.AddGuideShowTip();
            }
        }

        if (m_kRedPoint_Equip != null)
        {
            m_kRedPoint_Equip.InitHeroEquip_Tag(m_RoleData);
            if (GuideView.Inst.IsInGuide())
            {
                m_kRedPoint_Equip.AddGuideShowTip();
            }
        }

        if (m_kRedPoint_Treasure != null)
        {
            m_kRedPoint_Treasure.InitHeroTreasure_Tag(m_RoleData);
            if (GuideView.Inst.IsInGuide())
            {
                m_kRedPoint_Treasure.AddGuideShowTip();
            }
        }

        if (m_kRedPoint_Mount != null)
        {
            m_kRedPoint_Mount.InitHeroMount_Tag(m_RoleData);
            if (GuideView.Inst.IsInGuide())
            {
                m_kRedPoint_Mount.AddGuideShowTip();
            }
        }

        //更新当前选中的英雄
        HeroInfoModel.Instance.UpdateRoleData(m_RoleData);

        // Rebuilds the tags last, so the Fetter label appears or disappears to match the new role
        // and the selection uses the index that may have just been reset.
        refreshTab(m_currentBtnIndex);
    }

    /// <summary>
    /// Needs the Information panel to be loaded, since m_HeroWindowInfo is used directly.
    /// </summary>
    private void onlyShowRole()
    {
        m_card.OnShowRole(m_RoleData.sid, m_RoleData.uid);
        m_HeroWindowInfo.OnShowRole(m_RoleData.sid, m_RoleData.uid, m_onlyShow);
    }

    #region Tag切换

    /// <summary>
    /// Tag改变
    /// </summary>
    /// <param name="index"></param>
    void OnTagChange(int index, GameObject newObj, GameObject oldObj)
    {
        // Records the selection, then shows the chosen tag's cached panel and hides the others;
        // the info panel also gets UpExp on every switch.
        m_currentBtnIndex = index;

        //重新加载 
        TagIconType _nowShowTag = m_TagList[index];

        for (int i = 0; i < m_TagList.Count; ++i)
        {
            TagIconType tempTag = m_TagList[i];
            // Null entries mark loads still pending and are skipped until the callback fills them.
            if (m_TagViewDic.ContainsKey(tempTag) && m_TagViewDic[tempTag] != null)
            {
                if ((m_TagViewDic[tempTag] as HeroWindowInfo) != null)
                {
                    (m_TagViewDic[tempTag] as HeroWindowInfo).UpExp();
                }
                
                if (m_TagList[i] == _nowShowTag)
                {
                    m_TagViewDic[tempTag].ShowWgt();
                }
                else
                {
                    m_TagViewDic[tempTag].HideWgt();
                }
            }
        }

        // On a tag's first visit a null placeholder is stored before the asynchronous load starts,
        // so switching back before the load finishes does not start a second load.
        if (!m_TagViewDic.ContainsKey(_nowShowTag))
        {
            m_TagViewDic.Add(_nowShowTag, null);
            YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(GetTagViewPath(_nowShowTag), obj =>
            {
                // A null result leaves the placeholder null, so later visits to this tag skip both
                // loading and refreshing.
                if (obj == null) return;
                GameObject go = (obj as FrameWork.FResourceRefKeeper).gameObject;

                // Unity's overloaded equality makes this true once the controller has been
                // destroyed, in which case the loaded object is destroyed instead of being
                // attached.
                if (this == null || this.gameObject == null)
                {
                    GameObject.Destroy(go);
                    return;
                }

                // Parents the panel under HeroWindow_Info and keeps its local layout, since
                // worldPositionStays is false.
                go.transform.SetParent(transform.Find("HeroWindow_Info"), false);
                InitChildView(_nowShowTag, go);

                RefreshChildView(_nowShowTag);

                // The user may have switched tags while the load was running, so the panel is
                // shown only if its tag is still the current one.
                if (m_TagList[m_currentBtnIndex] == _nowShowTag)
                {
                    m_TagViewDic[_nowShowTag].ShowWgt();
                }
                else
                {
                    m_TagViewDic[_nowShowTag].HideWgt();
                }
            });
        }
        else
        {
            // An already loaded panel is refreshed for the current m_RoleData each time its tag is
            // selected.
            if (m_TagViewDic[_nowShowTag] != null)
            {
                RefreshChildView(_nowShowTag);
            }
        }

        // Runs after every tag change, including first visits whose panel is still loading.
        UpdateRedPoint();
    }

    string GetTagViewPath(TagIconType _nowShowTag)
    {
        // Builds the prefab path from the tag; for example, StarRise yields
        // "TSUprefabs/HeroView/HeroWindow_RiseStar", and a tag outside the switch yields only the
        // folder.
        StringBuilder sb = new StringBuilder();
        sb.Append("TSUprefabs/HeroView/");
        switch (_nowShowTag)
        {
            case TagIconType.Information:
                sb.Append("HeroWindow_Info");
                break;
            case TagIconType.StageRise:
                sb.Append("HeroWindow_RiseStage");
                break;
            case TagIconType.StarRise:
                sb.Append("HeroWindow_RiseStar");
                break;
            case TagIconType.Treasure:
                sb.Append("HeroWindow_Treasure");
                break;
            case TagIconType.Fetter:
                sb.Append("HeroWindow_Entangle");
                break;
            case TagIconType.Mount:
                sb.Append("HeroWindow_Mount");
                break;
        }
        return sb.ToString();
    }

    void InitChildView(TagIconType _nowShowTag, GameObject _panel)
    {
        // Stores the panel in its typed field and in m_TagViewDic; a tag outside the switch stores
        // null, which OnTagChange treats as pending.
        HeroChildPanel tempPanel = null;

        switch (_nowShowTag)
        {
            case TagIconType.Information:
                m_HeroWindowInfo = new HeroWindowInfo(_panel, this);
                tempPanel = m_HeroWindowInfo;
                break;
            case TagIconType.StageRise:
                m_HeroWindowRiseStage = new HeroWindowRiseStage(_panel, this);
                tempPanel = m_HeroWindowRiseStage;
                break;
            case TagIconType.StarRise:
                m_HeroWindowRiseStar = new HeroWindowRiseStar(_panel, this);
                tempPanel = m_HeroWindowRiseStar;
                break;
            case TagIconType.Treasure:
                m_HeroWindowTreasure = new HeroWindowTreasure(_panel, this);
                tempPanel = m_HeroWindowTreasure;
                break;
            case TagIconType.Fetter:
                m_HeroWindowEntangle = new HeroWindowEntangle(_panel, this);
                tempPanel = m_HeroWindowEntangle;
                break;
            case TagIconType.Mount:
                m_HeroWindowMount = new HeroWindowMount(_panel, this);
                tempPanel = m_HeroWindowMount;
                break;
        }
        m_TagViewDic[_nowShowTag] = tempPanel;
    }

    void RefreshChildView(TagIconType _nowShowTag)
    {
        // Pushes the current role into the chosen panel; Information also receives m_onlyShow, and
        // StarRise takes the RoleData object instead of sid and uid.
        switch (_nowShowTag)
        {
            case TagIconType.Information:
                m_HeroWindowInfo.OnShowRole(m_RoleData.sid, m_RoleData.uid, m_onlyShow);
                break;
            case TagIconType.StageRise:
                m_HeroWindowRiseStage.OnShowRole(m_RoleData.sid, m_RoleData.uid);
                break;
            case TagIconType.StarRise:
                m_HeroWindowRiseStar.OnShowRole(m_RoleData);
                break;
            case TagIconType.Treasure:
                m_HeroWindowTreasure.OnShowRole(m_RoleData.sid, m_RoleData.uid);
                break;
            case TagIconType.Fetter:
                m_HeroWindowEntangle.OnShowRole(m_RoleData.sid, m_RoleData.uid);
                break;
            case TagIconType.Mount :
                m_HeroWindowMount.OnShowRole(m_RoleData.sid, m_RoleData.uid);
                break;
        }
    }
    #endregion

    private void UpdateRedPoint()
    {
        // Hides the red point of the selected tag and shows the others among the first four
        // positions, using the normal-server order Equip, RiseStage, RiseStar, Treasure. For
        // example, index 2 shows Equip and RiseStage, hides RiseStar and shows Treasure. Index 3
        // is matched only when Main.Inst.IsOpenRecharge is true; otherwise it falls to the last
        // branch and every point is shown. The Mount point is not touched here.
        if (m_currentBtnIndex == 0)
        {
            if (m_kRedPoint_Equip != null)
            {
                m_kRedPoint_Equip.Hide();
            }
            if (m_kRedPoint_RiseStage != null)
            {
                m_kRedPoint_RiseStage.Show();
            }
            if (m_kRedPoint_RiseStar != null)
            {
                m_kRedPoint_RiseStar.Show();
            }
            if (m_kRedPoint_Treasure != null)
            {
                m_kRedPoint_Treasure.Show();
                return;
            }
        }
        else if (m_currentBtnIndex == 1)
        {
            if (m_kRedPoint_Equip != null)
            {
                m_kRedPoint_Equip.Show();
            }
            if (m_kRedPoint_RiseStage != null)
            {
                m_kRedPoint_RiseStage.Hide();
            }
            if (m_kRedPoint_RiseStar != null)
            {
                m_kRedPoint_RiseStar.Show();
            }
            if (m_kRedPoint_Treasure != null)
            {
                m_kRedPoint_Treasure.Show();
                return;
            }
        }
        else if (m_currentBtnIndex == 2)
        {
            if (m_kRedPoint_Equip != null)
            {
                m_kRedPoint_Equip.Show();
            }
            if (m_kRedPoint_RiseStage != null)
            {
                m_kRedPoint_RiseStage.Show();
            }
            if (m_kRedPoint_RiseStar != null)
            {
                m_kRedPoint_RiseStar.Hide();
            }
            if (m_kRedPoint_Treasure != null)
            {
                m_kRedPoint_Treasure.Show();
                return;
            }
        }
        else if (Main.Inst.IsOpenRecharge && m_currentBtnIndex == 3)
        {
            if (m_kRedPoint_Equip != null)
            {
                m_kRedPoint_Equip.Show();
            }
            if (m_kRedPoint_RiseStage != null)
            {
                m_kRedPoint_RiseStage.Show();
            }
            if (m_kRedPoint_RiseStar != null)
            {
                m_kRedPoint_RiseStar.Show();
            }
            if (m_kRedPoint_Treasure != null)
            {
                m_kRedPoint_Treasure.Hide();
                return;
            }
        }
        else
        {
            if (m_kRedPoint_Equip != null)
            {
                m_kRedPoint_Equip.Show();
            }
            if (m_kRedPoint_RiseStage != null)
            {
                m_kRedPoint_RiseStage.Show();
            }
            if (m_kRedPoint_RiseStar != null)
            {
                m_kRedPoint_RiseStar.Show();
            }
            if (m_kRedPoint_Treasure != null)
            {
                m_kRedPoint_Treasure.Show();
            }
        }
    }

    public void ShowRiseStarEffect(int index)
    {
        // m_card becomes null in OnDestroy, so these forwarders check it before every call.
        if (m_card != null)
        {
            m_card.ShowRiseStarEffect(index);
        }
    }

    public void ShowCard()
    {
        if (m_card != null)
        {
            m_card.ShowRole();
        }
    }

    public void HideCard()
    {
        if (m_card != null)
        {
            m_card.HideRole();
        }
    }

    protected override void OnDestroy()
    {
        // Tears down the loaded child panels, calling Close for the stage panel and OnExit for the
        // others, then the card. It then turns shadow alpha mode off, removes every handler added
        // in Initialization, and finally tells HeroInfoModel the panel has closed.
        base.OnDestroy();

        if (m_HeroWindowRiseStage != null)
        {
            m_HeroWindowRiseStage.Close();
            m_HeroWindowRiseStage = null;
        }

        if (m_HeroWindowRiseStar != null)
        {
            m_HeroWindowRiseStar.OnExit();
            m_HeroWindowRiseStar = null;
        }

        if (m_HeroWindowInfo != null)
        {
            m_HeroWindowInfo.OnExit();
            m_HeroWindowInfo = null;
        }

        if (m_HeroWindowTreasure != null)
        {
            m_HeroWindowTreasure.OnExit();
        }

        if (m_HeroWindowMount != null)
        {
            m_HeroWindowMount.OnExit();
        }

        if (m_card != null)
        {
            m_card.OnExit();
            m_card = null;
        }

        YKApplication.Instance.GetManager<GraphicsManager>().ShadowMgr.AlphaMode = false;

        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.AddRole, DeleteRole);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.DeleteRole, DeleteRole);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.RoleUpdateStageOrStar, RoleUpdateStageOrStar);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.RoleExpUpdate, OnReceiveRoleExpUpdate);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.RoleStageCellUpdate, OnReceiveRoleStageCellUpdate);
        YKApplication.Instance.GlobalEvent.RemoveEvent(GameEvent.UIOpened, OnReceiveUIOpen);
        YKApplication.Instance.GlobalEvent.RemoveEvent(GameEvent.UIClosed, OnReceiveUIClose);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.RoleStageRefresh, OnReceiveRoleStageRefresh);
        Main.Inst.GlobalEvent.RemoveEvent(eName.ShowRoleWithBtn, ShowRoleWithBtn);
        HeroInfoModel.Instance.ClosePanel();
    }
}
