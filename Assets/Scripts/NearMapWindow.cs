/*
 * Shows a window that lists nearby map tiles in tabs for the MapTileView passed as the window's
 * first start argument: monsters, resources and, outside cross-server mode, player cities. OnAwake
 * looks up the child widgets and wires the sort button. Initialization then builds the tab list
 * and hands OnTypeChange to the PageTagManager. A tab change or a sort choice calls RefreshView,
 * which gets the tile list from NearMapInfoModel through a callback, filters and orders it in
 * SortDataList, and feeds it to the scroll list, which pulls rows through RefreshItem. The
 * selected tab index is kept in NearMapInfoModel.Inst.LastSelectTagIndex, which is also the
 * starting index given to the tag manager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using YoukiaUnity;
using YoukiaUnity.GUI;
using YoukiaCore;

public class NearMapWindow : GuiTreeController
{
    private AorButton m_close;

    private PageTagManager tagManager;
    private MyScrollList scrollList;
    private AorButton vipTipBtn;
    private Text searchAreaText;
    private Text m_txtTip;

    private AorButton sortBtn;
    private Text sortBtnText;
    /// <summary>
    /// Filter and order choice for the current sortable tab, set only in RefreshSortData.
    /// SortDataList returns before reading it on the role_show tab, so that tab never needs it.
    /// </summary>
    private UISortData nowSortData;

    private MapTileView mapView;

    /// <summary>
    /// Tab order: entry i is the tab at index i in the PageTagManager, so it must stay in step with
    /// the icon lists built in Initialization. It holds two entries in cross-server mode and three
    /// otherwise.
    /// </summary>
    private List<MapInfoType> showTagType = new List<MapInfoType>();
    /// <summary>
    /// List currently bound to the scroll view; RefreshItem reads rows from it by index.
    /// </summary>
    private List<MapTileData> NowInfoList;
    /// <summary>
    /// Resource tiles fetched once for mapView at initialization and merged into the resource tab
    /// on every refresh.
    /// </summary>
    private List<MapTileData> ResInfoList;

    /// <summary>
    /// Stored on the model singleton rather than on the window, so the value set by OnTypeChange is
    /// the one Initialization later passes back to the tag manager as the starting tab.
    /// </summary>
    private int nowTypeIndex
    {
        get { return NearMapInfoModel.Inst.LastSelectTagIndex; }
    	set { NearMapInfoModel.Inst.LastSelectTagIndex = value; }
    }

    private MapInfoType nowType
    {
        // Indexes showTagType directly, so the stored index must be less than its count: two in
        // cross-server mode, three otherwise.
        get { return showTagType[nowTypeIndex]; }
    }

    /// <summary>
    /// Maps the tab to its sort view kind. UISortType.End marks a tab with no sort or filter: it
    /// hides the sort button, makes its click do nothing, and makes SortDataList return at once.
    /// </summary>
    private UISortType nowSortType
    {
        get
        {
            switch (nowType)
            {
                case MapInfoType.role_show:
                    return UISortType.End;
                case MapInfoType.resource:
                    return UISortType.NearMapResource;
                case MapInfoType.monster:
                    return UISortType.NearMapArmy;
            }
            return UISortType.End;
        }
    }

    public override void OnAwake()
    {
        base.OnAwake();
        // Only when CommonModel asks for adaptation is each named top-level child passed to
        // SetFakeCenterPiovot.
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Background").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Bg").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("RightPageTagPref").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("OutLine").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("TopTip").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("SortBtn").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("SrollLsit").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("closeBtn").GetComponent<RectTransform>());
        }

        Transform trans = transform;
        m_close = trans.Find("closeBtn").GetComponent<AorButton>();
        m_close.onClick.AddListener(Close);

        tagManager = trans.Find("RightPageTagPref").GetComponent<PageTagManager>();
        scrollList = trans.Find("SrollLsit").GetComponent<MyScrollList>();

        m_txtTip = transform.Find("TopTip").GetComponent<Text>();
        vipTipBtn = transform.Find("TopTip/Btn").GetComponent<AorButton>();
        searchAreaText = vipTipBtn.transform.Find("Text").GetComponent<Text>();

        sortBtn = trans.Find("SortBtn").GetComponent<AorButton>();
        sortBtnText = sortBtn.transform.Find("Text").GetComponent<Text>();
        // Wired before Initialization fills showTagType; the click handler reads nowSortType only
        // at click time.
        InitSortBtn();
    }

    private void ShowTalkView()
    {
        GuideConfig guideConfig = ConfigManager.Instance.GetConfigFromDic<GuideConfig>(200000);
        GuideView.Inst.ShowTalkView(guideConfig, new CallBack(()=> {
            PlayerPrefsManager.Instance.SetGuideMap_1(true);
            }));
    }

    protected override void Initialization()
    {
        base.Initialization();

        // The talk view is shown until its callback records in PlayerPrefsManager that it has been
        // seen, which this check reads.
        if (!PlayerPrefsManager.Instance.GetGuideMap_1())
        {
            ShowTalkView();
        }

        // Cross-server mode drops the role_show tab. The icon lists below follow the same branch,
        // so tab names, icons and showTagType line up by index.
        if (CrossBattleModel.Inst.IsInServer)
        {
            showTagType.Add(MapInfoType.monster);
            showTagType.Add(MapInfoType.resource);
        }
        else
        {
            showTagType.Add(MapInfoType.monster);
            showTagType.Add(MapInfoType.resource);
            showTagType.Add(MapInfoType.role_show);
        }

        // The opener must pass the MapTileView as the first start argument; any other type leaves
        // mapView null through the as cast.
        object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.NearMapWindow);
        mapView = args[0] as MapTileView;
        ResInfoList = NearMapInfoModel.Inst.GetResInfoList(mapView);

        List<string> tagIconStateOn = new List<string>();
        List<string> tagIconStateChoose = new List<string>();

        if (CrossBattleModel.Inst.IsInServer)
        {
            tagIconStateOn.Add(GameUtils.GetTagIconName(TagIconType.Grain, TagState.UnSelect));
            tagIconStateOn.Add(GameUtils.GetTagIconName(TagIconType.ResourcePoint, TagState.UnSelect));

            tagIconStateChoose.Add(GameUtils.GetTagIconName(TagIconType.Grain, TagState.Select));
            tagIconStateChoose.Add(GameUtils.GetTagIconName(TagIconType.ResourcePoint, TagState.Select));
        }
        else
        {
            tagIconStateOn.Add(GameUtils.GetTagIconName(TagIconType.Cateran, TagState.UnSelect));
            tagIconStateOn.Add(GameUtils.GetTagIconName(TagIconType.ResourcePoint, TagState.UnSelect));
            tagIconStateOn.Add(GameUtils.GetTagIconName(TagIconType.PlayerCity, TagState.UnSelect));

            tagIconStateChoose.Add(GameUtils.GetTagIconName(TagIconType.Cateran, TagState.Select));
            tagIconStateChoose.Add(GameUtils.GetTagIconName(TagIconType.ResourcePoint, TagState.Select));
            tagIconStateChoose.Add(GameUtils.GetTagIconName(TagIconType.PlayerCity, TagState.Select));
        }
        tagManager.IconAtlasMatPath = "Ui/TagIcon/TagIcon4";
        tagManager.needInitCallBack = true;
        // Tab names come from showTagType in the same order as the icons. The starting index is
        // the saved LastSelectTagIndex, and OnTypeChange receives each selection.
        tagManager.InitData(GetMapInfoTypeName(showTagType), tagIconStateOn, tagIconStateChoose, OnTypeChange,null,new Vector2(0,-100),NearMapInfoModel.Inst.LastSelectTagIndex,false,"Ui/TagIcon/TagIcon2_RGB");

        // Replacing the event drops listeners attached elsewhere, so a click runs only the handler
        // below.
        vipTipBtn.onClick = new Button.ButtonClickedEvent();
        vipTipBtn.onClick.AddListener(() => {
            // With no next VIP config from the model, only the NearMap_Tip1 text is shown.
            // Otherwise a confirm dialog built from that config's id and NeedLargerMapInfoSize
            // opens, and confirming calls GuideRecharge.
            VipConfig vipConfig = NearMapInfoModel.Inst.GetNextSearchSizeChangeVipConfig();
            if(vipConfig == null)
            {
                PopViewManager.Instance.ShowPopView(Lang.get("NearMap_Tip1"));
                return;
            }
            string confirmTip = Lang.get("NearMap_Tip2", vipConfig.id, vipConfig.NeedLargerMapInfoSize);
            PopViewManager.Instance.ShowConfirmView(confirmTip, "", "",new CallBack<object[]>((object[] obj) =>
            {
                FunctionGuide.Instance.GuideRecharge();
            }));
        });
        // Both texts show SearchResSize followed by the MapCompassView_1 text.
        m_txtTip.text = Lang.get("NearMap_Tip3", NearMapInfoModel.Inst.SearchResSize, Lang.get("MapCompassView_1"));
        searchAreaText.text = NearMapInfoModel.Inst.SearchResSize + Lang.get("MapCompassView_1");
    }

    private void InitSortBtn()
    {
        // The two single-choice labels never change, so they are built once here. The multi-choice
        // labels depend on the current tab and are rebuilt on each click.
        List<string> singleStrList = GetSingleStrList();
        sortBtn.onClick = new Button.ButtonClickedEvent();
        sortBtn.onClick.AddListener(() => {
            if(nowSortType == UISortType.End)
            {
                return;
            }
            // The chosen data comes back through RefreshSortData, which also resets the scroll
            // list to the top.
            UISortModel.Instance.OpenSortView(nowSortType,
            singleStrList,
            GetMultiStr(),
            GetMultiStrList(),
            new CallBack<UISortData>(_sortdata => { RefreshSortData(_sortdata);}));
        });
    }

    private void RefreshSortData(UISortData _sortdata)
    {
        nowSortData = _sortdata;
        // The label key uses the sort index; GetSingleStrList builds labels only for indices 0 and
        // 1.
        sortBtnText.text = Lang.get(string.Format("NearMap_Sort_Single_{0}", nowSortData.m_nSortIndex));
        RefreshView(true);
    }

    private List<string> GetSingleStrList()
    {
        List<string> result = new List<string>();
        int nCount = 2;
        for (int i = 0; i < nCount; i++)
        {
            result.Add(Lang.get(string.Format("NearMap_Sort_Single_{0}", i)));
        }
        return result;
    }

    private string GetMultiStr()
    {
        string result = "";
        // In cross-server mode the army tab reads the NearMapArmy_interServer key set instead of
        // its own.
        if(CrossBattleModel.Inst.IsInServer && (int)nowSortType == (int)UISortType.NearMapArmy)
        {
            result = Lang.get(string.Format("NearMap_Sort_Multi{0}", (int)UISortType.NearMapArmy_interServer));
        }
        else
        {
            result = Lang.get(string.Format("NearMap_Sort_Multi{0}", (int)nowSortType));
        }
        return result;
    }

    private List<string> GetMultiStrList()
    {
        List<string> result = new List<string>();
        // Option counts per key set: 16 for resources and 12 for the army in normal mode,
        // overridden to 7 for the army and 11 for resources in cross-server mode.
        int nCount = nowSortType == UISortType.NearMapResource ? 16 : 12;

        if(CrossBattleModel.Inst.IsInServer && (int)nowSortType == (int)UISortType.NearMapArmy)
        {
            nCount = 7;
            for (int i = 0; i < nCount; i++)
            {
                result.Add(Lang.get(string.Format("NearMap_Sort_Multi{0}_{1}", (int)UISortType.NearMapArmy_interServer, i)));
            }
        }
        else if(CrossBattleModel.Inst.IsInServer && (int)nowSortType == (int)UISortType.NearMapResource)
        {
            nCount = 11;
            for (int i = 0; i < nCount; i++)
            {
                result.Add(Lang.get(string.Format("NearMap_Sort_Multi{0}_{1}", (int)UISortType.NearMapResource, i)));
            }
        }
        else
        {
            for (int i = 0; i < nCount; i++)
            {
                result.Add(Lang.get(string.Format("NearMap_Sort_Multi{0}_{1}", (int)nowSortType, i)));
            }
        }

        return result;
    }

    private void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.NearMapWindow);
    }

    private void OnTypeChange(int index, GameObject nobj, GameObject oldobj)
    {
        // Must be saved first, because nowType and nowSortType below read it.
        nowTypeIndex = index;
        if (nowSortType != UISortType.End)
        {
            // Loads the sort data UISortModel keeps for this tab's sort type, so each sortable tab
            // restores its own filter before the list is rebuilt from the top.
            RefreshSortData(UISortModel.Instance.GetUISortData(nowSortType));
        }
        else
        {
            RefreshView(true);
        }
    }

    public string GetMapInfoTypeName(MapInfoType type)
    {
        // The key uses the numeric enum value. In cross-server mode the monster tab uses the
        // MapInfoType_name_100 key instead.
        string result = Lang.get("MapInfoType_Name_" + ((int)type));
        if(CrossBattleModel.Inst.IsInServer && type == MapInfoType.monster)
        {
            result = Lang.get("MapInfoType_name_100");
        }
        return result;
    }

    public List<string> GetMapInfoTypeName(List<MapInfoType> typeLsit)
    {
        List<string> lsit = new List<string>();
        for (int i = 0; i < typeLsit.Count; i++)
        {
            lsit.Add(GetMapInfoTypeName(typeLsit[i]));
        }
        return lsit;
    }

    /// <summary>
    /// Handler removed from the OnMapInfoUpdate global event in OnDestroy. It refreshes without
    /// isInit, so the scroll list keeps its current position.
    /// </summary>
    void UpdataNearInfo(params object[] args)
    {
        RefreshView();
    }

    void RefreshView(bool isInit = false)
    {
        // The model delivers the list through a callback, and the second overload reads nowType
        // and nowSortType when that callback runs.
        NearMapInfoModel.Inst.GetNowTypeInfoList(mapView, nowType, _nowInfoList => {
            RefreshView(_nowInfoList, isInit);
        });
    }

    void RefreshView(List<MapTileData> _nowInfoList,bool isInit)
    {
        // Hidden only for role_show, the one tab mapped to UISortType.End.
        sortBtn.gameObject.SetActive(nowSortType != UISortType.End);
        NowInfoList = _nowInfoList;
        if (MapInfoType.resource == nowType)
        {
            // On the resource tab, the list the model returns from comparing ResInfoList with the
            // fetched list is appended before filtering, so those entries go through the same
            // filter and order.
            List<MapTileData> removedList = NearMapInfoModel.Inst.RemoveAListSameBListData(ResInfoList, NowInfoList);
            NowInfoList.AddRange(removedList);
        }
        else if (MapInfoType.role_show == nowType)
        {
            // Player cities are ordered by level, highest first; for example, levels 3, 7 and 5
            // become 7, 5, 3. SortDataList returns at once for this tab, so this order stands.
            NowInfoList.Sort((data1, data2) =>
            {
                return data2.Lv - data1.Lv;
            });
        }

        // _nowInfoList and NowInfoList are the same list object, so the in-place filter and sort
        // change what the scroll list shows.
        SortDataList(_nowInfoList);
        // Starts at row 0 after a tab or sort change, otherwise at the scroll list's current
        // index.
        scrollList.StartUpdataDragInfo(NowInfoList.Count, RefreshItem, "TSUprefabs/MapView/NearMapItem", isInit ? 0 : scrollList.NowIndex);
    }

    void RefreshItem(Transform t,int index)
    {
        // An index past the end of NowInfoList gives the item null data.
        t.GetComponent<NearMapItem>().SetData(index < NowInfoList.Count ? NowInfoList[index] : null);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.OnMapInfoUpdate, UpdataNearInfo);
    }

    /// <summary>
    /// 像筛选大王这种筛选法,只会把应该活着的留下来,不符合条件的杀死
    /// </summary>
    /// <param name="_dataList"></param>
    private void SortDataList(List<MapTileData> _dataList)
    {
        // Filtering is skipped when m_bSelctAll is set, but the list is still ordered below.
        // UISortType.End returns with the list untouched.
        switch (nowSortType)
        {
            case UISortType.NearMapArmy:
                if (!nowSortData.m_bSelctAll)
                {
                    // Option 0 keeps common units, option 1 keeps elite units, and any other
                    // option n keeps level n-1. For example, selection {0, 3} keeps common tiles
                    // of level 2 and removes elite tiles and common tiles of other levels.
                    bool AllCommon = false;
                    bool AllGefrom = false;
                    List<int> LvList = new List<int>();
                    for (int i = 0; i < nowSortData.m_nSelectIndex.Count; i++)
                    {
                        int nIndex = nowSortData.m_nSelectIndex[i];
                        if (nIndex == 0)
                        {
                            AllCommon = true;
                        }
                        else if (nIndex == 1)
                        {
                            AllGefrom = true;
                        }
                        else
                        {
                            LvList.Add(nIndex - 1);
                        }
                    }
                    // Walks backwards so RemoveAt does not shift entries still to be visited. A
                    // tile that passes the type checks still needs its level in LvList, so a
                    // selection with no level option removes every tile.
                    for (int i = _dataList.Count - 1; i >= 0; i--)
                    {
                        // Every entry on this tab is used as MapTileMonsterData; the Config access
                        // assumes the cast succeeded.
                        MapTileMonsterData MapData = _dataList[i] as MapTileMonsterData;
                        //普通部队
                        if (!AllCommon && MapData.Config.IsCommon)
                        {
                            _dataList.RemoveAt(i);
                        }
                        //部队
                        else if (!AllGefrom && MapData.Config.IsElite)
                        {
                            _dataList.RemoveAt(i);
                        }
                        else if (LvList.IndexOf(MapData.Config.Lv) == -1)
                        {
                            _dataList.RemoveAt(i);
                        }
                    }
                }

                break;
            case UISortType.NearMapResource:
                if (!nowSortData.m_bSelctAll)
                {
                    // Options 0 to 5 keep FOOD3, WOOD3, STONE3, GOLD3, BRASS and RED outputs in
                    // that order, and any other option n keeps level n-5. For example, selection
                    // {1, 7} keeps wood tiles of level 2 and removes the other five output types.
                    bool Food = false;
                    bool Wood = false;
                    bool Manufacture = false;
                    bool Money = false;
                    bool WarBonds = false;
                    bool RedBonds = false;
                    List<int> LvList = new List<int>();
                    for (int i = 0; i < nowSortData.m_nSelectIndex.Count; i++)
                    {
                        int nIndex = nowSortData.m_nSelectIndex[i];
                        if (nIndex == 0)
                        {
                            Food = true;
                        }
                        else if (nIndex == 1)
                        {
                            Wood = true;
                        }
                        else if (nIndex == 2)
                        {
                            Manufacture = true;
                        }
                        else if (nIndex == 3)
                        {
                            Money = true;
                        }
                        else if (nIndex == 4)
                        {
                            WarBonds = true;
                        }
                        else if (nIndex == 5)
                        {
                            RedBonds = true;
                        }
                        else
                        {
                            LvList.Add(nIndex - 5);
                        }
                    }
                    for (int i = _dataList.Count - 1; i >= 0; i--)
                    {
                        // Only the first entry of Config.output decides which output type a tile
                        // counts as.
                        MapTileResourceData MapData = _dataList[i] as MapTileResourceData;
                        //粮食
                        if (!Food && MapData.Config.output[0] == (long)ResType.FOOD3)
                        {
                            _dataList.RemoveAt(i);
                        }
                        //木头
                        else if (!Wood && MapData.Config.output[0] == (long)ResType.WOOD3)
                        {
                            _dataList.RemoveAt(i);
                        }
                        //工匠
                        else if (!Manufacture && MapData.Config.output[0] == (long)ResType.STONE3)
                        {
                            _dataList.RemoveAt(i);
                        }
                        //铜钱
                        else if (!Money && MapData.Config.output[0] == (long)ResType.GOLD3)
                        {
                            _dataList.RemoveAt(i);
                        }
                        //军票
                        else if (!WarBonds && MapData.Config.output[0] == (long)ResType.BRASS)
                        {
                            _dataList.RemoveAt(i);
                        }
                        //红券
                        else if (!RedBonds && MapData.Config.output[0] == (long)ResType.RED)
                        {
                            _dataList.RemoveAt(i);
                        }
                        else if (LvList.IndexOf(MapData.Config.Lv) == -1)
                        {
                            _dataList.RemoveAt(i);
                        }
                    }
                }
                break;
            case UISortType.End:
                return;
        }

        // Orders by level in the direction given by m_nSortIndex and breaks ties by Config.sortId,
        // ascending. For example, descending levels 4, 4, 2 with sortIds 9, 3, 1 give (4,3),
        // (4,9), (2,1).
        _dataList.Sort((_data1,_data2)=> {
            if (nowSortData.m_nSortIndex == (int)UISortModel.eSortIndex.Ascending)
            {
                if(_data1.Lv != _data2.Lv)
                {
                    return _data1.Lv - _data2.Lv;
                }
            }
            else
            {
                if (_data1.Lv != _data2.Lv)
                {
                    return _data2.Lv - _data1.Lv;
                }
            }

            // The cast follows the sort type, so on the army tab every entry must be monster data,
            // and on the resource tab every entry must be resource data.
            if ((int)nowSortType == (int)UISortType.NearMapArmy)
            {
                return (_data1 as MapTileMonsterData).Config.sortId - (_data2 as MapTileMonsterData).Config.sortId;
            }
            else
            {
                return (_data1 as MapTileResourceData).Config.sortId - (_data2 as MapTileResourceData).Config.sortId;
            }
        });
    }
}
