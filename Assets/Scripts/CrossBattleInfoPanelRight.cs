/*
 * Lists the garrison formations on a contested cross-server resource point and loads them page by
 * page. The public SetPanel hides the panel unless, in the cross-server map, the tile has live
 * resource data of MapInfoType.resource. The private overload binds the tile's defender list to
 * the scroll list. It also registers a foot-of-list handler that fetches and appends further
 * entries.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.GUI.SampleWindow;
using YoukiaUnity.GUI.AorUI.Global;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;
using UnityEngine.UI;

public class CrossBattleInfoPanelRight : MonoSwitch
{
    private MyScrollList _scrollList;
    private AorScrollRect _scrollRect;
	private List<MapFormationInfoData> _list;
	private int _formationCount;
	private int _pageCount;
	private MapTileData _data;

    public override void OnAwake()
    {
        base.OnAwake();
        _scrollList = transform.Find("ScrollList").GetComponent<MyScrollList>();
        _scrollRect = transform.Find("ScrollList").GetComponent<AorScrollRect>();
    }

	public void SetPanel (TileMapData45R dataTile)
	{
		var mapData = MapModel.Inst.GetMapTileData(dataTile.GetPosInt);
        MapTileResourceData data = mapData as MapTileResourceData;
		if (data == null ||   !CrossBattleModel.Inst.IsInServer || data.Type!=MapInfoType.resource) {
			gameObject.SetActive (false);
			return;
		}
		SetPanel(data);
	}

    private void SetPanel(MapTileResourceData data)
    {
		// _list refers to the tile data's own list, so appended pages also grow
		// data.mapDefArmyDataList.
		_list = data.mapDefArmyDataList;
		_formationCount = data.ArmyNum;
		_pageCount = data.defArmyPageNum;
		_data = data;
        this.gameObject.SetActive(_list != null && _list.Count > 0);
		if (_list==null || _list.Count == 0)
		{
			gameObject.SetActive(false);
			return;
		}
        // Listeners are cleared first so calling SetPanel again does not register a second loader.
        _scrollRect.onEnableFootUpdateUnityEvent.RemoveAllListeners();
        _scrollRect.onEnableFootUpdateUnityEvent.AddListener(OnNeedAddDownData);
    	_scrollList.DelayStartUpdataDragInfo(_list.Count, (Transform tran, int index) =>
		{
            var name = tran.Find("Name").GetComponent<Text>();
            var duty = tran.Find("UnionDuty").GetComponent<Text>();
            var resNum = tran.Find("collected/num").GetComponent<Text>();

            string n = _list[index].RoleName;
			// The current player's entry gets a gold-tinted name; every other entry is green.
			if( _list[index].RoleUid == PlayerModel.Inst.Uid)
			{
				name.text = ColorTools.HandlerTextAddColor(new Color(0.98039216f, 0.79607844f, 0.4f), n);
			}else{
				name.text = ColorTools.HandlerTextAddColor(new Color(0.4534413f, 0.79607844f, 0.5529412f), n);
			}
            resNum.text = _list[index].AlreadyCollectedNum.ToString();

		});
    }

	private void OnNeedAddDownData(RectTransform rectTransform)
    {
        // Requests start at the 1-based position after the last loaded entry, so with 10 loaded
        // the request starts at 11; nothing is requested once the list reaches ArmyNum.
        if (_list.Count < _formationCount)
        {
            MapRoleStationModel.Instance.GetGarrsionInfo(_data.GetPosInt, _list.Count + 1, (numList, list) =>
            {
                _list.AddRange(list);
				_scrollList.RefreshAllShowItem(_list.Count);
			});
        }
    }
    
    private void OnNeedAddDownData2(RectTransform rectTransform)
    {
        if (_list.Count < _formationCount)
        {
            MapBuildingModel.Inst.CheckMapBuilding(_data.GetPosInt, _list.Count + 1, (_) =>
            {
                _list.AddRange(_);
				_scrollList.RefreshAllShowItem(_list.Count);
			});
        }
    }
    Color32 GetNameColor(string uid,int country)
    {
        // Checks run in priority order: the player, then a member of MySociatyData, then the same
        // country, otherwise red.
        if (uid == PlayerModel.Inst.Uid)
        {
            return new Color32(179, 247, 112, 255);
        }
        if (SociatySystemModel.Inst.MySociatyData.GetMemberByUid(uid) != null)
        {
            return new Color32(112, 247, 141, 255);
        }
        if (country == (int)PlayerModel.Inst.Country)
        {
            return new Color32(129, 203, 255, 255);
        }
        return new Color32(250, 78, 78, 255);
    }
}
