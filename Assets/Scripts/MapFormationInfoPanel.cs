/*
 * Shows a scrollable list of the formations defending a selected map tile, with each name coloured
 * by that player's relation to the viewer. The public SetPanel picks one of four private overloads
 * by the tile's runtime type. Each overload copies the tile's first batch of formations, its total
 * count and page count into the shared fields, then hands the row count and a row-filling callback
 * to the scroll list. Each overload also binds the scroll rect's foot event to its own loader,
 * which fetches the next batch, appends it to the shared list and refreshes the rows.
 */
using UnityEngine;
using YoukiaUnity.App;
using UnityEngine.UI;
using System.Collections.Generic;

public class MapFormationInfoPanel : MonoSwitch {

    MyScrollList _scrollList ;
    AorScrollRect _scrollRect;
    /// <summary>
    /// Shared by the row callbacks and the loaders. Loaders append to it, and rows index into it
    /// when drawn, so appended entries show up after a refresh.
    /// </summary>
    List<MapFormationInfoData> _list;
    /// <summary>
    /// The total formation count the tile reported. Loaders stop requesting once the list reaches
    /// it.
    /// </summary>
    int _formationCount;
    int _pageCount;
    /// <summary>
    /// Kept so the loaders can read the tile position for their requests.
    /// </summary>
    MapTileData _data ;

    public override void OnAwake()
    {
        base.OnAwake();
         // The scroll list and the scroll rect are both read from the same "ScrollList" child.
         _scrollList = transform.Find("ScrollList").GetComponent<MyScrollList>();
         _scrollRect = transform.Find("ScrollList").GetComponent<AorScrollRect>();
    }

    public void SetPanel(MapTileData data)
    {
        if (data == null)
        {
            gameObject.SetActive(false);
            return;
        }
        // Each branch shows the panel first. The chosen overload may hide it again when the tile
        // has no formations.
        if (data is MapTileStationData )
        {
            gameObject.SetActive(true);
            SetPanel( data as MapTileStationData);
        }
        else if ( data is MapTileBuildingData  )
        {
            gameObject.SetActive(true);
            SetPanel(data as MapTileBuildingData );
        }
        else if (data is MapTileSpyStationData)
        {
            gameObject.SetActive(true);
            SetPanel(data as MapTileSpyStationData);
        }
        else if (data is MapTileResourceData)
        {
            gameObject.SetActive(true);
            SetPanel(data as MapTileResourceData);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    void SetPanel( MapTileStationData data)
    {
        _list = data.mapDefArmyDataList;
        _formationCount = data.defArmyNum;
        _pageCount = data.defArmyPageNum;
        _data = data;
        // The panel is visible only when there is at least one row. A null or empty list hides it
        // and returns before any scroll component is touched.
        gameObject.SetActive(  _list!= null&& _list.Count > 0 );
        if (_list == null || _list.Count==0)
            return;

        // Clearing first keeps a loader bound for an earlier tile from also running on the foot
        // event.
        _scrollRect.onEnableFootUpdateUnityEvent.RemoveAllListeners();
        _scrollRect.onEnableFootUpdateUnityEvent.AddListener(OnNeedAddDownData);
        // The callback reads _list at draw time rather than capturing a snapshot. Each name is
        // coloured against the tile's country.
        _scrollList.DelayStartUpdataDragInfo(_list.Count, (Transform tran,
        int index) =>
        {
            tran.Find("Name").GetComponent<Text>().text = ColorTools.HandlerTextAddColor(GetNameColor(_list[index].RoleUid, data.Country), _list[index].RoleName);
            tran.Find("powerRank").GetComponent<Text>().text = Lang.get("FormationInfoPanel_1", _list[index].MaxPower);
        });
    }


    void SetPanel(MapTileBuildingData data)
    {
        _list = data.mapDefArmyDataList;
        _formationCount = data.defArmyNum;
        _pageCount = data.defArmyPageNum;
        _data = data;
        gameObject.SetActive(_list != null && _list.Count > 0);
        if (_list == null || _list.Count == 0)
            return;

        _scrollRect.onEnableFootUpdateUnityEvent.RemoveAllListeners();
        _scrollRect.onEnableFootUpdateUnityEvent.AddListener(OnNeedAddDownData2);
        _scrollList.DelayStartUpdataDragInfo(_list.Count, (Transform tran,
        int index) =>
        {
            // Building tiles take the owner country from SocCountry, cast to int.
            tran.Find("Name").GetComponent<Text>().text = ColorTools.HandlerTextAddColor(GetNameColor(_list[index].RoleUid, (int)data.SocCountry), _list[index].RoleName);
            tran.Find("powerRank").GetComponent<Text>().text = Lang.get("FormationInfoPanel_1", _list[index].MaxPower);
        });
    }


    void SetPanel(MapTileSpyStationData data)
    {
        _list = data.mapDefArmyDataList;
        _formationCount = data.defArmyNum;
        _pageCount = data.defArmyPageNum;
        _data = data;
        gameObject.SetActive(_list != null && _list.Count > 0);
        if (_list == null || _list.Count == 0)
            return;

        _scrollRect.onEnableFootUpdateUnityEvent.RemoveAllListeners();
        _scrollRect.onEnableFootUpdateUnityEvent.AddListener(OnNeedAddDownData3);
        _scrollList.DelayStartUpdataDragInfo(_list.Count, (Transform tran,
        int index) =>
        {
            tran.Find("Name").GetComponent<Text>().text = ColorTools.HandlerTextAddColor(GetNameColor(_list[index].RoleUid, (int)data.ownerInfo.Country), _list[index].RoleName);
            tran.Find("powerRank").GetComponent<Text>().text =Lang.get("FormationInfoPanel_1", _list[index].MaxPower);
        });
    }


    void SetPanel(MapTileResourceData data)
    {
        // Resource tiles whose type is MapInfoType.resource show no formations and hide the panel.
        if (data .Type == MapInfoType.resource )
        {
            gameObject.SetActive(false);
            return;
        }
        _list = data.mapDefArmyDataList;
        // The total comes from ArmyNum here rather than defArmyNum.
        _formationCount = data.ArmyNum;
        _pageCount = data.defArmyPageNum;
        _data = data;
        gameObject.SetActive(_list != null && _list.Count > 0);
        if (_list == null || _list.Count == 0)
            return;

        _scrollRect.onEnableFootUpdateUnityEvent.RemoveAllListeners();
        _scrollRect.onEnableFootUpdateUnityEvent.AddListener(OnNeedAddDownData4);
        _scrollList.DelayStartUpdataDragInfo(_list.Count, (Transform tran,
        int index) =>
        {
            tran.Find("Name").GetComponent<Text>().text = ColorTools.HandlerTextAddColor(GetNameColor(_list[index].RoleUid, (int)data.OwnerInfo.Country), _list[index].RoleName);
            tran.Find("powerRank").GetComponent<Text>().text = Lang.get("FormationInfoPanel_1", _list[index].MaxPower);
        });
    }

    private void OnNeedAddDownData(RectTransform rectTransform)
    {
        // Example: with 10 rows loaded and a total of 25, this requests the batch starting at 11.
        // Nothing is requested once the count reaches 25.
        if (_list.Count < _formationCount)
        {
            // Only the formation list from the reply is used. The number list is ignored.
            MapRoleStationModel.Instance.GetGarrsionInfo(_data.GetPosInt, _list.Count + 1, (List<int> numList, List<MapFormationInfoData> list) =>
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
            MapBuildingModel.Inst.CheckMapBuilding(_data.GetPosInt, _list.Count+1, (List<MapFormationInfoData> list) =>
                {
                    _list.AddRange(list);
                    _scrollList.RefreshAllShowItem(_list.Count);
                });
        }
    }

    private void OnNeedAddDownData3(RectTransform rectTransform)
    {
        if (_list.Count < _formationCount)
        {
            MapCrossServerSpyModel.Inst.GetSpyStationInfo(_data.GetPosInt, _list.Count + 1, (List<MapFormationInfoData> list) =>
                {
                    _list.AddRange(list);
                    _scrollList.RefreshAllShowItem(_list.Count);
                });
        }
    }


    private void OnNeedAddDownData4(RectTransform rectTransform)
    {
        // The start position passed is Count, not Count + 1. Example: with 10 rows loaded and a
        // total of 25, 9 < 25 holds and the request starts at 10.
        if (_list.Count-1 < _formationCount)
        {
            GameNetBase.getNet<MapCrossServerNet>().GetPointOccInfo(_data.GetPosInt, _list.Count, (ErlArray arr) =>//获取资源点驻守信息
            {
                MapTileResourceData d = _data as MapTileResourceData;
                // Reply layout: element 0 is the total, 1 is the page count, 2 is an array of
                // [uid, name, power] arrays. The stored total is the reported value plus one.
                // _formationCount keeps the value copied when the panel was set.
                d.ArmyNum = GameUtils.Str2Int( arr.Value[0].getValueString())+1;
                d.defArmyPageNum = GameUtils.Str2Int(arr.Value[1].getValueString());
                List<MapFormationInfoData> tempList = new List<MapFormationInfoData>();
                ErlArray values = arr.Value[2] as ErlArray;
                for (int i = 0; i < values.Value.Length; i++)
                {
                    ErlArray value = values.Value[i] as ErlArray;
                    MapFormationInfoData m = new MapFormationInfoData();
                    m.RoleUid = (value.Value[0].getValueString());
                    m.RoleName = (value.Value[1].getValueString());
                    m.MaxPower = GameUtils.Str2Int(value.Value[2].getValueString());
                    tempList.Add(m);
                }
                // The tile's list is replaced by this batch alone, while the panel's list gets the
                // batch appended. After the first load the two lists are no longer the same
                // object.
                d.mapDefArmyDataList = tempList;
                _list.AddRange(tempList);
                _scrollList.RefreshAllShowItem(_list.Count);
            });
        }
    }

    /// <summary>
    /// The first match wins: the viewer's own uid, then a member of the viewer's guild data, then
    /// the viewer's country, otherwise the last colour.
    /// </summary>
    Color32 GetNameColor(string uid, int country)
    {
        if (uid == PlayerModel.Inst.Uid)
        {
            return new Color32(179, 247, 112, 255);
        }
        // Membership is tested by whether GetMemberByUid returns a non-null member.
        if(SociatySystemModel.Inst.MySociatyData.GetMemberByUid(uid)!=null)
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
