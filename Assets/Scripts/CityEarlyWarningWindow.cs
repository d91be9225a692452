/*
 * Lists armies on the way toward the player, keeping friendly armies (Def) or hostile ones (Atk)
 * as set by CityEarlyWarningModel.showState. OnAwake builds the tab strip and subscribes to queue
 * changes. Initialization runs again on each tab change and on each matching queue event. It
 * closes the window when nothing is left; otherwise it copies and sorts the matching armies into
 * dataList, first requesting missing player info on the own-server tab. RefreshView binds the rows
 * and restarts a one-second timer whose OnTimer updates progress and time left.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using YoukiaUnity.App;
using YoukiaCore;
using Demo;
using System;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.Components;

public class CityEarlyWarningWindow : GuiTreeController
{
    public enum ShowState
    {
        Def,
        Atk
    }
    /// <summary>
    /// Read live from the model, so a change of showState takes effect on the next rebuild.
    /// </summary>
    ShowState state { get { return CityEarlyWarningModel.Inst.showState; } }
    /// <summary>
    /// Caps the rows requested from the scroll list: 45 matching armies still bind only 30 rows.
    /// </summary>
    const int MaxShowCount = 30;
    private AorButton m_close;
    private MyScrollList scrollList;
    /// <summary>
    /// Index of the selected server tab. The player's own server is 1 when
    /// CrossBattleModel.IsInServer is true and 0 when it is false; the other value selects
    /// OtherServerArmyDic.
    /// </summary>
    private int mCurSelectServer;
    /// <summary>
    /// Sorted snapshot built by Initialization. RefreshItem and OnTimer index into it.
    /// </summary>
    private List<MapArmyData> dataList;
    private PageTagManager mTagManager;
    /// <summary>
    /// Row transform to glow effect. The null entry added before the async load means each reused
    /// row starts only one load.
    /// </summary>
    private Dictionary<Transform, GameObject> effectDic = new Dictionary<Transform, GameObject>();
    /// <summary>
    /// Copies the keys of armyDic for the own-server tab, or of OtherServerArmyDic otherwise. It
    /// drops null keys and keeps those whose IsFriendArmyWithCross matches Def, or the negation for
    /// Atk. A missing armyDic on the own-server tab yields an empty list. Since the keys are
    /// copied, sorting the result leaves the model untouched.
    /// </summary>
    List<MapArmyData> GetNeedList
    {
        get
        {
            List<MapArmyData> needList = null;
            if (CrossBattleModel.Inst.IsInServer)
            {
                if (mCurSelectServer == 1 && CityEarlyWarningModel.Inst.armyDic == null) return new List<MapArmyData>();
                else needList = (mCurSelectServer == 1) ? new List<MapArmyData>(CityEarlyWarningModel.Inst.armyDic.Keys) : new List<MapArmyData>(CityEarlyWarningModel.Inst.OtherServerArmyDic.Keys);
                return needList.FindAll(delegate (MapArmyData _data)
                {
                    if (_data == null) return false;
                    else return state == ShowState.Def ? _data.IsFriendArmyWithCross(mCurSelectServer == 1) : !_data.IsFriendArmyWithCross(mCurSelectServer == 1);
                });//选出对应状态的List
            }
            else
            {
                if (mCurSelectServer == 0 && CityEarlyWarningModel.Inst.armyDic == null) return new List<MapArmyData>();
                else needList = (mCurSelectServer == 0) ? new List<MapArmyData>(CityEarlyWarningModel.Inst.armyDic.Keys) : new List<MapArmyData>(CityEarlyWarningModel.Inst.OtherServerArmyDic.Keys);
                return needList.FindAll(delegate (MapArmyData _data)
                {
                    if (_data == null) return false;
                    else return state == ShowState.Def ? _data.IsFriendArmyWithCross(mCurSelectServer == 1) : !_data.IsFriendArmyWithCross(mCurSelectServer == 1);
                });//选出对应状态的List
            }
        }
    }
    /// <summary>
    /// Badge count for a tab. It picks the dictionary as GetNeedList does but filters on
    /// IsFriendArmy, and it returns 0 when armyDic is missing for the own-server tab.
    /// </summary>
    int GetNeedShowCount(int _CheckIndex)
    {
        List<MapArmyData> needList = null;
        if (CrossBattleModel.Inst.IsInServer)
        {
            if (_CheckIndex == 1 && CityEarlyWarningModel.Inst.armyDic == null) return 0;
            else needList = (_CheckIndex == 1) ? new List<MapArmyData>(CityEarlyWarningModel.Inst.armyDic.Keys) : new List<MapArmyData>(CityEarlyWarningModel.Inst.OtherServerArmyDic.Keys);
            return needList.FindAll(delegate (MapArmyData _data)
            {
                if (_data == null) return false;
                else return state == ShowState.Def ? _data.IsFriendArmy : !_data.IsFriendArmy;
            }).Count;//选出对应状态的List
        }
        else
        {
            if (_CheckIndex == 0 && CityEarlyWarningModel.Inst.armyDic == null) return 0;
            else needList = (_CheckIndex == 0) ? new List<MapArmyData>(CityEarlyWarningModel.Inst.armyDic.Keys) : new List<MapArmyData>(CityEarlyWarningModel.Inst.OtherServerArmyDic.Keys);
            return needList.FindAll(delegate (MapArmyData _data)
            {
                if (_data == null) return false;
                else return state == ShowState.Def ? _data.IsFriendArmy : !_data.IsFriendArmy;
            }).Count;//选出对应状态的List
        }
    }
    /// <summary>
    /// Filtered armyDic keys plus every OtherServerArmyDic entry. For example, 2 hostile armies
    /// while showing Def plus 3 other-server entries gives 0 + 3 = 3, so the window stays open.
    /// </summary>
    int GetAllCanShowListCount
    {
        get
        {
            int ArmyDicCount = 0;
            if (CityEarlyWarningModel.Inst.armyDic == null) ArmyDicCount = 0;
            else
            {
                List<MapArmyData> needList = new List<MapArmyData>(CityEarlyWarningModel.Inst.armyDic.Keys);
                ArmyDicCount = needList.FindAll(delegate (MapArmyData _data)
                {
                    if (_data == null) return false;
                    else return state == ShowState.Def ? _data.IsFriendArmy : !_data.IsFriendArmy;
                }).Count;//选出对应状态的List
            }
            int OtherServerArmyDicCount = CityEarlyWarningModel.Inst.OtherServerArmyDic.Count;
            return ArmyDicCount + OtherServerArmyDicCount;
        }
    }

    public override void OnAwake()
    {
        base.OnAwake();

        // On devices that need adapting, these five children get their pivots set through
        // CommonModel.
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Background").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("closeBtn").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("LeftPageTagPref").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("RightPageTagPref").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("ListPanel").GetComponent<RectTransform>());
        }

        mTagManager = transform.Find("RightPageTagPref").GetComponent<PageTagManager>();
        m_close = transform.Find("closeBtn").GetComponent<AorButton>();
        m_close.onClick.AddListener(Close);
        scrollList = transform.Find("ListPanel/ScrollList").GetComponent<MyScrollList>();
        List<string> tagStrs = new List<string>();
        List<string> icons = new List<string>();
        List<string> badgeIcons = new List<string>();
        // Builds a single tab entry with its title from Lang and its unselected and selected icon
        // names.
        for (int i = 0; i < 1; i++)
        {
            tagStrs.Add(Lang.get("CityEarlyWarningWindow_PageTitle_" + i));
            icons.Add("UnSociatyRank");
            badgeIcons.Add("SociatyRank");
        }
        // Inside the cross-server map the own server is tab 1, so that index is what InitData
        // receives as the selection.
        if (CrossBattleModel.Inst.IsInServer)
        {
            mCurSelectServer = 1;
        }
        mTagManager.IconAtlasPath = "Ui/TagIcon/TagIcon2_RGB";
        mTagManager.IconAtlasMatPath = "Ui/TagIcon/TagIcon4";
        mTagManager.OnInitTagCallback = onTagInit;
        mTagManager.InitData(tagStrs, icons, badgeIcons, OnTagChang, null, new Vector2(0, -100), mCurSelectServer, false, "Ui/TagIcon/TagIcon2_RGB");
        // RefreshView(params) decides whether a queue change needs a rebuild. OnDestroy removes
        // this handler again.
        YKApplication.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueChange, RefreshView);
    }

    /// <summary>
    /// Sets the badge on each tab except the selected one. It shows when the count is positive and
    /// carries a number only above 1, so a count of 1 gives an empty text and 5 gives "5".
    /// </summary>
    private void onTagInit(int index, GameObject obj)
    {
        if (index == mCurSelectServer) return;
        int CanShowCount = GetNeedShowCount(index);
        if (CanShowCount > 0)
        {
            obj.transform.Find("UnSelect/RedPointPref").gameObject.SetActive(true);
            obj.transform.Find("UnSelect/RedPointPref/Tip/Text").GetComponent<Text>().text = CanShowCount > 1 ? CanShowCount.ToString() : "";
        }
    }

    /// <summary>
    /// Switching tabs clears the new tab's badge and rebuilds dataList for that server.
    /// </summary>
    private void OnTagChang(int index, GameObject newobj, GameObject old)
    {
        mCurSelectServer = index;
        newobj.transform.Find("UnSelect/RedPointPref").gameObject.SetActive(false);
        Initialization();
    }

    /// <summary>
    /// Expects args[0] to be an MSGQueueType and args[2] the affected MapArmyData. Other-server
    /// changes always rebuild. Own-server changes rebuild only when IsArmyEndForMe is true and the
    /// army's side matches the shown state, so a friendly army while showing Atk is ignored.
    /// </summary>
    private void RefreshView(params object[] args)
    {
        MSGQueueType type = (MSGQueueType)args[0];
        if (MSGQueueType.OtherArmyState != type && MSGQueueType.Formation != type && MSGQueueType.OtherServerOtherArmyState != type) return;
        MapArmyData data = args[2] as MapArmyData;
        if(MSGQueueType.OtherServerOtherArmyState == type)
        {
            Initialization();
            return;
        }
        if (!data.IsArmyEndForMe) return;
        //判断是否满足当前状态的刷新条件，不满足则不刷新
        bool isFriend = data.IsFriendArmy;
        ShowState currentState = isFriend ? ShowState.Def : ShowState.Atk;
        if (currentState != state) return;
        Initialization();
    }

    void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.CityEarlyWarningWindow);
    }

    protected override void Initialization()
    {
        base.Initialization();
        // Nothing to warn about closes the window instead of showing an empty list.
        if (GetAllCanShowListCount == 0)//预警数据为空直接关界面
        {
            Close();
            return;
        }
        dataList = GetNeedList;
        // Sorts ascending by endTime: endTimes 30 and 10 give +20, which puts the 10 first.
        dataList.Sort(delegate (MapArmyData data1, MapArmyData data2)
        {
            return data1.endTime - data2.endTime;
        });
        // On the own-server tab, a null armyDic value marks an army whose player info is missing.
        if((CrossBattleModel.Inst.IsInServer && mCurSelectServer == 1) || (!CrossBattleModel.Inst.IsInServer && mCurSelectServer == 0))
        {
            string str = null;
            string endStr = null;
            List<string> CityStrsList = new List<string>();
            List<string> EndStrsList = new List<string>();
            //对于是否是预警信息暂时为空的判断
            for (int i = 0; i < dataList.Count; i++)
            {
                // Collects each distinct start and end position of those armies as strings.
                if (CityEarlyWarningModel.Inst.armyDic[dataList[i]] == null)
                {
                    string StartPos = dataList[i].startPosInt.ToString();
                    string EndPos = dataList[i].endPosInt.ToString();
                    if (CityStrsList.IndexOf(StartPos) == -1) CityStrsList.Add(StartPos);
                    if(EndStrsList.IndexOf(EndPos) == -1) EndStrsList.Add(EndPos);
                }
            }
            // Joins the positions with commas. Because C# concatenation treats null as empty, 101
            // and 202 give "101,202", and an empty list leaves str null.
            for (int i = 0; i < CityStrsList.Count; i++)
            {
                str += CityStrsList[i];
                if (i != CityStrsList.Count - 1) str += ",";
            }
            for (int i = 0; i < EndStrsList.Count; i++)
            {
                endStr += EndStrsList[i];
                if (i != EndStrsList.Count - 1) endStr += ",";
            }
            // When info is missing, the list is drawn in the request's callback instead of now.
            if(str != null)//获取是否有空信息
            {
                GameNetBase.getNet<MapNet>().GetCityWaringPlayerInfo(str, endStr, () => RefreshView());//刷新这个界面
                return;
            }
        }
        RefreshView();
    }

    /// <summary>
    /// Binds min(30, dataList.Count) rows from the scroll list's current index and restarts the
    /// one-second timer.
    /// </summary>
    public void RefreshView()
    {
        scrollList.StartUpdataDragInfo(Mathf.Min(MaxShowCount, dataList.Count), RefreshItem, null, scrollList.NowIndex);
        TimerManager.RemoveTimer(OnTimer);
        TimerManager.AddTimer(1f, OnTimer);
    }

    /// <summary>
    /// Takes player info and the queue entry from the own-server or other-server source chosen by
    /// mCurSelectServer. A row without player info is left unchanged.
    /// </summary>
    public void RefreshItem(Transform trans, int index)
    {
        MapArmyData data = dataList[index];
        // This armyType flag picks the row icon and hides the power row. It is separate from the
        // IsArmyGoForMineMapRes property that picks the headline below.
        bool isArmyGoForMineMapRes = data.armyType == MapArmyData.ArmyType.Sociaty_ChongChe;
        bool isFriendArmy = data.IsFriendArmy;
        OtherPlayerInfoData otherData = null;
        if ((CrossBattleModel.Inst.IsInServer && mCurSelectServer == 1) || (!CrossBattleModel.Inst.IsInServer && mCurSelectServer == 0))
        {
            if (CityEarlyWarningModel.Inst.armyDic.ContainsKey(data)) otherData = CityEarlyWarningModel.Inst.armyDic[data];
        }
        else
        {
            if (CityEarlyWarningModel.Inst.OtherServerArmyDic.ContainsKey(data)) otherData = CityEarlyWarningModel.Inst.OtherServerArmyDic[data];
        }
        MSGQueueItemData dUnit = (CrossBattleModel.Inst.IsInServer && mCurSelectServer == 1) || (!CrossBattleModel.Inst.IsInServer && mCurSelectServer == 0) ? MSGQuequeManager.Inst.GetMSGQueue(MSGQueueType.OtherArmyState, data) : MSGQuequeManager.Inst.GetMSGQueue(MSGQueueType.OtherServerOtherArmyState, data);
        if (otherData == null) return;//如果没有data则不刷出条目

        AorTextIncSprites Content = trans.Find("Hint/Writing").GetComponent<AorTextIncSprites>();//对齐顶格的
        Content._href_Color = "green";
        // Rows are reused, so old link handlers are cleared before binding new ones.
        Content.onHrefClick.RemoveAllListeners();
        string coord = GameUtils.ToCoordTextNoColor(GameUtils.GetXYShowString(data.endPos));
        if (data.IsArmyGoForMineMapRes)
        {
            MapResourseConfig resconfig = TileMapData.GetResConfig((int)data.endPosInfo);
            Content.text = Lang.get(isFriendArmy ? "CityEarlyWarning_Title" : "CityEarlyWarning_Title", resconfig.Lv, resconfig.name, coord);
            // Handlers capture data but read mCurSelectServer when clicked, and guide the map to
            // the destination on that server.
            Content.onHrefClick.AddListener((string _GetString) =>
            {
                FunctionGuide.Instance.GuideMapView_Pos_ByServer((int)data.endPos.x, (int)data.endPos.y, mCurSelectServer == 1);
            });
        }
        else if (CityEarlyWarningModel.Inst.IsArmyGoForMineRes1(data))//占领矿点
        {
            MapResourseConfig resconfig = TileMapData.GetResConfig((int)data.endPosInfo);
            Content.text = Lang.get(isFriendArmy ? "CityEarlyWarning_Title2" : "CityEarlyWarning_Title2", resconfig.Lv, resconfig.name, coord);
            Content.onHrefClick.AddListener((string _GetString) =>
            {
                FunctionGuide.Instance.GuideMapView_Pos_ByServer((int)data.endPos.x, (int)data.endPos.y, mCurSelectServer == 1);
            });
        }
        else if (data.IsArmyGoForMineMapRoleStation)//村落战的信息
        {
            Content.text = isFriendArmy ? Lang.get("CityEarlyWarning_Title4") : Lang.get("CityEarlyWarning_Title3");
            Content.onHrefClick.AddListener((string _GetString) =>
            {
                FunctionGuide.Instance.GuideMapView_Pos_ByServer((int)data.endPos.x, (int)data.endPos.y, mCurSelectServer == 1);
            });
        }
        else
        {
            // Any other army gets a plain defend or attack message with no link.
            Content.text = isFriendArmy ? Lang.get("City_Warning_Def") : Lang.get("City_Warning_Atk");
        }
        ItemPrefBase itemPrefbase = trans.Find("ItemPref").GetComponent<ItemPrefBase>();
        if (isArmyGoForMineMapRes)
        {
            // Uses the first building config with the RoleRes_A effect. If none matches, the icon
            // keeps what it showed before.
            MapBuildingConfig[] configs = ConfigManager.Instance.GetConfigDic<MapBuildingConfig>();
            for (int i = 0; i < configs.Length; i++)
            {
                if (configs[i].effect == (int)MapBuildingEffectType.RoleRes_A)
                {
                    itemPrefbase.SetData(0, configs[i].iconPath[0]);
                    break;
                }
            }
        }
        else itemPrefbase.SetData(0, otherData.GetIcon);
        Transform root = trans.Find("root");
        Text operTypeTxt = root.Find("Txt_1").GetComponent<Text>();
        operTypeTxt.text = isFriendArmy ? Lang.get("City_Warning_Firend") : Lang.get("City_Warning_Enemy");
        Text nameTxt = root.Find("Txt_1/Text").GetComponent<Text>();
        Text socityTxt = root.Find("Txt_2/Text").GetComponent<Text>();
        root.Find("Txt_3").gameObject.SetActive(!isArmyGoForMineMapRes);
        Text powerTxt = root.Find("Txt_3/Text").GetComponent<Text>();
        AorTextIncSprites coordTxt = root.Find("Txt_4/Text").GetComponent<AorTextIncSprites>();
        AorImage countryImg = trans.Find("Country").GetComponent<AorImage>();
        nameTxt.text = otherData.Nickname;
        socityTxt.text = otherData.armyGroupName;
        powerTxt.text = otherData.fightPower;
        coordTxt.text = GameUtils.ToCoordText(GameUtils.GetXYShowString(data.startPos));
        coordTxt.onHrefClick.RemoveAllListeners();
        coordTxt.onHrefClick.AddListener((string _ReturnString) =>
        {
            FunctionGuide.Instance.GuideMapView_Pos_ByServer((int)data.startPos.x, (int)data.startPos.y, mCurSelectServer == 1);
        });
        countryImg.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetCountryFlagSpriteName(otherData.Country));

        // The bar shows SpendTime out of NeedTime, and the text shows LeftTime.
        if (dUnit != null)
        {
            ProgressBarHandler pbh = trans.Find("ProgressBar").GetComponent<ProgressBarHandler>();
            pbh.TotalBytes = dUnit.NeedTime;
            pbh.LoadedBytes = dUnit.SpendTime;
            Text time = trans.Find("root/Txt_5/Text").GetComponent<Text>();
            time.text = GameUtils.GetTimeDesc(dUnit.LeftTime, 3);
        }
        // Rows that already have an effect, or are loading one, stop here.
        if (effectDic.ContainsKey(trans)) return;
        effectDic.Add(trans, null);
        AorUIAssetLoader.LoadPrefabFromPool("Effect/Ui_effect/chengchixinxitiao_effect/chengchixinxitiao_effect", (GameObject go) =>
        {
            // If the window is gone when the pooled effect arrives, the effect is destroyed
            // instead of attached.
            if (this == null)
            {
                Destroy(go);
                return;
            }
            go.transform.SetParent(trans, false);
            go.transform.localPosition = new Vector3(0, 0, -1);
            go.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            effectDic[trans] = go;
        });
    }

    /// <summary>
    /// Updates each active row's bar and time left, using the row's GameObject name as its index
    /// into dataList. Rows without a queue entry keep their last values.
    /// </summary>
    public void OnTimer()
    {
        if (scrollList.Items == null) return;
        for (int i = 0; i < scrollList.Items.Count; i++)
        {
            GameObject item = scrollList.Items[i];
            if (null == item) continue;
            if (!item.activeSelf) continue;
            MapArmyData data = dataList[GameUtils.Str2Int(item.name)];
            MSGQueueItemData dUnit = (CrossBattleModel.Inst.IsInServer && mCurSelectServer == 1) || (!CrossBattleModel.Inst.IsInServer && mCurSelectServer == 0) ? MSGQuequeManager.Inst.GetMSGQueue(MSGQueueType.OtherArmyState, data) : MSGQuequeManager.Inst.GetMSGQueue(MSGQueueType.OtherServerOtherArmyState, data);
            if (dUnit != null)
            {
                ProgressBarHandler pbh = item.transform.Find("ProgressBar").GetComponent<ProgressBarHandler>();
                pbh.TotalBytes = dUnit.NeedTime;
                pbh.LoadedBytes = dUnit.SpendTime;
                Text time = item.transform.Find("root/Txt_5/Text").GetComponent<Text>();
                time.text = GameUtils.GetTimeDesc(dUnit.LeftTime, 3);
            }
        }
    }

    /// <summary>
    /// Unregisters the timer and the queue event so neither calls back into the destroyed window.
    /// </summary>
    protected override void OnDestroy()
    {
        TimerManager.RemoveTimer(OnTimer);
        YKApplication.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, RefreshView);
        base.OnDestroy();
    }
}
