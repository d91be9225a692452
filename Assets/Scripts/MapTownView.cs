/*
 * Shows one map town in a window with an explore side (left) and a task/donate side (right),
 * driven by a MapTileTownData passed in as the window's start argument. OnAwake caches child
 * components by fixed paths and wires the close button. Initialization reads the start arguments,
 * wires the buttons, fills the texts and subscribes to global and network events. Each refresh
 * reads from showdata. The four subscriptions made in Initialization are removed in OnDestroy with
 * the same handler methods.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.AorComponent;
using YoukiaUnity.Behaviors;
using YoukiaCore;
using YoukiaUnity;
using System;
using YoukiaUnity.Utils;
using Google.ProtocolBuffers;
using Data_pb;
using FrameWork;
using YoukiaLib;
using YoukiaUnity.App;
public class MapTownView : MonoSwitch
{
    private Text Title;
    private RectTransform LeftBtnParent;
    private Text LeftInfoText;
    private Text RightInfoText;
    private RectTransform DonateTipRect;
    private Text DonateTipText;

    private AorButton TaskBtn;
    private Text TaskBtnText;

    private AorButton DonateBtn;
    private Text DonateBtnText;

    private AorButton CheckBtn;
    private Text CheckBtnText;

    private AorButton ExploreBtn;

    private AorButton BackArmyBtn;

    /// <summary>
    /// Town on display, taken from start argument 0 in Initialization. Every refresh, button
    /// handler and reconnect call reads it.
    /// </summary>
    MapTileTownData showdata;
    /// <summary>
    /// Level gate shared by the task and donate buttons, fetched once per Initialization.
    /// </summary>
    FuncOpenConfig _openConfig;
    public override void OnAwake()
    {
        base.OnAwake();
        // Children are found by fixed hierarchy paths. If a child is renamed, Find returns null
        // and the chained GetComponent call throws.
        Title = transform.Find("Txt_Title").GetComponent<Text>();
        Transform left = transform.Find("LeftPanel");
        LeftBtnParent = left.Find("BtnPanel").GetComponent<RectTransform>();
        LeftInfoText = left.Find("TitleInfoBG/Text").GetComponent<Text>();
        Transform right = transform.Find("RightPanel");
        RightInfoText = right.Find("TitleInfoBG/Text").GetComponent<Text>();
        TaskBtn = right.Find("BtnPanel/Button1").GetComponent<AorButton>();
        TaskBtnText = TaskBtn.transform.Find("Info").GetComponent<Text>();
        DonateBtn = right.Find("BtnPanel/Button2").GetComponent<AorButton>();
        DonateBtnText = DonateBtn.transform.Find("Info").GetComponent<Text>();

        CheckBtn = LeftBtnParent.Find("Button1").GetComponent<AorButton>();
        CheckBtnText = CheckBtn.transform.Find("Info").GetComponent<Text>();
        ExploreBtn = LeftBtnParent.Find("Button2").GetComponent<AorButton>();
        BackArmyBtn = LeftBtnParent.Find("Button3").GetComponent<AorButton>();

        DonateTipRect = right.Find("DonateTip").GetComponent<RectTransform>();
        DonateTipText = DonateTipRect.Find("Text").GetComponent<Text>();
        // Closing goes through ShowWindowManager, the same path the CloseMapTownView event handler
        // uses.
        transform.Find("closeBtn").GetComponent<AorButton>().onClick.AddListener(delegate()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapTownView);
        });

        left.Find("rowImage").GetComponent<AorRawImage>().LoadImage("Textures/Map/TownExplore");
        right.Find("rowImage").GetComponent<AorRawImage>().LoadImage("Textures/Map/TownUp");
    }

    protected override void Initialization()
    {
        base.Initialization();
        // Argument 0 must be a MapTileTownData. The as-cast yields null for anything else, and
        // RefreshView below then dereferences it.
        object[] o = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MapTownView);
        showdata = o[0] as MapTileTownData;
        // An optional second argument such as new object[]{ ShowType.Donate } opens the
        // task/donate window at once, before the button listeners are added.
        if (o.Length > 1)
        {
            var t = o[1] as object[];
            if (t != null && t.Length > 0)
            {
                OpenTaskDonateView((MapTownTaskWindow.ShowType)t[0]);
            }
        }
        // Both handlers compare userLv against the player's level. For example, with userLv 20 and
        // Lv 15, the tip shows 20 and no window opens.
        _openConfig = ConfigManager.Instance.GetConfigFromDic<FuncOpenConfig>(41, null);
        TaskBtn.onClick.AddListener(delegate
        {
            if (_openConfig.userLv > PlayerModel.Inst.Lv)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Map_TownTask_Tip8", _openConfig.userLv), 0.5f, 0f, false);
                return;
            }
            OpenTaskDonateView(MapTownTaskWindow.ShowType.Task);
        }
        );
        DonateBtn.onClick.AddListener(delegate
        {
            if (_openConfig.userLv > PlayerModel.Inst.Lv)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Map_TownTask_Tip8", _openConfig.userLv), 0.5f, 0f, false);
                return;
            }
            OpenTaskDonateView(MapTownTaskWindow.ShowType.Donate);
        }
        );
        // The three explore buttons fetch the tile afresh from MapModel by position, so they pass
        // MapModel's current tile data rather than showdata.
        CheckBtn.onClick.AddListener(delegate()
        {
            MapFuncMenuManage.Inst.OnFuncClick(PlayerMapFunc.XunFangChakan, MapModel.Inst.GetMapTileData(showdata.GetPosInt));
        });
        ExploreBtn.onClick.AddListener(delegate
        {
            MapFuncMenuManage.Inst.OnFuncClick(PlayerMapFunc.XunFang, MapModel.Inst.GetMapTileData(showdata.GetPosInt));
        });
        BackArmyBtn.onClick.AddListener(delegate
        {
            MapFuncMenuManage.Inst.OnFuncClick(PlayerMapFunc.XunFangZhaoHui, MapModel.Inst.GetMapTileData(showdata.GetPosInt));
        });
        // Fills the view once before subscribing, so later updates come only from the events
        // below.
        RefreshView();
        // Each AddEvent here is paired with a RemoveEvent in OnDestroy that uses the same method.
        Main.Inst.GlobalEvent.AddEvent(eNameUI.CloseMapTownView, Close);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.UpdateMapTownView, RefreshView);
        Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, RefreshViewForFormation);
        ConnectManager.manager().NetEvent.AddEvent(eYKNetEvent.ReConnected, OnReconnect);
    }

    /// <summary>
    /// Runs two requests in a chain, the explore role list first and then the donate total. The
    /// view refreshes only after both return, and the results are written into MapModel's tile
    /// object before UpdateTileDataMap stores it.
    /// </summary>
    void OnReconnect(object[] args)
    {
        MapTileTownData showdata1 = MapModel.Inst.GetMapTileData(showdata.GetPosInt) as MapTileTownData;
        GameNetBase.getNet<MapNet>().GetExploreRoleList(showdata.Config.id,
            delegate(object RoleList)
        {
            showdata1.mapExploreData.playerArmyList = RoleList as List<MapArmyData>;
            GameNetBase.getNet<MapNet>().GetTownAllDonateNum(showdata.Config.id, delegate(int num)
            {
                showdata1.CurrDonateNum = num;
                MapModel.Inst.UpdateTileDataMap(showdata1);
                RefreshView();
            });
        });
    }

    void Close(params object[] arg)
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapTownView);
    }

    /// <summary>
    /// The QueueChange event carries the queue type in arg[0]. Only the Formation type triggers a
    /// refresh.
    /// </summary>
    void RefreshViewForFormation(params object[] arg)
    {
        MSGQueueType type = (MSGQueueType)arg[0];
        if (type != MSGQueueType.Formation)
            return;
        RefreshView();
    }

    /// <summary>
    /// Takes params so it can be registered directly as an event handler. The arguments are
    /// ignored.
    /// </summary>
    void RefreshView(params object[] arg)
    {
        MiniMapTownData data = showdata.GetMiniMapData();
        Title.text = showdata.Config.name + " Lv." + data.Lv;
        // Line one shows army count over the level's max explore number. Line two shows the
        // configured max explore time as formatted text.
        LeftInfoText.text = (Lang.get("Map_Explore_Tip1", showdata.mapExploreData.playerArmyList.Count, data.MaxExploreNum()) + "\n" + Lang.get("Map_Explore_Tip2", GameUtils.GetTimeFormatForChinese(showdata.Config.exploreMaxTime, 2, 1)));
        RightInfoText.text = Lang.get("Map_Town_NowLv", data.Lv) + "\n" + Lang.get("Map_Town_MaxLv", data.config.maxlevel);
        DonateTipText.text = Lang.get("Map_TownDonate_Tip6", data.Lv, showdata.MaxDonnateCount);
        // The tip background tracks the text's preferred width plus 20 of padding. Its height
        // stays at 32.
        DonateTipRect.sizeDelta = new Vector2(DonateTipText.preferredWidth + 20, 32);

        bool isMyArmyInTown = showdata.mapExploreData.HasMyArmy();
        BackArmyBtn.gameObject.SetActive(isMyArmyInTown);
        // The left button panel is 500 wide while the back-army button is visible and 370
        // otherwise.
        LeftBtnParent.sizeDelta = new Vector2(isMyArmyInTown ? 500 : 370, LeftBtnParent.sizeDelta.y);
        RefreshBtnsText();
    }

    void RefreshBtnsText()
    {
        CheckBtnText.text = string.Format("{0}/{1}", showdata.mapExploreData.playerArmyList.Count, showdata.GetMiniMapData().MaxExploreNum());
        TaskBtnText.text = string.Format("{0}/{1}", MapTownTaskModel.Inst.TodayGetTaskNum(), MapTownTaskModel.Inst.MaxCanGetCount);
        // A remaining donate count of zero is shown in red. Any other value is shown plain.
        string tempNum = showdata.CurrLeftDonateNum == 0 ? ColorTools.HandlerTextAddColor(ColorTools.Qulity_red, showdata.CurrLeftDonateNum.ToString()) : showdata.CurrLeftDonateNum.ToString();
        DonateBtnText.text = Lang.get("Map_TownDonate_Tip7", tempNum);

        if (showdata.mapExploreData.HasMyArmy())
        {
            // If no matching army data is found, the method returns and the back-army count keeps
            // its previous text.
            var res = MapFuncMenuManage.Inst.GetMineArmyData(showdata.GetPosInt.ToString(), FormationState.Map_Explore);
            if (res == null)
                return;
            BackArmyBtn.transform.Find("Info").GetComponent<Text>().text = res.Count.ToString();
        }
    }

    /// <summary>
    /// Passes the town and the show type as the task window's start arguments.
    /// </summary>
    private void OpenTaskDonateView(MapTownTaskWindow.ShowType showtype)
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapTownTaskWindow, showdata, showtype);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.CloseMapTownView, Close);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.UpdateMapTownView, RefreshView);
        Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, RefreshViewForFormation);
        ConnectManager.manager().NetEvent.RemoveEvent(eYKNetEvent.ReConnected, OnReconnect);
    }
}
