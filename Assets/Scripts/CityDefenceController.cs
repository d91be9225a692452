/*
 * Drives the city defence window. It builds a three-tab bar, loads the info prefab asynchronously,
 * and shows one of three sub-panels at a time: instrument upgrade, garrison or team. The shown tab
 * is stored in CityDefenceModel, not in this class, so tag clicks, global events and closing all
 * update or read the model and then go through UpdateTab. The sub-panels, the global event
 * handlers and the one-second timer are created only inside the load callback. OnDestroy removes
 * the handlers and timer and restores the ambient light changed at start.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using System.Collections.Generic;
using FrameWork;
using YoukiaCore;
using YoukiaUnity.App;

public class CityDefenceController : GuiTreeController
{
    /// <summary>
    /// Maps a tag position to a tab kind. The index the PageTagManager reports is looked up here,
    /// so this list must stay in the same order as the labels and icon lists passed to InitData.
    /// </summary>
    private List<CityDefenceTag> m_nTagType = new List<CityDefenceTag>();
    private PageTagManager m_PageTagManager;

    private GameObject m_objInfoParent;
    private GameObject m_objInfo;

    //堡垒防守点击公输室（点击升级按钮）
    private GameObject m_objInstrument;
    private CityDefence_Instrument m_kInstrument;

    //堡垒防守点击驻军按钮
    private GameObject m_objGarrison;
    private CityDefence_Garrison m_kGarrison;

    //堡垒防守点击队伍按钮
    private GameObject m_objTeam;
    private CityDefence_Team m_kTeam;

    private AorButton m_btnHide;   // 关闭按钮


    private CityDefenceModel m_kModel;



    /// <summary>
    /// Scene ambient light as it was before this view forced it to white; OnDestroy writes it back.
    /// </summary>
    private Color m_ambientLight;
    private Text m_txtBuilingLevel;

    protected override void Initialization()
    {
        base.Initialization();

        // Saved before overriding so the scene's own lighting can be put back when the window is
        // destroyed.
        m_ambientLight = RenderSettings.ambientLight;
        RenderSettings.ambientLight = Color.white;
        m_kModel = CityDefenceModel.Instance;


        m_txtBuilingLevel = GameUtils.GetChild<Text>(this.gameObject, "Window#/Lv/Txt_Level", true);

        m_btnHide = GameUtils.GetChild<AorButton>(this.gameObject, "Window#/closeBtn", true);
        m_btnHide.onClick.AddListener(CloseView);

        m_objInfoParent = GameUtils.GetChild(this.gameObject, "Window#/Info", true);

        List<string> labels = new List<string>();
        List<string> up_icons = new List<string>();
        List<string> down_icons = new List<string>();

        // Outside cross-server mode the tabs run Upgrade, Garrison, Team; inside it Upgrade moves
        // to last. Labels, both icon lists and m_nTagType are built in matching order, so index i
        // means the same tab in all four.
        if (!CrossBattleModel.Inst.IsInServer)
        {
            labels = new List<string> { Lang.get("CityDefence_Type1"), Lang.get("CityDefence_Type2"), Lang.get("CityDefence_Type3") };
            up_icons = new List<string> { GameUtils.GetTagIconName(TagIconType.Defensive, TagState.UnSelect), GameUtils.GetTagIconName(TagIconType.Garrison, TagState.UnSelect), GameUtils.GetTagIconName(TagIconType.HelpDefence, TagState.UnSelect) };
            down_icons = new List<string> { GameUtils.GetTagIconName(TagIconType.Defensive, TagState.Select), GameUtils.GetTagIconName(TagIconType.Garrison, TagState.Select), GameUtils.GetTagIconName(TagIconType.HelpDefence, TagState.Select) };
            m_nTagType = new List<CityDefenceTag>
            {
                CityDefenceTag.CityDefenceUpgrade,
                CityDefenceTag.Garrison,
                CityDefenceTag.Team,
            };
        }
        else
        {
            labels = new List<string> { Lang.get("CityDefence_Type2"), Lang.get("CityDefence_Type3"), Lang.get("CityDefence_Type1") };
            up_icons = new List<string> { GameUtils.GetTagIconName(TagIconType.Garrison, TagState.UnSelect), GameUtils.GetTagIconName(TagIconType.HelpDefence, TagState.UnSelect), GameUtils.GetTagIconName(TagIconType.Defensive, TagState.UnSelect) };
            down_icons = new List<string> { GameUtils.GetTagIconName(TagIconType.Garrison, TagState.Select), GameUtils.GetTagIconName(TagIconType.HelpDefence, TagState.Select), GameUtils.GetTagIconName(TagIconType.Defensive, TagState.Select) };
            m_nTagType = new List<CityDefenceTag>
            {
                CityDefenceTag.Garrison,
                CityDefenceTag.Team,
                CityDefenceTag.CityDefenceUpgrade,
            };
        }

        m_PageTagManager = GameUtils.GetChild<PageTagManager>(transform, "Window#/RightPageTagPref", true);
        m_PageTagManager.IconAtlasMatPath = "Ui/TagIcon/TagIcon4";
        m_PageTagManager.InitData(labels, up_icons, down_icons, OnTagChange, null, new Vector2(0, -100), 0, false, "Ui/TagIcon/TagIcon2_RGB");


        // The Team tag gets its own click handler, found by looking up Team's position in the
        // current order, so it is attached to the right tag in either mode.
        m_PageTagManager.SetTagEvent(m_nTagType.IndexOf(CityDefenceTag.Team), OnTabHelpDefence);

        int btLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.DefensiveWall);
        m_txtBuilingLevel.text = Lang.get("Common_Level", btLv);

        // Sub-panels, event handlers and the timer are set up only when this load calls back. The
        // handlers below use m_kInstrument, m_kGarrison and m_kTeam, which stay null until then.
        YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject("TSUprefabs/CityDefenceView/CityDefenceView_Info", delegate (object obj)
        {
            if (obj == null)
            {
                return;
            }
            // Unity's overloaded == reports a destroyed component as null. If the window closed
            // while loading, the loaded instance is destroyed instead of being parented under a
            // dead window.
            if (this == null)
            {
                UnityEngine.Object.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }
            FResourceRefKeeper rk = obj as FResourceRefKeeper;
            rk.transform.SetParent(m_objInfoParent.transform, false);
            m_objInfo = rk.gameObject;

            m_objInstrument = GameUtils.GetChild(m_objInfo, "Instrument", true);
            m_kInstrument = new CityDefence_Instrument(m_objInstrument, this);

            m_objGarrison = GameUtils.GetChild(m_objInfo, "Garrison", true);
            m_kGarrison = new CityDefence_Garrison(m_objGarrison, this);

            m_objTeam = GameUtils.GetChild(m_objInfo, "Team", true);
            m_kTeam = new CityDefence_Team(m_objTeam, this);

            #region 添加派发事件

            YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.CityDefenceView_Upgrade, OnReceiveUpdate);    //公输室升级
            YKApplication.Instance.GlobalEvent.AddEvent(eName.ReachVipCanFreeSpeedTime, OnReceiveVipFreeReachUpdate);    //VIP3升级，时间刷新
            YKApplication.Instance.GlobalEvent.AddEvent(eName.OnReconnectGetInfoBack, OnReceiveUpdate);   //断线重连 界面重新调用open接口
            YKApplication.Instance.GlobalEvent.AddEvent(eName.Garrison_AddFriend, OnReceiveUpdate);       //驻军—刷新界面
            YKApplication.Instance.GlobalEvent.AddEvent(eName.Garrison_RemoveFriend, OnReceiveFriendRemoveGarray); //驻军—刷新界面
            YKApplication.Instance.GlobalEvent.AddEvent(eName.OnFormationUpdate, OnReceiveUpdate);  //部队布阵，守城队伍刷新	
            YKApplication.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, UpdateGold); //刷新元宝
            #endregion

            TimerManager.AddTimer(1.0f, UpdateTimer);


            // The model keeps the last tab across openings. If that tab sits at position 0 the
            // panels are refreshed directly; otherwise the tag at its position is clicked through
            // the tag manager.
            if (m_nTagType.IndexOf(m_kModel.CurShowTab) == 0)
            {
                UpdateTab();
            }
            else
            {
                int ind = m_nTagType.IndexOf(m_kModel.CurShowTab);
                m_PageTagManager.TagClick(ind);
            }

            // Button input is re-enabled only after the panels and handlers exist.
            AorButton.IsDisableAllBtn = false;
        });

    }

    /// <summary>
    /// Undoes Initialization: restores the ambient light, stops the one-second timer and
    /// unregisters the same seven handlers that were added.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        RenderSettings.ambientLight = m_ambientLight;

        TimerManager.RemoveTimer(UpdateTimer);
        #region 移除派发事件
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.CityDefenceView_Upgrade, OnReceiveUpdate);    //公输室升级
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.ReachVipCanFreeSpeedTime, OnReceiveVipFreeReachUpdate);    //VIP3升级，时间刷新
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnReconnectGetInfoBack, OnReceiveUpdate); //断线重连 界面重新调用open接口
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.Garrison_AddFriend, OnReceiveUpdate);     //驻军—刷新界面
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.Garrison_RemoveFriend, OnReceiveFriendRemoveGarray);    //驻军—刷新界面
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnFormationUpdate, OnReceiveUpdate);  //部队布阵，守城队伍刷新

        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, UpdateGold);  //刷新元宝
        #endregion

        // Only when the garrison panel was created and its m_bInit flag is false is the formation
        // manager told to set the garrison-opened record.
        if (m_kGarrison != null && !m_kGarrison.m_bInit)
        {
            FormationManager.Instance.SetOpenGarrisonRecord();
        }
    }

    /// <summary>
    /// Resource-change events carry the ResType in args[0]; only Res_Rmb changes refresh the
    /// upgrade panel.
    /// </summary>
    private void UpdateGold(params object[] args)
    {
        ResType resType = (ResType)args[0];
        if (resType != ResType.Res_Rmb)
        {
            return;
        }

        m_kInstrument.Refresh();
    }


    #region 时间刷新
    /// <summary>
    /// Called every second by the timer. The upgrade panel ticks only while the model's
    /// CurUpgradeId is non-zero.
    /// </summary>
    private void UpdateTimer()
    {
        if (m_kModel.CurUpgradeId == 0)
        {
            return;
        }
        m_kInstrument.OnUpdate();
    }
    #endregion

    #region 刷新界面
    private void OnReceiveUpdate(params object[] args)
    {
        UpdateTab();
    }
    /// <summary>
    /// args[0] is the message queue type; only the DefensiveWall queue triggers a refresh of the
    /// shown tab.
    /// </summary>
    private void OnReceiveVipFreeReachUpdate(params object[] args)
    {
        MSGQueueType msgQueueType = (MSGQueueType)args[0];
        if (msgQueueType == MSGQueueType.DefensiveWall)
        {
            UpdateTab();
        }
    }

    /// <summary>
    /// The garrison panel always handles the removal. The float message and data refresh happen
    /// only when Garrison or Team is the shown tab; on the upgrade tab nothing is shown.
    /// </summary>
    private void OnReceiveFriendRemoveGarray(params object[] args)
    {
        m_kGarrison.OnReceieveFreiendRemove();
        if (m_kModel.CurShowTab == CityDefenceTag.Garrison)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("CityDefence_FriendRemoveGarray"), 0.5f);
            m_kGarrison.UpdateData();
        }

        else if (m_kModel.CurShowTab == CityDefenceTag.Team)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("CityDefence_FriendRemoveGarray"), 0.5f);
            m_kTeam.UpdateData();
        }
    }


    #endregion

    #region PageTag按钮点击
    /// <summary>
    /// index is a tag position. It is translated through m_nTagType into a tab kind and stored in
    /// the shared model, so later event refreshes know which panel to rebuild.
    /// </summary>
    private void OnTagChange(int index, GameObject newObj, GameObject oldObj)
    {
        m_kModel.CurShowTab = m_nTagType[index];
        UpdateTab();
    }

    /// <summary>
    /// Refreshes exactly one panel for the model's current tab and hides the other two. For Upgrade
    /// the instrument panel rebuilds its list through UpdateList; the other two panels use
    /// UpdateData.
    /// </summary>
    private void UpdateTab()
    {

        if (m_kModel.CurShowTab == CityDefenceTag.CityDefenceUpgrade)
        {
            m_kInstrument.UpdateList();
            m_kGarrison.Hide();
            m_kTeam.Hide();
        }
        else if (m_kModel.CurShowTab == CityDefenceTag.Garrison)
        {
            m_kInstrument.Hide();
            m_kGarrison.UpdateData();
            m_kTeam.Hide();
        }
        else if (m_kModel.CurShowTab == CityDefenceTag.Team)
        {
            m_kInstrument.Hide();
            m_kGarrison.Hide();
            m_kTeam.UpdateData();
        }
    }

    /// <summary>
    /// Clicks through the tag manager at Garrison's position in the current order, rather than
    /// setting the model directly.
    /// </summary>
    public void ShowGarrisonTag()
    {
        m_PageTagManager.TagClick(m_nTagType.IndexOf(CityDefenceTag.Garrison));
    }

    // 点击队伍标签
    public void OnTabHelpDefence()
    {
        // The Team tab opens only when the formation manager holds at least one friend formation;
        // otherwise a tip is floated instead of clicking the tag.
        if (FormationManager.Instance.FriendFormationDic.Count > 0)
        {
            m_PageTagManager.TagClick(m_nTagType.IndexOf(CityDefenceTag.Team));
        }
        else
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("CityDefence_Tip8"), 0.5f);
        }
    }

    #endregion

    private void CloseView()
    {
        // Resets the remembered tab before closing, so the next opening starts on the upgrade tab
        // in either tab order.
        m_kModel.CurShowTab = CityDefenceTag.CityDefenceUpgrade;
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.CityDefenceView);
    }


}
