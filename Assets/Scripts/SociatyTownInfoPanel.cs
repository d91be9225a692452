/*
 * Drives the territory info panel. The top part shows counts of the player's sociaty cities:
 * occupied against the maximum, the sum of the two opturning types, and junctions. A tag bar
 * switches the lower part between four views. The tech view fills its own scroll list from a
 * cached, sorted tech table and greys out inactive techs. The explore, task and donate views share
 * a second scroll list of SociatyTownInfoItem rows, one per occupied city. Their row buttons jump
 * the map to the city and open its city function in a different mode for each view. OnAwake must
 * run before ShowPanel, which builds the tags whose change callback fills the lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using YoukiaUnity.App;

/// <summary>
/// 领地信息面板
/// </summary>
public class SociatyTownInfoPanel : MonoSwitch
{
    //显示的页面类型
    private enum ShowType
    {
        /// <summary>
        /// The numeric values are appended to localisation keys for tag names and help texts, so
        /// they must match those keys.
        /// </summary>
        Tech = 1,
        Explore = 2,
        Task = 3,
        Donate = 4,
    }

    private ShowType nowShowType;
    private List<ShowType> showTypeList;

    private RectTransform panel;

    private RectTransform part1;
    private List<Text> part1Info;

    private RectTransform part2;
    private PageTagManager ptm;

    private RectTransform part3;
    private Text HelpText;
    private MyScrollList techList;
    private MyScrollList scrollList;

    private AorButton Part1Btn;

    /// <summary>
    /// 表格数据（按激活和ID排序）
    /// </summary>
    private List<MapTownTechConfig> townTechList;
    /// <summary>
    /// Built once on first use, then never cleared by this class. Active techs come first, ordered
    /// by descending position in ActiveTechIds, and inactive ones follow by ascending id. For
    /// example, with active ids [5, 9], configs 3, 5, 7 and 9 get indices -1, 0, -1 and 1 and sort
    /// as 9, 5, 3, 7.
    /// </summary>
    private List<MapTownTechConfig> TownTechList
    {
        get
        {
            if (townTechList == null)
            {
                townTechList = MapTownModel.Inst.GetAllTownsTechList();
                townTechList.Sort((data1, data2) =>
                {
                    int index1 = ActiveTechIds.IndexOf(data1.id);
                    int index2 = ActiveTechIds.IndexOf(data2.id);

                    if (index1 != index2)
                    {
                        // A larger index sorts earlier. Because an inactive index is -1, every
                        // active tech lands before every inactive one.
                        return index2 - index1;
                    }
                    else
                    {
                        if (index1 == -1)
                        {
                            return data1.id.CompareTo(data2.id);
                        }
                        if (index2 == -1)
                        {
                            return -1;
                        }
                        return (int)(data1.id - data2.id);
                    }
                });
            }
            return townTechList;
        }
    }

    /// <summary>
    /// 激活的项
    /// </summary>
    private List<long> activeTechIds;
    /// <summary>
    /// Cached on first access from the towns occupied by the player's own sociaty Uid, so later
    /// changes in occupation are not reflected while this component lives.
    /// </summary>
    private List<long> ActiveTechIds
    {
        get
        {
            if (activeTechIds == null)
            {
                activeTechIds = MapTownModel.Inst.GetTownsActiveTechIds(MapTownModel.Inst.GetOccupyTownsForSociatyUid(SociatySystemModel.Inst.MySociatyData.Uid));
            }
            return activeTechIds;
        }
    }

    public override void OnAwake()
    {
        base.OnAwake();

        panel = transform.Find("Panel").GetComponent<RectTransform>();

        part1 = panel.transform.Find("Part1").GetComponent<RectTransform>();
        part1Info = new List<Text>();
        // Info1 to Info3 fill part1Info[0] to part1Info[2] in that order, which RefreshPart1
        // relies on.
        for (int i = 1; i <= 3; i++)
        {
            part1Info.Add(part1.Find("Info" + i).GetComponent<Text>());
        }

        part2 = panel.transform.Find("Part2").GetComponent<RectTransform>();
        ptm = part2.Find("PageTag").GetComponent<PageTagManager>();

        part3 = panel.transform.Find("Part3").GetComponent<RectTransform>();
        HelpText = part3.Find("HelpText").GetComponent<Text>();
        techList = part3.Find("ScrollList1").GetComponent<MyScrollList>();
        scrollList = part3.Find("ScrollList2").GetComponent<MyScrollList>();

        Part1Btn = part1.transform.Find("Btn").GetComponent<AorButton>();
        Part1Btn.onClick.AddListener(()=>ShowWindowManager.Instance.OpenUI(Def.eWindowType.FirstOccupyAwardInfoWindow));

        // The list order is the tag order: OnTagChange maps a tag index straight into this list.
        showTypeList = new List<ShowType>() { ShowType.Tech, ShowType.Explore, ShowType.Task, ShowType.Donate };
    }

    protected override void Initialization()
    {
        base.Initialization();
        ShowPanel();
    }

    /// <summary>
    /// Refreshes both parts each time the panel is shown. Building the tags in RefreshPart2 is what
    /// leads to the lower list being filled through OnTagChange.
    /// </summary>
    public void ShowPanel()
    {
        gameObject.SetActive(true);
        RefreshPart1();
        RefreshPart2();
    }

    public void HidePanel()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 刷新第一部分
    /// </summary>
    private void RefreshPart1()
    {
        part1Info[0].text = Lang.get("Sociaty_TownInfo1_1",
            SociatySystemModel.Inst.MySociatyData.m_OccupatedCitySidList.Count,
            SociatySystemModel.Inst.MySociatyData.MaxCityCount);
        // In-progress opturning cities are counted in both directions, in and out, and summed into
        // one figure.
        part1Info[1].text = Lang.get("Sociaty_TownInfo1_2",
            SociatySystemModel.Inst.MySociatyData.GetCityListByType((int)MapTownType.PlayerTown_OpturningIn).Count
            + SociatySystemModel.Inst.MySociatyData.GetCityListByType((int)MapTownType.PlayerTown_OpturningOut).Count);
        part1Info[2].text = Lang.get("Sociaty_TownInfo1_3",
            SociatySystemModel.Inst.MySociatyData.GetCityListByType((int)MapTownType.PlayerTown_Junction).Count);
    }

    /// <summary>
    /// 刷新第二部分
    /// </summary>
    private void RefreshPart2()
    {
        ptm.needInitCallBack = true;
        List<string> names = new List<string>();
        for (int i = 0; i < showTypeList.Count; i++)
        {
            // Tag names come from keys ending in the enum value, for example
            // Sociaty_TownInfo_Tag_1 for Tech.
            names.Add(Lang.get("Sociaty_TownInfo_Tag_" + (int)showTypeList[i]));
        }
        ptm.InitData(names, OnTagChange, null, new Vector2(200, 0), 0, false, "Ui/TagIcon/TagIcon2_RGB");
    }

    /// <summary>
    /// Only the selected index is used; the new and old tag objects are ignored. The help text key
    /// is built the same way as the tag names.
    /// </summary>
    private void OnTagChange(int _index, GameObject _nobj, GameObject _oobj)
    {
        nowShowType = showTypeList[_index];
        HelpText.text = Lang.get("Sociaty_TownInfo_Help_" + (int)nowShowType);

        // Tech uses its own list and every other view shares scrollList, so exactly one of them is
        // visible.
        techList.gameObject.SetActive(nowShowType == ShowType.Tech);
        scrollList.gameObject.SetActive(nowShowType != ShowType.Tech);

        switch (nowShowType)
        {
            case ShowType.Tech:
                ShowTechPanel();
                break;
            case ShowType.Explore:
                ShowExplorePanel();
                break;
            case ShowType.Task:
                ShowTaskPanel();
                break;
            case ShowType.Donate:
                ShowDonatePanel();
                break;
        }
    }

    private void ShowTechPanel()
    {
        // Bound lazily per visible row by index into the sorted table. A tech is shown grey when
        // its id is not in ActiveTechIds.
        techList.StartUpdataDragInfo(TownTechList.Count, delegate (Transform _trans, int _index)
        {
            MapTownTechConfig _conf = TownTechList[_index];
            ItemPref pref = _trans.GetComponent<ItemPref>();
            pref.SetData(_conf);
            AorButton btn = pref.GetComponent<AorButton>();
            btn.SetGray(ActiveTechIds.IndexOf(_conf.id) == -1);
            // Rows are recycled by the scroll list, so the click event is replaced before adding
            // this row's listener.
            btn.onClick = new Button.ButtonClickedEvent();
            btn.onClick.AddListener(delegate
            {
                SLGGUITreeComponent _gui = SGGame.Instance.GuiStackManager.CurrentComponent as SLGGUITreeComponent;

                ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapTownTechItemInfoWindow, _conf);
            });
        });
    }

    private void ShowExplorePanel()
    {
        #region 依次是：1，城池，2，主城，3，关卡
        List<SociatyCityData> _cityList = SociatySystemModel.Inst.MySociatyData.m_OccupatedCitySidList;
        // Cities are sorted by ascending TownType, then by descending level within a type.
        _cityList = _cityList.OrderBy(t => (int)t.TownType).ThenByDescending(t => t.Lv).ToList();
        #endregion
        // The row count is padded to at least loopcount - 3. For example, with loopcount 8 and 2
        // cities, 5 rows are bound, and indexes 2 to 4 get null and render as empty rows.
        scrollList.StartUpdataDragInfo(Mathf.Max(scrollList.loopcount - 3, _cityList.Count), delegate (Transform _trans, int _index)
        {
            SociatyTownInfoItem item = _trans.GetComponent<SociatyTownInfoItem>();
            SociatyCityData _data = _index < _cityList.Count ? _cityList[_index] : null;
            item.RefreshItem(_data, Lang.get("Sociaty_TownInfo_ItemName_2"), delegate
            {
                // Outside the map view, the city action is deferred to a one-shot OnMapInfoUpdate
                // handler. Inside it, the GuideMapView_Pos completion callback runs the action
                // directly.
                bool _isInMap = ShowWindowManager.Instance.CurrentStage == Def.eWindowType.MapViewPage;
                var _tileD = new TileMapData45R() { u = _data.config.UVCoord[0], v = _data.config.UVCoord[1], spriteId = _data.config.mapShowType };

                #region add listener
                if (!_isInMap)
                {
                    // Declared as null first so the handler can refer to itself when it
                    // unregisters.
                    YoukiaCore.EventCallBack _OpenCityTown = null;
                    _OpenCityTown = delegate (object[] _infos)
                    {
                        // Ignores updates for other tiles; only an update whose second argument
                        // equals this tile's packed position runs the action.
                        if ((int)_infos[1] != _tileD.GetPosInt)
                            return;

                        MapFuncMenuManage.Inst.OnFuncClick(PlayerMapFunc.JingRuChengChi, _tileD);
                        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.OnMapInfoUpdate, _OpenCityTown);
                    };
                    Main.Inst.GlobalEvent.AddEvent(eNameUI.OnMapInfoUpdate, _OpenCityTown);
                }
                #endregion

                FunctionGuide.Instance.GuideMapView_Pos(_data.config.UVCoord[0], _data.config.UVCoord[1], delegate
                {
                    if (_isInMap)
                        MapFuncMenuManage.Inst.OnFuncClick(PlayerMapFunc.JingRuChengChi, _tileD);
                }, MapJumpType.JustShowSelect);
            });
        });
    }

    private void ShowTaskPanel()
    {
        #region 依次是：1，城池，2，主城，3，关卡
        // Same flow as the explore view, but the city action opens in the Task mode of
        // MapTownTaskWindow.
        List<SociatyCityData> _cityList = SociatySystemModel.Inst.MySociatyData.m_OccupatedCitySidList;
        _cityList = _cityList.OrderBy(t => (int)t.TownType).ThenByDescending(t => t.Lv).ToList();
        #endregion
        scrollList.StartUpdataDragInfo(Mathf.Max(scrollList.loopcount - 3, _cityList.Count), delegate (Transform _trans, int _index)
        {
            SociatyTownInfoItem item = _trans.GetComponent<SociatyTownInfoItem>();
            SociatyCityData _data = _index < _cityList.Count ? _cityList[_index] : null;
            item.RefreshItem(_data, Lang.get("Sociaty_TownInfo_ItemName_3"), delegate
            {
                bool _isInMap = ShowWindowManager.Instance.CurrentStage == Def.eWindowType.MapViewPage;
                var _tileD = new TileMapData45R() { u = _data.config.UVCoord[0], v = _data.config.UVCoord[1], spriteId = _data.config.mapShowType };

                #region add listener
                if (!_isInMap)
                {
                    YoukiaCore.EventCallBack _OpenCityTown = null;
                    _OpenCityTown = delegate (object[] _infos)
                    {
                        if ((int)_infos[1] != _tileD.GetPosInt)
                            return;

                        MapFuncMenuManage.Inst.OnFuncClick(PlayerMapFunc.JingRuChengChi, _tileD, MapTownTaskWindow.ShowType.Task);
                        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.OnMapInfoUpdate, _OpenCityTown);
                    };
                    Main.Inst.GlobalEvent.AddEvent(eNameUI.OnMapInfoUpdate, _OpenCityTown);
                }
                #endregion

                FunctionGuide.Instance.GuideMapView_Pos(_data.config.UVCoord[0], _data.config.UVCoord[1], delegate
                {
                    if (_isInMap)
                        MapFuncMenuManage.Inst.OnFuncClick(PlayerMapFunc.JingRuChengChi, _tileD, MapTownTaskWindow.ShowType.Task);
                }, MapJumpType.JustShowSelect);
            });
        });
    }

    private void ShowDonatePanel()
    {
        #region 依次是：1，城池，2，主城，3，关卡
        // Same flow again, with the Donate mode.
        List<SociatyCityData> _cityList = SociatySystemModel.Inst.MySociatyData.m_OccupatedCitySidList;
        _cityList = _cityList.OrderBy(t => (int)t.TownType).ThenByDescending(t => t.Lv).ToList();
        #endregion
        scrollList.StartUpdataDragInfo(Mathf.Max(scrollList.loopcount - 3, _cityList.Count), delegate (Transform _trans, int _index)
        {
            SociatyTownInfoItem item = _trans.GetComponent<SociatyTownInfoItem>();
            SociatyCityData _data = _index < _cityList.Count ? _cityList[_index] : null;
            item.RefreshItem(_data, Lang.get("Sociaty_TownInfo_ItemName_4"), delegate
            {
                bool _isInMap = ShowWindowManager.Instance.CurrentStage == Def.eWindowType.MapViewPage;
                var _tileD = new TileMapData45R() { u = _data.config.UVCoord[0], v = _data.config.UVCoord[1], spriteId = _data.config.mapShowType };

                #region add listener
                if (!_isInMap)
                {
                    YoukiaCore.EventCallBack _OpenCityTown = null;
                    _OpenCityTown = delegate (object[] _infos)
                    {
                        if ((int)_infos[1] != _tileD.GetPosInt)
                            return;

                        MapFuncMenuManage.Inst.OnFuncClick(PlayerMapFunc.JingRuChengChi, _tileD, MapTownTaskWindow.ShowType.Donate);
                        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.OnMapInfoUpdate, _OpenCityTown);
                    };
                    Main.Inst.GlobalEvent.AddEvent(eNameUI.OnMapInfoUpdate, _OpenCityTown);
                }
                #endregion

                FunctionGuide.Instance.GuideMapView_Pos(_data.config.UVCoord[0], _data.config.UVCoord[1], delegate
                {
                    if (_isInMap)
                        MapFuncMenuManage.Inst.OnFuncClick(PlayerMapFunc.JingRuChengChi, _tileD, MapTownTaskWindow.ShowType.Donate);
                }, MapJumpType.JustShowSelect);
            });
        });
    }

    /// <summary>
    /// Maps each city to its config id in list order; an empty list yields an empty result.
    /// </summary>
    private List<long> GetSidListWithSociatyCityDataList(List<SociatyCityData> _list)
    {
        List<long> result = new List<long>();
        for (int i = 0; i < _list.Count; i++)
        {
            result.Add(_list[i].config.id);
        }
        return result;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Stops any coroutines still running on this component once it is destroyed.
        StopAllCoroutines();
    }
}
