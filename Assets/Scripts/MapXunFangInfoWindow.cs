/*
 * Drives a map-tile exploration window. On awake it caches its child widgets and the tile data
 * held by MapXunFangInfoModel, then subscribes to global events for new exploration events and
 * message-queue changes. RefreshView fills the explorer list, award list, middle tip text and
 * event panel from showdata.mapExploreData. Clicking an explorer slot sends a MapExploreCheck
 * request, and its callback replaces the tile's event, army, cost and award lists and redraws
 * them. A self-registering one-second timer updates progress sliders for the slots recorded in
 * actionInfoDic, and OnDestroy removes the timer, clears the model's showData and unsubscribes
 * both events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using YoukiaCore;

/// <summary>
///  巡访操作界面
/// </summary>
public class MapXunFangInfoWindow : YoukiaUnity.App.MonoSwitch
{
    /// <summary>
    /// Tile data taken from MapXunFangInfoModel in OnAwake; every list this window shows is read
    /// from its mapExploreData.
    /// </summary>
    private MapTileTownData showdata;
    private RectTransform backGround;

    private MyScrollList explprerList;
    private MyScrollList awardList;
    private Text middleText;

    private MapXunFangEventPanel eventPanel;

    private bool HasMyArmy;
    /// <summary>
    /// Set when an explorer slot click sends a MapExploreCheck request and cleared in that
    /// request's callback; while it is set, further slot clicks are ignored.
    /// </summary>
    public bool IsGettingInfo;



    /// <summary>
    /// Widgets are found by fixed child paths under Background, so a renamed prefab child makes
    /// Find return null and the following GetComponent call throw.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();

        backGround = this.transform.Find("Background").GetComponent<RectTransform>();
        backGround.Find("closeBtn").GetComponent<AorButton>().onClick.AddListener(Close);

        this.explprerList = this.backGround.Find("ExplorerList").GetComponent<MyScrollList>();
        this.awardList = this.backGround.Find("AwardList").GetComponent<MyScrollList>();
        this.eventPanel = this.backGround.Find("EventList").GetComponent<MapXunFangEventPanel>();
        this.middleText = this.backGround.Find("InfoPanel/TitleBG/Text").GetComponent<Text>();



        // The model's showData must already be set before this window wakes, because HasMyArmy is
        // called on it immediately.
        this.showdata = MapXunFangInfoModel.Inst.showData;
        this.HasMyArmy = this.showdata.mapExploreData.HasMyArmy();

        // Both handlers are removed in OnDestroy; keep these pairs matched so the global event bus
        // does not call into a destroyed window.
        Main.Inst.GlobalEvent.AddEvent(eNameUI.NewMapExproleEnentHappen, OnAddNewEventData);
        Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, RefreshViewForFormation);

    }

    /// <summary>
    /// info[0] must be a MapXunFangEventData. The event is added to the panel, its award and cost
    /// lists are merged into the running totals through AddNewListAToB, and then the tip (which
    /// shows costs) and the award list are redrawn.
    /// </summary>
    public void OnAddNewEventData(params object[] info)
    {
        MapXunFangEventData eventData = info[0] as MapXunFangEventData;
        this.eventPanel.AddNewEventData(eventData);

        this.showdata.mapExploreData.AddNewListAToB(eventData.awardList, this.showdata.mapExploreData.nowGetAwardList);
        this.showdata.mapExploreData.AddNewListAToB(eventData.costList, this.showdata.mapExploreData.nowCostList);

        this.RefreshMiddleTip();
        this.RefreshAwardList();
    }

    public void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.XunFangInfoWindow);
    }


    /// <summary>
    /// Only Formation and OtherArmyState changes are handled; args[0] is the queue type and args[2]
    /// the army. If that army has left Map_Explore and equals an entry in playerArmyList, the entry
    /// is removed. Afterwards the window either does a full redraw or only redraws the explorer
    /// list, depending on whether a shown army is set.
    /// </summary>
    private void RefreshViewForFormation(params object[] args)
    {
        MSGQueueType stype = (MSGQueueType)args[0];
        switch (stype)
        {
            case MSGQueueType.Formation:
            case MSGQueueType.OtherArmyState:
                MapArmyData armyData = args[2] as MapArmyData;
                List<MapArmyData> armyList = this.showdata.mapExploreData.playerArmyList;
                MapArmyData changeArmy = null;
                for (int i = 0; i < armyList.Count; i++)
                {
                    if (armyData.State != FormationState.Map_Explore && armyList[i].Equals(armyData))
                    {
                        changeArmy = armyList[i];
                        armyList.RemoveAt(i);
                        break;
                    }
                }
                // Closing here also keeps RefreshPlayerArmyList from indexing armyList[0] on an
                // empty list.
                if (armyList.Count == 0)
                {
                    Close();
                    return;
                }
                if (MapXunFangInfoModel.Inst.nowShowMapArmyData == null)
                {
                    this.RefreshView();
                }
                else
                {
                    this.RefreshPlayerArmyList();
                }
                break;
        }

    }

    protected override void Initialization()
    {
        base.Initialization();
        this.RefreshView();
    }


    /// <summary>
    /// The explorer list is drawn first because it sets nowShowMapArmyData, which RefreshMiddleTip
    /// reads.
    /// </summary>
    public void RefreshView()
    {
        this.RefreshPlayerArmyList();
        this.RefreshAwardList();
        this.RefreshMiddleTip();
        this.eventPanel.SetData(showdata, this);
    }

    /// <summary>
    /// Resets the shown army to the first entry and creates a new actionInfoDic for
    /// RefreshExplprerItem to fill. The list is sized by the mini map's MaxExploreNum rather than
    /// by the army count, so slots past the end of playerArmyList are drawn empty. OnExplprerTimer
    /// is then called to update the sliders and schedule its next run.
    /// </summary>
    public void RefreshPlayerArmyList()
    {
        List<MapArmyData> armyList = this.showdata.mapExploreData.playerArmyList;
        MapXunFangInfoModel.Inst.nowShowMapArmyData = armyList[0];

        actionInfoDic = new Dictionary<Transform, MapArmyData>();

        int playerArmyMaxNums = this.showdata.GetMiniMapData().MaxExploreNum();
        this.explprerList.StartUpdataDragInfo(playerArmyMaxNums, RefreshExplprerItem, "TSUprefabs/MapView/MapPointInfo/XunFangPlayerItem");
        this.OnExplprerTimer();
    }

    /// <summary>
    /// A null nowGetAwardList hides the list; an empty but non-null list keeps it visible with zero
    /// items.
    /// </summary>
    public void RefreshAwardList()
    {
        bool b = this.showdata.mapExploreData.nowGetAwardList != null;
        this.awardList.gameObject.SetActive(b);
        if (b)
        {
            this.awardList.StartUpdataDragInfo(showdata.mapExploreData.nowGetAwardList.Count, this.RefreshAwardItem, "TSUprefabs/MapView/MapPointInfo/XunFangPropItem");
        }
    }

    /// <summary>
    /// When no army is shown, or the shown army is not the player's, a fixed tip is displayed.
    /// Otherwise the text names the army through GetChineseNumDesc and shows its current soldier
    /// count from FormationManager, which must hold an entry for that armySid. The cost part is
    /// appended only when the cost list yields a non-empty string.
    /// </summary>
    public void RefreshMiddleTip()
    {
        List<MapArmyData> armyList = this.showdata.mapExploreData.playerArmyList;
        MapArmyData nowShowArmyData = MapXunFangInfoModel.Inst.nowShowMapArmyData;
        if (nowShowArmyData == null || !nowShowArmyData.IsMineArmy)
        {
            middleText.text = Lang.get("Map_UnExplore_Tip");
            return;
        }
        string costTip = GameUtils.ItemListToNameAndNumStr(GetAwardManager.Instance.AwardListToItemList(showdata.mapExploreData.nowCostList));
        string armyName = GameUtils.GetChineseNumDesc(nowShowArmyData.armySid);
        string numberNow = FormationManager.Instance.FormationDic[nowShowArmyData.armySid].GetCurrentSoilderCount().ToString();
        string costtipStr = !string.IsNullOrEmpty(costTip) ? Lang.get("Map_Explore_CostTip", costTip) : "";
        middleText.text = Lang.get("Map_Explore_Tip", armyName, numberNow) + " " + costtipStr;
    }

    /// <summary>
    /// Clamped to the range 0 to playerArmyList.Count inclusive; with 3 armies, for example, 5
    /// becomes 3 and -1 becomes 0.
    /// </summary>
    private int SelectIndex
    {
        get { return selectIndex; }
        set { this.selectIndex = Mathf.Clamp(value, 0, this.showdata.mapExploreData.playerArmyList.Count); }
    }

    private int selectIndex = 0;

    /// <summary>
    /// Draws one slot. An index past playerArmyList gives null data, which produces a blank icon
    /// and name and hides both the own-army tag and the slider.
    /// </summary>
    public void RefreshExplprerItem(Transform trans, int index)
    {
        List<MapArmyData> exploreList = this.showdata.mapExploreData.playerArmyList;
        MapArmyData data = null;
        if (exploreList != null && index < exploreList.Count)
        {
            data = exploreList[index];
        }

        trans.Find("PropItemBase").GetComponent<ItemPrefBase>().SetData(1, data == null ? null : data.GetIcon);
        trans.Find("nameBG/Text").GetComponent<Text>().text = data == null ? "" : data.userName;
        trans.Find("Tag").gameObject.SetActive(data != null && data.userUid == PlayerModel.Inst.Uid);

        trans.Find("Select").gameObject.SetActive(SelectIndex == index);

        Slider slider = trans.Find("Slider").GetComponent<Slider>();
        slider.gameObject.SetActive(data != null);
        slider.maxValue = 1;
        slider.value = 1;
        // This text stays until RefreshTimerForMe or RefreshTimerForOther writes the remaining
        // time.
        slider.transform.Find("Timer").GetComponent<Text>().text = "??:??:??";

        AorButton btn = trans.GetComponent<AorButton>();
        // A new ButtonClickedEvent drops listeners added by an earlier call for the same slot, so
        // a click runs only the current closure.
        btn.onClick = new Button.ButtonClickedEvent();
        btn.onClick.AddListener(() =>
        {
            // Clicks are ignored on the already shown army, on slots past the list, and while a
            // request is pending.
            if (MapXunFangInfoModel.Inst.nowShowMapArmyData == data)
                return;
            if (index >= exploreList.Count)
                return;
            if (this.IsGettingInfo)
                return;
            IsGettingInfo = trans != null;
            MapXunFangInfoModel.Inst.nowShowMapArmyData = exploreList[index];
            // The callback writes the returned lists into the tile data that MapModel returns for
            // this tile's position, redraws events, awards and tip, and then clears IsGettingInfo.
            // The selection highlight below is updated right after sending, before any reply
            // arrives.
            GameNetBase.getNet<MapNet>().MapExploreCheck(this.showdata.Config.id, exploreList[index].armySid,
                exploreList[index].userUid, 1, (eventList, playerList, costList, awardList) =>
                {
                    var newShowdata = MapModel.Inst.GetMapTileData(showdata.GetPosInt, true) as MapTileTownData;
                    newShowdata.mapExploreData.eventList = eventList;
                    newShowdata.mapExploreData.playerArmyList = playerList;
                    newShowdata.mapExploreData.nowCostList = costList;
                    newShowdata.mapExploreData.nowGetAwardList = awardList;
                    this.eventPanel.SetData(showdata, this);
                    this.RefreshAwardList();
                    this.RefreshMiddleTip();
                    IsGettingInfo = false;
                });
            this.SelectIndex = index;
            this.RefreshPlayerArmyListSelect();
        });

        // Every drawn slot is recorded, empty ones with null, so OnExplprerTimer can revisit it. A
        // timer is drawn at once for own armies and for other armies whose startTime is before
        // their endTime.
        this.actionInfoDic[trans] = data;
        if (data != null)
        {
            if (data.IsMineArmy)
                RefreshTimerForMe(trans, data);
            else if (data.startTime < data.endTime)
                RefreshTimerForOther(trans, data);
        }
    }

    /// <summary>
    /// Items are matched by GameObject name against SelectIndex, so this expects list items to be
    /// named by their index.
    /// </summary>
    private void RefreshPlayerArmyListSelect()
    {
        for (int i = 0; i < this.explprerList.Items.Count; i++)
        {
            if (this.explprerList.Items[i] == null)
                continue;
            Transform item = this.explprerList.Items[i].transform;
            item.Find("Select").gameObject.SetActive(this.SelectIndex.ToString() == item.name);
        }
    }

    /// <summary>
    /// Keys are copied first because the refresh methods assign into actionInfoDic during the loop.
    /// Entries set to null are skipped from then on, so a finished army's slot stops updating.
    /// Returns early once the transform compares as null, as it does after the object is destroyed.
    /// </summary>
    public void OnExplprerTimer()
    {
        if (this.transform == null)
            return;
        List<Transform> keyList = new List<Transform>(this.actionInfoDic.Keys);
        for (int i = 0; i < keyList.Count; i++)
        {
            var trans = keyList[i];
            if (this.actionInfoDic.ContainsKey(trans) && this.actionInfoDic[trans] != null)
            {
                if (this.actionInfoDic[trans].IsMineArmy)
                    RefreshTimerForMe(trans, this.actionInfoDic[trans]);
                else if (this.actionInfoDic[trans].startTime < this.actionInfoDic[trans].endTime)
                    RefreshTimerForOther(trans, this.actionInfoDic[trans]);
            }
        }
        TimerManager.AddTimer(1, this.OnExplprerTimer, true);
    }

    /// <summary>
    /// Own armies take their progress from the message queue: NeedTime as max, SpendTime as value,
    /// LeftTime as text. If there is no queue, or the queue's army has left Map_Explore, the slot's
    /// entry is set to null and the slider keeps its last values.
    /// </summary>
    private void RefreshTimerForMe(Transform trans, MapArmyData _armyData)
    {
        var msgQueue = MSGQuequeManager.Inst.GetMSGQueue(_armyData.QueueType, _armyData);
        if (msgQueue == null)
        {
            this.actionInfoDic[trans] = null;
            return;
        }

        if ((msgQueue.Arg as MapArmyData).State != FormationState.Map_Explore)
        {
            this.actionInfoDic[trans] = null; ;
            return;
        }
        Slider slider = trans.Find("Slider").GetComponent<Slider>();
        slider.maxValue = msgQueue.NeedTime;
        slider.value = msgQueue.SpendTime;
        trans.Find("Slider/Timer").GetComponent<Text>().text = GameUtils.ConvertSecondSTo_h_m_s(msgQueue.LeftTime);
    }


    /// <summary>
    /// Other armies are timed against TimeKit.GetSecondTime. For example, startTime 1000, endTime
    /// 1600 and now 1300 give a max of 600, a value of 300 and 300 seconds left. Once now passes
    /// endTime or the state leaves Map_Explore, the entry is set to null.
    /// </summary>
    private void RefreshTimerForOther(Transform trans, MapArmyData _armyData)
    {
        if (_armyData.State != FormationState.Map_Explore ||
                                        TimeKit.GetSecondTime() > _armyData.endTime)
        {
            this.actionInfoDic[trans] = null;
            return;
        }
        Slider slider = trans.Find("Slider").GetComponent<Slider>();
        slider.maxValue = _armyData.endTime - _armyData.startTime;
        slider.value = TimeKit.GetSecondTime() - _armyData.startTime;
        trans.Find("Slider/Timer").GetComponent<Text>().text = GameUtils.ConvertSecondSTo_h_m_s(_armyData.endTime - TimeKit.GetSecondTime());

    }


    /// <summary>
    /// Maps each drawn explorer slot to its army, or to null once there is nothing left to time.
    /// </summary>
    private Dictionary<Transform, MapArmyData> actionInfoDic;

    /// <summary>
    /// index must lie within nowGetAwardList; the count passed in RefreshAwardList sets the number
    /// of items this is called for.
    /// </summary>
    public void RefreshAwardItem(Transform trans, int index)
    {
        AwardData data = showdata.mapExploreData.nowGetAwardList[index];
        trans.GetComponent<ItemPref>().SetData(data, true, false);
    }

    /// <summary>
    /// Because showData is cleared on the model here, it must be set again before the next window
    /// of this type wakes.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        TimerManager.RemoveTimer(OnExplprerTimer);
        MapXunFangInfoModel.Inst.showData = null;
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.NewMapExproleEnentHappen, OnAddNewEventData);
        Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, RefreshViewForFormation);
    }
}
