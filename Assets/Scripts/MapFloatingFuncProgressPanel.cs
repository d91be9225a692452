/*
 * Floating bar shown over a selected map tile, fed by a source that depends on the tile's runtime
 * type. A player city shows flourish, read locally for the player's own city and fetched from the
 * server for anyone else. A station shows server max HP minus consumed HP, and a building shows
 * current HP that is re-read on a timer. Every path ends in RefreshPanel, which positions the
 * panel, shows the title only when one is given, and writes "value/max". SetPanel removes the
 * building timer first, so switching tiles stops the previous refresh loop.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;

public class MapFloatingFuncProgressPanel : MonoSwitch
{
    Transform title;
    Text titleText;
    Slider slider;
    Text sliderText;
    Slider RepairSlider;

    MapTileData data;
    public override void OnAwake()
    {
        base.OnAwake();
        title = transform.Find("Image");
        titleText = transform.Find("Image/Text").GetComponent<Text>();
        slider = transform.Find("TimeProgress").GetComponent<Slider>();
        sliderText = transform.Find("ProgressValue").GetComponent<Text>();
        RepairSlider = transform.Find("TimeProgress/RepairProgressInfoPanel/TimeProgress").GetComponent<Slider>();
    }

    void GetPlayerCityInfo(MapTileRoleData _data)
    {
        gameObject.SetActive(true);
        if (_data.OtherplayerInfo.IsMe)
        {
            RefreshPanel(Lang.get("MapFloating_Info_1"), (int)PlayerModel.Inst.GetCoinCount(ResType.Res_Flourish), (int)PlayerModel.Inst.GetCoinMaxCount(ResType.Res_Flourish), new Vector3(0, 190), "");
            return;
        }

        // Reply element 0 is the current flourish and element 1 is its maximum, both parsed with
        // Str2Int.
        GameNetBase.getNet<MapNet>().GetCityFlourish(_data.OtherplayerInfo.uid, delegate(object arr) {
            ErlArray erl = arr as ErlArray;
            int flourishV = GameUtils.Str2Int(erl.Value[0].getValueString());
            int flourishMaxV = GameUtils.Str2Int(erl.Value[1].getValueString());
            RefreshPanel(Lang.get("MapFloating_Info_1"), flourishV, flourishMaxV, new Vector3(0, 190), "");
        });
    }

    public void SetPanel(MapTileData _data)
    {
        RepairSlider.gameObject.SetActive(false);
        TimerManager.RemoveTimer(RefreshPanelForMapTileBuildingData);
        data = _data;
        // This test must come before the MapTileBuildingData branch, because a Yuanshao station is
        // also a building and would otherwise get HP bars here instead of MapEventProgressPanel's
        // bars.
        if (_data == null || _data is MapTileYuanshaoStationData)
        {
            gameObject.SetActive(false);
            return;
        }
        if (_data is MapTileRoleData)
        {
            GetPlayerCityInfo(_data as MapTileRoleData);
        }
        else if (_data is MapTileStationData)
        {
            gameObject.SetActive(true);
            MapTileStationData station = _data as MapTileStationData;
            // Example: max 1000 with 250 consumed shows "750/1000", with no title.
            RefreshPanel(null, station.currentServerMaxHP - station.currentCostServerHP, station.currentServerMaxHP, new Vector3(0, 190), "");
        }
        else if(_data is MapTileBuildingData)
        {
            gameObject.SetActive(true);
            RefreshPanelForMapTileBuildingData();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void RefreshPanelForMapTileBuildingData()
    {
        // The Unity null check makes a timer call that fires after destruction return here, and
        // the loop ends because the re-add below is skipped.
        if (this == null || data == null)
        {
            return;
        }

        if (!(data is MapTileBuildingData))
            return;
        
        MapTileBuildingData buildingData = data as MapTileBuildingData;
        MapBuildingState buildingState = buildingData.GetBuildingState();
        // In cross-server mode the repair slider is first filled to max HP. It only becomes
        // visible while the building is Repairing.
        if (CrossBattleModel.Inst.IsInServer)
        {
            RepairSlider.maxValue = buildingData.GetCurrentMaxHP();
            RepairSlider.value = buildingData.GetCurrentMaxHP();
            if (buildingState == MapBuildingState.Repairing)
            {
                RepairSlider.gameObject.SetActive(true);
                CheckRepairValue(buildingData);
            }
            else
            {
                RefreshPanel(null, buildingData.GetCurrentHP(), buildingData.GetCurrentMaxHP(), new Vector3(0, 120), Lang.get("MapFloating_Info_3"));
            }
        }
        else
        {
            RefreshPanel(null, buildingData.GetCurrentHP(), buildingData.GetCurrentMaxHP(), new Vector3(0, 120), Lang.get("MapFloating_Info_3"));
        }
        // Re-registers this method with TimerManager, so the bar keeps updating until SetPanel
        // removes it.
        TimerManager.AddTimer(1, RefreshPanelForMapTileBuildingData, true);
    }

    /// <summary>
    /// offect becomes the local position: 190 up for cities and stations, 120 for buildings.
    /// </summary>
    public void RefreshPanel(string _title, int _value, int _maxvalue, Vector3 offect, string _sliderText = "", MapBuildingState state = MapBuildingState.Idle)
    {
        gameObject.SetActive(true);
        // A null or empty title hides the title image; the station and building paths pass null.
        title.gameObject.SetActive(!string.IsNullOrEmpty(_title));
        transform.localPosition = offect;
        titleText.text = _title;
        slider.maxValue = _maxvalue;
        slider.value = _value;
        sliderText.text = _sliderText + string.Format("{0}/{1}", _value, _maxvalue);
    }

    private void CheckRepairValue(MapTileBuildingData _data)
    {
        int allHp = _data.RepairAllHp;
        int currentHp = _data.currentServerHP;
        int currentMaxHp = _data.GetCurrentMaxHP();
        // When the repair total plus current server HP differs from max, the repair bar shows HP
        // after repair. Example: max 1000, current 600, repair 300 puts it at 900/1000. When they
        // sum to max, it stays full from the earlier fill.
        if (allHp + currentHp != currentMaxHp)
        {
            RepairSlider.maxValue = _data.GetCurrentMaxHP();
            RepairSlider.value = (_data.currentServerHP + allHp);
        }

        RefreshPanel(null, _data.GetCurrentHP(), _data.GetCurrentMaxHP(), new Vector3(0, 120), Lang.get("MapFloating_Info_3"));
    }
}
