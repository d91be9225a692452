/*
 * Shows explore events in a scroll list that reuses at most ten Text items. Data index i is drawn
 * by pool slot i % itemList.Count. itemsPos stores a precomputed position for every event, each
 * one lower than the one before by that event's text height plus cutLineHeight. OnUpdate slides
 * the visible window, tracked by nowShowIndex, as the content scrolls. Near the bottom it requests
 * older events until one with happenTime 0 arrives. AddNewEventData puts a new event on top and
 * pushes the rest down. IsGettingEvent, mirrored in parent.IsGettingInfo, keeps at most one
 * request in flight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FrameWork;
using YoukiaUnity;
using UnityEngine;
using DG.Tweening;
using YoukiaCore;
using YoukiaLib;
using YoukiaBridge;
using UnityEngine.UI;
using Google.ProtocolBuffers;
using Data_pb;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.Core;
using FrameWork.Logic;

public class MapXunFangEventPanel : MonoSwitch
{
    ScrollRect eventList;
    List<GameObject> itemList;
    List<Vector3> itemsPos;    //记录了每个item的位置

    List<MapXunFangEventData> dataList;
    Text Pref;

    MapTileTownData showdata;

    const int showLabelNum = 10;    //永远显示的文字标签的数量
    const float cutLineHeight = 10f;  //每两项信息之间的分割线

    MapXunFangInfoWindow parent;
    bool IsGettingEvent;    //是否正在获取事件信息.同时只允许一个请求
    /// <summary>
    /// An empty list counts as complete. Otherwise a last event with happenTime 0 marks the end of
    /// the history.
    /// </summary>
    bool IsGotAllEvent  //是否已经获取到了最后一个事件
    {
        get
        {
            if (dataList == null || dataList.Count <= 0)
                return true;
            isGetAllEvent = dataList[dataList.Count - 1].happenTime == 0;
            return isGetAllEvent;
        }
    }
    bool isGetAllEvent;
    /// <summary>
    /// First data index the full pool currently draws.
    /// </summary>
    int nowShowIndex;

    Rect ScrollRect
    {
        get { return eventList.GetComponent<RectTransform>().rect; }
    }

    public override void OnAwake()
    {
        base.OnAwake();
        eventList = this.GetComponent<ScrollRect>();
        itemList = new List<GameObject>();
        itemsPos = new List<Vector3>();
        dataList = new List<MapXunFangEventData>();
        Pref = transform.Find("TextItem").GetComponent<Text>();
        // Starts true so OnUpdate sends no request before SetData supplies data.
        IsGettingEvent = true;
    }

    public void SetData(MapTileTownData _data, MapXunFangInfoWindow _parent)
    {
        showdata = _data;
        parent = _parent;
        dataList.Clear();
        itemsPos.Clear();
        nowShowIndex = 0;
        eventList.verticalNormalizedPosition = 1;
        AddEventData(showdata.mapExploreData.eventList);
    }

    public void AddEventData(List<MapXunFangEventData> _dataList)
    {
        if (_dataList == null || _dataList.Count <= 0)
            return;
        for (int i = 0; i < _dataList.Count; i++)
        {
            // Each new item sits below the previous one by the previous text's height, measured
            // through Pref, plus the divider. For example, previous y -120 and height 40 give y
            // -170.
            float height = 0;
            Vector3 simpos = Vector3.zero;
            if (dataList.Count > 0)
            {
                Pref.text = dataList[dataList.Count - 1].desc;
                height = cutLineHeight + Pref.preferredHeight;
                simpos = itemsPos[itemsPos.Count - 1];
                simpos.y -= height;
            }
            else
            {
                simpos = Vector3.zero;
            }
            itemsPos.Add(simpos);
            dataList.Add(_dataList[i]);
            if (itemList.Count < showLabelNum)
            {
                CreatItem(false);
            }
            // Only the first ten indices are placed here. Later ones are placed by OnUpdate while
            // scrolling.
            if (dataList.Count - 1 < showLabelNum)
            {
                SetItemPos(dataList.Count - 1);
                SetItemInfo(dataList.Count - 1);
            }
        }
        // Hides pool items that have no data to show.
        for (int j = dataList.Count; j < itemList.Count; j++)
        {
            itemList[j].gameObject.SetActive(false);
        }
        SetPanelSize();
        IsGettingEvent = false;
        parent.IsGettingInfo = false;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // Windowing runs only when both the pool and the data reach showLabelNum.
        if (Mathf.Min(dataList.Count, itemList.Count) >= showLabelNum)
        {
            // Once the content scrolls past item nowShowIndex+2, the top slot is reused for index
            // nowShowIndex+10. For example, with nowShowIndex 0, itemsPos[2].y -100 and content y
            // 120, index 10 takes slot 0 and nowShowIndex becomes 1.
            while (Mathf.Abs(itemsPos[nowShowIndex + 2].y) < eventList.content.anchoredPosition3D.y)
            {
                if (nowShowIndex + showLabelNum >= itemsPos.Count)
                    break;
                SetItemPos(nowShowIndex + showLabelNum);
                SetItemInfo(nowShowIndex + showLabelNum);
                nowShowIndex++;
            }
            // Scrolling back up undoes the shift one index at a time.
            while (Mathf.Abs(itemsPos[nowShowIndex + 1].y) > eventList.content.anchoredPosition3D.y && nowShowIndex > 0)
            {
                nowShowIndex--;
                SetItemPos(nowShowIndex);
                SetItemInfo(nowShowIndex);
            }
        }
        if (IsGotAllEvent || IsGettingEvent)
            return;
        // Requests more when the viewport's bottom edge passes the last item's top offset.
        if (eventList.content.anchoredPosition3D.y + ScrollRect.height > Mathf.Abs(itemsPos[itemsPos.Count - 1].y))
        {
            IsGettingEvent = true;
            parent.IsGettingInfo = true;
            var myarmy = MapXunFangInfoModel.Inst.nowShowMapArmyData;
            // Asks for entries starting after those already loaded, at dataList.Count + 1.
            GameNetBase.getNet<MapNet>().MapExploreCheck(showdata.Config.id, myarmy.armySid, myarmy.userUid, dataList.Count + 1,
                delegate(List<MapXunFangEventData> _eventList, List<MapArmyData> playerList,
                List<AwardData> costList, List<AwardData> awardList)
            {
                AddEventData(_eventList);
            });
        }
    }

    public void AddNewEventData(MapXunFangEventData _data)
    {
        if (_data == null)
            return;
        // Checked before the insert: whether the viewport has scrolled past the second item. If
        // so, the content is moved up by the new height so the visible items stay in place.
        bool isShowIndexChangeNeed = itemsPos.Count > 1 && eventList.content.anchoredPosition3D.y > Mathf.Abs(itemsPos[1].y);
        dataList.Insert(0, _data);
        // The new event takes y 0, and every older position shifts down by its height.
        itemsPos.Insert(0, Vector3.zero);
        Pref.text = _data.desc;
        float height = cutLineHeight + Pref.preferredHeight;
        for (int i = 1; i < itemsPos.Count; i++)
        {
            Vector3 temppos = itemsPos[i];
            temppos.y -= height;
            itemsPos[i] = temppos;
        }
        if (itemList.Count < showLabelNum)
        {
            CreatItem(true);
        }
        SetPanelSize();
        if (isShowIndexChangeNeed)
        {
            Vector3 pos = eventList.content.localPosition;
            pos.y += height;
            eventList.content.localPosition = pos;
            nowShowIndex++;
        }
        for (int i = 0; i < itemList.Count; i++)
        {
            // A full pool is rebound from nowShowIndex onward. A partial pool is rebound from
            // index 0.
            int index = (itemList.Count == showLabelNum ? nowShowIndex : 0) + i;
            if (index >= dataList.Count)
                break;
            SetItemPos(index);
            SetItemInfo(index);
        }
    }

    /// <summary>
    /// Clones Pref under the content with top-left anchors, so itemsPos offsets are measured from
    /// the content's top.
    /// </summary>
    private void CreatItem(bool needInsert)
    {
        GameObject item = AorUIAssetLoader.Instantiate(Pref.gameObject);
        item.SetActive(true);
        item.transform.SetParent(eventList.content);
        item.transform.localScale = Vector3.one;
        RectTransform rect = item.GetComponent<RectTransform>();
        rect.anchorMin = new Vector2(0, 1);
        rect.anchorMax = new Vector2(0, 1);
        if (needInsert)
        {
            itemList.Insert(0, item);
        }
        else
        {
            itemList.Add(item);
        }
    }

    private void SetItemPos(int index)
    {
        int temp = index % itemList.Count;
        itemList[temp].SetActive(true);
        itemList[temp].name = index.ToString();
        itemList[temp].GetComponent<RectTransform>().anchoredPosition3D = itemsPos[index];
    }

    private void SetItemInfo(int index)
    {
        int temp = index % itemList.Count;
        itemList[temp].GetComponent<Text>().text = dataList[index].desc;
    }

    /// <summary>
    /// Content height is the last item's offset plus its text height plus the divider. Width is
    /// fixed at 500.
    /// </summary>
    private void SetPanelSize()
    {
        RectTransform contentrect = eventList.content;
        float height = 0;
        if (dataList != null && dataList.Count > 0)
        {
            Pref.text = dataList[dataList.Count - 1].desc;
            height = cutLineHeight + Pref.preferredHeight + Mathf.Abs(itemsPos[itemsPos.Count - 1].y);
        }
        contentrect.sizeDelta = new Vector2(500, height);
    }
}
