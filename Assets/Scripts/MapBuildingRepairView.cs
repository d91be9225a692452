/*
 * Repair donation window for a map building. Initialization takes a MapTileBuildingData from the
 * window's start arguments and turns the config's repairOrUpLvUseId into the list of donatable
 * resource types. RefreshView then fills the item icon, the HP, name and level text, and the
 * donation part. RefreshPart2 computes the remaining donation cap and sets up one slider and input
 * per resource type; their listeners keep the combined amount under that cap. It also wires the
 * confirm button, which sends the chosen amounts to the server. The reply updates local resources
 * and building data, then the window either closes or rebuilds itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Table;
using System;
using YoukiaCore;

public class MapBuildingRepairView : YoukiaUnity.App.MonoSwitch
{
    AorButton closeBtn;
    Text title;
    ItemPref item;
    Text attrInfo;
    Text lv;
    Text Name;

    Slider slider;
    AorText sliderText;

    Transform timeCost;
    Text timeCostText;

    List<Transform> silderNode;
    List<Slider> silders;
    List<AorInputField> numInputs;
    List<UnityEngine.UI.Text> showTexts;
    List<AorImage> icons;
    AorButton sureBtn;
    List<ResType> donateResType;
    Transform resGrid;

    Text SureBtnText;

    MapTileBuildingData mapBuildingData;

    public override void OnAwake()
    {
        base.OnAwake();
        var trans = this.transform;

        closeBtn = trans.Find<AorButton>("closeBtn");
        closeBtn.onClick.AddListener(Close);
        title = trans.Find<AorText>("Title/Text");

        var p1 = trans.Find("Part1");
        item = p1.Find<ItemPref>("ItemPref");
        attrInfo = p1.Find<Text>("AttrInfo/Attr0/aValue");
        Name = base.transform.Find<Text>("Part1/AttrInfo/Name/Text");
        lv = base.transform.Find<Text>("Part1/AttrInfo/Name/Lv/Text");

        var p2 = trans.Find("Part2");
        slider = p2.Find<Slider>("Slider");
        sliderText = slider.transform.Find<AorText>("Text");

        timeCost = p2.Find("TimeCost");
        timeCostText = timeCost.Find<Text>("Value");
        SureBtnText = p2.Find<Text>("SureBtn/Text");


        silderNode = new List<Transform>();
        silders = new List<Slider>();
        numInputs = new List<AorInputField>();
        showTexts = new List<Text>();
        icons = new List<AorImage>();
        resGrid = p2.Find("Grid");
        // Three fixed slots named resSlider1 to resSlider3; the lists below are indexed in the
        // same order as donateResType.
        for (int i = 1; i <= 3; i++)
        {
            var node = resGrid.Find("resSlider" + i);
            silderNode.Add(node);
            silders.Add(node.Find<Slider>("Slider"));
            numInputs.Add(node.Find<AorInputField>("InputField"));
            showTexts.Add(node.Find<Text>("ShowText"));
            icons.Add(node.Find<AorImage>("Icon"));
        }
        donateResType = new List<ResType>();
        sureBtn = p2.Find<AorButton>("SureBtn");
    }

    protected override void Initialization()
    {
        base.Initialization();
        object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MapBuildingRepairView);
        // The first start argument must be a MapTileBuildingData; the rest of the view
        // dereferences it without a check.
        mapBuildingData = args[0] as MapTileBuildingData;
        title.text = Lang.get("Common_Repair");
        SureBtnText.text = Lang.get("MapBuildingRepairViewdes4"); ;
        var arry = mapBuildingData.Config.repairOrUpLvUseId;
		// Cleared so reopening the window does not append to the previous building's types.
		this.donateResType.Clear();
        for(int i = 0; i < arry.Length; i++)
        {
            donateResType.Add((ResType)arry[i]);
        }
        RefreshView();
    }

    void RefreshView(params object[] args)
    {
        // Unity's overloaded == makes a destroyed component compare equal to null, which guards
        // calls from the donation reply arriving after the window is gone.
        if (this == null)
        {
            return;
        }
        item.SetData(mapBuildingData, false);
		
		RefreshAttriInfo();
		
        RefreshPart2();
		
    }

    void RefreshAttriInfo()
    {
        // Full HP shows the current value in green, any loss in red.
        if(mapBuildingData.GetCurrentHP() == mapBuildingData.GetCurrentMaxHP())
        {
            attrInfo.text = Lang.get("MapBuildingCrossServerView1") + ColorTools.HandlerTextAddColor(ColorTools.Qulity_Green, mapBuildingData.GetCurrentHP().ToString()) + "/" + mapBuildingData.GetCurrentMaxHP();
        }
        else
        {
            attrInfo.text = Lang.get("MapBuildingCrossServerView1") + ColorTools.HandlerTextAddColor(ColorTools.Qulity_red, mapBuildingData.GetCurrentHP().ToString()) + "/" + mapBuildingData.GetCurrentMaxHP();
        }

        Name.text = mapBuildingData.Name;
        lv.text = "LV." + mapBuildingData.Lv;
    }

    void RefreshPart2()
    {
		var per = this.mapBuildingData.Config.H_resource;
		var _lossresourceNum= this.mapBuildingData.GetCurrentMaxHP() - this.mapBuildingData.GetCurrentHP();
		// The cap is a percentage of the lost HP. Example: max HP 1000, HP 600, H_resource 50
		// gives a loss of 400 and a cap of 400 * 50 * 0.01 = 200.
		var maxDonate = (int)(_lossresourceNum*per * 0.01f);
        // 贡献进度
        var currentVal = this.mapBuildingData.servceDonateValueRepaie; 
        slider.maxValue = maxDonate;
        slider.value = currentVal;
        sliderText.text = string.Format("{0}/{1}", currentVal.ToString(), maxDonate.ToString());

		// What is left to donate; every slot's slider is limited by it.
		int maxCanDonate = maxDonate - currentVal;
        for (int i = 0; i < 3; i++)
        {
            // Slots beyond the configured type count are hidden and get no listeners.
            this.silderNode[i].gameObject.SetActive(i < this.donateResType.Count);
            if (i < this.donateResType.Count)
            {
                var _tempType = this.donateResType[i];
                icons[i].LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2(_tempType));
                var _tempSlider =this.silders[i];
                var _input = this.numInputs [i];
                var _showText = this.showTexts[i];
                var _hasCoin = PlayerModel.Inst.GetCoinCount(_tempType);
                // A slot can go no higher than the player's holding of that resource or the
                // remaining cap, whichever is smaller.
                _tempSlider.maxValue = Mathf.Min(_hasCoin, maxCanDonate);
                _tempSlider.minValue = 0;
                _tempSlider.value = 0;
                _input.text = _tempSlider.value.ToString();
                _showText.text = GameUtils.ResCountToString((int)_tempSlider.value, false);
                // Limits typing to as many digits as the slot's maximum has.
                _input.characterLimit = ((int)_tempSlider.maxValue).ToString().Length;
                // RefreshPart2 runs again after every donation, so old listeners, which captured
                // the old cap, are removed before new ones are added.
                _tempSlider.onValueChanged.RemoveAllListeners();
                _tempSlider.onValueChanged.AddListener(
                (_value) =>
                {
                    int _temp = 0;
                    // Sums the other slots' input texts so all slots together stay within
                    // maxCanDonate. Example: cap 150 and other slots at 100 means dragging this
                    // one to 80 snaps it back to 50.
                    for (int j = 0; j < donateResType.Count; j++)
                    {
                        if (!numInputs[j].Equals(_input))
                        {
                            _temp += GameUtils.Str2Int(numInputs[j].text);
                        }
                    }
                    var _tempMax = maxCanDonate - _temp;
                    var _tempValue = Mathf.Min((int)_value, _tempMax, (int)_tempSlider.maxValue);

                    _tempSlider.value = _tempValue;
                    _input.text = _tempValue.ToString();
                    _showText.text = GameUtils.ResCountToString(_tempValue, false);
                });
                _input.onEndEdit.RemoveAllListeners();
                _input.onEndEdit.AddListener(
                    (_value) =>
                    {
                        int _temp = 0;
                        for (int j = 0; j < donateResType.Count; j++)
                        {
                            if (!numInputs[j].Equals(_input))
                            {
                                _temp += GameUtils.Str2Int(numInputs[j].text);
                            }
                        }
                        var _tempMax = maxCanDonate - _temp;
                        // Typed values are clamped to 0 and the room left by the other slots, then
                        // to the amount the player holds.
                        var _tempValue = (long)Mathf.Clamp(GameUtils.Str2Long(_value), 0, _tempMax);
                        _tempValue = (long)Mathf.Min(_tempValue, PlayerModel.Inst.GetCoinCount(_tempType));
                        _tempSlider.value = _tempValue;
                        _showText.text = GameUtils.ResCountToString(_tempValue, false);
                        _input.text = _tempValue.ToString();
                    });
            }
        }
        // Greyed only for full HP; the listener below is still attached and handles that case
        // itself.
        sureBtn.SetGray(_lossresourceNum == 0);
        sureBtn.onClick.RemoveAllListeners();
        // Checks run in order. Full HP or an ongoing repair shows a tip and closes. A destroyed or
        // otherwise non-idle building shows a tip and keeps the window open.
        sureBtn.onClick.AddListener(() => {
            if(_lossresourceNum==0){
                PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_27") , 0.5f, 0f);
                Close();

                return;
            }
            if(mapBuildingData.GetBuildingState() == MapBuildingState.Repairing){
                PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_28") , 0.5f, 0f);
                Close();
                return;
            }
            if(mapBuildingData.GetBuildingState() == MapBuildingState.Destory){
                PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_12") , 0.5f, 0f);
                return;
            }
            if(mapBuildingData.GetBuildingState() != MapBuildingState.Idle){
                PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_13") , 0.5f, 0f);
                return;
            }
                
            // Inside a cross-server map the cb resource types are donated instead of the regular
            // ones; a type missing from donateResType counts as 0.
            bool check = CrossBattleModel.Inst.IsInServer;
            int woodNum=GetUseValueForType( check ?ResType.Res_cb_wood:ResType.Res_Wood);
            int mineralNum=GetUseValueForType(check ?ResType.Res_cb_mineral:ResType.Res_Mineral);
            int ironNum=GetUseValueForType(check ? ResType.Res_cb_iron:ResType.Res_Iron);
                

            if (woodNum+mineralNum+ironNum<=0){
                PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_17") , 0.5f, 0f);
                return;
            }
                
            var net = GameNetBase.getNet<MapBuildingNet>();
            // The reply callback deducts locally only the amounts that were positive, then reads
            // the server's reply array.
            net.RepairDonateMapBuilding(mapBuildingData.GetPosInt, woodNum, mineralNum,ironNum,(arr)=>{                        
                if(woodNum>0){
                    PlayerModel.Inst.UseCoinResource((check ?ResType.Res_cb_wood:ResType.Res_Wood) ,woodNum);
                }
                if(mineralNum>0){
                    PlayerModel.Inst.UseCoinResource((check ?ResType.Res_cb_mineral:ResType.Res_Mineral),  mineralNum);
                }
                if(ironNum>0){
                    PlayerModel.Inst.UseCoinResource((check ? ResType.Res_cb_iron:ResType.Res_Iron) ,ironNum);
                }
                ErlArray ErlArr = arr as ErlArray;
                // Replaces the held building with the map model's entry at the same position, so
                // later refreshes use that object.
                mapBuildingData = MapModel.Inst.GetMapTileData(mapBuildingData.GetPosInt) as MapTileBuildingData;
                // Reply layout: [0] donation total, [1] an array whose first value is the building
                // state, [2] repair time, [3] repair HP.
                mapBuildingData.servceDonateValueRepaie = GameUtils.Str2Int(ErlArr.Value [0].getValueString ());
                var state = ErlArr.Value [1] as ErlArray;
                var _buildState = (MapBuildingState)GameUtils.Str2Int(state.Value [0].getValueString());
                mapBuildingData.RepairNeedTimes = GameUtils.Str2Int(ErlArr.Value [2].getValueString ());
                mapBuildingData.RepairAllHp = GameUtils.Str2Int(ErlArr.Value [3].getValueString ());
                      
                // Reaching the Repairing state ends donation and closes the window. Otherwise
                // RefreshView rebuilds the sliders from the new total, all starting at 0.
                if(_buildState == MapBuildingState.Repairing){
                    PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_28") , 0.5f, 0f);
                    MapBuildingModel.Inst.DisEventForBuildUi();
                    Close();
                }else{
                    PopViewManager.Instance.ShowFloatView(Lang.get("Map_TownDonate_Tip4") , 0.5f, 0f);
                    RefreshView();
                }
            });

        });
    }

    int GetUseValueForType(ResType type)
    {
        Slider _tempSlider = null;
        // Returns 0 for a type that has no slot; otherwise it returns the slider's value truncated
        // to an int.
        var _index = donateResType.IndexOf(type);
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


    void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapBuildingRepairView);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
