/*
 * Shows the armies at one map tile, the selected army's formation, and a row of action buttons for
 * that army. Initialization reads six start arguments, fills the scroll list, refreshes the info
 * panel and buttons, and subscribes to queue changes, which OnDestroy unsubscribes. Clicking a
 * scroll item stores nowSelectIndex and reruns the selection, info and button refreshes, each of
 * which indexes dataList with it. Other players' formations are requested from the server and
 * cached per army in otherFormationInfo. MapBuildingInfo_Btn carries one button's label, icon and
 * callback, and MapFormationInfoWindow_Op applies a fixed label, icon and action to a button
 * object.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using YoukiaCore;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;

/// <summary>
/// 地图建筑信息通用窗口
/// </summary>
public class MapBuildingInfoWindow : GuiTreeController
{
    /// <summary>
    /// Wraps one pooled action button; its label, icon and button are found once in the
    /// constructor, then reset by each ShowBtn.
    /// </summary>
    public class FuncBtn
    {
        public GameObject obj;
        AorText btnNameText;
        AorImage icon;
        AorButton btn;

        public FuncBtn(GameObject go)
        {
            obj = go;
            btnNameText = obj.transform.Find("Writing").GetComponent<AorText>();
            icon = obj.transform.Find("InnerIcon").GetComponent<AorImage>();
            btn = obj.GetComponent<AorButton>();
        }

        public void ShowBtn(string _btnName,string _icon,CallBack _onClickAction)
        {
            obj.SetActive(true);
            btnNameText.text = _btnName;
            // The native size is applied only once the image has loaded.
            icon.LoadImage("Ui/TagIcon/TagIcon2_RGB", _icon, _image =>
            {
                icon.SetNativeSize();
            }, "Ui/TagIcon/TagIcon4");
            // Listeners are cleared first because button objects are reused across selections;
            // otherwise earlier callbacks would also fire.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() =>
            {
                _onClickAction.Invoke();
            });
        }

        public void HideBtn()
        {
            obj.SetActive(false);
        }
    }

    #region UI元素
    Text buildingHpText;
    Slider buildingHpSlider;
    MyScrollList scrollList;

    MapBuildingFormationInfoPanel infoPanel;

    GameObject btnPref;
    Transform btnParent;

    List<MapArmyData> dataList;
    /// <summary>
    /// Index into dataList of the selected army; OnQueueChange keeps it below dataList.Count after
    /// a removal.
    /// </summary>
    int nowSelectIndex;

    List<FuncBtn> funcbtns;

    MapTileData tiledata;
    PlayerCountry country;
    string sociatyName;
    /// <summary>
    /// Button definitions for own armies and for friendly armies, passed in as start arguments 4
    /// and 5.
    /// </summary>
    List<MapBuildingInfo_Btn> m_ArmyBtnInfoList;
    List<MapBuildingInfo_Btn> f_ArmyBtnInfoList;
    #endregion

    public override void OnAwake()
    {
        base.OnAwake();

        AorButton closeBtn = transform.Find("CloseBtn").GetComponent<AorButton>();
        closeBtn.onClick.AddListener(Close);

        buildingHpText = transform.Find("Building/Text").GetComponent<Text>();
        buildingHpSlider = transform.Find("Building/Progress").GetComponent<Slider>();
        scrollList = transform.Find("scrollList").GetComponent<MyScrollList>();

        // btnPref is a template that RefreshBtnPanel clones under btnParent when more buttons are
        // needed.
        btnPref = transform.Find("BtnList/btnItem").gameObject;
        btnParent = transform.Find("BtnList/Panel");
        funcbtns = new List<FuncBtn>();
    }

    private void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapBuildingInfoWindow);
    }

    protected override void Initialization()
    {
        base.Initialization();

        // Arguments are read by position: tile, country, sociatyName, army list, own-army buttons,
        // friendly-army buttons. The country uses a direct cast, while the others use as and
        // become null on a type mismatch.
        object[] objArray = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MapBuildingInfoWindow);
        tiledata = objArray[0] as MapTileData;
        country = (PlayerCountry)objArray[1];
        sociatyName = objArray[2] as string;
        dataList = objArray[3] as List<MapArmyData>;
        m_ArmyBtnInfoList = objArray[4] as List<MapBuildingInfo_Btn>;
        f_ArmyBtnInfoList = objArray[5] as List<MapBuildingInfo_Btn>;

        // The scroll list is sized to the army count and calls RefreshScrollItem for each item it
        // shows.
        scrollList.StartUpdataDragInfo(dataList.Count, RefreshScrollItem);

        RefreshInfoPanel();
        RefreshBtnPanel();

        // Paired with RemoveEvent in OnDestroy.
        Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, OnQueueChange);
    }

    //如果要退回
    private void OnQueueChange(params object[] args)
    {
        MSGQueueType type = (MSGQueueType)args[0];
        switch (type)
        {
            case MSGQueueType.Formation:
            case MSGQueueType.OtherArmyState:
                //如果是撤军，只会影响自己
                MapArmyData mData = args[2] as MapArmyData;
                // Only armies marching back whose start position is this tile are removed; every
                // other change is ignored.
                if (mData.State != FormationState.March_GoBack) return;
                if (mData.startPosInt != tiledata.GetPosInt) return;
                dataList.Remove(mData);
                // When the last army leaves, the window closes before any refresh can index the
                // empty list.
                if (dataList.Count == 0)
                {
                    Close();
                    return;
                }
                // Clamps the selection: with three armies and index 2 selected, removing one
                // leaves index 1.
                if (nowSelectIndex >= dataList.Count) nowSelectIndex = dataList.Count - 1;

                scrollList.RefreshAllShowItem(dataList.Count);
                RefreshInfoPanel();
                RefreshBtnPanel();
                OnTimer();
                break;
        }
    }

    /// <summary>
    /// Closes the window when tiledata is null. For building or role tiles it schedules itself
    /// again after one second, and for any other tile type it stops.
    /// </summary>
    private void OnTimer()
    {
        // A destroyed Unity object compares equal to null, so a timer that fires after destruction
        // ends here.
        if (this == null) return;
        if (tiledata == null)
        {
            Close();
            return;
        }

        if (tiledata is MapTileBuildingData)
        {
            MapTileBuildingData bData = tiledata as MapTileBuildingData;
        }
        else if (tiledata is MapTileRoleData)
        {
            MapTileRoleData rData = tiledata as MapTileRoleData;
        }
        else
        {
            return;
        }
        TimerManager.AddTimer(1f, OnTimer);
    }

    private void RefreshScrollItem(Transform _trans, int _index)
    {
        MapArmyData _mapArmyData = dataList[_index];
        FormationQuickQueueItem _item = _trans.GetComponent<FormationQuickQueueItem>();
        if (_mapArmyData.IsMineArmy)
        {
            // Own armies are shown from FormationManager's dictionary by armySid; other armies
            // from the map data with the stored country and sociatyName.
            _item.InitData(FormationManager.Instance.FormationDic[_mapArmyData.armySid]);
        }
        else
        {
            _item.InitOtherPlayerArmyData(_mapArmyData, country, sociatyName);
        }

        GameObject _checkObj = _trans.Find("Check").gameObject;
        _checkObj.SetActive(_index == nowSelectIndex);
        AorButton _btn = _trans.Find("BG").GetComponent<AorButton>();
        // A fresh event replaces the old one because scroll items are reused for different
        // indices, so only the handler for the current _index remains.
        _btn.onClick = new Button.ButtonClickedEvent();
        _btn.onClick.AddListener(() =>
        {
            nowSelectIndex = _index;
            RefreshSelect();
            RefreshInfoPanel();
            RefreshBtnPanel();
        });
    }

    private void RefreshSelect()
    {
        for (int i = 0; i < scrollList.Items.Count; i++)
        {
            GameObject _mobj = scrollList.Items[i];
            if (_mobj == null) continue;
            // The check mark is matched by object name against the selected index as text.
            _mobj.transform.Find("Check").gameObject.SetActive(_mobj.name.Equals(nowSelectIndex.ToString()));
        }
    }

    private void RefreshInfoPanel()
    {
        if (infoPanel == null)
        {
            // The panel prefab loads asynchronously, and this method runs again to fill it once it
            // arrives. If the window is gone by then, the loaded object is destroyed; a panel
            // already installed by an earlier request is replaced.
            AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/MapView/MapPointInfo/FormationInfoPanel", (GameObject obj) =>
            {
                if(this == null)
                {
                    Destroy(obj.gameObject);
                    return;
                }
                if (infoPanel != null)
                {
                    Destroy(infoPanel.gameObject);
                }
                obj.transform.SetParent(transform, false);
                infoPanel = obj.GetComponent<MapBuildingFormationInfoPanel>();
                RefreshInfoPanel();
            });
            return;
        }

        MapArmyData _currData = dataList[nowSelectIndex];
        if (_currData.IsMineArmy)
        {
            infoPanel.RefreshPanel(FormationManager.Instance.FormationDic[_currData.armySid]);
        }
        //非自己的部队
        else
        {
            // Other players' formations are cached per army, so the server request is sent once
            // for each army.
            if (otherFormationInfo.ContainsKey(_currData))
            {
                infoPanel.RefreshPanel(otherFormationInfo[_currData]);
            }
            else
            {
                GameNetBase.getNet<FormationNet>().SendGetOtherGarry(_currData.userUid, _currData.armySid, (object args) =>
                {
                    ErlArray _data = args as ErlArray;
                    OtherFormationData _ofData = new OtherFormationData(_currData.userUid,"",_currData.armySid, 0);
                    _ofData.InitFormationData(_data);
                    otherFormationInfo[_currData] = _ofData;
                    // The reply may arrive after the selection has changed; it is cached either
                    // way but shown only if this army is still selected.
                    if(_currData.Equals(dataList[nowSelectIndex]))
                    {
                        infoPanel.RefreshPanel(otherFormationInfo[_currData]);
                    }
                });
            }
        }
    }

    private void RefreshBtnPanel()
    {
        MapArmyData _currData = dataList[nowSelectIndex];

        // Armies that are neither own nor friendly keep this empty list, so all buttons are
        // hidden.
        List<MapBuildingInfo_Btn> _btns = new List<MapBuildingInfo_Btn>();
        if (_currData.IsMineArmy)
        {
            _btns = m_ArmyBtnInfoList;
        }
        else if(_currData.IsFriendArmy)
        {
            _btns = f_ArmyBtnInfoList;
        }

        // Runs over the longer of the two lists: button objects are created while definitions
        // outnumber them, and surplus objects are hidden, not destroyed.
        for (int i = 0; i < _btns.Count || i < funcbtns.Count; i++)
        {
            if (i < _btns.Count)
            {
                if (i + 1 > funcbtns.Count)
                {
                    GameObject go = AorUIAssetLoader.Instantiate(btnPref);
                    go.transform.SetParent(btnParent,false);
                    FuncBtn btn = new FuncBtn(go);
                    funcbtns.Add(btn);
                }

                MapBuildingInfo_Btn _info = _btns[i];
                funcbtns[i].obj.SetActive(false);
                funcbtns[i].ShowBtn(_info.btnName, _info.icon, () =>
                {
                    // _info and _currData are captured per button, so a click passes the army that
                    // was selected when the buttons were built.
                    _info.callback.Invoke(_currData);
                });
            }
            else
            {
                funcbtns[i].obj.SetActive(false);
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, OnQueueChange);
    }

    /// <summary>
    /// Keyed by the MapArmyData object; entries are kept for the window's lifetime.
    /// </summary>
    Dictionary<MapArmyData, OtherFormationData> otherFormationInfo = new Dictionary<MapArmyData, OtherFormationData>();
}

/// <summary>
/// One action button's definition; callback receives the army that was selected when
/// RefreshBtnPanel ran.
/// </summary>
public class MapBuildingInfo_Btn
{
    public string btnName;
    public string icon;
    public CallBack<MapArmyData> callback;
}

public class MapFormationInfoWindow_Op
{
    string _btnName;
    string _icon;
    UnityAction _onClickAction;

    public MapFormationInfoWindow_Op(string btnName, string icon, UnityAction onClickAction)
    {
        _btnName = btnName;
        _icon = icon;
        _onClickAction = onClickAction;
    }

    /// <summary>
    /// Adds the stored action without clearing earlier listeners, so two calls on one object make a
    /// click run it twice.
    /// </summary>
    public void SetData(GameObject go)
    {
        go.transform.Find("Writing").GetComponent<AorText>().text = _btnName;
        go.transform.Find("InnerIcon").GetComponent<AorImage>().LoadImage("Ui/TagIcon/TagIcon2_RGB", _icon);
        AorButton btn = go.GetComponent<AorButton>();
        btn.onClick.AddListener(_onClickAction);
    }
}
