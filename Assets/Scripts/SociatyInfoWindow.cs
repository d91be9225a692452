/*
 * Runs a tabbed guild-information window that is parented inside a SociatySystemView and fills
 * each tab from SociatySystemModel data. Initialization picks the right-hand tabs from the
 * player's Position: five for ranks below Normal and three otherwise. It registers global events
 * whose handlers redraw the visible tab. Each tab's panel prefab is loaded from the pool on first
 * selection and stored in m_panelList. The matching InitPanelN callback then fills it, and
 * RefreshView re-runs that callback for the current tab. The territory tab has its own sub-tab
 * strip, which loads two more panels. The shared m_loadfinish flag blocks tab clicks while any
 * panel load is pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using YoukiaUnity;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaCore;


/// <summary>
/// Keeps one lazily loaded panel per right tab and one init callback per tab, both keyed by tab
/// index. The member, application and invitation tabs share nowDataList as the source their
/// scroll-list rows read from.
/// </summary>
public class SociatyInfoWindow : MonoSwitch
{
    /// <summary>
    /// Maps tab index to its loaded panel. InitRight pre-fills every tab key with null, so code can
    /// index m_panelList[0] and test for null before the prefab exists without a missing-key
    /// exception.
    /// </summary>
    private readonly Dictionary<int, Transform> m_panelList = new Dictionary<int, Transform>();
    /// <summary>
    /// False while a panel prefab load is in flight. Both tab-change handlers return at once while
    /// it is false, so a second click cannot change m_currentIndex before the load callback stores
    /// its panel under that index.
    /// </summary>
    private bool m_loadfinish = true;

    /// <summary>
    /// Tab index to the method that fills that tab's panel. RefreshView invokes the entry for
    /// m_currentIndex with m_currentPanel, so redrawing always goes through the same code as first
    /// display.
    /// </summary>
    public Dictionary<int, CallBack<Transform>> m_callBackList = new Dictionary<int, CallBack<Transform>>();

    AorWindowBase m_AorWindowBase;
    Transform m_parent;
    Transform m_currentPanel;
    /// <summary>
    /// 0 while the private notice is shown, 1 for the public one. setNoticeShow sets it, SetNotice
    /// sends it, and SociatyNoticeUpdate uses it to pick which model notice to display.
    /// </summary>
    int m_currentNoticeType;
    /// <summary>
    /// Starts at 0 unless Initialization switches to 2. OnChangeTagIndex keeps it equal to the
    /// selected right tab.
    /// </summary>
    int m_currentIndex;
    /// <summary>
    /// Right-tab labels, rebuilt by InitRight in step with the two icon-name lists that follow.
    /// </summary>
    List<string> nameList;
    List<string> m_unselectedIconNameList;
    List<string> m_selectedIconNameList;
    /// <summary>
    /// Sub-panels used by the earnings and building sub-tabs of the territory tab. Both load
    /// together on the first sub-tab click and stay alive afterwards.
    /// </summary>
    Transform m_panel6;
    Transform m_panel7;
    /// <summary>
    /// Selected position in mapCityShowTags. It is kept between InitPanel2 calls and passed to the
    /// sub-tab strip as its starting index, so a redraw stays on the same sub-tab.
    /// </summary>
    int m_TagCityIndex;

    /// <summary>
    /// Host view on the parent's parent. Initialization registers this window on it, and Quit asks
    /// it to close.
    /// </summary>
    public SociatySystemView m_SociatySystemView;

    #region Panel2城市
    /// <summary>
    /// Scroll list of the territory tab. OnChangeTagIndexCity looks it up again on each sub-tab
    /// click.
    /// </summary>
    MyScrollList m_CityMyScrollList;

    PageTagManager m_RightPageTagPref;

    #region Panel1
    /// <summary>
    /// Red dots of the private and public notice sub-tabs in Panel0, in sub-tab order. They are
    /// collected only once, and setNoticeShow toggles them by index.
    /// </summary>
    private readonly List<RedPointPref> m_kRedPoints_Basic = new List<RedPointPref>();
    #endregion
    #endregion

    #region PanelRight
    /// <summary>
    /// One red dot per right tab, in tab order. It is cleared before each tab-strip rebuild so
    /// RefreshRedPoint appends a set whose indexes match the new tabs.
    /// </summary>
    List<RedPointPref> m_kRedPoint = new List<RedPointPref>();
    #endregion
    PageTagManager m_LeftPageTagPref;
    AorButton m_btnNoticeBasic;
    RedPointPref m_kRedPoint_Normal;

    /// <summary>
    /// Handles link clicks inside the decoded notice text. The link goes to ChatModel, then this
    /// window closes.
    /// </summary>
    private void OnJumpClick(string link) {
        ChatModel.Instance.OnClickSpecFuntion(link);
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyInfoWindow, null);
    }

    /// <summary>
    /// Only forwards to the base class. All setup happens in Initialization.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();
    }

    /// <summary>
    /// The order matters. The sort options come first. The parent must come from the open arguments
    /// before anything is registered, and InitRight must build the label and icon lists before the
    /// tab strip is given them.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        // In cross-server mode the member sort offers no contribution option. The order of this
        // list is the order of the sort dropdown rows.
        if (CrossBattleModel.Inst.IsInServer)
        {
            m_SortTypeList.Add(SociatyMemberSort.EMemberSortType.Online);
            m_SortTypeList.Add(SociatyMemberSort.EMemberSortType.Level);
        }
        else
        { 
            m_SortTypeList.Add(SociatyMemberSort.EMemberSortType.Online);
            m_SortTypeList.Add(SociatyMemberSort.EMemberSortType.Level);
            m_SortTypeList.Add(SociatyMemberSort.EMemberSortType.Contribution);
        }

        m_AorWindowBase = transform.GetComponent<AorWindowBase>();
        // The opener passes the container Transform as the first start argument. The `as` cast
        // yields null for anything else, which the next check turns into closing the window.
        m_parent = m_AorWindowBase.StartArgs[0] as Transform;
        if (null == m_parent)
        {
            // Returning here skips every event registration, so a window closed this way leaves no
            // handlers behind.
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyInfoWindow);
            return;
        }
        transform.SetParent(m_parent);
        // The host view sits one level above the container, and it gets a back reference so it can
        // reach this window.
        m_SociatySystemView = m_parent.parent.GetComponent<SociatySystemView>();
        m_SociatySystemView.m_SociatyInfoWindow = this;

        // Labels for the two notice sub-tabs in Panel0. Position 0 is private and 1 is public,
        // matching the index tests in setNoticeShow.
        _nameList = new List<string>(2) { Lang.get("SociatyInfoWindow_1"), Lang.get("SociatyInfoWindow_2") };
        m_RightPageTagPref = transform.Find("RightPageTagPref").GetComponent<PageTagManager>();
        InitRight();
        m_RightPageTagPref.needInitCallBack = true;

        // If any of these four model checks on cities or map buildings is true, the window opens
        // on tab 2 (territory) instead of tab 0. Key 2 exists in both tab layouts built by
        // InitRight.
        if (SociatySystemModel.Inst.CheckHasDefenceCity() || SociatySystemModel.Inst.CheckHasAttackCity() || MapBuildingModel.Inst.CheckHasAttackBuilding() || MapBuildingModel.Inst.CheckHasDefenceBuilding())
        {
            m_currentIndex = 2;
        }

        // The red-dot list is emptied before the strip is built, so RefreshRedPoint's appended
        // dots line up with tab indexes from 0.
        m_kRedPoint.Clear();
        // The strip gets m_currentIndex as its starting tab. RefreshRedPoint runs after this call
        // because it reads the strip's tag objects.
        m_RightPageTagPref.InitData(nameList, m_unselectedIconNameList, m_selectedIconNameList, OnChangeTagIndex, null, new Vector2(0f, -100f), m_currentIndex);
        RefreshRedPoint();

        // The boolean arguments are passed as false throughout. RechargeSucceed shares the
        // member-update handler, and OnSociatyNameChange gets two handlers: one for this guild's
        // name label and one for the ally's name.
        YKApplication.Instance.GlobalEvent.AddEvent(eName.SociatyMemberUpdate, SociatyMemberUpdate, false, false);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.RechargeSucceed, SociatyMemberUpdate, false, false);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.SociatyExpUpdate, SociatyExpUpdate, false, false);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.SociatyDismiss, SociatyDismiss, false, false);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.SociatyApplyUpdate, SociatyApplyUpdate, false, false);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, SociatyContributionUpdate, false, false);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.SociatyAbandonCity, SociatyAbandonCity, false, false);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.SociatyMemberKickOut, SociatyMemberKickOut, false, false);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.SociatyGetPositionAward, SociatyGetPositionAward, false, false);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.SociatyNoticeUpdate, SociatyNoticeUpdate, false, false);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.OnSociatyNameChange, OnSocNameChange, false, false);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.SociatyAllyAgree, OnSociatyAllyAgree, false, false);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.SociatyAllyRelieve, OnSociatyAllyAgree, false, false);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.OnSociatyNameChange, OnSociatyNameChange, false, false);

        // Zero offsets make the window's edges sit exactly on its anchor rectangle inside the new
        // parent.
        RectTransform rt = transform as RectTransform;
        rt.offsetMin = Vector2.zero;
        rt.offsetMax = Vector2.zero;
    }
    /// <summary>
    /// Redraws only when the info tab is visible and already loaded. Key 0 exists in both layouts,
    /// so the lookup itself cannot miss.
    /// </summary>
    private void SociatyContributionUpdate(params object[] _Args) {
        if (m_currentIndex.Equals(0) && null != m_panelList[0])
        {
            InitPanel0(m_panelList[0]);
        }
    }

    /// <summary>
    /// Abandoning a city redraws whichever tab is visible.
    /// </summary>
    private void SociatyAbandonCity(params object[] args)
    {
        RefreshView();
    }

    /// <summary>
    /// A bool first argument means the player's position changed. It is handed to RefreshView: true
    /// rebuilds the whole tab strip, false redraws the current tab whatever it is. Without an
    /// argument, only the info and member tabs redraw. Losing the guild closes the window and shows
    /// a message.
    /// </summary>
    private void SociatyMemberUpdate(params object[] args)
    {
        if (SociatySystemModel.Inst.HasSociaty())
        {
            if (args != null && args.Length > 0 && args[0] is bool)
            {
                this.RefreshView((bool)args[0]);
            }
            else
            {
                if (m_currentIndex.Equals(0) || m_currentIndex.Equals(1))
                {
                    RefreshView();
                }
            }
        }
        else
        {
            Quit();
            PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInfoWindow_3"));
        }
    }
    /// <summary>
    /// Experience changes only matter to the info tab, which shows the level bar.
    /// </summary>
    private void SociatyExpUpdate(params object[] args)
    {
        if (m_currentIndex.Equals(0))
        {
            RefreshView();
        }
    }

    /// <summary>
    /// A dismissed guild closes the whole host view.
    /// </summary>
    private void SociatyDismiss(params object[] args)
    {
        Quit();
    }

    /// <summary>
    /// New applications redraw only while the application tab (index 3) is visible.
    /// </summary>
    private void SociatyApplyUpdate(params object[] args)
    {
        if (m_currentIndex.Equals(3))
        {
            RefreshView();
        }
    }

    /// <summary>
    /// Rebuilds the tab tables for the player's current position. Loaded panels are destroyed, the
    /// panel and callback tables are emptied, and the label and icon lists are rebuilt, so the next
    /// tab selection loads fresh prefabs.
    /// </summary>
    private void InitRight()
    {
        // The values are copied to an array first, then each live panel is destroyed with
        // DestroyImmediate. The objects are gone before a replacement prefab for the same index
        // can be parented this frame.
        int finishCount = m_panelList.Count;
        if (finishCount > 0)
        {
            Transform[] trans = new Transform[finishCount];
            m_panelList.Values.CopyTo(trans, 0);
            for (int z = 0; z < finishCount; z++)
            {
                if (null != trans[z])
                {
                    DestroyImmediate(trans[z].gameObject);
                }
            }
        }
        m_panelList.Clear();
        m_callBackList.Clear();
        // nameList is dropped entirely, while the two icon lists are only cleared. Both branches
        // below assign new lists to all three anyway.
        if (nameList != null)
        {
            nameList.Clear();
            nameList = null;
        }
        if (m_unselectedIconNameList != null)
        {
            m_unselectedIconNameList.Clear();
        }
        if (m_selectedIconNameList != null)
        {
            m_selectedIconNameList.Clear();
        }
        // Positions that compare lower than Normal get five tabs: info, members, territory,
        // applications and invitations. Everyone else gets the first three. The panel keys,
        // callbacks, labels and icon names are built with the same length and order.
        if (SociatySystemModel.Inst.MySelf.Position < SociatyPositionType.Normal)
        {
            for (var i = 0; i < 5; i++)
            {
                m_panelList.Add(i, null);
            }
            m_callBackList.Add(0, InitPanel0);
            m_callBackList.Add(1, InitPanel1);
            m_callBackList.Add(2, InitPanel2);
            m_callBackList.Add(3, InitPanel3);
            m_callBackList.Add(4, InitPanel4);

            nameList = new List<string>(5) { Lang.get("Guild_name9"), Lang.get("Guild_name10"), Lang.get("Guild_name11"), Lang.get("Guild_name12"), Lang.get("Guild_name13") };
            // Cross-server mode removes the application and invitation labels by value. Only
            // nameList is trimmed here, and the panel, callback and icon tables keep their
            // entries.
            if (CrossBattleModel.Inst.IsInServer)
            {
                nameList.Remove(Lang.get("Guild_name12"));
                nameList.Remove(Lang.get("Guild_name13"));
            }

            m_unselectedIconNameList = new List<string>(5) { "UnInformation", "UnMember", "UnCity", "UnApplyFor", "UnInvite" };
            m_selectedIconNameList = new List<string>(5) { "Information", "Member", "City", "ApplyFor", "Invite" };
        }
        else
        {
            m_panelList.Add(0, null);
            m_panelList.Add(1, null);
            m_panelList.Add(2, null);

            m_callBackList.Add(0, InitPanel0);
            m_callBackList.Add(1, InitPanel1);
            m_callBackList.Add(2, InitPanel2);

            nameList = new List<string>(3) { Lang.get("Guild_name9"), Lang.get("Guild_name10"), Lang.get("Guild_name11") };
            m_unselectedIconNameList = new List<string>(3) { "UnInformation", "UnMember", "UnCity" };
            m_selectedIconNameList = new List<string>(3) { "Information", "Member", "City" };
        }
    }
    /// <summary>
    /// Finds the red dot under each tag's "UnSelect" child and binds a red-point type by tab
    /// position. Tab 0's dot is bound and then hidden. Tab 4's dot is added without binding, so
    /// list indexes still equal tab indexes for the show/hide loop in OnTagIndexPartFunction.
    /// </summary>
    private void RefreshRedPoint()
    {
        var tags = m_RightPageTagPref.GetTagObjects();
        for (int i = 0; i < tags.Count; i++)
        {
            var redPoint = GameUtils.GetChild<RedPointPref>(tags[i], "UnSelect/RedPointPref");
            if (i == 0)
            {
                redPoint.Init(RedPointType.Union_Basic);
                redPoint.Hide();
            }
            else if (i == 1)
            {
                redPoint.Init(RedPointType.Union_HeaderOffline);
            }
            else if (i == 2)
            {
                redPoint.Init(RedPointType.Union_City);
            }
            else if (i == 3)
            {
                redPoint.Init(RedPointType.Union_UntreatedApply);
            }
            m_kRedPoint.Add(redPoint);
        }
    }
    /// <summary>
    /// 刷新界面
    /// </summary>
    public void RefreshView(bool positionChanged = false)
    {
        if (positionChanged)//重画右边菜单
        {
            m_kRedPoint.Clear();
            InitRight();
            m_RightPageTagPref.InitData(nameList, m_unselectedIconNameList, m_selectedIconNameList, OnChangeTagIndex, null, new Vector2(0, -100), 0);
            RefreshRedPoint();
            return;
        }
        m_callBackList[m_currentIndex].Invoke(m_currentPanel);
    }

    /// <summary>
    /// Wires the shared bottom buttons of the info and member panels. The null guard covers
    /// SociatyGetPositionAward, which passes m_panelList[0] even before the info tab has loaded.
    /// </summary>
    private void InitBtnRoot(Transform panel)
    {
        if (null == panel)
        {
            return;
        }
        var btnWriteMail = panel.Find("BtnRoot/BtnWriteMail").GetComponent<AorButton>();
        // Positions at or above Vice_President in rank (comparing no higher than it) get the
        // group-mail button. Listeners are removed before adding, so repeated panel inits do not
        // stack open calls.
        if (SociatySystemModel.Inst.MySelf.Position <= SociatyPositionType.Vice_President)
        {
            ///帮主和副帮主显示群发邮件按钮
            btnWriteMail.onClick.RemoveAllListeners();
            btnWriteMail.onClick.AddListener(() =>
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.WriteMailWindow, 1);
            });
        }
        else
        {
            btnWriteMail.gameObject.SetActive(false);
        }

        var btnExit = panel.Find("BtnRoot/BtnExit").GetComponent<AorButton>();
        btnExit.onClick.RemoveAllListeners();
        // Leaving is refused outright when IsCanSociaty is true. Otherwise, a Position above 0
        // always gets a confirmation. The text depends on the open-server three-day flag.
        btnExit.onClick.AddListener(() =>
        {
            if (CrossBattleModel.Inst.IsCanSociaty())
            { return; }

            bool open_three_day = SociatySystemModel.Inst.MySociatyData.OpenServerThreeDay;
            if (SociatySystemModel.Inst.MySelf.Position > 0)
            {
                PopViewManager.Instance.ShowPopView(open_three_day ? Lang.get("SociatyInfoWindow_4_0") : Lang.get("SociatyInfoWindow_4"), "", "", "", args =>
                {
                    // Local state changes only after the server confirms: the model's Quit(true)
                    // first, then this window's host closes.
                    GameNetBase.getNet<SociatySystemNet>().Quit(() =>
                    {
                        SociatySystemModel.Inst.MySociatyData.Quit(true);
                        Quit();
                    });
                });
            }
            else
            {
                // At Position 0, leaving is allowed only when the member list holds at most one
                // entry. With two or more, only a float message is shown.
                if (SociatySystemModel.Inst.MySociatyData.MemberList.Count > 1)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInfoWindow_5"));
                }
                else
                {
                    PopViewManager.Instance.ShowPopView(open_three_day ? Lang.get("SociatyInfoWindow_4_0") : Lang.get("SociatyInfoWindow_4"), "", "", "", args =>
                    {
                        GameNetBase.getNet<SociatySystemNet>().Quit(() =>
                        {
                            SociatySystemModel.Inst.MySociatyData.Quit(true);
                            Quit();
                        });
                    });
                }
            }
        });
        // 公会福利
        if (!CrossBattleModel.Inst.IsInServer)
        {
            var btnSociatySupport = panel.Find("BtnLeftRoot/BtnSociatySupport");
            if (null != btnSociatySupport)
            {
                AorButton btnSupport = btnSociatySupport.GetComponent<AorButton>();
                GameUtils.JustAddOneButtonEvent(btnSupport, () =>
                {
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatySupportWindow);
                });
            }
            var btnContribution = panel.Find("BtnLeftRoot/BtnContribution");
            if (null != btnContribution)
            {
                AorButton btnRankAward = btnContribution.GetComponent<AorButton>();
                GameUtils.JustAddOneButtonEvent(btnRankAward, () =>
                {
                    // The contribution window opens only after the server call for all donate
                    // counts returns, so it opens with that reply already received.
                    GameNetBase.getNet<SociatySystemNet>().GetSocDonateAllTimes(arr => {
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyContributeWindow, SociatySystemModel.Inst.MySociatyData);
                    }
                    );
                });
            }

            /// 职位奖励按钮
            var btnPositionAward = panel.Find("BtnGetAward");
            if (null != btnPositionAward)
            {
                AorButton btnAward = btnPositionAward.GetComponent<AorButton>();
                // A count of 0 means the award has not been taken, and the button opens the award
                // window. Any other count grays the button and leaves it non-interactive.
                if (SociatySystemModel.Inst.MySociatyData.GetPositionAwardCount == 0)
                {
                    GameUtils.JustAddOneButtonEvent(btnAward, () =>
                    {
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyPositionAwardWindow);
                    });
                }
                else
                {
                    btnAward.SetGrayWithInteractable(true);
                }
            }
        }
    }

    /// 基本信息界面
    private void InitPanel0(Transform panel)
    {
        InitBtnRoot(panel);
        if (CrossBattleModel.Inst.IsInServer)
        {
            panel.Find("BtnGetAward").gameObject.SetActive(false);
            panel.Find("BtnLeftRoot").gameObject.SetActive(false);
        }

        SociatyData.SetFlag(panel.Find("infoRoot/iconRoot"), SociatySystemModel.Inst.MySociatyData.Icon);

        var label = panel.Find("infoRoot/SociatyNameBg/SociatyName").GetComponent<Text>();
        label.text = SociatySystemModel.Inst.MySociatyData.Name;
        var presidentNameLabel = panel.Find("infoRoot/PresidentName/Text").GetComponent<Text>();
        presidentNameLabel.text = SociatySystemModel.Inst.MySociatyData.masterName;
        var rankLabel = panel.Find("infoRoot/SociatyRank/Text").GetComponent<Text>();
        var rank = SociatySystemModel.Inst.MySociatyData.Rank;
        // A rank of 0 shows a localized text instead of the number. Any other rank prints as is,
        // for example 7 becomes "7".
        rankLabel.text = rank == 0 ? Lang.get("SociatyInfoWindow_6") : ("" + rank);
        var cityCountLabel = panel.Find("infoRoot/SociatyCityCount/Text").GetComponent<Text>();
        cityCountLabel.text = "" + SociatySystemModel.Inst.MySociatyData.cityCount;
        var memberCountLabel = panel.Find("infoRoot/SociatyMemberCount/Text").GetComponent<Text>();
        // Shown as current over maximum, for example memberCount 18 and MaxMemberCount 30 give
        // "18/30".
        memberCountLabel.text = SociatySystemModel.Inst.MySociatyData.memberCount + "/" + SociatySystemModel.Inst.MySociatyData.MaxMemberCount;
        var levelLabel = panel.Find("infoRoot/SociatyLevel/Text").GetComponent<Text>();
        levelLabel.text = "" + SociatySystemModel.Inst.MySociatyData.Level;
        var additionLabel = panel.Find("additionRoot/Text").GetComponent<Text>();

        // The bonus text comes from AddAttrModel for the model's list of owned city ids.
        additionLabel.text = AddAttrModel.Instance.GetSociatyAddAttrByTownSidList(SociatySystemModel.Inst.CityIdList);
        BriefTextPicHandler.ShowLabel(additionLabel, 1);
        var btnInfo = panel.Find("infoRoot/infoBtn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(btnInfo, () =>
        {
            var arr = ConfigManager.Instance.GetConfigDic<SociatySystemInfoHelpConfig>();
            var ss = new List<string>();
            for (var i = 0; i < arr.Length; i++)
            {
                ss.Add(arr[i].info);
            }
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyInfoHelpWindow, ss);
        });

        AorButton btnChangeName = panel.Find("infoRoot/Btn_ChangeName").GetComponent<AorButton>();
        // Only the President of an existing guild sees the rename button. OnBtnChangeNameClick
        // checks the same conditions again when clicked.
        btnChangeName.gameObject.SetActive(SociatySystemModel.Inst.HasSociaty() && SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President);
        GameUtils.JustAddOneButtonEvent(btnChangeName, OnBtnChangeNameClick);

        ///-----------公会入口---------------
        this._Slider = panel.transform.Find("infoRoot/Sld_Exp").GetComponent<Slider>();
        this._EXp = panel.transform.Find("infoRoot/Sld_Exp/Exp").GetComponent<Text>();

        // At maximum level the label shows a fixed text. Below it, the label shows "current/next",
        // for example "150/600".
        if (SociatySystemModel.Inst.MySociatyData.IsMaxLevel)
        {
            this._EXp.text = Lang.get("LevelDetailWindow_9");
        }
        else
        {
            this._EXp.text = SociatySystemModel.Inst.MySociatyData.CurrentLvExp + "/" + SociatySystemModel.Inst.MySociatyData.NextExp;
        }
        // Float division gives the bar fill. With CurrentLvExp 150 and NextExp 600 the slider
        // value is 0.25.
        this._Slider.value = (float)SociatySystemModel.Inst.MySociatyData.CurrentLvExp / (float)SociatySystemModel.Inst.MySociatyData.NextExp;
        ///-----------公会入口---------------

        var btnEditIcon = panel.Find("infoRoot/BtnChangeFlag").GetComponent<AorButton>();
        btnEditIcon.gameObject.SetActive(false);
        // The notice area has two faces. The InputField holds the raw notice text for editing, and
        // the AorTextIncSprites child shows the decoded version with clickable links. The panel
        // starts in display mode, with the field disabled and its text hidden.
        var _InputField = panel.Find("InputField").GetComponent<InputField>();
        var _textInc = panel.Find("InputField/TextShow").GetComponent<AorTextIncSprites>();
        var _inputText = panel.Find("InputField/Text").GetComponent<Text>();
        _textInc.text = GameUtils.DecodeLocationText(SociatySystemModel.Inst.MySociatyData.privateNotice);
        _InputField.text = SociatySystemModel.Inst.MySociatyData.privateNotice;
        _InputField.enabled = false;
        _inputText.gameObject.SetActive(false);
        _textInc.gameObject.SetActive(true);
        _textInc.onHrefClick.RemoveAllListeners();
        _textInc.onHrefClick.AddListener(this.OnJumpClick);
        /// 红点
        this.m_kRedPoint_Normal = panel.Find("RightPageTagPref/Pref/RedPointPref").GetComponent<RedPointPref>();
        this.m_kRedPoint_Normal.Init(RedPointType.Union_Notice_Private);
        this.m_btnNoticeBasic = panel.Find("RightPageTagPref/Pref/UnSelect").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(this.m_btnNoticeBasic, () =>
        {
            SociatySystemModel.Inst.SetSociatyNoticeWatchTime_Private(TimeKit.GetNowUnixTime());
        });

        var btnWriteNotice = panel.Find("BtnWriteNotice").GetComponent<AorButton>();
        var _BtnSendNotice = panel.Find("BtnSendNotice").GetComponent<AorButton>();
        // Switches to edit mode: enables and focuses the field, swaps the visible text and shows
        // the send button. The send button stays hidden until this is pressed.
        GameUtils.JustAddOneButtonEvent(btnWriteNotice, () =>
        {
            _InputField.enabled = true;
            _InputField.Select();
            _inputText.gameObject.SetActive(true);
            _textInc.gameObject.SetActive(false);
            _BtnSendNotice.gameObject.SetActive(true);
        });
        _BtnSendNotice.gameObject.SetActive(false);

        // Called by the notice sub-tab strip with the chosen index. It loads that notice into both
        // faces, records which notice is being edited, stamps its watch time, then hides the
        // chosen tag's red dot and shows every other one.
        System.Action<int, GameObject, GameObject> setNoticeShow = (index, go1, go2) =>
        {
            // 私有
            if (index.Equals(0))
            {
                _InputField.text = SociatySystemModel.Inst.MySociatyData.privateNotice;
                _textInc.text = GameUtils.DecodeLocationText(SociatySystemModel.Inst.MySociatyData.privateNotice);
                m_currentNoticeType = 0;
                SociatySystemModel.Inst.SetSociatyNoticeWatchTime_Private(TimeKit.GetNowUnixTime());
            }
            else if (index.Equals(1))
            {
                _InputField.text = SociatySystemModel.Inst.MySociatyData.publicNotice;
                _textInc.text = GameUtils.DecodeLocationText(SociatySystemModel.Inst.MySociatyData.publicNotice);
                m_currentNoticeType = 1;
                SociatySystemModel.Inst.SetSociatyNoticeWatchTime_Public(TimeKit.GetNowUnixTime());
            }
            for (int i = 0; i < m_kRedPoints_Basic.Count; i++)
            {
                if (i == index) m_kRedPoints_Basic[i].Hide();
                else m_kRedPoints_Basic[i].Show();
            }
        };

        var recruitBtn = panel.Find("infoRoot/recruitBtn").GetComponent<AorButton>();
        // Listeners are cleared before the rank check so repeated inits never stack send handlers.
        // Members below officer rank end up with no send handler at all.
        _BtnSendNotice.onClick.RemoveAllListeners();
        // Ranks below Normal can recruit, edit the flag (outside cross-server) and edit notices.
        if (SociatySystemModel.Inst.MySelf.Position < SociatyPositionType.Normal)
        {
            ///公会信息权限
            recruitBtn.gameObject.SetActive(true);
            // Recruiting is refused with a message in cross-server mode, even though the button is
            // shown there.
            GameUtils.JustAddOneButtonEvent(recruitBtn, () => {
                if (CrossBattleModel.Inst.IsInServer)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Tips_CrossBattleSociaty"));
                    return;
                }
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyRecruitWindow);
            });
            if (!CrossBattleModel.Inst.IsInServer)
            {
                btnEditIcon.gameObject.SetActive(true);
            }
            btnWriteNotice.gameObject.SetActive(true);
            _InputField.text = SociatySystemModel.Inst.MySociatyData.privateNotice;
            _textInc.text = GameUtils.DecodeLocationText(SociatySystemModel.Inst.MySociatyData.privateNotice);

            // The notice sub-tab strip is looked up by path under this window, inside the loaded
            // Panel0. It always starts on index 0, the private notice.
            m_LeftPageTagPref = transform.Find("Panel0/RightPageTagPref").GetComponent<PageTagManager>();
            m_LeftPageTagPref.InitData(_nameList, setNoticeShow, null, new Vector2(0f, -70f), 0);
            var pageTagObjects = m_LeftPageTagPref.GetTagObjects();
            // Red dots and the extra private-tag listener are collected only the first time. Later
            // redraws reuse m_kRedPoints_Basic, so the Select listener is not added again.
            if (m_kRedPoints_Basic.Count <= 0)
            {
                for (int i = 0; i < pageTagObjects.Count; i++)
                {
                    var redPoint = GameUtils.GetChild<RedPointPref>(pageTagObjects[i], "RedPointPref");
                    m_kRedPoints_Basic.Add(redPoint);

                    if (i == 0) redPoint.Init(RedPointType.Union_Notice_Private);
                    else if (i == 1) redPoint.Init(RedPointType.Union_Notice_Public);
                    if (i == 0) {
                        var btn = GameUtils.GetChild<AorButton>(pageTagObjects[i], "Select");
                        btn.onClick.AddListener(() => {
                            SociatySystemModel.Inst.SetSociatyNoticeWatchTime_Private(TimeKit.GetNowUnixTime());
                        });
                    }
                }
            }

            // The flag editor gets a callback that redraws this panel's flag from the model once
            // the new icon is set.
            GameUtils.JustAddOneButtonEvent(btnEditIcon, () =>
            {
                CallBack callBackAction = () =>
                {
                    SociatyData.SetFlag(panel.Find("infoRoot/iconRoot"), SociatySystemModel.Inst.MySociatyData.Icon);
                };
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyEditFlagWindow, callBackAction);
            });
            // Sends only while in edit mode. The text is checked in order: UTF-8 byte length, then
            // trimming, then deny words. It reaches the server only if every step passes.
            _BtnSendNotice.onClick.AddListener(() =>
            {
                if (_InputField.enabled)
                {
                    var bytes = System.Text.UTF8Encoding.UTF8.GetBytes(_InputField.text);
                    // The limit counts UTF-8 bytes, not characters. 100 three-byte characters give
                    // 300 bytes and pass, 101 give 303 and are rejected. The check runs before
                    // FilterSpace, so it measures the untrimmed text.
                    if (bytes.Length > 300)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("WriteMailWindow_5"));
                        return;
                    }
                    // 替换换行和前后空格
                    _InputField.text = GameUtils.FilterSpace(_InputField.text);
                    if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(_InputField.text))
                    {
                        // 屏蔽敏感词文字
                        var specWord = DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(_InputField.text);
                        // The masked text replaces the input and nothing is sent. The user must
                        // press send again to submit the masked version.
                        _InputField.text = specWord.Key;
                        PopViewManager.Instance.ShowPopView(Lang.get("Tips_HasDenyWord_SpecWord", specWord.Value));
                        return;
                    }

                    // The model is updated only in the server callback. The matching notice text,
                    // change time and watch time are set together, then the panel returns to
                    // display mode.
                    GameNetBase.getNet<SociatySystemNet>().SetNotice(m_currentNoticeType, _InputField.text, () =>
                    {
                        if (m_currentNoticeType.Equals(0))
                        {
                            SociatySystemModel.Inst.MySociatyData.privateNotice = _InputField.text;
                            _textInc.text = GameUtils.DecodeLocationText(SociatySystemModel.Inst.MySociatyData.privateNotice);
                            SociatySystemModel.Inst.SetSociatyNoticeChangeTime_Private(TimeKit.GetNowUnixTime());
                            SociatySystemModel.Inst.SetSociatyNoticeWatchTime_Private(TimeKit.GetNowUnixTime());
                        }
                        else if (m_currentNoticeType.Equals(1))
                        {
                            SociatySystemModel.Inst.MySociatyData.publicNotice = _InputField.text;
                            _textInc.text = GameUtils.DecodeLocationText(SociatySystemModel.Inst.MySociatyData.publicNotice);
                            SociatySystemModel.Inst.SetSociatyNoticeChangeTime_Public(TimeKit.GetNowUnixTime());
                            SociatySystemModel.Inst.SetSociatyNoticeWatchTime_Public(TimeKit.GetNowUnixTime());
                        }
                        _InputField.enabled = false;
                        _inputText.gameObject.SetActive(false);
                        _textInc.gameObject.SetActive(true);
                        _BtnSendNotice.gameObject.SetActive(false);
                        PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInfoWindow_7"));
                    });
                }
            });
        }
        else
        {
            recruitBtn.gameObject.SetActive(false);
            btnWriteNotice.gameObject.SetActive(false);
            _InputField.enabled = false;
            _inputText.gameObject.SetActive(false);
            _textInc.gameObject.SetActive(true);
            _BtnSendNotice.gameObject.SetActive(false);
        }
        // Always runs last, so the ally block matches the model on every redraw of this tab.
        InitSociatyAlly(panel);
    }

    /// <summary>
    /// 公会盟友
    /// </summary>
    private void InitSociatyAlly(Transform panel)
    {
        m_AllyTxt = panel.Find("Ally").GetComponent<AorText>();
        m_NoAllyTxt = panel.Find("NoAlly").GetComponent<AorText>();
        m_AllyIconObj = panel.Find("AllyBg/back").gameObject;
        m_AllySociatyNameTxt = panel.Find("AllySociatyName").GetComponent<AorText>();
        m_ManageMentBtn = panel.Find("BtnManagement").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(m_ManageMentBtn, SociatyAllyManageMentBtn);
        m_AllyInfoBtn = panel.Find("AllyinfoBtn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(m_AllyInfoBtn, SociatyAllyHelpInfo);
        if (SociatyAllyModel.Instance.AllyState == SociatyAllyModel.EAllyState.Have)
        {//结盟
            m_AllyIconObj.SetActive(true);
            SociatyData.SetFlag(m_AllyIconObj.transform.Find("iconRoot"), SociatyAllyModel.Instance.AllyData.Icon);
            m_NoAllyTxt.gameObject.SetActive(false);
            m_AllyTxt.gameObject.SetActive(true);
            m_AllySociatyNameTxt.text = SociatyAllyModel.Instance.AllyData.Name;
            if (SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President)
            {
                m_ManageMentBtn.gameObject.SetActive(true);
                m_kRedPoint_1 = GameUtils.GetChild<RedPointPref>(m_ManageMentBtn.gameObject, "RedPointPref");
                m_kRedPoint_1.InitSociatyAllyManage();
            }
            else
            {
                m_ManageMentBtn.gameObject.SetActive(false);
            }
        }
        else
        {//没结盟
            m_AllyIconObj.SetActive(false);
            m_NoAllyTxt.gameObject.SetActive(true);
            m_AllyTxt.gameObject.SetActive(false);
            m_AllySociatyNameTxt.text = "";
            if (SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President)
            {
                m_ManageMentBtn.gameObject.SetActive(true);
                m_kRedPoint_1 = GameUtils.GetChild<RedPointPref>(m_ManageMentBtn.gameObject, "RedPointPref");
                m_kRedPoint_1.InitSociatyAllyManage();
            }
            else
            {
                m_ManageMentBtn.gameObject.SetActive(false);
            }
        }
        if (CrossBattleModel.Inst.IsInServer)
        {
            m_AllyTxt.gameObject.SetActive(false);
            m_NoAllyTxt.gameObject.SetActive(false);
            m_ManageMentBtn.gameObject.SetActive(false);
            m_AllyInfoBtn.gameObject.SetActive(false);
            panel.Find("AllyBg").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The looked-at flag is saved before the red dot is recomputed, so the dot can reflect the
    /// visit before the ally window opens.
    /// </summary>
    private void SociatyAllyManageMentBtn()
    {
        if (!PlayerPrefsManager.Instance.GetSociatyAllyHasLooked())
        {
            PlayerPrefsManager.Instance.SetSociatyAllyHasLooked();
        }
        if (m_kRedPoint_1 != null)
        {
            m_kRedPoint_1.InitSociatyAllyManage();
        }
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyAlly);
    }

    private void SociatyAllyHelpInfo()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyAllyHelpInfo);
    }

    /// <summary>
    /// The guild name label exists only once the info tab has loaded. Otherwise there is nothing to
    /// update.
    /// </summary>
    private void OnSocNameChange(params object[] args)
    {
        if (m_panelList == null || m_panelList.Count == 0 || m_panelList[0] == null)
            return;
        var label = m_panelList[0].Find("infoRoot/SociatyNameBg/SociatyName").GetComponent<Text>();
        label.text = SociatySystemModel.Inst.MySociatyData.Name;
    }

    /// <summary>
    /// 公会联盟回调刷新
    /// </summary>
    private void OnSociatyAllyAgree(params object[] args)
    {
        if (null == m_panelList[0])
            return;
        InitSociatyAlly(m_panelList[0]);
    }
    /// <summary>
    /// Expects the renamed guild's uid at args[0] and the new name at args[1]. The ally's cached
    /// name changes only when it is the current ally.
    /// </summary>
    private void OnSociatyNameChange(params object[] args) {
        string uid = args[0] as string;
        string newName = args[1] as string;
        if(SociatyAllyModel.Instance.AllyState == SociatyAllyModel.EAllyState.Have
            && SociatyAllyModel.Instance.AllyData.Uid == uid)
        {
            SociatyAllyModel.Instance.AllyData.Name = newName;
            if (null != m_panelList[0])
                InitSociatyAlly(m_panelList[0]);
        }
    }
    /// <summary>
    /// 更改公会名称按钮
    /// </summary>
    private void OnBtnChangeNameClick()
    {
        if (!SociatySystemModel.Inst.HasSociaty() || SociatySystemModel.Inst.MySelf.Position != SociatyPositionType.President)
        {
            PopViewManager.Instance.ShowFloatView("Receive_error_corps_position_limit");
            return;
        }
        ItemConfig changeNameItemConfig = BagManager.GetItemConfigByChildType(ItemChildType.change_sociaty_name);
        var haveCardCount = BagManager.Inst.CheckItemCountEnough(changeNameItemConfig.id, 1);
        if (!haveCardCount)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("ChangeNickName_Tip10", changeNameItemConfig.name));
            return;
        }
        var confirmText = Lang.get("ChangeNickName_Tip9");
        CallBack<string> action = newName =>
        {
            // While CrossBattleModel.canJoin is true, the rename is refused with a message and no
            // server call is made.
            if (CrossBattleModel.Inst.canJoin)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("ChangeNickName_Tip11"));
            }
            else
            {
                var ensureMsg = Lang.get("ChangeNickName_EnsureCardChangeName");
                // The item is removed locally only after the server accepts the new name. Then the
                // rename window closes.
                GameNetBase.getNet<SociatySystemNet>().ChangeSociatyName(newName, () =>
                {
                    BagManager.Inst.RemoveItemData(changeNameItemConfig.id, 1, true);
                    PopViewManager.Instance.ShowFloatView(Lang.get("ChangeNickName_Tip6"));
                    ShowWindowManager.Instance.CloseUI(Def.eWindowType.ChangeNickNameWindow);
                });
            }
        };
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.ChangeNickNameWindow, confirmText, changeNameItemConfig, -1, 0, action);
    }

    /// <summary>
    /// Kinds of content a territory sub-tab can show. InitPanel2 decides which kinds appear and in
    /// what order.
    /// </summary>
    private enum CityTypeTag
    {
        defence = 0,
        attack = 1,
        occupy = 2,
        earnings = 3,
        building = 4,
    }

    /// <summary>
    /// Parallel to m_CityNameList: entry i is the kind of sub-tab i. It is used to look up tags and
    /// red-dot positions by sub-tab index.
    /// </summary>
    List<CityTypeTag> mapCityShowTags;
    MyScrollList m_SelectScrollList;
    GameObject m_lineObj;

    /// <summary>
    /// Sort options offered in the dropdown. The option currently in use is held in mSelectSortType
    /// and is swapped out of this list when another is chosen.
    /// </summary>
    List<SociatyMemberSort.EMemberSortType> m_SortTypeList = new List<SociatyMemberSort.EMemberSortType>();
    Slider _Slider;
    Text _EXp;
    AorText m_AllyTxt;
    AorText m_NoAllyTxt;
    AorText m_AllySociatyNameTxt;
    GameObject m_AllyIconObj;
    AorButton m_ManageMentBtn;
    AorButton m_AllyInfoBtn;
    RedPointPref m_kRedPoint_1;
    Image mSortBackImg;
    Image mSelectDropDownImg;
    AorText mSelectNameTxt;
    AorButton mSelectSortBtn;
    SociatyMemberSort.EMemberSortType mSelectSortType;
    MyScrollList m_menberMyScrollList;
    List<SociatyMemberData> nowDataList;
    /// <summary>
    /// Prefab used for each row of the sort dropdown.
    /// </summary>
    string SelectItemPath = "TSUprefabs/Common/Items/SelectItem";
    /// <summary>
    /// 公会成员
    /// </summary>
    /// <param name="panel"></param>
    private void InitPanel1(Transform panel)
    {
        if (CrossBattleModel.Inst.IsInServer)
        {
            panel.Find("root/contribution").gameObject.SetActive(false);
        }
        var btnInfo = panel.Find("root/infoBtn").GetComponent<AorButton>();
        mSortBackImg = panel.Find("BtnRoot/ItemPanelRoot/back").GetComponent<Image>();
        mSelectDropDownImg = panel.Find("BtnRoot/ItemPanelRoot/SelectDropDown").GetComponent<Image>();
        mSelectNameTxt = panel.Find("BtnRoot/ItemPanelRoot/TypeSort/Text").GetComponent<AorText>();
        mSelectSortBtn = panel.Find("BtnRoot/ItemPanelRoot/TypeSort").GetComponent<AorButton>();
        m_SelectScrollList = panel.Find("BtnRoot/ItemPanelRoot/DisplayPanel").GetComponent<MyScrollList>();
        m_lineObj = panel.Find("BtnRoot/ItemPanelRoot/line").gameObject;
        GameUtils.JustAddOneButtonEvent(mSelectSortBtn, OnSelectSortBtn);
      
        if (CrossBattleModel.Inst.IsInServer)
        {
            // Cross-server mode offers two sort options, so the dropdown background is resized to
            // 133 units and it and the list are moved to fit the shorter list.
            panel.Find("BtnRoot/ItemPanelRoot/back").GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 133);
            panel.Find("BtnRoot/ItemPanelRoot/back").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-0.3f, 134.4f, 0);
            m_SelectScrollList.transform.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(1.8f,73.0f,0);
        }

        GameUtils.JustAddOneButtonEvent(btnInfo, () =>
        {
            var arr = ConfigManager.Instance.GetConfigDic<SociatySystemMemberHelpConfig>();
            var ss = new List<string>();
            for (var i = 0; i < arr.Length; i++)
            {
                ss.Add(arr[i].info);
            }
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyInfoHelpWindow, ss);
        });
        GridLayoutGroup _GridLayoutGroup = this.transform.Find("Panel1/ScrollList/Panel").GetComponent<GridLayoutGroup>();
        //获得成员信息
        GameUtils.ClearChildrenImmediate(_GridLayoutGroup.transform);
        GameNetBase.getNet<SociatySystemNet>().DelayGetMember(() =>
        {
             //排序

            Select(mSelectSortType);
            nowDataList = SociatySystemModel.Inst.MySociatyData.MemberList;

            AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/SociatySystemView/Item/SociatyMemberItem", (_prefab) =>
            {
                for (int z = 0; z < nowDataList.Count; z++)
                {
                    var _obj = GameUtils.addChild(_prefab, _GridLayoutGroup.transform);
                    var item = _obj.GetComponent<SociatyMemberItem>();
                    if (null == item)
                    {
                        item = _obj.AddComponent<SociatyMemberItem>();
                    }
                    // Each row gets its member, this window, its index and the whole list.
                    item.InitView(nowDataList[z], this, z, nowDataList);
                    if (CrossBattleModel.Inst.IsInServer) {
                        _obj.transform.Find("contribution").gameObject.SetActive(false);
                        _obj.transform.Find("BtnSetPosition").gameObject.SetActive(false);
                    }
                }
                ModifyMemberItemPosition();
                // The pooled prefab is destroyed once every row has been instantiated from it.
                Destroy(_prefab);
            }
            );																			   
        }, 15);
        InitBtnRoot(panel);
    }

    /// <summary>
    /// Rebinds a row to nowDataList at the given index.
    /// </summary>
    private void RefreshItem1(Transform t, int index)
    {
        var item = t.GetComponent<SociatyMemberItem>();
        item.InitView(nowDataList[index], this, index, nowDataList);
    }

    /// <summary>
    /// Whether the line object is active tells whether the dropdown is open. Opening flips the
    /// arrow to y scale 1, shows the list and refills it. Closing flips it to -1 and hides the
    /// list.
    /// </summary>
    private void OnSelectSortBtn()
    {
        if (!m_lineObj.activeInHierarchy)
        {
            mSelectDropDownImg.gameObject.GetComponent<Image>().rectTransform.localScale = new Vector3(1, 1, 1);
            m_SelectScrollList.gameObject.SetActive(true);
            mSortBackImg.gameObject.SetActive(true);
            m_lineObj.SetActive(true);
            RefreshSelect();
        }
        else
        {
            mSelectDropDownImg.gameObject.GetComponent<Image>().rectTransform.localScale = new Vector3(1, -1, 1);
            m_SelectScrollList.gameObject.SetActive(false);
            m_lineObj.SetActive(false);
            mSortBackImg.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// 排序选择
    /// </summary>
    private void RefreshSelect() {
        m_SelectScrollList.StartUpdataDragInfo(m_SortTypeList.Count, (_selectobj,_selectNum)=> {
            _selectobj.Find("Text").GetComponent<AorText>().text = SociatyMemberSort.GetLangName(m_SortTypeList[_selectNum]);
            _selectobj.Find("Text").GetComponent<AorText>().fontSize = 18;
            _selectobj.Find("Text").GetComponent<AorText>().horizontalOverflow = HorizontalWrapMode.Wrap;
            _selectobj.Find("Text").GetComponent<RectTransform>().sizeDelta = new Vector2(160,70);

            _selectobj.GetComponent<AorButton>().onClick.RemoveAllListeners();
            _selectobj.GetComponent<AorButton>().onClick.AddListener(() =>
            {
                SociatyMemberSort.EMemberSortType _tempType = m_SortTypeList[_selectNum];
                mSelectNameTxt.text = SociatyMemberSort.GetLangName(_tempType);
                m_SortTypeList.Remove(_tempType);
                m_SortTypeList.Add(mSelectSortType);
                mSelectSortType = _tempType;
                OnSelectSortBtn();
                InitPanel1(m_currentPanel);
            });

        }, SelectItemPath);

    }

    /// <summary>
    /// Reorders the model's MemberList by reassigning a sorted copy. Position sorts ascending, with
    /// ties broken by online, level and contribution, each descending. The other types sort by one
    /// key descending. LINQ ordering is stable, so ties keep their previous order. A null list or
    /// any other type leaves the list unchanged.
    /// </summary>
    private void Select(SociatyMemberSort.EMemberSortType ty) {
        if (SociatySystemModel.Inst.MySociatyData.MemberList == null)
        {
            return;
        }
        switch (ty)
        {
            case SociatyMemberSort.EMemberSortType.Postion:
                SociatySystemModel.Inst.MySociatyData.MemberList =
                     SociatySystemModel.Inst.MySociatyData.MemberList.OrderBy(v => v.Position).ThenByDescending(v => v.onLine).ThenByDescending(v => v.Level).ThenByDescending(v => v.Contribution).ToList();
                break;
            case SociatyMemberSort.EMemberSortType.Level:
                SociatySystemModel.Inst.MySociatyData.MemberList =
                       SociatySystemModel.Inst.MySociatyData.MemberList.OrderByDescending(v => v.Level).ToList();
                break;
            case SociatyMemberSort.EMemberSortType.Online:
                SociatySystemModel.Inst.MySociatyData.MemberList =
                       SociatySystemModel.Inst.MySociatyData.MemberList.OrderByDescending(v => v.onLine).ToList();
                break;
            case SociatyMemberSort.EMemberSortType.Contribution:
                SociatySystemModel.Inst.MySociatyData.MemberList =
                       SociatySystemModel.Inst.MySociatyData.MemberList.OrderByDescending(v => v.Contribution).ToList();
                break;

        }
    }

    /// <summary>
    /// Expects the removed member's uid at args[0]. It destroys that member's row in the grid, then
    /// re-runs the manual layout.
    /// </summary>
    private void SociatyMemberKickOut(params object[] args)
    {
        var uid = args[0] as string;
        var panel = this.transform.Find("Panel1");
        if (null == panel)
        {
            return;
        }
        var _GridLayoutGroup = panel.Find("ScrollList/Panel").GetComponent<GridLayoutGroup>();
        GameObject oneNode = null;
        int finishCount = _GridLayoutGroup.transform.childCount;
        for (int i = 0; i < finishCount; i++)
        {
            Transform _StoreImage = _GridLayoutGroup.transform.GetChild(i);
            var item = _StoreImage.GetComponent<SociatyMemberItem>();
            if (item.CurrentData.Uid == uid)
            {
                oneNode = _StoreImage.gameObject;
                break;
            }
        }
        // Destroy takes effect at the end of the frame, so the row is still a child during the
        // layout pass below. Row positions follow the order of the model's MemberList.
        if (null != oneNode)
        {
            Destroy(oneNode);
        }
        ModifyMemberItemPosition();
    }

    /// <summary>
    /// Re-wires the info panel buttons so the award button shows its claimed state. InitBtnRoot
    /// returns at once if the panel has not loaded.
    /// </summary>
    private void SociatyGetPositionAward(params object[] args)
    {
        InitBtnRoot(m_panelList[0]);
    }

    /// 更新公告
    private void SociatyNoticeUpdate(params object[] args)
    {
        if (m_panelList != null && m_panelList.Count > 0)
        {
            var panel = m_panelList[0];
            if (null != panel)
            {
                var _textInc = panel.Find("InputField/TextShow").GetComponent<AorTextIncSprites>();
                _textInc.text = m_currentNoticeType == 0 ? GameUtils.DecodeLocationText(SociatySystemModel.Inst.MySociatyData.privateNotice) : GameUtils.DecodeLocationText(SociatySystemModel.Inst.MySociatyData.publicNotice);
            }
        }
    }

    /// <summary>
    /// Places member rows by hand with the grid layout disabled. Rows follow MemberList order, each
    /// row found by uid. Every member with ShowSetPositionRoot pushes all later rows down by 57
    /// units. With cell height 100, spacing 10 and only member 1 expanded, the centres sit at -50,
    /// -160 and -327, and the content height is 3*110+57 = 387.
    /// </summary>
    public void ModifyMemberItemPosition(bool isLast = false)
    {
        var _GridLayoutGroup = this.transform.Find("Panel1/ScrollList/Panel").GetComponent<GridLayoutGroup>();
        // The grid is turned off so it does not overwrite the positions set below.
        _GridLayoutGroup.enabled = false;
        var _memberList = SociatySystemModel.Inst.MySociatyData.MemberList;
        int setPositionRootShowCount = 0;
        float setPositionHeight = 57;
        Vector3 _pos = new Vector3(_GridLayoutGroup.cellSize.x * 0.5f, -1 * _GridLayoutGroup.cellSize.y * 0.5f, 0);
        for (int i = 0; i < _memberList.Count; i++)
        {
            Transform _child = null;
            //根据uid获取区块
            {
                int finishCount = _GridLayoutGroup.transform.childCount;
                for (int z = 0; z < finishCount; z++)
                {
                    Transform _StoreImage = _GridLayoutGroup.transform.GetChild(z);
                    var item = _StoreImage.GetComponent<SociatyMemberItem>();
                    if (item.CurrentData.Uid == _memberList[i].Uid)
                    {
                        _child = _StoreImage;
                        break;
                    }
                }
            }
            var _currentRect = _child as RectTransform;
            Vector3 __pos = _pos;
            // The offset counts expanded members before row i only, because the counter is
            // incremented after the row is placed.
            __pos.y = _pos.y - (_GridLayoutGroup.cellSize.y + _GridLayoutGroup.spacing.y) * i - setPositionRootShowCount * setPositionHeight;
            _currentRect.anchoredPosition3D = __pos;
            if (_memberList[i].ShowSetPositionRoot)
            {
                setPositionRootShowCount++;
            }
        }
        var contetRectTransform = _GridLayoutGroup.transform as RectTransform;
        var v2 = contetRectTransform.sizeDelta;
        v2.y = _memberList.Count * (_GridLayoutGroup.cellSize.y + _GridLayoutGroup.spacing.y) + setPositionRootShowCount * setPositionHeight;
        contetRectTransform.sizeDelta = v2;
        // With isLast and more than four members, the content is moved up by one expanded height
        // (57).
        if (isLast)
        {
            if (_memberList.Count > 4)
            {
                var p = contetRectTransform.anchoredPosition3D;
                p.y = p.y + setPositionHeight;
                contetRectTransform.anchoredPosition3D = p;
            }
        }
    }

    /// <summary>
    /// 公会领地
    /// </summary>
    /// <param name="panel"></param>
    private void InitPanel2(Transform panel)
    {
        panel.Find("root").gameObject.SetActive(!CrossBattleModel.Inst.IsInServer);
        panel.Find("root_Cross").gameObject.SetActive(CrossBattleModel.Inst.IsInServer);
        var defenceCityCount = SociatySystemModel.Inst.MySociatyData.GetCityListByFightType(0).Count;
        var attackCityCount = SociatySystemModel.Inst.MySociatyData.GetCityListByFightType(1).Count;
        var strDefence = Lang.get("SociatyInfoWindow_8", defenceCityCount);
        var strAttack = Lang.get("SociatyInfoWindow_9", attackCityCount);
        // The occupied and building labels get the same pair of numbers: occupied city count and
        // maximum city count.
        var strMap = Lang.get("SociatyInfoWindow_10", SociatySystemModel.Inst.MySociatyData.m_OccupatedCitySidList.Count, SociatySystemModel.Inst.MySociatyData.MaxCityCount);
        var strBuilding = Lang.get("SociatyInfoWindow_21", SociatySystemModel.Inst.MySociatyData.m_OccupatedCitySidList.Count, SociatySystemModel.Inst.MySociatyData.MaxCityCount);

        m_CityNameList = new List<string>();
        mapCityShowTags = new List<CityTypeTag>();
        if (!CrossBattleModel.Inst.IsInServer)
        {
            m_CityNameList.Add(Lang.get("SociatyInfoWindow_19"));
            mapCityShowTags.Add(CityTypeTag.earnings);
        }
        if (!defenceCityCount.Equals(0))
        {
            m_CityNameList.Add(strDefence);
            mapCityShowTags.Add(CityTypeTag.defence);
        }
        if (!attackCityCount.Equals(0))
        {
            m_CityNameList.Add(strAttack);
            mapCityShowTags.Add(CityTypeTag.attack);
        }
        m_CityNameList.Add(strMap);
        mapCityShowTags.Add(CityTypeTag.occupy);

        if (SociatySystemModel.Inst.MySociatyData.IsOpenMapSociatyBuilding())
        {
            m_CityNameList.Add(strBuilding);
            mapCityShowTags.Add(CityTypeTag.building);
        }
        m_CityLeftPageTagPref = transform.Find("Panel2/RightPageTagPref").GetComponent<PageTagManager>();
        m_CityLeftPageTagPref.needInitCallBack = true;
        // The strip reopens on m_TagCityIndex, so a redraw keeps the sub-tab the player was on.
        m_CityLeftPageTagPref.InitData(m_CityNameList, OnChangeTagIndexCity, null, new Vector2(0f, -90f), m_TagCityIndex, true);

        // Any dot from an earlier build is set to RedPointType.None before the lookup. Sub-tab
        // positions can shift between builds, so the old dot may now sit on a different tag.
        if (m_kRedPoint_DefenceCity != null)
        {
            m_kRedPoint_DefenceCity.Init(RedPointType.None);
        }
        if (mapCityShowTags.Contains(CityTypeTag.defence))
        {
            // The dot is found at the defence tag's current position, hidden, then bound to the
            // defence red-point type.
            var idx = mapCityShowTags.IndexOf(CityTypeTag.defence);
            var go = m_CityLeftPageTagPref.GetTagObjects();
            m_kRedPoint_DefenceCity = GameUtils.GetChild<RedPointPref>(go[idx], "RedPointPref");
            m_kRedPoint_DefenceCity.Hide();
            m_kRedPoint_DefenceCity.Init(RedPointType.Union_DefenceCity);
        }
        if (m_kRedPoint_AttackCity != null)
        {
            m_kRedPoint_AttackCity.Init(RedPointType.None);
        }
        if (mapCityShowTags.Contains(CityTypeTag.attack))
        {
            var idx = mapCityShowTags.IndexOf(CityTypeTag.attack);
            var go = m_CityLeftPageTagPref.GetTagObjects();
            m_kRedPoint_AttackCity = GameUtils.GetChild<RedPointPref>(go[idx], "RedPointPref");
            m_kRedPoint_AttackCity.Hide();
            m_kRedPoint_AttackCity.Init(RedPointType.Union_AttackCity);
        }

        if (m_kRedPoint_MapBuilding != null)
        {
            m_kRedPoint_MapBuilding.Init(RedPointType.None);
        }
        if (mapCityShowTags.Contains(CityTypeTag.building))
        {
            var idx = mapCityShowTags.IndexOf(CityTypeTag.building);
            var go = m_CityLeftPageTagPref.GetTagObjects();
            m_kRedPoint_MapBuilding = GameUtils.GetChild<RedPointPref>(go[idx], "RedPointPref");
            m_kRedPoint_MapBuilding.Hide();
            m_kRedPoint_MapBuilding.Init(RedPointType.Union_MapBuilding);
        }
    }


    /// <summary>
    /// Binds a city row to m_SociatyCityDataList at the given index. In cross-server mode it hides
    /// the power field, and on the attack sub-tab also the add and fight-type parts.
    /// </summary>
    private void RefreshItem2(Transform t, int index)
    {
        var item = t.GetComponent<SociatyCityItem>();
        item.InitView(m_SociatyCityDataList[index], this);
        if (CrossBattleModel.Inst.IsInServer)
        {
            t.Find("power").gameObject.SetActive(false);
        }
        if (mapCityShowTags[m_TagCityIndex] == CityTypeTag.attack && CrossBattleModel.Inst.IsInServer) {
            t.Find("add").gameObject.SetActive(false);
            t.Find("FightType").gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// 入会申请
    /// </summary>
    /// <param name="panel"></param>
    private void InitPanel3(Transform panel)
    {
        SociatySystemModel.Inst.HasCheckApply = true;
        var _MyScrollList = panel.Find("ScrollList").GetComponent<MyScrollList>();
        /// 刷新滚动容器
        CallBack callBack = () =>
        {
            List<SociatyMemberData> curData = SociatySystemModel.Inst.MySociatyData.MemberList;
            for (int i = 0; i < nowDataList.Count; i++)
            {
                SociatyMemberData data = curData.Find(v => v.Uid == nowDataList[i].Uid);
                if (data != null)
                {
                    nowDataList.RemoveAt(i);
                    --i;
                    continue;
                }
            }
            _MyScrollList.StartUpdataDragInfo(nowDataList.Count, RefreshItem3, "TSUprefabs/SociatySystemView/Item/SociatyApplyItem");
        };

        nowDataList = SociatySystemModel.Inst.MySociatyData.GetApplyList();
        // An empty local list triggers a server fetch first. Otherwise the cached applicants are
        // shown at once.
        if (nowDataList.Count.Equals(0))
        {
            GameNetBase.getNet<SociatySystemNet>().GetApply(() =>
            {
                //重新获得列表
                callBack();
            });
        }
        else
        {
            callBack();
        }

        var btnRefuse = panel.Find("back/BtnRefuse").GetComponent<AorButton>();
        var btnAgree = panel.Find("back/BtnAgree").GetComponent<AorButton>();
        var btnLabel = panel.Find("back/Text").GetComponent<Text>();
        GameUtils.JustAddOneButtonEvent(btnRefuse, () =>
        {
            var count = SociatySystemModel.Inst.MySociatyData.GetApplyList().Count;
            if (count.Equals(0))
            {
                return;
            }
            // Joins every applicant uid with commas and no trailing comma, for example three
            // applicants give "11,12,13". Decision 0 is sent, and the local list is cleared only
            // after the reply.
            var uids = "";
            var list = SociatySystemModel.Inst.MySociatyData.GetApplyList();
            for (var i = 0; i < count; i++)
            {
                uids += list[i].Uid;
                if (i != count - 1)
                {
                    uids += ",";
                }
            }
            GameNetBase.getNet<SociatySystemNet>().CheckApply(uids, 0, erlArray =>
            {
                SociatySystemModel.Inst.MySociatyData.ClearApplyData();
                RefreshView();
            });
        });
        // Captured when the panel is built. The agree handler below uses this value for its
        // free-slot count, not the count at click time.
        int _currentCount = SociatySystemModel.Inst.MySociatyData.MemberList.Count;
        btnLabel.text = Lang.get("SociatyInfoWindow_11") + _currentCount + "/" + SociatySystemModel.Inst.MySociatyData.MaxMemberCount;
        GameUtils.JustAddOneButtonEvent(btnAgree, () =>
        {

            if (CrossBattleModel.Inst.IsCanSociaty())
            { return; }

            // A full guild with pending applicants shows a message, clears the local applicant
            // list and redraws, without contacting the server.
            if (SociatySystemModel.Inst.MySociatyData.MemberList.Count >= SociatySystemModel.Inst.MySociatyData.MaxMemberCount && SociatySystemModel.Inst.MySociatyData.GetApplyList().Count > 0) {
                PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInfoWindow_12"));//公会满人
                SociatySystemModel.Inst.MySociatyData.ClearApplyData();
                RefreshView();
                return;
            }

            List<SociatyMemberData> _list = SociatySystemModel.Inst.MySociatyData.GetApplyList();
            int count = _list.Count;
            if (_currentCount < SociatySystemModel.Inst.MySociatyData.MaxMemberCount && count > 0)
            {
                // Accepts at most the free slots, in list order. With MaxMemberCount 30, 27
                // members and 5 applicants, _count is 3 and only the first three uids are sent.
                var _count = SociatySystemModel.Inst.MySociatyData.MaxMemberCount - _currentCount;
                _count = _count < count ? _count : count;
                var _uids = "";
                for (var i = 0; i < _count; i++)
                {
                    _uids += _list[i].Uid;
                    if (i != _count - 1)
                    {
                        _uids += ",";
                    }
                }

                GameNetBase.getNet<SociatySystemNet>().CheckApply(_uids, 1, erlArray =>
                {
                    var len = erlArray.Value.Length;
                    // A reply with a different number of entries than requested shows a message.
                    // The local cleanup still runs for every uid that was sent.
                    if (!len.Equals(_count))
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInfoWindow_13"));
                    }

                    string[] _uidArray = _uids.Split(',');
                    //把数据移除出来
                    List<SociatyMemberData> removeList = new List<SociatyMemberData>();
                    for (int i = 0; i < _uidArray.Length; ++i)
                    {
                        var data = SociatySystemModel.Inst.MySociatyData.GetApplyList().Find(v => v.Uid.Equals(_uidArray[i]));
                        removeList.Add(data);
                    }
                    SociatySystemModel.Inst.MySociatyData.RemoveApplyList(removeList);

                    // Members are fetched again so memberCount and the list match the server.
                    // Accepted players are then removed from the recommended-invitation list, with
                    // each uid passed through Str2Long and back to a string before comparing.
                    GameNetBase.getNet<SociatySystemNet>().GetMember(()=> {
                        SociatySystemModel.Inst.MySociatyData.memberCount = SociatySystemModel.Inst.MySociatyData.MemberList.Count;
                        var arr = _uids.Split(',');
                        for (var i = 0; i < arr.Length; i++)
                        {
                            long _tempUid = GameUtils.Str2Long(arr[i]);
                            if (SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Exists(v => v.Uid.Equals(_tempUid.ToString())))
                            {
                                var _tempData = SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Find(v => v.Uid.Equals(_tempUid.ToString()));
                                SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Remove(_tempData);
                            }
                        }
                        RefreshView();
                        });

                });
            }
        });
    }

    /// <summary>
    /// Binds an applicant row to nowDataList at the given index.
    /// </summary>
    private void RefreshItem3(Transform t, int index)
    {

        var item = t.GetComponent<SociatyApplyItem>();
        item.InitView(nowDataList[index], this);
    }

    /// <summary>
    /// 招聘公会成员
    /// </summary>
    /// <param name="panel"></param>
    private void InitPanel4(Transform panel)
    {
        MyScrollList _MyScrollList = panel.Find("ScrollList").GetComponent<MyScrollList>();
        if (SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Count.Equals(0))
        {
            GameNetBase.getNet<SociatySystemNet>().GetRecomendInvitation("", erlArray =>
            {
                nowDataList = SociatySystemModel.Inst.MySociatyData.RecomendInvitationList;
                _MyScrollList.StartUpdataDragInfo(nowDataList.Count, RefreshItem4, "TSUprefabs/SociatySystemView/Item/SociatyRecommendInvitationItem");

            });
        }
        else
        {
            nowDataList = SociatySystemModel.Inst.MySociatyData.RecomendInvitationList;
            _MyScrollList.StartUpdataDragInfo(nowDataList.Count, RefreshItem4, "TSUprefabs/SociatySystemView/Item/SociatyRecommendInvitationItem");
        }

        var btnInviteAll = panel.Find("back/BtnInviteAll").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(btnInviteAll, () =>
        {
            if (CrossBattleModel.Inst.IsCanSociaty())
            { return; }

            int count = SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Count;
            if (count > 0)
            {
                var uids = "";
                // All recommended uids are joined with commas before the full-guild check, and
                // nothing is sent when the guild is already full.
                for (var i = 0; i < count; i++)
                {
                    uids += SociatySystemModel.Inst.MySociatyData.RecomendInvitationList[i].Uid;
                    if (i != count - 1)
                    {
                        uids += ",";
                    }
                }
                if (SociatySystemModel.Inst.MySociatyData.MemberList.Count >= SociatySystemModel.Inst.MySociatyData.MaxMemberCount)  {
                    PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInfoWindow_14"));
                    return;
                }
                // Invited players are removed from the recommendation list only after the server
                // replies, then the tab redraws.
                GameNetBase.getNet<SociatySystemNet>().Invite(uids, erlArray =>
                {
                    //字符串分隔成数组
                    string[] _uidArray = uids.Split(',');
                    for (int i = 0; i < _uidArray.Length; i++)
                    {
                        var data = SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Find(v => v.Uid.Equals(_uidArray[i]));
                        SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Remove(data);
                    }

                    RefreshView();
                });
            }
        });

        var label = panel.Find("back/Text").GetComponent<Text>();
        var _currentCount = SociatySystemModel.Inst.MySociatyData.MemberList.Count;
        label.text = Lang.get("SociatyInfoWindow_11") + _currentCount + "/" + SociatySystemModel.Inst.MySociatyData.MaxMemberCount;

        var btnSearch = panel.Find("search/Btn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(btnSearch, () =>
        {
            var _InputField = panel.Find("search/InputField").GetComponent<InputField>();
            // The search text must be non-empty and at most 18 UTF-8 bytes. Six three-byte
            // characters (18 bytes) pass, and seven (21 bytes) are rejected. Text with deny words
            // is masked and not sent.
            if (string.IsNullOrEmpty(_InputField.text))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInfoWindow_15"));
                return;
            }
            var bytes = System.Text.UTF8Encoding.UTF8.GetBytes(_InputField.text);
            if (bytes.Length > 18)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInfoWindow_16"));
                return;
            }
            if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(_InputField.text))
            {
                // 屏蔽敏感词文字
                var specWord = DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(_InputField.text);
                _InputField.text = specWord.Key;
                PopViewManager.Instance.ShowPopView(Lang.get("Tips_HasDenyWord_SpecWord", specWord.Value));
                return;
            }
            GameNetBase.getNet<SociatySystemNet>().GetRecomendInvitation(_InputField.text, erlArray =>
            {
                // An empty reply only shows a message and leaves the current list on screen.
                if (erlArray.Value.Length.Equals(0))
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInfoWindow_18"));
                }
                else
                {
                    nowDataList = SociatySystemModel.Inst.MySociatyData.RecomendInvitationList;
                    _MyScrollList.StartUpdataDragInfo(nowDataList.Count, RefreshItem4, "TSUprefabs/SociatySystemView/Item/SociatyRecommendInvitationItem");
                }
            });
        });
        var btnReplace = panel.Find("back/BtnReplace").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(btnReplace, () =>
        {
            OnBtnRecommanPlayerReplaceClick();
        });
    }

    /// <summary>
    /// 推荐玩家
    /// </summary>
    private void OnBtnRecommanPlayerReplaceClick()
    {
        MyScrollList _MyScrollList = m_currentPanel.Find("ScrollList").GetComponent<MyScrollList>();
        GameNetBase.getNet<SociatySystemNet>().GetRecomendInvitation("", erlArray =>
        {
            nowDataList = SociatySystemModel.Inst.MySociatyData.RecomendInvitationList;
            _MyScrollList.StartUpdataDragInfo(nowDataList.Count, RefreshItem4, "TSUprefabs/SociatySystemView/Item/SociatyRecommendInvitationItem");
        });
    }
    /// <summary>
    /// Binds a recommended-player row to nowDataList at the given index.
    /// </summary>
    private void RefreshItem4(Transform t, int index)
    {

        var item = t.GetComponent<SociatyRecommendInvitationItem>();
        item.InitView(nowDataList[index], this);
    }

    /// <summary>
    /// 右边页签的切换
    /// </summary>
    /// <param name="index"></param>
    /// <param name="o1"></param>
    /// <param name="o2"></param>
    private void OnChangeTagIndex(int index, GameObject o1, GameObject o2)
    {
        if (!m_loadfinish)return;
        for (int i = 0; i < m_panelList.Count; i++)
        {
            if (null != m_panelList[i])
            {
                m_panelList[i].gameObject.SetActive(false);
            }
        }
        if (m_panel6 != null)
        {
            m_panel6.gameObject.SetActive(false);
        }
        if (m_panel7 != null)
        {
            m_panel7.gameObject.SetActive(false);
        }

        m_currentIndex = index;
        if (null == m_panelList[m_currentIndex])
        {
            m_loadfinish = false;
            AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/SociatySystemView/SociatyInfoPanel/Panel" + m_currentIndex, go =>
            {
                // Unity's overloaded equality makes a destroyed component compare equal to null. A
                // prefab that arrives after the window has closed is destroyed instead of
                // parented.
                if (null == this)
                {
                    Destroy(go.gameObject);
                    return;
                }
                m_panelList[m_currentIndex] = go.transform;
                // worldPositionStays is false, so the panel keeps its prefab layout relative to
                // this window.
                go.transform.SetParent(this.transform, false);
                m_loadfinish = true;
                ///执行之后该有的功能
                OnTagIndexPartFunction();
            });

            return;
        }
        ///执行之后该有的功能
        OnTagIndexPartFunction();
    }
    /// <summary>
    /// 右边菜单栏执行具体显示的表格
    /// </summary>
    private void OnTagIndexPartFunction() {
        m_currentPanel = m_panelList[m_currentIndex];
        m_currentPanel.gameObject.SetActive(true);

        if (m_currentIndex.Equals(0))
        {
            InitPanel0(m_currentPanel);
        }
        else if (m_currentIndex.Equals(1))
        {
            InitPanel1(m_currentPanel);
        }
        else if (m_currentIndex.Equals(2))
        {
            InitPanel2(m_currentPanel);
        }
        else if (m_currentIndex.Equals(3))
        {
            if (SociatySystemModel.Inst.MySelf.Position < SociatyPositionType.Normal)
            {
                InitPanel3(m_currentPanel);
            }
        }
        else if (m_currentIndex.Equals(4))
        {
            InitPanel4(m_currentPanel);
        }
        for (int i = 0; i < m_kRedPoint.Count; i++)
        {
            if (i == m_currentIndex) m_kRedPoint[i].Hide();
            else m_kRedPoint[i].Show();
        }
    }

    /// <summary>
    /// 标记红点没有处理的东西
    /// </summary>
    RedPointPref m_kRedPoint_DefenceCity;
    RedPointPref m_kRedPoint_AttackCity;
    RedPointPref m_kRedPoint_MapBuilding;
    List<string> _nameList;
    PageTagManager m_CityLeftPageTagPref;
    List<SociatyCityData> m_SociatyCityDataList;
    List<string> m_CityNameList;
    /// <summary>
    /// Records the chosen sub-tab. The first time, it loads Panel6 and Panel7 in parallel. Each
    /// load callback sets m_loadfinish to whether both have arrived, so only the second callback to
    /// finish shows the content, and it does so once.
    /// </summary>
    private void OnChangeTagIndexCity(int index, GameObject o1, GameObject o2)
    {
        if (!m_loadfinish)return;
        //当前显示的页签
        m_TagCityIndex = index;
        m_CityMyScrollList = transform.Find("Panel2/ScrollList").GetComponent<MyScrollList>();
        //创建对象
        if (null == m_panel6 || null == m_panel7)
        {
            m_loadfinish = false;
            AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/SociatySystemView/SociatyInfoPanel/Panel6", go =>
            {
                if (null == this)
                {
                    Destroy(go.gameObject);
                    return;
                }
                m_panel6 = go.transform;
                m_panel6.transform.SetParent(this.transform, false);
                m_loadfinish = null != m_panel6 && null != m_panel7;

                if (m_loadfinish) {
                    OnCityTagIndexPartFunction();
                }
            });
            AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/SociatySystemView/SociatyInfoPanel/Panel7", go =>
            {
                if (null == this)
                {
                    Destroy(go.gameObject);
                    return;
                }
                m_panel7 = go.transform;
                m_panel7.transform.SetParent(this.transform, false);
                m_loadfinish = null != m_panel6 && null != m_panel7;
                if (m_loadfinish)
                {
                    OnCityTagIndexPartFunction();
                }
            });
            return;
        }
        OnCityTagIndexPartFunction();
    }

    /// <summary>
    /// Clears the model red point of the selected defence, attack or building sub-tab and hides its
    /// dot, while the other dots are shown. It then either fills the city scroll list or shows one
    /// of the two sub-panels.
    /// </summary>
    private void OnCityTagIndexPartFunction() {
        SociatyTownInfoPanel m_Panel6_Script = m_panel6.GetComponent<SociatyTownInfoPanel>();
        MapBuildingInfoPanel m_Panel7_Script = m_panel7.GetComponent<MapBuildingInfoPanel>();

        //检查红点
        CityTypeTag tag = mapCityShowTags[m_TagCityIndex];
        if (m_kRedPoint_DefenceCity != null)
        {
            if (tag == CityTypeTag.defence)
            {
                SociatySystemModel.Inst.ClearFightCityDefenceRedPoint();
                m_kRedPoint_DefenceCity.Hide();
            }
            else m_kRedPoint_DefenceCity.Show();
        }
        if (m_kRedPoint_AttackCity != null)
        {
            if (tag == CityTypeTag.attack)
            {
                SociatySystemModel.Inst.ClearFightCityAttackRedPoint();
                m_kRedPoint_AttackCity.Hide();
            }
            else m_kRedPoint_AttackCity.Show();
        }
        if (m_kRedPoint_MapBuilding != null)
        {
            if (tag == CityTypeTag.building)
            {
                MapBuildingModel.Inst.ClearFightCityDefenceRedPoint();
                m_kRedPoint_MapBuilding.Hide();
            }
            else m_kRedPoint_MapBuilding.Show();
        }

        switch (tag)
        {//不同的页签显示不同的内容
            case CityTypeTag.defence:
                m_Panel6_Script.HidePanel();
                m_Panel7_Script.HidePanel();
                SetPanel2Show(true);
                // Defence cities sort by stateStartTime ascending.
                m_SociatyCityDataList = SociatySystemModel.Inst.MySociatyData.GetCityListByFightType(0);
                m_SociatyCityDataList = m_SociatyCityDataList.OrderBy(v => v.stateStartTime).ToList();
                break;
            case CityTypeTag.attack:
                m_Panel6_Script.HidePanel();
                m_Panel7_Script.HidePanel();
                // Attack cities hide the add part of the cross-server root and sort by level,
                // highest first.
                transform.Find("Panel2/root_Cross/add").gameObject.SetActive(false);
                SetPanel2Show(true);
                m_SociatyCityDataList = SociatySystemModel.Inst.MySociatyData.GetCityListByFightType(1);
                m_SociatyCityDataList = m_SociatyCityDataList.OrderByDescending(v => v.Lv).ToList();
                break;
            case CityTypeTag.occupy:
                m_Panel6_Script.HidePanel();
                m_Panel7_Script.HidePanel();
                SetPanel2Show(true);
                // Cities of types 4 and 5 are merged and sorted by level, and type 3 cities are
                // sorted separately and appended. A type 3 city therefore always comes after every
                // type 4 or 5 city, whatever its level.
                m_SociatyCityDataList = SociatySystemModel.Inst.MySociatyData.GetCityListByType(4);
                m_SociatyCityDataList.AddRange(SociatySystemModel.Inst.MySociatyData.GetCityListByType(5));
                m_SociatyCityDataList = m_SociatyCityDataList.OrderByDescending(v => v.Lv).ToList();

                var list = SociatySystemModel.Inst.MySociatyData.GetCityListByType(3);
                list = list.OrderByDescending(v => v.Lv).ToList();
                m_SociatyCityDataList.AddRange(list);
                break;
            case CityTypeTag.earnings:
                SetPanel2Show(false);
                m_Panel6_Script.ShowPanel();
                m_Panel7_Script.HidePanel();
                // Earnings and building show their own sub-panel and return before the scroll list
                // is filled.
                return;
            case CityTypeTag.building:
                SetPanel2Show(false);
                m_Panel6_Script.HidePanel();
                m_Panel7_Script.ShowPanel(null);
                return;
        }
        // The row prefab differs between cross-server and normal mode, and RefreshItem2 binds each
        // row.
        m_CityMyScrollList.StartUpdataDragInfo(m_SociatyCityDataList.Count, RefreshItem2, CrossBattleModel.Inst.IsInServer ? "TSUprefabs/SociatySystemView/Item/SociatyCityItem_Cross":"TSUprefabs/SociatySystemView/Item/SociatyCityItem"); 
    }

    /// <summary>
    /// Shows or hides the territory list and its frame. Only the root that matches the server mode
    /// can be shown.
    /// </summary>
    private void SetPanel2Show(bool isShowList)
    {
        Transform transPanel = transform.Find("Panel2");
        transPanel.Find("Bg").gameObject.SetActive(isShowList);
        transPanel.Find("line").gameObject.SetActive(isShowList);
        if (CrossBattleModel.Inst.IsInServer)
        {
            transPanel.Find("root").gameObject.SetActive(false);
            transPanel.Find("root_Cross").gameObject.SetActive(isShowList);
        }
        else
        {
            transPanel.Find("root").gameObject.SetActive(isShowList);
            transPanel.Find("root_Cross").gameObject.SetActive(false);
        }
        transPanel.Find("ScrollList").gameObject.SetActive(isShowList);
    }

    /// <summary>
    /// Closes through the host view, which also closes this window. Nothing happens if there is no
    /// host.
    /// </summary>
    private void Quit()
    {
        if (null != m_SociatySystemView)
        {
            m_SociatySystemView.OnClickCloseBtn();
        }
    }

    #region ------------公会入口---------------
    /// <summary>
    /// interface  OnDestroy
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.RechargeSucceed, SociatyMemberUpdate);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.SociatyMemberUpdate, SociatyMemberUpdate);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.SociatyExpUpdate, SociatyExpUpdate);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.SociatyDismiss, SociatyDismiss);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.SociatyApplyUpdate, SociatyApplyUpdate);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, SociatyContributionUpdate);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.SociatyAbandonCity, SociatyAbandonCity);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.SociatyMemberKickOut, SociatyMemberKickOut);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.SociatyGetPositionAward, SociatyGetPositionAward);
        SociatySystemModel.Inst.SetSociatyNoticeWatchTime_Private(TimeKit.GetNowUnixTime());
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.SociatyNoticeUpdate, SociatyNoticeUpdate);

        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.SociatyAllyAgree, OnSociatyAllyAgree);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.SociatyAllyRelieve, OnSociatyAllyAgree);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnSociatyNameChange, OnSociatyNameChange);
    }
    #endregion
}
