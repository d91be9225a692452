/*
 * Drives the sociaty alliance window through three tabbed panels: current alliance status,
 * incoming alliance invites, and a name search for sociaties to invite. OnAwake caches every
 * widget by its hierarchy path. Initialization then wires the buttons, the global events and the
 * reconnect event, and calls ShowPanel, which builds the tabs and opens panel 0. Tab clicks go
 * through OnTagChang into OpenPanel, which hides all panels and redraws one from SociatyAllyModel
 * data. Network replies, broadcast events and a one-second countdown timer all call back into
 * these same Init methods to redraw, and OnDestroy removes the timer and every handler added in
 * Initialization.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.GUI;

public class SociatyAlly : GuiTreeController
{

    /// <summary>
    /// Panel roots for the three tabs; OpenPanel shows one of them, chosen by index 0, 1 or 2.
    /// </summary>
    GameObject m_Panel0Obj;
    GameObject m_Panel1Obj;
    GameObject m_Panel2Obj;

    GameObject m_InfoRootObj;
    GameObject m_BtnRootObj;
    GameObject m_AllyIconObj;

    PageTagManager m_PageTag;
    /// <summary>
    /// Filled by InitRed with the red-point component found on each tab object.
    /// </summary>
    List<RedPointPref> m_RedPrefList = new List<RedPointPref>();
    /// <summary>
    /// Red points on the two panel 0 shortcut buttons; InitRed and RelieveAllyBtn refresh them
    /// along with the tab red points.
    /// </summary>
    RedPointPref m_RedBtnRootSeedAlly;
    RedPointPref m_RedBtnRootAgreeInvite;

    AorButton m_CloseBtn;
    AorButton m_BtnRootSeedAllyBtn;
    AorButton m_BtnRootAgreeInviteBtn;
    AorButton m_InfoRelieveBtn;
    AorButton m_SearchBtn;

    AorText m_SociatyNameTxt;
    AorText m_SociatyLevelTxt;
    AorText m_SociatyRankTxt;
    AorText m_PresidentNameTxt;
    AorText m_SocaityCityCountTxt;
    AorText m_SociatyMemberCountTxt;
    AorText m_PowerValueTxt;
    AorText m_AllyTimeTxt;
    AorText m_AllyTipTxt;

    InputField m_SearchInput;
    MyScrollList m_InviteScrollList;
    MyScrollList m_SearchScrollList;

    /// <summary>
    /// Prefab paths for the rows created by the invite and search scroll lists.
    /// </summary>
    string InviteItemPath = "TSUprefabs/SociatySystemView/Item/SociatyAllyInviteItem";
    string SearchItemPath = "TSUprefabs/SociatySystemView/Item/SociatyAllySearchItem";
    /// <summary>
    /// Tab labels; their order gives tab indices 0, 1 and 2, which OnTagChang maps to the same
    /// OpenPanel numbers.
    /// </summary>
    List<string> PageStrlist = new List<string>()
    {
        Lang.get("SociatyAlly_Ally"),
        Lang.get("SociatyAlly_AgreeInvite"),
        Lang.get("SociatyAlly_SeedInvite"),
    };
    /// <summary>
    /// Prefix placed before the formatted remaining time in the countdown text.
    /// </summary>
    string TimeTip = Lang.get("SociatyAlly_TimeCountDown");

    public override void OnAwake()
    {
        base.OnAwake();
        // Paths are fixed by the window prefab, and Find matches names case-sensitively, so Panel2
        // must keep its capital P unlike panel0 and panel1; a missing path gives null and the
        // .gameObject access throws during wake.
        m_Panel0Obj = transform.Find("window/Panel/panel0").gameObject;
        m_Panel1Obj = transform.Find("window/Panel/panel1").gameObject;
        m_Panel2Obj = transform.Find("window/Panel/Panel2").gameObject;
        m_InfoRootObj = m_Panel0Obj.transform.Find("infoRoot").gameObject;
        m_BtnRootObj = m_Panel0Obj.transform.Find("BtnRoot").gameObject;
        m_AllyIconObj = m_InfoRootObj.transform.Find("iconRoot").gameObject;

        m_PageTag = transform.Find("window/TopPageTagPref").GetComponent<PageTagManager>();
        m_CloseBtn = transform.Find("window/closeBtn").GetComponent<AorButton>();
        m_BtnRootSeedAllyBtn = m_Panel0Obj.transform.Find("BtnRoot/SeedAlly").GetComponent<AorButton>();
        m_BtnRootAgreeInviteBtn = m_Panel0Obj.transform.Find("BtnRoot/AgreeInvite").GetComponent<AorButton>();
        m_InfoRelieveBtn = m_Panel0Obj.transform.Find("infoRoot/RelieveAlly").GetComponent<AorButton>();
        m_SearchBtn = m_Panel2Obj.transform.Find("search/Btn").GetComponent<AorButton>();

        m_SearchInput = m_Panel2Obj.transform.Find("search/InputField").GetComponent<InputField>();

        m_SociatyNameTxt = m_Panel0Obj.transform.Find("infoRoot/SociatyName").GetComponent<AorText>();
        m_SociatyLevelTxt = m_Panel0Obj.transform.Find("infoRoot/SociatyLevel/Text").GetComponent<AorText>();
        m_SociatyRankTxt = m_Panel0Obj.transform.Find("infoRoot/SociatyRank/Text").GetComponent<AorText>();
        m_PresidentNameTxt = m_Panel0Obj.transform.Find("infoRoot/PresidentName/Text").GetComponent<AorText>();
        m_SocaityCityCountTxt = m_Panel0Obj.transform.Find("infoRoot/SociatyCityCount/Text").GetComponent<AorText>();
        m_SociatyMemberCountTxt = m_Panel0Obj.transform.Find("infoRoot/SociatyMemberCount/Text").GetComponent<AorText>();
        m_PowerValueTxt = m_Panel0Obj.transform.Find("infoRoot/PowerValue/Text").GetComponent<AorText>();
        m_AllyTimeTxt = m_Panel0Obj.transform.Find("allytime").GetComponent<AorText>();
        m_AllyTipTxt = m_Panel0Obj.transform.Find("BtnRoot/allytip").GetComponent<AorText>();

        m_InviteScrollList = m_Panel1Obj.transform.Find("panel/ScrollList").GetComponent<MyScrollList>();
        m_SearchScrollList = m_Panel2Obj.transform.Find("ScrollList").GetComponent<MyScrollList>();

        m_RedBtnRootSeedAlly = m_Panel0Obj.transform.Find("BtnRoot/SeedAlly/RedPointPref").GetComponent<RedPointPref>();
        m_RedBtnRootAgreeInvite = m_Panel0Obj.transform.Find("BtnRoot/AgreeInvite/RedPointPref").GetComponent<RedPointPref>();
    }

    protected override void Initialization()
    {
        base.Initialization();

        GameUtils.JustAddOneButtonEvent(m_CloseBtn, CloseView);
        GameUtils.JustAddOneButtonEvent(m_SearchBtn, SearchBtn);
        GameUtils.JustAddOneButtonEvent(m_InfoRelieveBtn, RelieveAllyBtn);
        // The two BtnRoot shortcut buttons only switch tabs, by simulating a click on tab 2 or tab
        // 1.
        GameUtils.JustAddOneButtonEvent(m_BtnRootSeedAllyBtn, OnSeedTag);
        GameUtils.JustAddOneButtonEvent(m_BtnRootAgreeInviteBtn, OnInviteTag);

        // Removed again in OnDestroy; both events only redraw the invite list, and only while
        // panel 1 is visible.
        Main.Inst.GlobalEvent.AddEvent(eName.SociatyAllyInvite, BroadcastSociatyAllyInvite);
        Main.Inst.GlobalEvent.AddEvent(eName.SociatyAllyAgree, BroadcastSociatyAllyAgree);
        ConnectManager.manager().NetEvent.AddEvent(eYKNetEvent.ReConnected, OnReconnect);

        ShowPanel();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Stops the countdown that InitPanel0 starts in the Time state, so it no longer writes to
        // this destroyed window.
        TimerManager.RemoveTimer(TimeCountDown);
        ConnectManager.manager().NetEvent.RemoveEvent(eYKNetEvent.ReConnected, OnReconnect);
        Main.Inst.GlobalEvent.RemoveEvent(eName.SociatyAllyAgree, BroadcastSociatyAllyAgree);
        Main.Inst.GlobalEvent.RemoveEvent(eName.SociatyAllyInvite, BroadcastSociatyAllyInvite);
    }

    void RelieveAllyBtn()
    {
        // Asks for confirmation, showing the ally's name, then sends the relieve request for the
        // player's own sociaty uid; on success it broadcasts SociatyAllyRelieve, refreshes the red
        // points and redraws panel 0.
        PopViewManager.Instance.ShowConfirmView(Lang.get("SociatyAlly_RelieveTip", SociatyAllyModel.Instance.AllyData.Name), Lang.get("Common_Title"), "",
            (object[] args) =>
            {
                GameNetBase.getNet<SociatySystemNet>().RelieveSociatyAlly(SociatySystemModel.Inst.MySociatyData.Uid, () =>
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eName.SociatyAllyRelieve);
                    InitRed();
                    m_RedBtnRootSeedAlly.InitSociatyAllySeed();
                    OpenPanel(0);
                });
            });
    }

    void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyAlly);
    }

    void SearchBtn()
    {
        // Checks run in order: spaces, then special characters, then empty, then length. The first
        // two strip the offending characters and show a tip without searching, so the player must
        // press search again with the cleaned text.
        if (DenyWordModel.Instance.IsExistSpace(m_SearchInput.text))
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecialCharcter"), 0.5f, 0f, false);
            m_SearchInput.text = DenyWordModel.Instance.ReplaceSpace(m_SearchInput.text);
        }
        else if (DenyWordModel.Instance.HasSpecialCharcter(m_SearchInput.text))
        {
            m_SearchInput.text = DenyWordModel.Instance.ReplaceSpecialCharcter(m_SearchInput.text);
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecialCharcter"), 0.5f, 0f, false);
        }
        else
        {
            if (string.IsNullOrEmpty(m_SearchInput.text))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_2"), 0.5f, 0f, false);
                return;
            }

            // The limit counts UTF-8 bytes, not characters: six CJK characters at three bytes each
            // make 18 and pass, seven make 21 and are rejected, while up to 18 ASCII characters
            // pass.
            byte[] chalenth = System.Text.Encoding.UTF8.GetBytes(m_SearchInput.text);
            if (chalenth.Length > 18)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_3"), 0.5f, 0f, false);
                return;
            }

            // On success the search panel is rebuilt from SociatyAllyModel.SearchDataList.
            GameNetBase.getNet<SociatySystemNet>().AllySearchSociaty(m_SearchInput.text, () =>
            {
                InitPanel2();
            });
        }
    }
    
    void OnInviteTag()
    {
        // Going through the page tag keeps the tab highlight and OnTagChang in step with the panel
        // shown.
        m_PageTag.TagClick(1);
    }

    void OnSeedTag()
    {
        m_PageTag.TagClick(2);
    }

    /// <summary>
    /// Builds the tab bar, which also refreshes the red points, and opens the alliance status
    /// panel.
    /// </summary>
    public void ShowPanel()
    {
        InitPage();
        OpenPanel(0);
    }

    public void OpenPanel(int num)
    {
        // All three panels are hidden first, so an index outside 0 to 2 leaves every panel hidden;
        // the chosen panel is activated before its Init method runs.
        m_Panel0Obj.SetActive(false);
        m_Panel1Obj.SetActive(false);
        m_Panel2Obj.SetActive(false);

        switch(num)
        {
            case 0:
                //联盟界面
                m_Panel0Obj.SetActive(true);
                InitPanel0();
                break;
            case 1:
                //联盟邀请
                m_Panel1Obj.SetActive(true);
                InitPanel1();
                break;
            case 2:
                //联盟搜索
                m_Panel2Obj.SetActive(true);
                InitPanel2();
                break;
        }
    }
    
    public void InitPage()
    {
        m_PageTag.needInitCallBack = true;
        // selectIndex 0 starts on the status tab; each later tab change arrives in OnTagChang.
        m_PageTag.InitData(PageStrlist, OnTagChang, null, _offest: new Vector2(152, 0), selectIndex: 0,
            _AtlasPath: "Ui/TagIcon/TagIcon2_RGB");
        InitRed();
    }

    void OnTagChang(int index, GameObject newobj, GameObject oldobj)
    {
        switch(index)
        {
            case 0:
                OpenPanel(0);
                break;
            case 1:
                OpenPanel(1);
                break;
            case 2:
                // Clearing old results means the search tab opens with an empty list until a new
                // search returns.
                SociatyAllyModel.Instance.SearchDataList.Clear();
                // The search tab is marked as seen in player prefs before InitRed, so the seed red
                // point is recomputed with the flag already set.
                if (!PlayerPrefsManager.Instance.GetSociatyAllySeedHasLooked())
                {
                    PlayerPrefsManager.Instance.SetSociatyAllySeedHasLooked();
                }
                InitRed();
                OpenPanel(2);
                break;
        }
    }

    void InitPanel0()
    {
        // Three states. Have shows the ally's info and hides the button row; No shows only the
        // buttons and tip; Time shows the buttons and tip plus a live countdown. Tabs 1 and 2 get
        // SetGrayWithInteractable(true) in Have and Time and false in No.
        if(SociatyAllyModel.Instance.AllyState == SociatyAllyModel.EAllyState.Have)
        {
            //有联盟状态
            InitInfoRoot(true);
            InitBtnRoot(SociatyAllyModel.Instance.AllyState);
            InitTagGray(true);
            m_AllyTimeTxt.text = Lang.get("SociatyAlly_RelieveAllyTip");
        }
        else if(SociatyAllyModel.Instance.AllyState == SociatyAllyModel.EAllyState.No)
        {
            //无联盟状态
            InitTagGray(false);
            InitInfoRoot(false);
            InitBtnRoot(SociatyAllyModel.Instance.AllyState);
            m_AllyTimeTxt.text = Lang.get("SociatyAlly_RelieveAllyTip");
        }
        else if(SociatyAllyModel.Instance.AllyState == SociatyAllyModel.EAllyState.Time)
        {
            //倒计时状态
            InitTagGray(true);
            InitInfoRoot(false);
            InitBtnRoot(SociatyAllyModel.Instance.AllyState);
            // AllyTimeCountDown is formatted here once, and TimeCountDown repeats the same
            // formatting every second.
            string rtnTime = GameUtils.GetTimeChineseDescWithDay_2(SociatyAllyModel.Instance.AllyTimeCountDown, true, false);
            m_AllyTimeTxt.text = TimeTip + rtnTime;
            // Removing before adding keeps a single one-second timer even when panel 0 is redrawn
            // several times in the Time state.
            TimerManager.RemoveTimer(TimeCountDown);
            TimerManager.AddTimer(1, TimeCountDown);
        }
    }

    void InitPanel1()
    {
        // The invite count sets how many rows the scroll list holds, and each bound row reads
        // AllyInviteList[num].
        m_InviteScrollList.StartUpdataDragInfo(SociatyAllyModel.Instance.AllyInviteList.Count, (Transform trs, int num) =>
        {
            SociatyInviteData _data = SociatyAllyModel.Instance.AllyInviteList[num];
            AorText nameTxt = trs.Find("name").GetComponent<AorText>();
            AorText levelTxt = trs.Find("level").GetComponent<AorText>();
            AorText powerTxt = trs.Find("Power").GetComponent<AorText>();
            AorButton agreeBtn = trs.Find("BtnAgree").GetComponent<AorButton>();
            AorButton ignoreBtn = trs.Find("BtnIgnore").GetComponent<AorButton>();

            nameTxt.text = _data.SociatyName;
            levelTxt.text = _data.SociatyLevel.ToString();
            powerTxt.text = _data.SociatyPower.ToString();

            //同意按钮
            agreeBtn.onClick.RemoveAllListeners();
            agreeBtn.onClick.AddListener(() =>
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("SociatyAlly_AgreeInviteTip", _data.SociatyName), Lang.get("Common_Title"), "",
                    (object[] args) =>
                    {
                        // Answer 1 accepts. On success every invite is cleared and the view
                        // switches to tab 0. The second callback drops only this invite and
                        // redraws the list.
                        GameNetBase.getNet<SociatySystemNet>().AgreeSociatyAllyInvite(_data.Uid.ToString(), 1, () =>
                        {
                            SociatyAllyModel.Instance.AllyInviteList.Clear();
                            Main.Inst.GlobalEvent.DispatchEvent(eName.SociatyAllyInvite);
                            m_PageTag.TagClick(0);
                        },
                        () =>
                        {
                            SociatyAllyModel.Instance.AllyInviteList.Remove(_data);
                            Main.Inst.GlobalEvent.DispatchEvent(eName.SociatyAllyInvite);
                            InitPanel1();
                        });
                    });
            });

            //忽略按钮
            ignoreBtn.onClick.RemoveAllListeners();
            ignoreBtn.onClick.AddListener(() =>
            {
                // Answer 0 ignores the invite; the row is removed and the list redrawn. The
                // dispatched event also reaches BroadcastSociatyAllyInvite, which redraws panel 1
                // again while it is showing.
                GameNetBase.getNet<SociatySystemNet>().AgreeSociatyAllyInvite(_data.Uid.ToString(), 0, () =>
                {
                    SociatyAllyModel.Instance.AllyInviteList.Remove(_data);
                    Main.Inst.GlobalEvent.DispatchEvent(eName.SociatyAllyInvite);
                    InitPanel1();
                });
            });

        },InviteItemPath,0,null);

    }

    void InitPanel2()
    {
        m_SearchScrollList.StartUpdataDragInfo(SociatyAllyModel.Instance.SearchDataList.Count, (Transform trs, int num) =>
        {

            SociatySearchData _data = SociatyAllyModel.Instance.SearchDataList[num];
            AorText nameTxt = trs.Find("name").GetComponent<AorText>();
            AorText levelTxt = trs.Find("level").GetComponent<AorText>();
            AorText powerTxt = trs.Find("Power").GetComponent<AorText>();
            AorText presidentTxt = trs.Find("President").GetComponent<AorText>();
            AorButton agreeBtn = trs.Find("BtnAgree").GetComponent<AorButton>();

            GameUtils.JustAddOneButtonEvent(agreeBtn, () =>
            {
                // A State of 1 shows the already-invited tip. Any other value is used as a time in
                // seconds and subtracted from TimeKit.GetSecondTime. Example: with a config 63
                // value of 3600 and a State 1000 seconds old, 1000 < 3600, so the cooldown tip
                // shows instead of sending.
                if(_data.State == 1)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("SociatyAlly_SeedInviteHaveTip"), 0.5f, 0f, false);
                }
                else
                {
                    if (TimeKit.GetSecondTime() - _data.State < GameUtils.Str2Int(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(63).value))
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("SociatyAlly_AllyTimeDown"), 0.5f, 0f, false);
                    }
                    else
                    {
                        // On success the entry at num is removed and the list redrawn, so each
                        // sent invite disappears from the results.
                        GameNetBase.getNet<SociatySystemNet>().SeedSociatyAllyInvite(SociatyAllyModel.Instance.SearchDataList[num].Uid.ToString(), () =>
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("SociatyAlly_SeedInviteTip"), 0.5f, 0f, false);
                            SociatyAllyModel.Instance.SearchDataList.Remove(SociatyAllyModel.Instance.SearchDataList[num]);
                            InitPanel2();
                        });
                    }
                }
            });


            //InitData
            nameTxt.text = _data.SociatyName;
            levelTxt.text = _data.SociatyLevel.ToString();
            powerTxt.text = _data.SociatyPower.ToString();
            presidentTxt.text = _data.SociatyPresidentName;

        }, SearchItemPath, 0, null);
    }

    /// <summary>
    /// true fills every info field from AllyData and sets the ally's flag icon; false only hides
    /// the info block and leaves the old values in place.
    /// </summary>
    void InitInfoRoot(bool state)
    {
        if(state)
        {
            SociatyAllyData _data = SociatyAllyModel.Instance.AllyData;
            m_InfoRootObj.SetActive(true);
            m_SociatyNameTxt.text = _data.Name;
            m_SociatyLevelTxt.text = _data.level.ToString();
            m_SociatyRankTxt.text = _data.Rank.ToString();
            m_PresidentNameTxt.text = _data.PresidentName;
            m_SocaityCityCountTxt.text = _data.CityNumber.ToString();
            m_SociatyMemberCountTxt.text = _data.memberCount + "/" + _data.memberMaxCount;
            m_PowerValueTxt.text = _data.PowerNum.ToString();
            SociatyData.SetFlag(m_AllyIconObj.transform, _data.Icon);
        }
        else
        {
            m_InfoRootObj.SetActive(false);
        }
    }

    /// <summary>
    /// No passes false and Time passes true to both shortcut buttons; Have hides the row, so those
    /// buttons keep whatever gray state they last had.
    /// </summary>
    void InitBtnRoot(SociatyAllyModel.EAllyState state)
    {
        if(state == SociatyAllyModel.EAllyState.No)
        {
            m_BtnRootObj.SetActive(true);
            m_AllyTipTxt.text = Lang.get("SociatyAlly_NoAllyTip");
            m_BtnRootSeedAllyBtn.SetGrayWithInteractable(false);
            m_BtnRootAgreeInviteBtn.SetGrayWithInteractable(false);
        }
        else if(state == SociatyAllyModel.EAllyState.Have)
        {
            m_BtnRootObj.SetActive(false);
        }
        else if(state == SociatyAllyModel.EAllyState.Time)
        {
            m_BtnRootObj.SetActive(true);
            m_AllyTipTxt.text = Lang.get("SociatyAlly_TimeTip");
            m_BtnRootSeedAllyBtn.SetGrayWithInteractable(true);
            m_BtnRootAgreeInviteBtn.SetGrayWithInteractable(true);
        }
    }

    void TimeCountDown()
    {
        // AllyTimeCountDown is read on each tick; once it reaches zero or below, panel 0 is
        // reopened so it redraws for the model's current state, and the timer is removed.
        if(SociatyAllyModel.Instance.AllyTimeCountDown <= 0)
        {
            OpenPanel(0);
            TimerManager.RemoveTimer(TimeCountDown);
        }

        string rtnTime = GameUtils.GetTimeChineseDescWithDay_2(SociatyAllyModel.Instance.AllyTimeCountDown, true, false);
        m_AllyTimeTxt.text = TimeTip + rtnTime;
    }

    /// <summary>
    /// Tab objects are matched by their GameObject name parsed as an int, so int.Parse throws on a
    /// non-numeric tab name. Tab 1 carries the invite red point and tab 2 the seed red point; each
    /// is mirrored on the matching panel 0 shortcut button and followed by a RedPoint_Update
    /// dispatch for SociatyAlly_Manage.
    /// </summary>
    void InitRed()
    {
        var _pageTagObjects = m_PageTag.GetTagObjects();
        for (var i = 0; i < _pageTagObjects.Count; ++i)
        {
            var pageTag = _pageTagObjects[i];
            var redPref = pageTag.GetChild<RedPointPref>("RedPointPref");
            m_RedPrefList.Add(redPref);
            switch(int.Parse(pageTag.gameObject.name))
            {
                case 1:
                    redPref.InitSociatyAllyInvite();
                    m_RedBtnRootAgreeInvite.InitSociatyAllyInvite();
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.SociatyAlly_Manage);
                    break;
                case 2:
                    redPref.InitSociatyAllySeed();
                    m_RedBtnRootSeedAlly.InitSociatyAllySeed();
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.SociatyAlly_Manage);
                    break;
            }
        }
    }

    /// <summary>
    /// Only the tabs named 1 and 2 are changed here; tab 0 is left untouched.
    /// </summary>
    void InitTagGray(bool bl)
    {
        var _pageTagObjects = m_PageTag.GetTagObjects();
        for (var i = 0; i < _pageTagObjects.Count; ++i)
        {
            var pageTag = _pageTagObjects[i];
            var btntag = pageTag.GetChild<AorButton>("UnSelect");
            switch (int.Parse(pageTag.gameObject.name))
            {
                case 1:
                case 2:
                    btntag.SetGrayWithInteractable(bl);
                    break;
            }
        }
    }

    /// <summary>
    /// Invite list changes are redrawn only while panel 1 is active; otherwise the list is next
    /// built when OpenPanel(1) runs.
    /// </summary>
    void BroadcastSociatyAllyInvite(params object[] args)
    {
        if (m_Panel1Obj.activeInHierarchy)
        {
            InitPanel1();
        }
    }

    void BroadcastSociatyAllyAgree(params object[] args)
    {
        if (m_Panel1Obj.activeInHierarchy)
        {
            InitPanel1();
        }
    }

    /// <summary>
    /// After a reconnect the ally data is fetched again and panel 0 redrawn, which also restarts
    /// the countdown if the state is Time.
    /// </summary>
    void OnReconnect(params object[] args)
    {
        GameNetBase.getNet<SociatySystemNet>().GetSociatyAllyData(() =>
        {
            OpenPanel(0);
        });
    }
}
