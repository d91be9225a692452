/*
 * Drives a map-building info panel: a left scroll list of building configs and a right side with
 * two tabs. ShowPanel or RefreshPanel sets ShowType, fills configList through InitConfigList and
 * draws the list. It then asks MapBuildingModel for server data on the config at currSelectIndex;
 * when the reply arrives, RefreshInfoPanel runs only if that index is still selected.
 * RefreshInfoPanel loads currBuildingData and the donation resource types, fills the header and
 * rebuilds the tabs, whose handler shows either Part2 (placed buildings) or Part3 (donation
 * sliders and the donate/build buttons). OnAwake must run first, since every other method uses the
 * child references it caches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.Mission;
using YoukiaUnity;
using YoukiaUnity.App;

public class MapBuildingInfoPanel : MonoSwitch
{

    /// <summary>
    /// Overwritten by ShowPanel and RefreshPanel; InitConfigList reads it to pick where the config
    /// list comes from.
    /// </summary>
    public MapInfoType ShowType = MapInfoType.SociatyBuilding;

    //配置列表
    private MyScrollList buildingConfigList;
    //页签
    private PageTagManager ptg;
    //名称
    private AorText nameText;
    private AorRawImage bgIcon;
    private AorImage icon;
    private AorText desc1;
    private Text tip1;
    private Text tip2;
    /// <summary>
    /// Shown only while tab 1 is selected; holds buildingList2.
    /// </summary>
    private Transform part2;
    private MyScrollList buildingList2;
    /// <summary>
    /// Shown only while tab 0 is selected; holds the progress slider, the three resource rows and
    /// both buttons.
    /// </summary>
    private Transform part3;
    private Slider needNumSilder;
    private Text needNumText;
    //可捐资源节点
    private List<Transform> silderNode;
    //可捐资源滑动条
    private List<Slider> silders;
    //可捐资源输入框
    private List<AorInputField> numInputs;
    //可捐资源展示数据
    private List<Text> showTexts;
    /// <summary>
    /// silderNode, silders, numInputs, showTexts and icons are parallel lists, and index i in each
    /// is the same resource row.
    /// </summary>
    private List<AorImage> icons;
    private Text part3Tip1;
    private Text part3Tip2;
    private AorButton btn1;
    private AorButton btn2;
    private Transform resGrid;
    //配置数据
    private List<MapBuildingConfig> configList;
    //数据
    private List<MapTileBuildingData> dataList;
    public int nowSelectIndex;
    //当前选择
    private int currSelectIndex;
    //当前页签
    private int currSelectTag;
    //城镇数据
    private MapTileTownData townData;
    //非城镇数据
    private TileMapData45R _dataTile;
    /// <summary>
    /// Set only by RefreshPanel and called after the build button opens the build view; ShowPanel
    /// leaves the last value in place.
    /// </summary>
    private CallBack<MapBuildingConfig> buildingClick;
    /// <summary>
    /// Rebuilt on each RefreshInfoPanel from the config's repairOrUpLvUseId, in order; entry i is
    /// bound to resource row i.
    /// </summary>
    private List<ResType> donateResType;
    //当前交互数据
    private MapBuildingData currBuildingData;
    //当前选择配置
    MapBuildingConfig CurrSelectConfig
    {
        get
        {
            // No bounds check: configList must be non-empty and currSelectIndex must still be in
            // range after InitConfigList replaces the list, since the index is kept across calls.
            return configList[currSelectIndex];
        }
    }

    /// <summary>
    /// Caches child components by fixed hierarchy paths; if a path is missing, Find returns null
    /// and the GetComponent chain throws.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();
        Transform t = transform;
        buildingConfigList = t.Find("InfoList/scrollList").GetComponent<MyScrollList>();

        ptg = t.Find("InfoPanel/PageTag").GetComponent<PageTagManager>();
        Transform part1 = t.Find("InfoPanel/Part1");
        nameText = part1.Find("Title/Text").GetComponent<AorText>();
        bgIcon = part1.Find("IconBG").GetComponent<AorRawImage>();
        icon = part1.Find("Icon").GetComponent<AorImage>();
        desc1 = part1.Find("Desc/Text").GetComponent<AorText>();
        part2 = t.Find("InfoPanel/Part2");
        buildingList2 = part2.Find("InfoList").GetComponent<MyScrollList>();
        tip1 = t.Find("InfoPanel/Tip1").GetComponent<Text>();
        tip2 = t.Find("InfoPanel/Tip2").GetComponent<Text>();
        part3 = t.Find("InfoPanel/Part3");
        needNumSilder = part3.Find("slider").GetComponent<Slider>();
        needNumText = needNumSilder.transform.Find("Text").GetComponent<Text>();
        silderNode = new List<Transform>();
        silders = new List<Slider>();
        numInputs = new List<AorInputField>();
        showTexts = new List<Text>();
        icons = new List<AorImage>();
        resGrid = part3.Find("Grid");
        // Rows are named resSlider1 to resSlider3, so list index 0 holds resSlider1;
        // RefreshInfoPanelPart3 and GetUseValueForType depend on this mapping.
        for (int i = 1; i <= 3; i++)
        {
            Transform silderNodeTran = resGrid.Find("resSlider" + i.ToString());
            silderNode.Add(silderNodeTran);
            silders.Add(silderNodeTran.Find("Slider").GetComponent<Slider>());
            numInputs.Add(silderNodeTran.Find("InputField").GetComponent<AorInputField>());
            showTexts.Add(silderNodeTran.Find("ShowText").GetComponent<Text>());
            icons.Add(silderNodeTran.Find("Icon").GetComponent<AorImage>());
        }
        donateResType = new List<ResType>();
        part3Tip1 = part3.transform.Find("tip1").GetComponent<Text>();
        part3Tip2 = part3.transform.Find("tip2").GetComponent<Text>();
        btn1 = part3.Find("btnGrid/Btn1").GetComponent<AorButton>();
        btn2 = part3.Find("btnGrid/Btn2").GetComponent<AorButton>();
        dataList = new List<MapTileBuildingData>();
    }

    /// <summary>
    /// Always uses SociatyBuilding mode and asks for server data with town id 0; townData is not
    /// cleared here.
    /// </summary>
    public void ShowPanel(CallBack _buildingClick = null)
    {
        gameObject.SetActive(true);
        ShowType = MapInfoType.SociatyBuilding;
        InitConfigList();

        // The list is drawn before the empty check, so an empty config list still sets a count of
        // zero.
        buildingConfigList.StartUpdataDragInfo(configList.Count, RefreshConfigItem, null);
        if (configList.Count == 0)
        {
            return;
        }
        // The selection is captured so that a late reply for an older selection does not redraw
        // the panel after the player has picked another entry.
        int _index = currSelectIndex;
        MapBuildingModel.Inst.GetInfoDataForServce(configList[_index], 0, delegate
        {
            // Unity's overloaded equality makes this true once the component is destroyed, so a
            // reply that arrives after that does nothing.
            if (this == null)
            {
                return;
            }
            if (currSelectIndex == _index)
            {
                RefreshInfoPanel();
            }
        });
    }

    public void RefreshPanel(MapTileTownData _townData, TileMapData45R dataTile, CallBack<MapBuildingConfig> _buildingClick = null)
    {
        townData = _townData;
        _dataTile = dataTile;
        // Example: a town for which IsOurCity is true gives TownBuilding; a foreign town or null
        // townData gives PublicBuilding, which gets an empty config list, so the method stops
        // after clearing the scroll list.
        ShowType = townData != null && townData.IsOurCity() ? MapInfoType.TownBuilding : MapInfoType.PublicBuilding;
        InitConfigList();
        buildingClick = _buildingClick;
        buildingConfigList.StartUpdataDragInfo(configList.Count, RefreshConfigItem, null);
        if (configList.Count == 0)
        {
            return;
        }
        int _index = currSelectIndex;
        // The town config id goes with the request so the server data is keyed by town; 0 is sent
        // when there is no town.
        MapBuildingModel.Inst.GetInfoDataForServce(configList[_index], townData != null ? (int)townData.Config.id : 0, delegate
        {
            if (this == null)
            {
                return;
            }
            if (currSelectIndex == _index)
            {
                RefreshInfoPanel();
            }
        });
    }

    /// <summary>
    /// The TownBuilding branch dereferences townData; RefreshPanel only picks that mode when
    /// townData is non-null.
    /// </summary>
    public void InitConfigList()
    {
        if (ShowType == MapInfoType.SociatyBuilding)
        {
            configList = SociatySystemModel.Inst.MySociatyData.GetOpenBuildingList();
        }
        else if (ShowType == MapInfoType.TownBuilding)
        {
            configList = townData.GetMiniMapData().GetOpenBuildingList();
        }
        else
        {
            configList = new List<MapBuildingConfig>();
        }
    }

    /// <summary>
    /// Filler for each left-list row: binds the config, shows a status text and wires the click.
    /// </summary>
    private void RefreshConfigItem(Transform _trans, int _index)
    {
        MapBuildingConfig _data = configList[_index];
        ItemPref item = _trans.GetComponent<ItemPref>();
        item.SetData(_data);
        string desc = "";
        int _unlockLv = -1;
        int _needLv = -1;
        // Level data comes from MySociatyData when there is no town, otherwise from the town's
        // minimap data.
        if (townData == null)
        {
            SociatyData data = SociatySystemModel.Inst.MySociatyData;
            _unlockLv = data.GetUnlockLvCanBuildBySid(_data.id);
            _needLv = data.Level;
        }
        else
        {
            MiniMapTownData data = townData.GetMiniMapData();
            _unlockLv = data.GetUnlockLvCanBuildBySid(_data.id);
            _needLv = data.Lv;
        }
        // An unlock level of -1 means the building cannot be built at all; a current level below
        // the unlock level gives the locked text; otherwise no text is shown.
        if (_unlockLv == -1)
        {
            desc = Lang.get("MapBuilding_Tip_5");
        }
        else if (_needLv < _unlockLv)
        {
            desc = Lang.get("MapBuilding_Tip_23");
        }
        else
        {
            desc = "";
        }
        item.SetCount(desc, TextAnchor.MiddleRight);
        item.SetSelect(currSelectIndex == _index);
        item.SetClick((GameObject _btn) =>
        {
            // Only the -1 case blocks selection; level-locked rows can still be selected and
            // inspected.
            if (_unlockLv == -1)
            {
                return;
            }
            currSelectIndex = _index;
            // Updates the highlight on the rows already on screen instead of redrawing the whole
            // list.
            RefreshInfoListItemSelect();
            // A town building dereferences townData here, so it must only appear in lists built
            // from a town.
            MapBuildingModel.Inst.GetInfoDataForServce(_data, _data.IsTownBuilding ? (int)townData.Config.id : 0, delegate
            {
                if (this == null)
                {
                    return;
                }
                if (currSelectIndex == _index)
                {
                    RefreshInfoPanel();
                }
            });
        });
    }

    /// <summary>
    /// Called only from server replies, after MapBuildingModel holds fresh data for the selected
    /// config.
    /// </summary>
    private void RefreshInfoPanel()
    {
        //刷新状态数据
        if (CurrSelectConfig.IsTownBuilding)
        {
            // Town buildings are looked up by town id and config id; other buildings by config id
            // alone.
            currBuildingData = MapBuildingModel.Inst.GetBuildData(townData.Config.id, CurrSelectConfig.id);
        }
        else
        {
            currBuildingData = MapBuildingModel.Inst.GetBuildData((int)CurrSelectConfig.id);
        }
        // currBuildingData and donateResType are set before the tabs are rebuilt because the tab
        // handlers read both.
        donateResType.Clear();
        foreach (var resId in CurrSelectConfig.repairOrUpLvUseId)
        {
            donateResType.Add((ResType)resId);
        }

        RefreshInfoPanelPart1();

        List<string> tagList = new List<string>();
        tagList.Add(Lang.get("MapBuilding_InfoPanel_Tip1"));
        tagList.Add(Lang.get("MapBuilding_InfoPanel_Tip2"));
        // Lets OnTagInit attach a red point to each tab as it is created.
        ptg.needInitCallBack = true;
        ptg.OnInitTagCallback = OnTagInit;
        // Passing currSelectTag keeps the same tab open when the player switches buildings.
        ptg.InitData(
            tagList,
            OnTagChange,
            null,
             new Vector2(124, 0),
            currSelectTag);
    }

    /// <summary>
    /// Only tab 1, the placed-buildings list, gets the Union_MapBuilding red point; the child is
    /// optional and skipped if it is not found.
    /// </summary>
    private void OnTagInit(int _index, GameObject obj)
    {
        if (_index == 1)
        {
            RedPointPref redPoint = GameUtils.GetChild<RedPointPref>(obj, "RedPointPref");
            if (redPoint != null)
            {
                redPoint.Init(RedPointType.Union_MapBuilding);
            }
        }
    }

    private void OnTagChange(int _index, GameObject nobj, GameObject oobg)
    {
        // Remembered so the next RefreshInfoPanel reopens this tab; 1 shows Part2, 0 shows Part3,
        // and only the visible part is refreshed.
        currSelectTag = _index;
        part2.gameObject.SetActive(currSelectTag == 1);
        part3.gameObject.SetActive(currSelectTag == 0);
        if (currSelectTag == 1)
        {
            RefreshInfoPanelPart2();
        }
        else if (currSelectTag == 0)
        {
            RefreshInfoPanelPart3();
        }
    }
    //左边信息
    private void RefreshInfoPanelPart1()
    {
        // Image paths are built from the current season's config; mapSpritePath must have at least
        // two entries because index 1 is read.
        MapBuildingConfig config = CurrSelectConfig;
        nameText.text = config.name;
        SeasonConfig curConfig = SeasonModel.Instance.GetCurSeasonConfig();
        bgIcon.LoadImage(curConfig.mapIconPath + config.UIBGIconPath);
        icon.LoadImage(curConfig.mapResPath + "tilesAtlas4_RGB", config.mapSpritePath[1], (AorImage _image) =>
        {
            // Resizes the icon to the loaded sprite once loading finishes.
            _image.SetNativeSize();
        }, curConfig.mapResPath + "tilesAtlas4_Mat");
        desc1.text = config.describe;
    }
    //右边信息
    private void RefreshInfoPanelPart2()
    {
        // The count tips are shared by both tabs, so they are redrawn here as well as in Part3.
        RefrehRightPanelTip();
        //建筑
        dataList = currBuildingData.mapBuildList;
        buildingList2.StartUpdataDragInfo(dataList.Count, RefreshDataItem, null);
    }
    //右边建筑数量信息
    private void RefrehRightPanelTip()
    {
        int _unlockLv = -1;
        if (townData == null)
        {
            SociatyData data = SociatySystemModel.Inst.MySociatyData;
            _unlockLv = data.GetUnlockLvCanBuildBySid(CurrSelectConfig.id);
            if (_unlockLv == -1)
            {
                tip1.text = Lang.get("MapBuilding_Tip_5");
                tip2.text = "";
                return;
            }
            if (data.Level < _unlockLv)
            {
                tip1.text = Lang.get("MapBuilding_InfoPanel_Tip5", Lang.get("RankType_ArmyGroup"), _unlockLv);
                var _tuple = data.GetNextCanBuildNumChangeOnLv(CurrSelectConfig.id);
                if (_tuple.Key > 0)
                {
                    tip2.text = Lang.get("MapBuilding_InfoPanel_Tip6", Lang.get("RankType_ArmyGroup"), _tuple.Key, ColorTools.HandlerTextAddColor(ColorTools.GemColor_Green, _tuple.Value.ToString()));
                }
                else
                {
                    tip2.text = "";
                }
            }
            else
            {
                tip1.text = Lang.get("MapBuilding_InfoPanel_Tip4", currBuildingData.currBuildNum, currBuildingData.GetBuildMaxNum());
                var _tuple = data.GetNextCanBuildNumChangeOnLv(CurrSelectConfig.id);
                if (_tuple.Key > 0)
                {
                    tip2.text = Lang.get("MapBuilding_InfoPanel_Tip6", Lang.get("RankType_ArmyGroup"), _tuple.Key, ColorTools.HandlerTextAddColor(ColorTools.GemColor_Green, _tuple.Value.ToString()));
                }
                else
                {
                    tip2.text = "";
                }
            }
        }
        else
        {
            MiniMapTownData data = townData.GetMiniMapData();
            _unlockLv = data.GetUnlockLvCanBuildBySid(CurrSelectConfig.id);
            if (_unlockLv == -1)
            {
                tip1.text = Lang.get("MapBuilding_Tip_5");
                tip2.text = "";
                return;
            }
            if (data.Lv < _unlockLv)
            {
                tip1.text = Lang.get("MapBuilding_InfoPanel_Tip5", townData.Name, _unlockLv);
                // In the town branch, tip2 stays empty while CrossBattleModel reports IsInServer.
                if (CrossBattleModel.Inst.IsInServer)
                {
                    tip2.text = "";
                    return;
                }
                var _tuple = data.GetNextCanBuildNumChangeOnLv(CurrSelectConfig.id);
                if (_tuple.Key > 0)
                {
                    tip2.text = Lang.get("MapBuilding_InfoPanel_Tip6", townData.Name, _tuple.Key, ColorTools.HandlerTextAddColor(ColorTools.GemColor_Green, _tuple.Value.ToString()));
                }
                else
                {
                    tip2.text = "";
                }
            }
            else
            {
                tip1.text = Lang.get("MapBuilding_InfoPanel_Tip4", currBuildingData.currBuildNum, currBuildingData.GetBuildMaxNum());
                if (CrossBattleModel.Inst.IsInServer)
                {
                    tip2.text = "";
                    return;
                }
                var _tuple = data.GetNextCanBuildNumChangeOnLv(CurrSelectConfig.id);
                if (_tuple.Key > 0)
                {
                    tip2.text = Lang.get("MapBuilding_InfoPanel_Tip6", townData.Name, _tuple.Key, ColorTools.HandlerTextAddColor(ColorTools.GemColor_Green, _tuple.Value.ToString()));
                }
                else
                {
                    tip2.text = "";
                }
            }
        }
    }

    /// <summary>
    /// Rows are reused by the scroll list, so every field is rewritten on each call.
    /// </summary>
    private void RefreshDataItem(Transform _trans, int _index)
    {
        var _data = dataList[_index];

        //城市
        Text cityName = _trans.Find("name").GetComponent<Text>();
        AorText levelText = _trans.Find("lv").GetComponent<AorText>();
        AorButton cityPosClick = _trans.Find("posBtn").GetComponent<AorButton>();
        AorText posText = cityPosClick.transform.Find("Text").GetComponent<AorText>();
        Text stateText = _trans.Find("state").GetComponent<Text>();
        levelText.text = Lang.get("Common_Level_2", _data.Lv);

        // Replacing the event object drops the listener from the row's earlier use; otherwise a
        // reused row would also jump to an old position.
        cityPosClick.onClick = new Button.ButtonClickedEvent();
        cityPosClick.onClick.AddListener(() =>
        {
            FunctionGuide.Instance.GuideMapView_Pos(_data.u, _data.v, null, MapJumpType.JustShowSelect);
        });

        cityName.text = CurrSelectConfig.name;
        posText.text = Lang.get("Common_PositionShow", _data.u, _data.v);

        MapBuildingState currBuildingState = _data.GetBuildingState();

        // The text key is built from the state's numeric value, so a state equal to 2 reads
        // "MapBuildingState_2".
        stateText.text = Lang.get("MapBuildingState_" + ((int)currBuildingState));
        stateText.color = _data.GetStateColor(currBuildingState);
    }

    /// <summary>
    /// Depends on each row's GameObject name being its data index, as parsed by Str2Int; rows that
    /// are null are skipped.
    /// </summary>
    private void RefreshInfoListItemSelect()
    {
        //选中刷新
        for (int i = 0; i < buildingConfigList.Items.Count; ++i)
        {
            var curItem = buildingConfigList.Items[i];
            if (null == curItem)
            {
                continue;
            }
            // Only the highlight changes; each row keeps its bound data.
            curItem.GetComponent<ItemPref>().SetSelect(currSelectIndex == GameUtils.Str2Int(curItem.name));
        }
    }

    //右边捐助页面
    private void RefreshInfoPanelPart3()
    {
        RefrehRightPanelTip();
        int _max = currBuildingData.GetCurrMaxValue();
        int _curr = currBuildingData.GetCurrValue();
        needNumSilder.maxValue = _max;
        needNumSilder.value = _curr;
        needNumText.text = string.Format("{0}/{1}", _curr, _max);
        part3Tip1.text = Lang.get("MapBuilding_InfoPanel_Tip3", currBuildingData.currBuildNum, currBuildingData.GetCanBuildNum());
        part3Tip2.text = Lang.get("MapBuilding_InfoPanel_Tip4", currBuildingData.currBuildNum, currBuildingData.GetBuildMaxNum());
        //两者差值 = 可捐助数量
        int maxCanDonate = _max - _curr;
        for (int i = 0; i < 3; i++)
        {
            // Only as many rows as donateResType has entries are shown, up to three.
            silderNode[i].gameObject.SetActive(i < donateResType.Count);
            if (i >= donateResType.Count)
            {
                continue;
            }
            ResType _tempType = donateResType[i];
            Slider _tempSlider = silders[i];
            AorInputField _input = numInputs[i];
            Text _showText = showTexts[i];
            icons[i].LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2(_tempType), null);
            long tempHave = PlayerModel.Inst.GetCoinCount(_tempType);
            // Each row is capped by what the player holds of that resource and by the remaining
            // total; holding 250 with 400 remaining gives a max of 250.
            _tempSlider.maxValue = Mathf.Min(tempHave, maxCanDonate);
            _tempSlider.minValue = 0;
            _tempSlider.value = 0;
            _input.text = _tempSlider.value.ToString();
            _showText.text = GameUtils.ResCountToString((int)_tempSlider.value, false);
            // Limits typing to the digit count of the row max, e.g. 3 characters for 250.
            _input.characterLimit = ((int)_tempSlider.maxValue).ToString().Length;
            // Listeners are cleared because this method runs on every refresh, and added listeners
            // would otherwise stack.
            _tempSlider.onValueChanged.RemoveAllListeners();
            // Keeps the sum of all rows within maxCanDonate by reading the other rows' input
            // texts. Example: 400 remaining and 300 in other rows, dragging to 250 gives 100.
            // Setting value inside its own handler fires it again once with the same value, which
            // then changes nothing.
            _tempSlider.onValueChanged.AddListener(delegate (float _value)
            {
                int _have = 0;
                for (int j = 0; j < donateResType.Count; j++)
                {
                    if (!numInputs[j].Equals(_input) && !string.IsNullOrEmpty(numInputs[j].text))
                    {
                        _have = _have + GameUtils.Str2Int(numInputs[j].text);
                    }
                }
                int _tempMax = maxCanDonate - _have;
                //真最大值
                int showValue = Mathf.Min((int)_value, _tempMax, (int)_tempSlider.maxValue);
                _tempSlider.value = showValue;
                _input.text = showValue.ToString();
                _showText.text = GameUtils.ResCountToString(showValue, false);
            });
            _input.onEndEdit.RemoveAllListeners();
            // Parses the typed amount, clamps it to the room left after the other rows, then to
            // the amount held; setting the slider value also runs the slider handler above.
            _input.onEndEdit.AddListener(delegate
            {
                int _have = 0;
                for (int j = 0; j < donateResType.Count; j++)
                {
                    if (!numInputs[j].Equals(_input) && !string.IsNullOrEmpty(numInputs[j].text))
                    {
                        _have = _have + GameUtils.Str2Int(numInputs[j].text);
                    }
                }
                int _tempMax = maxCanDonate - _have;
                long inputValue = (long)Mathf.Clamp(GameUtils.Str2Long(_input.text), 0, _tempMax);
                inputValue = (long)Mathf.Min(inputValue, PlayerModel.Inst.GetCoinCount(_tempType));
                _tempSlider.value = inputValue;
                _showText.text = GameUtils.ResCountToString(inputValue, false);
                _input.text = inputValue.ToString();
            });
        }

        // Same unlock and level test as RefreshConfigItem; these values are read by both button
        // gray states and click handlers.
        int _unlockLv = -1;
        int _needLv = -1;
        if (townData == null)
        {
            SociatyData data = SociatySystemModel.Inst.MySociatyData;
            _unlockLv = data.GetUnlockLvCanBuildBySid(CurrSelectConfig.id);
            _needLv = data.Level;
        }
        else
        {
            MiniMapTownData data = townData.GetMiniMapData();
            _unlockLv = data.GetUnlockLvCanBuildBySid(CurrSelectConfig.id);
            _needLv = data.Lv;
        }

        //捐助按钮
        btn1.SetGray(_unlockLv == -1 || _needLv < _unlockLv || currBuildingData.GetCanBuildNum() == currBuildingData.GetBuildMaxNum());
        // The donate button is grayed by the same three conditions its click handler checks first,
        // but it stays clickable and shows the matching message.
        btn1.onClick.RemoveAllListeners();
        btn1.onClick.AddListener(delegate
        {
            if (_unlockLv == -1)
            {
                //建筑未开放
                PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_5"));
                return;
            }
            if (_needLv < _unlockLv)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_23"));
                return;
            }
            if (currBuildingData.GetCanBuildNum() == currBuildingData.GetBuildMaxNum())
            {
                //不能提升数量
                PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_22"));
                return;
            }
            // Cross-server play donates the cb variants of wood, mineral and iron; a type with no
            // row in donateResType counts as 0.
            bool _isCross = CrossBattleModel.Inst.IsInServer;
            int _wnum = GetUseValueForType(_isCross ? ResType.Res_cb_wood : ResType.Res_Wood);
            int _mnum = GetUseValueForType(_isCross ? ResType.Res_cb_mineral : ResType.Res_Mineral);
            int _inum = GetUseValueForType(_isCross ? ResType.Res_cb_iron : ResType.Res_Iron);
            // At least one slider must be above zero, otherwise only a message is shown.
            if ((_wnum + _mnum + _inum) <= 0)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_17"));
                return;
            }
            GameNetBase.getNet<MapBuildingNet>()
                .CreateDonateMapBuilding((int)CurrSelectConfig.id,
                townData != null ? (int)townData.Config.id : 0, _wnum, _mnum, _inum,
                delegate (object arr)
                {
                    // On success the amounts are deducted locally and the new donate value is read
                    // from the reply string. The cross-server flag is read again at reply time to
                    // pick which resources to deduct.
                    bool _isCross2 = CrossBattleModel.Inst.IsInServer;
                    if (_wnum > 0)
                    {
                        PlayerModel.Inst.UseCoinResource(_isCross2 ? ResType.Res_cb_wood : ResType.Res_Wood, _wnum);
                    }
                    if (_mnum > 0)
                    {
                        PlayerModel.Inst.UseCoinResource(_isCross2 ? ResType.Res_cb_mineral : ResType.Res_Mineral, _mnum);
                    }
                    if (_inum > 0)
                    {
                        PlayerModel.Inst.UseCoinResource(_isCross2 ? ResType.Res_cb_iron : ResType.Res_Iron, _inum);
                    }
                    ErlType _erlType = arr as ErlType;
                    currBuildingData.currDonateValue = GameUtils.Str2Int(_erlType.getValueString());
                    RefreshInfoPanelPart3();
                    PopViewManager.Instance.ShowFloatView(Lang.get("Map_TownDonate_Tip4"));
                }
            );
        });
        //建筑按钮
        btn2.SetGray(_unlockLv == -1 || _needLv < _unlockLv
            || SociatySystemModel.Inst.MySelf.Position > SociatyPositionType.Elite
            || currBuildingData.currBuildNum >= currBuildingData.GetBuildMaxNum()
            || !(currBuildingData.currBuildNum < currBuildingData.GetCanBuildNum()));
        // Hidden for positions whose value is above Elite; for those the gray test and the click
        // check also block it.
        btn2.gameObject.SetActive(SociatySystemModel.Inst.MySelf.Position <= SociatyPositionType.Elite);
        // The click checks repeat the gray conditions in order, each with its own message, before
        // opening the build view.
        btn2.onClick.RemoveAllListeners();
        btn2.onClick.AddListener(delegate
        {
            if (_unlockLv == -1)
            {
                //建筑未开放
                PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_5"));
                return;
            }
            if (_needLv < _unlockLv)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_23"));
                return;
            }
            if (SociatySystemModel.Inst.MySelf.Position > SociatyPositionType.Elite)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_16"));
                return;
            }
            if (currBuildingData.currBuildNum >= currBuildingData.GetBuildMaxNum())
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_15", currBuildingData.Config.name));
                return;
            }
            if (currBuildingData.currBuildNum >= currBuildingData.GetCanBuildNum())
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_10"));
                return;
            }
            // Opens the build-and-move window with the tile data, MapBuildingModel's build
            // callback, the config and, for towns, the town's minimap data.
            FunctionGuide.Instance.GuideMapView(() =>
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapBuildAndMoveView,
                MapModel.Inst.GetMapViewCotroller().mapView, Lang.get("BuildingUpgrade_Build"), _dataTile,
                new CallBack<object[]>(MapBuildingModel.Inst.BuildMapBuilding),
                currBuildingData.Config, townData != null ? townData.GetMiniMapData() : null);
            });
            // Runs right after GuideMapView is called, not inside its callback, so it does not
            // wait for the window to open.
            if (buildingClick != null)
            {
                buildingClick(currBuildingData.Config);
            }
        });
    }

    /// <summary>
    /// Works because resource type i is bound to slider i; the slider value is cut to int, and 0 is
    /// returned for a type with no row.
    /// </summary>
    private int GetUseValueForType(ResType type)
    {
        Slider _tempSlider = null;
        int _index = donateResType.IndexOf(type);
        if (_index == -1)
        {
            return 0;
        }
        else
        {
            _tempSlider = silders[_index];
            return (int)_tempSlider.value;
        }
    }

    /// <summary>
    /// Only deactivates the object; currSelectIndex, currSelectTag and townData stay for the next
    /// ShowPanel or RefreshPanel.
    /// </summary>
    public void HidePanel()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// No cleanup of its own; server replies that arrive later are stopped by their this == null
    /// checks.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
