/*
 * Runs a window where the player donates wood, mineral and iron toward a map building's next
 * level. OnAwake caches child UI objects by fixed path, including three resource slider rows.
 * Initialization reads the building from the window manager's start arguments, builds the donate
 * type list from config, draws everything and subscribes to map point updates. The slider and
 * input handlers keep the combined donation within the remaining upgrade cost. The confirm button
 * checks the building state, sends the amounts to the server, deducts them locally on reply, and
 * then closes or redraws.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using YoukiaUnity.App;

public class MapBuildingUpgradeView : MonoSwitch
{
    private AorButton closeBtn;
    private Text title;
    //part 1
    private ItemPref item;
    private Transform attrInfo;
    private Transform maxLvTag;
    //part 2
    private Slider slider;
    private AorText sliderText;
    private Transform timeCost;
    private Text timeCostText;
    /// <summary>
    /// Parallel per-row lists: index i in each list refers to the child resSlider(i+1), and the
    /// same index in donateResType picks that row's resource.
    /// </summary>
    private List<Transform> silderNode;
    private List<Slider> silders;
    private List<AorInputField> numInputs;
    private List<Text> showTexts;
    private List<AorImage> icons; 
    private AorButton sureBtn;
    /// <summary>
    /// Resource types taken from the building config, in config order; a type's position here
    /// decides which row shows it and which slider GetUseValueForType reads.
    /// </summary>
    private List<ResType> donateResType;
    private Transform resGrid;
    /// <summary>
    /// The building being upgraded; it is replaced with freshly fetched tile data after a
    /// successful donation.
    /// </summary>
    private MapTileBuildingData mapBuildingData;

    public override void OnAwake()
    {
        base.OnAwake();
        var trans = transform;
        closeBtn = trans.Find("closeBtn").GetComponent<AorButton>();
        closeBtn.onClick.AddListener(Close);
        title = trans.Find("Title/Text").GetComponent<AorText>();

        //part 1
        var part1 = trans.Find("Part1");
        item = part1.Find("ItemPref").GetComponent<ItemPref>();
        attrInfo = part1.Find("AttrInfo");
        maxLvTag = part1.Find("MaxLv");

        //part2
        var part2 = trans.Find("Part2");
        slider = part2.Find("Slider").GetComponent<Slider>();
        sliderText = slider.transform.Find("Text").GetComponent<AorText>();
        timeCost = part2.Find("TimeCost");
        timeCostText = timeCost.Find("Value").GetComponent<Text>();
        silderNode = new List<Transform>();
        silders = new List<Slider>();
        numInputs = new List<AorInputField>();
        showTexts = new List<Text>();
        icons = new List<AorImage>();
        resGrid = part2.Find("Grid");
        // The rows are named resSlider1 to resSlider3, so there are exactly three, and
        // RefreshPart2 shows only as many as there are donate types.
        for (var i = 1; i <= 3; i++)
        {
            var tnode = resGrid.Find("resSlider" + i);
            silderNode.Add(tnode);
            silders.Add(tnode.Find("Slider").GetComponent<Slider>());
            numInputs.Add(tnode.Find("InputField").GetComponent<AorInputField>());
            showTexts.Add(tnode.Find("ShowText").GetComponent<Text>());
            icons.Add(tnode.Find("Icon").GetComponent<AorImage>());
        }
        donateResType = new List<ResType>(); 
        sureBtn = part2.Find("SureBtn").GetComponent<AorButton>();
    }

    protected override void Initialization()
    {
        base.Initialization();
        // The first start argument is the building data for this window.
        var args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MapBuildingUpgradeView, null);
        mapBuildingData = args[0] as MapTileBuildingData;
        title.text = mapBuildingData.Name + Lang.get("Common_Upgrade");

        var needItem = mapBuildingData.Config.repairOrUpLvUseId;
        donateResType.Clear();
        for (var i = 0; i < needItem.Length; i++)
            donateResType.Add((ResType)needItem[i]);

        RefreshView();
        // Removed again in OnDestroy.
        Main.Inst.GlobalEvent.AddEvent(eNameUI.OnMapPointUpdate, OnMapTileUpdata);
    }

    private void RefreshView(params object[] args)
    {
        // Unity's overloaded equality makes this true once the component is destroyed, so a late
        // call, such as from a network reply, does not touch destroyed UI.
        if (this == null)
            return;
        item.SetData(mapBuildingData, false, false);
        RefreshAttriInfo();
        RefreshPart2();
    }

    private void RefreshAttriInfo()
    {
        var curAttrs = mapBuildingData.GetAttrList(mapBuildingData.Lv);
        // Stays empty at max level, so no next-level values are written.
        var upAttrs = new List<KeyValuePair<MapBuildingAttributeType, int>>();
        if (!mapBuildingData.IsLvMax)
            upAttrs = mapBuildingData.GetAttrList(mapBuildingData.Lv + 1);
        attrInfo.Find("BName/Text").GetComponent<Text>().text = mapBuildingData.Name + " " + ColorTools.HandlerTextAddColor(new Color32(241, 241, 241, 255),Lang.get("Common_Level_2",mapBuildingData.Lv));
        attrInfo.Find("AName").gameObject.SetActive(!mapBuildingData.IsLvMax);
        attrInfo.Find("AName/Text").GetComponent<Text>().text = mapBuildingData.Name + " " + ColorTools.HandlerTextAddColor(new Color32(179, 241, 112, 255), Lang.get("Common_Level_2", mapBuildingData.Lv + 1));
        var index = 0;
        var cd = 0;
        // Tower buildings skip their CD attribute; index counts only the rows actually shown, so
        // the Attr slots stay contiguous. For example, Atk, CD, Range on a tower fill Attr0 with
        // Atk and Attr1 with Range.
        for (var i = 0; i < curAttrs.Count; i++)
        {
            if (mapBuildingData.BuildingType == MapBuildingEffectType.Tower)
            {
                if (curAttrs[i].Key == MapBuildingAttributeType.CD)
                    continue;
            }
            var attr = attrInfo.Find("Panel/AttriGrid/Attr" + index);
            index++;
            // A row is visible when the next level has an attribute at the same position, or when
            // the building is already at max level.
            attr.gameObject.SetActive(i < curAttrs.Count && (i < upAttrs.Count || mapBuildingData.IsLvMax));
            if (i < curAttrs.Count)
            {
                var bValue = attr.Find("bValue").GetComponent<Text>();
                var bKey = Lang.get("MapBuildingAttribute_" + (int) curAttrs[i].Key);
                var bValueValue = (float) curAttrs[i].Value;
                // Atk is stored scaled by 100, so 1250 displays as 12.5. The same level's CD is
                // passed as the second format argument, and cd keeps that value for any rows after
                // the Atk row.
                if (curAttrs[i].Key == MapBuildingAttributeType.Atk)
                {
                    bValueValue /= 100.0f;
                    cd = mapBuildingData.GetAttrValue(mapBuildingData.Lv, MapBuildingAttributeType.CD);
                }
                bValue.text = bKey + " " + ColorTools.HandlerTextAddColor(new Color32(241, 241, 241, 255),Lang.get("MapBuildingAttribute_value_" + (int)curAttrs[i].Key, bValueValue.ToString(), cd));
            }
            if (i < upAttrs.Count)
            {
                var aValue = attr.Find("aValue").GetComponent<Text>();
                var aKey = Lang.get("MapBuildingAttribute_" + (int)upAttrs[i].Key);
                var aValueValue = (float)upAttrs[i].Value;
	            // The key from curAttrs chooses the Atk scaling and the format string here, which
	            // assumes both levels list their attributes in the same order.
	            if (curAttrs[i].Key == MapBuildingAttributeType.Atk)
	            {
		            aValueValue /= 100.0f;
		            cd = mapBuildingData.GetAttrValue(mapBuildingData.Lv + 1, MapBuildingAttributeType.CD);
	            }
                aValue.text = aKey + " " + ColorTools.HandlerTextAddColor(new Color32(179, 241, 112, 255), Lang.get("MapBuildingAttribute_value_" + (int)curAttrs[i].Key, aValueValue.ToString(), cd));
            }
            attr.Find("Arrow").gameObject.SetActive(!mapBuildingData.IsLvMax);
        }
        maxLvTag.gameObject.SetActive(mapBuildingData.IsLvMax);
    }

    private void RefreshPart2()
    {
        var costUpgradeValue = mapBuildingData.GetUpgradeCost(mapBuildingData.Lv);
        var costForDonateValue = mapBuildingData.servceDonateValue;
        // The progress bar shows the amount donated so far against the cost of upgrading from the
        // current level.
        slider.maxValue = costUpgradeValue;
        slider.value = costForDonateValue;
        sliderText.text = string.Format("{0}/{1}", costForDonateValue.ToString(), costUpgradeValue.ToString());
        var costUpgradeTime = mapBuildingData.GetUpgradeCostTime(mapBuildingData.Lv);
        timeCost.gameObject.SetActive(costUpgradeTime > 0);
        timeCostText.text = GameUtils.GetTimeFormatForChinese(costUpgradeTime, 4, 1);

        // The remaining amount still needed. For example, a cost of 1000 with 400 donated leaves
        // 600.
        var maxCanDonate = costUpgradeValue - costForDonateValue;
        for (var i = 0; i < 3; i++)
        {
            silderNode[i].gameObject.SetActive(i < donateResType.Count);
            if (i < donateResType.Count)
            {
                var _tempType = donateResType[i];
                icons[i].LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2(_tempType), null, "");
                var _tempSlider = silders[i];
                var _input = numInputs[i];
                var _showText = showTexts[i];
                var ownResValue = PlayerModel.Inst.GetCoinCount(_tempType);
                // A row can go no higher than the smaller of what the player owns and what
                // remains. Owning 250 with 600 remaining gives 250.
                _tempSlider.maxValue = Mathf.Min(ownResValue, maxCanDonate);
                _tempSlider.minValue = 0;
                _tempSlider.value = 0;
                _input.text = _tempSlider.value.ToString();
                _showText.text = GameUtils.ResCountToString((int)_tempSlider.value, false);
                // The input accepts as many characters as the maximum has digits, so a maximum of
                // 250 allows 3.
                _input.characterLimit = ((int)_tempSlider.maxValue).ToString().Length;

                // Old listeners are cleared first so that each RefreshView does not stack another
                // handler on the same slider.
                _tempSlider.onValueChanged.RemoveAllListeners();
                _tempSlider.onValueChanged.AddListener(_value =>
                {
                    // Sums the other rows by parsing their input texts, so all rows together
                    // cannot exceed maxCanDonate. With 600 remaining and 450 used elsewhere, this
                    // row caps at 150, and dragging to 250 snaps back to 150.
                    var otherUse = 0;
                    for (var j = 0; j < donateResType.Count; j++)
                    {
                        // Compares against this row's input to leave its own amount out of the
                        // sum.
                        if (!numInputs[j].Equals(_input))
                            otherUse += GameUtils.Str2Int(numInputs[j].text);
                    }
                    var max = maxCanDonate - otherUse;
                    var value = Mathf.Min(new int[] { (int)_value, max, (int)_tempSlider.maxValue });
                    _tempSlider.value = value;
                    _input.text = value.ToString();
                    _showText.text = GameUtils.ResCountToString(value, false);
                });
                _input.onEndEdit.RemoveAllListeners();
                _input.onEndEdit.AddListener(_value =>
                {
                    var otherUse = 0;
                    for (var j = 0; j < donateResType.Count; j++)
                    {
                        if (!numInputs[j].Equals(_input))
                            otherUse += GameUtils.Str2Int(numInputs[j].text);
                    }
                    var max = maxCanDonate - otherUse;
                    // The typed text is parsed as a long, clamped to 0 through the room left by
                    // other rows, then capped at the amount owned. Typing 999 with 150 of room
                    // gives 150.
                    var value = GameUtils.Str2Long(_value);
                    value = (long) Mathf.Clamp(value, 0, max);
                    value = (long) Mathf.Min(value, PlayerModel.Inst.GetCoinCount(_tempType));
                    // Setting the slider value fires its onValueChanged handler above, which
                    // applies its own limits again and rewrites the input and show text.
                    _tempSlider.value = value;
                    _showText.text = GameUtils.ResCountToString(value, false);
                    _input.text = value.ToString();
                });
            }
        }
        sureBtn.SetGray(mapBuildingData.IsLvMax);
        sureBtn.onClick.RemoveAllListeners();
        // The click checks run in this order: an upgrade already in progress closes the window,
        // then a destroyed building, any other non-idle state, max level, and a zero total each
        // stop with a tip.
        sureBtn.onClick.AddListener(() =>
        {
            if (mapBuildingData.GetBuildingState() == MapBuildingState.Upgrade)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_9"), 0.5f, 0, false);
                Close();
                return;
            }
            if (mapBuildingData.GetBuildingState() == MapBuildingState.Destory)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_12"), 0.5f, 0, false);
                return;
            }
            if (mapBuildingData.GetBuildingState() != MapBuildingState.Idle)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_13"), 0.5f, 0, false);
                return;
            }
            if (mapBuildingData.IsLvMax)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_11"), 0.5f, 0, false);
                return;
            }
            // On a cross-battle server the cb variants of the resources are donated. Each amount
            // comes from the slider of the matching row, and a type with no row counts as 0.
            var isUseWar = CrossBattleModel.Inst.IsInServer;
            int wnum = GetUseValueForType(isUseWar?ResType.Res_cb_wood:ResType.Res_Wood), mnum = GetUseValueForType(isUseWar? ResType.Res_cb_mineral:ResType.Res_Mineral), inum = GetUseValueForType(isUseWar? ResType.Res_cb_iron:ResType.Res_Iron);
            if (wnum + mnum + inum <= 0)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_17"), 0.5f, 0, false);
                return;
            }
            // The request sends the tile position and the three amounts. The reply callback
            // deducts only the amounts that are positive.
            GameNetBase.getNet<MapBuildingNet>().UpgradeDonateMapBuilding(mapBuildingData.GetPosInt, wnum, mnum, inum,
                (arr) =>
                {
                    // The server check is read again when the reply arrives, instead of reusing
                    // the value from the click.
                    var isUseWars = CrossBattleModel.Inst.IsInServer;
                    if (wnum > 0)
                        PlayerModel.Inst.UseCoinResource(isUseWars ?ResType.Res_cb_wood:ResType.Res_Wood, wnum);
                    if (mnum > 0)
                        PlayerModel.Inst.UseCoinResource(isUseWars?ResType.Res_cb_mineral:ResType.Res_Mineral, mnum);
                    if (inum > 0)
                        PlayerModel.Inst.UseCoinResource(isUseWars? ResType.Res_cb_iron:ResType.Res_Iron, inum);
                    var zippedArr = arr as ErlArray;
                    // The reply's first element is the new donated total. Its second element is an
                    // array whose first entry is the building state.
                    mapBuildingData = MapModel.Inst.GetMapTileData(mapBuildingData.GetPosInt, true) as MapTileBuildingData;
                    mapBuildingData.servceDonateValue = GameUtils.Str2Int(zippedArr.Value[0].getValueString());
                    var erlArray = zippedArr.Value[1] as ErlArray;
                    var mapBuildingState = (MapBuildingState)GameUtils.Str2Int(erlArray.Value[0].getValueString());
                    // If the donation completed the cost and the upgrade began, a tip is shown,
                    // the building UI event is dispatched and the window closes; otherwise the
                    // view redraws with the new total.
                    if (mapBuildingState == MapBuildingState.Upgrade)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_14"), 0.5f, 0, false);
                        MapBuildingModel.Inst.DisEventForBuildUi();
                        Close();
                        return;
                    }
                    PopViewManager.Instance.ShowFloatView(Lang.get("Map_TownDonate_Tip4"), 0.5f, 0, false);
                    RefreshView();
                });
        });

    }

    /// <summary>
    /// Finds the row for a type through its index in donateResType and returns that slider's value
    /// truncated to int, or 0 when the type has no row.
    /// </summary>
    private int GetUseValueForType(ResType type)
    {
        Slider tempSlider = null;
        var index = donateResType.IndexOf(type);
        if (index == -1)
            return 0;
        tempSlider = silders[index];
        return (int)tempSlider.value;
    }

    void OnMapTileUpdata(params object[] args)
    {
        // The second event argument carries the updated tile. Updates for other positions, or
        // tiles that are not buildings, are ignored.
        if(args[1] == null)
            return;
        var updataData = args[1] as MapTileBuildingData;
        if(updataData == null)
            return;
        if(updataData.GetPosInt != mapBuildingData.GetPosInt)
            return;
        // Closes when this building starts upgrading, whatever the source of the change.
        if (updataData.GetBuildingState() == MapBuildingState.Upgrade)
        {
            Close();
        }
    }

    void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapBuildingUpgradeView, null);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Matches the subscription added in Initialization, so the handler does not outlive the
        // window.
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.OnMapPointUpdate, OnMapTileUpdata);
    }
}
